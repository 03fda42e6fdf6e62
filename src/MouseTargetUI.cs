using UnityEngine;

/// <summary>
/// Marks a UI element over which the minimap may be zoomed: the map allows zoom only while the pointer is over one.
/// </summary>
public class MouseTargetUI : MonoBehaviour
{
}
