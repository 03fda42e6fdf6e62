// Stand-in for the Facebook, Google and Twitter sign-in pages that the game's server sends its web view to:
// a plain page asks for the social account's e-mail address and ends on Domain + "/api/health?token=..." with
// the tokens the server issues (a JWT-shaped access token whose payload carries the e-mail address).
using System.Text;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.WebUtilities;

namespace StandIn.Server
{
    internal static class SignInRoutes
    {
        static readonly string[] Providers = { "facebook", "google", "twitter" };

        public static void Map(StandInServer s)
        {
            foreach (var provider in Providers)
            {
                var name = char.ToUpperInvariant(provider[0]) + provider.Substring(1);
                s.Get("api/" + provider, c => Results.Content(
                    $"<html><head><title>{name} にログイン</title></head><body>" +
                    $"<form action=\"{c.BaseUrl}/api/{provider}/sign-in\" method=\"post\">" +
                    "<input type=\"email\" name=\"email\" value=\"\">" +
                    "<input type=\"submit\" name=\"login\" value=\"ログイン\">" +
                    "</form></body></html>", "text/html; charset=utf-8", Encoding.UTF8), auth: false);

                s.Post("api/" + provider + "/sign-in", c =>
                {
                    var email = c.Form?["email"].ToString().Trim();
                    if (string.IsNullOrEmpty(email)) throw new ApiError(400, "メールアドレスを入力してください");
                    var user = c.State.UserByEmail(email);
                    var query = new StringBuilder()
                        .Append("token=").Append(AccessToken(c.State, user, email, provider))
                        .Append("&refreshToken=").Append(State.Digits(32))
                        .Append("&isNewAccount=").Append(user == null ? "true" : "false");
                    if (provider == "twitter")
                        query.Append("&twitterAccessToken=").Append(State.Digits(24)).Append("&twitterRefreshToken=").Append(State.Digits(24));
                    c.State.Log($"{name} sign-in of {email}: {(user == null ? "a new account" : "user " + user.Int("userId"))}");
                    // LoginScreen waits for Domain + "/api/health?token=": the domain ends with a slash, so two come.
                    return Results.Redirect($"{c.BaseUrl}//api/health?{query}");
                }, auth: false);
            }
        }

        /// <summary>
        /// header.payload.signature, each part base64url: the payload is {"email", "provider"}; for a known account the
        /// whole token is also its Bearer token.
        /// </summary>
        static string AccessToken(State state, JsonObject user, string email, string provider)
        {
            var header = Part(new JsonObject { ["alg"] = "HS256", ["typ"] = "JWT" });
            var payload = Part(new JsonObject { ["email"] = email, ["provider"] = provider });
            var token = $"{header}.{payload}.{State.Digits(43)}";
            if (user != null) state.Tokens[token] = user.Int("userId");
            return token;
        }

        static string Part(JsonObject json) =>
            WebEncoders.Base64UrlEncode(Encoding.UTF8.GetBytes(json.ToJsonString(J.Options)));
    }
}
