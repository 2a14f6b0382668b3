// Part of the game's server stand-in (see Program.cs): the trivia game of a game room, a small state
// machine driven by what its riders send and by the server's own clock (the times of
// Data/questions.txt). What the client sends and gets (extension "extTriviaYork" or "extTriviaLondon"):
//   intro:   setTopic {topic} (New York: 1 pictures, 2 two answers, 3 four answers, 4 Jeprody),
//            setLevel {num} (London), start {type}  → startIntro to every rider; ready → start, then
//            the turns. Room variables: playersPos "userId,seat|..." (seat 1 drives), CM (the
//            seconds left to pick; at 0 the game starts itself), topic, status, fuel, km, up_*.
//   a round: PQ {l:[{i}]} (the next question's picture and audio), turn {q, i, l, map, can, a1..a4
//            (pictures: a1 the right one), t (London: the question's type)}; answer {a: the words
//            said or the answer tapped, t} or {num: 1-4} (London) → status {status:"14", info: the
//            slot, d: the stars} or {status:"13"} (nothing matched; pictures: a wrong word, judged
//            wrong); when everyone answered or the time is up: results
//            {answers:[{status: 1 right, -1 wrong, 0 none, userId, stars}], stra | strn, strc | strb}.
//   upgrades: activateUpgrade {upgrade} (the driver's) → up_5050 {removeAnswers}, or msg {id:4,
//            userName, info} for up_fuel and up_nextQ (a new turn); answerWait → answerWait.
//   progress: checkpoint {num, coins}; roadblock {status:"init", id, quiz, a (Base64), upgrade, last,
//            spaceArr, answerLength (London)} then {status:"d"}; answerRoadblock {a} (the driver's;
//            London: typed, mirrored to the passengers as qul {l}) → status answerRoadblockCorrect
//            (pictures: "16" {info: the answer} first), "15" {info:1} (New York: one retry), then
//            answerRoadblockIncorrect {info: hint} and the end; the last roadblock is the million:
//            winPrize, or "15" {info:2} and the end.
//   the end: status {status:"endGame", info: 1 idle, 5 roadblock failed, 7 no fuel, 8 a roadblock's
//            time ran out, 10 no more questions}, then sum {c, st, sa, m, b, hs, mc, f}; exitGame /
//            exit (leaving) → sum (exit, the lobby scene's: then the lobby, as multi_joinLobby
//            gives it, Lobby.cs); msg {id, userName, info} chat events: 1 a rider idled out, 2 a
//            passenger left, 4 an upgrade used, 12 the driver left (info: the new driver).
//   ExtManager: msg_e {id} (a canned line, an emoji) → msg_e {sender, id} to the room (Chat.cs).
//   multi_endTutorial → the tutorial's coins (questions.txt).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;

namespace Server_Stand_In
{
    public sealed class Game
    {
        private sealed class Rider
        {
            public Session User;
            public int Seat;
            public bool Ready, Answered, Out;
            public int Status, Stars, StarsTotal, Rounds, Idle;
        }

        private enum Phase { Intro, Ready, Turn, Pause, Roadblock, Over }

        private static readonly Dictionary<Room, Game> Games = new Dictionary<Room, Game>();

        private readonly Zone _zone;
        private readonly Room _room;
        private readonly Game_Data _data;
        private readonly List<Rider> _riders = new List<Rider>();
        private Phase _phase = Phase.Intro;
        private int _topic = 2, _level = 1, _countdown, _fuel, _km, _coins, _bonus, _streak, _timerGeneration;
        private Timer _timer;
        private Queue<Question> _deck;
        private Question _question, _roadblock;
        private int[] _order;
        private bool _extraTime, _retried;
        private readonly HashSet<string> _upgrades = new HashSet<string>();

        private Game(Zone zone, Room room)
        {
            _zone = zone;
            _room = room;
            _data = Game_Data.Read(DataFile(zone));
            _fuel = _data.Fuel;
            _countdown = (int)_data.Times["intro"];
            if (_countdown > 0) After(1, Countdown);
        }

