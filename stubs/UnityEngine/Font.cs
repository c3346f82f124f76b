// Stand-in for the Unity engine: Font, a typeface for GUI text.
namespace UnityEngine
{
	public class Font : Object
	{
	}
}
