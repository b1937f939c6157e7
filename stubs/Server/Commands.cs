// Stand-in of the game's server and CDN for running the game on this machine; not the real server.
// This file: the 33 commands of Cmds, each answered from the request, the static tables in cdn/data,
// the server's own data (ServerData.json) and the player's state. Error numbers are those of the
// client's Errors enum.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;

namespace GameServerStandIn
{
    public partial class GameServer
    {
        const int FIELD_EMPTY = 1000, PARAMETER_INVALID_VALUE = 1001, NOT_EXIST_AREA = 3000, NOT_EXIST_ITEM = 3010,
            ITEM_LEVEL_MAX = 3011, NOT_ACCEPT_MONEY = 3100, NOT_ENOUGHT_GEM = 3101, NOT_ENOUGHT_COIN = 3102,
            NOT_ENOUGHT_TICKET = 3103, NOT_ENOUGHT_STARS = 3104, NOT_TRY_PRE_STAGE = 3200, STAGE_INDEX_ERROR = 3201,
            AREA_OPENED = 3300, AREA_NOT_OPENED = 3301, NOT_ACCEPT_QUEST = 3400, NOT_ENOUGHT_QUEST_COUNT = 3402,
            UNKNOWN_FRIEND = 3600, NOT_FOUND_PRODUCT = 3700, NOT_FOUND_PAYLOAD = 3701, INVALID_ANDROID_PURCHASE_DATA = 3702,
            INVALID_IOS_PURCHASE_DATA = 3703, INVALID_REWARD_CODE = 3800, USED_REWARD_CODE = 3802,
            NOT_ENOUGHT_CLEARED_STAGE = 3900, BUYED_ITEM = 3901, POWERBALL_MISMATCH_COUNT = 4000,
            POWERBALL_NOT_ENOUGHT_TIME = 4001, POWERBALL_KIND_DENY = 4002, RESTAURANT_NOT_ENOUGHT_TIME = 4100, E_CANT_WATCH_ADS = 4101,
            QUEST_ACCEPT_FIRST = 4200, QUEST_TRIGGER_MISMATCH = 4202;

        // What a new player starts with, and the rewards no table gives.
        public const int StartCoin = 1000, StartGem = 10, StartTicket = 3;
        public const int BallMax = 20, GumPrice = 1000, NeonSignCoin = 100, AdTicket = 1, CleaningCoin = 30;
        static readonly string[] ThemaSeq = { "A_0003", "A_0004", "A_0001", "A_0002" };
        static readonly string[] MaxLevelKeys = { "operation_lv", "slot_lv", "price_lv", "play_time_lv", "wait_time_lv", "bonus_lv" };

        JObject Dispatch(string cmd, Session session, PlayerRecord p, JObject req)
        {
            switch (cmd)
            {
                case "ACCOUNT_SESSION": return AccountSession(req);
                case "ACCOUNT_NEW": return new JObject { { "user_id", p.Id } };
                case "USER_INFO": return UserInfo(p);
                case "ITEM_INFO": { string area = Area(req); return new JObject { { "area", area }, { "item", ItemsOut(p, area) } }; }
                case "ITEM_UPGRADE": return ItemUpgrade(p, req, false);
                case "ITEM_UPGRADE_FREE": return ItemUpgrade(p, req, true);
                case "STAGE_INFO": { string area = Area(req); return new JObject { { "area", area }, { "stage", StagesOut(p, area) } }; }
                case "STAGE_CLEAR": return StageClear(p, req);
                case "AREA_INFO": return new JObject { { "areas", new JArray(p.OpenAreas.Select(a => new JObject { { "area", a }, { "stars", p.AreaStars(a) } })) } };
                case "AREA_BUY": return AreaBuy(p, req);
                case "DAILY": return Daily(p);
                case "INGAME_ITEM": return InGameItem(p, req);
                case "FACEBOOK": return Facebook(session, p, req);
                case "FRIEND_SCORE": return FriendScore(req);
                case "SHOP_INFO": return ShopInfo(req);
                case "SHOP_CANCLE": return new JObject();
                case "SHOP_TESTER": throw new ServerError(NOT_FOUND_PAYLOAD);
                case "SHOP_ANDROID": throw new ServerError(INVALID_ANDROID_PURCHASE_DATA);
                case "SHOP_IOS": throw new ServerError(INVALID_IOS_PURCHASE_DATA);
                case "SHOP_FACEBOOK": throw new ServerError(NOT_FOUND_PAYLOAD);
                case "SHOP_ITEM": return ShopItem(p, req);
                case "REWARD_CODE": return RewardCode(p, req);
                case "POWERBALL_SPIN": return PowerBall(p, req);
                case "WATCH_ADS": return WatchAds(p, req);
                case "STREET_CLEANING":
                    p.CleanCount++;
                    p.Coin += CleaningCoin;
                    return new JObject { { "user", UserOut(p, CleaningCoin, 0, 0) } };
                case "FACEBOOK_SOCIAL": return FacebookSocial(p, req);
                case "DAILY_INCOME": return DailyIncome(p, req);
                case "QUEST": return QuestInfo(p);
                case "QUEST_TRIGGER": return QuestTrigger(p, req);
                case "QUEST_UPDATE": return QuestUpdate(p, req);
                case "QUEST_REWARD": return QuestReward(p, req);
                case "PUPPY": return Puppy(p);
                case "POST_MAIL": return PostMail(p);
            }
            throw new ServerError(404);
        }

