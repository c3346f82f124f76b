// Stand-in for the Unity engine: RenderTexture, a texture that cameras render into; nothing is drawn, so it holds no pixels.
namespace UnityEngine
{
	public class RenderTexture : Texture
	{
		private static RenderTexture s_active;

		// depth is the depth buffer's bit count.
		public RenderTexture(int width, int height, int depth)
		{
			m_nWidth = width;
			m_nHeight = height;
		}

		// The target that Texture2D.ReadPixels reads from; null for the screen.
		public static RenderTexture active
		{
			get { return s_active; }
			set { s_active = value; }
		}
	}
}
