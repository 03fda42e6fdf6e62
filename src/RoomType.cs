/// <summary>
/// Values of RoomManager.mode (0 home, 1 free ride, 2 event, 3 race, 4 training, 5 VR, 6 share ride).
/// No screen sets a title mode: at the title RoomManager.mode is still HOME, so TITLE is outside the range.
/// </summary>
public enum RoomType
{
    TITLE = -1,
    HOME = 0,
}
