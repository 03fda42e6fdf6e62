/*
 * Extension checks on a server Player: three read its state string, and IsFinishByDistance
 * compares distance instead.
 */
using Colyseus.Schema;
using jp.co.galvivio.Application.RoomManagement;

public static class PlayerEx
{
    public static bool IsFinish(this Player player)
    {
        return player.state == "finish";
    }
    /// <summary>
    /// True once distance reaches the CourseDataEncoder singleton's course length, even while the
    /// state isn't finish.
    /// </summary>
    public static bool IsFinishByDistance(this Player player)
    {
        return player.distance >= SingletonMonoBehaviour<CourseDataEncoder>.Instance.lengthCourse;
    }

    public static bool IsReady(this Player player)
    {
        return player.state == "ready";
    }
    
    public static bool IsRunning(this Player player)
    {
        return player.state == "playing";
    }
}
