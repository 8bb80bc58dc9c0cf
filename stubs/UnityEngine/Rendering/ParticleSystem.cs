// Stand-in of the Unity engine for headless runs: ParticleSystem (no particles). It records Play,
// Stop and Pause; a non-looping system stops playing once its duration has run out in scaled time.
namespace UnityEngine
{
	public partial class ParticleSystem : Component
	{
		public float duration { get; set; } = 5f;
		public bool loop = true;
		public float playbackSpeed = 1f;

		// Stand-in records for tests.
		public int playCount, stopCount, pauseCount;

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
		public bool isPaused { get { return m_Paused; } }
		public bool isStopped { get { return !isPlaying && !m_Paused; } }

		public void Play() { Play(true); }
		public void Play(bool withChildren)
		{
			foreach (ParticleSystem ps in Targets(withChildren))
			{
				if (!ps.m_Paused) ps.m_StartTime = Time.time;
				ps.m_Playing = true;
				ps.m_Paused = false;
				ps.playCount++;
			}
		}

		public void Stop() { Stop(true); }
		public void Stop(bool withChildren)
		{
			foreach (ParticleSystem ps in Targets(withChildren))
			{
				ps.m_Playing = false;
				ps.m_Paused = false;
				ps.stopCount++;
			}
		}

		public void Pause() { Pause(true); }
		public void Pause(bool withChildren)
		{
			foreach (ParticleSystem ps in Targets(withChildren))
			{
				if (ps.isPlaying) { ps.m_Playing = false; ps.m_Paused = true; }
				ps.pauseCount++;
			}
		}

		ParticleSystem[] Targets(bool withChildren)
		{
			return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new ParticleSystem[] { this };
		}
	}
}
