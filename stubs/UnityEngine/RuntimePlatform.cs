// Stand-in for the Unity engine: RuntimePlatform, the platforms that the game tells apart (Unity's numbers).
namespace UnityEngine
{
	public enum RuntimePlatform
	{
		WindowsPlayer = 2,
		WindowsWebPlayer = 5,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11,
	}
}
