// Stand-in for the game's REST server: courses, event and race registration, favourites, results, history, ghosts,
// places, challenges, missions and ranking; the schedule of events and races that the room server announces.
using System.Text.Json.Nodes;

namespace StandIn.Server
{
    internal static class CourseRoutes
    {
        /// <summary>Course types: 1 event, 2 race, 3 training, 4 free ride, 5 VR.</summary>
        const int Event = 1, Race = 2, FreeRide = 4, VR = 5;

        public static void Map(StandInServer s)
        {
            // The room server's schedule for the world room: each event and race still to start, with
            // the notification that announces it (EVENT_OPEN, RACE_OPEN) and, as its body, the course as the course routes give it.
            s.Get("assets/world/schedule.json", c => c.State.Courses.Objects()
                .Where(x => (x.Int("type") == Event || x.Int("type") == Race) && (J.ParseDate(x.Str("startDate")) ?? DateTime.MinValue) > DateTime.UtcNow)
                .Select(x => new JsonObject
                {
                    ["type"] = x.Int("type") == Event ? "EVENT_OPEN" : "RACE_OPEN",
                    ["startDate"] = x.Str("startDate"),
                    ["body"] = c.State.CourseView(x, 0),
                }).ToJsonArray(), auth: false);

            // ---- courses

            s.Get("api/course/count", c => (JsonNode)c.State.Courses.Count);
            s.Get("api/course", c =>
            {
                var type = c.QueryInt("type");
                return c.State.Courses.Objects().Where(x => type == null || x.Int("type") == type).Take(c.Take)
                    .Select(x => c.State.CourseView(x, c.UserId)).ToJsonArray();
            });
            s.Get("api/course/{id:int}", c => c.State.CourseView(Course(c, c.Route("id")), c.UserId));
            s.Get("api/course/vr", c => OfType(c, VR));
            s.Get("api/course/freeride", c => OfType(c, FreeRide));
            s.Get("api/course-reserved/count/{id:int}", c => (JsonNode)Course(c, c.Route("id")).Arr("registered").Count);

            // ---- event and race registration

            s.Get("api/players/courses/{type:int}", c => c.State.Courses.Objects()
                .Where(x => x.Int("type") == c.Route("type") && x.Arr("registered").Ints().Contains(c.UserId))
                .Select(x => c.State.CourseView(x, c.UserId)).ToJsonArray());

            s.Post("api/players/courses", c =>
            {
                var course = Course(c, c.BodyInt("courseId"));
                var registered = course.Arr("registered");
                if (course.Int("type") != Event && course.Int("type") != Race) throw new ApiError(403, "このコースには参加登録できません");
                if (registered.Ints().Contains(c.UserId)) throw new ApiError(403, "既に参加登録済みです");
                if (J.ParseDate(course.Str("endDate")) is DateTime end && end <= DateTime.UtcNow) throw new ApiError(403, "受付は終了しました");
                if (course.IntOrNull("reservedPlayerNumber") is int capacity && registered.Count >= capacity) throw new ApiError(403, "定員に達しています");
                registered.Add(c.UserId);
                return null;
            });

            s.Delete("api/players/courses", c =>
            {
                var registered = Course(c, c.BodyInt("courseId")).Arr("registered");
                var entry = registered.FirstOrDefault(n => (int)J.Number(n) == c.UserId) ?? throw new ApiError(403, "参加登録されていません");
                registered.Remove(entry);
                return null;
            });

            // ---- favourites

            s.Post("api/favorite", c =>
            {
                var id = Course(c, c.BodyInt("relatedId")).Int("id");
                var favorites = c.User.Arr("favorites");
                if (!favorites.Ints().Contains(id)) favorites.Add(id);
                return null;
            });

            s.Delete("api/favorite", c =>
            {
                var favorites = c.User.Arr("favorites");
                var entry = favorites.FirstOrDefault(n => (int)J.Number(n) == c.BodyInt("relatedId")) ?? throw new ApiError(404, "お気に入りに登録されていません");
                favorites.Remove(entry);
                return null;
            });

            // ---- results, history, ghosts

            s.Get("api/course-player/history", c =>
            {
                var userId = c.QueryInt("userId") ?? c.UserId;
                var courseId = c.QueryInt("courseId");
                return c.State.Results.Objects().Where(r => r.Int("userId") == userId && (courseId == null || r.Int("courseId") == courseId))
                    .OrderByDescending(r => r.Str("createdAt"), StringComparer.Ordinal).Take(c.Take)
                    .Select(r => c.State.ResultView(r, c.UserId)).ToJsonArray();
            });

            s.Get("api/course-player/best-result", c =>
            {
                var best = Best(Mine(c)).FirstOrDefault();
                return new JsonObject { ["data"] = best == null ? null : BestData(best) };
            });

            s.Get("api/course-player/result", c =>
                c.State.ResultView(Mine(c).OrderByDescending(r => r.Str("createdAt"), StringComparer.Ordinal).FirstOrDefault()
                    ?? throw new ApiError(404, "結果がありません"), c.UserId));

            s.Get("api/course-player/training-best-result", c =>
                c.State.ResultView(Best(Mine(c)).FirstOrDefault() ?? throw new ApiError(404, "結果がありません"), c.UserId));

            s.Get("api/course-player/training-best-results", c =>
                Best(OnCourse(c)).GroupBy(r => r.Int("userId")).Select(g => g.First())
                    .Select(r => c.State.ResultView(r, c.UserId)).ToJsonArray());

            s.Get("api/course-player/record", c =>
            {
                var courseId = c.QueryInt("courseId");
                var rideId = c.QueryInt("shareRideId");
                var take = c.QueryInt("take") ?? 10;
                return c.State.Results.Objects()
                    .Where(r => (courseId == null || r.Int("courseId") == courseId) && (rideId == null || r.Int("shareRideId") == rideId))
                    .OrderBy(r => r.Int("ranking") == 0 ? int.MaxValue : r.Int("ranking")).ThenBy(r => r.Num("time"))
                    .Take(take).Select(r => Record(c, r)).ToJsonArray();
            });

            s.Get("api/freeride-player/result", c =>
            {
                var result = State.Find(c.State.Results, c.QueryInt("freerideId") ?? 0);
                if (result == null || result.Int("userId") != c.UserId) throw new ApiError(404, "結果がありません");
                return c.State.ResultView(result, c.UserId);
            });

            s.Get("api/course-player/summary/{id:int}", c =>
            {
                var today = State.Totals(c.State.Results.Objects().Where(r => r.Int("userId") == c.Route("id")), DateTime.UtcNow.Date);
                var target = c.State.Object("summaryTarget");
                var progress = new JsonObject();
                foreach (var key in new[] { "mileages", "time", "calories" })
                    progress[key] = target.Num(key) <= 0 ? 100 : Math.Min(100, Math.Floor(today.Num(key) / target.Num(key) * 100));
                return new JsonObject { ["score"] = today, ["progress"] = progress, ["target"] = target.Copy() };
            });

            s.Get("api/ghost", c => Page(c.State.List("ghosts").Objects().Where(g => g.Int("courseId") == c.QueryInt("courseId")).OrderBy(g => g.Int("time"))));
            s.Get("api/place", c => Page(c.State.List("places").Objects().Take(c.Take)));
            s.Get("api/challenge", c => Page(c.State.List("challenges").Objects().Take(c.Take)));

            // ---- missions: COMPLETED ones can be claimed once, then they are FINISHED

            s.Get("api/mission-player/self", c =>
            {
                var status = c.Query("status");
                return MyMissions(c).Where(m => string.IsNullOrEmpty(status) || m.Str("status") == status).Select(c.State.MissionView).ToJsonArray();
            });
            s.Get("api/mission-event-player/self", c => MyMissions(c).Select(c.State.MissionView).Where(m => m.Str("scope") == "LIMIT").ToJsonArray());
            s.Get("api/mission-login-player/self", c => MyMissions(c).Select(c.State.MissionView).Where(m => m.Str("scope") == "LOGIN").ToJsonArray());

            s.Put("api/mission-player/earn-reward", c => Claim(c, Mission(c, c.BodyInt("id"))));
            s.Post("api/mission-player/claim/{id:int}", c => Claim(c, Mission(c, c.Route("id"))));
            s.Post("api/mission-player/claim-all", c =>
            {
                var completed = MyMissions(c).Where(m => m.Str("status") == "COMPLETED").ToList();
                if (completed.Count == 0) throw new ApiError(403, "受け取れる報酬がありません");
                foreach (var m in completed) Claim(c, m);
                return null;
            });
            foreach (var kind in new[] { "daily", "weekly", "event", "login" })
                s.Put($"api/mission-{kind}-player/{{id:int}}", c =>
                {
                    c.State.SetProgress(Mission(c, c.Route("id")), c.Body.Num("progress"));
                    return null;
                });

            // ---- ranking

            s.Get("api/ranking-point/count", c => (JsonNode)c.State.List("rankingPoints").Count);
            s.Get("api/ranking-point", c => c.State.List("rankingPoints").Take(c.Take).ToJsonArray());
            s.Get("api/ranking-point/condition/count", c => (JsonNode)c.State.List("rankConditions").Count);
            s.Get("api/ranking-point/condition", c => c.State.List("rankConditions").Take(c.Take).ToJsonArray());
            s.Get("api/ranking-point/condition-by-player", c => c.State.List("rankConditions").Objects()
                .Select(x => new JsonObject
                {
                    ["id"] = x.Int("id"),
                    ["rankingPointConditionId"] = x.Int("id"),
                    ["userId"] = c.UserId,
                    ["status"] = ConditionStatus(c, x),
                }).ToJsonArray());

            s.Put("api/ranking-point/condition/{id:int}/earn-reward", c =>
            {
                var condition = State.Find(c.State.List("rankConditions"), c.Route("id")) ?? throw new ApiError(404, "条件が見つかりません");
                var status = ConditionStatus(c, condition);
                if (status == 0) throw new ApiError(403, "条件を達成していません");
                if (status == 2) throw new ApiError(403, "報酬は受け取り済みです");
                c.User.Arr("earnedConditions").Add(condition.Int("id"));
                c.User["point"] = c.User.Int("point") + condition.Int("reward");
                return null;
            });

            s.Get("api/ranks/players/{id:int}", c =>
            {
                var user = c.State.User(c.Route("id")) ?? throw new ApiError(404, "ユーザーが見つかりません");
                return new JsonObject
                {
                    ["id"] = user.Int("userId"),
                    ["rankId"] = c.State.RankId(c.State.Score(user)),
                    ["total"] = c.State.Users.Count,
                    ["position"] = c.State.Position(user),
                    ["score"] = c.State.Score(user),
                    ["playerId"] = user.Int("userId"),
                };
            });

            s.Get("api/ranks/players", c => c.State.Users.Objects().OrderByDescending(c.State.Score).ThenBy(u => u.Int("userId"))
                .Select(c.State.PlayerScore).ToJsonArray());
        }

