// Stand-in for the Unity engine: GUILayoutOption, a size option for a GUILayout control.
namespace UnityEngine
{
	public sealed class GUILayoutOption
	{
	}
}
