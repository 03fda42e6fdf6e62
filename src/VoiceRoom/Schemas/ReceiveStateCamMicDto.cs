using System;
using System.Collections.Generic;

namespace VoiceRoom.Schemas
{
    /// <summary>
    /// GET_STATE_CAM_MIC, received: the camera and microphone state of every rider that reported one.
    /// </summary>
    [Serializable]
    public class ReceiveStateCamMicDto
    {
        public List<StateCamMic> users;
    }
}
