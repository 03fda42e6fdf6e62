/*
 * Registers for and cancels event entries, and fetches both the user's registered events and the
 * full event list. Registration and cancellation share PostRegisterCourseRequest and differ only
 * in HTTP method, POST versus DELETE. Each returns a bool and message tuple whose message is the
 * server's text for a 403 and the transport error otherwise. The list calls return course arrays,
 * or null after logging.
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
        public static class Event
        {
            public static async UniTask<Tuple<bool, string>> RegisterEvent(PostRegisterCourseRequest.PostObject postData)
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
                    // Data is checked before status, and the body is parsed without a try/catch,
                    // so a 403 whose body is not JSON throws JsonException.
                    var errorMessage = req.Data != null && (int)req.StatusCode == (int)PostLoginRequest.StatusCode.ERROR_CODE_403 ? JsonConvert.DeserializeObject<ForbiddenStatusCode>(req.Data).Message : null;
                    var errorResponse = (int)req.StatusCode == (int)PostLoginRequest.StatusCode.ERROR_CODE_403 ? errorMessage : req.ErrorMessage;

                    return new Tuple<bool, string>(false, errorResponse);
                }
            }

            public static async UniTask<Tuple<bool, string>> CancelRegisterEvent(PostRegisterCourseRequest.PostObject postData)
            {
                // Sends a DELETE with a JSON body: the same post object identifies which
                // registration to remove.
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
            public static async UniTask<Course[]> GetRegisteredEvents()
            {
                // Returns the eventInfos field, typed as Course[].
                var req = CreateRequest<GetRegisteredEventRequest>("GET");
                await req.Send();
                if (req.ErrorMessage == null)
                {
                    return req.ResponseData.eventInfos;
                }
                else
                {
                    UnityEngine.Debug.LogError("Can't Get Registered Event Info: " + req.ErrorMessage);
                    return null;
                }
            }
            public static async UniTask<Course[]> GetEvents()
            {
                var req = CreateRequest<GetCourseRequest>("GET");
                // Shares GetCourseRequest with Courses.GetCourse, adding type 1; take again comes
                // from RuntimeData.courseCount, which must already be set.
                req.AddParam("take", RuntimeData.courseCount);
                req.AddParam("type", 1);
                await req.Send();
                if (req.ErrorMessage == null)
                {
                    return req.ResponseData.courses;
                }
                else
                {
                    UnityEngine.Debug.LogError("Can't Get Event Info: " + req.ErrorMessage);
                    return null;
                }
            }
        }
    }
}