        // ---- helpers ----

        static string Text(JObject req, string key)
        {
            var t = req[key];
            if (t == null || t.Type == JTokenType.Null || ValueText(t).Length == 0) throw new ServerError(FIELD_EMPTY);
            return ValueText(t);
        }

        static int Number(JObject req, string key)
        {
            int v;
            if (!int.TryParse(Text(req, key), NumberStyles.Integer, CultureInfo.InvariantCulture, out v)) throw new ServerError(PARAMETER_INVALID_VALUE);
            return v;
        }

        static int I(JToken t)
        {
            if (t == null) return 0;
            switch (t.Type)
            {
                case JTokenType.Integer: return (int)t.Value<long>();
                case JTokenType.Float: return (int)t.Value<double>();
                case JTokenType.String: { int v; int.TryParse((string)t, NumberStyles.Integer, CultureInfo.InvariantCulture, out v); return v; }
            }
            return 0;
        }

        static JObject Obj(JToken t, string key) { var o = t as JObject; return o == null ? null : o[key] as JObject; }

        static string Str(JToken t) { return t == null ? null : ValueText(t); }

        JObject Table(string id) { return m_Cdn.Table(id); }

        int Setting(string key) { return I(Table("MySource_setting")[key]); }

        JObject AreaRow(string area)
        {
            var row = Obj(Table("MySource_area"), area);
            if (row == null) throw new ServerError(NOT_EXIST_AREA);
            return row;
        }

        string Area(JObject req) { string area = Text(req, "area_id"); AreaRow(area); return area; }

        string OpenArea(PlayerRecord p, JObject req)
        {
            string area = Area(req);
            if (!p.OpenAreas.Contains(area)) throw new ServerError(AREA_NOT_OPENED);
            return area;
        }

        // Stages are the keys of MySource_<area> that have "orders" (JsonParse.LoadStage).
        int StageCount(string area) { return Table("MySource_" + area).Properties().Count(pr => pr.Value is JObject && pr.Value["orders"] != null); }

        static JObject UserOut(PlayerRecord p, int addCoin = 0, int addGem = 0, int addTicket = 0)
        {
            return new JObject
            {
                { "user_id", p.Id }, { "coin", p.Coin }, { "gem", p.Gem }, { "ticket", p.Ticket },
                { "add_coin", addCoin }, { "add_gem", addGem }, { "add_ticket", addTicket }
            };
        }

        static string Sha1(string s) { return Cdn.Sha1Hex(Encoding.UTF8.GetBytes(s)); }
        static string Arr(IEnumerable<string> items) { return "[" + string.Join(",", items) + "]"; }
        static string Q(object s) { return "\"" + Convert.ToString(s, CultureInfo.InvariantCulture) + "\""; }

