using System;
using jp.co.galvivio.Application.RoomManagement;

/// <summary>
/// One finished ride as the server keeps it: the player, the course, the totals (time in
/// milliseconds, distance in metres), the per-second series, the ranking and best times, and the
/// outfit a ghost of the ride wears. The icon id comes from BaseData.
/// </summary>
[Serializable]
public class ResultGame : BaseData
{
    public int id;
    public int userId;
    public int courseId;
    public Course course;
    public string playerName;
    public string iconUrl;
    public int gender;
    public int avatarId;
    public int bicycleId;
    public int helmetId;
    public float time;
    public float mileages;
    public float calories;
    public float[] speed;
    public float[] power;
    public float[] cadence;
    public float[] heartRate;
    public float[] lacticAcid;
    public int ranking;
    public float? bestTime;
    public float? lastBestTime;
    public string createdAt;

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
