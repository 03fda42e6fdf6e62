/*
 * Fetches ranking points, ranking point conditions and the player's condition progress, and claims
 * condition rewards. The two list methods use a count-then-fetch pattern: a private call asks how
 * many items exist, and that number is sent as take so one page holds them all. Only
 * GetRankingPointList caches its result, in RuntimeData.rankingPoints. The reward call tolerates
 * malformed error bodies.
 */
using System;
using System.Collections.Generic;
using UniRx.Async;
using UnityEngine.SceneManagement;
using Random = UnityEngine.Random;
using UnityEngine;
using Networking.v1_0;
using Networking.v1_0.Rank;
using Newtonsoft.Json;

namespace Networking
{
    public static partial class Api
    {
        public static class Rank
        {
            private static async UniTask<int> GetRankingPointCount()
            {
                var req = CreateRequest<GetRankingPointCountRequest>("GET");
                await req.Send();
                if (req.ErrorMessage == null)
                {
                    return req.ResponseData.rankingPointCount;
                }
                else
                {
                    UnityEngine.Debug.LogError("Can't get ranking point count: " + req.ErrorMessage);
                    // A failed count returns 0, which the public wrapper still sends as take.
                    return 0;
                }
            }

            private static async UniTask<RankingPoint[]> GetRankingPointList(int takeAmount)
            {
                var req = CreateRequest<GetRankingPointRequest>("GET");
                req.AddParam("take", takeAmount);
                await req.Send();
                if (req.ErrorMessage == null)
                {
                    // The list is cached before returning so other code can read it without
                    // refetching.
                    RuntimeData.rankingPoints = req.ResponseData.rankingPoints;
                    return req.ResponseData.rankingPoints;
                }
                else
                {
                    UnityEngine.Debug.LogError("Can't get ranking point List: " + req.ErrorMessage);
                    return null;
                }
            }

            /// <summary>
            /// Makes two sequential requests: a count of 37 produces a list request with take=37.
            /// If the count fails, take=0 is sent and whatever the server returns for that is
            /// passed through.
            /// </summary>
            public static async UniTask<RankingPoint[]> GetRankingPointList()
            {
                var count = await GetRankingPointCount();
                return await GetRankingPointList(count);
            }

            private static async UniTask<int> GetRankingPointConditionCount()
            {
                var req = CreateRequest<GetRankingPointConditionCountRequest>("GET");
                await req.Send();
                if (req.ErrorMessage == null)
                {
                    return req.ResponseData.count;
                }
                else
                {
                    UnityEngine.Debug.LogError("Can't get ranking point condition count: " + req.ErrorMessage);
                    return 0;
                }
            }

            private static async UniTask<RankingPointConditionModel[]> GetRankPointConditionModelList(int takeAmount)
            {
                var req = CreateRequest<GetRankingPointConditionRequest>("GET");
                req.AddParam("take", takeAmount);
                await req.Send();
                if (req.ErrorMessage == null)
                {
                    return req.ResponseData.ranks;
                }
                else
                {
                    UnityEngine.Debug.LogError("Can't get ranking model List: " + req.ErrorMessage);
                    return null;
                }
            }
            /// <summary>
            /// Same count-then-fetch pattern as GetRankingPointList, but the result is not cached.
            /// </summary>
            public static async UniTask<RankingPointConditionModel[]> GetRankPointConditionModelList()
            {
                var count = await GetRankingPointConditionCount();
                return await GetRankPointConditionModelList(count);
            }
            public static async UniTask<PlayerRankingPointCondition[]> GetPlayerRankingPointList()
            {
                // No id is sent, so the server chooses the player.
                var req = CreateRequest<GetPlayerRankingPointConditionRequest>("GET");
                await req.Send();
                if (req.ErrorMessage == null)
                {
                    return req.ResponseData.ranks;
                }
                else
                {
                    UnityEngine.Debug.LogError("Can't get player ranking point List: " + req.ErrorMessage);
                    return null;
                }
            }
            public static async UniTask<Tuple<bool, string>> PutEarnRewardRankingPoint(int id)
            {
                var req = CreateRequest<PutEarnRewardRankingPointConditionRequest>("PUT");
                // The path is a format template: string.Format replaces its {0} with the id, so a
                // template ending in {0} with id 5 ends in 5. A path without {0} is left
                // unchanged.
                req.Path = string.Format(req.Path, id);
                await req.Send();
                if (req.ErrorMessage == null)
                {
                    return new Tuple<bool, string>(true, null);
                }
                else
                {
                    string errorMessage = null;
                    try
                    {
                        // The parse is attempted for any error status, and a JsonException is
                        // swallowed, leaving errorMessage null; the value is used only when the
                        // status is 403.
                        errorMessage = req.Data != null ? JsonConvert.DeserializeObject<ForbiddenStatusCode>(req.Data)?.Message : null;
                    }
                    catch (JsonException)
                    {
                    }
                    // So a 403 yields the server message or null, and any other error yields
                    // req.ErrorMessage.
                    var errorResponse = (int)req.StatusCode == (int)PostLoginRequest.StatusCode.ERROR_CODE_403 ? errorMessage : req.ErrorMessage;
                    return new Tuple<bool, string>(false, errorResponse);
                }
            }
        }
    }
}