        // "A:1|B:2" -> pairs
        static List<KeyValuePair<string, int>> Pairs(string text)
        {
            var list = new List<KeyValuePair<string, int>>();
            foreach (var part in text.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var kv = part.Split(':');
                int n;
                if (kv.Length != 2 || !int.TryParse(kv[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out n)) throw new ServerError(PARAMETER_INVALID_VALUE);
                list.Add(new KeyValuePair<string, int>(kv[0], n));
            }
            return list;
        }

        // ---- account, user ----

        JObject AccountSession(JObject req)
        {
            string guid = Text(req, "guid");
            var p = m_State.ByGuid(guid);
            if (p == null)
            {
                p = new PlayerRecord { Id = (m_State.NextUserId++).ToString(CultureInfo.InvariantCulture), Guid = guid, Coin = StartCoin, Gem = StartGem, Ticket = StartTicket };
                m_State.Players[p.Id] = p;
                // A new player receives the server's posts (valid for 7 days), with the rewards of their codes.
                var now = Time.Now;
                foreach (var post in m_Data.Posts)
                {
                    RewardCodeRecord r;
                    if (post.RewardCode == null || !m_Data.Codes.TryGetValue(post.RewardCode, out r)) r = new RewardCodeRecord();
                    p.Posts.Add(new PostRecord
                    {
                        PostId = (m_State.NextPostId++).ToString(), Title = post.Title, Content = post.Content, Link = post.Link,
                        CTime = Time.Text(now), ExpireDate = Time.Text(now.AddDays(7)), RewardCode = post.RewardCode,
                        Gem = r.Gem, Coin = r.Coin, Ticket = r.Ticket
                    });
                }
            }
            string key = NewSession(p);
            return new JObject { { "session_key", key }, { "encrypt_key", m_Sessions[key].Key } };
        }

        JObject UserInfo(PlayerRecord p)
        {
            var o = UserOut(p);
            o["free_power_ball_time"] = p.FreeSpinTime ?? Time.Text(Time.Now);
            o["restaurant_time"] = RestaurantOut(p, null);
            var items = new JObject();
            foreach (var kv in p.GameItems) items[kv.Key] = new JObject { { "date", kv.Value.Date }, { "sale", kv.Value.Sale } };
            o["game_item"] = items;
            o["hash"] = Hashes(p);
            return o;
        }

        static JArray RestaurantOut(PlayerRecord p, string first)
        {
            return new JArray(p.RestaurantTime.OrderBy(kv => kv.Key == first ? 0 : 1).ThenBy(kv => kv.Key, StringComparer.Ordinal)
                .Select(kv => new JObject { { "area_id", kv.Key }, { "next_time", kv.Value } }));
        }

        // SHA-1 of the client's own canonical strings (StageModel, ItemData, GuestQuestManager), so
        // the client fetches only what differs.
        JObject Hashes(PlayerRecord p)
        {
            var items = new JObject();
            var stages = new JObject();
            foreach (var area in Table("MySource_area").Properties().Select(pr => pr.Name))
            {
                var funcs = new List<string>();
                for (int f = 0; f < 6; f++)
                {
                    var lv = p.ItemsOf(area, f.ToString(), false).Where(kv => kv.Value >= 2).OrderBy(kv => kv.Key, StringComparer.Ordinal).ToList();
                    if (lv.Count > 0) funcs.Add("[" + Q(f) + "," + Arr(lv.Select(kv => Arr(new[] { Q(kv.Key), Q(kv.Value) }))) + "]");
                }
                items[area] = Sha1(Arr(funcs));
                stages[area] = Sha1(Arr(p.StagesOf(area, false).Where(kv => kv.Value.Score != 0).OrderBy(kv => kv.Key)
                    .Select(kv => Arr(new[] { Q(kv.Key), Q(kv.Value.Score), Q(kv.Value.Star) }))));
            }
            string areaText = Arr(p.OpenAreas.OrderBy(a => a, StringComparer.Ordinal).Select(a => Arr(new[] { Q(a), Q(p.AreaStars(a)) })));
            var triggerTable = Table("MySource_quest")["trigger"] as JObject ?? new JObject();
            string triggers = Arr(p.Triggers.Where(kv => kv.Value != 0 && triggerTable[kv.Key] != null).OrderBy(kv => kv.Key, StringComparer.Ordinal)
                .Select(kv => Arr(new[] { Q(kv.Key), Q(kv.Value) })));
            string quests = Arr(p.Quests.Where(kv => kv.Value.Status == 1 || kv.Value.Status == 2).OrderBy(kv => kv.Key, StringComparer.Ordinal)
                .Select(kv => Arr(new[] { Q(kv.Key), Q(kv.Value.Count), Q(kv.Value.Status) })));
            return new JObject { { "area", Sha1(areaText) }, { "quest", Sha1(Arr(new[] { triggers, quests })) }, { "item", items }, { "stage", stages } };
        }

        JObject Facebook(Session session, PlayerRecord p, JObject req)
        {
            string fb = Text(req, "fb_id");
            var owner = m_State.ByFb(fb);
            if (owner != null && owner != p)
            {
                session.UserId = owner.Id;
                return new JObject { { "assign_userid", owner.Id } };
            }
            p.FbId = fb;
            return new JObject { { "assign_userid", p.Id } };
        }

        JObject FriendScore(JObject req)
        {
            var friend = m_State.ByFb(Text(req, "fb_id"));
            if (friend == null) throw new ServerError(UNKNOWN_FRIEND);
            var scores = new JObject();
            foreach (var area in friend.Stages.Keys.OrderBy(a => a, StringComparer.Ordinal))
            {
                var stages = friend.StagesOf(area);
                int complete = stages.Where(kv => kv.Value.Star > 0).Select(kv => kv.Key).DefaultIfEmpty(0).Max();
                if (complete == 0) continue;
                var o = new JObject { { "complete_stage", complete } };
                for (int i = 1; i <= complete; i++)
                {
                    StageRecord r;
                    o["stage_" + i] = new JObject { { "score", stages.TryGetValue(i, out r) ? r.Score : 0 } };
                }
                scores[area] = o;
            }
            return new JObject { { "scores", scores } };
        }

        // ---- items ----

        static JObject ItemsOut(PlayerRecord p, string area)
        {
            var o = new JObject();
            for (int f = 0; f < 6; f++)
                o[f.ToString()] = new JObject(p.ItemsOf(area, f.ToString(), false).OrderBy(kv => kv.Key, StringComparer.Ordinal).Select(kv => new JProperty(kv.Key, kv.Value)));
            return o;
        }

        JObject ItemUpgrade(PlayerRecord p, JObject req, bool free)
        {
            string area = OpenArea(p, req);
            string item = Text(req, "item_id");
            int func = Number(req, "func_id");
            if (func < 0 || func > 5) throw new ServerError(PARAMETER_INVALID_VALUE);
            var row = Obj(Table("MySource_item_index"), item);
            if (row == null || Str(row["area"]) != area) throw new ServerError(NOT_EXIST_ITEM);
            var levels = p.ItemsOf(area, func.ToString());
            int lv;
            if (!levels.TryGetValue(item, out lv)) lv = 1;
            int next = lv + 1;
            var cost = Obj(Obj(Obj(Table("MySource_upgrade_table"), item), func.ToString()), next.ToString());
            if (next > I(row[MaxLevelKeys[func]]) || cost == null) throw new ServerError(ITEM_LEVEL_MAX);
            int coin = free ? 0 : I(cost["cost1"]), gem = free ? 0 : I(cost["cost2"]);
            if (free && lv != 1) throw new ServerError(NOT_ACCEPT_MONEY);
            if (p.Coin < coin) throw new ServerError(NOT_ENOUGHT_COIN);
            if (p.Gem < gem) throw new ServerError(NOT_ENOUGHT_GEM);
            p.Coin -= coin;
            p.Gem -= gem;
            levels[item] = next;
            return new JObject
            {
                { "upgrade", new JObject { { "item_id", item }, { "item_lv", next }, { "func_id", func } } },
                { "user", UserOut(p) }, { "area", area }, { "item", ItemsOut(p, area) }
            };
        }

        JObject InGameItem(PlayerRecord p, JObject req)
        {
            string area = Area(req);
            var shop = (Table("MySource_item_shop")[area] as JObject ?? new JObject()).Properties().Select(pr => pr.Value).OfType<JObject>().ToList();
            var names = new JArray();
            int price = 0;
            foreach (var id in Text(req, "item_id").Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var kv = id.Split(':');
                var entry = shop.FirstOrDefault(e => Str(e["item_id"]) == kv[0] && (kv.Length < 2 || Str(e["version"]) == kv[1]));
                if (entry == null) throw new ServerError(NOT_EXIST_ITEM);
                price += I(entry["price"]);
                names.Add(kv[0]);
            }
            if (names.Count == 0) throw new ServerError(FIELD_EMPTY);
            if (p.Coin < price) throw new ServerError(NOT_ENOUGHT_COIN);
            p.Coin -= price;
            return new JObject { { "user", UserOut(p) }, { "use_item", names } };
        }

        // ---- stages and areas ----

        static JArray StagesOut(PlayerRecord p, string area)
        {
            return new JArray(p.StagesOf(area, false).OrderBy(kv => kv.Key).Select(kv => new JObject { { "stage", kv.Key }, { "score", kv.Value.Score }, { "star", kv.Value.Star } }));
        }

        JObject StageClear(PlayerRecord p, JObject req)
        {
            string area = OpenArea(p, req);
            int stage = Number(req, "stage"), score = Number(req, "score"), remaining = Number(req, "remaining");
            var row = Obj(Table("MySource_" + area), stage.ToString());
            var setting = Obj(row, "setting");
            if (stage < 1 || stage > StageCount(area) || setting == null) throw new ServerError(STAGE_INDEX_ERROR);
            var stages = p.StagesOf(area);
            StageRecord prev;
            if (stage > 1 && (!stages.TryGetValue(stage - 1, out prev) || prev.Star == 0)) throw new ServerError(NOT_TRY_PRE_STAGE);
            if (remaining < 0) throw new ServerError(PARAMETER_INVALID_VALUE);

            // The total the client shows: coins earned, tips included, plus the time bonus.
            int total = score + remaining * I(AreaRow(area)["time_bonus"]);
            var thresholds = (setting["star"] as JArray ?? new JArray()).Select(t => I(t)).ToList();
            int star = thresholds.Count == 0 || total < thresholds[0] ? 0 : thresholds.Count(t => t <= total);

            StageRecord rec;
            if (!stages.TryGetValue(stage, out rec)) { rec = new StageRecord(); stages[stage] = rec; }
            int eventGem = 0, eventCoin = 0;
            if (rec.Star == 0 && star >= 1)
            {
                string type = Str(setting["event_type"]);
                if (type == "GB_0001") eventGem = I(setting["event_value"]);
                if (type == "GB_0002") eventCoin = I(setting["event_value"]);
            }
            int earned = Math.Max(0, total);
            p.Coin += earned + eventCoin;
            p.Gem += eventGem;
            rec.Score = Math.Max(rec.Score, total);
            rec.Star = Math.Max(rec.Star, star);

            // Special-shop offers of this area open once their stage is cleared (InGameItemShop.OnSale).
            if (star >= 1)
                foreach (var offer in (Table("MySource_shop_display")["item"] as JObject ?? new JObject()).Properties().Select(pr => pr.Value).OfType<JObject>())
                {
                    string id = Str(offer["product_id"]);
                    if (id != null && Str(offer["area_id"]) == area && I(offer["stage"]) <= stage && !p.GameItems.ContainsKey(id))
                        p.GameItems[id] = new SaleRecord { Date = Time.Text(Time.Now), Sale = 1 };
                }

            var user = UserOut(p, earned + eventCoin, eventGem, 0);
            user["event_gem"] = eventGem;
            user["event_coin"] = eventCoin;
            return new JObject
            {
                { "user", user },
                { "best", new JArray(new JObject { { "stage", stage }, { "score", rec.Score }, { "star", rec.Star } }) },
                { "stage", new JArray(new JObject { { "stage", stage }, { "score", total }, { "star", star } }) }
            };
        }

        JObject AreaBuy(PlayerRecord p, JObject req)
        {
            string area = Area(req);
            var row = AreaRow(area);
            int type = Number(req, "open_type");
            if (p.OpenAreas.Contains(area)) throw new ServerError(AREA_OPENED);
            int gem = 0, coin = 0;
            int seq = Array.IndexOf(ThemaSeq, area);
            if (type == 0)
            {
                if (seq != 0) throw new ServerError(PARAMETER_INVALID_VALUE);
            }
            else if (type >= 1 && type <= 4)
            {
                if (seq > 0)
                {
                    string prev = ThemaSeq[seq - 1];
                    if (!p.OpenAreas.Contains(prev)) throw new ServerError(AREA_NOT_OPENED);
                    // as the client does, type 1 asks only its price; types 2-4 ask stars and the last stage
                    if (type > 1 && p.AreaStars(prev) < I(row["cost" + type + "_require_star"])) throw new ServerError(NOT_ENOUGHT_STARS);
                    StageRecord last;
                    if (type > 1 && (!p.StagesOf(prev).TryGetValue(StageCount(prev), out last) || last.Star == 0)) throw new ServerError(NOT_ENOUGHT_CLEARED_STAGE);
                }
                gem = I(row["cost" + type + "_gem"]);
                coin = I(row["cost" + type + "_coin"]);
                if (p.Gem < gem) throw new ServerError(NOT_ENOUGHT_GEM);
                if (p.Coin < coin) throw new ServerError(NOT_ENOUGHT_COIN);
            }
            else throw new ServerError(PARAMETER_INVALID_VALUE);
            p.Gem -= gem;
            p.Coin -= coin;
            p.OpenAreas.Add(area);
            return new JObject { { "user", UserOut(p) }, { "area", new JObject { { "area", area }, { "stars", p.AreaStars(area) } } } };
        }

        JObject DailyIncome(PlayerRecord p, JObject req)
        {
            string area = OpenArea(p, req);
            var row = AreaRow(area);
            int stars = p.AreaStars(area), grade = 0;
            for (int n = 1; n <= 5; n++)
                if (row["sale_require_" + n] != null && stars >= I(row["sale_require_" + n])) grade = n;
            if (grade == 0) throw new ServerError(NOT_ENOUGHT_STARS);
            string next;
            if (p.RestaurantTime.TryGetValue(area, out next) && Time.Now < Time.Parse(next)) throw new ServerError(RESTAURANT_NOT_ENOUGHT_TIME);
            int add = I(row["auto_sales_" + grade]);
            p.Coin += add;
            p.RestaurantTime[area] = Time.Text(Time.Now.AddDays(1));
            var user = UserOut(p, add, 0, 0);
            user["restaurant_time"] = RestaurantOut(p, area);
            return new JObject { { "user", user } };
        }

        // ---- daily, shop, coupon ----

        JObject Daily(PlayerRecord p)
        {
            var table = Table("MySource_daily_bonus");
            string today = Time.Now.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            int isNew = 0, coin = 0, gem = 0, ticket = 0;
            if (p.DailyDate != today && table.Count > 0)
            {
                p.DailyId = (p.DailyId + 1) % table.Count;
                p.DailyDate = today;
                isNew = 1;
                var bonus = Obj(table, p.DailyId.ToString());
                int count = I(bonus == null ? null : bonus["reward_count"]);
                switch (I(bonus == null ? null : bonus["reward_type"]))
                {
                    case 0: gem = count; break;
                    case 1: coin = count; break;
                    case 2: ticket = count; break;
                }
                p.Gem += gem; p.Coin += coin; p.Ticket += ticket;
            }
            return new JObject
            {
                { "user", UserOut(p, coin, gem, ticket) },
                { "bonus", new JObject { { "id", Math.Max(0, p.DailyId) }, { "new", isNew } } },
                { "utc_time", Time.Text(Time.Now) }
            };
        }

        JObject ShopInfo(JObject req)
        {
            string id = Text(req, "product_id");
            var display = Table("MySource_shop_display");
            foreach (var group in new[] { "gem", "coin", "spcial" })
                foreach (var e in (display[group] as JObject ?? new JObject()).Properties().Select(pr => pr.Value).OfType<JObject>())
                    if (Str(e["product_id"]) == id)
                        return new JObject { { "product_id", id }, { "version", e["version"] }, { "item", e["item"] }, { "basic_count", e["basic_count"] }, { "bonus_count", e["bonus_count"] }, { "price", e["price"] } };
            throw new ServerError(NOT_FOUND_PRODUCT);
        }

        JObject ShopItem(PlayerRecord p, JObject req)
        {
            string id = Text(req, "item");
            string version = Str(req["version"]);
            var offer = (Table("MySource_shop_display")["item"] as JObject ?? new JObject()).Properties().Select(pr => pr.Value).OfType<JObject>()
                .FirstOrDefault(e => Str(e["product_id"]) == id && (string.IsNullOrEmpty(version) || Str(e["version"]) == version));
            if (offer == null) throw new ServerError(NOT_FOUND_PRODUCT);
            SaleRecord sale;
            p.GameItems.TryGetValue(id, out sale);
            if (sale != null && sale.Sale == 2) throw new ServerError(BUYED_ITEM);
            bool onSale = sale != null && sale.Sale == 1 && Time.Now < Time.Parse(sale.Date).AddDays(I(offer["expire"]));
            int price = I(offer[onSale ? "spcial_price" : "price"]);
            if (p.Gem < price) throw new ServerError(NOT_ENOUGHT_GEM);
            p.Gem -= price;
            p.GameItems[id] = new SaleRecord { Date = sale != null ? sale.Date : Time.Text(Time.Now), Sale = 2 };
            return new JObject { { "user", UserOut(p) }, { "item", id } };
        }

        JObject RewardCode(PlayerRecord p, JObject req)
        {
            string code = Text(req, "code");
            RewardCodeRecord r;
            if (!m_Data.Codes.TryGetValue(code, out r)) throw new ServerError(INVALID_REWARD_CODE);
            if (p.UsedCodes.Contains(code)) throw new ServerError(USED_REWARD_CODE);
            p.UsedCodes.Add(code);
            p.Gem += r.Gem; p.Coin += r.Coin; p.Ticket += r.Ticket;
            return new JObject
            {
                { "user", UserOut(p, r.Coin, r.Gem, r.Ticket) }, { "add_gem", r.Gem }, { "add_coin", r.Coin }, { "add_ticket", r.Ticket }, { "cheat_mode", 0 }
            };
        }

        JObject PostMail(PlayerRecord p)
        {
            var now = Time.Now;
            return new JObject
            {
                { "post_data", new JArray(p.Posts.Where(m => Time.Parse(m.ExpireDate) > now).Select(m => new JObject
                    {
                        { "post_id", m.PostId }, { "title", m.Title ?? "" }, { "content", m.Content ?? "" }, { "link", m.Link ?? "null" },
                        { "ctime", m.CTime }, { "expire_date", m.ExpireDate }, { "reward_code", m.RewardCode ?? "null" },
                        { "reward_gem", m.Gem }, { "reward_coin", m.Coin }, { "reward_ticket", m.Ticket }
                    })) }
            };
        }

        // ---- world mini games ----

        JObject PowerBall(PlayerRecord p, JObject req)
        {
            int kind = Number(req, "kind");
            if (kind < 0 || kind > 2) throw new ServerError(POWERBALL_KIND_DENY);
            var picks = new List<int>();
            foreach (var s in Text(req, "numbers").Split('|'))
            {
                int n;
                if (!int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out n) || n < 1 || n > BallMax || picks.Contains(n)) throw new ServerError(POWERBALL_MISMATCH_COUNT);
                picks.Add(n);
            }
            if (picks.Count != 4) throw new ServerError(POWERBALL_MISMATCH_COUNT);
            var table = Table("MySource_power_ball");
            int coin = 0, gem = 0;
            if (kind == 0)
            {
                // SPIN_FREE is the free spin's cool time in minutes.
                if (p.FreeSpinTime != null && Time.Now < Time.Parse(p.FreeSpinTime)) throw new ServerError(POWERBALL_NOT_ENOUGHT_TIME);
                p.FreeSpinTime = Time.Text(Time.Now.AddMinutes(I(table["SPIN_FREE"])));
            }
            else if (kind == 1)
            {
                if (p.Coin < I(table["SPIN_COIN"])) throw new ServerError(NOT_ENOUGHT_COIN);
                p.Coin -= I(table["SPIN_COIN"]);
            }
            else
            {
                if (p.Ticket < I(table["SPIN_TICKET"])) throw new ServerError(NOT_ENOUGHT_TICKET);
                p.Ticket -= I(table["SPIN_TICKET"]);
            }
            var result = new List<int>();
            while (result.Count < 4)
            {
                int n = m_Random.Next(1, BallMax + 1);
                if (!result.Contains(n)) result.Add(n);
            }
            int match = result.Count(picks.Contains);
            if (match == 1) coin += I(table["MATCH_1"]);
            if (match >= 2) gem += I(table["MATCH_" + match]);
            p.Coin += coin; p.Gem += gem;
            var user = UserOut(p, coin, gem, 0);
            user["free_power_ball_time"] = p.FreeSpinTime ?? Time.Text(Time.Now);
            return new JObject { { "user", user }, { "spin", new JObject { { "kind", kind }, { "match", match }, { "result", new JArray(result) } } } };
        }

