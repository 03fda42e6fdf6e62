// Stand-in for the game's REST server: store lists and counts, buying with points, customizing, point packs, plans and subscriptions.
using System.Globalization;
using System.Text.Json.Nodes;

namespace StandIn.Server
{
    internal static class StoreRoutes
    {
        /// <summary>Route word, seed list, body key and garage list of each kind of gear.</summary>
        static readonly (string Route, string List, string Key)[] Gear =
        {
            ("bicycle", "bicycles", "bicycleId"),
            ("avatar", "avatars", "avatarId"),
            ("helmet", "helmets", "helmetId"),
        };

        public static void Map(StandInServer s)
        {
            foreach (var (route, list, key) in Gear)
            {
                s.Get($"api/{route}/count", c => new JsonObject { ["count"] = c.State.List(list).Count });
                s.Get($"api/{route}", c => c.State.List(list).Take(c.Take).ToJsonArray());
                s.Get($"api/{route}/{{id:int}}", c => Item(c, list).Copy());
                if (route != "helmet")
                    s.Get($"api/{route}/free", c => new JsonObject { ["items"] = c.State.List(list).Objects().Where(i => i.Int("price") == 0).ToJsonArray() }, auth: false);

                s.Put($"api/players/buy-{route}", c =>
                {
                    var item = State.Find(c.State.List(list), c.BodyInt(key)) ?? throw new ApiError(404, "商品が見つかりません");
                    var owned = Garage(c).Arr(key);
                    if (owned.Ints().Contains(item.Int("id"))) throw new ApiError(403, "既に購入済みです");
                    if (J.ParseDate(item.Str("expiredTime")) is DateTime end && end <= DateTime.UtcNow) throw new ApiError(403, "販売期間が終了しました");
                    Pay(c, item.Int("price"));
                    owned.Add(item.Int("id"));
                    c.State.Log($"user {c.UserId} bought {route} {item.Int("id")}");
                    return null;
                });

                s.Put($"api/players/customize/{route}", c =>
                {
                    var id = c.BodyInt(key);
                    var garage = Garage(c);
                    if (!garage.Arr(key).Ints().Contains(id)) throw new ApiError(403, "所持していないアイテムです");
                    garage["use" + char.ToUpperInvariant(key[0]) + key.Substring(1)] = id;
                    var color = c.Body.Str("frameColor");
                    // The colour is a hue as text ("0.35"); the client sends "string" when none was chosen.
                    if (route == "bicycle" && double.TryParse(color, NumberStyles.Float, CultureInfo.InvariantCulture, out _))
                        garage["bicycleFrameColor"] = color;
                    return null;
                });
            }

            // ---- special items

            s.Get("api/item/count", c => new JsonObject { ["count"] = c.State.List("items").Count });
            s.Get("api/item", c => c.State.List("items").Objects().Take(c.Take).Select(i => ItemView(c, i)).ToJsonArray());
            s.Get("api/item/{id:int}", c => ItemView(c, Item(c, "items")));

            s.Put("api/players/buy-item", c =>
            {
                var item = State.Find(c.State.List("items"), c.BodyInt("itemId")) ?? throw new ApiError(404, "商品が見つかりません");
                var quantity = c.Body.Int("quantity", 1);
                if (quantity < 1) throw new ApiError(400, "数量が正しくありません");
                Pay(c, item.Int("price") * quantity);
                var held = Held(c, item.Int("id"), create: true);
                held["quantity"] = held.Int("quantity") + quantity;
                return null;
            });

            s.Put("api/players/use-item", c =>
            {
                var held = Held(c, c.BodyInt("itemId"), create: false);
                if (held == null || held.Int("quantity") < 1) throw new ApiError(403, "アイテムを所持していません");
                held["quantity"] = held.Int("quantity") - 1;
                return null;
            });

            // ---- points: the pack is chosen here, then paid on a web page that never takes the payment

            s.Post("api/transaction", c =>
            {
                var pack = State.Find(c.State.List("points"), c.BodyInt("pointId")) ?? throw new ApiError(404, "商品が見つかりません");
                var code = Guid.NewGuid().ToString("N");
                c.State.Log($"user {c.UserId} opened payment {code} for point pack {pack.Int("id")}");
                return new JsonObject { ["code"] = code };
            });

            s.Get("api/transaction/payment", c => Results.Content(
                "<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>お支払い</title></head>" +
                "<body><p>このサーバーではお支払いを受け付けていません。</p></body></html>", "text/html; charset=utf-8"), auth: false);

            // ---- plans and subscriptions: nobody is a member unless a test calls StandInServer.SetMember

            s.Get("api/plan", c => new JsonObject { ["data"] = c.State.List("plans").ToJsonArray() });
            s.Get("api/subscription/check", c => new JsonObject { ["isMember"] = c.State.IsMember(c.User) });

            s.Post("api/subscription/register", c =>
            {
                if (State.Find(c.State.List("plans"), c.BodyInt("planId")) == null) throw new ApiError(404, "プランが見つかりません");
                return new JsonObject { ["code"] = Guid.NewGuid().ToString("N") };
            });

            s.Post("api/subscription/ios", c => Unpaid());
            s.Post("api/subscription/android", c => Unpaid());
            s.Post("api/subscription/gift-code", c => new JsonObject { ["success"] = false, ["message"] = "ギフトコードが正しくありません" });

            s.Patch("api/subscription/cancel", c =>
            {
                if (c.User.Int("subscriptionStatus") != 1) throw new ApiError(403, "有効な定期購入がありません");
                c.User["subscriptionStatus"] = 2;
                return null;
            });

            s.Patch("api/subscription/renewal", c =>
            {
                if (c.User.Int("subscriptionStatus") != 2) throw new ApiError(403, "再開できる定期購入がありません");
                c.User["subscriptionStatus"] = 1;
                return null;
            });
        }

        static JsonNode Unpaid() => new JsonObject { ["success"] = false, ["message"] = "購入を確認できませんでした" };

        static JsonObject Item(Call c, string list) =>
            State.Find(c.State.List(list), c.Route("id")) ?? throw new ApiError(404, "商品が見つかりません");

        static JsonObject Garage(Call c) => c.User["garage"] as JsonObject ?? (JsonObject)(c.User["garage"] = new JsonObject());

        /// <summary>Takes the price from the user's points, or fails with the message the store shows.</summary>
        static void Pay(Call c, int price)
        {
            var points = c.User.Int("point");
            if (points < price) throw new ApiError(403, $"ポイントが不足しています（必要: {price}、所持: {points}）");
            c.User["point"] = points - price;
        }

        /// <summary>The user's stack of this item in garage.items.</summary>
        static JsonObject Held(Call c, int itemId, bool create)
        {
            var items = Garage(c).Arr("items");
            var held = State.Find(items, itemId);
            if (held == null && create)
            {
                held = new JsonObject { ["id"] = itemId, ["quantity"] = 0 };
                items.Add(held);
            }
            return held;
        }

        /// <summary>SpecialItem with the user's ownership: ownerStatus 1 while the user holds some.</summary>
        static JsonObject ItemView(Call c, JsonObject item)
        {
            var v = item.Copy();
            var held = Held(c, item.Int("id"), create: false);
            v["ownerStatus"] = held != null && held.Int("quantity") > 0 ? 1 : 0;
            v["useStatus"] = 0;
            return v;
        }
    }
}
