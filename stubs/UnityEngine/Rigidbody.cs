// Stand-in of the Unity engine for headless runs: UnityEngine.Rigidbody. There is no dynamics:
// bodies move only by their transforms (as kinematic ones); trigger messages of the colliders
// below a Rigidbody also reach the Rigidbody's object, as in Unity.
namespace UnityEngine
{
	public partial class Rigidbody : Component
	{
	}
}
