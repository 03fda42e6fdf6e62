/*
 * Reads course-related data: course lists and counts, single courses and share rides by id, result
 * histories, best results, ghosts, share-ride players and leaderboard records. Each method creates
 * a GET request, adds query parameters or appends ids to the path, sends it, and returns one field
 * of ResponseData. Failures are logged and return null, or 0 for the counting calls. None of these
 * methods write RuntimeData, though some read it for take sizes or the current user id.
 */
using System;
using System.Net.Http;
using Networking.v1_0;
using UnityEngine;
using UnityEngine.Networking;
using Random = UnityEngine.Random;
using UniRx.Async;

namespace Networking
{
    public static partial class Api
    {
        public static class Courses
        {
            /// <summary>
            /// Fetches all courses in one page sized by RuntimeData.courseCount. Events, Race and
            /// PlayMode reuse GetCourseRequest with a type filter added.
            /// </summary>
            public static async UniTask<Course[]> GetCourse()
            {
                var req = CreateRequest<GetCourseRequest>("GET");
                // take is RuntimeData.courseCount, which must be set beforehand. GetCourseCount
                // below returns a count but does not store it, so the caller has to copy it there.
                req.AddParam("take", RuntimeData.courseCount);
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
            public static async UniTask<int> GetCourseCount()
            {
                var req = CreateRequest<GetCourseCountRequest>("GET");
                await req.Send();
                if (req.ErrorMessage == null)
                {
                    UnityEngine.Debug.Log($" {req.ResponseData.courseCount}");
                    return req.ResponseData.courseCount;
                }
                else
                {
                    UnityEngine.Debug.LogError("Can't Get Courses count: " + req.ErrorMessage);
                    // A 0 returned on failure looks the same as a real count of zero.
                    return 0;
                }
            }

            public static async UniTask<int> GetReservedCount(int index)
            {
                var req = CreateRequest<GetReservedCountRequest>();
                // The index is appended directly to the path attribute, so the path must end where
                // an id can follow; a path ending in a slash plus index 7 gives .../7.
                req.Path += index.ToString();
                await req.Send();
                if (req.ErrorMessage == null)
                {
                    UnityEngine.Debug.Log($" {req.ResponseData.count}");
                    return req.ResponseData.count;
                }
                else
                {
                    UnityEngine.Debug.LogError("Can't Get Reserved count: " + req.ErrorMessage);
                    return 0;
                }

            }

            public static async UniTask<Course> GetCourseFromId(int id)
            {
                var req = CreateRequest<GetCourseFromIdRequest>();
                // Uses the same path-append scheme as GetReservedCount, returning the course
                // field.
                req.Path += id.ToString();
                await req.Send();
                if (req.ErrorMessage == null)
                {
                    return req.ResponseData.course;
                }
                else
                {
                    UnityEngine.Debug.LogError("Can't Get Reserved count: " + req.ErrorMessage);
                    return null;
                }
            }

            /// <summary>
            /// Returns the shareRideCourse field; the id is appended to the path as in
            /// GetCourseFromId.
            /// </summary>
            public static async UniTask<ShareRideCourse> GetShareCourseFromId(int id)
            {
                var req = CreateRequest<GetShareRideFromIdRequest>();
                req.Path += id.ToString();
                await req.Send();
                if (req.ErrorMessage == null)
                {
                    return req.ResponseData.shareRideCourse;
                }
                else
                {
                    UnityEngine.Debug.LogError("Can't Get Reserved count: " + req.ErrorMessage);
                    return null;
                }
            }

            /// <summary>
            /// Returns up to 50 results for one user across all courses; the overload below narrows
            /// this to one course.
            /// </summary>
            public static async UniTask<ResultGame[]> GetResultHistory(int userId)
            {
                var req = CreateRequest<GetResultHistoryRequest>();
                req.AddParam("userId", userId);
                req.AddParam("take", 50);
                await req.Send();
                if (req.ErrorMessage == null)
                {
                    return req.ResponseData.results;
                }
                else
                {
                    UnityEngine.Debug.LogError("Can't Get Result History: " + req.ErrorMessage);
                    return null;
                }
            }
            /// <summary>
            /// Returns a BestResult from the GetBestResult request type. GetTraningBestResult uses
            /// the distinct GetBestResultRequest type and returns a ResultGame.
            /// </summary>
            public static async UniTask<BestResult> GetBestResult(int courseId)
            {
                UnityEngine.Debug.Log($"ID: {courseId}");
                var req = CreateRequest<GetBestResult>();
                req.AddParam("courseId", courseId);

                await req.Send();
                if (req.ErrorMessage == null)
                {
                    return req.ResponseData.result;
                }
                else
                {
                    UnityEngine.Debug.LogError("Can't Get Best Result: " + req.ErrorMessage);
                    return null;
                }

            }
            public static async UniTask<QuickLeaveResult> GetQuickLeaveResult(int userId, int courseId)
            {
                UnityEngine.Debug.Log($"ID: {userId}");
                var req = CreateRequest<GetResultCoursePlayerRequest>();
                req.AddParam("courseId", courseId);

                await req.Send();
                if (req.ErrorMessage == null)
                {
                    return req.ResponseData.ResultsQuickLeave;
                }
                else
                {
                    UnityEngine.Debug.LogError("Can't Get Quick Leave Result: " + req.ErrorMessage);
                    return null;
                }
            }
            /// <summary>
            /// Sends the same request as the single-argument overload with courseId added, so it
            /// returns up to 50 results for that user on that course.
            /// </summary>
            public static async UniTask<ResultGame[]> GetResultHistory(int userId, int courseId)
            {
                var req = CreateRequest<GetResultHistoryRequest>();
                req.AddParam("userId", userId);
                req.AddParam("courseId", courseId);
                req.AddParam("take", 50);
                await req.Send();
                if (req.ErrorMessage == null)
                {
                    return req.ResponseData.results;
                }
                else
                {
                    UnityEngine.Debug.LogError("Can't get result history: " + req.ErrorMessage);
                    return null;
                }
            }
            public static async UniTask<ResultGame> GetTraningBestResult(int courseId)
            {
                var req = CreateRequest<GetBestResultRequest>();
                req.AddParam("courseId", courseId);

                await req.Send();
                if (req.ErrorMessage == null)
                {
                    return req.ResponseData.result;
                }
                else
                {
                    UnityEngine.Debug.LogError("Can't get best result: " + req.ErrorMessage);
                    return null;
                }

            }
            public static async UniTask<GhostInfo[]> GetGhost(int courseId)
            {
                var req = CreateRequest<GetGhostRequest>();
                req.AddParam("courseId", courseId);

                await req.Send();
                if (req.ErrorMessage == null)
                {
                    return req.ResponseData.result;
                }
                else
                {
                    UnityEngine.Debug.LogError("Can't get ghost: " + req.ErrorMessage);
                    return null;
                }
            }
            public static async UniTask<PlayerInfo[]> GetShareRidePlayer(int courseId)
            {
                var req = CreateRequest<GetShareRidePlayersRequest>();
                // Builds the path as the base plus courseId and /players, so courseId 12 gives
                // .../12/players; the path is logged before sending.
                req.Path = req.Path + courseId.ToString() + "/players";
                UnityEngine.Debug.Log("path is " + req.Path);

                await req.Send();

                if (req.ErrorMessage == null)
                {
                    return req.ResponseData.sharePlayerInfos;
                }
                else
                {
                    UnityEngine.Debug.LogError("Can't get players: " + req.ErrorMessage);
                    return null;
                }
            }
            public static async UniTask<ShareRideCourse[]> GetNearestShareRide()
            {
                var req = CreateRequest<GetShareRideRequest>();
                // Asks for at most one VALID share ride, filtered by the current user's id as
                // playerId and ordered ascending, so the array holds zero or one element.
                // RuntimeData.user.info must be set.
                req.AddParam("take", 1);
                req.AddParam("status", (int)GetShareRidePlayersRequest.ShareRideInfos.Status.VALID);
                req.AddParam("playerId", RuntimeData.user.info.userId);
                req.AddParam("order", "asc");
                await req.Send();

                if (req.ErrorMessage == null)
                {
                    // Returns the raw array; filtering by start time is done in PlayMode, not
                    // here.
                    return req.ResponseData.shareRideInfos;
                }
                else
                {
                    UnityEngine.Debug.LogError("Can't get time: " + req.ErrorMessage);
                    return null;
                }
            }
            /// <summary>
            /// Plural of GetTraningBestResult: sends the same courseId query through a different
            /// request type and returns an array.
            /// </summary>
            public static async UniTask<ResultGame[]> GetTraningBestResults(int courseId)
            {
                var req = CreateRequest<GetBestResultsRequest>();
                req.AddParam("courseId", courseId);

                await req.Send();
                if (req.ErrorMessage == null)
                {
                    return req.ResponseData.result;
                }
                else
                {
                    UnityEngine.Debug.LogError("Can't get best results: " + req.ErrorMessage);
                    return null;
                }
            }

            /// <summary>
            /// -1 is the sentinel for leaving a filter out, so only the ids actually supplied
            /// become query parameters.
            /// </summary>
            public static async UniTask<PlayerRecord[]> GetCourseRecord(int courseId = -1, int shareRideId = -1, int take = 10)
            {
                var req = CreateRequest<GetCourseRecordRequest>();
                if (courseId != -1)
                    req.AddParam("courseId", courseId);
                if (shareRideId != -1)
                    req.AddParam("shareRideId", shareRideId);
                // Worked case: GetCourseRecord(shareRideId: 4) sends shareRideId=4 and take=10
                // with no courseId; with both defaults only take is sent.
                req.AddParam("take", take);

                await req.Send();
                if (req.ErrorMessage == null)
                {
                    return req.ResponseData.records;
                }
                else
                {
                    UnityEngine.Debug.LogError("Can't get course record: " + req.ErrorMessage);
                    return null;
                }
            }
        }
    }
}
