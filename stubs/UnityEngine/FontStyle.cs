// Stand-in for the Unity engine: FontStyle, plain or bold text (values as in Unity).
namespace UnityEngine
{
	public enum FontStyle
	{
		Normal = 0,
		Bold = 1,
	}
}
