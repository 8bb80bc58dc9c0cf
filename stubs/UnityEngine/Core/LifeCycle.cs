// Part of the stand-in of the Unity engine for headless runs: calls the scripts' magic methods
// (Awake, OnEnable, Start, Update, ...) by reflection whatever their access level, in Unity's
// order, and catches and logs what they throw so the frame loop goes on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class LifeCycle
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		static readonly Dictionary<(Type, string, int), MethodInfo> s_Cache = new Dictionary<(Type, string, int), MethodInfo>();
		static List<MonoBehaviour> s_PendingStart = new List<MonoBehaviour>();

		internal static void Reset()
		{
			s_PendingStart = new List<MonoBehaviour>();
		}

		// The most derived method of that name declared below MonoBehaviour; argCount -1 takes
		// one without parameters first, else one with a single parameter.
		internal static MethodInfo FindMethod(Type type, string name, int argCount)
		{
			(Type, string, int) key = (type, name, argCount);
			MethodInfo found;
			lock (s_Cache)
				if (s_Cache.TryGetValue(key, out found)) return found;
			found = null;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
			{
				MethodInfo single = null;
				foreach (MethodInfo m in t.GetMethods(Flags))
				{
					if (m.Name != name || m.IsGenericMethodDefinition) continue;
					int n = m.GetParameters().Length;
					if (n == argCount || (argCount == -1 && n == 0)) { found = m; break; }
					if (argCount == -1 && n == 1) single = m;
				}
				if (found == null) found = single;
				if (found != null) break;
			}
			lock (s_Cache)
				s_Cache[key] = found;
			return found;
		}

		internal static object Invoke(MonoBehaviour target, MethodInfo method, object[] args)
		{
			try
			{
				return method.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			return null;
		}

		// Calls a magic method without arguments; false when the script has none.
		internal static bool Call(MonoBehaviour target, string name)
		{
			MethodInfo m = FindMethod(target.GetType(), name, 0);
			if (m == null) return false;
			object result = Invoke(target, m, new object[0]);
			IEnumerator routine = result as IEnumerator;
			if (routine != null && !target.m_Destroyed && target.m_GameObject.activeInHierarchy)
				Scheduler.StartCoroutine(target, routine, name);
			return true;
		}

		// Calls a method with one optional argument (SendMessage, Invoke, OnTriggerEnter, ...).
		internal static bool CallMessage(MonoBehaviour target, string name, object value)
		{
			MethodInfo m = FindMethod(target.GetType(), name, -1);
			if (m == null) return false;
			object[] args = m.GetParameters().Length == 1 ? new object[] { value } : new object[0];
			object result = Invoke(target, m, args);
			IEnumerator routine = result as IEnumerator;
			if (routine != null && !target.m_Destroyed && target.m_GameObject.activeInHierarchy)
				Scheduler.StartCoroutine(target, routine, name);
			return true;
		}

		// Brings a script's Awake/OnEnable/OnDisable state in line with its object's state.
		internal static void UpdateState(MonoBehaviour mb)
		{
			if (mb.m_Destroyed || World.Held) return;
			GameObject go = mb.m_GameObject;
			if (ReferenceEquals(go, null) || go.m_IsPrefab || go.m_Destroyed) return;
			bool active = go.activeInHierarchy;
			if (active && !mb.m_Awoken)
			{
				mb.m_Awoken = true;
				Call(mb, "Awake");
				if (mb.m_Destroyed) return;
				active = go.activeInHierarchy;
			}
			bool shouldBeEnabled = active && mb.m_Enabled;
			if (shouldBeEnabled && !mb.m_EnabledState)
			{
				mb.m_EnabledState = true;
				if (!mb.m_Started && !mb.m_StartQueued)
				{
					mb.m_StartQueued = true;
					s_PendingStart.Add(mb);
				}
				Call(mb, "OnEnable");
			}
			else if (!shouldBeEnabled && mb.m_EnabledState)
			{
				mb.m_EnabledState = false;
				Call(mb, "OnDisable");
			}
			if (!go.activeInHierarchy) mb.StopAllCoroutines();
		}

		// Updates the scripts of an object and of its children, parents first.
		internal static void Refresh(GameObject go)
		{
			if (World.Held || ReferenceEquals(go, null) || go.m_IsPrefab || go.m_Destroyed) return;
			foreach (Component c in go.m_Components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (!ReferenceEquals(mb, null)) UpdateState(mb);
			}
			foreach (Transform child in go.m_Transform.m_Children.ToArray())
				Refresh(child.m_GameObject);
		}

		// Start for the scripts that were enabled since the last call (and those they create).
		internal static void RunStarts()
		{
			while (s_PendingStart.Count > 0)
			{
				List<MonoBehaviour> batch = s_PendingStart;
				s_PendingStart = new List<MonoBehaviour>();
				foreach (MonoBehaviour mb in batch)
				{
					mb.m_StartQueued = false;
					if (mb.m_Destroyed || mb.m_Started) continue;
					if (!mb.m_EnabledState) continue;
					mb.m_Started = true;
					Call(mb, "Start");
				}
			}
		}

		// Calls a per-frame method on every started, enabled script of an active object.
		internal static void Broadcast(string name)
		{
			foreach (MonoBehaviour mb in World.Behaviours())
				if (mb.m_Started && mb.m_EnabledState && !mb.m_Destroyed && mb.isActiveAndEnabled)
					Call(mb, name);
		}

		// Calls a method with one argument on every script of an active object.
		internal static void BroadcastAll(string name, object value)
		{
			foreach (MonoBehaviour mb in World.Behaviours())
				if (!mb.m_Destroyed && mb.m_GameObject.activeInHierarchy && FindMethod(mb.GetType(), name, 1) != null)
					CallMessage(mb, name, value);
		}
	}
}
