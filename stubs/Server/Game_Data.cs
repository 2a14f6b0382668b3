// Part of the game's server stand-in (see Program.cs): the game's data file, Data/questions.txt, read
// when a game room opens (so a changed file counts from the next room on), and how an answer is
// judged against a question. The file's lines (# starts a comment):
//   time NAME SECONDS      intro, ready, turn, pause, roadblock: the server's timers, in real seconds
//   fuel N | idle N | km N | fuelup N | tutorial N     the cab's numbers, the tutorial's coins
//   upgrade KM NAME        an upgrade the cab gets when it has driven KM (0: with the first turn)
//   checkpoint KM COINS    a station and the coins the cab has collected when it gets there
//   bonus STREAK COINS     the team bonus for so many right rounds in a row
//   q CITY TOPIC ID [TYPE] | QUESTION | RIGHT ANSWER | OTHER ANSWERS...
//   roadblock CITY KM ID | QUESTION | ANSWER | HINT [| UPGRADE]      the last one is the million
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace Server_Stand_In
{
    public sealed class Question
    {
        public string City;
        public int Topic, Id, Type, Km;
        public string Text;
        /// <summary>The answers as the file gives them: the right one first (a roadblock's hint second).</summary>
        public string[] Answers;
        public string Upgrade;
    }

    public sealed class Game_Data
    {
        public readonly Dictionary<string, double> Times = new Dictionary<string, double>
        {
            ["intro"] = 60, ["ready"] = 3, ["turn"] = 20, ["pause"] = 3, ["roadblock"] = 30
        };
        public int Fuel = 6, Idle = 3, Km = 30, FuelUp = 2, Tutorial;
        public readonly List<(int km, string name)> Upgrades = new List<(int, string)>();
        public readonly List<(int km, int coins)> Checkpoints = new List<(int, int)>();
        public readonly List<(int streak, int coins)> Bonuses = new List<(int, int)>();
        public readonly List<Question> Questions = new List<Question>();
        public readonly List<Question> Roadblocks = new List<Question>();

        public static Game_Data Read(string path)
        {
            var data = new Game_Data();
            if (!File.Exists(path)) return data;
            foreach (var raw in File.ReadAllLines(path))
            {
                var line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#", StringComparison.Ordinal)) continue;
                var parts = line.Split('|').Select(p => p.Trim()).ToArray();
                var w = parts[0].Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                int N(int i) => int.Parse(w[i], CultureInfo.InvariantCulture);
                switch (w[0])
                {
                    case "time": data.Times[w[1]] = double.Parse(w[2], CultureInfo.InvariantCulture); break;
                    case "fuel": data.Fuel = N(1); break;
                    case "idle": data.Idle = N(1); break;
                    case "km": data.Km = N(1); break;
                    case "fuelup": data.FuelUp = N(1); break;
                    case "tutorial": data.Tutorial = N(1); break;
                    case "upgrade": data.Upgrades.Add((N(1), w[2])); break;
                    case "checkpoint": data.Checkpoints.Add((N(1), N(2))); break;
                    case "bonus": data.Bonuses.Add((N(1), N(2))); break;
                    case "q":
                        data.Questions.Add(new Question
                        {
                            City = w[1], Topic = N(2), Id = N(3), Type = w.Length > 4 ? N(4) : 0, Text = parts[1], Answers = parts.Skip(2).ToArray()
                        });
                        break;
                    case "roadblock":
                        data.Roadblocks.Add(new Question
                        {
                            City = w[1], Km = N(2), Id = N(3), Text = parts[1], Answers = parts.Skip(2).Take(2).ToArray(), Upgrade = parts.Length > 4 ? parts[4] : null
                        });
                        break;
                    default: throw new FormatException(path + ": unknown line: " + line);
                }
            }
            return data;
        }

        /// <summary>
        /// The best match of what was said (words, the first one what was heard) among the answers:
        /// the answer's index and its stars (3 said exactly, 2 at least three quarters alike, 1 more
        /// than half alike); (-1, 0) when nothing is that close.
        /// </summary>
        public static (int index, int stars) Match(IEnumerable<string> words, IList<string> answers)
        {
            var best = (index: -1, stars: 0, likeness: 0.0);
            foreach (var word in words.Select(Plain).Where(x => x.Length > 0))
                for (int i = 0; i < answers.Count; i++)
                {
                    var answer = Plain(answers[i]);
                    var likeness = word == answer ? 1.0 : Likeness(word, answer);
                    var stars = likeness == 1.0 ? 3 : likeness >= 0.75 ? 2 : likeness > 0.5 ? 1 : 0;
                    if (stars > 0 && likeness > best.likeness) best = (i, stars, likeness);
                }
            return (best.index, best.stars);
        }

        /// <summary>Lower case, letters and digits only.</summary>
        public static string Plain(string text) => Regex.Replace(text.ToLowerInvariant(), "[^\\p{L}0-9]+", "");

        /// <summary>One less the edit distance over the longer length.</summary>
        private static double Likeness(string a, string b)
        {
            var row = Enumerable.Range(0, b.Length + 1).ToArray();
            for (int i = 1; i <= a.Length; i++)
            {
                var diagonal = row[0];
                row[0] = i;
                for (int j = 1; j <= b.Length; j++)
                {
                    var up = row[j];
                    row[j] = Math.Min(Math.Min(row[j] + 1, row[j - 1] + 1), diagonal + (a[i - 1] == b[j - 1] ? 0 : 1));
                    diagonal = up;
                }
            }
            return 1.0 - (double)row[b.Length] / Math.Max(a.Length, b.Length);
        }
    }
}
