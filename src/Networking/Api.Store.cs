/*
 * Fetches store catalogues and handles purchases and subscriptions. Each full catalogue (bicycles,
 * avatars, helmets and special items) is loaded by a public method that first awaits a private
 * count request. It then passes that count as take to a private list request, which caches the
 * list in RuntimeData before returning it. Separate calls return the free bicycle and avatar
 * lists, buy points, list subscription plans, and submit, register, check, cancel and renew
 * subscriptions. Failures are logged and turned into null, false or a false tuple carrying the
 * error text.
 */
using System;
using System.Collections.Generic;
using UniRx.Async;
using UnityEngine.SceneManagement;
using Random = UnityEngine.Random;
using UnityEngine;
using Networking.v1_0;
using Networking.v1_0.StoreInfo;

namespace Networking
{
    public static partial class Api
    {
        public static class Store
        {
            private static async UniTask<Bicycle[]> GetBicycleStoreList(int takeAmount)
            {
                var req = CreateRequest<GetBicycleStoreListRequest>("GET");
                req.AddParam("take", takeAmount);
                await req.Send();
                if (req.ErrorMessage == null)
                {
                    // The list is cached before returning, so RuntimeData.bicycleStores holds the
                    // last successful catalogue; a failed fetch leaves the previous value in
                    // place.
                    RuntimeData.bicycleStores = req.ResponseData.bicycles;
                    return req.ResponseData.bicycles;
                }
                else
                {
                    UnityEngine.Debug.LogError("Can't Get Bicycle Store List: " + req.ErrorMessage);
                    return null;
                }
            }
            private static async UniTask<int> GetBicycleStoreCount()
            {
                var req = CreateRequest<GetBicycleCountRequest>("GET");
                await req.Send();
                if (req.ErrorMessage == null)
                {
                    UnityEngine.Debug.Log($" {req.ResponseData.count}");
                    return req.ResponseData.count;
                }
                else
                {
                    UnityEngine.Debug.LogError("Can't get bicycle count: " + req.ErrorMessage);
                    // This 0 is what the list request then receives as take.
                    return 0;
                }
            }
            private static async UniTask<Avatar[]> GetAvatarStoreList(int takeAmount)
            {
                var req = CreateRequest<GetAvatarStoreListRequest>("GET");
                req.AddParam("take", takeAmount);
                await req.Send();
                if (req.ErrorMessage == null)
                {
                    // Cached in RuntimeData.avatarStores, following the same rule as the bicycle
                    // list.
                    RuntimeData.avatarStores = req.ResponseData.avatars;
                    return req.ResponseData.avatars;
                }
                else
                {
                    UnityEngine.Debug.LogError("Can't get avatar store List: " + req.ErrorMessage);
                    return null;
                }
            }
            private static async UniTask<int> GetAvatarStoreCount()
            {
                var req = CreateRequest<GetAvatarCountRequest>("GET");
                await req.Send();
                if (req.ErrorMessage == null)
                {
                    UnityEngine.Debug.Log($" {req.ResponseData.count}");
                    return req.ResponseData.count;
                }
                else
                {
                    UnityEngine.Debug.LogError("Can't get avatar count: " + req.ErrorMessage);
                    return 0;
                }
            }
            private static async UniTask<Helmet[]> GetHelmetStoreList(int takeAmount)
            {
                var req = CreateRequest<GetHelmetStoreListRequest>("GET");
                req.AddParam("take", takeAmount);
                await req.Send();
                if (req.ErrorMessage == null)
                {
                    // Cached in RuntimeData.helmetStores; a failed fetch leaves the old value.
                    RuntimeData.helmetStores = req.ResponseData.helmets;
                    return req.ResponseData.helmets;
                }
                else
                {
                    UnityEngine.Debug.LogError("Can't get avatar store List: " + req.ErrorMessage);
                    return null;
                }
            }
            private static async UniTask<int> GetHelmetStoreCount()
            {
                var req = CreateRequest<GetHelmetCountRequest>("GET");
                await req.Send();
                if (req.ErrorMessage == null)
                {
                    UnityEngine.Debug.Log($" {req.ResponseData.count}");
                    return req.ResponseData.count;
                }
                else
                {
                    UnityEngine.Debug.LogError("Can't get helmet count: " + req.ErrorMessage);
                    return 0;
                }
            }
            /// <summary>
            /// Makes two sequential requests: a count of 24 leads to a list request with take=24.
            /// Each public catalogue method follows this order.
            /// </summary>
            public static async UniTask<Bicycle[]> GetBicycleStoreList()
            {
                var count = await GetBicycleStoreCount();
                return await GetBicycleStoreList(count);
            }

