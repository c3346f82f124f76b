// Stand-in for the Unity engine: GUITexture, a component that shows a texture on screen; nothing is drawn.
namespace UnityEngine
{
	public class GUITexture : Behaviour
	{
		private Texture m_texture;
		private Color m_color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		private Rect m_pixelInset;

		public Texture texture
		{
			get { return m_texture; }
			set { m_texture = value; }
		}

		// The tint; 0.5 in each channel shows the texture as it is.
		public Color color
		{
			get { return m_color; }
			set { m_color = value; }
		}

		// Where on screen the texture is shown, in pixels.
		public Rect pixelInset
		{
			get { return m_pixelInset; }
			set { m_pixelInset = value; }
		}
	}
}
