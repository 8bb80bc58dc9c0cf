// Part of the stand-in of the Unity engine for headless runs: the plain trigger physics run at
// each fixed step. Enabled colliders on active objects whose world boxes start or stop
// overlapping send OnTriggerEnter(Collider other) / OnTriggerExit(Collider other) to the scripts
// of both objects. As in Unity, a collider that is disabled, deactivated or destroyed leaves
// its pairs without OnTriggerExit.
using System.Collections.Generic;

namespace UnityEngine
{
	internal static class Triggers
	{
		static HashSet<long> s_Overlapping = new HashSet<long>();
		static Dictionary<long, Collider[]> s_Pairs = new Dictionary<long, Collider[]>();

		internal static void Reset()
		{
			s_Overlapping = new HashSet<long>();
			s_Pairs = new Dictionary<long, Collider[]>();
		}

		static long Key(Collider a, Collider b)
		{
			return ((long)a.GetInstanceID() << 32) | (uint)b.GetInstanceID();
		}

		internal static void Step()
		{
			List<Collider> live = new List<Collider>();
			foreach (Collider c in World.Colliders())
				if (c.enabled && c.m_GameObject.activeInHierarchy) live.Add(c);
			int n = live.Count;
			Bounds[] boxes = new Bounds[n];
			for (int i = 0; i < n; i++) boxes[i] = live[i].bounds;
			int[] order = new int[n];
			for (int i = 0; i < n; i++) order[i] = i;
			System.Array.Sort(order, (x, y) =>
			{
				int c = boxes[x].min.x.CompareTo(boxes[y].min.x);
				return c != 0 ? c : live[x].GetInstanceID().CompareTo(live[y].GetInstanceID());
			});

			HashSet<long> now = new HashSet<long>();
			Dictionary<long, Collider[]> pairs = new Dictionary<long, Collider[]>();
			List<Collider[]> entered = new List<Collider[]>();
			for (int oi = 0; oi < n; oi++)
			{
				int i = order[oi];
				float maxX = boxes[i].max.x;
				for (int oj = oi + 1; oj < n; oj++)
				{
					int j = order[oj];
					if (boxes[j].min.x >= maxX) break;
					Collider a = live[i], b = live[j];
					if (ReferenceEquals(a.m_GameObject, b.m_GameObject) || !boxes[i].Intersects(boxes[j])) continue;
					if (a.GetInstanceID() > b.GetInstanceID()) { Collider t = a; a = b; b = t; }
					long key = Key(a, b);
					now.Add(key);
					pairs[key] = new Collider[] { a, b };
					if (!s_Overlapping.Contains(key)) entered.Add(pairs[key]);
				}
			}
			List<Collider[]> exited = new List<Collider[]>();
			foreach (long key in s_Overlapping)
			{
				if (now.Contains(key)) continue;
				Collider[] pair = s_Pairs[key];
				if (Usable(pair[0]) && Usable(pair[1])) exited.Add(pair);
			}
			s_Overlapping = now;
			s_Pairs = pairs;

			entered.Sort((x, y) => Key(x[0], x[1]).CompareTo(Key(y[0], y[1])));
			exited.Sort((x, y) => Key(x[0], x[1]).CompareTo(Key(y[0], y[1])));
			foreach (Collider[] pair in entered) Send(pair, "OnTriggerEnter");
			foreach (Collider[] pair in exited) Send(pair, "OnTriggerExit");
		}

		static bool Usable(Collider c)
		{
			return !c.m_Destroyed && c.enabled && c.m_GameObject.activeInHierarchy;
		}

		static void Send(Collider[] pair, string message)
		{
			Deliver(pair[0], pair[1], message);
			Deliver(pair[1], pair[0], message);
		}

		// Trigger messages reach every script of the collider's object, enabled or not, and of
		// the object of its Rigidbody when that is another one, as in Unity.
		static void Deliver(Collider self, Collider other, string message)
		{
			if (self.m_Destroyed || self.m_GameObject.m_Destroyed) return;
			DeliverTo(self.m_GameObject, other, message);
			Rigidbody body = self.attachedRigidbody;
			if (!ReferenceEquals(body, null) && !ReferenceEquals(body.m_GameObject, self.m_GameObject))
				DeliverTo(body.m_GameObject, other, message);
		}

		static void DeliverTo(GameObject go, Collider other, string message)
		{
			foreach (Component c in go.m_Components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (ReferenceEquals(mb, null) || mb.m_Destroyed) continue;
				System.Reflection.MethodInfo m = LifeCycle.FindMethod(mb.GetType(), message, 1);
				if (m != null) LifeCycle.Invoke(mb, m, new object[] { other });
			}
		}
	}
}
