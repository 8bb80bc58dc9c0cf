// Part of the stand-in of the Unity engine for headless runs: the registry of the live scene
// objects, deferred destruction, and the scene loads that Application asks for.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	internal static class World
	{
		sealed class PendingDestroy
		{
			public Object target;
			public double due;
		}

		sealed class PendingLoad
		{
			public string name;
			public bool additive;
			public AsyncOperation operation;
		}

		static List<GameObject> s_Objects = new List<GameObject>();
		static List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		static List<Collider> s_Colliders = new List<Collider>();
		static List<PendingDestroy> s_Destroys = new List<PendingDestroy>();
		static List<PendingLoad> s_Loads = new List<PendingLoad>();
		static int s_PrefabDepth;
		static int s_HoldDepth;

		internal static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();

		internal static void Reset()
		{
			// The old world's objects read as destroyed (== null), so no singleton outlives it.
			foreach (GameObject go in s_Objects)
			{
				go.m_Destroyed = true;
				foreach (Component c in go.m_Components) c.m_Destroyed = true;
			}
			s_Objects = new List<GameObject>();
			s_Behaviours = new List<MonoBehaviour>();
			s_Colliders = new List<Collider>();
			s_Destroys = new List<PendingDestroy>();
			s_Loads = new List<PendingLoad>();
			s_PrefabDepth = 0;
			s_HoldDepth = 0;
			Scenes.Clear();
		}

		// ---- Prefab building and held-back life cycle ----

		internal static bool BuildingPrefab { get { return s_PrefabDepth > 0; } }
		internal static bool Held { get { return s_HoldDepth > 0; } }
		internal static void BeginPrefab() { s_PrefabDepth++; }
		internal static void EndPrefab() { s_PrefabDepth--; }
		internal static void Hold() { s_HoldDepth++; }
		internal static void Release() { s_HoldDepth--; }

		// ---- Registry ----

		internal static void Register(GameObject go)
		{
			if (!go.m_IsPrefab) s_Objects.Add(go);
		}

		internal static void Register(Component c)
		{
			if (c.m_GameObject.m_IsPrefab) return;
			if (c is MonoBehaviour) s_Behaviours.Add((MonoBehaviour)c);
			if (c is Collider) s_Colliders.Add((Collider)c);
		}

		// The registry itself, for look-ups that call no script while they walk it.
		internal static List<GameObject> Objects
		{
			get { return s_Objects; }
		}

		internal static GameObject[] LiveObjects()
		{
			return s_Objects.FindAll(go => !go.m_Destroyed).ToArray();
		}

		internal static MonoBehaviour[] Behaviours()
		{
			return s_Behaviours.FindAll(mb => !mb.m_Destroyed).ToArray();
		}

		internal static Collider[] Colliders()
		{
			return s_Colliders.FindAll(c => !c.m_Destroyed).ToArray();
		}

		internal static IEnumerable<Object> FindObjects(Type type, bool firstOnly)
		{
			foreach (GameObject go in LiveObjects())
			{
				if (go.m_Destroyed || !go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go))
				{
					yield return go;
					continue;
				}
				foreach (Component c in go.m_Components.ToArray())
					if (!c.m_Destroyed && type.IsInstanceOfType(c)) yield return c;
			}
		}

		// ---- Destruction ----

		internal static void ScheduleDestroy(Object target, float delay)
		{
			PendingDestroy d = new PendingDestroy();
			d.target = target;
			d.due = Time.s_Time + delay;
			s_Destroys.Add(d);
		}

		internal static void ProcessDestroys()
		{
			List<PendingDestroy> due = s_Destroys.FindAll(d => Time.s_Time >= d.due - 1e-6);
			s_Destroys.RemoveAll(d => Time.s_Time >= d.due - 1e-6);
			foreach (PendingDestroy d in due)
				if (!d.target.m_Destroyed) DestroyNow(d.target);
			s_Objects.RemoveAll(go => go.m_Destroyed);
			s_Behaviours.RemoveAll(mb => mb.m_Destroyed);
			s_Colliders.RemoveAll(c => c.m_Destroyed);
		}

		internal static void DestroyNow(Object target)
		{
			GameObject go = target as GameObject;
			if (!ReferenceEquals(go, null))
			{
				DestroyGameObject(go);
				return;
			}
			if (target is Transform)
			{
				Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
				return;
			}
			Component c = target as Component;
			if (!ReferenceEquals(c, null))
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (!ReferenceEquals(mb, null)) Disable(mb);
				if (!ReferenceEquals(mb, null) && mb.m_Awoken) LifeCycle.Call(mb, "OnDestroy");
				c.m_Destroyed = true;
				c.m_GameObject.m_Components.Remove(c);
				return;
			}
			target.m_Destroyed = true;
		}

		static void Disable(MonoBehaviour mb)
		{
			if (!mb.m_EnabledState) return;
			mb.m_EnabledState = false;
			LifeCycle.Call(mb, "OnDisable");
		}

		static void Collect(GameObject go, List<GameObject> all)
		{
			all.Add(go);
			foreach (Transform child in go.m_Transform.m_Children.ToArray()) Collect(child.m_GameObject, all);
		}

		static void DestroyGameObject(GameObject go)
		{
			List<GameObject> all = new List<GameObject>();
			Collect(go, all);
			foreach (GameObject g in all)
				foreach (Component c in g.m_Components.ToArray())
					if (c is MonoBehaviour && !c.m_Destroyed) Disable((MonoBehaviour)c);
			foreach (GameObject g in all)
				foreach (Component c in g.m_Components.ToArray())
					if (c is MonoBehaviour && !c.m_Destroyed && ((MonoBehaviour)c).m_Awoken)
					{
						((MonoBehaviour)c).m_Awoken = false;
						LifeCycle.Call((MonoBehaviour)c, "OnDestroy");
					}
			Transform parent = go.m_Transform.m_Parent;
			if (!ReferenceEquals(parent, null)) parent.m_Children.Remove(go.m_Transform);
			go.m_Transform.m_Parent = null;
			foreach (GameObject g in all)
			{
				g.m_Destroyed = true;
				foreach (Component c in g.m_Components) c.m_Destroyed = true;
			}
		}

		// ---- Scenes ----

		internal static void LoadScene(string name, bool additive)
		{
			Action build;
			if (name == null || !Scenes.TryGetValue(name, out build))
			{
				Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			if (!additive)
			{
				foreach (GameObject go in LiveObjects())
					if (!go.m_Destroyed && ReferenceEquals(go.m_Transform.m_Parent, null) && !go.m_DontDestroyOnLoad)
						DestroyNow(go);
				s_Objects.RemoveAll(go => go.m_Destroyed);
			}
			Hold();
			try
			{
				build();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			finally
			{
				Release();
			}
			if (Held) return;
			foreach (GameObject go in LiveObjects())
				if (ReferenceEquals(go.m_Transform.m_Parent, null)) LifeCycle.Refresh(go);
		}

		internal static AsyncOperation QueueLoad(string name, bool additive)
		{
			PendingLoad load = new PendingLoad();
			load.name = name;
			load.additive = additive;
			load.operation = new AsyncOperation();
			s_Loads.Add(load);
			return load.operation;
		}

		internal static void ProcessLoads()
		{
			while (s_Loads.Count > 0)
			{
				PendingLoad load = s_Loads[0];
				s_Loads.RemoveAt(0);
				// Each queued load runs to the end within this one call, and its operation
				// completes at once without being consulted, whereas Unity spreads an asynchronous
				// load over frames and holds it back while allowSceneActivation is false.
				LoadScene(load.name, load.additive);
				load.operation.Complete();
			}
		}
	}
}
