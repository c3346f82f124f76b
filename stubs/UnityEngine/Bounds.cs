// Stand-in for the Unity engine: Bounds, an axis-aligned box given by its centre and size.
namespace UnityEngine
{
	public struct Bounds
	{
		private Vector3 m_vCenter;
		private Vector3 m_vSize;

		public Bounds(Vector3 center, Vector3 size)
		{
			m_vCenter = center;
			m_vSize = size;
		}

		public Vector3 center
		{
			get { return m_vCenter; }
		}

		public Vector3 size
		{
			get { return m_vSize; }
		}
	}
}
