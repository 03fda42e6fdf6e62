// Stand-in for the game's REST server: its state, in memory, seeded from seed.json, and the views of it that the client decodes.
using System.Security.Cryptography;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace StandIn.Server
{
    internal sealed class State
    {
        /// <summary>Keys of a stored user that no answer shows.</summary>
        static readonly string[] PrivateUserKeys = { "email", "password", "score", "favorites", "earnedConditions", "subscriptionStatus" };

        public readonly object Gate = new object();
        public readonly Action<string> Log;
        public readonly string AssetRoot;
        readonly JsonObject data;

        public readonly Dictionary<string, int> Tokens = new Dictionary<string, int>();
        public readonly Dictionary<string, string> EmailTokens = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public readonly Dictionary<string, string> ResetTokens = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public readonly Dictionary<string, (byte[] Data, string Type)> Uploads = new Dictionary<string, (byte[], string)>();

        public State(string seedPath, string assetRoot, Action<string> log)
        {
            Log = log;
            AssetRoot = assetRoot;
            data = (JsonObject)JsonNode.Parse(File.ReadAllText(seedPath));
            ResolveDates(data);
            foreach (var user in Users.Objects()) AddMissionPlayers(user.Int("userId"));
            foreach (var p in List("missionProgress").Objects())
            {
                var mp = MissionPlayers.Objects().FirstOrDefault(m => m.Int("userId") == p.Int("userId") && m.Int("missionId") == p.Int("missionId"));
                if (mp != null) SetProgress(mp, p.Num("progress"));
            }
        }

        public JsonArray List(string name) => data.Arr(name);
        public JsonObject Object(string name) => data[name] as JsonObject ?? new JsonObject();
        public JsonArray Users => List("users");
        public JsonArray Courses => List("courses");
        public JsonArray Results => List("results");
        public JsonArray Mails => List("mails");
        public JsonArray MissionPlayers => List("missionPlayers");
        public JsonArray ShareRides => List("shareRides");

        public static int NextId(JsonArray list, string key = "id") => list.Objects().Select(o => o.Int(key)).DefaultIfEmpty(0).Max() + 1;
        public static JsonObject Find(JsonArray list, int id, string key = "id") => list.Objects().FirstOrDefault(o => o.Int(key) == id);
        public static string Now => J.Date(DateTime.UtcNow);

        /// <summary>Strings "now", "now+2h", "now-3d" (s, m, h, d) in the seed become dates relative to the start.</summary>
        static void ResolveDates(JsonNode node)
        {
            if (node is JsonObject o)
            {
                foreach (var key in o.Select(p => p.Key).ToList())
                {
                    if (o[key] is JsonValue v && v.TryGetValue<string>(out var s) && Relative(s) is string date) o[key] = date;
                    else ResolveDates(o[key]);
                }
            }
            else if (node is JsonArray a)
            {
                foreach (var item in a) ResolveDates(item);
            }
        }

        static string Relative(string text)
        {
            var m = Regex.Match(text, @"^now(?:([+-]\d+(?:\.\d+)?)([smhd]))?$");
            if (!m.Success) return null;
            if (!m.Groups[1].Success) return Now;
            var n = double.Parse(m.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture);
            var span = m.Groups[2].Value switch { "s" => TimeSpan.FromSeconds(n), "m" => TimeSpan.FromMinutes(n), "h" => TimeSpan.FromHours(n), _ => TimeSpan.FromDays(n) };
            return J.Date(DateTime.UtcNow + span);
        }

        public static string Digits(int count)
        {
            var chars = new char[count];
            for (var i = 0; i < count; i++) chars[i] = (char)('0' + RandomNumberGenerator.GetInt32(10));
            return new string(chars);
        }

        // ---- users and tokens

        public JsonObject User(int id) => Find(Users, id, "userId");

        public JsonObject UserByEmail(string email) =>
            Users.Objects().FirstOrDefault(u => string.Equals(u.Str("email"), email?.Trim(), StringComparison.OrdinalIgnoreCase));

        public JsonObject UserByToken(string token) => token != null && Tokens.TryGetValue(token, out var id) ? User(id) : null;

        public string NewToken(JsonObject user)
        {
            var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(24)).ToLowerInvariant();
            Tokens[token] = user.Int("userId");
            return token;
        }

        public void RemoveUser(JsonObject user)
        {
            var id = user.Int("userId");
            foreach (var token in Tokens.Where(t => t.Value == id).Select(t => t.Key).ToList()) Tokens.Remove(token);
            Users.Remove(user);
            foreach (var link in List("friendLinks").Objects().Where(l => l.Int("userId") == id || l.Int("receivedId") == id).ToList()) List("friendLinks").Remove(link);
            foreach (var course in Courses.Objects()) course.Arr("registered").Remove(course.Arr("registered").FirstOrDefault(n => (int)J.Number(n) == id));
            foreach (var mp in MissionPlayers.Objects().Where(m => m.Int("userId") == id).ToList()) MissionPlayers.Remove(mp);
        }

        public int Score(JsonObject user) => user.Int("score");

        /// <summary>The rank a score has reached: the last ranking point whose threshold it covers.</summary>
        public int RankId(int score) =>
            List("rankingPoints").Objects().Where(r => r.Int("point") <= score).Select(r => r.Int("id")).DefaultIfEmpty(0).Last();

        public int Position(JsonObject user) => 1 + Users.Objects().Count(u => Score(u) > Score(user));

        public bool IsMember(JsonObject user) => user.Int("subscriptionStatus") == 1;

        /// <summary>The user as UserInfo: the stored fields without the private ones, and the computed ones.</summary>
        public JsonObject Profile(JsonObject user)
        {
            var p = user.Copy();
            foreach (var key in PrivateUserKeys) p.Remove(key);
            var id = user.Int("userId");
            var garage = user["garage"] as JsonObject;
            var mine = Results.Objects().Where(r => r.Int("userId") == id).ToList();
            p["tid"] = "T" + id.ToString("D6");
            p["username"] = user.Str("nickname");
            p["status"] = 1;
            p["rankId"] = RankId(Score(user));
            p["pointRank"] = Position(user);
            p["totalDistance"] = mine.Sum(r => r.Num("mileages"));
            p["totalCalories"] = mine.Sum(r => r.Num("calories"));
            p["totalTime"] = mine.Sum(r => r.Num("time"));
            p["jerseyId"] = garage.Int("useAvatarId");
            p["bicycle"] = garage.Int("useBicycleId");
            p["updatedAt"] = user.Str("updatedAt") ?? user.Str("createdAt");
            p["best"] = new JsonObject
            {
                ["mileages"] = mine.Select(r => r.Num("mileages")).DefaultIfEmpty(0).Max(),
                ["calories"] = mine.Select(r => r.Num("calories")).DefaultIfEmpty(0).Max(),
                ["time"] = (long)mine.Select(r => r.Num("time")).DefaultIfEmpty(0).Max(),
                ["powerMax"] = mine.Select(r => r.Int("powerMax")).DefaultIfEmpty(0).Max(),
                ["speedMax"] = mine.Select(r => r.Int("speedMax")).DefaultIfEmpty(0).Max(),
                ["pwr"] = mine.Select(r => r.Int("pwr")).DefaultIfEmpty(0).Max(),
            };
            var now = DateTime.UtcNow;
            var weekStart = now.Date.AddDays(-(((int)now.DayOfWeek + 6) % 7));
            p["total"] = new JsonObject
            {
                ["total"] = Totals(mine, DateTime.MinValue),
                ["monthly"] = Totals(mine, new DateTime(now.Year, now.Month, 1, 0, 0, 0, DateTimeKind.Utc)),
                ["weekly"] = Totals(mine, weekStart),
                ["today"] = Totals(mine, now.Date),
            };
            var status = user.Int("subscriptionStatus");
            var plan = List("plans").Objects().FirstOrDefault();
            p["subscription"] = new JsonObject
            {
                ["id"] = status == 0 ? 0 : id,
                ["status"] = status,
                ["expiredTime"] = status == 0 ? null : J.Date(now.AddDays(30)),
                ["updatedTime"] = status == 0 ? null : Now,
                ["type"] = 0,
                ["plan"] = status == 0 || plan == null ? null : plan.Copy(),
            };
            p["isTest"] = 0;
            // Only a host may create share rides (seed: "isHost": true).
            p["isHost"] = user.Bool("isHost");
            return p;
        }

        /// <summary>Distance (m), calories and time (ms) of the results created since a moment.</summary>
        public static JsonObject Totals(IEnumerable<JsonObject> results, DateTime since)
        {
            var chosen = results.Where(r => (J.ParseDate(r.Str("createdAt")) ?? DateTime.MinValue) >= since).ToList();
            return new JsonObject
            {
                ["mileages"] = chosen.Sum(r => r.Num("mileages")),
                ["calories"] = chosen.Sum(r => r.Num("calories")),
                ["time"] = chosen.Sum(r => r.Num("time")),
            };
        }

        /// <summary>The short user shape of the friend lists (userInfo), or of the friend list itself (friend).</summary>
        public JsonObject Brief(JsonObject user, bool asFriend)
        {
            var b = new JsonObject
            {
                ["userId"] = user.Int("userId"),
                ["nickname"] = user.Str("nickname"),
                ["iconId"] = user.Int("iconId"),
                ["gender"] = user.Int("gender"),
                [asFriend ? "birthdday" : "birthday"] = user.Str("birthDay"),
                ["nationalityId"] = user.Int("nationalityId"),
                ["height"] = user.Int("height"),
                ["weight"] = user.Int("weight"),
                ["rankId"] = RankId(Score(user)),
                ["teamId"] = user.Int("teamId"),
            };
            if (asFriend)
            {
                b["introduction"] = user.Str("introduction");
                b["garage"] = user["garage"]?.DeepClone();
            }
            return b;
        }

        /// <summary>PlayerScore: a user's place in the score ranking.</summary>
        public JsonObject PlayerScore(JsonObject user) => new JsonObject
        {
            ["id"] = user.Int("userId"),
            ["rankId"] = RankId(Score(user)),
            ["score"] = Score(user),
            ["playerId"] = user.Int("userId"),
            ["position"] = Position(user),
            ["player"] = new JsonObject { ["nickname"] = user.Str("nickname"), ["iconId"] = user.Int("iconId"), ["iconUrl"] = user.Str("iconUrl") },
        };

        // ---- courses and results

        public JsonObject Course(int id) => Find(Courses, id);

        /// <summary>A course as the user sees it: favourite mark and the number registered.</summary>
        public JsonObject CourseView(JsonObject course, int userId)
        {
            var v = course.Copy();
            v.Remove("registered");
            v["joinNumber"] = course.Arr("registered").Count;
            v["isFavorite"] = User(userId)?.Arr("favorites").Ints().Contains(course.Int("id")) ?? false;
            return v;
        }

        /// <summary>ResultGame: a stored result with its course and rider, and the rider's best times on that course.</summary>
        public JsonObject ResultView(JsonObject result, int viewerId)
        {
            var v = result.Copy();
            var user = User(result.Int("userId"));
            var course = Course(result.Int("courseId"));
            v["course"] = course == null ? null : CourseView(course, viewerId);
            v["playerName"] = user?.Str("nickname") ?? "";
            v["iconId"] = user?.Int("iconId") ?? 0;
            v["iconUrl"] = user?.Str("iconUrl");
            v["gender"] = user?.Int("gender") ?? 0;
            var garage = user?["garage"];
            v["avatarId"] = garage.Int("useAvatarId");
            v["bicycleId"] = garage.Int("useBicycleId");
            v["helmetId"] = garage.Int("useHelmetId");
            foreach (var series in new[] { "speed", "power", "cadence", "heartRate", "lacticAcid" })
                if (v[series] is not JsonArray) v[series] = new JsonArray();
            var same = Results.Objects().Where(r => r.Int("userId") == result.Int("userId") && r.Int("courseId") == result.Int("courseId")).ToList();
            var created = result.Str("createdAt");
            var earlier = same.Where(r => string.CompareOrdinal(r.Str("createdAt"), created) < 0).ToList();
            v["bestTime"] = same.Count == 0 ? null : same.Min(r => r.Num("time"));
            v["lastBestTime"] = earlier.Count == 0 ? null : earlier.Min(r => r.Num("time"));
            return v;
        }

        // ---- missions

        public void AddMissionPlayers(int userId)
        {
            foreach (var mission in List("missions").Objects())
            {
                if (MissionPlayers.Objects().Any(m => m.Int("userId") == userId && m.Int("missionId") == mission.Int("id"))) continue;
                MissionPlayers.Add(new JsonObject
                {
                    ["missionPlayerId"] = NextId(MissionPlayers, "missionPlayerId"),
                    ["missionId"] = mission.Int("id"),
                    ["userId"] = userId,
                    ["progress"] = 0,
                    ["status"] = "UNCOMPLETED",
                });
            }
        }

        public void SetProgress(JsonObject missionPlayer, double progress)
        {
            missionPlayer["progress"] = progress;
            var mission = Find(List("missions"), missionPlayer.Int("missionId"));
            if (missionPlayer.Str("status") != "FINISHED")
                missionPlayer["status"] = progress >= mission.Num("completeCondition") ? "COMPLETED" : "UNCOMPLETED";
        }

        /// <summary>MissionPlayer: the mission's fields with the user's progress and status.</summary>
        public JsonObject MissionView(JsonObject missionPlayer)
        {
            var v = Find(List("missions"), missionPlayer.Int("missionId")).Copy();
            v.Remove("id");
            foreach (var field in missionPlayer) v[field.Key] = field.Value?.DeepClone();
            return v;
        }

        public bool IsPointReward(int rewardId) => List("pointRewardIds").Ints().Contains(rewardId);
    }
}
