// Stand-in for the game's Colyseus room server: the voice-chat room (VOICE_<name>), a signalling relay between
// publishers and subscribers, whose ids are session ids. WEBRTC_PUBLISH announces WEBRTC_NEW_PUBLISHER to the
// others; WEBRTC_SUBSCRIBE answers with the publisher's offer (WEBRTC_SDP_OFFER); WEBRTC_SDP_ANSWER goes to the
// named peer; in WEBRTC_ICE_UPDATE the publisher id names the publisher whose voice the candidate is for: a
// subscriber's candidate goes to that publisher, a publisher's own to its subscribers. UPDATE_STATE_CAM_MIC is kept
// and sent to all, GET_STATE_CAM_MIC answers with all of them; WEBRTC_RESET_CALL goes to all; a publisher that
// leaves is announced (WEBRTC_PUBLISHER_CLOSED).
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Colyseus.Server
{
    internal sealed class VoiceRoomHandler : ServerRoom
    {
        readonly Dictionary<string, JToken> offers = new Dictionary<string, JToken>();
        readonly Dictionary<string, JObject> camMic = new Dictionary<string, JObject>();
        readonly Dictionary<string, HashSet<string>> subscribers = new Dictionary<string, HashSet<string>>();

        public override void OnCreate(JObject options) => CreateState();

        public override void OnJoin(ServerClient client, JObject options)
        {
            foreach (var publisher in offers.Keys)
                client.Send("WEBRTC_NEW_PUBLISHER", new JObject { ["publisherId"] = publisher, ["username"] = Client(publisher)?.Option("name") ?? "" });
        }

        public override void OnLeave(ServerClient client, bool consented)
        {
            camMic.Remove(client.SessionId);
            subscribers.Remove(client.SessionId);
            foreach (var set in subscribers.Values) set.Remove(client.SessionId);
            if (offers.Remove(client.SessionId))
                Broadcast("WEBRTC_PUBLISHER_CLOSED", new JObject { ["publisherId"] = client.SessionId });
        }

        public override void OnMessage(ServerClient client, string type, JToken message)
        {
            var peer = Client(message?.Type == JTokenType.Object ? message.Value<string>("publisherId") : null);
            switch (type)
            {
                case "WEBRTC_PUBLISH":
                    offers[client.SessionId] = message?["sdp"];
                    Broadcast("WEBRTC_NEW_PUBLISHER", new JObject { ["publisherId"] = client.SessionId, ["username"] = client.Option("name") ?? "" }, client);
                    break;
                case "WEBRTC_SUBSCRIBE":
                    if (peer == null || !offers.TryGetValue(peer.SessionId, out var offer)) break;
                    if (!subscribers.TryGetValue(peer.SessionId, out var set)) subscribers[peer.SessionId] = set = new HashSet<string>();
                    set.Add(client.SessionId);
                    client.Send("WEBRTC_SDP_OFFER", new JObject { ["publisherId"] = peer.SessionId, ["sdp"] = offer?.DeepClone() });
                    break;
                case "WEBRTC_SDP_ANSWER":
                    peer?.Send(type, new JObject { ["publisherId"] = client.SessionId, ["sdp"] = message["sdp"]?.DeepClone() });
                    break;
                case "WEBRTC_ICE_UPDATE":
                    if (peer == null) break;
                    var ice = new JObject { ["publisherId"] = peer.SessionId, ["ice"] = message["ice"]?.DeepClone() };
                    if (peer != client) peer.Send(type, ice);
                    else if (subscribers.TryGetValue(peer.SessionId, out var listeners))
                        foreach (var listener in listeners) Client(listener)?.Send(type, ice);
                    break;
                case "UPDATE_STATE_CAM_MIC":
                    if (!(message is JObject state)) break;
                    camMic[client.SessionId] = state;
                    Broadcast(type, new JObject { ["stateCamMic"] = state.DeepClone() });
                    break;
                case "GET_STATE_CAM_MIC":
                    client.Send(type, new JObject { ["users"] = new JArray(camMic.Values.Select(s => s.DeepClone())) });
                    break;
                case "WEBRTC_RESET_CALL":
                    offers.Clear();
                    subscribers.Clear();
                    Broadcast(type, null);
                    break;
            }
        }
    }
}