        private bool London => _room.Kind == "london";
        private IEnumerable<Rider> Riding => _riders.Where(x => !x.Out);
        private Rider Driver => Riding.FirstOrDefault(x => x.Seat == 1);

        public static void Register(Extensions x)
        {
            foreach (var extension in new[] { "extTriviaYork", "extTriviaLondon" })
            {
                x.Add(extension, "setTopic", r => With(r, (g, me) => g.SetTopic(me, Json.Number(r.Data["topic"]))));
                x.Add(extension, "setLevel", r => With(r, (g, me) => { if (me.Seat == 1 && g._phase == Phase.Intro) g._level = Json.Number(r.Data["num"], 1); }));
                x.Add(extension, "start", r => With(r, (g, me) => { if (me.Seat == 1) g.Start(); }));
                x.Add(extension, "ready", r => With(r, (g, me) => g.Ready(me)));
                x.Add(extension, "answer", r => With(r, (g, me) => g.Answer(me, r.Data)));
                x.Add(extension, "answerWait", r => With(r, (g, me) => g.AnswerWait(me)));
                x.Add(extension, "activateUpgrade", r => With(r, (g, me) => g.Upgrade(me, r.Str("upgrade"))));
                x.Add(extension, "startRoadblock", r => With(r, (g, me) => { if (me.Seat == 1 && g._phase == Phase.Roadblock) g.RoadblockOpen(); }));
                x.Add(extension, "answerRoadblock", r => With(r, (g, me) => g.AnswerRoadblock(me, r.Str("a") ?? "")));
                x.Add(extension, "exitGame", r => With(r, (g, me) => g.Leave(me)));
                x.Add(extension, "exit", r => { With(r, (g, me) => g.Leave(me)); Lobby.JoinLobby(r); });
                x.Add(extension, "qul", r => With(r, (g, me) =>
                {
                    if (me.Seat != 1 || g._phase != Phase.Roadblock) return;
                    Log.Line(me.User + " types " + r.Str("l"));
                    g.Send("qul", new JsonObject { ["l"] = r.Str("l") ?? "" }, me);
                }));
            }
            x.Add("ExtManager", "multi_endTutorial", EndTutorial);
        }

        /// <summary>multi_endTutorial: the tutorial's reward (questions.txt: tutorial COINS) to a registered user.</summary>
        private static void EndTutorial(Request r)
        {
            var fields = r.User.Record?.Fields;
            if (fields == null) return;
            var coins = Game_Data.Read(DataFile(r.Zone)).Tutorial;
            fields["c"] = Json.Number(fields.GetValueOrDefault("c")) + coins;
            Log.Line(r.User + " ended the tutorial: " + coins + " coins");
        }

        public static string DataFile(Zone zone) => Path.Combine(Path.GetDirectoryName(Path.GetFullPath(zone.UsersFile)), "questions.txt");

        /// <summary>Seats a user who is about to join a game room (its game opens with its first user).</summary>
        public static void Seat(Zone zone, Room room, Session user)
        {
            if (room.Kind == "gameshow") return;
            if (!Games.TryGetValue(room, out var game)) Games[room] = game = new Game(zone, room);
            if (game._riders.Any(x => x.User == user)) return;
            var seat = Enumerable.Range(1, 4).First(s => game._riders.All(x => x.Seat != s || x.Out));
            game._riders.Add(new Rider { User = user, Seat = seat });
            game.Set("playersPos", game.Positions());
            if (game._countdown > 0 && game._riders.Count == 1) game.Set("CM", game._countdown.ToString());
        }

        /// <summary>A user left a game room (after exit, or without it); the last one closes its game.</summary>
        public static void Left(Room room, Session user)
        {
            if (!Games.TryGetValue(room, out var game)) return;
            var me = game._riders.FirstOrDefault(x => x.User == user && !x.Out);
            if (me != null) game.Leave(me);
            if (room.Users.Count > 0) return;
            game._phase = Phase.Over;
            Games.Remove(room);
        }

