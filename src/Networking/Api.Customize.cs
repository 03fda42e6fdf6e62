/*
 * Sends the customization calls that equip, buy or use bicycles, avatars, helmets and special
 * items, and reads single bicycles and avatars by id. The seven write methods share one shape.
 * Each sets a typed PUT body, sends the request, and folds the outcome into a bool and message
 * tuple by the rule in the summary above ChangeBicycle. The two readers append the id to the path
 * and return the response item, or null after logging. None of these methods update RuntimeData.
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
        public static class Customize
        {
            /// <summary>
            /// Every Change, Buy and Use call here returns (true, null) on success. On failure it
            /// returns the server's message for a 403 and the transport error text otherwise. The
            /// 403 value comes from the PostLoginRequest status enum, and the body is parsed only
            /// when the status is 403.
            /// </summary>
            public static async UniTask<Tuple<bool, string>> ChangeBicycle(PutCustomizeBicycleRequest.PutObject putData)
            {
                // Every write call in this class uses PUT, purchases included.
                var req = CreateRequest<PutCustomizeBicycleRequest>("PUT");
                req.SetPostData(putData);
                await req.Send();
                if (req.ErrorMessage == null)
                {
                    // A success carries no payload, so the tuple's message is null whenever the
                    // flag is true.
                    return new Tuple<bool, string>(true, null);
                }
                else
                {
                    // Status is checked before Data, so the body is parsed only for 403. The parse
                    // has no try/catch, so a 403 body that is not JSON throws JsonException out of
                    // the method.
                    var errorMessage = (int)req.StatusCode == (int)PostLoginRequest.StatusCode.ERROR_CODE_403 && req.Data != null ? JsonConvert.DeserializeObject<ForbiddenStatusCode>(req.Data).Message : null;
                    // Worked case: StatusCode 403 with body {"message":"not owned"} yields (false,
                    // "not owned"); 403 with no body yields (false, null); 500 yields (false,
                    // req.ErrorMessage).
                    var errorResponse = (int)req.StatusCode == (int)PostLoginRequest.StatusCode.ERROR_CODE_403 ? errorMessage : req.ErrorMessage;

                    return new Tuple<bool, string>(false, errorResponse);
                }
            }

            /// <summary>
            /// Same flow as ChangeBicycle, using the avatar request and body types.
            /// </summary>
            public static async UniTask<Tuple<bool, string>> ChangeAvatar(PutCustomizeAvatarRequest.PutObject putData)
            {
                var req = CreateRequest<PutCustomizeAvatarRequest>("PUT");
                req.SetPostData(putData);
                await req.Send();
                if (req.ErrorMessage == null)
                {
                    return new Tuple<bool, string>(true, null);
                }
                else
                {
                    var errorMessage = (int)req.StatusCode == (int)PostLoginRequest.StatusCode.ERROR_CODE_403 && req.Data != null ? JsonConvert.DeserializeObject<ForbiddenStatusCode>(req.Data).Message : null;
                    var errorResponse = (int)req.StatusCode == (int)PostLoginRequest.StatusCode.ERROR_CODE_403 ? errorMessage : req.ErrorMessage;

                    return new Tuple<bool, string>(false, errorResponse);
                }
            }
            /// <summary>
            /// Same flow again, for helmets.
            /// </summary>
            public static async UniTask<Tuple<bool, string>> ChangeHelmet(PutCustomizeHelmetRequest.PutObject putData)
            {
                var req = CreateRequest<PutCustomizeHelmetRequest>("PUT");
                req.SetPostData(putData);
                await req.Send();
                if (req.ErrorMessage == null)
                {
                    return new Tuple<bool, string>(true, null);
                }
                else
                {
                    var errorMessage = (int)req.StatusCode == (int)PostLoginRequest.StatusCode.ERROR_CODE_403 && req.Data != null ? JsonConvert.DeserializeObject<ForbiddenStatusCode>(req.Data).Message : null;
                    var errorResponse = (int)req.StatusCode == (int)PostLoginRequest.StatusCode.ERROR_CODE_403 ? errorMessage : req.ErrorMessage;

                    return new Tuple<bool, string>(false, errorResponse);
                }
            }

            /// <summary>
            /// This purchase call has the same tuple contract. Nothing here deducts currency or
            /// records ownership on the client.
            /// </summary>
            public static async UniTask<Tuple<bool, string>> BuyBicycle(PutBuyBicycleRequest.PutObject putData)
            {
                var req = CreateRequest<PutBuyBicycleRequest>("PUT");
                req.SetPostData(putData);
                await req.Send();
                if (req.ErrorMessage == null)
                {
                    return new Tuple<bool, string>(true, null);
                }
                else
                {
                    var errorMessage = (int)req.StatusCode == (int)PostLoginRequest.StatusCode.ERROR_CODE_403 && req.Data != null ? JsonConvert.DeserializeObject<ForbiddenStatusCode>(req.Data).Message : null;
                    var errorResponse = (int)req.StatusCode == (int)PostLoginRequest.StatusCode.ERROR_CODE_403 ? errorMessage : req.ErrorMessage;

                    return new Tuple<bool, string>(false, errorResponse);
                }
            }
            /// <summary>
            /// Avatar purchase, with the same contract as BuyBicycle.
            /// </summary>
            public static async UniTask<Tuple<bool, string>> BuyAvatar(PutBuyAvatarRequest.PutObject putData)
            {
                var req = CreateRequest<PutBuyAvatarRequest>("PUT");
                req.SetPostData(putData);
                await req.Send();
                if (req.ErrorMessage == null)
                {
                    return new Tuple<bool, string>(true, null);
                }
                else
                {
                    var errorMessage = (int)req.StatusCode == (int)PostLoginRequest.StatusCode.ERROR_CODE_403 && req.Data != null ? JsonConvert.DeserializeObject<ForbiddenStatusCode>(req.Data).Message : null;
                    var errorResponse = (int)req.StatusCode == (int)PostLoginRequest.StatusCode.ERROR_CODE_403 ? errorMessage : req.ErrorMessage;
                    return new Tuple<bool, string>(false, errorResponse);
                }
            }
            /// <summary>
            /// Helmet purchase, with the same contract.
            /// </summary>
            public static async UniTask<Tuple<bool, string>> BuyHelmet(PutBuyHelmetRequest.PutObject putData)
            {
                var req = CreateRequest<PutBuyHelmetRequest>("PUT");
                req.SetPostData(putData);
                await req.Send();
                if (req.ErrorMessage == null)
                {
                    return new Tuple<bool, string>(true, null);
                }
                else
                {
                    var errorMessage = (int)req.StatusCode == (int)PostLoginRequest.StatusCode.ERROR_CODE_403 && req.Data != null ? JsonConvert.DeserializeObject<ForbiddenStatusCode>(req.Data).Message : null;
                    var errorResponse = (int)req.StatusCode == (int)PostLoginRequest.StatusCode.ERROR_CODE_403 ? errorMessage : req.ErrorMessage;
                    return new Tuple<bool, string>(false, errorResponse);
                }
            }
            /// <summary>
            /// Special-item purchase, with the same contract.
            /// </summary>
            public static async UniTask<Tuple<bool, string>> BuySpecialItem(PutBuySpecialItemRequest.PutObject putData)
            {
                var req = CreateRequest<PutBuySpecialItemRequest>("PUT");
                req.SetPostData(putData);
                await req.Send();
                if (req.ErrorMessage == null)
                {
                    return new Tuple<bool, string>(true, null);
                }
                else
                {
                    var errorMessage = (int)req.StatusCode == (int)PostLoginRequest.StatusCode.ERROR_CODE_403 && req.Data != null ? JsonConvert.DeserializeObject<ForbiddenStatusCode>(req.Data).Message : null;
                    var errorResponse = (int)req.StatusCode == (int)PostLoginRequest.StatusCode.ERROR_CODE_403 ? errorMessage : req.ErrorMessage;
                    return new Tuple<bool, string>(false, errorResponse);
                }
            }
            /// <summary>
            /// Consumes a special item. Success means only that the server accepted the PUT;
            /// RuntimeData.specialItems is not touched.
            /// </summary>
            public static async UniTask<Tuple<bool, string>> UseSpecialItem(PutUseItemRequest.PutObject putData)
            {
                var req = CreateRequest<PutUseItemRequest>("PUT");
                req.SetPostData(putData);
                await req.Send();
                if (req.ErrorMessage == null)
                {
                    return new Tuple<bool, string>(true, null);
                }
                else
                {
                    var errorMessage = (int)req.StatusCode == (int)PostLoginRequest.StatusCode.ERROR_CODE_403 && req.Data != null ? JsonConvert.DeserializeObject<ForbiddenStatusCode>(req.Data).Message : null;
                    var errorResponse = (int)req.StatusCode == (int)PostLoginRequest.StatusCode.ERROR_CODE_403 ? errorMessage : req.ErrorMessage;
                    return new Tuple<bool, string>(false, errorResponse);
                }
            }

            public static async UniTask<Bicycle> GetBicycleFromId(int id)
            {
                var req = CreateRequest<GetBicycleFromIdRequest>();
                // The id is appended straight onto the path attribute; a path ending in a slash
                // plus id 3 gives .../3.
                req.Path += id.ToString();
                await req.Send();
                if (req.ErrorMessage == null)
                {
                    return req.ResponseData.bicycle;
                }
                else
                {
                    // Returns null after logging when the lookup fails, so callers must check for
                    // null before reading the bicycle.
                    UnityEngine.Debug.LogError("Can't Get Bicycle: " + req.ErrorMessage);
                    return null;
                }
            }
            /// <summary>
            /// Same path-append lookup as GetBicycleFromId, returning the avatar field.
            /// </summary>
            public static async UniTask<Avatar> GetAvatarFromId(int id)
            {
                var req = CreateRequest<GetAvatarFromIdRequest>();
                req.Path += id.ToString();
                await req.Send();
                if (req.ErrorMessage == null)
                {
                    return req.ResponseData.avatar;
                }
                else
                {
                    UnityEngine.Debug.LogError("Can't Get Avatar: " + req.ErrorMessage);
                    return null;
                }
            }
        }
    }
}
