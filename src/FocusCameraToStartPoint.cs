/*
 * Moves the camera pivot over the marker as a sequence step: Initialize sets a half-second
 * duration, and Execute tweens the pivot with DOTween and raises OnFinish when the tween
 * completes.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class FocusCameraToStartPoint : ISequence
{
    public event Action OnFinish;

    private float duration;
    private Vector3 offset;
    private Transform _cameraPivot;
    private Transform _markerPosition;

    public FocusCameraToStartPoint(Transform cameraPivot, Transform markerPosition)
    {
        _cameraPivot = cameraPivot;
        _markerPosition = markerPosition;
    }

    public FocusCameraToStartPoint(Transform cameraPivot)
    {
        
    }
    
    private Vector3 target;
    
    public void Initialize()
    {
        duration = 0.5f;
        offset = new Vector3(0, -10,0);
        target = new Vector3(_markerPosition.position.x, _cameraPivot.position.y, _markerPosition.position.z);
    }
    
    
    public void Execute()
    {
        // Only x and z follow the marker while the pivot keeps its own height, so the camera
        // slides horizontally; the positions are read when Execute runs, not at Initialize.
        var end = new Vector3(_markerPosition.position.x, _cameraPivot.position.y, _markerPosition.position.z);
        _cameraPivot.DOMove(end, duration)
            .OnComplete(Finish);
    }

    public void Finish()
    {
        OnFinish?.Invoke();
    }
}
