/*
 * Runs one chat round trip inside PlayerLoop.Run: the test joins the room, sends a message once
 * joined, and returns the received message together with whether it arrived on the main thread.
 */
using System.Collections.Generic;
using jp.co.galvivio.Application.RoomManagement;
using UnityEngine.Host;
using Xunit;

namespace Program.Tests
{
    public class ChatRoomTests
    {
        [Fact]
        public void ASentChatMessageReachesTheChatRoomOnTheMainThread()
        {
            var (message, onMainThread) = PlayerLoop.Run<(ChatMessage, bool)>(async done =>
            {
                var chat = new ChatRoom(RoomConfig.Room.mainRoomDomain);
                // The handler completes done, which gives PlayerLoop.Run its result, so it is set
                // before the join starts.
                chat.OnReceivedChat = m => done.TrySetResult((m, Engine.IsMainThread));
                // The send is the callback passed to the join, and the name in the options
                // dictionary comes back as the sender's name.
                await chat.JoinRoomByNameAsync("LIVE_CHAT_ROOM", () => chat.Send("sendChat", new ContentMsg<string>("こんにちは")), null,
                    new Dictionary<string, object> { { "name", "viewer" }, { "userId", 3 }, { "liveId", 12 } });
            });
            Assert.Equal("こんにちは", message.content);
            Assert.Equal("viewer", message.sender.name);
            Assert.True(onMainThread);
        }
    }
}
