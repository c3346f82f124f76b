// Stand-in for the Unity engine: GUI, the immediate-mode interface drawn in OnGUI; nothing is drawn and nothing is clicked or typed.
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

		// No one types, so the text stays as it is.
		public static string PasswordField(Rect position, string password, char maskChar, int maxLength, GUIStyle style)
		{
			return password;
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
