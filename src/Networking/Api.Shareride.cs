/*
 * Creates, updates, joins, leaves and deletes share rides. Each call sends one request, appending
 * ids or id/players/join-style segments to the path where needed. On failure it opens a popup with
 * the error text and an empty title, then returns a failure value. The error text is the server's
 * message for a 403 and the transport error otherwise. CreateShareRide is the only call that
 * returns data, the new ride's Id.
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
        public static class ShareRide
        {
            public static async UniTask<Tuple<bool, int>> CreateShareRide(PostCreateShareRideRequest.PostObject postData)
            {
                var req = CreateRequest<PostCreateShareRideRequest>("POST");
                req.SetPostData(postData);
                await req.Send();
                if (req.ErrorMessage == null)
                {
                    // The server-assigned Id is returned together with true.
                    return new Tuple<bool, int>(true, req.ResponseData.Id);
                }
                else
                {
                    // The 403 body is parsed without a try/catch, so a body that is not JSON
                    // throws JsonException before the popup appears.
                    var errorMessage = req.Data != null && (int)req.StatusCode == (int)PostLoginRequest.StatusCode.ERROR_CODE_403 ? JsonConvert.DeserializeObject<ForbiddenStatusCode>(req.Data).Message : null;
                    var errorResponse = (int)req.StatusCode == (int)PostLoginRequest.StatusCode.ERROR_CODE_403 ? errorMessage : req.ErrorMessage;
                    // The popup is shown from inside the API call, so callers receive only the
                    // result; on failure the id returned is 0.
                    UIPopupManager.CreatePopup<UIPopupBase>(errorResponse).SetTitle("");
                    return new Tuple<bool, int>(false, 0);
                }
            }
            public static async UniTask<bool> UpdateShareRide(PutUpdateShareRideRequest.PutObject postData, int courseId)
            {
                var req = CreateRequest<PutUpdateShareRideRequest>("PUT");
                // The courseId parameter is appended to the path, and the PUT body carries the
                // changes.
                req.Path += courseId.ToString();
                req.SetPostData(postData);
                await req.Send();
                if (req.ErrorMessage == null)
                {
                    return true;
                }
                else
                {
                    var errorMessage = req.Data != null && (int)req.StatusCode == (int)PostLoginRequest.StatusCode.ERROR_CODE_403 ? JsonConvert.DeserializeObject<ForbiddenStatusCode>(req.Data).Message : null;
                    var errorResponse = (int)req.StatusCode == (int)PostLoginRequest.StatusCode.ERROR_CODE_403 ? errorMessage : req.ErrorMessage;
                    UIPopupManager.CreatePopup<UIPopupBase>(errorResponse).SetTitle("");
                    return false;
                }
            }
            public static async UniTask<bool> JoinShareRide(int shareRideId)
            {
                var req = CreateRequest<PostShareRidePlayerJoinRequest>("POST");
                // Builds id/players/join onto the base path, so shareRideId 8 gives
                // .../8/players/join.
                req.Path += string.Format("{0}/players/join", shareRideId);
                await req.Send();
                if (req.ErrorMessage == null)
                {
                    return true;
                }
                else
                {
                    var errorMessage = req.Data != null && (int)req.StatusCode == (int)PostLoginRequest.StatusCode.ERROR_CODE_403 ? JsonConvert.DeserializeObject<ForbiddenStatusCode>(req.Data).Message : null;
                    var errorResponse = (int)req.StatusCode == (int)PostLoginRequest.StatusCode.ERROR_CODE_403 ? errorMessage : req.ErrorMessage;
                    UIPopupManager.CreatePopup<UIPopupBase>(errorResponse).SetTitle("");
                    return false;
                }
            }
            public static async UniTask<bool> LeaveShareRide(int shareRideId)
            {
                var req = CreateRequest<PostShareRidePlayerLeaveRequest>("POST");
                // Same shape as joining: 8 gives .../8/players/leave.
                req.Path += string.Format("{0}/players/leave", shareRideId);
                await req.Send();
                if (req.ErrorMessage == null)
                {
                    return true;
                }
                else
                {
                    var errorMessage = req.Data != null && (int)req.StatusCode == (int)PostLoginRequest.StatusCode.ERROR_CODE_403 ? JsonConvert.DeserializeObject<ForbiddenStatusCode>(req.Data).Message : null;
                    var errorResponse = (int)req.StatusCode == (int)PostLoginRequest.StatusCode.ERROR_CODE_403 ? errorMessage : req.ErrorMessage;
                    UIPopupManager.CreatePopup<UIPopupBase>(errorResponse).SetTitle("");
                    return false;
                }
            }
            public static async UniTask<bool> DeleteShareRide(int shareRideId)
            {
                var req = CreateRequest<DeleteShareRideRequest>("DELETE");
                // The ride id is appended directly, then a DELETE with no body is sent.
                req.Path += shareRideId.ToString();
                await req.Send();
                if (req.ErrorMessage == null)
                {
                    return true;
                }
                else
                {
                    var errorMessage = req.Data != null && (int)req.StatusCode == (int)PostLoginRequest.StatusCode.ERROR_CODE_403 ? JsonConvert.DeserializeObject<ForbiddenStatusCode>(req.Data).Message : null;
                    var errorResponse = (int)req.StatusCode == (int)PostLoginRequest.StatusCode.ERROR_CODE_403 ? errorMessage : req.ErrorMessage;
                    UIPopupManager.CreatePopup<UIPopupBase>(errorResponse).SetTitle("");
                    return false;
                }
            }
        }
    }
}
