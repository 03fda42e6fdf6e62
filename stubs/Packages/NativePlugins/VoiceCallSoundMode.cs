// Stand-in for the native voice-call sound-mode plugin (a device call): there is no audio route to switch here.
public static class VoiceCallSoundMode
{
    public static bool IsCommunicationDevice { get; private set; }

    /// <summary>Routes audio for a call; the stand-in only records it.</summary>
    public static void SetCommunicationDevice() => IsCommunicationDevice = true;
}