            /// <summary>
            /// Same two-step order, for avatars.
            /// </summary>
            public static async UniTask<Avatar[]> GetAvatarStoreList()
            {
                var count = await GetAvatarStoreCount();
                return await GetAvatarStoreList(count);
            }
            /// <summary>
            /// Same again, for helmets.
            /// </summary>
            public static async UniTask<Helmet[]> GetHelmetStoreList()
            {
                var count = await GetHelmetStoreCount();
                return await GetHelmetStoreList(count);
            }
            /// <summary>
            /// Special-item catalogue, using the same count-then-fetch split as the others.
            /// </summary>
            private static async UniTask<SpecialItem[]> GetSpecialItemStoreList(int takeAmount)
            {
                var req = CreateRequest<GetSpecialItemStoreListRequest>("GET");
                req.AddParam("take", takeAmount);
                await req.Send();
                if (req.ErrorMessage == null)
                {
                    // Cached in RuntimeData.specialItems, which UseSpecialItem in Customize does
                    // not update.
                    RuntimeData.specialItems = req.ResponseData.specialItems;
                    return req.ResponseData.specialItems;
                }
                else
                {
                    UnityEngine.Debug.LogError("Can't get item store List: " + req.ErrorMessage);
                    return null;
                }
            }
            private static async UniTask<int> GetSpecialItemStoreCount()
            {
                var req = CreateRequest<GetSpecialItemCountRequest>("GET");
                await req.Send();
                if (req.ErrorMessage == null)
                {
                    UnityEngine.Debug.Log($" {req.ResponseData.count}");
                    return req.ResponseData.count;
                }
                else
                {
                    UnityEngine.Debug.LogError("Can't get item count: " + req.ErrorMessage);
                    return 0;
                }
            }
            public static async UniTask<SpecialItem[]> GetSpecialItemStoreList()
            {
                var count = await GetSpecialItemStoreCount();
                return await GetSpecialItemStoreList(count);
            }

            /// <summary>
            /// A single request with no take or count step, unlike the full catalogues.
            /// </summary>
            public static async UniTask<Bicycle[]> GetFreeBicycleStoreList()
            {
                var req = CreateRequest<GetBicycleStoreFreeListRequest>("GET");
                await req.Send();
                if (req.ErrorMessage == null)
                {
                    // The free list is nested one level deeper, under result.items, and is not
                    // cached.
                    return req.ResponseData.result.items;
                }
                else
                {
                    UnityEngine.Debug.LogError("Can't Get Bicycle Store List: " + req.ErrorMessage);
                    return null;
                }
            }
            /// <summary>
            /// Same shape as GetFreeBicycleStoreList, for avatars.
            /// </summary>
            public static async UniTask<Avatar[]> GetFreeAvatarStoreList()
            {
                var req = CreateRequest<GetAvatarStoreFreeListRequest>("GET");
                await req.Send();
                if (req.ErrorMessage == null)
                {
                    return req.ResponseData.result.items;
                }
                else
                {
                    UnityEngine.Debug.LogError("Can't get avatar store List: " + req.ErrorMessage);
                    return null;
                }
            }

            public static async UniTask<Tuple<bool, string>> BuyPoint(PostBuyPointRequest.PostObject postData)
            {
                var req = CreateRequest<PostBuyPointRequest>("POST");
                req.SetPostData(postData);
                await req.Send();
                if (req.ErrorMessage == null)
                {
                    // On success the tuple's string is the response Code, not a message; on
                    // failure it is the transport error text.
                    return new Tuple<bool, string>(true, req.ResponseData.Code);
                }
                else
                {
                    UnityEngine.Debug.LogError("Can't sent request buy point!: " + req.ErrorMessage);
                    return new Tuple<bool, string>(false, req.ErrorMessage);
                }
            }

            /// <summary>
            /// Plans are cached in RuntimeData.subscriptionPlans on success.
            /// </summary>
            public static async UniTask<Plan[]> GetSubscriptionPlanList()
            {
                var req = CreateRequest<GetSubscriptionPlanRequest>("GET");
                await req.Send();
                if(req.ErrorMessage == null)
                {
                    RuntimeData.subscriptionPlans = req.ResponseData.plans;
                    return req.ResponseData.plans;
                }
                else
                {
                    UnityEngine.Debug.LogError("Can't get subscription plan List: " + req.ErrorMessage);
                    return null;
                }
            }

