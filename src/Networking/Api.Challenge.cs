/*
 * Fetches the challenge list with one request. On success it caches the list in
 * RuntimeData.challenges; on failure it logs and returns null.
 */
using System;
using System.Collections.Generic;
using UniRx.Async;
using UnityEngine.SceneManagement;
using Random = UnityEngine.Random;
using UnityEngine;
using Networking.v1_0;


namespace Networking
{
    public static partial class Api
    {
        public static class Challenge
        {

            public static async UniTask<ListChallenges> GetChallengeList()
            {
                var req = CreateRequest<GetListChallenge>("GET");
                // Uses a large take value so that one page returns the whole list, up to 100000
                // entries.
                req.AddParam("take", 100000);
                await req.Send();
                if (req.ErrorMessage == null)
                {
                    RuntimeData.challenges = req.ResponseData.challenges;
                    return req.ResponseData.challenges;
                }
                else
                {
                    UnityEngine.Debug.LogError("Can't Get Challenge List: " + req.ErrorMessage);
                    return null;
                }
            }
        }
    }
}
