// Stand-in for the Unity engine: Event, the GUI event being handled; the frame loop sends OnGUI once a frame with a repaint event, and Event.current is null outside it.
namespace UnityEngine
{
	public class Event
	{
		private EventType m_eType;

		internal Event(EventType eType)
		{
			m_eType = eType;
		}

		public static Event current
		{
			get { return Engine.s_currentEvent; }
		}

		public EventType type
		{
			get { return m_eType; }
		}
	}
}
