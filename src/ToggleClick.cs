using UnityEngine;

/// <summary>
/// Sits on the resolution dropdown of the options screen and records whether the resolution was
/// changed since the screen was opened, so that OK applies it again only then.
/// </summary>
public class ToggleClick : MonoBehaviour
{
    public bool isResolutionClick;
}
