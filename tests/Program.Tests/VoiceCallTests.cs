using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using Colyseus;
using jp.co.galvivio.Application.RoomManagement;
using Mirabo.VoiceCall;
using UnityEngine;
using UnityEngine.Audio;
using VoiceRoom.Schemas;
using Xunit;
using Object = UnityEngine.Object;

namespace Program.Tests
{
    /// <summary>The voice chat through WELVOVEXVoiceCallController.Attach, as VoiceRoom.Attach calls it for the ride
    /// (isHost: the game room's host), with riders of one share ride in the in-process voice room.</summary>
    public class VoiceCallTests
    {
        internal sealed class Rider
        {
            public ColyseusRoom<VoiceRoomState> Room;
            public WELVOVEXVoiceCallController Call;
            public string Session => Room.SessionId;
            /// <summary>
            /// The controller's private handlers are read by reflection. If the field is renamed,
            /// GetField returns null and the read throws.
            /// </summary>
            public UpPeerHandler Up => Field<UpPeerHandler>(Call, "_upPeerHandler");
            public Dictionary<string, DownPeerHandler> Down => Field<Dictionary<string, DownPeerHandler>>(Call, "_downPeerHandlers");
        }

        /// <summary>Joins the share ride's voice room as the ride does and attaches a call made from the voice-call prefab.</summary>
        internal static async Task<Rider> Join(int shareRideId, int userId, bool host)
        {
            var roomName = "Room-" + shareRideId;
            // The room is named "VOICE_Room-" plus the share ride id, so riders with the same id
            // meet in one room.
            var room = await new ColyseusClient(RoomConfig.Room.voiceRoomDomain).JoinOrCreate<VoiceRoomState>("VOICE_" + roomName,
                new Dictionary<string, object> { { "userId", userId }, { "name", "rider" + userId }, { "roomName", roomName }, { "userToken", "t" + userId } });
            var call = Object.Instantiate(Scenes.VoiceCall.Prefab);
            await call.Attach(room, host);
            return new Rider { Room = room, Call = call };
        }

        /// <summary>The sound manager whose voice mixer group the subscribed voices play into.</summary>
        internal static void SoundManagerWithVoiceGroup()
        {
            var sound = new GameObject("SoundManager").AddComponent<SoundManager>();
            // One clip one second long: 44100 samples per channel at 44100 Hz, with two channels.
            sound.musicClips = new[] { AudioClip.Create("music", 44100, 2, 44100, false) };
            sound.voiceAudioMixerGroup = new AudioMixerGroup { name = "Voice", audioMixer = new AudioMixer() };
        }

        internal static async Task Until(Func<bool> condition, string what)
        {
            // At most 500 polls 10 ms apart, about 5 s in all. The check after the loop still
            // counts a condition met during the last wait.
            for (var i = 0; i < 500 && !condition(); i++) await Task.Delay(10);
            if (!condition()) throw new TimeoutException(what);
        }

        static T Field<T>(object target, string name) =>
            (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);

        [Fact]
        public void TheHostPublishesTheSecondRiderHearsItAndSeesTheMute()
        {
            var (connected, hostConnected, mutedSeen, sourceMuted, unmutedSeen) = PlayerLoop.Run<(bool, bool, bool, bool, bool)>(async done =>
            {
                SoundManagerWithVoiceGroup();
                var host = await Join(41, 1, true);
                var rider = await Join(41, 2, false);
                await Until(() => rider.Down.TryGetValue(host.Session, out var d) && d.IsConnected && host.Up.IsConnected, "connected");
                var voice = rider.Down[host.Session];

                host.Call.SetMute(true);
                await Until(() => !voice.RemoteMicOn, "mute seen");
                var source = GameObject.Find("Voice " + host.Session).GetComponent<AudioSource>();
                // Read while muted, before the unmute changes it.
                var muted = source.mute;
                host.Call.SetMute(false);
                await Until(() => voice.RemoteMicOn, "unmute seen");
                // mutedSeen is true whenever this line is reached, since the wait before it would
                // otherwise have thrown.
                done.TrySetResult((voice.IsConnected, host.Up.IsConnected, true, muted, !source.mute));
            });
            Assert.True(connected);
            Assert.True(hostConnected);
            Assert.True(mutedSeen);
            Assert.True(sourceMuted);
            Assert.True(unmutedSeen);
        }

        [Fact]
        public void OnlyTheHostPublishes()
        {
            var (hostUp, hostDown, ridersUp, ridersDown) = PlayerLoop.Run<(bool, int, bool, string)>(async done =>
            {
                SoundManagerWithVoiceGroup();
                // A non-host joins before the host, so a subscription must also follow a publisher
                // that arrives later.
                var first = await Join(42, 2, false);
                var host = await Join(42, 1, true);
                var last = await Join(42, 3, false);
                await Until(() => first.Down.Count == 1 && last.Down.Count == 1, "subscriptions");
                // Leaves time for any unwanted extra subscription to appear before counting.
                await Task.Delay(300);
                done.TrySetResult((host.Up != null, host.Down.Count, first.Up != null || last.Up != null,
                    string.Join(",", first.Down.Keys) + "|" + string.Join(",", last.Down.Keys) + "|" + host.Session));
            });
            Assert.True(hostUp);
            Assert.Equal(0, hostDown);
            Assert.False(ridersUp);
            var parts = ridersDown.Split('|');
            // Each non-host is subscribed to the host's session alone.
            Assert.Equal(parts[2], parts[0]);
            Assert.Equal(parts[2], parts[1]);
        }

        [Fact]
        public void EachNewPublisherIsSubscribedAndALeavingOneDropped()
        {
            var (both, left, voiceObjectGone) = PlayerLoop.Run<(bool, string, bool)>(async done =>
            {
                SoundManagerWithVoiceGroup();
                var listener = await Join(43, 5, false);
                var a = await Join(43, 6, true);
                // Both later riders are hosts, so the listener has two publishers to subscribe to.
                var b = await Join(43, 7, true);
                await Until(() => listener.Down.Count == 2 && listener.Down.Values is var v && AllConnected(v), "both subscribed");
                var both = listener.Down.ContainsKey(a.Session) && listener.Down.ContainsKey(b.Session);
                await a.Room.Leave(true);
                await Until(() => listener.Down.Count == 1, "publisher closed");
                // The short delay lets the removal of the leaving rider's voice object take effect
                // before it is looked up.
                await Task.Delay(50);
                // "?" stands for any other set of remaining keys.
                done.TrySetResult((both, string.Join(",", listener.Down.Keys) == b.Session ? "b" : "?", GameObject.Find("Voice " + a.Session) == null));
            });
            Assert.True(both);
            Assert.Equal("b", left);
            Assert.True(voiceObjectGone);
        }

        static bool AllConnected(IEnumerable<DownPeerHandler> handlers)
        {
            foreach (var h in handlers)
                if (!h.IsConnected) return false;
            return true;
        }
    }
}
