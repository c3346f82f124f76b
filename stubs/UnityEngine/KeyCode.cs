// Stand-in for the Unity engine: KeyCode, the keys that the game reads (Unity's numbers).
namespace UnityEngine
{
	public enum KeyCode
	{
		Escape = 27,
		A = 97,
		C = 99,
		D = 100,
		S = 115,
		W = 119,
		F1 = 282,
		F2 = 283,
		F3 = 284,
		F4 = 285,
		F5 = 286,
		F6 = 287,
		F7 = 288,
		F8 = 289,
		F9 = 290,
		F10 = 291,
		F11 = 292,
		F12 = 293,
		Menu = 319,
	}
}
