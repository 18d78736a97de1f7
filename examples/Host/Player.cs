using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Plays the player's and the device's part: runs the engine's frames at 60 a second and turns commands into
    /// input (swipes, taps, button clicks), native answers (and what the Java side answers to a query), pause and quit.
    /// </summary>
    public class Player
    {
        public const float FrameTime = 1f / 60f;

        /// <summary>When set, frames are paced to the wall clock, as on a device; otherwise they run at once.</summary>
        public bool Realtime;

        readonly Stopwatch clock = Stopwatch.StartNew();
        double nextFrame;

        public Action<string> Output = Console.WriteLine;

        public void Frames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                if (Realtime)
                {
                    nextFrame = Math.Max(nextFrame + FrameTime, clock.Elapsed.TotalSeconds - FrameTime);
                    var ahead = nextFrame - clock.Elapsed.TotalSeconds;
                    if (ahead > 0) Thread.Sleep(TimeSpan.FromSeconds(ahead));
                }
                Engine.Step(FrameTime);
            }
        }

        public void Wait(float seconds) => Frames((int)Math.Round(seconds / FrameTime));

        /// <summary>A touch in the middle of the screen that drags up (and to a side) and lets go.</summary>
        public void Swipe(float sideways = 0)
        {
            var start = new Vector2(Scene.Width / 2f, Scene.Height * 0.4f);
            Input.Press(start);
            Frames(1);
            for (int i = 1; i <= 5; i++)
            {
                Input.Move(start + new Vector2(sideways * i / 5, 40 * i));
                Frames(1);
            }
            Input.Release();
            Frames(1);
        }

        /// <summary>A touch that moves up too little to send the bill.</summary>
        public void ShortSwipe()
        {
            var start = new Vector2(Scene.Width / 2f, Scene.Height * 0.4f);
            Input.Press(start);
            Frames(1);
            Input.Move(start + new Vector2(0, 20));
            Frames(1);
            Input.Release();
            Frames(1);
        }

        public void Tap()
        {
            Input.Press(new Vector2(Scene.Width / 2f, Scene.Height * 0.4f));
            Input.Release();
            Frames(2);
        }

        /// <summary>Clicks the active button with this object name (or ending in this path); false when there is none.</summary>
        public bool Click(string name)
        {
            var button = UnityEngine.Object.FindObjectsOfType<Button>()
                .FirstOrDefault(b => b.name == name || b.transform.path.EndsWith("/" + name));
            if (button == null)
            {
                Output("no active button named " + name);
                return false;
            }
            button.Click();
            Frames(2);
            return true;
        }

        /// <summary>UnitySendMessage: a native plugin's answer to a method of the named object.</summary>
        public void Send(string objectName, string method, string text)
        {
            if (!Engine.UnitySendMessage(objectName, method, text))
                Output("no object named " + objectName);
            Frames(1);
        }

        public void Pause()
        {
            Engine.Pause(true);
            Frames(1);
        }

        public void Resume()
        {
            Engine.Pause(false);
            Frames(1);
        }

        /// <summary>Every active Text and TextMesh with its path.</summary>
        public string Screen()
        {
            var texts = UnityEngine.Object.FindObjectsOfType<Text>().Where(t => !string.IsNullOrEmpty(t.text)).Select(t => t.transform.path + ": " + t.text)
                .Concat(UnityEngine.Object.FindObjectsOfType<TextMesh>().Where(t => !string.IsNullOrEmpty(t.text)).Select(t => t.transform.path + ": " + t.text));
            return string.Join("\n", texts);
        }

        /// <summary>
        /// The window manager's active children from bottom to top: each window shown or only active, and whether the
        /// dark backdrop is on.
        /// </summary>
        public string Windows()
        {
            var manager = UnityEngine.Object.FindObjectOfType<WindowManager>();
            if (manager == null) return "no window manager";
            var layers = Enumerable.Range(0, manager.transform.childCount).Select(manager.transform.GetChild).Where(c => c.gameObject.activeSelf).Select(c =>
            {
                var window = c.GetComponent<WindowBase>();
                if (window != null) return c.name + (window.isShown ? " (shown)" : " (active, not shown)");
                var image = c.GetComponent<Image>();
                return c.name + (image != null && image.enabled ? " (on)" : " (off)");
            });
            return string.Join(" < ", layers);
        }

        /// An active object (by name or the end of its path): where it sits, its size and scale, its components'
        /// public values and its children's places.
        /// </summary>
        public string Inspect(string name)
        {
            var t = UnityEngine.Object.FindObjectsOfType<Transform>().FirstOrDefault(x => x.name == name || x.path.EndsWith("/" + name));
            if (t == null) return "no active object named " + name;
            var lines = new List<string> { t.path + ": position " + V(t.localPosition) + " scale " + V(t.localScale) + (t is RectTransform r ? " size " + V(r.sizeDelta) : "") };
            foreach (var c in t.GetComponents<Component>().Where(c => !(c is Transform)))
            {
                var values = c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance)
                    .Where(f => f.FieldType.IsPrimitive || f.FieldType.IsEnum || f.FieldType == typeof(string) || f.FieldType == typeof(Color))
                    .Select(f => f.Name + "=" + f.GetValue(c));
                lines.Add("  " + c.GetType().Name + " " + string.Join(" ", values));
            }
            if (t.childCount > 0)
                lines.Add("  children: " + string.Join(", ", t.Cast<Transform>().Select(c => c.name + " " + V(c.localPosition))));
            return string.Join("\n", lines);
        }

        static string V(Vector3 v) => string.Format(CultureInfo.InvariantCulture, "({0:0.###}, {1:0.###})", v.x, v.y);

        /// <summary>Runs one command line; false when the command quits the game.</summary>
        public bool Run(string line)
        {
            var parts = line.Trim().Split(new[] { ' ' }, 4, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0 || parts[0].StartsWith("#")) return true;
            switch (parts[0])
            {
                case "wait":
                    Wait(parts.Length > 1 ? float.Parse(parts[1], CultureInfo.InvariantCulture) : 1);
                    break;
                case "swipe":
                    Swipe(parts.Length > 1 ? (parts[1] == "left" ? -120 : parts[1] == "right" ? 120 : 0) : 0);
                    break;
                case "short-swipe":
                    ShortSwipe();
                    break;
                case "tap":
                    Tap();
                    break;
                case "click":
                    if (parts.Length > 1) Click(string.Join(" ", parts.Skip(1)));
                    break;
                case "send":
                    if (parts.Length > 3) Send(parts[1], parts[2], parts[3]);
                    break;
                case "java":
                    if (parts.Length > 2 && bool.TryParse(parts[2], out var answer)) AndroidJavaClass.SetAnswer(parts[1], answer);
                    else Output("usage: java METHOD true|false");
                    break;
                case "pause":
                    Pause();
                    break;
                case "resume":
                    Resume();
                    break;
                case "network":
                    Application.internetReachability = parts.Length > 1 && parts[1] == "off"
                        ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;
                    break;
                case "windows":
                    Output("windows: " + Windows());
                    break;
                case "inspect":
                    if (parts.Length > 1) Output(Inspect(string.Join(" ", parts.Skip(1))));
                    break;
                case "screen":
                    Output("--- screen ---\n" + Screen() + "\n--------------");
                    break;
                case "quit":
                    Engine.Quit();
                    return false;
                default:
                    Output("unknown command: " + line);
                    break;
            }
            return true;
        }
    }
}
