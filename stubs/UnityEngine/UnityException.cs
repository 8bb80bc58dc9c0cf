// Stand-in of the Unity engine for headless runs: UnityEngine.UnityException.
using System;

namespace UnityEngine
{
	public partial class UnityException : Exception
	{
		public UnityException() : base("A Unity Runtime error occurred!") { }
	}
}
