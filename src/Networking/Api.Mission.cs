/*
 * Reads the player's missions and claims mission rewards. The two readers share GetUserMissions;
 * one filters by a status string and the other sends no filter. The three reward calls identify
 * the mission differently: PutEarnMissionReward sends its id in a PUT body, PostClaimMissionReward
 * appends it to the path, and PostClaimAllMissionReward sends no id. Each reward call returns a
 * bool and message tuple whose message is the server's text for a 403 and the transport error
 * otherwise.
 */
using System;
using UniRx.Async;
using UnityEngine.SceneManagement;
using Random = UnityEngine.Random;
using UnityEngine;
using Networking.v1_0;
using Newtonsoft.Json;

namespace Networking
{
    public static partial class Api
    {
        public static class Mission
        {
            public static async UniTask<MissionPlayer[]> GetDailyMissionPlayer(string missionStatus)
            {

                var req = CreateRequest<GetUserMissions>("GET");
                // missionStatus is sent exactly as given, so the accepted values are whatever the
                // server defines.
                req.AddParam("status", missionStatus);
                await req.Send();
                if (req.ErrorMessage == null)
                {
                    UnityEngine.Debug.Log("Got all the mission");
                    return req.ResponseData.playerMissions;
                }
                else
                {
                    UnityEngine.Debug.LogError("Can't Get Daily Mission Player: " + req.ErrorMessage);
                    return null;
                }
            }

            /// <summary>
            /// Sends the same request without the status parameter, so no status filter is applied.
            /// </summary>
            public static async UniTask<MissionPlayer[]> GetPlayerMission()
            {
                var req = CreateRequest<GetUserMissions>("GET");
                await req.Send();
                if (req.ErrorMessage == null)
                {
                    UnityEngine.Debug.Log("Got all the mission");
                    return req.ResponseData.playerMissions;
                }
                else
                {
                    UnityEngine.Debug.LogError("Can't Get Daily Mission Player: " + req.ErrorMessage);
                    return null;
                }
            }

            public static async UniTask<Tuple<bool, string>> PutEarnMissionReward(int id)
            {
                var req = CreateRequest<PutEarnMissionRewardRequest>("PUT");
                // Here the mission id travels in the body, not the path.
                var obj = new PutEarnMissionRewardRequest.PutObject()
                {
                    Id = id
                };
                req.SetPostData(obj);
                await req.Send();
                if (req.ErrorMessage == null)
                {
                    return new Tuple<bool, string>(true, null);
                }
                else
                {
                    // The 403 body is parsed without a try/catch, so a body that is not JSON
                    // throws JsonException to the caller.
                    var errorMessage = req.Data != null && (int)req.StatusCode == (int)PostLoginRequest.StatusCode.ERROR_CODE_403 ? JsonConvert.DeserializeObject<ForbiddenStatusCode>(req.Data).Message : null;
                    var errorResponse = (int)req.StatusCode == (int)PostLoginRequest.StatusCode.ERROR_CODE_403 ? errorMessage : req.ErrorMessage;
                    return new Tuple<bool, string>(false, errorResponse);
                }
            }

            public static async UniTask<Tuple<bool, string>> PostClaimMissionReward(int id)
            {
                var req = CreateRequest<PostClaimMissionRequest>("POST");
                // The id is appended to the path with no separator added; a path ending in a slash
                // with id 9 gives .../9.
                req.Path += id.ToString();
                await req.Send();
                if (req.ErrorMessage == null)
                {
                    return new Tuple<bool, string>(true, null);
                }
                else
                {
                    var errorMessage = req.Data != null && (int)req.StatusCode == (int)PostLoginRequest.StatusCode.ERROR_CODE_403 ? JsonConvert.DeserializeObject<ForbiddenStatusCode>(req.Data).Message : null;
                    var errorResponse = (int)req.StatusCode == (int)PostLoginRequest.StatusCode.ERROR_CODE_403 ? errorMessage : req.ErrorMessage;
                    return new Tuple<bool, string>(false, errorResponse);
                }
            }

            public static async UniTask<Tuple<bool, string>> PostClaimAllMissionReward()
            {
                // Claims in a single call without an id; success carries no count or list of what
                // was claimed.
                var req = CreateRequest<PostClaimAllMissionRequest>("POST");
                await req.Send();
                if (req.ErrorMessage == null)
                {
                    return new Tuple<bool, string>(true, null);
                }
                else
                {
                    var errorMessage = req.Data != null && (int)req.StatusCode == (int)PostLoginRequest.StatusCode.ERROR_CODE_403 ? JsonConvert.DeserializeObject<ForbiddenStatusCode>(req.Data).Message : null;
                    var errorResponse = (int)req.StatusCode == (int)PostLoginRequest.StatusCode.ERROR_CODE_403 ? errorMessage : req.ErrorMessage;
                    return new Tuple<bool, string>(false, errorResponse);
                }
            }
        }
    }
}
