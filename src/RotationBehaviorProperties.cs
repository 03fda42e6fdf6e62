using UnityEngine;

/// <summary>
/// One camera pose of a course view, as CameraConfig reads and writes it: the camera's local position and rotation,
/// and the local position of the view it looks at.
/// </summary>
[System.Serializable]
public class RotationBehaviorProperties
{
    public Vector3 cameraPosition;
    public Vector3 cameraRot;
    public Vector3 viewPosition;
}
