/// <summary>
/// The famous place a game-room message names: the course data's famous place under the name the
/// message payload uses.
/// </summary>
[System.Serializable]
public class FamousPlace : FamousPlaceInfo
{
}
