/*
 * Manages the logged-in user's profile, mail, friends and player searches. GetUserInfo fills
 * RuntimeData.user.info and is run again after successful profile and mail updates so the cached
 * info matches the server. The remaining calls are single requests that return one response field,
 * true or false, or null after logging; GetNumberOfMail uses -1 for failure. Methods that touch
 * RuntimeData.user assume a prior login created it.
 */
using System;
using UniRx.Async;
using UnityEngine.SceneManagement;
using Random = UnityEngine.Random;
using UnityEngine;
using Networking.v1_0;
using Mirabo.Extensions;

namespace Networking
{
    public static partial class Api
    {
        public static class User
        {
            public static async UniTask<bool> GetUserInfo()
            {
                var req = CreateRequest<GetUserInfoRequest>("GET");
                await req.Send();
                if (req.ErrorMessage == null)
                {
                    // Logs the username with rich-text color and bold markup for the Unity
                    // console.
                    Debug.Log(Mirabo.Extensions.RichText.Green(Mirabo.Extensions.RichText.Bold("User Name:"))
                              + " " + Mirabo.Extensions.RichText.DarkBlue(Mirabo.Extensions.RichText.Bold(req.ResponseData.userInfo.username)));
                    // Overwrites only info; RuntimeData.user must already exist, as Login creates
                    // it, or this assignment throws NullReferenceException.
                    RuntimeData.user.info = req.ResponseData.userInfo;
                    return true;
                }
                else
                {
                    UnityEngine.Debug.LogError("Can't Get User Info: " + req.ErrorMessage);
                    return false;
                }
            }

            public static async UniTask<bool> PutUserInfo(PutUserInfoRequest.PutObject putData)
            {
                var req = CreateRequest<PutUserInfoRequest>("PUT");
                req.SetPostData(putData);
                await req.Send();
                if (req.ErrorMessage == null)
                {
                    // Refreshes the cached info after the update. Its result is ignored, so true
                    // means only that the PUT succeeded.
                    await GetUserInfo();
                    return true;
                }
                else
                {
                    UnityEngine.Debug.LogError("Failed to put data!: " + req.ErrorMessage);
                    // On failure the error is also shown in a PopupOnlyOK popup, besides the false
                    // result.
                    UIPopupManager.CreatePopupByName<UIPopupBase>("PopupOnlyOK", req.ErrorMessage);
                    return false;
                }

            }

            public static async UniTask<Mail[]> GetMailInfo(int take, int skip)
            {

                var req = CreateRequest<GetMailRequest>("GET");
                // take and skip page through the mail list; take 20 and skip 40 asks for the third
                // page of 20.
                req.AddParam("take", take);
                req.AddParam("skip", skip);
                await req.Send();
                if (req.ErrorMessage == null)
                {
                    return req.ResponseData.mails;
                }
                else
                {
                    UnityEngine.Debug.LogError("Fail to get mailS!: " + req.ErrorMessage);
                    return null;
                }
            }
            public static async UniTask<bool> PutMailInfo(PutMailRequest.PutObject putData, int id)
            {
                var req = CreateRequest<PutMailRequest>("PUT");
                // The mail id is appended to the path, and the body carries the update.
                req.Path = req.Path + id.ToString();
                req.SetPostData(putData);
                await req.Send();
                if (req.ErrorMessage == null)
                {
                    // Re-reads user info after the mail update, as PutUserInfo does; the refresh
                    // result is ignored.
                    await GetUserInfo();
                    return true;
                }
                else
                {
                    UnityEngine.Debug.LogError("Failed to put mail!: " + req.ErrorMessage);
                    return false;
                }
            }
            /// <summary>
            /// Returns the friends array, or null after logging a failure.
            /// </summary>
            public static async UniTask<friend[]> GetFriendInfo()
            {
                var req = CreateRequest<GetFriendInfo>("GET");
                await req.Send();
                if (req.ErrorMessage == null)
                {
                    return req.ResponseData.friends;
                }
                else
                {
                    UnityEngine.Debug.LogError("Fail to get friends!: " + req.ErrorMessage);
                    return null;
                }
            }
            //friendRequestInfo
            public static async UniTask<friendRequestInfo[]> GetFriendRequest()
            {
                var req = CreateRequest<GetFriendRequest>("GET");
                await req.Send();
                if (req.ErrorMessage == null)
                {
                    return req.ResponseData.friendRequestInfos;
                }
                else
                {
                    UnityEngine.Debug.LogError("Fail to get friendRequests!: " + req.ErrorMessage);
                    return null;
                }
            }
            //friendInviteInfo
            public static async UniTask<friendInviteInfo[]> GetFriendInvite()
            {
                var req = CreateRequest<GetFriendInvite>("GET");
                await req.Send();
                if (req.ErrorMessage == null)
                {
                    // Returns friendInviteInfos; a failure uses the same log text as
                    // GetFriendRequest.
                    return req.ResponseData.friendInviteInfos;
                }
                else
                {
                    UnityEngine.Debug.LogError("Fail to get friendRequests!: " + req.ErrorMessage);
                    return null;
                }
            }

