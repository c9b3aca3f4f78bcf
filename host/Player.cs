using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
    // What a player does through the engine: taps NGUI buttons, touches world objects, waits, presses back, looks.
    public class Player
    {
        public const float FrameTime = 0.1f;

        public void Start(string scene = "Splash")
        {
            SceneManager.LoadScene(scene);
            EngineRuntime.Step(FrameTime);
        }

        public string Run(string line)
        {
            var parts = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            var args = parts.Skip(1).ToArray();
            switch (parts[0])
            {
                case "tap": Tap(args[0], args[1], args.Skip(2).ToArray()); return null;
                case "click": Click(string.Join(" ", args)); return null;
                case "wait": Wait(float.Parse(args[0], CultureInfo.InvariantCulture)); return null;
                case "back": Back(); return null;
                case "show": return Show();
                case "quit": EngineRuntime.Quit(); return null;
            }
            throw new ArgumentException("unknown command " + parts[0]);
        }

        public void Wait(float seconds)
        {
            for (var t = 0f; t < seconds - 1e-4f && !EngineRuntime.HasQuit; t += FrameTime)
                EngineRuntime.Step(FrameTime);
        }

        public void Back()
        {
            EngineRuntime.PressEscape();
            EngineRuntime.Step(FrameTime);
        }

        public static T Find<T>() where T : Component
        {
            return EngineRuntime.AllObjects.Where(o => o.activeInHierarchy)
                .Select(o => o.GetComponent<T>()).FirstOrDefault(c => c != null && IsOn(c));
        }

        static bool IsOn(Component c)
        {
            var b = c as Behaviour;
            return b == null || b.enabled;
        }

        public static GameObject FindObject(string name)
        {
            return EngineRuntime.AllObjects.FirstOrDefault(o => o.activeInHierarchy && o.name == name)
                ?? EngineRuntime.AllObjects.FirstOrDefault(o => o.name == name);
        }

        public object Tap(string typeName, string methodName, params string[] args)
        {
            var target = EngineRuntime.AllObjects.Where(o => o.activeInHierarchy)
                .SelectMany(o => o.GetComponents<Component>())
                .FirstOrDefault(c => c != null && c.GetType().Name == typeName && IsOn(c));
            if (target == null) throw new ArgumentException("no active " + typeName);
            var method = target.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == args.Length);
            if (method == null) throw new ArgumentException(typeName + " has no " + methodName + " taking " + args.Length);
            var values = method.GetParameters().Select((p, i) => Convert(args[i], p.ParameterType)).ToArray();
            var result = method.Invoke(target, values);
            EngineRuntime.Step(FrameTime);
            return result;
        }

        static object Convert(string text, Type type)
        {
            if (type == typeof(string)) return text;
            if (type == typeof(GameObject)) return FindObject(text);
            if (typeof(Component).IsAssignableFrom(type)) return FindObject(text).GetComponent(type);
            if (type.IsEnum) return Enum.Parse(type, text);
            return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        public void Click(string name)
        {
            var target = FindObject(name);
            if (target == null) throw new ArgumentException("nothing named " + name);
            EngineRuntime.Click(target);
            EngineRuntime.Step(FrameTime);
        }

        public string Show()
        {
            var text = new StringBuilder();
            foreach (var view in EngineRuntime.AllObjects.Where(o => o.activeInHierarchy)
                         .Select(o => o.GetComponent<GUIView>()).Where(v => v != null))
            {
                text.AppendLine("[" + view.GetType().Name + "]");
                foreach (var widget in view.GetComponentsInChildren<Component>(false))
                {
                    if (widget is GUIView && widget != view) continue;
                    var line = Describe(widget);
                    if (line != null) text.AppendLine("  " + widget.gameObject.name + ": " + line);
                }
            }
            foreach (var pling in IconManager.RecentPlings) text.AppendLine("pling: " + pling);
            IconManager.RecentPlings.Clear();
            return text.ToString();
        }

        static string Describe(Component widget)
        {
            if (widget is UILabel label) return "\"" + label.text + "\"";
            if (widget is UIButton button)
                return "button " + button.normalSprite + (button.isEnabled ? "" : " (disabled)");
            if (widget is UISprite sprite && !string.IsNullOrEmpty(sprite.spriteName)) return "sprite " + sprite.spriteName;
            if (widget.GetType() == typeof(UIWidget)) return "shown";
            if (widget is UIProgressBar bar) return "bar " + bar.value.ToString("0.00", CultureInfo.InvariantCulture);
            return null;
        }
    }
}
