// Stand-in of the Unity engine for headless runs: the namespace of the "Unity UI Extensions" package.
// The scripts import it but use none of its types.
namespace UnityEngine.UI.Extensions
{
	internal static class NamespaceMarker { }
}
