// Stand-in for the Unity engine: Transform (hierarchy; world position = parent position + local position)
using System.Collections.Generic;

namespace UnityEngine;

public class Transform : Component
{
	internal Transform parentT;
	internal readonly List<Transform> children = new List<Transform>();
	public Vector3 localPosition;
	public Vector3 localScale = Vector3.one;

	public Vector3 position
	{
		// The parent's localScale is not applied here, unlike Unity, where it scales the child's
		// offset.
		get => parentT == null ? localPosition : parentT.position + localPosition;
		set => localPosition = parentT == null ? value : value - parentT.position;
	}

	public Transform parent { get => parentT; set => SetParent(value, true); }
	public void SetParent(Transform p) => SetParent(p, true);
	public void SetParent(Transform p, bool worldPositionStays)
	{
		Vector3 world = position;
		SetParentQuiet(p);
		if (worldPositionStays) position = world;
		go.RefreshActive();
	}
	internal void SetParentQuiet(Transform p)
	{
		parentT?.children.Remove(this);
		parentT = p;
		p?.children.Add(this);
	}

	public Transform root => parentT == null ? this : parentT.root;
	public int childCount => children.Count;
	public Transform GetChild(int index) => children[index];

	public Transform Find(string n)
	{
		Transform t = this;
		foreach (string part in n.Split('/'))
			if ((t = t.children.Find(c => c.name == part)) == null) return null;
		return t;
	}

	public void Translate(Vector3 translation) => position += translation;
}
