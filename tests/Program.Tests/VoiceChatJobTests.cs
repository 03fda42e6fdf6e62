using System.Collections.Generic;
using jp.co.galvivio.Application.RoomManagement;
using Xunit;
using Object = UnityEngine.Object;

namespace Program.Tests
{
    /// <summary>J21: a share ride with voice chat, from the start; then the ride's two steps, as GameController takes them: join the ride's
    /// voice room through RoomManager, and when it is ready attach a call made from the voice-call prefab through
    /// VoiceRoom.Attach (the game room's host publishes). A second rider of the ride subscribes; the host's mute
    /// reaches it.</summary>
    public class VoiceChatJobTests
    {
        [Fact]
        public void J21_FromTheStartARiderOfAShareRideWithVoiceChatJoinsItsVoiceRoomAndPublishes()
        {
            using var server = new ServerFixture();
            var countdown = Colyseus.Server.RoomServer.LobbyCountdownSeconds;
            // Long enough to press ready (the lobby takes it while more than 60 s are left), short for a test.
            Colyseus.Server.RoomServer.LobbyCountdownSeconds = 64;
            string output;
            try
            {
                output = CourseRun.Run(server, null,
                    "click Canvas/HomeScreen/btnShareRide", "wait 4", "click " + CourseRun.Row(1), "wait 3",
                    "show " + CourseRun.Detail + "/txtVoiceChat", "click " + CourseRun.Detail + "/btnRegister", "wait 4",
                    "click " + CourseRun.Detail + "/btnJoinLobby", "wait 3", "click " + CourseRun.Lobby + "/btnReady", "wait 66", "scene");
            }
            finally
            {
                Colyseus.Server.RoomServer.LobbyCountdownSeconds = countdown;
            }

            Assert.Contains("txtVoiceChat  \"あり\"", output);
            Assert.Contains("VOICE CHAT CONNECT SUCCESS!", output);
            Assert.Matches("Voice publisher \\w+: publishing", output);
            Assert.Contains("scene: GameScene", output);
        }

        [Fact]
        public void TheHostOfAShareRideWithVoiceChatPublishesAndASecondRiderHearsItAndSeesTheMute()
        {
            var (connected, muteSeen) = PlayerLoop.Run<(bool, bool)>(done =>
            {
                VoiceCallTests.SoundManagerWithVoiceGroup();
                RuntimeData.user = new UserData { AccessToken = "token1", info = new UserInfo { userId = 1, nickname = "host" } };
                RuntimeData.currentFocusShareRide = new ShareRideCourse { id = 44, isActiveVoiceChat = true };
                WELVOVEXVoiceCallController call = null;

                // The ride's game room first: its first rider, this one, is the host. The ride scene opens once its
                // state has come.
                RoomManager.OnGameRoomReady = async () =>
                {
                    await VoiceCallTests.Until(() => RoomManager.Instance.GameRoom.HostId != 0, "game room state");
                    var roomName = $"Room-{RuntimeData.currentFocusShareRide.id}";
                    RoomManager.QuickConnect("VOICE_" + roomName, new Dictionary<string, object>
                    {
                        { "userId", RuntimeData.user.info.userId }, { "name", RuntimeData.user.info.nickname },
                        { "roomName", roomName }, { "userToken", RuntimeData.user.AccessToken },
                    }, Room.VOICE_ROOM);
                };
                RoomManager.OnVoiceRoomReady = async () =>
                {
                    call = Object.Instantiate(Scenes.VoiceCall.Prefab);
                    RoomManager.Instance.VoiceRoom.Attach(call);

                    var rider = await VoiceCallTests.Join(44, 2, false);
                    await VoiceCallTests.Until(() => rider.Down.Count == 1, "subscribed");
                    var voice = new List<Mirabo.VoiceCall.DownPeerHandler>(rider.Down.Values)[0];
                    await VoiceCallTests.Until(() => voice.IsConnected, "connected");
                    call.SetMute(true);
                    await VoiceCallTests.Until(() => !voice.RemoteMicOn, "mute seen");
                    done.TrySetResult((voice.IsConnected, !voice.RemoteMicOn));
                };
                RoomManager.QuickConnect("SHARE_RIDE_44", new Dictionary<string, object> { { "userId", 1 }, { "name", "host" }, { "clientType", "PLAYER" } }, Room.GAME_ROOM);
            });
            RoomManager.OnGameRoomReady = null;
            RoomManager.OnVoiceRoomReady = null;
            Assert.True(connected);
            Assert.True(muteSeen);
        }
    }
}
