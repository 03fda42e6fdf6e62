using System;
using UnityEngine;

/// <summary>
/// A marker placed on a map: its data and the object that shows it.
/// </summary>
[Serializable]
public class MarkerInstance
{
    public MarkerData data;
    public GameObject gameObject;
    public RectTransform transform;
}
