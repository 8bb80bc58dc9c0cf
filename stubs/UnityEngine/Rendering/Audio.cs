// Stand-in of the Unity engine for headless runs: AudioClip, AudioSource, Light. No sound is made;
// AudioSource.PlayClipAtPoint records the clips it was asked to play.
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class AudioClip : Object
	{
	}

	public partial class AudioSource : Behaviour
	{
		// Stand-in record for tests: every clip passed to PlayClipAtPoint, in order.
		public static readonly List<AudioClip> PlayedAtPoint = new List<AudioClip>();

		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { PlayedAtPoint.Add(clip); }
	}

	public partial class Light : Behaviour
	{
		public float intensity = 1f;
		public float range = 10f;
	}
}
