/// <summary>
/// Indices of SoundManager's bicycle sounds.
/// </summary>
public static class BGM
{
    public const int BICYCLE_RUN = 0;
}
