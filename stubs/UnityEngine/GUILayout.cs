// Stand-in for the Unity engine: GUILayout, automatically laid-out interface controls; nothing is drawn and nothing is clicked.
namespace UnityEngine
{
	public class GUILayout
	{
		public static GUILayoutOption Width(float width)
		{
			return new GUILayoutOption();
		}

		public static GUILayoutOption Height(float height)
		{
			return new GUILayoutOption();
		}

		// Nothing scrolls, so the position stays as it is.
		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options)
		{
			return scrollPosition;
		}

		public static void EndScrollView()
		{
		}

		public static void Box(string text, params GUILayoutOption[] options)
		{
		}

		// No one clicks, so the button is never pressed.
		public static bool Button(string text, params GUILayoutOption[] options)
		{
			return false;
		}

		public static void Space(float pixels)
		{
		}
	}
}
