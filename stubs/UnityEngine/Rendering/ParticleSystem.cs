// Stand-in of the Unity engine for headless runs: ParticleSystem (no particles). It records Play,
// Stop and Pause; a non-looping system stops playing once its duration has run out in scaled time.
namespace UnityEngine
{
	public partial class ParticleSystem : Component
	{
		public float duration { get; } = 5f;
		public bool loop = true;
		public float playbackSpeed = 1f;

		bool m_Playing, m_Paused;
		float m_StartTime;

		public bool isPlaying
		{
			get
			{
				if (m_Playing && !loop && (Time.time - m_StartTime) * playbackSpeed >= duration) m_Playing = false;
				return m_Playing;
			}
		}

		public void Play()
		{
			foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>(true))
			{
				if (!ps.m_Paused) ps.m_StartTime = Time.time;
				ps.m_Playing = true;
				ps.m_Paused = false;
			}
		}

		public void Stop()
		{
			foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>(true))
			{
				ps.m_Playing = false;
				ps.m_Paused = false;
			}
		}

		public void Pause()
		{
			foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>(true))
			{
				if (ps.isPlaying) { ps.m_Playing = false; ps.m_Paused = true; }
			}
		}
	}
}
