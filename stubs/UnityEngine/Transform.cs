// Stand-in of the Unity engine for headless runs: UnityEngine.Transform, the position, rotation
// and scale of a GameObject within its parent chain, and the parent/children hierarchy.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class Transform : Component, IEnumerable
	{
		internal Transform m_Parent;
		internal readonly List<Transform> m_Children = new List<Transform>();
		internal Vector3 m_LocalPosition = Vector3.zero;
		internal Quaternion m_LocalRotation = Quaternion.identity;
		internal Vector3 m_LocalScale = Vector3.one;

		// ---- Local values ----

		public virtual Vector3 localPosition
		{
			get { return m_LocalPosition; }
			set { m_LocalPosition = value; }
		}

		public Quaternion localRotation
		{
			get { return m_LocalRotation; }
			set { m_LocalRotation = value; }
		}

		public Vector3 localScale
		{
			get { return m_LocalScale; }
			set { m_LocalScale = value; }
		}

		// ---- World values ----

		public Vector3 position
		{
			get { return ReferenceEquals(m_Parent, null) ? localPosition : m_Parent.TransformPoint(localPosition); }
			set { localPosition = ReferenceEquals(m_Parent, null) ? value : m_Parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return ReferenceEquals(m_Parent, null) ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
			set { m_LocalRotation = ReferenceEquals(m_Parent, null) ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
		}

		public Vector3 lossyScale
		{
			get { return ReferenceEquals(m_Parent, null) ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale); }
		}

		public Vector3 forward
		{
			get { return rotation * Vector3.forward; }
		}

		public Vector3 up
		{
			get { return rotation * Vector3.up; }
		}

		// ---- Space conversions ----

		public Vector3 TransformPoint(Vector3 p)
		{
			for (Transform t = this; !ReferenceEquals(t, null); t = t.m_Parent)
				p = t.m_LocalRotation * Vector3.Scale(t.m_LocalScale, p) + t.localPosition;
			return p;
		}

		public Vector3 TransformPoint(float x, float y, float z)
		{
			return TransformPoint(new Vector3(x, y, z));
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			if (!ReferenceEquals(m_Parent, null)) p = m_Parent.InverseTransformPoint(p);
			return InverseScale(Quaternion.Inverse(m_LocalRotation) * (p - localPosition), m_LocalScale);
		}

		public Vector3 TransformDirection(Vector3 d)
		{
			return rotation * d;
		}

		public Vector3 InverseTransformVector(Vector3 v)
		{
			return InverseTransformPoint(v) - InverseTransformPoint(Vector3.zero);
		}

		static Vector3 InverseScale(Vector3 v, Vector3 s)
		{
			return new Vector3(s.x == 0f ? 0f : v.x / s.x, s.y == 0f ? 0f : v.y / s.y, s.z == 0f ? 0f : v.z / s.z);
		}

		// ---- Movement ----

		public void Translate(Vector3 translation)
		{
			Translate(translation, Space.Self);
		}

		public void Translate(Vector3 translation, Space relativeTo)
		{
			if (relativeTo == Space.World) position += translation;
			else position += TransformDirection(translation);
		}

		public void Translate(float x, float y, float z)
		{
			Translate(new Vector3(x, y, z), Space.Self);
		}

		public void Translate(float x, float y, float z, Space relativeTo)
		{
			Translate(new Vector3(x, y, z), relativeTo);
		}

		public void Rotate(Vector3 eulerAngles)
		{
			Rotate(eulerAngles, Space.Self);
		}

		public void Rotate(Vector3 eulerAngles, Space relativeTo)
		{
			Quaternion q = Quaternion.Euler(eulerAngles);
			if (relativeTo == Space.Self) m_LocalRotation = m_LocalRotation * q;
			else rotation = q * rotation;
		}

		public void LookAt(Transform target, Vector3 worldUp)
		{
			LookAt(target.position, worldUp);
		}

		public void LookAt(Vector3 worldPosition)
		{
			LookAt(worldPosition, Vector3.up);
		}

		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			Vector3 dir = worldPosition - position;
			if (dir.sqrMagnitude < 1e-12f) return;
			rotation = Quaternion.LookRotation(dir, worldUp);
		}

		// ---- Hierarchy ----

		public Transform parent
		{
			get { return m_Parent; }
			set { SetParent(value, true); }
		}

		public void SetParent(Transform parent)
		{
			SetParent(parent, true);
		}

		public void SetParent(Transform newParent, bool worldPositionStays)
		{
			if (ReferenceEquals(newParent, m_Parent)) return;
			for (Transform t = newParent; !ReferenceEquals(t, null); t = t.m_Parent)
				if (ReferenceEquals(t, this))
				{
					Debug.LogError("SetParent: a transform cannot become the child of its own child: " + name);
					return;
				}
			Vector3 pos = position;
			Quaternion rot = rotation;
			Vector3 scale = lossyScale;
			if (!ReferenceEquals(m_Parent, null)) m_Parent.m_Children.Remove(this);
			m_Parent = newParent;
			if (!ReferenceEquals(newParent, null)) newParent.m_Children.Add(this);
			if (worldPositionStays)
			{
				rotation = rot;
				position = pos;
				Vector3 parentScale = ReferenceEquals(newParent, null) ? Vector3.one : newParent.lossyScale;
				m_LocalScale = InverseScale(scale, parentScale);
			}
			LifeCycle.Refresh(m_GameObject);
		}

		public int childCount
		{
			get { return m_Children.Count; }
		}

		public Transform GetChild(int index)
		{
			return m_Children[index];
		}

		/// <summary>
		/// A root transform always gives 0 in this stub and SetSiblingIndex below leaves a root as
		/// it is, unlike Unity, where root objects keep their own order among the scene's roots.
		/// </summary>
		public int GetSiblingIndex()
		{
			return ReferenceEquals(m_Parent, null) ? 0 : m_Parent.m_Children.IndexOf(this);
		}

		public void SetSiblingIndex(int index)
		{
			if (ReferenceEquals(m_Parent, null)) return;
			List<Transform> list = m_Parent.m_Children;
			list.Remove(this);
			if (index < 0) index = 0;
			if (index > list.Count) index = list.Count;
			list.Insert(index, this);
		}

		public void SetAsLastSibling()
		{
			if (!ReferenceEquals(m_Parent, null)) SetSiblingIndex(m_Parent.m_Children.Count);
		}

		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				if (part.Length == 0) continue;
				Transform next = null;
				foreach (Transform child in t.m_Children)
					if (child.m_GameObject.m_Name == part) { next = child; break; }
				if (ReferenceEquals(next, null)) return null;
				t = next;
			}
			return t;
		}

		public Transform FindChild(string name)
		{
			return Find(name);
		}

		public IEnumerator GetEnumerator()
		{
			return new List<Transform>(m_Children).GetEnumerator();
		}

		// Puts another Transform (a RectTransform) in this one's place, keeping the hierarchy.
		internal Transform ReplaceWith(Transform replacement)
		{
			GameObject go = m_GameObject;
			Vector3 oldLocalPosition = localPosition;
			replacement.m_GameObject = go;
			replacement.m_LocalPosition = m_LocalPosition;
			replacement.m_LocalRotation = m_LocalRotation;
			replacement.m_LocalScale = m_LocalScale;
			replacement.m_Parent = m_Parent;
			if (!ReferenceEquals(m_Parent, null)) m_Parent.m_Children[m_Parent.m_Children.IndexOf(this)] = replacement;
			replacement.m_Children.AddRange(m_Children);
			foreach (Transform child in m_Children) child.m_Parent = replacement;
			m_Children.Clear();
			m_Parent = null;
			go.m_Components[go.m_Components.IndexOf(this)] = replacement;
			go.m_Transform = replacement;
			m_Destroyed = true;
			replacement.localPosition = oldLocalPosition;
			World.Register(replacement);
			return replacement;
		}
	}
}
