/*
 * Builds a 3D course from the room's course geometry and the server's map points, then uses it to
 * drive video timing and bike resistance. Start first awaits CreateMapPointByServer, which places
 * one cloned marker per point into paths and the line renderer and records turn angles. Only then
 * can the slope segments, altitude charts and gates be built, since they index paths and
 * GeometryList. During play, UpdateVideoTime or SetAverageSpeed syncs a server time and the speed
 * the video was recorded at, and IncreaseClientPredictionTime advances DesiredTime between syncs.
 * SetResistanceLevel and SetSlipstream turn the slope of the current mapSlopePath segment into
 * resistance and incline levels sent through BLEManager, scaled by the shared static _k.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Debug = UnityEngine.Debug;
using jp.co.galvivio.Application.RoomManagement;
using UniRx.Async;

/// <summary>
/// Reached as a singleton through SingletonMonoBehaviour&lt;CourseDataEncoder&gt;.Instance, which
/// is how SetSlipstream calls back into it.
/// </summary>
public class CourseDataEncoder : SingletonMonoBehaviour<CourseDataEncoder>
{
    /// <summary>
    /// Invoked at the end of Start, after points, slope segments and gates exist. Being static,
    /// handlers stay attached independently of any instance.
    /// </summary>
    public static Action OnCreateDataVideoSuccess = null;
    public CourseInfo courseInfo;

    /// <summary>
    /// Consecutive GPS positions converted by GPSEncoder, used only while
    /// CreateMapPointByCourseInfo steps along the course.
    /// </summary>
    Vector3 lastPointV3, nextPointV3;

    float lastDistance;

    /// <summary>
    /// Altitude of the first geometry point, subtracted in CreateMapPointByCourseInfo so the course
    /// starts at height 0.
    /// </summary>
    float zeroHeight;
    /// <summary>
    /// Server positions whose index i matches GeometryList[i]; read by the server path builder, the
    /// gizmos and DetectCurves.
    /// </summary>
    Geometry[] mapPoints;
    public GameObject pointDebug;

    public GameObject finishGate;
    public GameObject startGate;

    public LineRenderer line;
    public AltitudeChartComponent altitudeChart;
    public SlopAltitudeChartUIComponent slopeAltitudeChart;
    /// <summary>
    /// One transform per placed point, index-aligned with GeometryList; slopePaths holds the
    /// transforms at slope break points, aligned with mapSlopePath.
    /// </summary>
    public List<Transform> paths;
    public List<Transform> slopePaths;

    /// <summary>
    /// Geometry points where the slope direction changes, plus the first and last points, built by
    /// CalculatorSlopePath.
    /// </summary>
    List<GeometryInfo> mapSlopePath;
    public float lengthCourse;
    float _realLengthCourse;
    public float speed = 10;

    double avgSpeed;
    const float KSlipstreamDefault = 1f;
    const float KSlipstream = 0.25f;
    /// <summary>
    /// Static multiplier on the slope angle used for resistance: 1 without slipstream, lower when
    /// drafting, so it is shared by every instance.
    /// </summary>
    private static float _k = 1f;
    private enum SlopeDirection { Up, Down, Pass }
    public float RealLengthCourse => _realLengthCourse;

    // Thời gian đồng bộ server & client
    float _syncedServerTime;
    float _syncedClientTime;
    /// <summary>
    /// Seconds of video added locally since the last sync; each sync resets it to 0.
    /// </summary>
    float _clientPredictionTime;

    /// <summary>
    /// Video time of the last geometry point.
    /// </summary>
    float _maxVideoTime;
    #region equalize resistance level in bike door.
    private const int RESISTANCE_LEVEL_DEFAULT = 5;
    private const int RESISTANCE_LEVEL_MIN = 1;
    private const int RESISTANCE_LEVEL_MAX = 24;

    private const int INCLINE_LEVEL_DEFAULT = 4;
    private const int INCLINE_LEVEL_MIN = 1;
    private const int INCLINE_LEVEL_MAX = 12;
    /// <summary>
    /// 60 divided by half the bike's current resistance level, e.g. level 10 gives 60 / 5 = 12. It
    /// caps the scaled uphill angle in SetResistanceLevel.
    /// </summary>
    private float K_FACTOR { get { return (float)(60 / (SingletonMonoBehaviour<BLEManager>.Instance.ResistanceLevel / 2.0f)); } }
    /// <summary>
    /// 60 divided by (25 - level) / 5, e.g. level 5 gives 60 / 4 = 15 and level 24 gives 60 / 0.2 =
    /// 300. It caps the scaled downhill angle.
    /// </summary>
    private float K_FACTOR_DOWN { get { return (float)(60 / ((RESISTANCE_LEVEL_MAX - SingletonMonoBehaviour<BLEManager>.Instance.ResistanceLevel + 1f) / 5.0f)); } }
    #endregion equalize resistance level in bike door.
    /// <summary>
    /// Server video time at the last sync plus the locally predicted time since then.
    /// </summary>
    public float DesiredTime
    {
        get
        {
            return _syncedServerTime + _clientPredictionTime;
        }
    }

    /// <summary>
    /// Speed in km/h at which the video was recorded over the segment chosen at the last sync.
    /// </summary>
    public float CapturedSpeed { get; private set; }

    public float MaxVideoTime => _maxVideoTime;
    private float _currentAngleSlope;
    public float CurrentAngleSlope => _currentAngleSlope;
    // Start is called before the first frame update
    async void Start()
    {

        // Must finish first: every step below indexes paths, courseInfo and the point markers it
        // creates.
        await CreateMapPointByServer();
        var lastData = courseInfo.GeometryList[courseInfo.GeometryList.Count - 1];
        _maxVideoTime = courseInfo.GeometryList[courseInfo.GeometryList.Count - 1].VideoTime;
        // lengthCourse and _realLengthCourse both take the cumulative distance of the last point.
        lengthCourse = lastData.Distance;
        // The coroutine yields until the end of the frame, so mapSlopePath, assigned on the next
        // line, is ready before the charts read it.
        StartCoroutine(UpdateAltitudeChart());
        mapSlopePath = CalculatorSlopePath();
        _realLengthCourse = lastData.Distance;
        // Seeds timing at the first segment; passing the first point's own video time leaves the
        // full segment duration for avgSpeed.
        SetAverageSpeed(0, courseInfo.GeometryList[0].VideoTime);
        finishGate = Instantiate(AssetModels.Instance.GatePrefab, transform);
        // The finish gate sits 1 unit below the last point and faces back toward the
        // second-to-last point, so paths needs at least two entries.
        finishGate.transform.position = paths[paths.Count - 1].position - new Vector3(0, 1, 0);
        finishGate.transform.forward = paths[paths.Count - 2].position - (paths[paths.Count - 1]).position;
        finishGate.SetActive(false);
        startGate = Instantiate(AssetModels.Instance.GatePrefab, transform);
        startGate.SetActive(false);
        startGate.transform.localScale = new Vector3(2, 2, 1);
        // The start gate is doubled in width and height, offset by (-2, -1, -8) from the first
        // point, and faces opposite the first segment.
        startGate.transform.position = paths[0].position - new Vector3(2, 1, 8f);

        startGate.transform.forward = -(paths[1].position - paths[0].position);
        OnCreateDataVideoSuccess?.Invoke();
    }

    public IEnumerator UpdateAltitudeChart()
    {
        // Waiting for the end of frame lets Start finish computing mapSlopePath before the charts
        // are built.
        yield return new WaitForEndOfFrame();
        if (RoomManager.mode == (int)RoomType.TITLE)
        {
            altitudeChart?.gameObject.SetActive(false);
        }
        else 
        {
            altitudeChart?.CreateChart(courseInfo.GeometryList, paths, lengthCourse);
            slopeAltitudeChart?.CreateChart(mapSlopePath, slopePaths, lengthCourse);
        }
    }

    //tinh toan tung chang doc
    List<GeometryInfo> CalculatorSlopePath()
    {
        // Down when the first point is higher, Up when lower, Pass when altitudes are equal.
        SlopeDirection _getDirection(GeometryInfo f, GeometryInfo g)
        {
            if (f.Altitude == g.Altitude)
            {
                return SlopeDirection.Pass;
            }
            else if (f.Altitude > g.Altitude)
            {
                return SlopeDirection.Down;
            }
            else
            {
                return SlopeDirection.Up;
            }
        }

        // Keeps the first point, each point i-1 where the direction of pair (i-1, i) differs from
        // the running direction, and the last point, appending matching paths entries to
        // slopePaths. paths needs an entry for every GeometryList index used. Example: altitudes
        // 10, 12, 14, 14, 11 give pair directions Up, Up, Pass, Down, so the result is points 0,
        // 2, 3 and 4.
        List<GeometryInfo> result = new List<GeometryInfo>();


        GeometryInfo lastInfo = null;
        SlopeDirection current = SlopeDirection.Pass;
        for (int i = 0; i < courseInfo.GeometryList.Count; i++)
        {
            // The first pass adds the start point and seeds the direction from the first pair;
            // with a single point it stays Pass.
            if (result.Count == 0)
            {
                lastInfo = courseInfo.GeometryList[i];
                result.Add(lastInfo);
                slopePaths.Add(paths[i]);
                if (courseInfo.GeometryList.Count >= 2)
                {
                    current = _getDirection(lastInfo, courseInfo.GeometryList[1]);
                }
            }
            else
            {
                var dir = _getDirection(courseInfo.GeometryList[i - 1], courseInfo.GeometryList[i]);
                if (current == dir)
                {
                    // The last point is added even when the direction has not changed, so the
                    // final segment is closed.
                    if (i == courseInfo.GeometryList.Count - 1)
                    {
                        result.Add(courseInfo.GeometryList[i]);
                        slopePaths.Add(paths[i]);
                    }
                }
                else
                {
                     current = dir;
                    // The break point is i-1, the end of the previous run and the start of the new
                    // one.
                    lastInfo = courseInfo.GeometryList[i-1];
                    result.Add(lastInfo);
                    slopePaths.Add(paths[i - 1]);
                    if (i == courseInfo.GeometryList.Count - 1)
                    {
                        result.Add(courseInfo.GeometryList[i]);
                        slopePaths.Add(paths[i]);
                    }
                }
                
            }
        }
        return result;
    }
    /// <summary>
    /// Tạo map point dựa theo cấu trúc gpx
    /// </summary>
    /// <returns></returns>
    void CreateMapPointByCourseInfo()
    {
        // Places each point from the previous one, heading along the GPSEncoder direction between
        // the GPS positions. The step length is the horizontal leg derived from the distance and
        // altitude deltas, and the height is relative to the first point.
        paths = new List<Transform>();
        courseInfo = RuntimeData.courseInfo;
        mapPoints = RoomManager.Instance.GameRoom.GetMapPoints();
        lastPointV3 = GPSEncoder.GPSToUCS(new Vector2((float)courseInfo.GeometryList[0].Latitude, (float)courseInfo.GeometryList[0].Longitude));
        lastDistance = courseInfo.GeometryList[0].Distance;
        GameObject _cGo = ClonePoint();
        _cGo.transform.position = Vector3.zero;
        _cGo.name = string.Format("{0},{1}", courseInfo.GeometryList[0].Latitude, courseInfo.GeometryList[0].Longitude);
        line.positionCount = courseInfo.GeometryList.Count;
        line.SetPosition(0, Vector3.zero);
        zeroHeight = courseInfo.GeometryList[0].Altitude;
        paths.Add(_cGo.transform);

        float sum = 0;

        GameObject nextGo;
        for (int i = 1; i < courseInfo.GeometryList.Count; i++)
        {
            nextPointV3 = GPSEncoder.GPSToUCS((float)courseInfo.GeometryList[i].Latitude, (float)courseInfo.GeometryList[i].Longitude);
            Vector3 direction = lastPointV3 - nextPointV3;


            nextGo = ClonePoint();
            // The marker name shows the video frame at 29.97 fps, e.g. VideoTime 10 s gives frame
            // 299.7.
            nextGo.name = string.Format("{0},{1}: {2}s, frame (29.97) = {3}", courseInfo.GeometryList[i].Latitude, courseInfo.GeometryList[i].Longitude,
                courseInfo.GeometryList[i].VideoTime, courseInfo.GeometryList[i].VideoTime * 29.97f);
            paths.Add(nextGo.transform);

            // drawer
            float currHeight = courseInfo.GeometryList[i].Altitude - zeroHeight;
            float diffDistance = courseInfo.GeometryList[i].Distance - lastDistance;
            float diffHeight = courseInfo.GeometryList[i].Altitude - courseInfo.GeometryList[i - 1].Altitude;
            // Horizontal leg of a right triangle with hypotenuse diffDistance and vertical side
            // diffHeight, e.g. 5 and 3 give 4. If the height change exceeds the distance,
            // Mathf.Sqrt returns NaN.
            float hDistance = Mathf.Sqrt(diffDistance * diffDistance - diffHeight * diffHeight);

            nextGo.transform.position = _cGo.transform.position + (direction.normalized * hDistance);
            // The y coordinate is replaced by the height relative to the first point.
            nextGo.transform.position = new Vector3(nextGo.transform.position.x, currHeight, nextGo.transform.position.z);
            sum += Vector3.Distance(_cGo.transform.position, nextGo.transform.position);
            lastPointV3 = nextPointV3;
            _cGo = nextGo;

            line.SetPosition(i, _cGo.transform.position);
            lastDistance = courseInfo.GeometryList[i].Distance;
        }
    }
    /// <summary>
    /// Tạo map point theo tọa độ server
    /// </summary>
    /// <returns></returns>
    async UniTask CreateMapPointByServer()
    {
        paths = new List<Transform>();
        courseInfo = RuntimeData.courseInfo;

        // Map points are read only after the room's GameData string is non-empty.
        await UniTask.WaitUntil(() => !string.IsNullOrEmpty(RoomManager.Instance.GameRoom.GameData));
        mapPoints = RoomManager.Instance.GameRoom.GetMapPoints();
        GameObject _cGo = ClonePoint();
        // The first marker goes at the origin rather than at mapPoints[0].
        _cGo.transform.position = Vector3.zero;
        _cGo.name = string.Format("{0},{1}", courseInfo.GeometryList[0].Latitude, courseInfo.GeometryList[0].Longitude);
        line.positionCount = courseInfo.GeometryList.Count;
        line.SetPosition(0, Vector3.zero);
        paths.Add(_cGo.transform);

        // The loop stops at the shorter of GeometryList and mapPoints, so paths can end up shorter
        // than GeometryList.
        for (int i = 1; i < courseInfo.GeometryList.Count && i < mapPoints.Length; i++)
        {
            GameObject nextGo = ClonePoint();
            nextGo.name = string.Format("{0} - {1},{2}: {3}s, frame (29.97) = {4}", i, courseInfo.GeometryList[i].Latitude, courseInfo.GeometryList[i].Longitude,
                courseInfo.GeometryList[i].VideoTime, courseInfo.GeometryList[i].VideoTime * 29.97f);
            paths.Add(nextGo.transform);
            nextGo.transform.position = new Vector3(mapPoints[i].x, mapPoints[i].y, mapPoints[i].z);
            line.SetPosition(i, nextGo.transform.position);
        }

        // Appends one turn angle per interior map point to anglesOfCurves.
        DetectCurves();
    }

    private void OnDrawGizmos()
    {
        if (mapPoints != null)
        {
            if (mapPoints.Length > 1)
            {
                for (int i = 1; i < courseInfo.GeometryList.Count && i < mapPoints.Length; i++)
                {
                    Gizmos.color = Color.green;
                    Gizmos.DrawLine(new Vector3(mapPoints[i - 1].x, mapPoints[i - 1].y, mapPoints[i - 1].z), new Vector3(mapPoints[i].x, mapPoints[i].y, mapPoints[i].z));
                }
            }
        }
    }

    /// <summary>
    /// Starts with 0 so that index i matches point i once DetectCurves adds the turn at each
    /// interior point.
    /// </summary>
    public List<float> anglesOfCurves = new List<float>() { 0 };
    void DetectCurves()
    {
        for (int i = 1; i < mapPoints.Length - 1; i++)
        {
            Vector3 a = (new Vector3(mapPoints[i].x, mapPoints[i].y, mapPoints[i].z) - new Vector3(mapPoints[i - 1].x, mapPoints[i - 1].y, mapPoints[i - 1].z)).normalized;
            Vector3 b = (new Vector3(mapPoints[i + 1].x, mapPoints[i + 1].y, mapPoints[i + 1].z) - new Vector3(mapPoints[i].x, mapPoints[i].y, mapPoints[i].z)).normalized;
            // Angle between the incoming and outgoing directions, e.g. (0,0,0), (1,0,0), (1,0,1)
            // gives 90 degrees at the middle point.
            float angle = Vector3.Angle(a, b);
            anglesOfCurves.Add(angle);
        }
    }

    GameObject ClonePoint()
    {
        return Instantiate(pointDebug, transform);
    }

    private float toRadians(float angleIn10thofaDegree)
    {
        // Multiplies by PI / 180, so 90 gives about 1.5708.
        return (angleIn10thofaDegree * Mathf.PI) / 180;
    }

    /// <summary>
    /// Haversine great-circle distance in kilometres on a sphere of radius 6371; note the argument
    /// order lat1, lat2, lon1, lon2. One degree of latitude gives about 111.2 km.
    /// </summary>
    float Distance(float lat1, float lat2, float lon1, float lon2)
    {
        lon1 = toRadians(lon1);
        lon2 = toRadians(lon2);
        lat1 = toRadians(lat1);
        lat2 = toRadians(lat2);

        // Haversine formula
        float dlon = lon2 - lon1;
        float dlat = lat2 - lat1;
        float a = Mathf.Pow(Mathf.Sin(dlat / 2), 2) + Mathf.Cos(lat1) * Mathf.Cos(lat2) * Mathf.Pow(Mathf.Sin(dlon / 2), 2);

        float c = 2 * Mathf.Asin(Mathf.Sqrt(a));

        // Radius of earth in kilometers. Use 3956
        // for miles
        float r = 6371;

        // calculate the result
        return (c * r);
    }

    float Distance2(float lat_1, float lat_2, float lon_1, float lon_2)
    {
        // Straight-line chord between two points on a sphere of radius 6376500, with lon as the
        // polar angle and lat as the azimuth. Inputs go straight into Sin and Cos, so they must
        // already be radians.
        float earth_radius = 6376500f;
        float a = earth_radius * Mathf.Sin(lon_1) * Mathf.Cos(lat_1);
        float b = earth_radius * Mathf.Sin(lon_1) * Mathf.Sin(lat_1);
        float c = earth_radius * Mathf.Cos(lon_1);
        float d = earth_radius * Mathf.Sin(lon_2) * Mathf.Cos(lat_2);
        float e = earth_radius * Mathf.Sin(lon_2) * Mathf.Sin(lat_2);
        float f = earth_radius * Mathf.Cos(lon_2);
        return Mathf.Sqrt((d - a) * (d - a) + (e - b) * (e - b) + (f - c) * (f - c));
    }

    /// <summary>
    /// Chuyển m/s thành km/h
    /// </summary>
    /// <param name="speed">Tốc độ m/s</param>
    /// <returns></returns>
    double ConvertSpeed(double speed)
    {
        // For example, 5 m/s gives 18 km/h.
        return ((speed / 1000.0) * 3600.0);
    }


    /// <summary>
    /// Cập nhật thời gian video cache
    /// </summary>
    public void UpdateVideoTime(int indexRoad, float serverVideoTime)
    {
        // The last point has no next point to form a segment with.
        if (indexRoad >= courseInfo.GeometryList.Count - 1)
        {
            return;
        }
        _syncedServerTime = serverVideoTime;
        _syncedClientTime = Time.unscaledTime;
        _clientPredictionTime = 0;
        float dis = courseInfo.GeometryList[indexRoad + 1].Distance - courseInfo.GeometryList[indexRoad].Distance;
        double timeDiff = courseInfo.GeometryList[indexRoad + 1].VideoTime - courseInfo.GeometryList[indexRoad].VideoTime;
        // Example: 50 distance units over 10 s of video is 5 per second, giving 18 km/h. A zero
        // time difference yields infinity or NaN in the double division.
        CapturedSpeed = (float)ConvertSpeed(dis / timeDiff);
    }

    /// <summary>
    /// Thực hiện tự thêm thời gian giả vào thời gian đang được cache
    /// </summary>
    public void IncreaseClientPredictionTime(float clientSpeed, float deltaTime)
    {
        // nhân tỉ lệ thêm 
        if (CapturedSpeed > 0)
        {
            // Adds video time in proportion to rider speed over recorded speed, e.g. 36 against 18
            // km/h over 0.1 s adds 0.2 s. The guard skips division by zero.
            _clientPredictionTime += (clientSpeed) / CapturedSpeed * deltaTime;
        }
    }

    public void SetAverageSpeed(int indexRoad, double currentVideoTime)
    {
        if (indexRoad >= courseInfo.GeometryList.Count - 1)
        {
            return;
        }
        // Syncs to the point's own video time, not to currentVideoTime.
        _syncedServerTime = courseInfo.GeometryList[indexRoad].VideoTime;
        _syncedClientTime = Time.unscaledTime;
        _clientPredictionTime = 0;
        float dis = courseInfo.GeometryList[indexRoad + 1].Distance - courseInfo.GeometryList[indexRoad].Distance;
        double timeDiff = courseInfo.GeometryList[indexRoad + 1].VideoTime - courseInfo.GeometryList[indexRoad].VideoTime;
        CapturedSpeed = (float)ConvertSpeed(dis / timeDiff);
        timeDiff -= (currentVideoTime - courseInfo.GeometryList[indexRoad].VideoTime);
        // Uses the time remaining in the segment, e.g. a 10 s segment entered 4 s ago leaves 6 s.
        // Fifty units over 6 s gives 30 km/h; Abs keeps it positive once past the next point.
        avgSpeed = ConvertSpeed(dis / Math.Abs(timeDiff));

    }

    string strDebug = "";
    public void SetResistanceLevel(int indexRoad)
    {
        strDebug = "";
        // At or beyond the last index, the angle is cleared and nothing is sent to the bike.
        if (indexRoad >= courseInfo.GeometryList.Count - 1)
        {
            _currentAngleSlope = 0;
            return;
        }

        GeometryInfo a = null;
        GeometryInfo b = null;
        // Finds the first slope break whose video time is later than the current point's; a is the
        // break before it, so a to b is the current slope segment.
        for (int i = 0; i < mapSlopePath.Count; i++)
        {
            if (mapSlopePath[i].VideoTime > courseInfo.GeometryList[indexRoad].VideoTime)
            {
                b = mapSlopePath[i];
                a = mapSlopePath[i - 1];
                break;
            }
        }

        if (a.Altitude == b.Altitude)
        {
            // Flat: resistance floor(5 * _k), e.g. 5 normally and 1 at _k 0.25, with incline 4.
            int _level = Mathf.FloorToInt(5 * _k);
            SingletonMonoBehaviour<BLEManager>.Instance.SetResistanceLevelInBikeDoor(_level, 4);
            _currentAngleSlope = 0;
        }
        else if (a.Altitude > b.Altitude)
        {
            float angleDownHill = Corner(a, b);
            int _angleLevel = 1 + Mathf.FloorToInt(0.05f * Mathf.Clamp(angleDownHill, 0, 60));
            // RESISTANCE_LEVEL_MAX / 6 is integer 4, so resistance runs from 1 up to about 5.
            // Example: K_FACTOR_DOWN 15, angle 6, _k 1 gives 1 + floor(4 / 15 * 6) = 2, and
            // incline 1 + floor(0.3) = 1.
            int _resistancelevel = 1 + Mathf.FloorToInt((float)(RESISTANCE_LEVEL_MAX / 6) / K_FACTOR_DOWN * Mathf.Clamp(angleDownHill * _k, 0, K_FACTOR_DOWN));

            SingletonMonoBehaviour<BLEManager>.Instance.SetResistanceLevelInBikeDoor(_resistancelevel, _angleLevel);
            // Downhill angles are stored as negative.
            _currentAngleSlope = -angleDownHill;
        }
        else
        {
                                                         
            float angleUphill = Corner(a, b); 
            // Integer base (12 - 1) / 2 = 5 plus floor(7 / 60 * angle), so incline runs 5 to 12;
            // angle 4 gives 5.
            int _angleLevel = (INCLINE_LEVEL_MAX - INCLINE_LEVEL_MIN) / 2 + Mathf.FloorToInt((float)(INCLINE_LEVEL_MAX - INCLINE_LEVEL_DEFAULT - INCLINE_LEVEL_MIN) / 60 * Mathf.Clamp(angleUphill, 0, 60));
            // Base 24 / 4 = 6 plus up to 18. Example: K_FACTOR 12, angle 4, _k 1 gives 6 +
            // floor(18 / 12 * 4) = 12.
            int _resistancelevel = RESISTANCE_LEVEL_MAX / 4 + Mathf.FloorToInt((float)(RESISTANCE_LEVEL_MAX - RESISTANCE_LEVEL_MAX / 4) / K_FACTOR * Mathf.Clamp(angleUphill * _k, 0, K_FACTOR));

            SingletonMonoBehaviour<BLEManager>.Instance.SetResistanceLevelInBikeDoor(_resistancelevel, _angleLevel);
            _currentAngleSlope = angleUphill;
        }
    }

    public void SetSlipstream(bool hasSlipstream, int indexRoad, float distance = 0)
    {
        float k = KSlipstreamDefault;
        if (hasSlipstream)
        {
            if (distance >= 2 && distance <= 4)
            {
                // Linear from 0.25 at distance 2 to 0.625 at 3 and 1.0 at 4; outside 2 to 4 the
                // default 1 applies.
                k = KSlipstream + (3 / 8.0f * (distance - 2));
            }
            else
            {
                k = KSlipstreamDefault;
            }
        }
        else
        {
            k = KSlipstreamDefault;
        }

        // Resistance is re-sent only when the factor changes, avoiding a bike command on every
        // call.
        if (_k != k)
        {
            _k = k;
            SingletonMonoBehaviour<CourseDataEncoder>.Instance.SetResistanceLevel(indexRoad);
        }
    }

    /// <summary>
    /// Uses the same segment search as SetResistanceLevel but only returns the signed angle,
    /// negative downhill, without touching the bike.
    /// </summary>
    public float GetCorner(int indexRoad)
    {
        if (indexRoad >= courseInfo.GeometryList.Count - 1)
        {
            return 0;
        }

        GeometryInfo a = null;
        GeometryInfo b = null;
        for (int i = 0; i < mapSlopePath.Count; i++)
        {
            if (mapSlopePath[i].VideoTime > courseInfo.GeometryList[indexRoad].VideoTime)
            {
                b = mapSlopePath[i];
                a = mapSlopePath[i - 1];
                break;
            }
        }

        if (a.Altitude == b.Altitude)
        {
           return 0;
           
        }
        else if (a.Altitude > b.Altitude)
        {
            float corner = -Corner(a, b);
            return corner;
        }
        else
        {
            float corner = Corner(a, b);
            return  corner;
        }
    }

    /// <summary>
    /// Arcsine of the altitude difference over the absolute distance difference, in degrees, so the
    /// result is never negative. Example: a 10 rise over 100 gives about 5.74 degrees. A ratio
    /// above 1 or a zero distance gives NaN.
    /// </summary>
    private float Corner(GeometryInfo a, GeometryInfo b)
    {
        if (b.Altitude > a.Altitude)
        {
            return Mathf.Asin((b.Altitude - a.Altitude)
                                       / (b.Distance > a.Distance ? (b.Distance - a.Distance) 
                                                                : (a.Distance - b.Distance))) * 180f / Mathf.PI;
        }
        return Mathf.Asin((a.Altitude - b.Altitude)
                                  / (b.Distance > a.Distance ? (b.Distance - a.Distance) 
                                                           : (a.Distance - b.Distance))) * 180f / Mathf.PI;
    }

    /// <summary>
    /// Recomputes avgSpeed over the full segment duration without touching the synced times.
    /// </summary>
    public void ResetAverageSpeed(int indexRoad)
    {
        if (indexRoad >= courseInfo.GeometryList.Count - 1)
        {
            return;
        }
        float dis = courseInfo.GeometryList[indexRoad + 1].Distance - courseInfo.GeometryList[indexRoad].Distance;
        double timeDiff = courseInfo.GeometryList[indexRoad + 1].VideoTime - courseInfo.GeometryList[indexRoad].VideoTime;
        avgSpeed = ConvertSpeed(dis / Math.Abs(timeDiff));
    }

    /// <summary>
    /// Places one GPS position relative to the first geometry point, as CreateMapPointByCourseInfo
    /// does. The straight GPSEncoder distance is the hypotenuse and the altitude difference the
    /// vertical side.
    /// </summary>
    public Vector3 GetGamePosition(float lat, float lng, float alt)
    {
        Vector3 source = GPSEncoder.GPSToUCS(new Vector2((float)courseInfo.GeometryList[0].Latitude, (float)courseInfo.GeometryList[0].Longitude));
        Vector3 next = GPSEncoder.GPSToUCS((float)lat, (float)lng);
        Vector3 direction = source - next;
        float _zeroHeight = courseInfo.GeometryList[0].Altitude;
        float currHeight = (float)alt - _zeroHeight;
        float curDis = Vector3.Distance(source, next);
        float diffHeight = (float)alt - courseInfo.GeometryList[0].Altitude;
        float hDistance = Mathf.Sqrt(curDis * curDis - diffHeight * diffHeight);

        Vector3 result = Vector3.zero + (direction.normalized * hDistance);
        result = new Vector3(result.x, currHeight, result.z);
        return result;
    }
}
