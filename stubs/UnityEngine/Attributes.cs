// Stand-in for the Unity engine: inspector and script attributes
using System;

namespace UnityEngine;

[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
/// <summary>
/// Unlike Unity's, these attributes keep none of their arguments.
/// </summary>
public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
public sealed class SpaceAttribute : Attribute { public SpaceAttribute(float height) { } }
public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
[AttributeUsage(AttributeTargets.Class)] public sealed class CreateAssetMenuAttribute : Attribute { public string fileName { get; set; } public string menuName { get; set; } public int order { get; set; } }

[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
public sealed class RequireComponent : Attribute
{
	internal readonly Type type;
	public RequireComponent(Type type) { this.type = type; }
}
