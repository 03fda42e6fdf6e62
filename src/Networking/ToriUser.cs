namespace Networking
{
    /// <summary>
    /// Kinds the user's daily goals come in (distance, time, calories), as the mission summary
    /// panels switch between them.
    /// </summary>
    public static class ToriUser
    {
        public enum MissionType
        {
            DISTANCE = 0,
            TIME = 1,
            CALORIES = 2
        }
    }
}
