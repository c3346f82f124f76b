// Stand-in for the Unity engine: TextureFormat, how a texture stores its pixels (values as in Unity).
namespace UnityEngine
{
	public enum TextureFormat
	{
		ARGB32 = 5,
		RGB24 = 3,
		RGBA32 = 4,
	}
}
