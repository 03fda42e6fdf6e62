/// <summary>
/// Values of RoomManager.mode (0 home, 1 free ride, 2 event, 3 race, 4 training, 5 VR, 6 share ride).
/// No screen sets a PrimeMinister mode, so its value is outside the range.
/// </summary>
public enum ModeGame
{
    PrimeMinister = -1,
}
