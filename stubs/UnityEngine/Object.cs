// Stand-in for the Unity engine: Object (identity, destroy, instantiate by cloning, find)
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine;

public class Object
{
	static int nextId;
	readonly int id = ++nextId;
	string objName = "";
	internal bool destroyed, dontDestroy;

	public string name
	{
		get => this is Component c && (object)c.go != null ? c.go.name : objName;
		set { if (this is Component c && (object)c.go != null) c.go.name = value; else objName = value; }
	}

	public override int GetHashCode() => id;
	public override bool Equals(object o) => o is Object ob ? this == ob : o == null && destroyed;
	public override string ToString() => name + " (" + GetType().FullName + ")";

	static bool IsNull(Object o) => (object)o == null || o.destroyed;
	public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
	public static bool operator !=(Object a, Object b) => !(a == b);
	public static implicit operator bool(Object o) => !IsNull(o);

	public static void Destroy(Object obj) => Destroy(obj, 0f);
	public static void Destroy(Object obj, float t) { if (!IsNull(obj)) EngineRuntime.QueueDestroy(obj, t); }

	public static void DontDestroyOnLoad(Object target)
	{
		GameObject g = target is Component c ? c.go : target as GameObject;
		if (g.transform.parentT == null) g.dontDestroy = true;
		else Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
	}

	public static T FindObjectOfType<T>() where T : Object { T[] all = FindObjectsOfType<T>(); return all.Length > 0 ? all[0] : null; }
	/// <summary>
	/// Only components are matched here, so asking for GameObject gives an empty array, unlike
	/// Unity, which returns the active GameObjects.
	/// </summary>
	public static T[] FindObjectsOfType<T>() where T : Object
	{
		List<T> list = new List<T>();
		foreach (GameObject g in EngineRuntime.objects.ToArray())
			if (g.activeInHierarchy)
				foreach (Component c in g.comps) if (c is T t) list.Add(t);
		return list.ToArray();
	}

	public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null);
	public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent);
	public static Object Instantiate(Object original) => Clone(original, null);

	// Clones the whole hierarchy first, then copies serialized fields (references into the
	// hierarchy point at the clones), then wakes the clone as Unity does.
	static Object Clone(Object original, Transform parent)
	{
		if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
		Dictionary<object, object> map = new Dictionary<object, object>();
		GameObject src = original is Component comp ? comp.go : original as GameObject;
		if (src == null)
		{
			Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
			CopyFields(original, copy, map);
			copy.objName = original.objName + "(Clone)";
			return copy;
		}
		GameObject root = CloneTree(src, map);
		root.name = src.name + "(Clone)";
		foreach (KeyValuePair<object, object> kv in map)
			if (kv.Key is Component && !(kv.Key is Transform)) CopyFields(kv.Key, kv.Value, map);
		if (parent != null) root.transform.SetParentQuiet(parent);
		root.RefreshActive();
		return (Object)map[original];
	}

	static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
	{
		GameObject g = new GameObject(src.name);
		map[src] = g;
		g.tag = src.tag; g.layer = src.layer; g.activeSelfField = src.activeSelf;
		Transform st = src.transform, gt = g.transform;
		map[st] = gt;
		gt.localPosition = st.localPosition; gt.localScale = st.localScale;
		foreach (Component c in src.comps)
			if (!(c is Transform)) { Component n = (Component)Activator.CreateInstance(c.GetType(), true); g.Attach(n); map[c] = n; }
		foreach (Transform child in st.children) CloneTree(child.go, map).transform.SetParentQuiet(gt);
		return g;
	}

	static readonly Type[] engineBases = { typeof(object), typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(ScriptableObject) };

	static void CopyFields(object from, object to, Dictionary<object, object> map, int depth = 0)
	{
		for (Type t = from.GetType(); Array.IndexOf(engineBases, t) < 0; t = t.BaseType)
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				if (Serialized(f) && CopyValue(f.GetValue(from), map, depth, out object v)) f.SetValue(to, v);
	}

	static bool Serialized(FieldInfo f) => !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), true));

	// A serialized value as Unity copies it: engine objects repointed into the clone; arrays, lists
	// and [Serializable] classes copied; other references are not serialized and stay unset.
	static bool CopyValue(object v, Dictionary<object, object> map, int depth, out object result)
	{
		result = v;
		// Every value type is copied as it is here; Unity's serializer carries a custom struct
		// into the clone only when the struct is marked [Serializable], and otherwise leaves the
		// field at its default.
		if (v == null || v is string || v.GetType().IsValueType) return true;
		if (v is Object) { if (map.TryGetValue(v, out object m)) result = m; return true; }
		Type t = v.GetType();
		if (depth > 7) return false;
		if (t.IsArray)
		{
			Array a = (Array)v, b = Array.CreateInstance(t.GetElementType(), a.Length);
			for (int i = 0; i < a.Length; i++) if (CopyValue(a.GetValue(i), map, depth + 1, out object e)) b.SetValue(e, i);
			result = b;
			return true;
		}
		if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
		{
			IList l = (IList)Activator.CreateInstance(t);
			foreach (object o in (IList)v) { CopyValue(o, map, depth + 1, out object e); l.Add(e); }
			result = l;
			return true;
		}
		if (!t.IsDefined(typeof(SerializableAttribute), false) || typeof(Delegate).IsAssignableFrom(t)) return false;
		result = t.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(t) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
		CopyFields(v, result, map, depth + 1);
		return true;
	}
}
