/*
 * Places a course route on a Mapbox map. It turns each geometry point into a marker, picks a zoom
 * from the route's extent and latitude, and centres the map on the first point. It draws the route
 * through a LineRenderer and a TubeRenderer, and hands the first and last points to a
 * MapBoxDisplayPointSpawner for the start and finish displays. UpdateMapComponent, run on enable,
 * must fill in spawn and the back-references before either build method runs. Both builds share
 * the markers list, the datas array and zoomLevel, and each destroys the previous markers first.
 * OnZoomMap repositions the start and finish displays, but only after a build has set its flag.
 */
using Mapbox.Unity.Map;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using System;

public class MapboxComponent : MonoBehaviour
{
    /// <summary>
    /// Holds one MarkerInstance per route point from the latest build, in route order. It is null
    /// until the first build, and ClearMarker destroys the game objects it references.
    /// </summary>
    private List<MarkerInstance> markers;
    [SerializeField]
    private CourseMapScreen course;
    [SerializeField]
    private LineRenderer LinesOnMap;
    [SerializeField]
    private GameObject prefab;
    [SerializeField]
    private MarkerData[] datas;
    [SerializeField]
    private Texture2D startPointTexture;
    [SerializeField]
    private Camera MapCamera;
    [SerializeField]
    private ControlMarker startPoint;
    [SerializeField]
    private AbstractMap mapbox;
    /// <summary>
    /// Not kept between draws: DrawLine looks it up again on LinesOnMap every time it runs.
    /// </summary>
    private TubeRenderer tubeRenderer;
    /// <summary>
    /// Assigned only in UpdateMapComponent, and only when mapbox is set. Both builds call into it
    /// without a null check, so the wiring must happen first.
    /// </summary>
    private MapBoxDisplayPointSpawner spawn;
    /// <summary>
    /// Set to true by both builds and never reset in this class. OnZoomMap checks it so that
    /// zooming before any route exists does nothing.
    /// </summary>
    private bool onCreateDataVideoSuccessState;
    [SerializeField] private GameObject CPPrefab;
    [SerializeField] private GameObject STPoint;
    [SerializeField] private GameObject FSPoint;
    [SerializeField] private Sprite[] textures;
    /// <summary>
    /// The ContextMenu attribute adds a "Reload" entry to the component's inspector menu that
    /// reruns the wiring. Unity also calls OnEnable each time the component becomes enabled.
    /// </summary>
    [ContextMenu("Reload")]
    private void OnEnable()
    {
        UpdateMapComponent();
    }