            /// <summary>
            /// Accept and deny send their own body types as separate PUT requests and return only
            /// whether the server accepted them.
            /// </summary>
            public static async UniTask<bool> PutFriendAccept(PutFriendAccept.PutObject putData)
            {
                var req = CreateRequest<PutFriendAccept>("PUT");
                req.SetPostData(putData);
                await req.Send();
                if (req.ErrorMessage == null)
                {
                    return true;
                }
                else
                {
                    UnityEngine.Debug.LogError("Failed to accept friend!: " + req.ErrorMessage);
                    return false;
                }

            }

            public static async UniTask<bool> PutFriendDeny(PutFriendDeny.PutObject putData)
            {
                var req = CreateRequest<PutFriendDeny>("PUT");
                req.SetPostData(putData);
                await req.Send();
                if (req.ErrorMessage == null)
                {
                    return true;
                }
                else
                {
                    UnityEngine.Debug.LogError("Failed to Deny friend!: " + req.ErrorMessage);
                    return false;
                }

            }
            public static async UniTask<inviteInfo> GetInviteMail(int mailId)
            {

                var req = CreateRequest<GetInviteMail>("GET");
                // The mail id is appended to the path, and the response's InviteInfo is returned.
                req.Path = req.Path + mailId.ToString();

                await req.Send();
                if (req.ErrorMessage == null)
                {
                    return req.ResponseData.InviteInfo;
                }
                else
                {
                    UnityEngine.Debug.LogError("Failed to get invite mail!: " + req.ErrorMessage);
                    return null;
                }

            }

            /// <summary>
            /// Searches by keyword as a query parameter and returns the matching UserInfo records,
            /// or null on failure.
            /// </summary>
            public static async UniTask<UserInfo[]> SearchPlayer(string keyword)
            {
                var req = CreateRequest<SearchPlayer>("GET");
                req.AddParam("keyword", keyword);

                await req.Send();
                if (req.ErrorMessage == null)
                {
                    return req.ResponseData.friendsInfo;
                }
                else
                {
                    UnityEngine.Debug.LogError("Failed to search friend!: " + req.ErrorMessage);
                    return null;
                }
            }

            public static async UniTask<MissionSummaryData> PlayerSummary(int playerID)
            {
                var req = CreateRequest<GetMissionSummary>();
                // Uses the default GET and appends the player id to the path.
                req.Path = req.Path + playerID.ToString();
                await req.Send();
                if (req.ErrorMessage == null)
                {
                    return req.ResponseData.missionSummaryData;
                }
                else
                {
                    UnityEngine.Debug.LogError("Failed to get Mission Summary!: " + req.ErrorMessage);
                    return null;
                }

            }

            public static async UniTask<UserInfo> SearchPlayerById(int id)
            {
                var req = CreateRequest<SearchPlayerID>("GET");
                // Looks up by id through a path append, returning a single UserInfo from
                // friendInfo.
                req.Path = req.Path + id.ToString();
                await req.Send();
                if (req.ErrorMessage == null)
                {
                    return req.ResponseData.friendInfo;
                }
                else
                {
                    UnityEngine.Debug.LogError("Failed to search friend!: " + req.ErrorMessage);
                    return null;
                }
            }

            public static async UniTask<UserInfo[]> SearchPlayerId(int id)
            {
                var req = CreateRequest<SearchPlayer>();
                // Unlike SearchPlayerById, this sends the id as an HTTP header named id on the
                // keyword search request and returns an array.
                req.AddHeader("id", id.ToString());
                await req.Send();
                if (req.ErrorMessage == null)
                {
                    return req.ResponseData.friendsInfo;
                }
                else
                {
                    UnityEngine.Debug.LogError("Failed to search friend!: " + req.ErrorMessage);
                    return null;
                }
            }

            public static async UniTask<bool> SendFriendReqeust(SendFriendRequest.PostObject postData)
            {
                // Posts the friend request body and returns true once the server accepts it.
                var req = CreateRequest<SendFriendRequest>("POST");
                req.SetPostData(postData);
                await req.Send();
                if (req.ErrorMessage == null)
                {
                    return true;
                }
                else
                {
                    UnityEngine.Debug.LogError("Failed to send friend request!: " + req.ErrorMessage);
                    return false;
                }
            }
            public static async UniTask<int> GetNumberOfMail()
            {
                var req = CreateRequest<MailCount>("GET");
                await req.Send();
                if (req.ErrorMessage == null)
                {
                    return req.ResponseData.mailCount;
                }
                else
                {
                    UnityEngine.Debug.LogError("Failed to send count mail request!: " + req.ErrorMessage);
                    // -1 marks failure, so it cannot be confused with a real count of 0.
                    return -1;
                }
            }
        }
    }
}
