/*
 * Raises OnStartEvent on Start, so handlers must subscribe before that.
 */
using System;
using UnityEngine;

public class OnStartListenerComponent : MonoBehaviour
{
    public event Action OnStartEvent;
    private void Start()
    {
        if (OnStartEvent != null)
            OnStartEvent();
    }
}
