// Stand-in for the engine (UnityEngine): the attributes scripts put on their fields and classes.
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	public sealed class HideInInspector : Attribute { }

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute { }
}

// The namespace of the engine's UI library; nothing in it is used.
namespace UnityEngine.UI
{
	internal static class UINamespaceMarker { }
}
