namespace jp.co.galvivio.Application.RoomManagement
{
    /// <summary>
    /// Base of the rooms without synchronised state (the lobby): they talk through messages only.
    /// </summary>
    public abstract class RoomBaseDynamic : RoomBase<object>
    {
        protected RoomBaseDynamic(string endpoint) : base(endpoint)
        {
        }
    }
}
