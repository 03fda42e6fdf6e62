using System;

namespace VoiceRoom.Schemas
{
    /// <summary>
    /// The empty body of GET_STATE_CAM_MIC and WEBRTC_RESET_CALL.
    /// </summary>
    [Serializable]
    public class ResetReq
    {
    }
}
