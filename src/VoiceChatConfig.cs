using System.IO;
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// The voice-chat demo's hosts, from StreamingAssets/VoiceChatConfig.json, read once on first use:
/// the login host (apiUrl, for /api/login and /api/profile), the signalling room server (syncUrl)
/// and the room-creation address (roomsUrl).
/// </summary>
public static class VoiceChatConfig
{
    const string FileName = "VoiceChatConfig.json";

    private static JObject settings;

    public static string ApiUrl => Read("apiUrl");

    public static string SyncUrl => Read("syncUrl");

    public static string RoomsUrl => Read("roomsUrl");

    private static string Read(string key)
    {
        if (settings == null)
        {
            var path = Path.Combine(Application.streamingAssetsPath, FileName);
            if (!File.Exists(path))
            {
                Debug.LogError("VoiceChatConfig: no settings file " + path);
                return "";
            }

            settings = JObject.Parse(File.ReadAllText(path));
        }

        return settings.Value<string>(key) ?? "";
    }
}
