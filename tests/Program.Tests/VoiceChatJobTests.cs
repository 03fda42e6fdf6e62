using System.Collections.Generic;
using jp.co.galvivio.Application.RoomManagement;
using Xunit;
using Object = UnityEngine.Object;

namespace Program.Tests
{
    /// <summary>J21: a share ride with voice chat. The ride's two steps, as GameController takes them: join the ride's
    /// voice room through RoomManager, and when it is ready attach a call made from the voice-call prefab through
    /// VoiceRoom.Attach (the game room's host publishes). A second rider of the ride subscribes; the host's mute
    /// reaches it.</summary>
    public class VoiceChatJobTests
    {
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
