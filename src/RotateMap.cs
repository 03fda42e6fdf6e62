/*
 * Spins the camera pivot one full turn about its local Y axis as a sequence step, raising OnFinish
 * when the 1.5-second linear tween ends.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class RotateMap : ISequence
{
    public event Action OnFinish;
    
    
    private float duration;
    
    private Transform _cameraPivot;
    public RotateMap(Transform cameraPivot)
    {
        _cameraPivot = cameraPivot;
    }
    
    public void Initialize()
    {
        duration = 1.5f;
    }
    
    
    public void Execute()
    {
        // FastBeyond360 together with SetRelative makes the 360 an added full turn rather than a
        // rotation to where the pivot already is.
        _cameraPivot.DOLocalRotate(new Vector3(0,360,0), duration, RotateMode.FastBeyond360).SetRelative(true)
            .SetEase(Ease.Linear)
            .OnComplete(Finish);
    }

    public void Finish()
    {
        OnFinish?.Invoke();
    }
}
