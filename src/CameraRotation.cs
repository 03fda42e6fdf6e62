using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Turns the ride camera around the rider about the vertical axis. SetProperties gives the angle
/// to look from (0 front, 90 right, 180 rear, 270 left); the camera turns there at turnSpeed.
/// In auto mode it keeps turning by itself in the direction of rotate (-1 or 1; 0 picks 1).
/// RotationChange reports the angle whenever it changes.
/// </summary>
public class CameraRotation : MonoBehaviour
{
    /// <summary>Where the camera sits from the rider, shared by every camera; set by the local rider.</summary>
    public static Vector3 CameraOffset = Vector3.zero;

    public float FRONT_ANGLE = 0f;

    /// <summary>Direction of the auto rotation: -1 or 1.</summary>
    public int rotate = -1;

    [SerializeField] private float turnSpeed = 180f;
    [SerializeField] private float autoSpeed = 20f;

    public event Action<float> RotationChange;

    private float angle;
    private float targetAngle;
    private bool isAuto;

    /// <summary>True while the camera looks from behind the rider.</summary>
    public bool IsRearView => Mathf.Abs(Mathf.DeltaAngle(angle, 180f)) < 45f;

    /// <summary>Puts the camera at the angle at once; an auto rotation goes on from there.</summary>
    public void ResetAngle(float newAngle)
    {
        targetAngle = newAngle;
        SetAngle(newAngle);
    }

    /// <summary>The angle to turn to when not in auto mode; a spectator's camera jumps there at once.</summary>
    public void SetProperties(float newAngle, bool spectator)
    {
        targetAngle = newAngle;
        if (spectator && !isAuto)
        {
            SetAngle(newAngle);
        }
    }

    public void AutoRotate()
    {
        isAuto = true;
    }

    public void StopAutoRotate()
    {
        isAuto = false;
        targetAngle = angle;
    }

    /// <summary>Starts or ends the auto rotation, then runs until the camera is at its angle.</summary>
    public IEnumerator RotateAR(bool auto)
    {
        isAuto = auto;
        while (!isAuto && !Mathf.Approximately(Mathf.DeltaAngle(angle, targetAngle), 0f))
        {
            yield return null;
        }
    }

    /// <summary>The view was put under a new rider: it starts from the front at the shared offset.</summary>
    public void OnViewAddParent()
    {
        transform.localPosition = CameraOffset;
        ResetAngle(FRONT_ANGLE);
    }

    private void Update()
    {
        if (isAuto)
        {
            SetAngle(angle + (rotate == 0 ? 1 : Math.Sign(rotate)) * autoSpeed * Time.deltaTime);
            targetAngle = angle;
        }
        else if (!Mathf.Approximately(Mathf.DeltaAngle(angle, targetAngle), 0f))
        {
            var step = turnSpeed * Time.deltaTime;
            SetAngle(angle + Mathf.Clamp(Mathf.DeltaAngle(angle, targetAngle), -step, step));
        }
    }

    private void SetAngle(float value)
    {
        value = Mathf.Repeat(value, 360f);
        if (Mathf.Approximately(value, angle) && transform.localEulerAngles.y == value)
        {
            return;
        }
        angle = value;
        var euler = transform.localEulerAngles;
        transform.localEulerAngles = new Vector3(euler.x, value, euler.z);
        RotationChange?.Invoke(value);
    }
}