        JObject WatchAds(PlayerRecord p, JObject req)
        {
            int kind = Number(req, "kind");
            if (kind != 0 && kind != 1) throw new ServerError(PARAMETER_INVALID_VALUE);
            string last;
            // The neon sign has a cool time (setting adwatchcooltime, minutes; a minute's slack for the client's clock).
            if (kind == 0 && p.AdTime.TryGetValue("0", out last) && Time.Now < Time.Parse(last).AddMinutes(Setting("adwatchcooltime") - 1))
                throw new ServerError(E_CANT_WATCH_ADS);
            p.AdTime[kind.ToString()] = Time.Text(Time.Now);
            int coin = kind == 0 ? NeonSignCoin : 0, ticket = kind == 1 ? AdTicket : 0;
            p.Coin += coin; p.Ticket += ticket;
            return new JObject { { "user", UserOut(p, coin, 0, ticket) } };
        }

        JObject FacebookSocial(PlayerRecord p, JObject req)
        {
            int action = Number(req, "action"), count = Math.Max(0, Number(req, "count"));
            int coin = 0, ticket = 0;
            int n = Math.Min(count, Setting("facebookgiftcount"));
            if (action == 0)
            {
                bool cooling = p.GiftTime != null && Time.Now < Time.Parse(p.GiftTime).AddMinutes(Setting("facebookgiftcool"));
                if (!cooling && n > 0)
                {
                    coin = n * Setting("facebooksenderreward");
                    p.GiftTime = Time.Text(Time.Now);
                }
            }
            else if (action == 1) ticket = n * Setting("facebookreceiverreward");
            else if (action == 2) coin = Setting("facebooksenderreward");
            else throw new ServerError(PARAMETER_INVALID_VALUE);
            p.Coin += coin; p.Ticket += ticket;
            return new JObject { { "user", UserOut(p, coin, 0, ticket) } };
        }

