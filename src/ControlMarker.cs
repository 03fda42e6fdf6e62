using UnityEngine;

/// <summary>
/// The start-point marker object of the course map. MapboxComponent holds it; the start and finish
/// displays themselves are placed by MapBoxDisplayPointSpawner.
/// </summary>
public class ControlMarker : MonoBehaviour
{
}
