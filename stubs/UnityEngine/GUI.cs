// Stand-in for the Unity engine: GUI, the immediate-mode interface drawn in OnGUI; nothing is drawn or clicked, and a password field takes what the host types.
namespace UnityEngine
{
	public class GUI
	{
		public delegate void WindowFunction(int id);

		private static GUISkin s_skin;

		// The styles in use; changes to them last.
		public static GUISkin skin
		{
			get
			{
				if (s_skin == null)
				{
					s_skin = new GUISkin();
				}
				return s_skin;
			}
		}

		// No one clicks, so the button is never pressed.
		public static bool Button(Rect position, string text, GUIStyle style)
		{
			return false;
		}

		// While the last press was inside the field (as a tap gives a phone's text field the keyboard), the characters typed
		// this frame are added, up to maxLength.
		public static string PasswordField(Rect position, string password, char maskChar, int maxLength, GUIStyle style)
		{
			Vector2 vPress = Input.lastPressPosition;
			float fY = Screen.height - vPress.y;
			if (vPress.x < position.xMin || vPress.x >= position.xMax || fY < position.yMin || fY >= position.yMax)
			{
				return password;
			}
			string strText = password + Input.inputString;
			return strText.Length > maxLength ? strText.Substring(0, maxLength) : strText;
		}

		// Runs the window's contents function, as Unity does each OnGUI, and returns the window's rectangle.
		public static Rect Window(int id, Rect clientRect, WindowFunction func, string text, GUIStyle style)
		{
			func(id);
			return clientRect;
		}

		public static void FocusWindow(int windowID)
		{
		}
	}
}
