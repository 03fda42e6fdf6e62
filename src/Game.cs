/// <summary>
/// The play modes, as RoomManager.mode values (0 home, 1 free ride, 2 event, 3 race, 4 training, 5 VR, 6 share ride).
/// The boss and spot modes are not offered by this game; their values match no mode.
/// </summary>
public static class Game
{
    public enum PlayModeType
    {
        Free = 1,
        Race = 3,
        MBoss = 101,
        QMBossFree = 102,
        Spot = 103,
    }
}
