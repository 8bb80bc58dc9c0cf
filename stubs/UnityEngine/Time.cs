// Stand-in of the Unity engine for headless runs: UnityEngine.Time on a simulated clock that the
// frame loop (Engine.RunFrames) advances at 60 frames per second; nothing waits on the wall clock.
namespace UnityEngine
{
	public partial class Time
	{
		internal const float FrameLength = 1f / 60f;

		internal static double s_Time;
		internal static double s_FixedTime;
		internal static double s_Realtime;
		internal static float s_DeltaTime;
		internal static float s_TimeScale = 1f;
		internal static float s_FixedDeltaTime = 0.02f;
		internal static bool s_InFixedStep;
		internal static int s_FrameCount;

		internal static void Reset()
		{
			s_Time = 0;
			s_FixedTime = 0;
			s_Realtime = 0;
			s_DeltaTime = 0f;
			s_TimeScale = 1f;
			s_FixedDeltaTime = 0.02f;
			s_InFixedStep = false;
			s_FrameCount = 0;
		}

		public static float time
		{
			get { return s_InFixedStep ? (float)s_FixedTime : (float)s_Time; }
		}

		public static float deltaTime
		{
			get { return s_InFixedStep ? s_FixedDeltaTime : s_DeltaTime; }
		}

		public static float fixedTime
		{
			get { return (float)s_FixedTime; }
		}

		public static float fixedDeltaTime
		{
			get { return s_FixedDeltaTime; }
			set { s_FixedDeltaTime = value; }
		}

		public static float timeScale
		{
			get { return s_TimeScale; }
			set { s_TimeScale = value < 0f ? 0f : value; }
		}

		public static float realtimeSinceStartup
		{
			get { return (float)s_Realtime; }
		}

		public static int frameCount
		{
			get { return s_FrameCount; }
		}
	}
}
