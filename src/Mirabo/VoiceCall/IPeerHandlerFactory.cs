namespace Mirabo.VoiceCall
{
    /// <summary>
    /// Makes the peer handlers of a call: one publishing handler for this rider's voice, one
    /// subscribing handler per other publisher.
    /// </summary>
    public interface IPeerHandlerFactory
    {
        UpPeerHandler CreateUpPeerHandler(string peerId, string username, ISignaler signaler);
        DownPeerHandler CreateDownPeerHandler(string peerId, string username, ISignaler signaler);
    }
}