        private static void With(Request r, Action<Game, Rider> action)
        {
            foreach (var room in r.User.Rooms)
                if (Games.TryGetValue(room, out var game))
                {
                    var me = game._riders.FirstOrDefault(x => x.User == r.User && !x.Out);
                    if (me != null) action(game, me);
                    return;
                }
        }

        // ---- the intro ----

        private string Positions() => string.Join("|", Riding.Select(x => x.User.Id + "," + x.Seat));

        private void Set(string name, JsonNode value) => _zone.SetRoomVariables(_room, new JsonObject { [name] = value });

        private void Countdown()
        {
            if (_phase != Phase.Intro) return;
            _countdown--;
            Set("CM", _countdown.ToString());
            if (_countdown <= 0) Start();
            else After(1, Countdown);
        }

        private void SetTopic(Rider me, int topic)
        {
            if (me.Seat != 1 || _phase != Phase.Intro || topic < 1 || topic > 4) return;
            _topic = topic;
            Log.Line(_room + ": topic " + topic);
            Set("topic", topic.ToString());
        }

        private void Start()
        {
            if (_phase != Phase.Intro || Driver == null) return;
            _phase = Phase.Ready;
            var topic = London ? _level : _topic;
            _deck = new Queue<Question>(_data.Questions.Where(q => q.City == (London ? "london" : "york") && q.Topic == topic));
            Log.Line(_room + ": the game starts, " + (London ? "London level " : "New York topic ") + topic + ", " + _deck.Count + " questions");
            _room.Started = true;
            Lobby.RoomChanged(_zone, _room);
            Set("status", "start");
            Send("startIntro");
            Set("fuel", _fuel.ToString());
            Set("km", "0");
            After(_data.Times["ready"], Begin);
        }

        private void Ready(Rider me)
        {
            me.Ready = true;
            if (_phase == Phase.Ready && Riding.All(x => x.Ready)) Begin();
        }

        private void Begin()
        {
            if (_phase != Phase.Ready) return;
            Send("start");
            Granted(-1);
            NextTurn();
        }

        // ---- the rounds ----

        private void NextTurn()
        {
            if (_deck.Count == 0)
            {
                End(10);
                return;
            }
            _question = _deck.Dequeue();
            var rng = new Random(_question.Id);
            // A picture round keeps the right answer a1: the client shows a1 as right until 13 or 14 names it.
            _order = Enumerable.Range(0, _question.Answers.Length).OrderBy(i => _topic == 1 && !London ? 0 : rng.Next()).ToArray();
            foreach (var x in Riding) x.Answered = false;
            _extraTime = false;
            var turn = new JsonObject
            {
                ["q"] = _question.Text, ["i"] = _question.Id, ["l"] = London ? _level : 1, ["t"] = _question.Type,
                ["map"] = string.Join(",", _order.Select(i => i + 1)),
                ["can"] = Md5("ANSWER_HASH_SECRET" + (Array.IndexOf(_order, 0) + 1)),
            };
            for (int slot = 0; slot < _order.Length; slot++) turn["a" + (slot + 1)] = _question.Answers[_order[slot]];
            Send("PQ", new JsonObject { ["l"] = new JsonArray(new JsonObject { ["i"] = _question.Id }) });
            Send("turn", turn);
            Log.Line(_room + ": turn " + _question.Id);
            _phase = Phase.Turn;
            After(_data.Times["turn"], EndRound);
        }

        private static string Md5(string text) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();

