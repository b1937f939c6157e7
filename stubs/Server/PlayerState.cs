// Stand-in of the game's server and CDN for running the game on this machine; not the real server.
// This file: each player's state as the stand-in keeps it, the JSON state file it is saved to, and
// the server's own data (ServerData.json beside the program).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace GameServerStandIn
{
    public class StageRecord { public int Score; public int Star; }

    public class QuestRecord { public int Count; public int Status; }

    public class SaleRecord { public string Date; public int Sale; }

    public class PostRecord
    {
        public string PostId, Title, Content, Link, CTime, ExpireDate, RewardCode;
        public int Gem, Coin, Ticket;
    }

    public class RewardCodeRecord { public int Gem, Coin, Ticket; }

    // The server's own data, in the role of its database: the coupon table (code -> reward, once per
    // player) and the posts every new player receives.
    public class ServerData
    {
        public Dictionary<string, RewardCodeRecord> Codes = new Dictionary<string, RewardCodeRecord>();
        public List<PostRecord> Posts = new List<PostRecord>();

        public static ServerData Load()
        {
            return JsonConvert.DeserializeObject<ServerData>(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ServerData.json")));
        }
    }

    public class PlayerRecord
    {
        public string Id, Guid, FbId;
        public int Coin, Gem, Ticket;
        public List<string> OpenAreas = new List<string>();
        // area -> stage no -> best record
        public Dictionary<string, Dictionary<int, StageRecord>> Stages = new Dictionary<string, Dictionary<int, StageRecord>>();
        // area -> func id ("0".."5") -> item id -> level (only levels changed by upgrades are kept)
        public Dictionary<string, Dictionary<string, Dictionary<string, int>>> Items = new Dictionary<string, Dictionary<string, Dictionary<string, int>>>();
        public Dictionary<string, int> Triggers = new Dictionary<string, int>();
        public Dictionary<string, QuestRecord> Quests = new Dictionary<string, QuestRecord>();
        // guest -> how many of its quests were rewarded (picks the next quest of quest1..5)
        public Dictionary<string, int> QuestRounds = new Dictionary<string, int>();
        public Dictionary<string, SaleRecord> GameItems = new Dictionary<string, SaleRecord>();
        public Dictionary<string, string> RestaurantTime = new Dictionary<string, string>();
        public Dictionary<string, string> AdTime = new Dictionary<string, string>();
        public List<PostRecord> Posts = new List<PostRecord>();
        public List<string> UsedCodes = new List<string>();
        public int DailyId = -1;
        public string DailyDate, FreeSpinTime, GiftTime;
        public int CleanCount;

        public Dictionary<int, StageRecord> StagesOf(string area, bool create = true)
        {
            Dictionary<int, StageRecord> d;
            if (!Stages.TryGetValue(area, out d)) { d = new Dictionary<int, StageRecord>(); if (create) Stages[area] = d; }
            return d;
        }

        public int AreaStars(string area)
        {
            Dictionary<int, StageRecord> d;
            return Stages.TryGetValue(area, out d) ? d.Values.Sum(s => s.Star) : 0;
        }

        public Dictionary<string, int> ItemsOf(string area, string func, bool create = true)
        {
            Dictionary<string, Dictionary<string, int>> a;
            if (!Items.TryGetValue(area, out a)) { a = new Dictionary<string, Dictionary<string, int>>(); if (create) Items[area] = a; }
            Dictionary<string, int> f;
            if (!a.TryGetValue(func, out f)) { f = new Dictionary<string, int>(); if (create) a[func] = f; }
            return f;
        }

        public QuestRecord Quest(string id, bool create = true)
        {
            QuestRecord q;
            if (!Quests.TryGetValue(id, out q)) { q = new QuestRecord(); if (create) Quests[id] = q; }
            return q;
        }
    }

    public class ServerState
    {
        public int NextUserId = 100001;
        public int NextPostId = 1;
        public Dictionary<string, PlayerRecord> Players = new Dictionary<string, PlayerRecord>();

        public PlayerRecord ByGuid(string guid) { return Players.Values.FirstOrDefault(p => p.Guid == guid); }
        public PlayerRecord ByFb(string fb) { return Players.Values.FirstOrDefault(p => p.FbId == fb); }

        public static ServerState Load(string file)
        {
            if (file == null || !File.Exists(file)) return new ServerState();
            return JsonConvert.DeserializeObject<ServerState>(File.ReadAllText(file)) ?? new ServerState();
        }

        public void Save(string file)
        {
            if (file == null) return;
            string tmp = file + ".tmp";
            File.WriteAllText(tmp, JsonConvert.SerializeObject(this, Formatting.Indented));
            if (File.Exists(file)) File.Delete(file);
            File.Move(tmp, file);
        }
    }

    static class Time
    {
        public const string Format = "yyyy-MM-dd HH:mm:ss";
        public static DateTime Now { get { return DateTime.UtcNow; } }
        public static string Text(DateTime t) { return t.ToString(Format, CultureInfo.InvariantCulture); }
        public static DateTime Parse(string s)
        {
            DateTime t;
            if (s != null && DateTime.TryParseExact(s, Format, CultureInfo.InvariantCulture,
                    DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out t)) return t;
            return DateTime.MinValue;
        }
    }
}
