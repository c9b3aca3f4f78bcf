// Stand-in for the Unity engine: Component, Behaviour, MonoBehaviour (lifecycle, coroutines, invokes)
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine;

public class Component : Object
{
	internal GameObject go;
	public GameObject gameObject => go;
	public Transform transform => go.transform;
	public string tag { get => go.tag; set => go.tag = value; }
	public bool CompareTag(string t) => go.tag == t;
	public T GetComponent<T>() => go.GetComponent<T>();
	public Component GetComponent(Type type) => go.GetComponent(type);
	public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>(false);
	public T GetComponentInChildren<T>(bool includeInactive) => go.GetComponentInChildren<T>(includeInactive);
	public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>(false);
	public T[] GetComponentsInChildren<T>(bool includeInactive) => go.GetComponentsInChildren<T>(includeInactive);
	public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
	public void SendMessage(string methodName) => go.SendMessage(methodName);
	public void SendMessage(string methodName, object value) => go.SendMessage(methodName, value);
	public void SendMessage(string methodName, SendMessageOptions options) => go.SendMessage(methodName, options);
	public void SendMessage(string methodName, object value, SendMessageOptions options) => go.SendMessage(methodName, value, options);
}

public class Behaviour : Component
{
	bool enabledField = true;
	public bool enabled
	{
		get => enabledField;
		// Only a MonoBehaviour reacts to this here; a disabled AudioSource keeps reporting
		// isPlaying, while Unity stops its playback.
		set { if (enabledField == value) return; enabledField = value; if (go != null) (this as MonoBehaviour)?.Refresh(); }
	}
}

public class MonoBehaviour : Behaviour
{
	internal bool awoken, enableCalled, started, startQueued;

	// Brings the messages in line with the object's state: Awake once when first active,
	// OnEnable/OnDisable as it turns on or off; coroutines end when the object goes inactive.
	internal void Refresh()
	{
		if (destroyed) return;
		bool act = go.activeInHierarchy;
		if (act && !awoken)
		{
			awoken = true;
			Messages.Call(this, "Awake");
			if (destroyed) return;
			act = go.activeInHierarchy;
		}
		bool on = act && enabled;
		if (on && !enableCalled)
		{
			enableCalled = true;
			if (!started && !startQueued) { startQueued = true; EngineRuntime.startQueue.Add(this); }
			Messages.Call(this, "OnEnable");
		}
		else if (!on && enableCalled)
		{
			enableCalled = false;
			Messages.Call(this, "OnDisable");
		}
		if (!act) EngineRuntime.StopCoroutines(this, null);
	}

	public Coroutine StartCoroutine(IEnumerator routine) => StartCoroutine(routine, null);
	public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
	public Coroutine StartCoroutine(string methodName, object value)
	{
		MethodInfo m = Messages.Find(GetType(), methodName, value == null ? 0 : 1) ?? Messages.Find(GetType(), methodName, 0);
		if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
		return StartCoroutine((IEnumerator)m.Invoke(this, m.GetParameters().Length == 1 ? new[] { value } : null), methodName);
	}
	Coroutine StartCoroutine(IEnumerator routine, string method)
	{
		if (go.activeInHierarchy) return EngineRuntime.StartCoroutine(this, routine, method);
		Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
		return null;
	}
	public void StopCoroutine(Coroutine routine) { if (routine != null) EngineRuntime.Stop(routine); }
	public void StopCoroutine(IEnumerator routine) => EngineRuntime.coroutines.FindAll(c => c.owner == this && c.root == routine).ForEach(EngineRuntime.Stop);
	public void StopCoroutine(string methodName) => EngineRuntime.StopCoroutines(this, methodName);

	public void Invoke(string methodName, float time) => InvokeRepeating(methodName, time, -1f);
	/// <summary>
	/// A repeatRate of zero is accepted here and repeats at a tiny step each frame; Unity throws
	/// for rates at or below 0.00001.
	/// </summary>
	public void InvokeRepeating(string methodName, float time, float repeatRate) =>
		EngineRuntime.invokes.Add(new EngineRuntime.Invocation { owner = this, method = methodName, due = EngineRuntime.time + time, rate = repeatRate });
	public void CancelInvoke() => EngineRuntime.invokes.RemoveAll(i => i.owner == this);
	public void CancelInvoke(string methodName) => EngineRuntime.invokes.RemoveAll(i => i.owner == this && i.method == methodName);
	public bool IsInvoking() => EngineRuntime.invokes.Exists(i => i.owner == this);
	public bool IsInvoking(string methodName) => EngineRuntime.invokes.Exists(i => i.owner == this && i.method == methodName);
}

// Finds script methods by name, whatever their access, from the runtime type up.
internal static class Messages
{
	static readonly Dictionary<(Type, string, int), MethodInfo> cache = new Dictionary<(Type, string, int), MethodInfo>();

	internal static MethodInfo Find(Type type, string name, int args)
	{
		if (cache.TryGetValue((type, name, args), out MethodInfo found)) return found;
		for (Type t = type; t != null && found == null; t = t.BaseType)
			found = Array.Find(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly),
				m => m.Name == name && m.GetParameters().Length == args && !m.IsGenericMethodDefinition);
		return cache[(type, name, args)] = found;
	}

	// Calls a message; an IEnumerator result runs as a coroutine. False when there is no such method.
	internal static bool Call(object target, string name, params object[] args)
	{
		MethodInfo m = Find(target.GetType(), name, args.Length);
		if (m == null) return false;
		object r = null;
		try { r = m.Invoke(target, args.Length == 0 ? null : args); }
		catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
		// Any message that returns an IEnumerator runs as a coroutine here, Awake and Update
		// included; Unity allows this only for some messages such as Start and reports an error
		// for Update.
		if (r is IEnumerator e2 && target is MonoBehaviour mb && !mb.destroyed && mb.go.activeInHierarchy) EngineRuntime.StartCoroutine(mb, e2, name);
		return true;
	}

	// SendMessage: the one-argument method when the value fits it, else the one without arguments.
	internal static bool Send(object target, string name, object value)
	{
		MethodInfo m = Find(target.GetType(), name, 1);
		Type p = m?.GetParameters()[0].ParameterType;
		return m != null && (value == null ? !p.IsValueType : p.IsInstanceOfType(value)) ? Call(target, name, value) : Call(target, name);
	}
}
