// Stand-in for the game's REST server: sign-up, e-mail and reset tokens, login and logout, profile, players, friends and mail.
using System.Globalization;
using System.Net;
using System.Text.Json.Nodes;

namespace StandIn.Server
{
    internal static class AuthRoutes
    {
        /// <summary>An address as sent; the registration screen encodes it once more before the query does.</summary>
        static string Email(string text) => (text != null && text.Contains('%') ? WebUtility.UrlDecode(text) : text)?.Trim();

        public static void Map(StandInServer s)
        {
            // ---- sign-up

            s.Post("api/register/email-verify", c =>
            {
                var email = Email(c.Body.Str("email"));
                if (string.IsNullOrEmpty(email) || !email.Contains('@')) throw new ApiError(400, "メールアドレスが正しくありません");
                if (c.State.UserByEmail(email) != null) throw new ApiError(403, "このメールアドレスは既に使用されています");
                var token = State.Digits(6);
                c.State.EmailTokens[email] = token;
                // The registration token is only written to the server log here, where the game's
                // server mails it to the address, so whoever tests the sign-up screens reads the
                // token from the log.
                c.State.Log($"mail to {email}: registration token {token}");
                return new JsonObject();
            }, auth: false);

            s.Get("api/register/token-verify", c =>
            {
                var email = Email(c.Query("email")) ?? "";
                var ok = c.State.EmailTokens.TryGetValue(email, out var token) && token == c.Query("token");
                return new JsonObject { ["success"] = ok };
            }, auth: false);

            s.Post("api/register", c =>
            {
                var b = c.Body;
                var email = Email(b.Str("email"));
                var nickname = b.Str("nickname") ?? "";
                if (string.IsNullOrEmpty(email) || !email.Contains('@')) throw new ApiError(403, "メールアドレスが正しくありません");
                if (string.IsNullOrEmpty(b.Str("password"))) throw new ApiError(403, "パスワードを入力してください");
                if (nickname.Length == 0 || nickname.Length > 16) throw new ApiError(403, "ニックネームは1〜16文字で入力してください");
                if (c.State.UserByEmail(email) != null) throw new ApiError(403, "このメールアドレスは既に登録されています");
                var users = c.State.Users;
                var id = State.NextId(users, "userId");
                var bicycle = Owned(c.State.List("bicycles"), b.Int("bicycleId"));
                var avatar = Owned(c.State.List("avatars"), b.Int("avatarId"));
                var color = b.Str("bicycleFrameColor");
                users.Add(new JsonObject
                {
                    ["userId"] = id,
                    ["email"] = email,
                    ["password"] = b.Str("password"),
                    ["nickname"] = nickname,
                    ["title"] = b.Str("title") ?? "",
                    ["gender"] = b.Int("gender"),
                    ["birthDay"] = b.Str("birthday"),
                    ["nationalityId"] = b.Int("nationalityId"),
                    ["height"] = b.Int("height"),
                    ["weight"] = b.Num("weight"),
                    ["iconId"] = b.Int("iconId"),
                    ["iconUrl"] = b.Str("iconUrl"),
                    ["introduction"] = b.Str("introduction") ?? "",
                    ["teamId"] = b.Int("teamId"),
                    ["point"] = c.State.Object("newUser").Int("point"),
                    ["score"] = 0,
                    ["garage"] = new JsonObject
                    {
                        ["bicycleId"] = J.IntArray(new[] { bicycle }),
                        ["avatarId"] = J.IntArray(new[] { avatar }),
                        ["helmetId"] = J.IntArray(new[] { 1 }),
                        ["useBicycleId"] = bicycle,
                        ["useAvatarId"] = avatar,
                        ["useHelmetId"] = 1,
                        ["bicycleFrameColor"] = double.TryParse(color, NumberStyles.Float, CultureInfo.InvariantCulture, out _) ? color : "0",
                        ["items"] = new JsonArray(),
                    },
                    ["createdAt"] = State.Now,
                });
                c.State.AddMissionPlayers(id);
                var welcome = c.State.Object("newUser")["mail"] as JsonObject;
                if (welcome != null) AddMail(c.State, id, welcome.Copy());
                c.State.EmailTokens.Remove(email);
                c.State.Log($"registered user {id} {email}");
                return new JsonObject { ["userId"] = id };
            }, auth: false);

            // ---- login, logout, passwords

            s.Post("api/login", c =>
            {
                var email = Email(c.Body.Str("email"));
                var password = c.Body.Str("password");
                if (string.IsNullOrEmpty(email) || string.IsNullOrEmpty(password)) throw new ApiError(400, "メールアドレスとパスワードを入力してください");
                var user = c.State.UserByEmail(email);
                if (user == null || user.Str("password") != password) throw new ApiError(403, "メールアドレスまたはパスワードが正しくありません");
                return new JsonObject { ["accessToken"] = c.State.NewToken(user), ["refreshToken"] = Guid.NewGuid().ToString("N") };
            }, auth: false);

            s.Post("api/logout", c =>
            {
                c.State.Tokens.Remove(c.Token);
                return null;
            });

            s.Post("api/change-password", c =>
            {
                if (c.User.Str("password") != c.Body.Str("password")) throw new ApiError(403, "現在のパスワードが正しくありません");
                if (string.IsNullOrEmpty(c.Body.Str("newPassword"))) throw new ApiError(400, "新しいパスワードを入力してください");
                c.User["password"] = c.Body.Str("newPassword");
                return null;
            });

            s.Post("api/reset-password", c =>
            {
                var email = Email(c.Body.Str("email"));
                if (c.State.UserByEmail(email) != null)
                {
                    string token;
                    do token = State.Digits(6); while (c.State.ResetTokens.ContainsValue(token));
                    c.State.ResetTokens[email] = token;
                    // As with the registration token, the reset token only goes to the log here
                    // instead of being mailed to the address.
                    c.State.Log($"mail to {email}: password reset token {token}");
                }
                return null;
            }, auth: false);

            s.Get("api/reset-password-verify-game", c =>
            {
                var ok = c.State.ResetTokens.TryGetValue(Email(c.Query("email")) ?? "", out var token) && token == c.Query("token");
                return new JsonObject { ["success"] = ok };
            }, auth: false);

            s.Put("api/reset-password", c =>
            {
                var entry = c.State.ResetTokens.FirstOrDefault(t => t.Value == c.Query("token"));
                var user = entry.Key == null ? null : c.State.UserByEmail(entry.Key);
                var password = c.Body.Str("password");
                if (user == null || string.IsNullOrEmpty(password)) return new JsonObject { ["success"] = false };
                user["password"] = password;
                c.State.ResetTokens.Remove(entry.Key);
                return new JsonObject { ["success"] = true };
            }, auth: false);

            // ---- profile

            s.Get("api/profile", c => c.State.Profile(c.User));

            s.Put("api/profile", c =>
            {
                var b = c.Body;
                var nickname = b.Str("nickname");
                if (nickname != null && (nickname.Length == 0 || nickname.Length > 16)) throw new ApiError(400, "ニックネームは1〜16文字で入力してください");
                foreach (var key in new[] { "iconId", "iconUrl", "nickname", "title", "gender", "nationalityId", "height", "weight", "introduction" })
                    if (b?[key] != null) c.User[key] = b[key].DeepClone();
                if (b?["birthday"] != null) c.User["birthDay"] = b.Str("birthday");
                c.User["updatedAt"] = State.Now;
                return c.State.Profile(c.User);
            });

            s.Delete("api/profile", c =>
            {
                c.State.RemoveUser(c.User);
                c.State.Log($"deleted user {c.UserId}");
                return null;
            });

            s.Post("api/facebook/image", c =>
            {
                var url = ContentRoutes.Store(c);
                c.User["iconUrl"] = url;
                return StandInServer.Reply(c, new JsonObject { ["url"] = url }, 201);
            });

            s.Post("api/twitter/image", c =>
            {
                ContentRoutes.Store(c);
                c.State.Log($"posted to Twitter for user {c.UserId}: {c.Form?["caption"]}");
                return null;
            });

            // ---- players

            s.Get("api/players", c =>
            {
                var keyword = c.Query("keyword");
                var byId = int.TryParse(c.Http.Request.Headers["id"].ToString(), out var id) ? id : (int?)null;
                var found = c.State.Users.Objects().Where(u => u.Int("userId") != c.UserId);
                if (keyword != null) found = found.Where(u => (u.Str("nickname") ?? "").Contains(keyword, StringComparison.OrdinalIgnoreCase));
                else if (byId != null) found = found.Where(u => u.Int("userId") == byId);
                return found.Select(c.State.Profile).ToJsonArray();
            });

            s.Get("api/players/{id:int}", c => c.State.Profile(c.State.User(c.Route("id")) ?? throw new ApiError(404, "ユーザーが見つかりません")));

            // ---- friends

            s.Get("api/friend", c => Links(c).Where(l => l.Int("status") == 1)
                .Select(l => c.State.User(Other(c, l))).Where(u => u != null).Select(u => c.State.Brief(u, true)).ToJsonArray());

            s.Get("api/friend/request", c => Links(c).Where(l => l.Int("userId") == c.UserId).Select(l => LinkView(c, l, l.Int("receivedId"))).ToJsonArray());

            s.Get("api/friend/invite", c => Links(c).Where(l => l.Int("receivedId") == c.UserId).Select(l => LinkView(c, l, l.Int("userId"))).ToJsonArray());

            s.Post("api/friend/request", c =>
            {
                var to = c.State.User(c.BodyInt("receivedId")) ?? throw new ApiError(404, "ユーザーが見つかりません");
                if (to.Int("userId") == c.UserId) throw new ApiError(403, "自分にはフレンド申請できません");
                var existing = Links(c).FirstOrDefault(l => Other(c, l) == to.Int("userId") && l.Int("status") != 2);
                if (existing != null) throw new ApiError(403, existing.Int("status") == 1 ? "既にフレンドです" : "既にフレンド申請済みです");
                var mail = AddMail(c.State, to.Int("userId"), new JsonObject
                {
                    ["senderName"] = c.User.Str("nickname"),
                    ["senderIconId"] = c.User.Int("iconId"),
                    // The server words the notice itself: the client sends placeholders ("string") for both.
                    ["title"] = "フレンド申請",
                    ["content"] = c.User.Str("nickname") + "さんからフレンド申請が届きました。",
                });
                var links = c.State.List("friendLinks");
                links.Add(new JsonObject
                {
                    ["id"] = State.NextId(links),
                    ["userId"] = c.UserId,
                    ["receivedId"] = to.Int("userId"),
                    ["status"] = 0,
                    ["mailId"] = mail.Int("id"),
                    ["createdDate"] = State.Now,
                });
                return null;
            });

            s.Put("api/friend/agree", c => Answer(c, 1));
            s.Put("api/friend/disagree", c => Answer(c, 2));

            // ---- mail

            s.Get("api/mailbox", c => MyMails(c).Skip(c.QueryInt("skip") ?? 0).Take(c.Take).Select(MailView).ToJsonArray());

            s.Get("api/mailbox/count", c => (JsonNode)MyMails(c).Count());

            s.Get("api/mailbox/{id:int}", c =>
            {
                var v = MailView(MyMail(c));
                v["pointReceipStatus"] = v.Int("pointReceiptStatus");
                return v;
            });

            s.Put("api/mailbox/{id:int}", c =>
            {
                var mail = MyMail(c);
                mail["status"] = 1;
                if (!c.Body.Bool("readOnly") && mail.Int("point") == 1 && mail.Int("pointReceiptStatus") == 0)
                {
                    mail["pointReceiptStatus"] = 1;
                    c.User["point"] = c.User.Int("point") + mail.Int("pointNumber");
                }
                return null;
            });
        }

