/// <summary>
/// Plain holder pairing a player's record info with share-ride info.
/// </summary>
public class ShareRidePlayer
{
    public RecordPlayerInfo playerInfo;
    public ShareRideInfo shareRideInfo;
}