        JObject Puppy(PlayerRecord p)
        {
            if (p.Coin < GumPrice) throw new ServerError(NOT_ENOUGHT_COIN);
            p.Coin -= GumPrice;
            int roll = m_Random.Next(100), gem = 0, ticket = 0;
            if (roll < 30) gem = 1 + m_Random.Next(3);
            else if (roll < 50) ticket = 1 + m_Random.Next(2);
            p.Gem += gem; p.Ticket += ticket;
            return new JObject { { "user", UserOut(p, 0, gem, ticket) } };
        }

        // ---- quests (MySource_quest: quest{GQ:{count,gem,coin,ticket}}, trigger{C:{count,quest1..5}}) ----

        JObject QuestTable { get { return Table("MySource_quest")["quest"] as JObject ?? new JObject(); } }
        JObject TriggerTable { get { return Table("MySource_quest")["trigger"] as JObject ?? new JObject(); } }

        List<string> QuestsOf(JObject trigger)
        {
            var quests = QuestTable;
            return Enumerable.Range(1, 5).Select(i => Str(trigger["quest" + i])).Where(q => q != null && quests[q] != null).ToList();
        }

        static JObject QuestOut(string id, QuestRecord q) { return new JObject { { "id", id }, { "count", q.Count }, { "status", q.Status } }; }

