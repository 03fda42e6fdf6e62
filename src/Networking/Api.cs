/*
 * Builds every request used by the Api partial classes. CreateRequest makes a typed request, sets
 * its method and its URL or path from attributes, initializes it with a configuration, and adds
 * the Authorization header when the request asks for one. The shared Config is an
 * ApiStreamingAssetsConfig by default and can be replaced at runtime; a replacement applies to all
 * later requests.
 */
using Networking.v1_0;
using UnityEngine;
using System;
using System.Net;
using UniRx.Async;
using Random = System.Random;
using UnityEngine.Networking;
using Mirabo.Extensions;
using UnityEngine.SceneManagement;
using Networking.v1_0.StoreInfo;
using Newtonsoft.Json;

namespace Networking
{
	public static partial class Api
	{
        static IRequestConfig config = new ApiStreamingAssetsConfig();
        public static IRequestConfig Config
        {
            get
            {
                return config;
            }

            set
            {
                config = value;
            }
        }

        public static T CreateRequest<T>(string method = "GET", IRequestConfig config = null) where T : IRequest, new()
		{
			var request = HttpClient.CreateRequest<T>();
			request.Method = method;
            request.Url = request.GetUrlAttribute();
            // An explicit URL attribute wins; the path attribute is read only when no URL is set.
            if (request.Url.IsNullOrEmpty())
			    request.Path = request.GetPathAttribute();

            // A per-call config, such as the one VoiceChat passes, replaces the shared one for
            // initialization only.
            if (config != null)
                request.InitializeRequest(config);
            else
                request.InitializeRequest(Config);

			CreateBasicHeaders(request);


			return request;
		}

        static void CreateBasicHeaders(IRequest request)
        {
            if (request.IsAuthorize)
            {
                // Always uses the shared Config's Authorization, even when a per-call config was
                // given; a null value becomes an empty header.
                request.AddHeader("Authorization", Config.Authorization ?? "");
            }
        }

        /// <summary>
        /// The error body shape used by every class here except Auth, which declares its own.
        /// </summary>
        public class ForbiddenStatusCode
        {
            [JsonProperty(propertyName: "statusCode")]
            public string StatusCode
            {
                get;
                set;
            }

            [JsonProperty(propertyName: "message")]
            public string Message
            {
                get;
                set;
            }
        }
	}
}