        static JsonObject Course(Call c, int id) => c.State.Course(id) ?? throw new ApiError(404, "コースが見つかりません");

        static JsonArray OfType(Call c, int type) =>
            c.State.Courses.Objects().Where(x => x.Int("type") == type).Select(x => c.State.CourseView(x, c.UserId)).ToJsonArray();

        static JsonObject Page(IEnumerable<JsonObject> items)
        {
            var data = items.ToJsonArray();
            return new JsonObject { ["total"] = data.Count, ["data"] = data };
        }

        static IEnumerable<JsonObject> OnCourse(Call c) =>
            c.State.Results.Objects().Where(r => r.Int("courseId") == (c.QueryInt("courseId") ?? 0));

        static IEnumerable<JsonObject> Mine(Call c) => OnCourse(c).Where(r => r.Int("userId") == c.UserId);

        static IEnumerable<JsonObject> Best(IEnumerable<JsonObject> results) => results.OrderBy(r => r.Num("time"));

        /// <summary>BestResult.data, whose calories, time, speed and power are whole numbers.</summary>
        static JsonObject BestData(JsonObject r)
        {
            var v = r.Copy();
            v["calories"] = r.Int("calories");
            v["time"] = r.Int("time");
            foreach (var series in new[] { "speed", "power" })
                v[series] = J.IntArray((r[series] as JsonArray ?? new JsonArray()).Select(n => (int)Math.Round(J.Number(n))));
            return v;
        }

