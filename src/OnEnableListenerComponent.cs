/*
 * Raises OnEnableEvent each time this component or its object becomes enabled.
 */
using System;
using UnityEngine;

public class OnEnableListenerComponent : MonoBehaviour
{
    public event Action OnEnableEvent;
    private void OnEnable()
    {
        if (OnEnableEvent != null)
            OnEnableEvent();
    }
}
