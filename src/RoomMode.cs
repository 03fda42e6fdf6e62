/// <summary>
/// Values of RoomManager.mode (0 home, 1 free ride, 2 event, 3 race, 4 training, 5 VR, 6 share ride):
/// Normal is home, Spectator the VR live stream a spectator watches.
/// </summary>
public class RoomMode
{
    public const int Normal = 0;
    public const int Spectator = 5;
    public const int ShareRide = 6;

    protected RoomMode()
    {
    }
}
