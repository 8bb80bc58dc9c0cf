// Stand-in of the Unity engine for headless runs: UnityEngine.Input. The host (Engine.Touch,
// Engine.PressKey) queues pointer states and key presses; each frame takes the next pointer state,
// which is both the mouse (button 0) and touch 0, like Unity on a phone.
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class Input
	{
		struct PointerState
		{
			public Vector2 position;
			public bool down;
		}

		static readonly Queue<PointerState> s_Queue = new Queue<PointerState>();
		static Vector2 s_Position;
		static bool s_Down, s_WasDown;
		static HashSet<KeyCode> s_PendingKeys = new HashSet<KeyCode>();
		static HashSet<KeyCode> s_KeysDown = new HashSet<KeyCode>();

		internal static void Reset()
		{
			s_Queue.Clear();
			s_Position = Vector2.zero;
			s_Down = s_WasDown = false;
			s_PendingKeys = new HashSet<KeyCode>();
			s_KeysDown = new HashSet<KeyCode>();
		}

		internal static void QueuePointer(Vector2 position, bool down)
		{
			PointerState s = new PointerState();
			s.position = position;
			s.down = down;
			s_Queue.Enqueue(s);
		}

		internal static void QueueKey(KeyCode key)
		{
			s_PendingKeys.Add(key);
		}

		internal static void BeginFrame()
		{
			s_WasDown = s_Down;
			if (s_Queue.Count > 0)
			{
				PointerState s = s_Queue.Dequeue();
				s_Position = s.position;
				s_Down = s.down;
			}
			s_KeysDown = s_PendingKeys;
			s_PendingKeys = new HashSet<KeyCode>();
		}

		public static Vector3 mousePosition
		{
			get { return new Vector3(s_Position.x, s_Position.y, 0f); }
		}

		public static bool GetMouseButton(int button)
		{
			return button == 0 && s_Down;
		}

		public static bool GetMouseButtonDown(int button)
		{
			return button == 0 && s_Down && !s_WasDown;
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return s_KeysDown.Contains(key);
		}
	}
}
