// Stand-in for the game's REST server: starts it (in-process for tests, or from Main), maps each route through one
// wrapper that reads the body, checks the Bearer token and turns failures into the client's JSON error bodies.
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace StandIn.Server
{
    /// <summary>A failed call: its status, and the message the client shows.</summary>
    internal sealed class ApiError : Exception
    {
        public readonly int Status;
        public ApiError(int status, string message) : base(message) { Status = status; }
    }

    /// <summary>One request as a handler sees it.</summary>
    internal sealed class Call
    {
        public HttpContext Http;
        public State State;
        public JsonObject User;
        public string Token;
        public JsonNode Body;
        public IFormCollection Form;

        public int UserId => User.Int("userId");

        public string Query(string name)
        {
            var values = Http.Request.Query[name];
            return values.Count == 0 ? null : values[0];
        }

        public int? QueryInt(string name) => int.TryParse(Query(name), out var i) ? i : null;

        /// <summary>The take parameter; absent or not positive means all.</summary>
        public int Take => QueryInt("take") is int t && t > 0 ? t : int.MaxValue;

        public int Route(string name) =>
            int.TryParse(Http.Request.RouteValues[name]?.ToString(), out var i) ? i : throw new ApiError(404, "見つかりません");

        public int BodyInt(string key) => Body.IntOrNull(key) ?? throw new ApiError(400, key + " を指定してください");

        public string BaseUrl => $"{Http.Request.Scheme}://{Http.Request.Host}";
    }

    /// <summary>
    /// The stand-in of the game's REST server and asset host on 127.0.0.1. Start(port) runs it in-process (port 0 picks
    /// a free one); Url is then the domain to give the client. SetMember and MailToken are for tests and users of this
    /// process only: no route reaches them.
    /// </summary>
    public sealed class StandInServer : IDisposable
    {
        public const int DefaultPort = 5080;

        readonly WebApplication app;
        internal readonly State State;

        /// <summary>The address with a slash at the end, as the client's Domain setting wants it: http://127.0.0.1:PORT/</summary>
        public string Url { get; private set; }
        public int Port { get; private set; }

        StandInServer(WebApplication app, State state)
        {
            this.app = app;
            State = state;
        }

        /// <summary>Starts on 127.0.0.1 at this port (0: a free one).</summary>
        public static StandInServer Start(int port, Action<string> log = null) =>
            Start(new[] { "--urls", $"http://127.0.0.1:{port}" }, log);

        /// <summary>
        /// Starts with command-line settings: --urls (default http://127.0.0.1:5080, also ASPNETCORE_URLS), --seed (the
        /// data file, default seed.json beside the program) and --assets (the asset host's folder).
        /// </summary>
        public static StandInServer Start(string[] args, Action<string> log = null)
        {
            log ??= line => Console.WriteLine("[server] " + line);
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
            builder.Logging.ClearProviders();
            if (string.IsNullOrEmpty(builder.Configuration["urls"]))
                builder.WebHost.UseUrls($"http://127.0.0.1:{DefaultPort}");
            var seed = builder.Configuration["seed"] ?? Path.Combine(AppContext.BaseDirectory, "seed.json");
            var assets = builder.Configuration["assets"] ?? Path.Combine(AppContext.BaseDirectory, "assets");

            var app = builder.Build();
            // The web view's pages come as Domain + "/api/...": the client's domain ends with a slash, so one is dropped.
            app.Use((http, next) =>
            {
                if (http.Request.Path.Value?.StartsWith("//") == true) http.Request.Path = http.Request.Path.Value.Substring(1);
                return next();
            });
            app.UseRouting();
            var server = new StandInServer(app, new State(seed, assets, log));
            AuthRoutes.Map(server);
            StoreRoutes.Map(server);
            CourseRoutes.Map(server);
            ShareRideRoutes.Map(server);
            ContentRoutes.Map(server);
            SignInRoutes.Map(server);
            app.MapFallback((HttpContext http) => Error(404, "Not Found: " + http.Request.Path));

            app.StartAsync().GetAwaiter().GetResult();
            var address = new Uri(app.Urls.First());
            server.Port = address.Port;
            server.Url = $"http://{address.Host}:{address.Port}/";
            log($"serving {server.Url} (seed {seed})");
            return server;
        }

        /// <summary>Blocks until the process is asked to stop (Ctrl+C).</summary>
        public void WaitForShutdown() => app.WaitForShutdownAsync().GetAwaiter().GetResult();

        public void Dispose()
        {
            app.StopAsync().GetAwaiter().GetResult();
            ((IDisposable)app).Dispose();
        }

        /// <summary>Makes the user with this e-mail a subscriber (status ACTIVE) or not. In-process only.</summary>
        public void SetMember(string email, bool member)
        {
            lock (State.Gate)
            {
                var user = State.UserByEmail(email) ?? throw new ArgumentException("no user " + email);
                user["subscriptionStatus"] = member ? 1 : 0;
            }
        }

        /// <summary>The last token mailed to this address (registration or password reset), or null.</summary>
        public string MailToken(string email)
        {
            lock (State.Gate)
            {
                return State.ResetTokens.TryGetValue(email, out var reset) ? reset
                    : State.EmailTokens.TryGetValue(email, out var token) ? token : null;
            }
        }

        // ---- routing

        internal void Get(string pattern, Func<Call, object> handler, bool auth = true) => Map("GET", pattern, handler, auth);
        internal void Post(string pattern, Func<Call, object> handler, bool auth = true) => Map("POST", pattern, handler, auth);
        internal void Put(string pattern, Func<Call, object> handler, bool auth = true) => Map("PUT", pattern, handler, auth);
        internal void Patch(string pattern, Func<Call, object> handler, bool auth = true) => Map("PATCH", pattern, handler, auth);
        internal void Delete(string pattern, Func<Call, object> handler, bool auth = true) => Map("DELETE", pattern, handler, auth);
        internal void Head(string pattern, Func<Call, object> handler, bool auth = true) => Map("HEAD", pattern, handler, auth);

        /// <summary>
        /// A route whose handler runs under the state's lock. It returns a JsonNode (sent as JSON, 200), an IResult, or
        /// null (an empty object); it throws ApiError for a failure.
        /// </summary>
        void Map(string method, string pattern, Func<Call, object> handler, bool auth)
        {
            app.MapMethods(pattern, new[] { method }, async (HttpContext http) =>
            {
                var call = new Call { Http = http, State = State };
                try
                {
                    await ReadBody(call);
                    lock (State.Gate)
                    {
                        if (auth)
                        {
                            var header = http.Request.Headers.Authorization.ToString();
                            call.Token = header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? header.Substring(7).Trim() : null;
                            call.User = State.UserByToken(call.Token) ?? throw new ApiError(401, "認証が必要です");
                        }
                        var result = handler(call);
                        return result as IResult ?? Reply(call, result as JsonNode);
                    }
                }
                catch (ApiError e)
                {
                    return Error(e.Status, e.Message);
                }
                catch (Exception e)
                {
                    State.Log($"{method} {http.Request.Path} failed: {e}");
                    return Error(500, e.Message);
                }
            });
        }

        static async Task ReadBody(Call call)
        {
            var request = call.Http.Request;
            if (request.HasFormContentType)
            {
                call.Form = await request.ReadFormAsync();
                return;
            }
            using var reader = new StreamReader(request.Body, Encoding.UTF8);
            var text = await reader.ReadToEndAsync();
            if (string.IsNullOrWhiteSpace(text)) return;
            try { call.Body = JsonNode.Parse(text); }
            catch (JsonException) { throw new ApiError(400, "JSON として読めない本文です"); }
        }

        /// <summary>JSON with the given status. Paths of this host ("/assets/...", "/uploads/...") become full addresses.</summary>
        internal static IResult Reply(Call call, JsonNode node, int status = 200)
        {
            var text = node?.ToJsonString(J.Options) ?? "{}";
            text = text.Replace("\"/assets/", "\"" + call.BaseUrl + "/assets/").Replace("\"/uploads/", "\"" + call.BaseUrl + "/uploads/");
            return Results.Text(text, "application/json; charset=utf-8", Encoding.UTF8, status);
        }

        /// <summary>The error body the client reads: {"statusCode": n, "message": "..."}.</summary>
        internal static IResult Error(int status, string message) =>
            Results.Text(new JsonObject { ["statusCode"] = status, ["message"] = message }.ToJsonString(J.Options),
                "application/json; charset=utf-8", Encoding.UTF8, status);
    }
}
