using System.IO;
using Newtonsoft.Json.Linq;
using UniRx.Async;
using UnityEngine;

/// <summary>
/// The application settings of StreamingAssets/AppConfig.json: which map the course screens show,
/// and the Vimeo access token. Until Load has run they keep their defaults.
/// </summary>
public static class AppConfig
{
    const string FileName = "AppConfig.json";

    public static bool USE_MAP_BOX { get; private set; }
    public static string VIMEO_TOKEN { get; private set; } = "";

    public static UniTask Load()
    {
        var path = Path.Combine(Application.streamingAssetsPath, FileName);
        if (!File.Exists(path))
        {
            Debug.LogError("AppConfig: no settings file " + path);
            return UniTask.CompletedTask;
        }

        var settings = JObject.Parse(File.ReadAllText(path));
        USE_MAP_BOX = settings.Value<bool?>("USE_MAP_BOX") ?? false;
        VIMEO_TOKEN = settings.Value<string>("VIMEO_TOKEN") ?? "";
        return UniTask.CompletedTask;
    }
}
