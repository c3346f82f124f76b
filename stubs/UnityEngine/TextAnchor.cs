// Stand-in for the Unity engine: TextAnchor, where text sits in its rectangle (values as in Unity).
namespace UnityEngine
{
	public enum TextAnchor
	{
		UpperLeft = 0,
		MiddleCenter = 4,
	}
}
