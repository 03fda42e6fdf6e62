using System;
using System.Collections.Generic;
using UniRx.Async;

namespace jp.co.galvivio.Application.RoomManagement
{
    // Apart from RoomBase.cs because RoomData lives in GameRoom.cs.
    public abstract partial class RoomBase<TState>
    {
        /// <summary>
        /// Joins the room a RoomData names, by its id.
        /// </summary>
        public async UniTask JoinRoomAsync(RoomData room, Action onSuccess = null, Action<string> onError = null, Dictionary<string, object> options = null)
        {
            await JoinRoomByIdAsync(room.roomId, onSuccess, onError, options);
        }
    }
}