    /// <summary>
    /// Kept between builds as a float, because AbstractMap.SetZoom takes a float. After the clamp
    /// in a build it lies in 0..22.
    /// </summary>
    private float zoomLevel;
    /// <summary>
    /// Great-circle distance in kilometres between two lat/lng pairs given in degrees. a is the
    /// squared half-chord and c the central angle in radians, so the result is R times the angle.
    /// For example, 0.01° of latitude at a fixed longitude gives about 1.112 km.
    /// </summary>
    public static double HaversineDistance(double lat1, double lng1, double lat2, double lng2)
    {
        double R = 6371.009765625; // Radius of Earth in kilometers
        double dLat = (lat2 - lat1) * Mathf.Deg2Rad;
        double dLon = (lng2 - lng1) * Mathf.Deg2Rad;
        double a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) +
                   Math.Cos(lat1 * Mathf.Deg2Rad) * Math.Cos(lat2 * Mathf.Deg2Rad) *
                   Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
        double c = 2 * Math.Asin(Math.Sqrt(a));
        return R * c;
    }

    /// <summary>
    /// Maps the route's bounding box to a zoom from 0 to 22, or to 14 when the extent or latitude
    /// falls outside every table. GeometryList must not be empty, because LINQ Min and Max throw on
    /// an empty sequence.
    /// </summary>
    public int GetMapZoomLevel(CourseInfo mapinfo)
    {
        //Find the minimum and maximum latitude and longitude
        double minLon = mapinfo.GeometryList.Min(x => x.Longitude); // minimum longitude of route
        double maxLon = mapinfo.GeometryList.Max(x => x.Longitude); // maximum of longitude
        double minLat = mapinfo.GeometryList.Min(x => x.Latitude); // minimum latitude
        double maxLat = mapinfo.GeometryList.Max(x => x.Latitude); // maximum latitude

        // Calculate the center of the map using the midpoints of latitude and longitude
        double setLat = Math.Abs((minLat + maxLat) / 2); // Center of the map
        // Both spans are measured from the minimum-latitude corner, and multiplying by 1000 turns
        // kilometres into metres.
        double height = HaversineDistance(minLat, minLon, minLat, maxLon) * 1000; // distance left-right
        double width = HaversineDistance(minLat, minLon, maxLat, minLon) * 1000; // distance up down
        // Divides the larger span by the matching camera side to get metres per pixel. Example: a
        // route 0.01° by 0.01° near latitude 10° is about 1095 m east-west and 1112 m north-south.
        // The north-south span is larger, so with pixelHeight 1080 this gives 1112 / 1080 ≈ 1.03.
        double humanScale = height > width ? (height) / MapCamera.pixelWidth : (width) / MapCamera.pixelHeight;

        // Patterns are tried top to bottom, so each case covers the band above the previous one.
        // case 0 matches only an exact zero midpoint, and 0 < setLat < 20 goes to caseLat20.
        // Midpoints of 80° or more return 14. Continuing the example, setLat 10 gives
        // caseLat20(1.03) = 16.
        switch (setLat)
        {
            case 0:
                return caseLat0(humanScale);

            case < 20:
                return caseLat20(humanScale);

            case < 40:
                return caseLat40(humanScale);

            case < 60:
                return caseLat60(humanScale);

            case < 80:
                return caseLat80(humanScale);

            default:
                return 14;
        }
    }

    /// <summary>
    /// A nested switch that picks a zoom from the metres-per-pixel value: smaller values give
    /// higher zooms, and each threshold is roughly twice the one before it. Example: v = 3.0 is ≤
    /// 611.50, &gt; 2.389, ≤ 38.218, ≤ 9.555 and ≤ 4.777, so it returns 14. Values above 78271.48
    /// fall through to 14.
    /// </summary>
    private int caseLat0(double v)
    {
        switch (v)
        {
            case <= 611.4959716796875:
                switch (v)
                {
                    case <= 2.3889999389648438:
                        switch (v)
                        {
                            case <= 0.14900000393390656:
                                switch (v)
                                {
                                    case <= 0.03700000047683716:
                                        switch (v)
                                        {
                                            case <= 0.01899999938905239: return 22;
                                            default: return 21;
                                        }

                                    case <= 0.07500000298023224:
                                        return 20;

                                    default: return 19;
                                }
                            case <= 0.597000002861023:
                                switch (v)
                                {
                                    case <= 0.29899999499320984: return 18;
                                    default: return 17;
                                }
                            case <= 1.194000005722046: return 16;
                            default: return 15;
                        }
                    case <= 38.21799850463867:
                        switch (v)
                        {
                            case <= 9.555000305175781:
                                switch (v)
                                {
                                    case <= 4.7769999504089355: return 14;
                                    default: return 13;
                                }
                            case <= 19.108999252319336: return 12;
                            default: return 11;
                        }
                    case <= 152.87399291992188:
                        switch (v)
                        {
                            case <= 76.43699645996094: return 10;
                            default: return 9;
                        }
                    case <= 305.74798583984375: return 8;
                    default: return 7;
                }
            case <= 9783.935546875:
                switch (v)
                {
                    case <= 2445.98388671875:
                        switch (v)
                        {
                            case <= 1222.991943359375: return 6;
                            default: return 5;
                        }
                    case <= 4891.9677734375: return 4;
                    default: return 3;
                }
            case <= 39135.7421875:
                switch (v)
                {
                    case <= 19567.87109375: return 2;
                    default: return 1;
                }
            case <= 78271.484375: return 0;
            default: return 14;
        }
    }
    #region case20
    /// <summary>
    /// Same tree shape as caseLat0, with slightly smaller thresholds for midpoints between 0 and 20
    /// degrees. Example: v = 1.03 is ≤ 574.62, ≤ 2.245, &gt; 0.14, &gt; 0.561 and ≤ 1.122, so it
    /// returns 16. Anything above 73551.13 returns 14.
    /// </summary>
    private int caseLat20(double v)
    {
        switch (v)
        {
            case <= 574.6179809570312:
                switch (v)
                {
                    case <= 2.244999885559082:
                        switch (v)
                        {
                            case <= 0.14000000059604645:
                                switch (v)
                                {
                                    case <= 0.03500000014901161:
                                        switch (v)
                                        {
                                            case <= 0.017999999225139618: return 22;
                                            default: return 21;
                                        }

                                    case <= 0.07000000029802322:
                                        return 20;

                                    default: return 19;
                                }
                            case <= 0.5609999895095825:
                                switch (v)
                                {
                                    case <= 0.2809999883174896: return 18;
                                    default: return 17;
                                }
                            case <= 1.121999979019165: return 16;
                            default: return 15;
                        }
                    case <= 35.91400146484375:
                        switch (v)
                        {
                            case <= 8.977999687194824:
                                switch (v)
                                {
                                    case <= 4.488999843597412: return 14;
                                    default: return 13;
                                }
                            case <= 17.957000732421875: return 12;
                            default: return 11;
                        }
                    case <= 143.65499877929688:
                        switch (v)
                        {
                            case <= 71.8270034790039: return 10;
                            default: return 9;
                        }
                    case <= 287.3089904785156: return 8;
                    default: return 7;
                }
            case <= 9193.8916015625:
                switch (v)
                {
                    case <= 2298.472900390625:
                        switch (v)
                        {
                            case <= 1149.237060546875: return 6;
                            default: return 5;
                        }
                    case <= 4596.94580078125: return 4;
                    default: return 3;
                }
            case <= 36775.56640625:
                switch (v)
                {
                    case <= 18387.783203125: return 2;
                    default: return 1;
                }
            case <= 73551.1328125: return 0;
            default: return 14;
        }
    }
    #endregion

    #region case40
    /// <summary>
    /// Thresholds for midpoints from 20 up to 40 degrees, smaller again than caseLat20's. Example:
    /// v = 1.0 is ≤ 468.43, ≤ 1.83, &gt; 0.114, &gt; 0.457 and &gt; 0.915, so it returns 15. Above
    /// 59959.44 the result is 14.
    /// </summary>
    private int caseLat40(double v)
    {
        switch (v)
        {
            case <= 468.4330139160156:
                switch (v)
                {
                    case <= 1.8300000429153442:
                        switch (v)
                        {
                            case <= 0.11400000005960464:
                                switch (v)
                                {
                                    case <= 0.028999999165534973:
                                        switch (v)
                                        {
                                            case <= 0.014000000432133675: return 22;
                                            default: return 21;
                                        }

                                    case <= 0.05700000002980232:
                                        return 20;

                                    default: return 19;
                                }
                            case <= 0.4569999873638153:
                                switch (v)
                                {
                                    case <= 0.2290000021457672: return 18;
                                    default: return 17;
                                }
                            case <= 0.9150000214576721: return 16;
                            default: return 15;
                        }
                    case <= 29.277000427246094:
                        switch (v)
                        {
                            case <= 7.318999767303467:
                                switch (v)
                                {
                                    case <= 3.6600000858306885: return 14;
                                    default: return 13;
                                }
                            case <= 14.638999938964844: return 12;
                            default: return 11;
                        }
                    case <= 117.10800170898438:
                        switch (v)
                        {
                            case <= 58.55400085449219: return 10;
                            default: return 9;
                        }
                    case <= 234.2169952392578: return 8;
                    default: return 7;
                }
            case <= 7494.92919921875:
                switch (v)
                {
                    case <= 1873.7320556640625:
                        switch (v)
                        {
                            case <= 936.8660278320312: return 6;
                            default: return 5;
                        }
                    case <= 3747.465087890625: return 4;
                    default: return 3;
                }
            case <= 29979.71875:
                switch (v)
                {
                    case <= 14989.859375: return 2;
                    default: return 1;
                }
            case <= 59959.4375: return 0;
            default: return 14;
        }
    }
    #endregion
    #region case60
    /// <summary>
    /// Covers midpoints from 40 up to 60 degrees. Its thresholds match caseLat0's shifted by one
    /// zoom level: the value that caseLat0 maps to 21 maps to 20 here. Above 39135.74 it returns
    /// 14.
    /// </summary>
    private int caseLat60(double v)
    {
        switch (v)
        {
            case <= 305.74798583984375:
                switch (v)
                {
                    case <= 1.194000005722046:
                        switch (v)
                        {
                            case <= 0.07500000298023224:
                                switch (v)
                                {
                                    case <= 0.01899999938905239:
                                        switch (v)
                                        {
                                            case <= 0.008999999612569809: return 22;
                                            default: return 21;
                                        }

                                    case <= 0.03700000047683716:
                                        return 20;

                                    default: return 19;
                                }
                            case <= 0.29899999499320984:
                                switch (v)
                                {
                                    case <= 0.14900000393390656: return 18;
                                    default: return 17;
                                }
                            case <= 0.597000002861023: return 16;
                            default: return 15;
                        }
                    case <= 19.108999252319336:
                        switch (v)
                        {
                            case <= 4.7769999504089355:
                                switch (v)
                                {
                                    case <= 2.3889999389648438: return 14;
                                    default: return 13;
                                }
                            case <= 9.555000305175781: return 12;
                            default: return 11;
                        }
                    case <= 76.43699645996094:
                        switch (v)
                        {
                            case <= 38.21799850463867: return 10;
                            default: return 9;
                        }
                    case <= 152.87399291992188: return 8;
                    default: return 7;
                }
            case <= 4891.9677734375:
                switch (v)
                {
                    case <= 1222.991943359375:
                        switch (v)
                        {
                            case <= 611.4959716796875: return 6;
                            default: return 5;
                        }
                    case <= 2445.98388671875: return 4;
                    default: return 3;
                }
            case <= 19567.87109375:
                switch (v)
                {
                    case <= 9783.935546875: return 2;
                    default: return 1;
                }
            case <= 39135.7421875: return 0;
            default: return 14;
        }
    }
    #endregion

    #region case80
    /// <summary>
    /// Covers midpoints from 60 up to 80 degrees with the smallest thresholds, so a given
    /// metres-per-pixel value gets a higher zoom than in the other tables. Example: v = 1.0 is ≤
    /// 106.18, &gt; 0.415, ≤ 6.637 and ≤ 1.659, then &gt; 0.83, so it returns 13. Above 13591.70 it
    /// returns 14.
    /// </summary>
    private int caseLat80(double v)
    {
        switch (v)
        {
            case <= 106.18499755859375:
                switch (v)
                {
                    case <= 0.41499999165534973:
                        switch (v)
                        {
                            case <= 0.026000000536441803:
                                switch (v)
                                {
                                    case <= 0.006000000052154064:
                                        switch (v)
                                        {
                                            case <= 0.003000000026077032: return 22;
                                            default: return 21;
                                        }

                                    case <= 0.013000000268220901:
                                        return 20;

                                    default: return 19;
                                }
                            case <= 0.10400000214576721:
                                switch (v)
                                {
                                    case <= 0.052000001072883606: return 18;
                                    default: return 17;
                                }
                            case <= 0.2070000022649765: return 16;
                            default: return 15;
                        }
                    case <= 6.63700008392334:
                        switch (v)
                        {
                            case <= 1.659000039100647:
                                switch (v)
                                {
                                    case <= 0.8299999833106995: return 14;
                                    default: return 13;
                                }
                            case <= 3.318000078201294: return 12;
                            default: return 11;
                        }
                    case <= 26.54599952697754:
                        switch (v)
                        {
                            case <= 13.27299976348877: return 10;
                            default: return 9;
                        }
                    case <= 53.09299850463867: return 8;
                    default: return 7;
                }
            case <= 1698.9630126953125:
                switch (v)
                {
                    case <= 424.7409973144531:
                        switch (v)
                        {
                            case <= 212.3699951171875: return 6;
                            default: return 5;
                        }
                    case <= 849.4810180664062: return 4;
                    default: return 3;
                }
            case <= 6795.85009765625:
                switch (v)
                {
                    case <= 3397.925048828125: return 2;
                    default: return 1;
                }
            case <= 13591.701171875: return 0;
            default: return 14;
        }
    }
    #endregion
    /// <summary>
    /// Rebuilds the map from the serialized course screen's CourseInfoData. The order matters:
    /// markers are cleared, points are converted, then the zoom is set, the map is centred on the
    /// first point and refreshed, and only then are marker positions computed and the line drawn.
    /// </summary>
    public void OnCreateDataVideoSuccess()
    {
        Debug.LogError("Mapbox OnCreateDataVideoSuccess");
        onCreateDataVideoSuccessState = true;
        ClearMarker();
        markers = new List<MarkerInstance>();
        // Fallback zoom used when no course is assigned. It is overwritten when GetMapZoomLevel
        // runs.
        zoomLevel = 14;

        List<MarkerData> routePoints = new List<MarkerData>();
        if (course != null)
        {
            foreach (var geometryInfo in course.CourseInfoData.GeometryList)
            {
                var routePoint = new MarkerData();
                routePoint.latitude = geometryInfo.Latitude;
                routePoint.longitude = geometryInfo.Longitude;
                // Altitude becomes the marker's population text with an "m" suffix. For example,
                // 35.2 becomes "35.2m", which SetText later writes into the "Population" child.
                routePoint.population = $"{geometryInfo.Altitude}m";
                routePoints.Add(routePoint);
            }

            zoomLevel = GetMapZoomLevel(course.CourseInfoData);
        }

        // Math.Clamp keeps any zoom within 0..22 before it reaches SetZoom.
        zoomLevel = Math.Clamp(zoomLevel, 0f, 22f);
        mapbox.SetZoom(zoomLevel);
        datas = routePoints.ToArray();
        // Formatting with en-US and "F10" always gives a '.' decimal separator and ten decimals,
        // so the comma that joins latitude and longitude below cannot be confused with a decimal
        // comma. For example, 12.5 becomes "12.5000000000".
        string lat = course.CourseInfoData.GeometryList[0].Latitude.ToString("F10", new CultureInfo("en-US")); // force 'En-Us'
        string lon = course.CourseInfoData.GeometryList[0].Longitude.ToString("F10", new CultureInfo("en-US")); // force 'En-us'
        mapbox.Options.locationOptions.latitudeLongitude = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0},{1}", lat, lon);
        // UpdateMap runs after the zoom and centre are set and before any GeoToWorldPosition call,
        // so marker and display positions are computed against the new view.
        mapbox.UpdateMap();
        Debug.LogError("location: " + mapbox.Options.locationOptions.latitudeLongitude);
        var id = 0;
        Vector3 mapStartPoint = Vector3.zero;
        // Resetting first leaves the spawner holding only this route's start and finish locations.
        spawn.ResetLocations();
        foreach (var datarow in datas)
        {
            // Each marker is parented under the line object, and its local scale is forced to one
            // so the parent's scale does not change the marker's size.
            var go = Instantiate(prefab, LinesOnMap.transform);
            go.name = datarow.title;
            var rt = go.transform as RectTransform;
            go.transform.localScale = Vector3.one;
            var marker = new MarkerInstance();
            marker.data = datarow;
            marker.gameObject = go;
            marker.transform = rt;
            SetText(rt, "Title", datarow.title);
            SetText(rt, "Population", datarow.population);
            markers.Add(marker);
            // Only the first and last points are sent to the spawner. With a one-point route both
            // conditions hold for the same marker: the location is added twice and the point is
            // compared with itself.
            if (id == 0 || id == datas.Length - 1)
            {
                Vector3 curPosition = mapbox.GeoToWorldPosition(new Mapbox.Utils.Vector2d(marker.data.latitude, marker.data.longitude));
                Debug.Log($"<color=green>Spawn: {spawn != null}, curPosition: {curPosition.ToString()}, lat {marker.data.latitude}, long: {marker.data.longitude}</color>");
                if (id == 0)
                {
                    spawn.AddToLocations(marker.data.latitude, marker.data.longitude);
                    spawn.SetDisplayPointToPosition(curPosition, true);
                    mapStartPoint = curPosition;
                }

                if (id == datas.Length - 1)
                {
                    // The result decides whether the finish gets its own display or is handled
                    // together with the start. mapStartPoint was set when id was 0, so it always
                    // holds the first point's world position here.
                    if (spawn.CheckIfStartAndFinishPointIntersect(mapStartPoint, curPosition))
                    {
                        spawn.AddToLocations(marker.data.latitude, marker.data.longitude);
                        spawn.HandleWhenStartAndFinishPointIntersect();
                    }
                    else
                    {
                        spawn.AddToLocations(marker.data.latitude, marker.data.longitude);
                        spawn.SetDisplayPointToPosition(curPosition, false);
                    }
                }
            }

            id++;
        }

        // Draws the route line and passes the endpoints to the spawner once every marker exists.
        UpdateMarkers();
    }


    /// <summary>
    /// Runs the same build as OnCreateDataVideoSuccess but takes its points from the CourseInfo
    /// argument. Unlike that method, it does not reset zoomLevel to 14 first, so a null argument
    /// leaves the previous build's zoom in place.
    /// </summary>
    public void OnCreateDataMap(CourseInfo courseInfo)
    {
        Debug.LogError("Mapbox OnCreateDataVideoSuccess");
        onCreateDataVideoSuccessState = true;
        ClearMarker();
        markers = new List<MarkerInstance>();
        List<MarkerData> routePoints = new List<MarkerData>();
        if (courseInfo != null)
        {
            foreach (var geometryInfo in courseInfo.GeometryList)
            {
                var routePoint = new MarkerData();
                routePoint.latitude = geometryInfo.Latitude;
                routePoint.longitude = geometryInfo.Longitude;
                routePoint.population = $"{geometryInfo.Altitude}m";
                routePoints.Add(routePoint);
            }

            zoomLevel = GetMapZoomLevel(courseInfo);
        }

        zoomLevel = Math.Clamp(zoomLevel, 0f, 22f);
        mapbox.SetZoom(zoomLevel);
        datas = routePoints.ToArray();
        string lat = courseInfo.GeometryList[0].Latitude.ToString("F10", new CultureInfo("en-US")); // force 'En-Us'
        string lon = courseInfo.GeometryList[0].Longitude.ToString("F10", new CultureInfo("en-US")); // force 'En-us'
        mapbox.Options.locationOptions.latitudeLongitude = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0},{1}", lat, lon);
        mapbox.UpdateMap();
        Debug.LogError("location: " + mapbox.Options.locationOptions.latitudeLongitude);
        var id = 0;
        Vector3 mapStartPoint = Vector3.zero;
        // As in the other build, clearing the spawner's locations before the loop keeps only this
        // route's start and finish.
        spawn.ResetLocations();
        foreach (var datarow in datas)
        {
            var go = Instantiate(prefab, LinesOnMap.transform);
            go.name = datarow.title;
            var rt = go.transform as RectTransform;
            go.transform.localScale = Vector3.one;
            var marker = new MarkerInstance();
            marker.data = datarow;
            marker.gameObject = go;
            marker.transform = rt;
            SetText(rt, "Title", datarow.title);
            SetText(rt, "Population", datarow.population);
            markers.Add(marker);
            if (id == 0 || id == datas.Length - 1)
            {
                Vector3 curPosition = mapbox.GeoToWorldPosition(new Mapbox.Utils.Vector2d(marker.data.latitude, marker.data.longitude));
                Debug.Log($"<color=green>Spawn: {spawn != null}, curPosition: {curPosition.ToString()}, lat {marker.data.latitude}, long: {marker.data.longitude}</color>");
                if (id == 0)
                {
                    spawn.AddToLocations(marker.data.latitude, marker.data.longitude);
                    spawn.SetDisplayPointToPosition(curPosition, true);
                    mapStartPoint = curPosition;
                }

                if (id == datas.Length - 1)
                {
                    if (spawn.CheckIfStartAndFinishPointIntersect(mapStartPoint, curPosition))
                    {
                        spawn.AddToLocations(marker.data.latitude, marker.data.longitude);
                        spawn.HandleWhenStartAndFinishPointIntersect();
                    }
                    else
                    {
                        spawn.AddToLocations(marker.data.latitude, marker.data.longitude);
                        spawn.SetDisplayPointToPosition(curPosition, false);
                    }
                }
            }

            id++;
        }

        UpdateMarkers();
    }
    /// <summary>
    /// Writes value into the Text component of the direct child with the given name. A missing
    /// child or a child without Text is skipped silently, so prefabs without these labels still
    /// work.
    /// </summary>
    private void SetText(RectTransform rt, string childName, string value)
    {
        Transform childTF = rt.transform.Find(childName);
        if (childTF == null)
        {
            return;
        }

        Text childText = childTF.gameObject.GetComponent<Text>();
        if (childText != null)
        {
            childText.text = value;
        }
    }

    /// <summary>
    /// Destroys every marker's game object and empties the list so that a rebuild starts fresh. It
    /// does nothing when the list is null or empty, so it is safe to call before the first build.
    /// Unity's Destroy takes effect at the end of the frame.
    /// </summary>
    public void ClearMarker()
    {
        Debug.Log("ClearMarker: " + markers);
        if (markers != null && markers.Count > 0)
        {
            foreach (var obj in markers)
            {
                Destroy(obj.gameObject);
            }

            markers.Clear();
        }
    }
    /// <summary>
    /// Draws the line, then sends the first and last marker coordinates to the spawner. With a
    /// single marker, both entries are the same point. An empty or null list does nothing.
    /// </summary>
    private void UpdateMarkers()
    {
        if (markers == null)
        {
            return;
        }

        if (markers.Count > 0)
        {
            DrawLine();
            var routePoints = new List<Mapbox.Utils.Vector2d>()
            {
                new Mapbox.Utils.Vector2d(markers[0].data.latitude, markers[0].data.longitude),
                new Mapbox.Utils.Vector2d(markers[markers.Count - 1].data.latitude, markers[markers.Count - 1].data.longitude)
            };
            spawn.UpdatePosMarker(routePoints);
        }
    }

    /// <summary>
    /// Links this component into MapBoxPan and MapControl and caches the spawner from the map's
    /// game object. Both builds rely on spawn, so this must run before them; it does so from
    /// OnEnable or the "Reload" menu entry.
    /// </summary>
    public void UpdateMapComponent()
    {
        if (mapbox != null)
        {
            mapbox.gameObject.GetComponent<MapBoxPan>().mapboxComponent = this;
            spawn = mapbox.gameObject.GetComponent<MapBoxDisplayPointSpawner>(); 
        }
        course.GetComponent<MapControl>().mapboxComponent = this;
    }

    /// <summary>
    /// Projects every marker to world space through the map's current centre and zoom, then feeds
    /// the same points to the LineRenderer and the TubeRenderer. It should be called again after
    /// the map view changes, or the line will no longer match the map.
    /// </summary>
    public void DrawLine()
    {
        if (markers == null)
        {
            return;
        }
        var routePoints = new List<Vector3>();
        foreach (var marker in markers)
        {
            var locationVector3 = mapbox.GeoToWorldPosition(new Mapbox.Utils.Vector2d(marker.data.latitude, marker.data.longitude));
            // Raises each point by 0.1 so the line is drawn just above the map surface instead of
            // level with it.
            locationVector3.y += 0.1f;
            routePoints.Add(locationVector3);
        }

        // Looked up on every draw. If LinesOnMap has no TubeRenderer, GetComponent returns null
        // and the SetPositions call below throws.
        tubeRenderer = LinesOnMap.GetComponent<TubeRenderer>();
        LinesOnMap.positionCount = routePoints.Count();
        LinesOnMap.SetPositions(routePoints.ToArray());
        tubeRenderer.SetPositions(routePoints.ToArray());
        // The tube reuses the line's material, so changing the LineRenderer's material changes
        // both.
        tubeRenderer.material = LinesOnMap.material;
        // Hands MapControl the map camera's parent as its pivot. The camera must have a parent
        // transform for this to be useful.
        course.GetComponent<MapControl>().camPivot = MapCamera.transform.parent;
    }

    public MapControl GetMapControl()
    {
        return course.GetComponent<MapControl>();
    }

    /// <summary>
    /// Repositions the start and finish displays after a zoom, using the displays' own current
    /// positions rather than recomputing geo positions. It does nothing until a build has run.
    /// </summary>
    public void OnZoomMap()
    {
        if (!onCreateDataVideoSuccessState) return;
        // Unity's bool conversion treats a destroyed spawner the same as a null one, so both cases
        // return early.
        if (!spawn) return;
        spawn.SetDisplayPointToPosition(spawn.StartPointDisplay.transform.position, true);
        // Uses the same intersection test as the builds: overlapping displays are merged, and
        // otherwise the finish display is placed at its own position.
        if (spawn.CheckIfStartAndFinishPointIntersect(spawn.StartPointDisplay.transform.position, spawn.EndPointDisplay.transform.position))
        {
            spawn.HandleWhenStartAndFinishPointIntersect();
        }
        else
        {
            spawn.SetDisplayPointToPosition(spawn.EndPointDisplay.transform.position, false);
        }
    }
}
