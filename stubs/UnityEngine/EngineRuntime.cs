// Stand-in for the Unity engine: the player loop (frames, coroutines, invokes, destroys, scenes), driven by the host
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine;

public static class EngineRuntime
{
	internal class Invocation { public MonoBehaviour owner; public string method; public double due; public float rate; }

	internal static readonly List<GameObject> objects = new List<GameObject>();
	internal static readonly List<MonoBehaviour> startQueue = new List<MonoBehaviour>();
	internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
	internal static readonly List<Invocation> invokes = new List<Invocation>();
	static readonly List<(Object obj, double due)> destroys = new List<(Object, double)>();
	static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
	static string pendingScene;
	static AsyncOperation pendingOp;
	static bool escapePending;
	internal static bool escapeDown;
	internal static double time, unscaledTime, levelLoadTime;
	internal static float deltaTime, unscaledDeltaTime, timeScale = 1f;
	internal static int frame;
	internal static System.Random random = new System.Random(1);

	public static string DataPath = Environment.GetEnvironmentVariable("GAME_SAVE_DIR") ?? "save";
	public static bool HasQuit { get; private set; }
	public static readonly List<Exception> Exceptions = new List<Exception>();
	public static IEnumerable<GameObject> AllObjects => objects.FindAll(g => !g.destroyed);

	public static void RegisterScene(string name, Action build) => scenes[name] = build;
	public static void LoadScene(string name) => pendingScene = Registered(name);
	internal static AsyncOperation LoadSceneAsync(string name) => pendingOp = new AsyncOperation { scene = Registered(name), frame = frame };
	static string Registered(string name) => scenes.ContainsKey(name) ? name : throw new ArgumentException("Scene '" + name + "' couldn't be loaded because it has not been registered.");

	public static void PressEscape() => escapePending = true;

	public static void Click(GameObject target)
	{
		if (target == null) return;
		// Unity sends these only when the pointer hits a collider on the object; here no collider
		// is needed, and all three messages come at once.
		EachScript(target, m => m.enableCalled, m => { Messages.Call(m, "OnMouseDown"); Messages.Call(m, "OnMouseUp"); Messages.Call(m, "OnMouseUpAsButton"); });
	}

	public static void SetPaused(bool paused) => Broadcast("OnApplicationPause", paused);

	public static void Quit()
	{
		if (HasQuit) return;
		// Unlike Unity, quitting here sends only OnApplicationQuit: no object is disabled or
		// destroyed, so no OnDisable or OnDestroy follows, and Step does nothing afterwards.
		Broadcast("OnApplicationQuit");
		PlayerPrefs.Save();
		HasQuit = true;
	}

	static void Broadcast(string message, params object[] args)
	{
		foreach (GameObject g in objects.ToArray()) EachScript(g, m => true, m => Messages.Call(m, message, args));
	}

	// The live scripts of an active object that ok admits, on a copy: a message may add or remove components.
	internal static void EachScript(GameObject g, Func<MonoBehaviour, bool> ok, Action<MonoBehaviour> act)
	{
		if (!g.activeInHierarchy) return;
		foreach (Component c in g.comps.ToArray())
			if (c is MonoBehaviour m && !m.destroyed && ok(m)) act(m);
	}

	public static void Reset()
	{
		foreach (GameObject g in objects) { g.destroyed = true; g.comps.ForEach(c => c.destroyed = true); }
		objects.Clear(); startQueue.Clear(); coroutines.Clear(); invokes.Clear(); destroys.Clear(); scenes.Clear(); Exceptions.Clear();
		pendingScene = null; pendingOp = null; escapePending = escapeDown = HasQuit = false;
		time = unscaledTime = levelLoadTime = 0; deltaTime = unscaledDeltaTime = 0f; timeScale = 1f; frame = 0;
		random = new System.Random(1);
		PlayerPrefs.Unload();
	}

