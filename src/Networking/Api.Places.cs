/*
 * Fetches all places with one request, caching the list in RuntimeData.listPlaces and returning
 * it, or logging and returning null on failure.
 */
using System;
using UniRx.Async;
using Networking.v1_0;

namespace Networking
{
    public static partial class Api
    {
        public static class Places
        {
            public static async UniTask<ListPlace> GetPlaces()
            {
                var req = CreateRequest<GetPlaceInCourse>("GET");
                // Uses a large take so that one page returns the full list, up to 100000 entries.
                req.AddParam("take", 100000);
                await req.Send();
                if (req.ErrorMessage == null)
                {
                    RuntimeData.listPlaces = req.ResponseData.listPlace;
                    return req.ResponseData.listPlace;
                }
                else
                {
                    UnityEngine.Debug.LogError("Can't Get GetPlaces: " + req.ErrorMessage);
                    return null;
                }
            }
        }
    }
}
