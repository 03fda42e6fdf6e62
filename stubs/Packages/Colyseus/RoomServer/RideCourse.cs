// Stand-in for the game's Colyseus room server: the course a game room rides, as the server knows it. It is the
// course data of the asset host ({asset host}/courses/<id>.json, the file the client downloads: "GeometryList" of
// {Latitude, Longitude, Altitude, Distance (m), VideoTime (s)}). The room lays the points out in the world (metres
// east, up and north of the first point), sends them as its gameData ({"geometryList": [{x, y, z}]}) and places each
// rider at its distance: the point of the route, the index of the last point passed and the video time there.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Colyseus.Server
{
    internal sealed class RideCourse
    {
        const double MetresPerDegree = 111319.49;

        struct Point
        {
            public double Distance, VideoTime, X, Y, Z;
        }

        readonly List<Point> points = new List<Point>();

        public int Id { get; private set; }
        public double Length => points.Count > 0 ? points[points.Count - 1].Distance : 0;

        /// <summary>Reads a course file: {"CourseInfo": {"GeometryList": [...]}} or the course itself.</summary>
        public static RideCourse Parse(int id, string json)
        {
            var root = JToken.Parse(json);
            var info = root["CourseInfo"] ?? root;
            var geometry = (info["GeometryList"] as JArray)?.OfType<JObject>().ToList() ?? new List<JObject>();
            var course = new RideCourse { Id = id };
            if (geometry.Count == 0) return course;
            double lat0 = (double)geometry[0]["Latitude"], lon0 = (double)geometry[0]["Longitude"], alt0 = (double?)geometry[0]["Altitude"] ?? 0;
            var east = MetresPerDegree * Math.Cos(lat0 * Math.PI / 180);
            foreach (var g in geometry)
            {
                course.points.Add(new Point
                {
                    Distance = (double?)g["Distance"] ?? 0,
                    VideoTime = (double?)g["VideoTime"] ?? 0,
                    X = ((double)g["Longitude"] - lon0) * east,
                    Y = ((double?)g["Altitude"] ?? 0) - alt0,
                    Z = ((double)g["Latitude"] - lat0) * MetresPerDegree,
                });
            }
            course.points.Sort((a, b) => a.Distance.CompareTo(b.Distance));
            return course;
        }

        /// <summary>The room's gameData: the route's points in the world.</summary>
        public string GameData() =>
            new JObject
            {
                ["geometryList"] = new JArray(points.Select(p => new JObject { ["x"] = Math.Round(p.X, 3), ["y"] = Math.Round(p.Y, 3), ["z"] = Math.Round(p.Z, 3) })),
            }.ToString(Newtonsoft.Json.Formatting.None);

        /// <summary>Where a rider at this distance is: the index of the last point passed, the video time and the place.</summary>
        public (int index, double videoTime, double x, double y, double z) At(double distance)
        {
            if (points.Count == 0) return (0, 0, 0, 0, distance);
            if (distance <= points[0].Distance) return (0, points[0].VideoTime, points[0].X, points[0].Y, points[0].Z);
            for (var i = 1; i < points.Count; i++)
            {
                if (distance < points[i].Distance)
                {
                    var a = points[i - 1];
                    var b = points[i];
                    var t = (distance - a.Distance) / (b.Distance - a.Distance);
                    return (i - 1, Lerp(a.VideoTime, b.VideoTime, t), Lerp(a.X, b.X, t), Lerp(a.Y, b.Y, t), Lerp(a.Z, b.Z, t));
                }
            }
            var last = points[points.Count - 1];
            return (points.Count - 1, last.VideoTime, last.X, last.Y, last.Z);
        }

        static double Lerp(double a, double b, double t) => a + (b - a) * t;

        // ---- where courses come from ----

        static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

        /// <summary>The course file of that id from the asset host (RoomServer.AssetHost); null when it can't be had.</summary>
        public static Task<RideCourse> Load(int id) =>
            FromAssetHost("/courses/" + id + ".json", "course " + id, text => Parse(id, text), null);

        /// <summary>The events and races still to start, as the host keeps them ({host}/world/schedule.json: [{type, startDate,
        /// body}]); none when it can't be had.</summary>
        public static Task<JArray> Schedule() =>
            FromAssetHost("/world/schedule.json", "schedule", JArray.Parse, new JArray());

        /// <summary>The course of a share ride, as the host keeps it ({host}/share-rides/<id>.json); 0 when it can't be had.</summary>
        public static Task<int> ShareRideCourse(int rideId) =>
            FromAssetHost("/share-rides/" + rideId + ".json", "share ride " + rideId, text => (int?)JObject.Parse(text)["courseId"] ?? 0, 0);

        /// <summary>A file of the asset host (RoomServer.AssetHost), read; none, with a warning, when it can't be had or read.</summary>
        static async Task<T> FromAssetHost<T>(string path, string what, Func<string, T> read, T none)
        {
            var url = RoomServer.AssetHost.TrimEnd('/') + path;
            try
            {
                return read(await http.GetStringAsync(url));
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogWarning($"room server: no {what} at {url}: {e.Message}");
                return none;
            }
        }

        /// <summary>The game's setting of the asset host (assetDomain of StreamingAssets/ApiConfig.json).</summary>
        internal static string AssetHostSetting() => Setting("ApiConfig.json", "assetDomain");

        /// <summary>A value of one of the game's settings files in StreamingAssets; "" when there is none.</summary>
        internal static string Setting(string file, string key)
        {
            try
            {
                var path = Path.Combine(AppContext.BaseDirectory, "StreamingAssets", file);
                return File.Exists(path) ? (string)JObject.Parse(File.ReadAllText(path))[key] ?? "" : "";
            }
            catch (Exception)
            {
                return "";
            }
        }
    }
}
