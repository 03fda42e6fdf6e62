using UnityEngine;

/// <summary>
/// The ride scene's marker for the course video's clock: the challenge list, the 360 view and the result screen
/// look it up in the scene. They read nothing from it yet.
/// </summary>
public class VideoTimeService : MonoBehaviour
{
}
