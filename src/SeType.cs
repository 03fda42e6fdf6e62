/// <summary>
/// Sound effects by their index in SoundManager.effectClips.
/// </summary>
public enum SeType
{
    TapOk = 0,
}
