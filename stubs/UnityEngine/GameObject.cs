// Stand-in for the Unity engine: GameObject (components, activity, find, tags, messages)
using System;
using System.Collections.Generic;

namespace UnityEngine;

public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

public sealed class GameObject : Object
{
	internal readonly List<Component> comps = new List<Component>();
	internal bool activeSelfField = true, dying;
	readonly Transform tr = new Transform();
	/// <summary>
	/// Any string can be assigned and then compared or searched as a tag here; Unity throws when a
	/// tag that is not defined in the project is assigned or passed to FindGameObjectsWithTag.
	/// </summary>
	public string tag = "Untagged";
	public int layer;

	public GameObject() : this("New Game Object") { }
	public GameObject(string name)
	{
		this.name = name;
		Attach(tr);
		EngineRuntime.objects.Add(this);
	}

	internal void Attach(Component c) { c.go = this; comps.Add(c); }

	public Transform transform => tr;
	public GameObject gameObject => this;
	public bool activeSelf => activeSelfField;
	public bool activeInHierarchy => !destroyed && !dying && activeSelfField && (tr.parentT == null || tr.parentT.go.activeInHierarchy);

	public void SetActive(bool value)
	{
		if (activeSelfField == value) return;
		activeSelfField = value;
		RefreshActive();
	}

	internal void RefreshActive()
	{
		foreach (Component c in comps.ToArray()) (c as MonoBehaviour)?.Refresh();
		foreach (Transform t in tr.children.ToArray()) t.go.RefreshActive();
	}

	public bool CompareTag(string t) => tag == t;

	public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
	public Component AddComponent(Type type)
	{
		Component c = (Component)Activator.CreateInstance(type, true);
		Attach(c);
		foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
			if (GetComponent(r.type) == null) AddComponent(r.type);
		(c as MonoBehaviour)?.Refresh();
		return c;
	}

	public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
	public Component GetComponent(Type type) => comps.Find(type.IsInstanceOfType);
	public T[] GetComponents<T>() => comps.FindAll(c => c is T).ConvertAll(c => (T)(object)c).ToArray();
	public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
	public T GetComponentInChildren<T>(bool includeInactive) { T[] all = GetComponentsInChildren<T>(includeInactive); return all.Length > 0 ? all[0] : default(T); }
	public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
	public T[] GetComponentsInChildren<T>(bool includeInactive) { List<T> list = new List<T>(); Collect(includeInactive, list); return list.ToArray(); }
	void Collect<T>(bool inc, List<T> list)
	{
		if (!inc && !activeInHierarchy) return;
		foreach (Component c in comps) if (c is T t) list.Add(t);
		foreach (Transform t in tr.children) t.go.Collect(inc, list);
	}

	public T GetComponentInParent<T>()
	{
		for (Transform t = tr; t != null; t = t.parentT)
			if (t.go.activeInHierarchy && t.go.GetComponent(typeof(T)) is T found) return found;
		return default(T);
	}

	public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
	public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
	public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
	public void SendMessage(string methodName, object value, SendMessageOptions options)
	{
		bool found = false;
		EngineRuntime.EachScript(this, m => true, m => found |= Messages.Send(m, methodName, value));
		if (!found && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
	}

	// "Name" finds any active object of that name, "A/B" a path, "/A" a root.
	public static GameObject Find(string name)
	{
		string[] parts = name.Split('/');
		foreach (GameObject g in EngineRuntime.objects)
		{
			if (!g.activeInHierarchy || g.name != parts[^1]) continue;
			Transform t = g.tr;
			int i = parts.Length - 2;
			for (; i >= 0 && parts[i] != ""; i--)
			{
				t = t.parentT;
				if (t == null || t.name != parts[i]) break;
			}
			if (i < 0 || (i == 0 && parts[0] == "" && t.parentT == null)) return g;
		}
		return null;
	}

	public static GameObject[] FindGameObjectsWithTag(string tag) => EngineRuntime.objects.FindAll(g => g.activeInHierarchy && g.tag == tag).ToArray();
}
