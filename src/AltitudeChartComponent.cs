using UnityEngine;

/// <summary>
/// The ride's altitude chart: the course profile with a marker per rider (made from prefabPosPlayer under the
/// markers' parent) placed at the rider's distance.
/// </summary>
public class AltitudeChartComponent : AltitudeChartUIComponent
{
    public PosPlayerOnMapComponent prefabPosPlayer;
    [SerializeField] private RectTransform markers;

    public Transform GetParent()
    {
        return markers;
    }

    /// <summary>Where the marker of the rider (at that transform) goes for that distance, in the markers' space.</summary>
    public Vector3 GetPositionOnMap(Transform rider, float distance)
    {
        return PointAt(distance);
    }
}
