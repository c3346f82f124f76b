// Stand-in for the Unity engine: AudioClip, a sound; the stand-in's clips are silent and have no length.
namespace UnityEngine
{
	public class AudioClip : Object
	{
	}
}