        private void Answer(Rider me, JsonObject data)
        {
            if (_phase != Phase.Turn || me.Answered) return;
            var answers = _order.Select(i => _question.Answers[i]).ToList();
            var (index, stars) = data["num"] != null
                ? (Json.Number(data["num"]) - 1, 3)
                : Game_Data.Match((Json.Str(data, "a") ?? "").Split(','), answers);
            if (index < 0 || index >= answers.Count)
            {
                _zone.SendExtension(me.User, "status", new JsonObject { ["status"] = "13" });
                return;
            }
            me.Answered = true;
            me.Status = _order[index] == 0 ? 1 : -1;
            me.Stars = me.Status == 1 ? stars : 0;
            Log.Line(me.User + " answered " + answers[index] + (me.Status == 1 ? ", right, " + stars + " stars" : ", wrong"));
            // A picture round's 14 names the right answer (Picture_Mode_Manager.HighlightAnswer): a wrong
            // word there is 13, which keeps the right one (can) for the round's end.
            _zone.SendExtension(me.User, "status", me.Status == -1 && _topic == 1 && !London ? new JsonObject { ["status"] = "13" }
                : new JsonObject { ["status"] = "14", ["info"] = (index + 1).ToString(), ["d"] = stars.ToString() });
            if (Riding.All(x => x.Answered)) EndRound();
        }

        private void AnswerWait(Rider me)
        {
            if (_phase != Phase.Turn || _extraTime) return;
            _extraTime = true;
            _zone.SendExtension(me.User, "answerWait");
            After(4, EndRound);
        }

        private void EndRound()
        {
            if (_phase != Phase.Turn) return;
            _phase = Phase.Pause;
            var riding = Riding.ToList();
            var results = new JsonArray();
            foreach (var x in riding)
            {
                if (!x.Answered) x.Status = x.Stars = 0;
                x.Idle = x.Answered ? 0 : x.Idle + 1;
                x.Rounds++;
                x.StarsTotal += x.Stars;
                results.Add(new JsonObject { ["status"] = x.Status, ["userId"] = x.User.Id, ["stars"] = x.Stars });
            }
            var right = riding.Count(x => x.Status == 1);
            var message = new JsonObject { ["answers"] = results };
            if (right == riding.Count)
            {
                _streak++;
                var bonus = _data.Bonuses.FirstOrDefault(b => b.streak == _streak);
                if (bonus.streak > 0)
                {
                    message["strn"] = _streak;
                    message["strc"] = bonus.coins;
                    _bonus += bonus.coins;
                }
                else message["stra"] = _streak;
            }
            else if (_streak > 0)
            {
                message["strb"] = _streak;
                _streak = 0;
            }
            Send("results", message);
            Log.Line(_room + ": results " + message.ToJsonString(Json.Options));
            var km = _km;
            if (right > 0) Drive(_data.Km);
            else
            {
                _fuel--;
                Set("fuel", _fuel.ToString());
            }
            foreach (var x in riding.Where(x => x.Idle >= _data.Idle)) IdledOut(x);
            if (_phase == Phase.Over) return;
            if (_fuel <= 0) End(7);
            else if ((_roadblock = NextRoadblock(km)) != null) After(_data.Times["pause"], RoadblockInit);
            else After(_data.Times["pause"], NextTurn);
        }

        /// <summary>The cab drives on: km, the checkpoint it reached (its coins) and the upgrades it got.</summary>
        private void Drive(int distance)
        {
            var from = _km;
            _km += distance;
            Set("km", _km.ToString());
            var reached = _data.Checkpoints.Where(c => c.km > from && c.km <= _km).ToList();
            if (reached.Count > 0)
            {
                _coins = reached.Last().coins;
                Send("checkpoint", new JsonObject { ["num"] = _data.Checkpoints.IndexOf(reached.Last()) + 1, ["coins"] = _coins });
            }
            Granted(from);
        }

        private void Granted(int from)
        {
            foreach (var up in _data.Upgrades.Where(u => u.km > from && u.km <= Math.Max(_km, 0)))
            {
                _upgrades.Add(up.name);
                Set(up.name, true);
            }
        }

