using System;

namespace VoiceRoom.Schemas
{
    /// <summary>
    /// One publisher's camera and microphone state (true: on).
    /// </summary>
    [Serializable]
    public class StateCamMic
    {
        public string publisherId;
        public string username;
        public bool camera;
        public bool micro;
    }
}
