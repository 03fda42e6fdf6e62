using UnityEngine;

public static class PlatformExtensions
{
    /// <summary>
    /// The family of a Unity platform; Linux and WebGL count as Win.
    /// </summary>
    public static Platforms ToPlatforms(this RuntimePlatform platform)
    {
        switch (platform)
        {
            case RuntimePlatform.OSXEditor:
            case RuntimePlatform.OSXPlayer:
                return Platforms.Mac;
            case RuntimePlatform.Android:
                return Platforms.Android;
            case RuntimePlatform.IPhonePlayer:
                return Platforms.iOS;
            default:
                return Platforms.Win;
        }
    }

    /// <summary>
    /// The platform's name in server queries: "win", "mac", "android" or "ios".
    /// </summary>
    public static string ToPlatformString(this RuntimePlatform platform)
    {
        return platform.ToPlatforms().ToString().ToLowerInvariant();
    }
}