        /// <summary>PlayerRecord: a result with the rider's profile and ranking place.</summary>
        static JsonObject Record(Call c, JsonObject r)
        {
            var v = c.State.ResultView(r, c.UserId);
            v.Remove("course");
            var user = c.State.User(r.Int("userId"));
            v["distance"] = r.Num("mileages");
            v["isFinish"] = r["isFinish"] == null || r.Bool("isFinish");
            v["bicycleFrameColor"] = user?["garage"].Str("bicycleFrameColor");
            if (user != null)
            {
                var player = c.State.Profile(user);
                player["rankPlayer"] = c.State.PlayerScore(user);
                v["player"] = player;
            }
            return v;
        }

        static IEnumerable<JsonObject> MyMissions(Call c) => c.State.MissionPlayers.Objects().Where(m => m.Int("userId") == c.UserId);

        static JsonObject Mission(Call c, int missionPlayerId) =>
            MyMissions(c).FirstOrDefault(m => m.Int("missionPlayerId") == missionPlayerId) ?? throw new ApiError(404, "ミッションが見つかりません");

        static JsonNode Claim(Call c, JsonObject missionPlayer)
        {
            if (missionPlayer.Str("status") == "FINISHED") throw new ApiError(403, "報酬は受け取り済みです");
            if (missionPlayer.Str("status") != "COMPLETED") throw new ApiError(403, "ミッションを達成していません");
            missionPlayer["status"] = "FINISHED";
            var mission = State.Find(c.State.List("missions"), missionPlayer.Int("missionId"));
            if (c.State.IsPointReward(mission.Int("rewardId", 1)))
                c.User["point"] = c.User.Int("point") + mission.Int("reward");
            return null;
        }

        /// <summary>0 not reached, 1 reached (reward waiting), 2 reward taken.</summary>
        static int ConditionStatus(Call c, JsonObject condition) =>
            c.User.Arr("earnedConditions").Ints().Contains(condition.Int("id")) ? 2
            : c.State.Score(c.User) >= condition.Int("completeCondition") ? 1 : 0;
    }
}
