using System;

namespace Mirabo.VoiceCall
{
    /// <summary>
    /// The voice room as the signalers use it. Ids are the room's session ids; on the incoming side
    /// the publisher id names the publisher whose voice the message is about.
    /// </summary>
    public interface ISignalingClientApi
    {
        event Action<string, bool, bool> OnStateCamMic;
        event Action<SdpData> OnSdpAnswer;
        event Action<string, SdpData> OnSdpOffer;
        event Action<string, IceData> OnIceUpdate;

        void SendOffer(SdpData sdp);
        void SendAnswer(string otherPeerId, SdpData sdp);
        void SendIceUpdate(string otherPeerId, IceData ice);
        void UpdateCamMicStatus(string publisherId, string username, bool camState, bool micState);
    }
}
