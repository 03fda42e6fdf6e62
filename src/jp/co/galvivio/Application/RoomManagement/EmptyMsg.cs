using System;

namespace jp.co.galvivio.Application.RoomManagement
{
    /// <summary>
    /// Empty payload (the lobby's READY and UNDO_READY).
    /// </summary>
    [Serializable]
    public class EmptyMsg
    {
    }
}
