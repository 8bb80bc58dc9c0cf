// Stand-in of the Unity engine for headless runs: the script attributes the scripts use.
// SerializeField marks private fields that Instantiate copies; RequireComponent is honoured by
// AddComponent; the others only describe the inspector.
using System;

namespace UnityEngine
{
	public sealed partial class SerializeField : Attribute
	{
	}

	public sealed partial class HideInInspector : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public partial class TooltipAttribute : Attribute
	{
		public TooltipAttribute(string tooltip) { }
	}

	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public partial class HeaderAttribute : Attribute
	{
		public HeaderAttribute(string header) { }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed partial class RequireComponent : Attribute
	{
		public Type m_Type0;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}
}
