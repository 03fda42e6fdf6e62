using System;

/// <summary>
/// What a player owns and has equipped: the owned ids of each kind, the equipped ones, the
/// bicycle's frame colour (a number as text, or "string" when none is set) and the special items
/// with their quantities.
/// </summary>
[Serializable]
public class Garage
{
    public int[] bicycleId;
    public int[] avatarId;
    public int[] helmetId;
    public int useBicycleId;
    public int useAvatarId;
    public int useHelmetId;
    public string bicycleFrameColor;
    public UserItem[] items;
}
