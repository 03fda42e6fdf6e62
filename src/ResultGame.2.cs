using jp.co.galvivio.Application.RoomManagement;

/// <summary>
/// The part of ResultGame that stands on the game room's Player.
/// </summary>
public partial class ResultGame
{
    /// <summary>
    /// Fills the result from a player of the room (who has not finished through the server), with
    /// the given best time and course.
    /// </summary>
    public void SetDataFromPlayer(Player player, int bestTime, int courseId)
    {
        userId = (int)player.userId;
        playerName = player.name;
        iconId = (int)player.iconId;
        iconUrl = player.iconUrl;
        time = player.time;
        mileages = player.distance;
        calories = player.calories;
        ranking = player.rank;
        this.bestTime = bestTime;
        this.courseId = courseId;
    }
}
