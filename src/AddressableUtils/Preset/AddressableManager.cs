using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UniRx.Async;
using UnityEngine;
using UnityEngine.Networking;

namespace AddressableUtils.Preset
{
    /// <summary>
    /// The addressable content: what the build ships under StreamingAssets, and what a remote
    /// catalog names on the asset host. The settings file AddressableSettings.json gives the
    /// build's asset version, hash and environment, and the host.
    /// </summary>
    public static class AddressableManager
    {
        const string SettingsFileName = "AddressableSettings.json";

        public class AddressableBuildInfo
        {
            [JsonProperty("assetVersion")] public string AssetVerson { get; set; }
            [JsonProperty("assetHash")] public string AssetHash { get; set; }
            [JsonProperty("environment")] public string Environment { get; set; }
            [JsonProperty("remoteLoadPath")] public string RemoteLoadPath { get; set; }
        }

        static AddressableBuildInfo s_buildInfo;
        static Dictionary<string, string> s_remoteCatalog;

        /// <summary>
        /// Read from the settings file on first use.
        /// </summary>
        public static AddressableBuildInfo BuildInfo => s_buildInfo ?? (s_buildInfo = ReadSettings());

        public static bool IsInitialized { get; private set; }

        public static UniTask InitializeAsync()
        {
            s_buildInfo = ReadSettings();
            s_remoteCatalog = null;
            IsInitialized = true;
            Debug.Log($"Addressables: asset version {BuildInfo.AssetVerson}, hash {BuildInfo.AssetHash}, environment {BuildInfo.Environment}");
            return UniTask.CompletedTask;
        }

        /// <summary>
        /// Loads the catalog of the given hash from the asset host: a JSON object from address to
        /// path on the host. The addresses it names are then loaded from the host; without it, or
        /// when it cannot be had, the content that the build ships is used.
        /// </summary>
        public static async UniTask UpdateRemoteCatalogAsync(string hash)
        {
            var url = $"{BuildInfo.RemoteLoadPath?.TrimEnd('/')}/{hash}/catalog.json";
            using (var request = UnityWebRequest.Get(url))
            {
                await request.SendWebRequest();
                if (request.result != UnityWebRequest.Result.Success)
                {
                    Debug.LogWarning($"Addressables: no catalog {url} ({request.error}); the build's content stays in use.");
                    return;
                }

                var catalog = JsonConvert.DeserializeObject<Dictionary<string, string>>(request.downloadHandler.text) ?? new Dictionary<string, string>();
                s_remoteCatalog = new Dictionary<string, string>();
                foreach (var entry in catalog)
                {
                    s_remoteCatalog[entry.Key] = $"{BuildInfo.RemoteLoadPath.TrimEnd('/')}/{hash}/{entry.Value.TrimStart('/')}";
                }
                Debug.Log($"Addressables: catalog {hash} names {s_remoteCatalog.Count} assets.");
            }
        }

        /// <summary>
        /// The bytes of the asset at the address: from the host when the remote catalog names it,
        /// else from the build's content.
        /// </summary>
        public static async UniTask<byte[]> LoadBytesAsync(string address)
        {
            if (s_remoteCatalog != null && s_remoteCatalog.TryGetValue(address, out var url))
            {
                using (var request = UnityWebRequest.Get(url))
                {
                    await request.SendWebRequest();
                    if (request.result == UnityWebRequest.Result.Success)
                    {
                        return request.downloadHandler.data;
                    }
                    Debug.LogWarning($"Addressables: {url} failed ({request.error}); the build's {address} is used.");
                }
            }

            var path = Path.Combine(Application.streamingAssetsPath, address);
            if (!File.Exists(path))
            {
                throw new FileNotFoundException($"Addressables: no asset at {address}", path);
            }
            return File.ReadAllBytes(path);
        }

        static AddressableBuildInfo ReadSettings()
        {
            var path = Path.Combine(Application.streamingAssetsPath, SettingsFileName);
            if (!File.Exists(path))
            {
                Debug.LogError($"Addressables: no settings file {path}");
                return new AddressableBuildInfo();
            }
            return JsonConvert.DeserializeObject<AddressableBuildInfo>(File.ReadAllText(path)) ?? new AddressableBuildInfo();
        }
    }
}
