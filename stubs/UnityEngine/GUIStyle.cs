// Stand-in for the Unity engine: GUIStyle, how a GUI control's text looks.
namespace UnityEngine
{
	public class GUIStyle
	{
		private Font m_font;
		private int m_nFontSize;
		private FontStyle m_eFontStyle;
		private TextAnchor m_eAlignment;
		private bool m_bWordWrap;

		public GUIStyle()
		{
		}

		// A copy of the other style.
		public GUIStyle(GUIStyle other)
		{
			m_font = other.m_font;
			m_nFontSize = other.m_nFontSize;
			m_eFontStyle = other.m_eFontStyle;
			m_eAlignment = other.m_eAlignment;
			m_bWordWrap = other.m_bWordWrap;
		}

		public Font font
		{
			get { return m_font; }
			set { m_font = value; }
		}

		// 0 for the font's own size.
		public int fontSize
		{
			get { return m_nFontSize; }
			set { m_nFontSize = value; }
		}

		public FontStyle fontStyle
		{
			get { return m_eFontStyle; }
			set { m_eFontStyle = value; }
		}

		public TextAnchor alignment
		{
			get { return m_eAlignment; }
			set { m_eAlignment = value; }
		}

		public bool wordWrap
		{
			get { return m_bWordWrap; }
			set { m_bWordWrap = value; }
		}
	}
}
