using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The zoom buttons of the course map screen. They zoom the map camera (its orthographic size), so
/// the start and finish displays are checked again for overlap after each step.
/// </summary>
public class MapControl : MonoBehaviour
{
    [NonSerialized] public MapboxComponent mapboxComponent;
    /// <summary>
    /// Parent of the map camera, set by MapboxComponent when it draws the course line.
    /// </summary>
    [NonSerialized] public Transform camPivot;

    [SerializeField] private Button btnZoomIn;
    [SerializeField] private Button btnZoomOut;
    [SerializeField] private float zoomFactor = 1.5f;
    [SerializeField] private float minSize = 5f;
    [SerializeField] private float maxSize = 5000f;

    private void Start()
    {
        btnZoomIn.onClick.AddListener(() => Zoom(1f / zoomFactor));
        btnZoomOut.onClick.AddListener(() => Zoom(zoomFactor));
    }

    private void Zoom(float factor)
    {
        if (camPivot == null)
        {
            return;
        }

        var mapCamera = camPivot.GetComponentInChildren<Camera>(true);
        if (mapCamera == null)
        {
            return;
        }

        mapCamera.orthographicSize = Mathf.Clamp(mapCamera.orthographicSize * factor, minSize, maxSize);
        if (mapboxComponent != null)
        {
            mapboxComponent.OnZoomMap();
        }
    }
}