        /// <summary>The chosen store id if it is free to have, else the first free one.</summary>
        static int Owned(JsonArray store, int id)
        {
            var item = State.Find(store, id);
            return item != null && item.Int("price") == 0 ? id : store.Objects().Where(i => i.Int("price") == 0).Select(i => i.Int("id")).DefaultIfEmpty(1).First();
        }

        internal static JsonObject AddMail(State state, int userId, JsonObject mail)
        {
            mail["id"] = State.NextId(state.Mails);
            mail["userId"] = userId;
            mail["status"] = 0;
            mail["emailDate"] = mail.Str("emailDate") ?? State.Now;
            foreach (var key in new[] { "point", "pointNumber", "pointReceiptStatus", "senderIconId" })
                if (mail[key] == null) mail[key] = 0;
            state.Mails.Add(mail);
            return mail;
        }

        static IEnumerable<JsonObject> MyMails(Call c) =>
            c.State.Mails.Objects().Where(m => m.Int("userId") == c.UserId).OrderByDescending(m => m.Str("emailDate"), StringComparer.Ordinal).ThenByDescending(m => m.Int("id"));

        static JsonObject MyMail(Call c) =>
            MyMails(c).FirstOrDefault(m => m.Int("id") == c.Route("id")) ?? throw new ApiError(404, "メールが見つかりません");

        static JsonObject MailView(JsonObject mail)
        {
            var v = mail.Copy();
            v["mailId"] = mail.Int("id");
            return v;
        }

        static IEnumerable<JsonObject> Links(Call c) =>
            c.State.List("friendLinks").Objects().Where(l => l.Int("userId") == c.UserId || l.Int("receivedId") == c.UserId);

        static int Other(Call c, JsonObject link) => link.Int("userId") == c.UserId ? link.Int("receivedId") : link.Int("userId");

        static JsonObject LinkView(Call c, JsonObject link, int otherId)
        {
            var v = link.Copy();
            var other = c.State.User(otherId);
            v["user"] = other == null ? null : c.State.Brief(other, false);
            return v;
        }

        /// <summary>Accepts (1) or declines (2) the open request that the user in receivedId sent.</summary>
        static JsonNode Answer(Call c, int status)
        {
            var from = c.BodyInt("receivedId");
            var link = Links(c).FirstOrDefault(l => l.Int("userId") == from && l.Int("receivedId") == c.UserId && l.Int("status") == 0)
                ?? throw new ApiError(404, "フレンド申請が見つかりません");
            link["status"] = status;
            return null;
        }
    }
}
