using System;
using System.Collections.Generic;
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
                case "type": FindObject(args[0]).GetComponent<UIInput>().value = string.Join(" ", args.Skip(1)); return null;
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

        static IEnumerable<GameObject> Active => EngineRuntime.AllObjects.Where(o => o.activeInHierarchy);

        public static T Find<T>() where T : Component
        {
            return Active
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
            // "Type@name" picks the one on the object of that name, "Type@2" the second active one.
            var at = typeName.Split('@');
            var n = 0;
            var byIndex = at.Length > 1 && int.TryParse(at[1], out n);
            var target = Active
                .SelectMany(o => o.GetComponents<Component>())
                .Where(c => c != null && c.GetType().Name == at[0] && IsOn(c) && (at.Length == 1 || byIndex || c.gameObject.name == at[1]))
                .Skip(byIndex ? n - 1 : 0).FirstOrDefault();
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
            var active = Active.ToList();
            foreach (var view in active
                         .Select(o => (Component)o.GetComponent<GUIView>() ?? o.GetComponent<MoreCashGoldPopupView>()).Where(v => v != null))
            {
                text.AppendLine("[" + view.GetType().Name + "]");
                foreach (var widget in view.GetComponentsInChildren<Component>(false))
                {
                    if (widget is GUIView && widget != view || widget is Behaviour b && !b.enabled) continue;
                    var line = Describe(widget);
                    if (line != null) text.AppendLine("  " + widget.gameObject.name + ": " + line);
                }
            }
            foreach (var source in active.Select(o => o.GetComponent<AudioSource>()).Where(s => s != null))
                text.AppendLine("audio " + source.gameObject.name + ": " + (source.mute ? "muted" : source.isPlaying ? "playing" : "stopped"));
            foreach (var tile in active.Select(o => o.GetComponent<IXBEROEngine.GridTile>()).Where(t => t != null && t.IsOnGrid))
                text.AppendLine("tile " + tile.name + ": " + (tile.GetComponent<SpriteRenderer>()?.enabled == false ? "hidden" : "shown")
                    + (tile is IXBEROEngine.UpgradableBuilding b && b.levelIcon != null && b.levelIcon.activeSelf ? ", level icon" : ""));
            foreach (var o in active.Where(o => (o.GetComponent<TimedEventCollectableItem>() != null
                || o.GetComponent<TimedEventMovingObject>() != null && o.GetComponent<SpriteRenderer>().enabled)))
                text.AppendLine("event " + o.name + " at " + o.transform.position.x.ToString("0.0", CultureInfo.InvariantCulture) + ", " + o.transform.position.y.ToString("0.0", CultureInfo.InvariantCulture));
            foreach (var car in active.Select(o => o.GetComponent<CIGFeedbackManager.VehicleWithMission>()).Where(c => c != null && c.Mission != null))
                text.AppendLine("balloon " + car.Mission.MissionType + " on " + car.name);
            foreach (var pling in IconManager.RecentPlings) text.AppendLine("pling: " + pling);
            IconManager.RecentPlings.Clear();
            return text.ToString();
        }

        static string Describe(Component widget)
        {
            if (widget is UILabel label) return "\"" + label.text + "\"";
            if (widget is UIButton button)
                return "button " + button.normalSprite + (button.isEnabled ? "" : " (disabled)");
            if (widget is UISprite sprite && !string.IsNullOrEmpty(sprite.spriteName)) return "sprite " + sprite.spriteName + (sprite.transform.localScale.x == 0 ? " (scaled to 0)" : "");
            if (widget is UI2DSprite sprite2D && sprite2D.sprite2D != null) return "sprite " + sprite2D.sprite2D.name;
            if (widget is UITexture texture && texture.mainTexture != null) return "texture " + texture.mainTexture.name;
            if (widget.GetType() == typeof(UIWidget)) return "shown";
            if (widget is UIProgressBar bar) return "bar " + bar.value.ToString("0.00", CultureInfo.InvariantCulture);
            return null;
        }
    }
}
