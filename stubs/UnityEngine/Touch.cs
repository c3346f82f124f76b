// Stand-in for the Unity engine: Touch, one finger on the screen as the host fed it.
namespace UnityEngine
{
	public struct Touch
	{
		private TouchPhase m_ePhase;
		private Vector2 m_vPosition;

		internal Touch(TouchPhase ePhase, Vector2 vPosition)
		{
			m_ePhase = ePhase;
			m_vPosition = vPosition;
		}

		public TouchPhase phase
		{
			get { return m_ePhase; }
		}

		// Screen pixels, origin at the bottom left.
		public Vector2 position
		{
			get { return m_vPosition; }
		}
	}
}
