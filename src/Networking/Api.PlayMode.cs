/*
 * Fetches course lists for the play modes (training, VR, free ride and share ride), plus free-ride
 * results and a video listing. Share-ride lists are filtered on the client so that only rides
 * starting more than 60 seconds from now are returned. Failures are logged and give null. A
 * successful response with no qualifying rides gives an empty array instead.
 */
using System;
using System.Linq;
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
        public static class PlayMode
        {

            public static async UniTask<Course[]> GetTrainingMode()
            {
                var req = CreateRequest<GetCourseRequest>("GET");
                // Uses GetCourseRequest with type 3, the same request the event and race lists use
                // with types 1 and 2; take comes from RuntimeData.courseCount.
                req.AddParam("take", RuntimeData.courseCount);
                req.AddParam("type", 3);
                await req.Send();
                if (req.ErrorMessage == null)
                {
                    UnityEngine.Debug.Log($" {req.ResponseData.courses.Length}");
                    return req.ResponseData.courses;
                }
                else
                {
                    UnityEngine.Debug.LogError("Can't Get FreeRide Info: " + req.ErrorMessage);
                    return null;
                }
            }

            public static async UniTask<ShareRideCourse[]> GetShareRideUserId(int id)
            {
                var req = CreateRequest<GetShareRideRequest>("GET");
                req.AddParam("playerId", id);
                // Requests all VALID share rides for the given player id with no take or order, so
                // the server's defaults apply.
                req.AddParam("status", (int)GetShareRidePlayersRequest.ShareRideInfos.Status.VALID);

                await req.Send();
                if (req.ErrorMessage == null)
                {
                    UnityEngine.Debug.Log($"Registered SR count: {req.ResponseData.shareRideInfos.Length}");
                    var shareRideCourses = new System.Collections.Generic.List<ShareRideCourse>();
                    foreach (var shareRide in req.ResponseData.shareRideInfos)
                    {
                        UnityEngine.Debug.Log($"Registered SR: {shareRide.id}");
                        // startAt must match the exact pattern, with milliseconds and a trailing
                        // Z, or ParseExact throws FormatException and the whole call fails.
                        // DateTime subtraction ignores Kind, so the parsed clock value is compared
                        // directly with the current UTC clock.
                        var currDeltatime =
                          DateTime.ParseExact(shareRide.startAt, "yyyy-MM-ddTHH:mm:ss.fffZ", null, System.Globalization.DateTimeStyles.RoundtripKind) - DateTime.Now.ToUniversalTime();
                        // Worked case: a ride starting at 10:00:00 when the UTC clock reads
                        // 09:59:30 has 30 seconds left and is dropped. At 09:58:00 it has 120
                        // seconds left and is kept. Rides that have already started give a
                        // negative delta and are dropped.
                        if (currDeltatime.TotalSeconds > 60d)
                        {
                            shareRideCourses.Add(shareRide);
                        }
                    }
                    return shareRideCourses.ToArray();
                }
                else
                {
                    UnityEngine.Debug.LogError("Can't Get Training Info: " + req.ErrorMessage);
                    return null;
                }
            }
            public static async UniTask<Course[]> GetVRCourse()
            {
                var req = CreateRequest<GetVRCourseRequest>("GET");
                await req.Send();
                if (req.ErrorMessage == null)
                {
                    UnityEngine.Debug.Log($" {req.ResponseData.courses.Length}");
                    return req.ResponseData.courses;
                }
                else
                {
                    UnityEngine.Debug.LogError("Can't Get Courses: " + req.ErrorMessage);
                    return null;
                }
            }
            public static async UniTask<Course[]> GetFreeRideMode()
            {
                // Free-ride courses come back in the freeRideInfos field, typed as Course[].
                var req = CreateRequest<GetFreeRideRequest>("GET");
                await req.Send();
                if (req.ErrorMessage == null)
                {
                    UnityEngine.Debug.Log($" {req.ResponseData.freeRideInfos.Length}");
                    return req.ResponseData.freeRideInfos;
                }
                else
                {
                    UnityEngine.Debug.LogError("Can't Get Training Info: " + req.ErrorMessage);
                    return null;
                }
            }

            public static async UniTask<ShareRideCourse[]> GetShareRideMode()
            {
                var req = CreateRequest<GetShareRideRequest>("GET");
                // Uses a very large take to fetch every valid share ride in one page, requested in
                // desc order, before applying the same 60-second filter.
                req.AddParam("take", 999999);
                req.AddParam("status", (int)GetShareRidePlayersRequest.ShareRideInfos.Status.VALID);
                req.AddParam("order", "desc");
                await req.Send();
                if (req.ErrorMessage == null)
                {
                    UnityEngine.Debug.Log($" {req.ResponseData.shareRideInfos.Length}");
                    var shareRideCourses = new System.Collections.Generic.List<ShareRideCourse>();
                    foreach (var shareRideCourse in req.ResponseData.shareRideInfos)
                    {

                        var currDeltatime =
                          DateTime.ParseExact(shareRideCourse.startAt, "yyyy-MM-ddTHH:mm:ss.fffZ", null, System.Globalization.DateTimeStyles.RoundtripKind) - DateTime.Now.ToUniversalTime();
                        if (currDeltatime.TotalSeconds > 60d)
                        {
                            shareRideCourses.Add(shareRideCourse);
                        }
                    }
                    return shareRideCourses.ToArray();
                }
                else
                {
                    UnityEngine.Debug.LogError("Can't Get Training Info: " + req.ErrorMessage);
                    return null;
                }
            }

            public static async UniTask<ResultGame> GetFreeRideResultMode(int freerideId)
            {
                var req = CreateRequest<GetFreeRideResultRequest>("GET");
                // Looks up one free-ride result with the id as a query parameter; the result
                // object itself is logged.
                req.AddParam("freerideId", freerideId);
                await req.Send();
                if (req.ErrorMessage == null)
                {
                    UnityEngine.Debug.Log($" {req.ResponseData.result}");
                    return req.ResponseData.result;
                }
                else
                {
                    UnityEngine.Debug.LogError("Can't Get FreeRide Info: " + req.ErrorMessage);
                    return null;
                }
            }

            public static async UniTask<String> GetVimeoVideos()
            {
                var req = CreateRequest<GetVimeoVideosRequest>("GET");
                await req.Send();
                if (req.ErrorMessage == null)
                {
                    // Returns the vimeoVideosJSON field as a raw string for the caller to parse.
                    return req.ResponseData.vimeoVideosJSON;
                }
                else
                {
                    UnityEngine.Debug.LogError("Can't Get Vimeo Videos Info: " + req.ErrorMessage);
                    return null;
                }
            }
        }
    }
}
