// Part of the game's server stand-in (see Program.cs): the lobby's coin and prize features, as the
// client's Wheel_UI, Buy_Wheel_Spin_Prompt, Free_Dollars_Manager, Free_Spin_NY_Progress, Prize_Model
// and Prize_Manager ask for and read them. What a user has is its fields of users.txt, kept in
// memory: c coins, d mikcash, spin, wsp (the wheel's progress), inv, gll / gln, prize, mikbox, ft.
// Data/coins.txt, read at each use, gives the wheel's rewards, a spin's price, the free mikcash timer
// and the rank-up prizes.
//   multi_spinInit {}          → multi_spinInit_res {list: "SLOT,SLOT-ITEM,..."}: the wheel's rewards,
//                                less the items the user has
//   multi_spin {rnd?}          a spin: spin drops by one and a reward of that list, drawn at random
//                                (a development build's rnd is not followed), is granted →
//                                multi_spin_res {gift: its slot, info: its item (if one), fspin: 1};
//                                no spin left: multi_spin_res {err: "not_enough_coins"}
//   multi_buySpin {}           a spin for its price in mikcash → multi_buySpin_res {} and
//                                avt_update_coins {c, c4}; too little: {err: "not_enough_coins"}
//   multi_collectPrize {fp, up?}  the user's waiting rank-up prize (prize=1), for its rank (var.r):
//                                fp one of its two free items, up (a cab owner's) one of its two
//                                upgraded ones; both go to inv → multi_collectPrize_res {res: "ok",
//                                fp, up?}; else {res: "no_prize"} or {res: "wrong_choice"}
// After the login answer (LoggedIn), each while it holds:
//   timer {start: S}           the user ran out of mikcash (ft=1): its free mikcash timer starts (as
//                                it does when a bought spin takes the last mikcash); when it ends
//                                the user gets timer {end: AMOUNT}, the amount added to d, and
//                                avt_update_coins {c4}
//   timer {left: S}            the free mikcash timer runs (ft: its end, in Unix seconds)
//   fspin {s}                  the wheel's progress reached 1000: a spin, and the progress less 1000
//   mikbox {c}                 mikboxes wait (mikbox=N); they are then handed over
//   popup {id: 1004}           a rank-up prize waits
// The timer's numbers are strings, as the client reads them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace Server_Stand_In
{
    public static class Lobby_Coins
    {
        public static void Register(Extensions x)
        {
            x.Add("ExtManager", "multi_spinInit", Rewards);
            x.Add("ExtManager", "multi_spin", Spin);
            x.Add("ExtManager", "multi_buySpin", BuySpin);
            x.Add("ExtManager", "multi_collectPrize", CollectPrize);
        }

        /// <summary>The lines of coins.txt that start with the word, as their other words.</summary>
        private static List<string[]> Settings(Zone zone, string word) =>
            File.ReadAllLines(Path.Combine(Path.GetDirectoryName(zone.UsersFile), "coins.txt"))
                .Select(l => l.Split((char[])null, StringSplitOptions.RemoveEmptyEntries))
                .Where(w => w.Length > 0 && w[0] == word).Select(w => w[1..]).ToList();

        private static int Field(User_Record u, string name) => Json.Number(u.Fields.GetValueOrDefault(name));

        private static List<int> Inventory(User_Record u) =>
            (u.Fields.GetValueOrDefault("inv")?.ToString() ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToList();

        private static void AddItem(User_Record u, int item) =>
            u.Fields["inv"] = string.Join(",", Inventory(u).Append(item));

        /// <summary>The user's wheel: coins.txt's rewards less the items it has.</summary>
        private static List<string> Wheel(Request r)
        {
            var owned = Inventory(r.User.Record);
            return Settings(r.Zone, "wheel").SelectMany(w => w)
                .Where(e => !e.Contains('-') || !owned.Contains(int.Parse(e.Split('-')[1]))).ToList();
        }

        public static void Rewards(Request r)
        {
            if (r.User.Record == null) return;
            r.Reply("multi_spinInit_res", new JsonObject { ["list"] = string.Join(",", Wheel(r)) });
        }

        public static void Spin(Request r)
        {
            var u = r.User.Record;
            if (u == null || Field(u, "spin") <= 0)
            {
                r.Reply("multi_spin_res", new JsonObject { ["err"] = "not_enough_coins" });
                return;
            }
            var wheel = Wheel(r);
            var won = wheel[RandomNumberGenerator.GetInt32(wheel.Count)].Split('-').Select(int.Parse).ToArray();
            u.Fields["spin"] = Field(u, "spin") - 1;
            Grant(r, won[0], won.Length > 1 ? won[1] : 0);
            Log.Line(r.User + " spun the wheel and won " + string.Join("-", won));
            var answer = new JsonObject { ["gift"] = won[0], ["fspin"] = 1 };
            if (won.Length > 1) answer["info"] = won[1];
            r.Reply("multi_spin_res", answer);
        }

        /// <summary>What a slot of the wheel gives, as the client's Spinning_Wheel_UI.GrantReward counts it.</summary>
        private static void Grant(Request r, int slot, int item)
        {
            var u = r.User.Record;
            void Add(string field, int amount) => u.Fields[field] = Field(u, field) + amount;
            switch (slot)
            {
                case 6: Add("gln", 5); break;
                case 7: Add("gll", 5); break;
                case 8: case 9:
                    // A cab for a day: New York 2, London 3, both 4; an owner's cab (1) stays.
                    var cab = Json.Number(u.Variables.GetValueOrDefault("o"));
                    var day = slot == 8 ? 2 : 3;
                    cab = cab == 1 || cab == 4 ? cab : cab == 0 || cab == day ? day : 4;
                    u.Variables["o"] = cab;
                    r.Zone.SetUserVariables(r.User, new JsonObject { ["o"] = cab });
                    break;
                case 16: Add("spin", 3); break;
                case 17: Add("c", 200000); break;
                case 18: Add("c", 100000); break;
                case 19: Add("c", 25000); break;
                case 20: Add("c", 5000); break;
                case 23: Add("d", 750); break;
                case 24: Add("d", 1500); break;
                case 25: Add("d", 5000); break;
                case 1: case 2: case 3: case 4: case 5: case 21: case 22: case 26: AddItem(u, item); break;
            }
        }

        public static void BuySpin(Request r)
        {
            var u = r.User.Record;
            var price = int.Parse(Settings(r.Zone, "spin")[0][0]);
            if (u == null || Field(u, "d") < price)
            {
                r.Reply("multi_buySpin_res", new JsonObject { ["err"] = "not_enough_coins" });
                return;
            }
            u.Fields["d"] = Field(u, "d") - price;
            u.Fields["spin"] = Field(u, "spin") + 1;
            Log.Line(r.User + " bought a spin for " + price + " mikcash");
            r.Reply("multi_buySpin_res");
            r.Reply("avt_update_coins", new JsonObject { ["c"] = Field(u, "c"), ["c4"] = Field(u, "d") });
            if (Field(u, "d") <= 0 && Field(u, "ft") == 0) StartTimer(r.Zone, r.User);
        }

        public static void CollectPrize(Request r)
        {
            var u = r.User.Record;
            if (u == null || Field(u, "prize") != 1)
            {
                Log.Line(r.User + ": no prize waits");
                r.Reply("multi_collectPrize_res", new JsonObject { ["res"] = "no_prize" });
                return;
            }
            var rank = Json.Number(r.User.Variables.GetValueOrDefault("r")).ToString();
            var items = Settings(r.Zone, "prize").FirstOrDefault(p => p[0] == rank)?.Skip(1).Select(int.Parse).ToArray();
            var free = Json.Int(r.Data, "fp");
            var upgraded = r.Data["up"] == null ? (int?)null : Json.Int(r.Data, "up");
            var cab = Json.Number(u.Variables.GetValueOrDefault("o")) != 0;
            if (items == null || !items[..2].Contains(free) || (upgraded != null && (!cab || !items[2..].Contains(upgraded.Value))))
            {
                Log.Line(r.User + ": prize refused: " + r.Data.ToJsonString(Json.Options));
                r.Reply("multi_collectPrize_res", new JsonObject { ["res"] = "wrong_choice" });
                return;
            }
            u.Fields.Remove("prize");
            AddItem(u, free);
            var answer = new JsonObject { ["res"] = "ok", ["fp"] = free };
            if (upgraded != null)
            {
                AddItem(u, upgraded.Value);
                answer["up"] = upgraded.Value;
            }
            Log.Line(r.User + " collected the prize of rank " + rank + ": " + free + (upgraded != null ? " and " + upgraded : ""));
            r.Reply("multi_collectPrize_res", answer);
        }

        /// <summary>What waits for a registered user once it has its login answer.</summary>
        public static void LoggedIn(Zone zone, Session s)
        {
            var u = s.Record;
            var now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            if (Field(u, "ft") == 1) StartTimer(zone, s);
            else if (Field(u, "ft") > now) zone.SendExtension(s, "timer", new JsonObject { ["left"] = (Field(u, "ft") - now).ToString() });
            if (Field(u, "wsp") >= 1000)
            {
                u.Fields["wsp"] = Field(u, "wsp") - 1000;
                u.Fields["spin"] = Field(u, "spin") + 1;
                zone.SendExtension(s, "fspin", new JsonObject { ["s"] = Field(u, "wsp") });
            }
            if (Field(u, "mikbox") > 0)
            {
                zone.SendExtension(s, "mikbox", new JsonObject { ["c"] = Field(u, "mikbox") });
                u.Fields.Remove("mikbox");
            }
            if (Field(u, "prize") == 1) zone.SendExtension(s, "popup", new JsonObject { ["id"] = 1004 });
        }

        /// <summary>The free mikcash timer: ends in coins.txt's seconds, giving its amount (real time).</summary>
        private static void StartTimer(Zone zone, Session s)
        {
            var timer = Settings(zone, "timer")[0].Select(int.Parse).ToArray();
            var u = s.Record;
            var end = DateTimeOffset.UtcNow.ToUnixTimeSeconds() + timer[0];
            u.Fields["ft"] = end;
            Log.Line(s + ": free mikcash timer started, " + timer[0] + " s");
            zone.SendExtension(s, "timer", new JsonObject { ["start"] = timer[0].ToString() });
            Task.Delay(TimeSpan.FromSeconds(timer[0])).ContinueWith(_ =>
            {
                lock (zone.Sync)
                {
                    if (Field(u, "ft") != end) return;
                    u.Fields.Remove("ft");
                    u.Fields["d"] = Field(u, "d") + timer[1];
                    Log.Line("'" + u.Name + "': free mikcash timer ended, " + timer[1] + " mikcash");
                    var to = zone.FindUser(u.Name);
                    if (to == null) return;
                    zone.SendExtension(to, "timer", new JsonObject { ["end"] = timer[1].ToString() });
                    zone.SendExtension(to, "avt_update_coins", new JsonObject { ["c4"] = Field(u, "d") });
                }
            });
        }
    }
}