        private Question NextRoadblock(int from) =>
            _data.Roadblocks.Where(b => b.City == (London ? "london" : "york")).FirstOrDefault(b => b.Km > from && b.Km <= _km);

        private bool IsLast(Question roadblock) => roadblock == _data.Roadblocks.Last(b => b.City == roadblock.City);

        private void Upgrade(Rider me, string upgrade)
        {
            if (me.Seat != 1 || _phase != Phase.Turn || upgrade == null || !_upgrades.Remove(upgrade)) return;
            Log.Line(me.User + " used " + upgrade);
            if (upgrade == "up_5050")
            {
                var wrong = Enumerable.Range(0, _order.Length).Where(s => _order[s] != 0).OrderBy(s => Guid.NewGuid()).Take(Math.Min(2, _order.Length - 1));
                Send("up_5050", new JsonObject { ["removeAnswers"] = string.Join(",", wrong.OrderBy(s => s).Select(s => s + 1)) });
            }
            Send("msg", new JsonObject { ["id"] = "4", ["userName"] = me.User.Name, ["info"] = upgrade });
            if (upgrade == "up_fuel")
            {
                _fuel = Math.Min(_data.Fuel, _fuel + _data.FuelUp);
                Set("fuel", _fuel.ToString());
            }
            else if (upgrade == "up_nextQ") NextTurn();
        }

        // ---- roadblocks and the million ----

        private void RoadblockInit()
        {
            _phase = Phase.Roadblock;
            _retried = false;
            var answer = _roadblock.Answers[0];
            var message = new JsonObject
            {
                ["status"] = "init", ["id"] = _roadblock.Id, ["quiz"] = _roadblock.Text,
                ["a"] = Convert.ToBase64String(Encoding.UTF8.GetBytes(answer)),
            };
            if (_roadblock.Upgrade != null) message["upgrade"] = _roadblock.Upgrade;
            if (IsLast(_roadblock)) message["last"] = true;
            if (London)
            {
                message["spaceArr"] = string.Join(",", answer.Select((c, i) => c == ' ' ? i : -1).Where(i => i >= 0));
                message["answerLength"] = answer.Length;
            }
            Send("roadblock", message);
            Log.Line(_room + ": roadblock " + _roadblock.Id);
            After(_data.Times["pause"], RoadblockOpen);
        }

        private void RoadblockOpen()
        {
            if (_phase != Phase.Roadblock) return;
            Send("roadblock", new JsonObject { ["status"] = "d" });
            Log.Line(_room + ": roadblock open");
            After(_data.Times["roadblock"], () => End(8));
        }

        private void AnswerRoadblock(Rider me, string said)
        {
            if (me.Seat != 1 || _phase != Phase.Roadblock) return;
            var answer = _roadblock.Answers[0];
            var right = London
                ? Game_Data.Plain(said) == Game_Data.Plain(answer)
                : Game_Data.Match(said.Split(','), new[] { answer }).stars >= 2;
            Log.Line(me.User + " answered the roadblock " + said + (right ? ", right" : ", wrong"));
            var last = IsLast(_roadblock);
            if (right && last)
            {
                _coins = 1000000;
                Send("winPrize");
                End(6);
            }
            else if (right)
            {
                if (_topic == 1 && !London) Status("16", answer);
                Status("answerRoadblockCorrect");
                if (_roadblock.Upgrade != null && _upgrades.Add(_roadblock.Upgrade)) Set(_roadblock.Upgrade, true);
                _phase = Phase.Pause;
                After(_data.Times["pause"], NextTurn);
            }
            else if (!_retried && !London)
            {
                _retried = true;
                Status("15", "1");
            }
            else
            {
                // The last try failed: the game ends (New York shows why first; London shows it on 5).
                if (!London) Status(last ? "15" : "answerRoadblockIncorrect", last ? "2" : _roadblock.Answers.ElementAtOrDefault(1));
                End(5);
            }
        }

        // ---- leaving and the end ----

