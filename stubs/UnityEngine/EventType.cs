// Stand-in for the Unity engine: EventType, the kinds of GUI event (only the repaint that the frame loop sends; Unity's number).
namespace UnityEngine
{
	public enum EventType
	{
		repaint = 7,
	}
}
