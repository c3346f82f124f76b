// Stand-in for the Unity engine: Texture, the base of images, with their size in pixels.
namespace UnityEngine
{
	public class Texture : Object
	{
		internal int m_nWidth;
		internal int m_nHeight;

		public virtual int width
		{
			get { return m_nWidth; }
		}

		public virtual int height
		{
			get { return m_nHeight; }
		}

		// An id that differs between textures (there is no graphics device: the object's id).
		public int GetNativeTextureID()
		{
			return GetInstanceID();
		}
	}
}
