// Stand-in for the player's screen and input (the host's part): commands read one a line from standard
// input or a script file, each run on the main thread between frames.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine.EventSystems;

namespace UnityEngine.Host
{
    /// <summary>What `show` prints of a component (its text, input, toggle or image).</summary>
    internal interface IHostDescribe { string Describe(); }
    /// <summary>The target of `type`: sets the text, then raises the field's events.</summary>
    internal interface IHostTypeTarget { void Type(string text); }
    /// <summary>The target of `toggle`.</summary>
    internal interface IHostToggleTarget { void SetOn(bool on); }
    /// <summary>The target of `select`.</summary>
    internal interface IHostSelectTarget { void Select(string value); }

    internal sealed class CommandInput
    {
        readonly BlockingCollection<string> lines = new BlockingCollection<string>();
        readonly Thread reader;
        float waitUntil;
        volatile bool stopped;

        public CommandInput(TextReader source)
        {
            reader = new Thread(() =>
            {
                try
                {
                    string line;
                    while (!stopped && (line = source.ReadLine()) != null) lines.Add(line);
                }
                catch (Exception) { }
                lines.CompleteAdding();
            }) { IsBackground = true, Name = "command input" };
            reader.Start();
        }

        public void Stop() => stopped = true;

        /// <summary>Runs the next command unless a `wait` is still running; the end of the input quits.</summary>
        public void RunDue()
        {
            while (Time.realtimeSinceStartup >= waitUntil)
            {
                if (!lines.TryTake(out var line))
                {
                    if (lines.IsCompleted) Engine.Quit();
                    return;
                }
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                Console.Out.WriteLine("> " + line);
                try { Execute(line); }
                catch (Exception e) { Debug.LogException(e); }
                return;
            }
        }

        void Execute(string line)
        {
            var space = line.IndexOf(' ');
            var verb = space < 0 ? line : line.Substring(0, space);
            var rest = space < 0 ? "" : line.Substring(space + 1).Trim();
            switch (verb)
            {
                case "click": Click(rest); break;
                case "type": WithTarget(rest, true, (go, text) => Each<IHostTypeTarget>(go, "type", t => t.Type(text))); break;
                case "toggle": WithTarget(rest, false, (go, v) => Each<IHostToggleTarget>(go, "toggle", t => t.SetOn(v == "on" || v == "true" || v == "1"))); break;
                case "select": WithTarget(rest, false, (go, v) => Each<IHostSelectTarget>(go, "select", t => t.Select(v))); break;
                case "key":
                    if (Enum.TryParse<KeyCode>(rest, true, out var key)) Input.Press(key);
                    else Console.Out.WriteLine("key: unknown key " + rest);
                    break;
                case "show": Show(rest); break;
                case "scene": Console.Out.WriteLine("scene: " + Engine.ActiveScene.Name); break;
                case "wait": waitUntil = Time.realtimeSinceStartup + float.Parse(rest, CultureInfo.InvariantCulture); break;
                case "quit": Application.Quit(); break;
                default: Console.Out.WriteLine("unknown command: " + verb); break;
            }
        }

        static GameObject Find(string path, string verb)
        {
            var go = Engine.FindByPath(path, false);
            if (go == null) Console.Out.WriteLine($"{verb}: {path} not found");
            return go;
        }

        static void WithTarget(string rest, bool textMayHaveSpaces, Action<GameObject, string> act)
        {
            var space = rest.IndexOf(' ');
            var path = space < 0 ? rest : rest.Substring(0, space);
            var arg = space < 0 ? "" : rest.Substring(space + 1);
            var go = Find(path, "target");
            if (go != null) act(go, arg);
        }

        static void Each<T>(GameObject go, string verb, Action<T> act)
        {
            var targets = go.GetComponents<T>();
            if (targets.Length == 0) Console.Out.WriteLine($"{verb}: {go.name} has nothing to {verb}");
            foreach (var t in targets) act(t);
        }

        static void Click(string path)
        {
            var go = Find(path, "click");
            if (go == null) return;
            // A click reaches the named object directly: pointer down, up and click each run up
            // its hierarchy, with no raycast from a screen position. In Unity the input module
            // finds the object by raycasting from the pointer, so objects covering it and
            // CanvasGroup.blocksRaycasts have no effect here.
            var data = new PointerEventData(EventSystem.current) { pointerPress = go, pointerClick = go, pointerEnter = go };
            var any = ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerDownHandler) != null;
            any |= ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerUpHandler) != null;
            any |= ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerClickHandler) != null;
            if (!any) Console.Out.WriteLine($"click: {path} takes no click");
        }

        static void Show(string path)
        {
            var text = new StringBuilder();
            if (path.Length > 0)
            {
                var go = Find(path, "show");
                if (go == null) return;
                Describe(go, 0, text);
            }
            else
                foreach (var scene in Engine.LoadedScenes())
                    foreach (var root in scene.Roots.ToList())
                        if (!root.destroyed && root.activeInHierarchy) Describe(root, 0, text);
            Console.Out.Write(text.ToString());
        }

        static void Describe(GameObject go, int depth, StringBuilder text)
        {
            text.Append(' ', depth * 2).Append(go.name);
            foreach (var d in go.GetComponents<IHostDescribe>())
            {
                if (d is Behaviour b && !b.enabled) continue;
                var s = d.Describe();
                if (!string.IsNullOrEmpty(s)) text.Append("  ").Append(s);
            }
            text.AppendLine();
            foreach (Transform child in go.transform)
                if (!child.destroyed && child.gameObject.activeSelf) Describe(child.gameObject, depth + 1, text);
        }
    }
}