            public static async UniTask<Tuple<bool, string>> SubscriptionIos(PostIosSubscription.PostObject postData)
            {
                var req = CreateRequest<PostIosSubscription>("POST");
                req.SetPostData(postData);
                await req.Send();
                if (req.ErrorMessage == null)
                {
                    // The flag and message come from the response body, so a request that reached
                    // the server can still return (false, message); only a transport failure
                    // returns req.ErrorMessage.
                    return new Tuple<bool, string>(req.ResponseData.Success, req.ResponseData.Message);
                }
                else
                {
                    UnityEngine.Debug.LogError("Can't Subscription Ios: " + req.ErrorMessage);
                    return new Tuple<bool, string>(false, req.ErrorMessage);
                }
            }

            public static async UniTask<Tuple<bool, string>> SubscriptionAndroid(PostAndroidSubscription.PostObject postData)
            {
                var req = CreateRequest<PostAndroidSubscription>("POST");
                req.SetPostData(postData);
                await req.Send();
                if (req.ErrorMessage == null)
                {
                    // Same contract as SubscriptionIos, for the Android request.
                    return new Tuple<bool, string>(req.ResponseData.Success, req.ResponseData.Message);
                }
                else
                {
                    UnityEngine.Debug.LogError("Can't Subscription android: " + req.ErrorMessage);
                    return new Tuple<bool, string>(false, req.ErrorMessage);
                }
            }

            /// <summary>
            /// Builds its own body from the enum argument instead of taking a prepared post object.
            /// </summary>
            public static async UniTask<bool> CancelSubscription(PatchSubscriptionCancelRequest.PlatformType platformType)
            {
                var req = CreateRequest<PatchSubscriptionCancelRequest>("PATCH");

                var patchData = new PatchSubscriptionCancelRequest.PatchObject
                {
                    platformType = platformType
                };

                req.SetPostData(patchData);
                await req.Send();
                if (req.ErrorMessage == null)
                {
                    return true;
                }
                else
                {
                    UnityEngine.Debug.LogError("Cancel Subscription Failed");
                    return false;
                }
            }

            public static async UniTask<bool> RenewSubscription()
            {
                // Sends a PATCH with no body; success is judged by ErrorMessage alone.
                var req = CreateRequest<PatchSubscriptionRenewalRequest>("PATCH");
                await req.Send();
                if (req.ErrorMessage == null)
                {
                    return true;
                }
                else
                {
                    UnityEngine.Debug.LogError("Account Delete Failed");
                    return false;
                }
            }

            public static async UniTask<PaymentInfo> RegisterSubscription(PostSubscriptionRegisterRequest.PostObject postData)
            {
                var req = CreateRequest<PostSubscriptionRegisterRequest>("POST");
                req.SetPostData(postData);
                await req.Send();
                if (req.ErrorMessage == null)
                {
                    // Returns the paymentInfo object, or null after logging when the request
                    // fails.
                    return req.ResponseData.paymentInfo;
                }
                else
                {
                    UnityEngine.Debug.LogError("RegisterSubscription Failed");
                    return null;
                }
            }

            public static async UniTask<bool> CheckSubscriptionStaus()
            {
                var req = CreateRequest<GetSubscriptionCheckRequest>("GET");
                await req.Send();
                if (req.ErrorMessage == null)
                {
                    // Returns isMember from the response. false is also returned on failure, so
                    // false alone does not tell a non-member from a failed check.
                    return req.ResponseData.isMember;
                }
                else
                {
                    UnityEngine.Debug.LogError("CheckSubscriptionStaus Failed");
                    return false;
                }
            }

            public static async UniTask<bool> SubscriptionByGiftCode(PostSubscriptionGiftCode.PostObject postData)
            {
                var req = CreateRequest<PostSubscriptionGiftCode>("POST");
                req.SetPostData(postData);
                await req.Send();
                if (req.ErrorMessage == null)
                {
                    // Returns the server's Success flag; transport failures also give false, after
                    // logging.
                    return req.ResponseData.Success;
                }
                else
                {
                    UnityEngine.Debug.LogError("Can't Subscription by GiftCode: " + req.ErrorMessage);
                    return false;
                }
            }
        }
    }
}
