// Stand-in of the Unity engine for headless runs: UnityEngine.AsyncOperation (scene loads). It is
// also an IEnumerator, so a coroutine yielding it is polled each frame until it is done.
using System.Collections;

namespace UnityEngine
{
	public partial class AsyncOperation : YieldInstruction, IEnumerator
	{
		bool m_IsDone;

		public bool isDone
		{
			get { return m_IsDone; }
		}

		internal void Complete()
		{
			m_IsDone = true;
		}

		bool IEnumerator.MoveNext()
		{
			return !m_IsDone;
		}

		void IEnumerator.Reset()
		{
		}

		object IEnumerator.Current
		{
			get { return null; }
		}
	}
}
