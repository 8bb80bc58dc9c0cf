// Part of the stand-in of the Unity engine for headless runs: what Unity's serializer leaves in a
// new script component. A serialized field (public or [SerializeField]) of a UnityEvent, a List
// or an array is never null in Unity; here it gets an empty one.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
	internal static class SerializedDefaults
	{
		internal static void Fill(Component c)
		{
			for (Type t = c.GetType(); t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsNotSerialized || f.GetValue(c) != null) continue;
					if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
					Type ft = f.FieldType;
					if (ft.IsArray)
						f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
					else if ((typeof(IList).IsAssignableFrom(ft) || typeof(Events.UnityEventBase).IsAssignableFrom(ft))
						&& !ft.IsAbstract && ft.GetConstructor(Type.EmptyTypes) != null)
						f.SetValue(c, Activator.CreateInstance(ft));
				}
			}
		}
	}
}
