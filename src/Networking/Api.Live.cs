/*
 * Fetches live video data with one GET, returning the Videos field, or null with no log entry when
 * the request fails.
 */
using System;
using UniRx.Async;
using Networking.v1_0;

namespace Networking
{
    public static partial class Api
    {
        public static class Live
        {
            public static async UniTask<liveData> GetLiveVideos()
            {
                var req = CreateRequest<GetLiveRequest>("GET");
                await req.Send();
                if (req.ErrorMessage == null)
                {
                    return req.ResponseData.Videos;
                }

                return null;
            }
        }
    }
}
