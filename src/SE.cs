/// <summary>
/// Sound effect ids by their older names, for SoundManager.Play: the same indexes in
/// SoundManager.effectClips as SeType.
/// </summary>
public static class SE
{
    public const int CLICK_01 = (int)SeType.TapOk;
}
