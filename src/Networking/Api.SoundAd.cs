/*
 * Fetches the admin sound list with one GET, caches it in RuntimeData.soundAdmins and returns it,
 * or logs and returns null on failure.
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
        public static class SoundAd
        {
            public static async UniTask<SoundAdmin[]> GetSoundAdminList()
            {
                var req = CreateRequest<GetAudioRequest>("GET");
                await req.Send();
                if (req.ErrorMessage == null)
                {
                    // The count is logged before caching; sounds must be non-null here or this
                    // line throws.
                    UnityEngine.Debug.Log("BCD" + req.ResponseData.sounds.Length.ToString());
                    RuntimeData.soundAdmins = req.ResponseData.sounds;
                    return req.ResponseData.sounds;
                }
                else
                {
                    UnityEngine.Debug.LogError("Can't Get GetSoundAdminList: " + req.ErrorMessage);
                    return null;
                }
            }
        }
    }
}
