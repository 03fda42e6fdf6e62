// Stand-in for the game's REST server: share rides (list, create, edit, delete, join, leave, players), voice-room creation
// and the voice demo's login (the voice host's own token pair and profile, under /voice).
using System.Text.Json.Nodes;

namespace StandIn.Server
{
    internal static class ShareRideRoutes
    {
        const int Valid = 1;

        public static void Map(StandInServer s)
        {
            s.Get("api/share-rides", c =>
            {
                var status = c.QueryInt("status");
                var playerId = c.QueryInt("playerId");
                var rides = c.State.ShareRides.Objects()
                    .Where(r => status == null || Status(c, r) == status)
                    .Where(r => playerId == null || r.Int("hostId") == playerId || Joined(r, playerId.Value));
                rides = c.Query("order") == "desc" ? rides.OrderByDescending(StartAt) : rides.OrderBy(StartAt);
                return rides.Take(c.Take).Select(r => View(c, r)).ToJsonArray();
            });

            s.Get("api/share-rides/{id:int}", c => View(c, Ride(c)));

            s.Post("api/share-rides", c =>
            {
                Check(c, c.Body);
                var rides = c.State.ShareRides;
                var id = State.NextId(rides);
                var ride = new JsonObject { ["id"] = id, ["status"] = Valid, ["hostId"] = c.UserId, ["points"] = c.Body["points"]?.DeepClone() ?? new JsonArray() };
                Copy(c.Body, ride);
                ride["players"] = new JsonArray(Entry(ride, c.UserId));
                rides.Add(ride);
                c.State.Log($"user {c.UserId} created share ride {id} at {ride.Str("startAt")}");
                return new JsonObject { ["id"] = id };
            });

            s.Put("api/share-rides/{id:int}", c =>
            {
                var ride = HostedRide(c);
                Check(c, c.Body);
                Copy(c.Body, ride);
                return null;
            });

            s.Delete("api/share-rides/{id:int}", c =>
            {
                c.State.ShareRides.Remove(HostedRide(c));
                return null;
            });

            s.Get("api/share-ride/{id:int}/players", c => Ride(c).Arr("players").Objects().Where(p => !p.Bool("isCanceled"))
                .Select(p => PlayerInfo(c, p)).Where(p => p != null).ToJsonArray());

            s.Post("api/share-ride/{id:int}/players/join", c =>
            {
                var ride = Ride(c);
                if (Status(c, ride) != Valid) throw new ApiError(403, "このシェアライドは終了しました");
                if (StartAt(ride) <= DateTime.UtcNow) throw new ApiError(403, "このシェアライドは開始済みです");
                if (Joined(ride, c.UserId)) throw new ApiError(403, "既に参加しています");
                if (Count(ride) >= ride.Int("maxPlayer")) throw new ApiError(403, "参加人数が上限に達しています");
                ride.Arr("players").Add(Entry(ride, c.UserId));
                return null;
            });

            s.Post("api/share-ride/{id:int}/players/leave", c =>
            {
                var ride = Ride(c);
                if (ride.Int("hostId") == c.UserId) throw new ApiError(403, "ホストは退出できません");
                var entry = ride.Arr("players").Objects().FirstOrDefault(p => p.Int("playerId") == c.UserId && !p.Bool("isCanceled"))
                    ?? throw new ApiError(403, "このシェアライドに参加していません");
                entry["isCanceled"] = true;
                return null;
            });

            // Domain + "voice" + "/rooms": the voice room of a share ride, for its host and players.
            s.Post("voice/rooms", c =>
            {
                var ride = State.Find(c.State.ShareRides, c.BodyInt("id")) ?? throw new ApiError(404, "シェアライドが見つかりません");
                if (!ride.Bool("isActiveVoiceChat")) throw new ApiError(403, "このシェアライドではボイスチャットが無効です");
                if (!Joined(ride, c.UserId)) throw new ApiError(403, "シェアライドの参加者ではありません");
                ride["voiceRoom"] = new JsonObject { ["type"] = c.Body.Str("type") ?? "voice", ["visitorNumber"] = c.Body.Int("visitorNumber") };
                return new JsonObject { ["id"] = ride.Int("id"), ["type"] = c.Body.Str("type") ?? "voice" };
            });

            // The room server's look-up of a share ride's course (its game room SHARE_RIDE_<id> is named after the ride).
            s.Get("assets/share-rides/{id:int}.json", c => State.Find(c.State.ShareRides, c.Route("id")) is JsonObject ride
                ? new JsonObject { ["id"] = ride.Int("id"), ["courseId"] = ride.Int("courseId") } : throw new ApiError(404, "シェアライドが見つかりません"), auth: false);

            // The voice room that was made for a share ride, as the room server asks for it before it opens "Room-<id>".
            s.Get("voice/rooms/{id:int}", c => State.Find(c.State.ShareRides, c.Route("id")) is JsonObject ride && ride["voiceRoom"] is JsonObject room
                ? new JsonObject { ["id"] = ride.Int("id"), ["type"] = room.Str("type") } : throw new ApiError(404, "ボイスルームがありません"), auth: false);

            // The voice demo signs in at the voice host: the same accounts, its token pair in snake case.
            s.Post("voice/api/login", c =>
            {
                var user = c.State.UserByEmail(c.Body.Str("email"));
                if (user == null || user.Str("password") != c.Body.Str("password")) throw new ApiError(401, "メールアドレスまたはパスワードが正しくありません");
                return new JsonObject { ["access_token"] = c.State.NewToken(user), ["refresh_token"] = Guid.NewGuid().ToString("N") };
            }, auth: false);

            s.Get("voice/api/profile", c => c.State.Profile(c.User));
        }

