using System;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

namespace Networking
{
    /// <summary>
    /// The shared config: the hosts come from StreamingAssets/ApiConfig.json, read once on first
    /// use; the Authorization header carries the logged-in user's access token.
    /// </summary>
    public class ApiStreamingAssetsConfig : IRequestConfig
    {
        public const string FileName = "ApiConfig.json";

        [Serializable]
        public class Settings
        {
            [JsonProperty("domain")] public string Domain;
            [JsonProperty("assetDomain")] public string AssetDomain;
        }

        private Settings settings;

        private Settings Current
        {
            get
            {
                if (settings == null)
                {
                    settings = Read();
                }
                return settings;
            }
        }

        public string Domain => Current.Domain;

        /// <summary>
        /// Host of the downloadable assets (course data, asset bundles, music).
        /// </summary>
        public string AssetDomain => Current.AssetDomain;

        public string Authorization => BearerToken();

        /// <summary>
        /// "Bearer " and the access token of RuntimeData.user, or null when nobody is logged in.
        /// </summary>
        public static string BearerToken()
        {
            var token = RuntimeData.user?.AccessToken;
            return string.IsNullOrEmpty(token) ? null : "Bearer " + token;
        }

        private static Settings Read()
        {
            var path = Path.Combine(Application.streamingAssetsPath, FileName);
            if (!File.Exists(path))
            {
                Debug.LogError("API settings not found: " + path);
                return new Settings { Domain = "", AssetDomain = "" };
            }
            var read = JsonConvert.DeserializeObject<Settings>(File.ReadAllText(path)) ?? new Settings();
            read.Domain = read.Domain ?? "";
            read.AssetDomain = read.AssetDomain ?? read.Domain;
            return read;
        }
    }
}
