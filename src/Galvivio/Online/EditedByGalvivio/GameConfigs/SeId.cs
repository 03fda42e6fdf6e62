namespace Galvivio.Online.EditedByGalvivio.GameConfigs
{
    /// <summary>
    /// Sound effect ids for SoundManager.Play, each an index in SoundManager.effectClips.
    /// </summary>
    public static class SeId
    {
        public const int Click_Quit = 1;
    }
}
