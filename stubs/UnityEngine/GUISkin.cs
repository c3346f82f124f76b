// Stand-in for the Unity engine: GUISkin, the set of styles that GUI controls use.
namespace UnityEngine
{
	public sealed class GUISkin : ScriptableObject
	{
		private GUIStyle m_box = new GUIStyle();
		private GUIStyle m_button = new GUIStyle();
		private GUIStyle m_textField = new GUIStyle();
		private GUIStyle m_window = new GUIStyle();

		public GUIStyle box
		{
			get { return m_box; }
		}

		public GUIStyle button
		{
			get { return m_button; }
		}

		public GUIStyle textField
		{
			get { return m_textField; }
		}

		public GUIStyle window
		{
			get { return m_window; }
		}
	}
}