        private void IdledOut(Rider x)
        {
            Log.Line(x.User + " idled out");
            _zone.SendExtension(x.User, "status", new JsonObject { ["status"] = "endGame", ["info"] = "1" });
            Send("msg", new JsonObject { ["id"] = "1", ["userName"] = x.User.Name }, x);
            Out(x);
        }

        private void Leave(Rider me)
        {
            Log.Line(me.User + " leaves the game");
            if (_phase == Phase.Intro)
            {
                me.Out = true;
                if (me.Seat == 1)
                {
                    _phase = Phase.Over;
                    Set("status", "endedLobby");
                    Send("status", new JsonObject { ["status"] = "endedLobby" }, me);
                }
                Set("playersPos", Positions());
                return;
            }
            if (_phase != Phase.Over && me.Seat != 1) Send("msg", new JsonObject { ["id"] = "2", ["userName"] = me.User.Name }, me);
            Out(me);
        }

        /// <summary>
        /// A rider's game ends (its summary, unless the game's end gave it); a new driver takes the
        /// wheel; the last one out ends the game.
        /// </summary>
        private void Out(Rider x)
        {
            x.Out = true;
            if (_phase != Phase.Over) _zone.SendExtension(x.User, "sum", Summary(x));
            if (x.Seat == 1 && Riding.Any())
            {
                var next = Riding.First();
                next.Seat = 1;
                Send("msg", new JsonObject { ["id"] = "12", ["userName"] = x.User.Name, ["info"] = next.User.Name });
            }
            if (Riding.Any()) Set("playersPos", Positions());
            else if (_phase != Phase.Over)
            {
                _phase = Phase.Over;
                Set("status", "ended");
            }
        }

        private void End(int code)
        {
            Log.Line(_room + ": the game ends (" + code + ")");
            _phase = Phase.Over;
            if (code != 6) Send("status", new JsonObject { ["status"] = "endGame", ["info"] = code.ToString() });
            foreach (var x in Riding) _zone.SendExtension(x.User, "sum", Summary(x));
            Set("status", "ended");
        }

        private JsonObject Summary(Rider x)
        {
            var fields = x.User.Record?.Fields;
            var highscore = Json.Number(fields?.GetValueOrDefault("hs"));
            var sum = new JsonObject
            {
                ["c"] = _coins, ["st"] = x.StarsTotal, ["sa"] = x.Rounds == 0 ? 0 : Math.Min(3, x.StarsTotal / x.Rounds),
                ["m"] = 1, ["b"] = _bonus, ["hs"] = highscore, ["mc"] = 0,
            };
            if (fields != null)
            {
                fields["c"] = Json.Number(fields.GetValueOrDefault("c")) + _coins + _bonus;
                fields["hs"] = Math.Max(highscore, x.StarsTotal);
                var free = London ? "gll" : "gln";
                if (fields.ContainsKey(free)) sum["f"] = Json.Number(fields[free]);
            }
            return sum;
        }

        // ---- sending and the clock ----

        private void Status(string status, string info = null)
        {
            var message = new JsonObject { ["status"] = status };
            if (info != null) message["info"] = info;
            Send("status", message);
        }

        /// <summary>An extension response to every rider still in the game (but one).</summary>
        private void Send(string cmd, JsonObject data = null, Rider but = null)
        {
            foreach (var x in Riding.Where(x => x != but && _room.Users.Contains(x.User)))
                _zone.SendExtension(x.User, cmd, (JsonObject)data?.DeepClone());
        }

        /// <summary>Runs the step after so many real seconds, unless another step was set meanwhile.</summary>
        private void After(double seconds, Action step)
        {
            var generation = ++_timerGeneration;
            _timer?.Dispose();
            _timer = new Timer(_ =>
            {
                lock (_zone.Sync)
                    if (generation == _timerGeneration && _phase != Phase.Over) step();
            }, null, TimeSpan.FromSeconds(seconds), Timeout.InfiniteTimeSpan);
        }
    }
}
