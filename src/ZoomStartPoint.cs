/*
 * Zooms the orthographic camera by tweening its size from the current value to 50 over one second.
 * It then raises OnFinish and turns on the setting flag of the TubeRenderer found on the
 * LinesOnMap object.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class ZoomStartPoint : ISequence
{
    public event Action OnFinish;

    private Transform _startPoint;
    private Camera _camera;

    private float zoomFactor;
    private float duration;

    private bool isFinished;
    private TubeRenderer tubeRenderer;

    public ZoomStartPoint(Transform startPoint, Camera camera)
    {
        _startPoint = startPoint;
        _camera = camera;
    }
    
    public void Initialize()
    {
        zoomFactor = 50;
        duration = 1;
        isFinished = false;
        tubeRenderer = GameObject.Find("LinesOnMap").GetComponent<TubeRenderer>();
    }

    public void Execute()
    {
        
        DOVirtual.Float( _camera.orthographicSize, zoomFactor,duration, (v) =>
        {
            _camera.orthographicSize = v;
        })
        .OnComplete(Finish);

    }

    public void Finish()
    {
        // Only the first Finish after Initialize takes effect; Initialize clears the flag, so a
        // rerun can finish again.
        if (!isFinished)
        {
            OnFinish?.Invoke();
            tubeRenderer.setting = true;
            isFinished = true;
        }
        
    }
}
