/*
 * Registers for and cancels race entries and fetches race lists, mirroring the Event class call
 * for call. RegisterRace and CancelRegisterRace send the same PostRegisterCourseRequest body,
 * using POST to register and DELETE to cancel, and report a bool and message tuple.
 * GetRegisteredRaces reads the raceInfos field, while GetRaces asks GetCourseRequest for type 2.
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
        public static class Race
        {
            public static async UniTask<Tuple<bool, string>> RegisterRace(PostRegisterCourseRequest.PostObject postData)
            {
                var req = CreateRequest<PostRegisterCourseRequest>("POST");
                req.SetPostData(postData);
                await req.Send();
                if (req.ErrorMessage == null)
                {
                    return new Tuple<bool, string>(true, null);
                }
                else
                {
                    // The 403 body is parsed without a try/catch, so malformed JSON there throws
                    // JsonException out of the method; other statuses return req.ErrorMessage.
                    var errorMessage = req.Data != null && (int)req.StatusCode == (int)PostLoginRequest.StatusCode.ERROR_CODE_403 ? JsonConvert.DeserializeObject<ForbiddenStatusCode>(req.Data).Message : null;
                    var errorResponse = (int)req.StatusCode == (int)PostLoginRequest.StatusCode.ERROR_CODE_403 ? errorMessage : req.ErrorMessage;

                    return new Tuple<bool, string>(false, errorResponse);
                }
            }

            public static async UniTask<Tuple<bool, string>> CancelRegisterRace(PostRegisterCourseRequest.PostObject postData)
            {
                // Same request type and body as RegisterRace; only the DELETE method changes what
                // the server does.
                var req = CreateRequest<PostRegisterCourseRequest>("DELETE");
                req.SetPostData(postData);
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
            public static async UniTask<Course[]> GetRegisteredRaces()
            {
                var req = CreateRequest<GetRegisteredRaceRequest>("GET");
                await req.Send();
                if (req.ErrorMessage == null)
                {
                    // raceInfos is typed as Course[], so races and events share the course model.
                    return req.ResponseData.raceInfos;
                }
                else
                {
                    UnityEngine.Debug.LogError("Can't Get Registered Event Info: " + req.ErrorMessage);
                    return null;
                }
            }
            public static async UniTask<Course[]> GetRaces()
            {
                var req = CreateRequest<GetCourseRequest>("GET");
                // take is RuntimeData.courseCount, so that value must be set before this call;
                // otherwise the page size is whatever it currently holds.
                req.AddParam("take", RuntimeData.courseCount);
                req.AddParam("type", 2);
                await req.Send();
                if (req.ErrorMessage == null)
                {
                    return req.ResponseData.courses;
                }
                else
                {
                    UnityEngine.Debug.LogError("Can't Get Race Info: " + req.ErrorMessage);
                    return null;
                }
            }
        }
    }
}
