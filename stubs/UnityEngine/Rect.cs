// Stand-in for the Unity engine: Rect, a rectangle given by its corner (x, y) and size.
namespace UnityEngine
{
	public struct Rect
	{
		private float m_fX;
		private float m_fY;
		private float m_fWidth;
		private float m_fHeight;

		public Rect(float left, float top, float width, float height)
		{
			m_fX = left;
			m_fY = top;
			m_fWidth = width;
			m_fHeight = height;
		}

		public float width
		{
			get { return m_fWidth; }
		}

		public float height
		{
			get { return m_fHeight; }
		}

		public float xMin
		{
			get { return m_fX; }
		}

		public float yMin
		{
			get { return m_fY; }
		}

		public float xMax
		{
			get { return m_fX + m_fWidth; }
		}

		public float yMax
		{
			get { return m_fY + m_fHeight; }
		}
	}
}
