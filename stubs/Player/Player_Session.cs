// Stand-in for the engine's player: builds the boot scene, runs frames in simulated time and carries
// out typed commands (click, type, call, say, key, wait, show, quit) as a person or the editor would.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Player
{
    public class Player_Session
    {
        public static readonly string[] Scenes = { "boot", "splash", "login", "l", "Trivia_Intro" };

        private readonly TextWriter _out;

        public Player_Session(TextWriter output)
        {
            _out = output;
        }

        /// <summary>
        /// Settings: --data DIR (PlayerPrefs and saved files), --dev (a development build),
        /// --platform NAME (RuntimePlatform), --scenes DIR (the scene lists), --assets DIR (StreamingAssets),
        /// --web HOST:PORT (where web requests go: the server stand-in; none, no network),
        /// --verbose (every log line, and the stack of each exception).
        /// </summary>
        public void Start(IEnumerable<string> settings)
        {
            var args = settings.ToList();
            string Value(string name, string fallback)
            {
                var i = args.IndexOf(name);
                return i >= 0 && i + 1 < args.Count ? args[i + 1] : fallback;
            }
            bool verbose = args.Contains("--verbose");
            Engine_Loop.Reset();
            SmartFoxClientAPI.SmartFoxClient.CloseAll();
            Engine_Settings.DataFolder = Path.GetFullPath(Value("--data", Path.Combine(Path.GetTempPath(), "player-data")));
            Engine_Settings.DevelopmentBuild = args.Contains("--dev");
            Engine_Settings.Platform = Enum.Parse<RuntimePlatform>(Value("--platform", "Android"));
            var web = Value("--web", null)?.Split(':');
            Engine_Settings.WebHost = web?[0];
            Engine_Settings.WebPort = web?.Length > 1 ? int.Parse(web[1]) : 80;
            // A script's own System.Net requests (past the engine) have no network: their proxy takes no connection.
            System.Net.WebRequest.DefaultWebProxy = new System.Net.WebProxy("http://127.0.0.1:0");
            Engine_Settings.Say = line => _out.WriteLine(line);
            _quit = false;
            Application.quitting += () => _quit = true;
            PlayerPrefs.Reload();
            Application.Console_Log = (message, type) =>
            {
                if (verbose || type == LogType.Error || type == LogType.Exception || type == LogType.Assert)
                    _out.WriteLine("[" + type.ToString().ToLowerInvariant() + "] " + message);
            };
            if (verbose)
                Application.logMessageReceived += (message, stack, type) => { if (type == LogType.Exception) _out.WriteLine(stack); };
            Engine_Settings.StreamingAssets = Value("--assets", Path.Combine(AppContext.BaseDirectory, "StreamingAssets"));
            Scene_List.Folder = Value("--scenes", Path.Combine(AppContext.BaseDirectory, "Scenes"));
            Scene_List.BuildOrder = Scenes.ToList();
            // The game's scripts are looked up by name, so their assembly must be loaded.
            typeof(Assets.Code.UI.Startpoint).Assembly.GetTypes();
            SceneManager.LoadScene("boot");
        }

        private bool _quit;

        /// <summary>Carries out one command line; false once the command was quit or the game quit (Application.Quit).</summary>
        public bool Execute(string line)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) return true;
            var space = line.IndexOf(' ');
            var verb = space < 0 ? line : line.Substring(0, space);
            var rest = space < 0 ? "" : line.Substring(space + 1).Trim();
            try
            {
                switch (verb)
                {
                    case "quit": return false;
                    case "wait": Engine_Loop.Run(float.Parse(rest, CultureInfo.InvariantCulture)); break;
                    case "show": _out.Write(Show()); break;
                    case "click": Click(rest); break;
                    case "type": TypeInto(rest); break;
                    case "call": Call(rest); break;
                    case "say": Engine_Settings.Heard.Enqueue(rest); break;
                    case "key": Key(rest); break;
                    default: _out.WriteLine("unknown command: " + verb); break;
                }
            }
            catch (Exception ex)
            {
                _out.WriteLine("! " + (ex is TargetInvocationException t ? t.InnerException : ex).Message);
            }
            return !_quit;
        }

        /// <summary>
        /// An active object (or any, if asked) by its path from a root or from any object along the
        /// way; NAME#N in the path is the N-th (from 0, in their order) of the objects of that name
        /// there, such as the clones of one prefab in a list.
        /// </summary>
        public static GameObject Find(string path, bool inactive = false)
        {
            var live = new HashSet<GameObject>(Engine_Loop.LiveObjects().Where(g => inactive || g.activeInHierarchy));
            List<GameObject> matches = null;
            foreach (var segment in path.Split('/'))
            {
                var hash = segment.LastIndexOf('#');
                var index = -1;
                var name = hash > 0 && int.TryParse(segment.Substring(hash + 1), out index) ? segment.Substring(0, hash) : segment;
                if (hash <= 0 || name == segment) index = -1;
                matches = matches == null
                    ? live.Where(g => g.name == name).OrderBy(g => g.transform.parent == null ? 0 : 1).ToList()
                    : matches.SelectMany(m => m.transform.Cast<Transform>().Select(t => t.gameObject)).Where(g => g.name == name && live.Contains(g)).ToList();
                if (index >= 0) matches = matches.Skip(index).Take(1).ToList();
            }
            return matches?.FirstOrDefault() ?? throw new InvalidOperationException("no active object " + path);
        }

        /// <summary>A Button's onClick or a pointer click on the object at PATH, else the OnGUI button of that label.</summary>
        private static void Click(string path)
        {
            GameObject target;
            Input.Pressed();
            try { target = Find(path); }
            catch (InvalidOperationException) when (GUILayout.Press(path)) { return; }
            // A pointer pressed on a selectable selects it first, as in the engine.
            foreach (var s in target.GetComponents<UnityEngine.UI.Selectable>())
                if (s.interactable) s.Select();
            // A pointer's click: down, up, then the click itself, to every handler on the object (a
            // Button's click presses it); an object with none that can be pressed is pressed.
            var data = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current);
            var down = target.GetComponents<UnityEngine.EventSystems.IPointerDownHandler>();
            var up = target.GetComponents<UnityEngine.EventSystems.IPointerUpHandler>();
            var handlers = target.GetComponents<UnityEngine.EventSystems.IPointerClickHandler>();
            if (down.Length + up.Length + handlers.Length == 0)
            {
                foreach (var c in target.GetComponents<Component>())
                {
                    var press = c.GetType().GetMethod("Press", System.Type.EmptyTypes);
                    if (press != null) { press.Invoke(c, null); return; }
                }
                throw new InvalidOperationException(path + " takes no click");
            }
            foreach (var h in down) h.OnPointerDown(data);
            foreach (var h in up) h.OnPointerUp(data);
            foreach (var h in handlers) h.OnPointerClick(data);
        }

        private static void TypeInto(string rest)
        {
            var space = rest.IndexOf(' ');
            var path = space < 0 ? rest : rest.Substring(0, space);
            var text = space < 0 ? "" : rest.Substring(space + 1);
            var target = Find(path);
            Input.Pressed();
            var field = target.GetComponents<Component>().FirstOrDefault(c => c.GetType().GetProperty("text") != null && c.GetType().GetProperty("onEndEdit") != null)
                ?? throw new InvalidOperationException(path + " is no input field");
            field.GetType().GetProperty("text").SetValue(field, text);
            var endEdit = field.GetType().GetProperty("onEndEdit").GetValue(field);
            endEdit.GetType().GetMethod("Invoke", new[] { typeof(string) }).Invoke(endEdit, new object[] { text });
        }

        /// <summary>NAME (a KeyCode): down in the next frame, up in the frame after; NAME down, NAME up: held until let go.</summary>
        private static void Key(string rest)
        {
            var parts = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            var state = parts.Length > 1 ? parts[1] : "";
            Input.Key(Enum.Parse<KeyCode>(parts[0]), state != "up", state != "down");
        }

        /// <summary>[PATH] Type.Method ARGS: on the component of the object at PATH (hidden or not), else on the first live one.</summary>
        private static void Call(string rest)
        {
            var parts = rest.Split(' ', 2);
            GameObject at = null;
            if (parts[0].Contains('/') || !parts[0].Contains('.'))
            {
                // As a button wired in the editor, a path reaches an object that is hidden.
                at = Find(parts[0], true);
                parts = parts.Length > 1 ? parts[1].Split(' ', 2) : throw new InvalidOperationException("no method after " + parts[0]);
            }
            var dot = parts[0].LastIndexOf('.');
            var type = Scene_List.FindType(parts[0].Substring(0, dot)) ?? throw new InvalidOperationException("no type " + parts[0]);
            var name = parts[0].Substring(dot + 1);
            var args = parts.Length > 1 ? parts[1].Split(' ', StringSplitOptions.RemoveEmptyEntries) : new string[0];
            var target = (at != null ? at.GetComponent(type) : UnityEngine.Object.FindObjectOfType(type)) ?? throw new InvalidOperationException("no live " + type.Name);
            var method = type.GetMethods(BindingFlags.Instance | BindingFlags.Public)
                .FirstOrDefault(m => m.Name == name && m.GetParameters().Count(p => !p.IsOptional) <= args.Length && m.GetParameters().Length >= args.Length)
                ?? throw new InvalidOperationException("no public method " + parts[0]);
            var ps = method.GetParameters();
            var values = ps.Select((p, i) => i < args.Length ? Convert(p.ParameterType, args[i]) : p.DefaultValue).ToArray();
            method.Invoke(target, values);
        }

        private static object Convert(System.Type type, string value) =>
            type.IsEnum ? Enum.Parse(type, value) : System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);

        /// <summary>The scene, the open prompts and every visible text, and what OnGUI laid out.</summary>
        public static string Show()
        {
            var sb = new StringBuilder();
            sb.AppendLine($"scene: {SceneManager.GetActiveScene().name}  time: {Time.time.ToString("F2", CultureInfo.InvariantCulture)}");
            foreach (var root in Engine_Loop.Roots()) ShowTree(root.transform, 1, sb);
            var prompts = Engine_Loop.LiveObjects().Where(g => g.activeInHierarchy)
                .SelectMany(g => g.GetComponents<MonoBehaviour>())
                .Where(c => c.GetType().Name.Contains("Prompt") || c.GetType().Name.Contains("Popup"))
                .Select(c => c.GetType().Name).ToList();
            sb.AppendLine("prompts: " + (prompts.Count == 0 ? "none" : string.Join(", ", prompts)));
            if (GUILayout.Drawn.Count > 0) sb.AppendLine("gui: " + string.Join(" | ", GUILayout.Drawn));
            return sb.ToString();
        }

        private static void ShowTree(Transform t, int depth, StringBuilder sb)
        {
            if (!t.gameObject.activeInHierarchy) return;
            var parts = new List<string>();
            foreach (var c in t.gameObject.GetComponents<Component>().Skip(1))
            {
                var type = c.GetType();
                var text = type.GetProperty("text", typeof(string));
                var fill = type.GetProperty("fillAmount");
                var on = type.GetProperty("isOn");
                if (text != null) parts.Add($"{type.Name} \"{text.GetValue(c)}\"");
                else if (fill != null) parts.Add($"{type.Name} fill={((float)fill.GetValue(c)).ToString("F2", CultureInfo.InvariantCulture)}");
                else if (on != null) parts.Add($"{type.Name} {((bool)on.GetValue(c) ? "on" : "off")}");
                else parts.Add(type.Name);
            }
            sb.AppendLine(new string(' ', depth * 2) + t.gameObject.name + (parts.Count > 0 ? "  [" + string.Join(", ", parts) + "]" : ""));
            foreach (Transform child in t) ShowTree(child, depth + 1, sb);
        }
    }
}
