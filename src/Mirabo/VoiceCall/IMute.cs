namespace Mirabo.VoiceCall
{
    /// <summary>
    /// A publishing peer whose microphone can be muted.
    /// </summary>
    public interface IMute
    {
        bool IsMute { get; set; }
    }
}