        JObject QuestInfo(PlayerRecord p)
        {
            int c;
            return new JObject
            {
                { "trigger", new JArray(TriggerTable.Properties().Select(pr => new JObject { { "id", pr.Name }, { "count", p.Triggers.TryGetValue(pr.Name, out c) ? c : 0 } })) },
                { "quest", new JArray(QuestTable.Properties().Select(pr => QuestOut(pr.Name, p.Quest(pr.Name, false)))) }
            };
        }

        JObject QuestTrigger(PlayerRecord p, JObject req)
        {
            var triggers = new JArray();
            var started = new JArray();
            foreach (var kv in Pairs(Text(req, "trigger")))
            {
                var trigger = Obj(TriggerTable, kv.Key);
                if (trigger == null || kv.Value <= 0) continue;
                var quests = QuestsOf(trigger);
                if (quests.Any(q => p.Quest(q, false).Status != 0)) continue;
                int count;
                p.Triggers.TryGetValue(kv.Key, out count);
                p.Triggers[kv.Key] = count += kv.Value;
                triggers.Add(new JObject { { "id", kv.Key }, { "count", count } });
                if (count >= I(trigger["count"]) && quests.Count > 0)
                {
                    int round;
                    p.QuestRounds.TryGetValue(kv.Key, out round);
                    string id = quests[round % quests.Count];
                    var q = p.Quest(id);
                    q.Status = 1;
                    q.Count = 0;
                    started.Add(QuestOut(id, q));
                }
            }
            return new JObject { { "trigger", triggers }, { "quest", started } };
        }

