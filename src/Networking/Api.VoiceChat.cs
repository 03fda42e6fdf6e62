/*
 * Creates a voice chat room through a request aimed at a separate domain, returning a bool and
 * message tuple.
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
        public static class VoiceChat
        {
            public static async UniTask<Tuple<bool, string>> RegisterVoiceChatRoom(PostCreateVoiceChatRoomRequest.PostObject postData)
            {
                // Builds a fresh ApiConfig whose Domain is the shared Config.Domain with voice
                // appended, so a Domain ending in api/ becomes api/voice; only Domain is set on
                // it.
                var config = new ApiConfig
                {
                    Domain = Api.Config.Domain + "voice"
                };
                // The custom config only feeds InitializeRequest; the Authorization header still
                // comes from the shared Api.Config.
                var req = CreateRequest<PostCreateVoiceChatRoomRequest>("POST", config);
                req.SetPostData(postData);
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
                        // Malformed error bodies are swallowed, leaving the message null; the
                        // message is used only for a 403.
                        errorMessage = req.Data != null ? JsonConvert.DeserializeObject<ForbiddenStatusCode>(req.Data)?.Message : null;
                    }
                    catch (JsonException)
                    {
                    }
                    var errorResponse = (int)req.StatusCode == (int)PostLoginRequest.StatusCode.ERROR_CODE_403 ? errorMessage : req.ErrorMessage;

                    return new Tuple<bool, string>(false, errorResponse);
                }
            }
        }
    }
}
