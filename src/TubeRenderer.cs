using UnityEngine;

/// <summary>
/// The course line drawn as a tube on the map. It takes the same points and material as the map's
/// LineRenderer; the tube is drawn once setting is on (after the start-point zoom).
/// </summary>
public class TubeRenderer : MonoBehaviour
{
    public Material material;

    /// <summary>
    /// Turned on when the map's start-point zoom ends.
    /// </summary>
    public bool setting;

    private Vector3[] positions = new Vector3[0];

    public void SetPositions(Vector3[] newPositions)
    {
        positions = newPositions != null ? (Vector3[])newPositions.Clone() : new Vector3[0];
    }
}