	// One frame: Start, Update, coroutines, invokes, LateUpdate, then destroys and a scene load.
	public static void Step(float dt)
	{
		// Time advances only by the dt passed in, and a frame has no FixedUpdate, physics or
		// rendering, unlike Unity's player loop.
		if (HasQuit) return;
		ProcessSceneLoad();
		frame++;
		unscaledDeltaTime = dt; unscaledTime += dt;
		deltaTime = dt * timeScale; time += deltaTime;
		escapeDown = escapePending; escapePending = false;
		MonoBehaviour[] starting = startQueue.ToArray();
		startQueue.Clear();
		foreach (MonoBehaviour m in starting)
		{
			m.startQueued = false;
			if (m.destroyed || !m.enableCalled || m.started) continue;
			m.started = true;
			Messages.Call(m, "Start");
		}
		CallAll("Update");
		foreach (Coroutine c in coroutines.ToArray()) if (!c.done && Ready(c)) Advance(c);
		foreach (Invocation i in invokes.ToArray())
		{
			if (time < i.due || !invokes.Contains(i)) continue;
			if (i.rate < 0f) invokes.Remove(i); else i.due += Math.Max(i.rate, 0.0001f);
			if (!Messages.Call(i.owner, i.method)) Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.method + " couldn't be called.");
		}
		CallAll("LateUpdate");
		escapeDown = false;
		for (int guard = 0; guard < 100; guard++)
		{
			List<(Object obj, double due)> due = destroys.FindAll(d => d.due <= time);
			if (due.Count == 0) break;
			destroys.RemoveAll(d => d.due <= time);
			foreach ((Object obj, double _) in due) if (!obj.destroyed) DestroyNow(obj);
		}
		ProcessSceneLoad();
	}

	static void CallAll(string message)
	{
		foreach (GameObject g in objects.ToArray()) EachScript(g, m => m.started && m.enableCalled, m => Messages.Call(m, message));
	}

	// Scene load: every object not kept by DontDestroyOnLoad goes, then the scene's builder runs.
	static void ProcessSceneLoad()
	{
		if (pendingOp != null && pendingOp.frame < frame)
		{
			pendingOp.progress = 0.9f;
			if (pendingOp.allowSceneActivation) { pendingScene = pendingOp.scene; pendingOp.progress = 1f; pendingOp.isDone = true; pendingOp = null; }
		}
		if (pendingScene == null) return;
		string name = pendingScene;
		pendingScene = null;
		foreach (GameObject g in objects.ToArray())
			if (!g.destroyed && g.transform.parentT == null && !g.dontDestroy) DestroyNow(g);
		levelLoadTime = time;
		scenes[name]();
	}

	internal static void QueueDestroy(Object obj, float delay) => destroys.Add((obj, delay > 0f ? time + delay : double.MinValue));

	internal static void DestroyNow(Object obj)
	{
		if (obj is GameObject g)
		{
			List<GameObject> tree = new List<GameObject>();
			Collect(g, tree);
			bool wasActive = g.activeInHierarchy;
			tree.ForEach(o => o.dying = true);
			if (wasActive) g.RefreshActive();
			foreach (GameObject o in tree) o.comps.ToArray().ForEach(DestroyComponent);
			foreach (GameObject o in tree) { o.destroyed = true; objects.Remove(o); }
			g.transform.SetParentQuiet(null);
		}
		else if (obj is Transform) Debug.LogError("Destroying the transform component is not permitted.");
		else if (obj is Component comp) { DestroyComponent(comp); comp.go.comps.Remove(comp); }
		else obj.destroyed = true;
	}

	static void ForEach<T>(this T[] a, Action<T> f) => Array.ForEach(a, f);

	static void Collect(GameObject g, List<GameObject> tree)
	{
		tree.Add(g);
		foreach (Transform t in g.transform.children) Collect(t.go, tree);
	}

	static void DestroyComponent(Component c)
	{
		if (c.destroyed) return;
		if (c is MonoBehaviour m)
		{
			if (m.enableCalled) { m.enableCalled = false; Messages.Call(m, "OnDisable"); }
			StopCoroutines(m, null);
			invokes.RemoveAll(i => i.owner == m);
			if (m.awoken) Messages.Call(m, "OnDestroy");
		}
		c.destroyed = true;
	}

	internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string method)
	{
		Coroutine c = new Coroutine { owner = owner, root = routine, method = method };
		c.stack.Push(routine);
		coroutines.Add(c);
		Advance(c);
		return c;
	}

	internal static void Stop(Coroutine c) { c.done = true; coroutines.Remove(c); }
	internal static void StopCoroutines(MonoBehaviour owner, string method) => coroutines.FindAll(c => c.owner == owner && (method == null || c.method == method)).ForEach(Stop);

	static bool Ready(Coroutine c) => frame >= c.readyFrame && c.wait switch
	{
		WaitForSeconds _ => time >= c.wake,
		WaitForSecondsRealtime _ => unscaledTime >= c.wake,
		Coroutine w => w.done,
		CustomYieldInstruction w => !w.keepWaiting,
		AsyncOperation w => w.isDone,
		_ => true,
	};

	// Runs a coroutine to its next yield; a yielded IEnumerator runs nested in place.
	static void Advance(Coroutine c)
	{
		while (!c.done)
		{
			IEnumerator top = c.stack.Peek();
			bool more;
			try { more = top.MoveNext(); }
			catch (Exception e) { Debug.LogException(e); Stop(c); return; }
			if (c.done) return;
			if (!more)
			{
				c.stack.Pop();
				if (c.stack.Count == 0) { Stop(c); return; }
				continue;
			}
			object y = top.Current;
			if (y is IEnumerator nested && !(y is CustomYieldInstruction)) { c.stack.Push(nested); continue; }
			c.wait = y;
			c.readyFrame = frame + 1;
			if (y is WaitForSeconds s) c.wake = time + s.seconds;
			if (y is WaitForSecondsRealtime r) c.wake = unscaledTime + r.waitTime;
			return;
		}
	}
}
