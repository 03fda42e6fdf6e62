/// <summary>
/// The platform families the game tells apart (RuntimeData.RuntimePlatform).
/// </summary>
public enum Platforms
{
    Win,
    Mac,
    Android,
    iOS
}
