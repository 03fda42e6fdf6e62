// Stand-in for the game's REST server and its asset host: top images and ads, image upload, live, Vimeo list, sound list,
// app version, server time, the API example's to-dos, and the files under /assets (course data, asset bundles, music, images).
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.StaticFiles;

namespace StandIn.Server
{
    internal static class ContentRoutes
    {
        static readonly FileExtensionContentTypeProvider Types = new FileExtensionContentTypeProvider();

        public static void Map(StandInServer s)
        {
            s.Get("api/images/top/display", c => Current(c.State.List("topImages"), "startTime", "endTime").ToJsonArray(), auth: false);
            s.Get("api/images/ads/display", c => c.State.List("ads").Objects().Where(a => a.Bool("isActive")).OrderBy(a => a.Int("sort")).ToJsonArray());

            s.Post("api/images/upload", c => StandInServer.Reply(c, new JsonObject { ["url"] = Store(c) }, 201));
            s.Get("uploads/{name}", c =>
            {
                var name = c.Http.Request.RouteValues["name"]?.ToString() ?? "";
                return c.State.Uploads.TryGetValue(name, out var file) ? Results.Bytes(file.Data, file.Type) : throw new ApiError(404, "ファイルがありません");
            }, auth: false);

            s.Get("api/live", c =>
            {
                var now = DateTime.UtcNow;
                var data = c.State.List("lives").Objects().Select(l =>
                {
                    var v = l.Copy();
                    var start = J.ParseDate(l.Str("startTime")) ?? now;
                    var end = J.ParseDate(l.Str("endTime")) ?? now;
                    v["status"] = now < start ? "UPCOMING" : now < end ? "LIVE" : "ENDED";
                    return v;
                }).ToJsonArray();
                return new JsonObject { ["data"] = data, ["total"] = data.Count };
            });

            s.Get("api/vimeos", c => c.State.Object("vimeos").Copy(), auth: false);
            s.Get("api/audio", c => c.State.List("audio").ToJsonArray());

            // The latest version of the environment (and platform), or the one of the asked asset version.
            s.Get("api/app-version", c =>
            {
                var environment = c.Query("environment");
                var assetVersion = c.Query("assetVersion");
                var found = c.State.List("appVersions").Objects()
                    .Where(v => string.IsNullOrEmpty(environment) || v.Str("environment") == environment)
                    .Where(v => string.IsNullOrEmpty(assetVersion) || v.Str("assetVersion") == assetVersion)
                    .Where(v => (J.ParseDate(v.Str("startDate")) ?? DateTime.MinValue) <= DateTime.UtcNow)
                    .LastOrDefault() ?? throw new ApiError(404, "バージョン情報がありません");
                var answer = found.Copy();
                answer["platform"] = c.Query("platform") ?? "";
                return answer;
            }, auth: false);

            s.Get("api/server-time", c => Results.Text(DateTimeOffset.UtcNow.ToUnixTimeMilliseconds().ToString()), auth: false);
            s.Get("api/health", c => new JsonObject { ["status"] = "ok" }, auth: false);

            // The to-do list that the API example (src/Api/Examples) reads: one to-do by id, or all of them.
            s.Get("todos/{id:int}", c => c.State.List("todos").Objects().FirstOrDefault(t => t.Int("id") == c.Route("id"))?.Copy()
                ?? throw new ApiError(404, "Not Found: todo " + c.Route("id")), auth: false);

            // The asset host: files of the assets folder, e.g. /assets/courses/3.json, /assets/music/1.mp3,
            // /assets/AssetBundle/MAC/<hash>/<version>.bundle, /assets/<hash>/catalog.json.
            Func<Call, object> asset = c =>
            {
                var root = Path.GetFullPath(c.State.AssetRoot) + Path.DirectorySeparatorChar;
                var file = Path.GetFullPath(Path.Combine(root, c.Http.Request.RouteValues["path"]?.ToString() ?? ""));
                if (!file.StartsWith(root, StringComparison.Ordinal) || !File.Exists(file)) throw new ApiError(404, "ファイルがありません");
                // Course data names other files of this host as "/assets/...": those become full addresses.
                if (file.EndsWith(".json", StringComparison.OrdinalIgnoreCase))
                    return StandInServer.Reply(c, JsonNode.Parse(File.ReadAllText(file)));
                return Results.File(file, Types.TryGetContentType(file, out var type) ? type : "application/octet-stream");
            };
            s.Get("assets/{**path}", asset, auth: false);
            // A download list asks each file's size first (Content-Length of a HEAD request).
            s.Head("assets/{**path}", asset, auth: false);
        }

        /// <summary>The items whose time window holds the present.</summary>
        static IEnumerable<JsonObject> Current(JsonArray items, string from, string to)
        {
            var now = DateTime.UtcNow;
            return items.Objects().Where(i => (J.ParseDate(i.Str(from)) ?? DateTime.MinValue) <= now && now <= (J.ParseDate(i.Str(to)) ?? DateTime.MaxValue));
        }

        /// <summary>Keeps the uploaded field "file" and returns the address it is served at.</summary>
        internal static string Store(Call c)
        {
            var file = c.Form?.Files["file"] ?? throw new ApiError(400, "ファイルがありません");
            using var memory = new MemoryStream();
            file.CopyTo(memory);
            var extension = Path.GetExtension(file.FileName);
            var name = Guid.NewGuid().ToString("N") + (extension.Length is > 0 and <= 6 ? extension : ".bin");
            var type = Types.TryGetContentType(name, out var t) ? t : file.ContentType ?? "application/octet-stream";
            c.State.Uploads[name] = (memory.ToArray(), type);
            c.State.Log($"user {c.UserId} uploaded {file.FileName} ({memory.Length} bytes) as /uploads/{name}");
            return c.BaseUrl + "/uploads/" + name;
        }
    }
}
