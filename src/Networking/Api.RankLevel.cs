/*
 * Fetches rank level data: a player's rank level by user id, defaulting to the logged-in user, and
 * the ranking score list. Each call is a single GET that returns one response field, or null after
 * logging a failure.
 */
using System;
using UniRx.Async;
using UnityEngine.SceneManagement;
using Random = UnityEngine.Random;
using UnityEngine;
using Networking.v1_0;
using Networking.v1_0.Rank;

namespace Networking
{
    public static partial class Api
    {
        public static class RankLevel
        {
            public static async UniTask<PlayerRankLevel> GetPlayerRankLevel()
            {
                var req = CreateRequest<GetPlayerRankLevelRequest>("GET");
                // Reads the current user's id, so RuntimeData.user and its info must be set by a
                // prior login; the id is appended directly to the path.
                req.Path += RuntimeData.user.info.userId.ToString();
                await req.Send();
                if (req.ErrorMessage == null)
                {
                    return req.ResponseData.playerRankLevel;
                }
                else
                {
                    UnityEngine.Debug.LogError("Can't get players rank level: " + req.ErrorMessage);
                    return null;
                }
            }

            /// <summary>
            /// Overload for any player, using the same path-append scheme with the given id; 42
            /// gives .../42 for a path ending in a slash.
            /// </summary>
            public static async UniTask<PlayerRankLevel> GetPlayerRankLevel(int userId)
            {
                var req = CreateRequest<GetPlayerRankLevelRequest>("GET");
                req.Path += userId.ToString();
                await req.Send();
                if (req.ErrorMessage == null)
                {
                    return req.ResponseData.playerRankLevel;
                }
                else
                {
                    UnityEngine.Debug.LogError("Can't get players rank level: " + req.ErrorMessage);
                    return null;
                }
            }

            public static async UniTask<PlayerScore[]> GetPlayerRankingScoreList()
            {
                var req = CreateRequest<GetRankingScoreListRequest>("GET");
                await req.Send();
                if (req.ErrorMessage == null)
                {
                    return req.ResponseData.players;
                }
                else
                {
                    UnityEngine.Debug.LogError("Can't get players ranking score list: " + req.ErrorMessage);
                    return null;
                }
            }
        }
    }
}
