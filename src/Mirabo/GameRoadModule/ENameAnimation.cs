namespace Mirabo.GameRoadModule
{
    /// <summary>
    /// The rider model's animator triggers; each name is the trigger set on the Animator. Empty sets none.
    /// </summary>
    public enum ENameAnimation
    {
        Empty,
        Prepare,
        Start,
        RunNow,
        Driff,
        SpeedUp,
        FinishRoad,
    }
}