        static DateTime StartAt(JsonObject ride) => J.ParseDate(ride.Str("startAt")) ?? DateTime.MinValue;

        /// <summary>The ride's course video length after its start, it finishes.</summary>
        static DateTime FinishAt(Call c, JsonObject ride) => StartAt(ride).AddSeconds(c.State.Course(ride.Int("courseId"))?.Int("videoTime") ?? 3600);

        /// <summary>1 (VALID) until the ride has finished, then 0.</summary>
        static int Status(Call c, JsonObject ride) => ride.Int("status") == Valid && FinishAt(c, ride) > DateTime.UtcNow ? Valid : 0;

        static bool Joined(JsonObject ride, int userId) => ride.Arr("players").Objects().Any(p => p.Int("playerId") == userId && !p.Bool("isCanceled"));

        static int Count(JsonObject ride) => ride.Arr("players").Objects().Count(p => !p.Bool("isCanceled"));

        static JsonObject Ride(Call c) => State.Find(c.State.ShareRides, c.Route("id")) ?? throw new ApiError(404, "シェアライドが見つかりません");

        static JsonObject HostedRide(Call c)
        {
            var ride = Ride(c);
            if (ride.Int("hostId") != c.UserId) throw new ApiError(403, "ホストのみが変更できます");
            if (StartAt(ride) <= DateTime.UtcNow) throw new ApiError(403, "開始済みのシェアライドは変更できません");
            return ride;
        }

        static JsonObject Entry(JsonObject ride, int userId) => new JsonObject
        {
            ["id"] = ride.Arr("players").Objects().Select(p => p.Int("id")).DefaultIfEmpty(0).Max() + 1,
            ["playerId"] = userId,
            ["registerAt"] = State.Now,
            ["isCanceled"] = false,
        };

