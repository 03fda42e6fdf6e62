using System;

namespace VoiceRoom.Schemas
{
    /// <summary>
    /// UPDATE_STATE_CAM_MIC, received: one rider's camera and microphone state.
    /// </summary>
    [Serializable]
    public class OnStateCamMicDto
    {
        public StateCamMic stateCamMic;
    }
}
