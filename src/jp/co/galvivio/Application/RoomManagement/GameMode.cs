namespace jp.co.galvivio.Application.RoomManagement
{
    /// <summary>
    /// Values of RoomManager.mode, which the screens set: 0 home, 1 free ride, 2 event, 3 race, 4 training,
    /// 5 VR, 6 share ride. Ghost is the solo free ride, GhostRace the training ride where ghosts and NPCs
    /// may race along, LiveStream the VR live stream.
    /// </summary>
    public enum GameMode
    {
        Normal = 0,
        Free = 1,
        Ghost = 1,
        Race = 3,
        Training = 4,
        GhostRace = 4,
        VR = 5,
        LiveStream = 5,
        ShareRide = 6,
    }
}
