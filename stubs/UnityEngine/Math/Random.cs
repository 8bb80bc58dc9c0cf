// Stand-in of the Unity engine for headless runs: UnityEngine.Random, seeded and deterministic.
namespace UnityEngine
{
	public sealed partial class Random
	{
		static System.Random rng = new System.Random(0);

		// [0, 1], both ends included as in Unity.
		public static float value { get { return (float)(rng.Next(0, 16777217) / 16777216.0); } }

		public static float Range(float min, float max) { return min + (max - min) * value; }

		// max is excluded unless min == max; when min > max the result lies in (max, min].
		public static int Range(int min, int max)
		{
			if (min == max) return min;
			if (min < max) return min + rng.Next(max - min);
			return min - rng.Next(min - max);
		}

		public static Vector3 insideUnitSphere
		{
			get
			{
				while (true)
				{
					Vector3 v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
					if (v.sqrMagnitude <= 1f) return v;
				}
			}
		}
	}
}
