// Stand-in of the Unity engine for headless runs: UnityEngine.Behaviour, a component that can be
// enabled or disabled. Changing enabled runs OnEnable/OnDisable on scripts.
namespace UnityEngine
{
	public partial class Behaviour : Component
	{
		internal bool m_Enabled = true;

		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value) return;
				m_Enabled = value;
				MonoBehaviour mb = this as MonoBehaviour;
				if (!ReferenceEquals(mb, null)) LifeCycle.UpdateState(mb);
			}
		}

		public bool isActiveAndEnabled
		{
			get { return m_Enabled && !ReferenceEquals(m_GameObject, null) && m_GameObject.activeInHierarchy; }
		}
	}
}