        JObject QuestUpdate(PlayerRecord p, JObject req)
        {
            var changed = new JArray();
            foreach (var kv in Pairs(Text(req, "quest")))
            {
                var row = Obj(QuestTable, kv.Key);
                if (row == null || kv.Value <= 0) continue;
                var q = p.Quest(kv.Key, false);
                if (q.Status != 1) continue;
                int max = I(row["count"]);
                q.Count = Math.Min(q.Count + kv.Value, max);
                if (q.Count >= max) q.Status = 2;
                changed.Add(QuestOut(kv.Key, q));
            }
            return new JObject { { "trigger", new JArray() }, { "quest", changed } };
        }

        JObject QuestReward(PlayerRecord p, JObject req)
        {
            string guest = Text(req, "guest_id"), id = Text(req, "quest_id");
            var row = Obj(QuestTable, id);
            if (row == null) throw new ServerError(NOT_ACCEPT_QUEST);
            var trigger = Obj(TriggerTable, guest);
            if (trigger == null || !QuestsOf(trigger).Contains(id)) throw new ServerError(QUEST_TRIGGER_MISMATCH);
            var q = p.Quest(id, false);
            if (q.Status == 0) throw new ServerError(QUEST_ACCEPT_FIRST);
            if (q.Status != 2) throw new ServerError(NOT_ENOUGHT_QUEST_COUNT);
            int coin = I(row["coin"]), gem = I(row["gem"]), ticket = I(row["ticket"]);
            p.Coin += coin; p.Gem += gem; p.Ticket += ticket;
            q.Status = 0;
            q.Count = 0;
            p.Triggers[guest] = 0;
            int round;
            p.QuestRounds.TryGetValue(guest, out round);
            p.QuestRounds[guest] = round + 1;
            return new JObject
            {
                { "user", UserOut(p, coin, gem, ticket) },
                { "trigger", new JArray(new JObject { { "id", guest }, { "count", 0 } }) },
                { "quest", new JArray(QuestOut(id, q)) }
            };
        }
    }
}
