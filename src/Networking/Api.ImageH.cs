/*
 * Fetches the AdsData entries with one GET, returning the imageHome array, or null after logging a
 * failure.
 */
using System;
using UniRx.Async;
using UnityEngine.SceneManagement;
using Random = UnityEngine.Random;
using UnityEngine;
using Networking.v1_0;

namespace Networking
{
    public static partial class Api
    {
        public static class ImageH
        {
            public static async UniTask<AdsData[]> GetImageAds()
            {
                var req = CreateRequest<GetImageListHome>("GET");
                await req.Send();
                if (req.ErrorMessage == null)
                {
                    return req.ResponseData.imageHome;
                }
                else
                {
                    UnityEngine.Debug.LogError("Can't Get GetImageHomeList: " + req.ErrorMessage);
                    return null;
                }
            }
        }
    }
}
