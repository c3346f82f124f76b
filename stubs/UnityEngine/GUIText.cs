// Stand-in for the Unity engine: GUIText, a component that shows a text on screen; nothing is drawn.
namespace UnityEngine
{
	public class GUIText : Behaviour
	{
	}
}
