/// <summary>
/// What a home banner (AdsData) does when clicked: open its link, or open the mission it names.
/// </summary>
public enum AdsType
{
    NONE = 0,
    LINK = 1,
    MISSION = 2
}
