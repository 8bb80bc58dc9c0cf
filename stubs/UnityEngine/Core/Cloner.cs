// Part of the stand-in of the Unity engine for headless runs: what Object.Instantiate does. It
// clones a GameObject hierarchy with its components: each component is made with its type's
// constructor (field initializers run), then the fields Unity would serialize are copied;
// references to objects inside the cloned hierarchy are remapped to their clones.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Cloner
	{
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		const int MaxDepth = 10;
		static readonly Assembly s_Engine = typeof(Object).Assembly;

		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			// A null or destroyed original logs this error and yields null in this stub, whereas
			// Unity's Object.Instantiate throws an ArgumentException with the same message.
			if (ReferenceEquals(original, null) || original.m_Destroyed)
			{
				Debug.LogError("The Object you want to instantiate is null.");
				return null;
			}
			GameObject sourceObject = original as GameObject;
			if (ReferenceEquals(sourceObject, null) && original is Component) sourceObject = ((Component)original).gameObject;
			if (ReferenceEquals(sourceObject, null)) return CloneAsset(original);

			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject root;
			World.Hold();
			try
			{
				root = CreateObjects(sourceObject, map);
				foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
					if (pair.Key is Component && !(pair.Key is Transform))
						CopyComponent((Component)pair.Key, (Component)pair.Value, map);
				root.m_Name = sourceObject.m_Name + "(Clone)";

				Transform src = sourceObject.transform, dst = root.transform;
				dst.position = src.position;
				dst.rotation = src.rotation;
				if (position.HasValue) dst.position = position.Value;
				if (rotation.HasValue) dst.rotation = rotation.Value;
			}
			finally
			{
				World.Release();
			}
			LifeCycle.Refresh(root);
			object result;
			map.TryGetValue(original, out result);
			return (Object)result;
		}

		// Creates the objects and components of the hierarchy (fields not yet copied).
		static GameObject CreateObjects(GameObject source, Dictionary<object, object> map)
		{
			Transform st = source.transform;
			GameObject go = st is RectTransform ? new GameObject(source.m_Name, typeof(RectTransform)) : new GameObject(source.m_Name);
			go.m_ActiveSelf = source.m_ActiveSelf;
			go.tag = source.tag;
			go.layer = source.layer;
			map[source] = go;
			Transform t = go.transform;
			map[st] = t;
			CopyFields(st, t, map, typeof(RectTransform), 0);
			t.m_LocalPosition = st.m_LocalPosition;
			t.m_LocalRotation = st.m_LocalRotation;
			t.m_LocalScale = st.m_LocalScale;
			foreach (Component c in source.m_Components)
			{
				if (c is Transform || c.m_Destroyed) continue;
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.m_GameObject = go;
				go.m_Components.Add(copy);
				World.Register(copy);
				map[c] = copy;
			}
			foreach (Transform child in st.m_Children)
			{
				if (child.m_GameObject.m_Destroyed) continue;
				GameObject childCopy = CreateObjects(child.m_GameObject, map);
				childCopy.transform.m_Parent = t;
				t.m_Children.Add(childCopy.transform);
			}
			return go;
		}

		static void CopyComponent(Component source, Component copy, Dictionary<object, object> map)
		{
			Behaviour b = source as Behaviour;
			if (!ReferenceEquals(b, null)) ((Behaviour)copy).m_Enabled = b.m_Enabled;
			CopyFields(source, copy, map, null, 0);
		}

		static bool IsBookkeeping(Type t)
		{
			return t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour)
				|| t == typeof(MonoBehaviour) || t == typeof(Transform) || t == typeof(ValueType);
		}

		// Copies the fields of each level of the type chain: all of them on engine types, the
		// Unity-serialized ones on the game's types.
		static void CopyFields(object source, object copy, Dictionary<object, object> map, Type only, int depth)
		{
			for (Type t = source.GetType(); t != null && !IsBookkeeping(t); t = t.BaseType)
			{
				if (only != null && t != only) continue;
				bool engine = t.Assembly == s_Engine;
				foreach (FieldInfo f in t.GetFields(Fields))
				{
					if (f.IsLiteral || f.IsInitOnly || f.IsNotSerialized) continue;
					if (!engine && !f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
					if (!IsCopyable(f.FieldType, engine)) continue;
					f.SetValue(copy, CopyValue(f.GetValue(source), f.FieldType, map, engine, depth));
				}
			}
		}

		static bool IsUserSerializable(Type t)
		{
			if (!t.IsDefined(typeof(SerializableAttribute), false)) return false;
			string ns = t.Namespace ?? "";
			return t.Assembly != typeof(object).Assembly && !ns.StartsWith("System");
		}

		static bool IsCopyable(Type t, bool engine)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
			if (typeof(Delegate).IsAssignableFrom(t)) return false;
			if (typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && IsCopyable(t.GetElementType(), engine);
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsCopyable(t.GetGenericArguments()[0], engine);
			// Interface-typed fields are never copied, so in this stub a [SerializeReference]
			// field of an interface type keeps whatever the clone's constructor put there, while
			// Unity copies the referenced object into the clone.
			if (t.IsInterface || t.IsPointer || t == typeof(object)) return false;
			if (t.Assembly == s_Engine) return true;
			return IsUserSerializable(t);
		}

		static object CopyValue(object value, Type type, Dictionary<object, object> map, bool engine, int depth)
		{
			if (value == null) return null;
			Object o = value as Object;
			if (!ReferenceEquals(o, null))
			{
				object mapped;
				return map.TryGetValue(o, out mapped) ? mapped : value;
			}
			Type vt = value.GetType();
			if (vt.IsPrimitive || vt.IsEnum || value is string || value is decimal) return value;
			if (vt.IsValueType && vt.Assembly == s_Engine) return value;
			if (depth > MaxDepth) return null;
			if (vt.IsArray)
			{
				Array src = (Array)value;
				Type et = vt.GetElementType();
				Array dst = Array.CreateInstance(et, src.Length);
				for (int i = 0; i < src.Length; i++) dst.SetValue(CopyValue(src.GetValue(i), et, map, engine, depth + 1), i);
				return dst;
			}
			if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList src = (IList)value;
				IList dst = (IList)Activator.CreateInstance(vt);
				Type et = vt.GetGenericArguments()[0];
				foreach (object item in src) dst.Add(CopyValue(item, et, map, engine, depth + 1));
				return dst;
			}
			if (value is Events.UnityEventBase) return CopyEvent((Events.UnityEventBase)value, map);
			if (!IsCopyable(vt, engine)) return vt.IsValueType ? value : null;
			object copy;
			if (vt.IsValueType) copy = value;
			else if (vt.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
				copy = Activator.CreateInstance(vt, true);
			else
				copy = RuntimeHelpers.GetUninitializedObject(vt);
			CopyFields(value, copy, map, null, depth + 1);
			return copy;
		}

		// An event keeps its persistent listeners (those a scene stores); calls aimed at objects of
		// the cloned hierarchy, directly or through a lambda's captured variables, go to the clones.
		static Events.UnityEventBase CopyEvent(Events.UnityEventBase source, Dictionary<object, object> map)
		{
			Events.UnityEventBase copy = source.CloneForInstantiate();
			FieldInfo f = typeof(Events.UnityEventBase).GetField("persistent", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
			List<Delegate> calls = f == null ? null : f.GetValue(copy) as List<Delegate>;
			if (calls != null)
				for (int i = 0; i < calls.Count; i++) calls[i] = RemapDelegate(calls[i], map, 0);
			return copy;
		}

		static Delegate RemapDelegate(Delegate d, Dictionary<object, object> map, int depth)
		{
			if (d == null) return null;
			Delegate[] list = d.GetInvocationList();
			if (list.Length > 1)
			{
				Delegate[] copies = new Delegate[list.Length];
				for (int i = 0; i < list.Length; i++) copies[i] = RemapDelegate(list[i], map, depth);
				return Delegate.Combine(copies);
			}
			object target = d.Target;
			object mapped = RemapTarget(target, map, depth);
			if (ReferenceEquals(mapped, target) || d.Method.IsStatic) return d;
			return Delegate.CreateDelegate(d.GetType(), mapped, d.Method);
		}

		// An Object goes to its clone; a lambda's closure is copied with its captures remapped.
		static object RemapTarget(object target, Dictionary<object, object> map, int depth)
		{
			if (target == null) return null;
			object mapped;
			if (target is Object) return map.TryGetValue(target, out mapped) ? mapped : target;
			Type t = target.GetType();
			if (depth > MaxDepth || t.IsValueType || !t.IsDefined(typeof(CompilerGeneratedAttribute), false)) return target;
			object copy = RuntimeHelpers.GetUninitializedObject(t);
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
			{
				object v = f.GetValue(target);
				if (v is Delegate) v = RemapDelegate((Delegate)v, map, depth + 1);
				else v = RemapTarget(v, map, depth + 1);
				f.SetValue(copy, v);
			}
			return copy;
		}

		// Assets (TextAsset, Material, ...) are copied field by field under a new name.
		static Object CloneAsset(Object original)
		{
			Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			// Every field down the type chain is copied as it stands, except readonly, constant
			// and delegate-typed ones, and private unserialized fields are copied too, so lists
			// and arrays end up shared with the original; Unity's Instantiate of an asset such as
			// a ScriptableObject copies only the serialized fields and gives the clone its own
			// lists and arrays.
			for (Type t = original.GetType(); t != null && t != typeof(Object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(Fields))
					if (!f.IsLiteral && !f.IsInitOnly && !typeof(Delegate).IsAssignableFrom(f.FieldType))
						f.SetValue(copy, f.GetValue(original));
			copy.m_Name = original.m_Name + "(Clone)";
			return copy;
		}
	}
}