        /// <summary>The checks the ride settings screen makes, made again here.</summary>
        static void Check(Call c, JsonNode b)
        {
            var title = b.Str("title") ?? "";
            if (title.Trim().Length == 0) throw new ApiError(403, "タイトルを入力してください");
            if (title.Length > 255 || (b.Str("description") ?? "").Length > 255) throw new ApiError(403, "255文字を超えて入力しないでください。");
            if (c.State.Course(b.Int("courseId")) == null) throw new ApiError(403, "コースが見つかりません");
            var start = J.ParseDate(b.Str("startAt")) ?? throw new ApiError(403, "開催日時が正しくありません");
            if (start < DateTime.UtcNow.AddMinutes(5)) throw new ApiError(403, "開催時間は現在時刻の5分後以降に設定してください。");
            if (start > DateTime.UtcNow.AddMonths(1)) throw new ApiError(403, "シェアライドを作成するのは最大でも1か月前までです。");
            if (b.Int("maxPlayer") > 20) throw new ApiError(403, "参加上限人数は20人まで設定ください。");
            if (b.Int("minPlayer") < 2) throw new ApiError(403, "最低参加人数は2人から設定ください。");
            if (b.Int("minPlayer") > b.Int("maxPlayer")) throw new ApiError(403, "最低参加人数は最大参加人数より小さい値を入力してください。");
            foreach (var key in new[] { "targetTime", "scoreBonusOnTargetTime", "scoreBonusOnFinish" })
                if (b.NumOrNull(key) is double n && n < 0) throw new ApiError(403, "スコア設定に誤りがあります。");
            if ((b.NumOrNull("targetTime") == null) != (b.NumOrNull("scoreBonusOnTargetTime") == null))
                throw new ApiError(403, "目標タイムと目標タイムスコアを両方に入力してください。");
        }

        static void Copy(JsonNode b, JsonObject ride)
        {
            foreach (var key in new[] { "title", "description", "maxPlayer", "minPlayer", "isActiveVoiceChat", "thumbnailUrl", "courseId", "isBonusScoreByPosition" })
                if (b[key] != null) ride[key] = b[key].DeepClone();
            foreach (var key in new[] { "targetTime", "scoreBonusOnTargetTime", "scoreBonusOnFinish" })
                ride[key] = b.IntOrNull(key);
            ride["startAt"] = J.Date(J.ParseDate(b.Str("startAt")).Value);
        }

        /// <summary>ShareRideCourse: the ride with its course, host, finish time and whether the caller has joined.</summary>
        static JsonObject View(Call c, JsonObject ride)
        {
            var v = ride.Copy();
            v.Remove("players");
            v.Remove("voiceRoom");
            var course = c.State.Course(ride.Int("courseId"));
            var host = c.State.User(ride.Int("hostId"));
            v["course"] = course == null ? null : c.State.CourseView(course, c.UserId);
            v["userHost"] = host == null ? null : c.State.Profile(host);
            v["finishAt"] = J.Date(FinishAt(c, ride));
            v["status"] = Status(c, ride);
            v["thumbnailName"] = Path.GetFileName(ride.Str("thumbnailUrl") ?? "");
            v["slopeType"] = course?.Str("slopeType");
            v["isUserJoined"] = Joined(ride, c.UserId);
            return v;
        }

        /// <summary>PlayerInfo: a rider of the ride with the profile fields the lobby shows.</summary>
        static JsonObject PlayerInfo(Call c, JsonObject entry)
        {
            var user = c.State.User(entry.Int("playerId"));
            if (user == null) return null;
            return new JsonObject
            {
                ["email"] = "",
                ["nickname"] = user.Str("nickname"),
                ["gender"] = user.Int("gender"),
                ["title"] = user.Str("title"),
                ["iconId"] = user.Int("iconId"),
                ["iconUrl"] = user.Str("iconUrl"),
                ["nationalityId"] = user.Int("nationalityId"),
                ["rankId"] = c.State.RankId(c.State.Score(user)),
                ["id"] = entry.Int("id"),
                ["shareRideId"] = c.Route("id"),
                ["playerId"] = entry.Int("playerId"),
                ["registerAt"] = entry.Str("registerAt"),
                ["isCanceled"] = entry.Bool("isCanceled"),
                ["time"] = 0,
                ["introduction"] = user.Str("introduction"),
                ["rankPlayer"] = c.State.PlayerScore(user),
            };
        }
    }
}
