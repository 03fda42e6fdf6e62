/// <summary>
/// What a home banner (AdsData) does when clicked: open its link, or open the mission it names.
/// </summary>
public enum AdsType
{
    LINK = 0,
    MISSION = 1
}
