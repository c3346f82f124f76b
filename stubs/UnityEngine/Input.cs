// Stand-in for the Unity engine: Input, fed by the host (EngineHost.Press/Move/Release, KeyDown/KeyUp, ScrollWheel, Type). Events are applied at the start of the next frame, at most one pointer event and one change per key a frame, so a press and its release always fall on different frames. The one pointer is both the left mouse button and touch 0.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Input
	{
		internal enum EInputEvent
		{
			Press,
			Move,
			Release,
			KeyDown,
			KeyUp,
			Scroll,
			Text,
		}

		private struct InputEvent
		{
			internal EInputEvent m_eEvent;
			internal float m_fX;
			internal float m_fY;
			internal KeyCode m_eKey;
			internal string m_strText;
		}

		private static Queue<InputEvent> s_queueEvents = new Queue<InputEvent>();

		private static bool s_bPointerDown;
		private static bool s_bPointerEventThisFrame;
		private static Vector2 s_vPointer = Vector2.zero;
		private static Vector2 s_vLastPress = new Vector2(-1f, -1f);
		private static Touch[] s_arrTouches = new Touch[0];
		private static TouchPhase s_eTouchPhase;
		private static bool s_bTouchEndedThisFrame;

		private static HashSet<KeyCode> s_setKeysHeld = new HashSet<KeyCode>();
		private static HashSet<KeyCode> s_setKeysDown = new HashSet<KeyCode>();
		private static HashSet<KeyCode> s_setKeysChanged = new HashSet<KeyCode>();

		private static float s_fScrollWheel;
		private static string s_strInputString = string.Empty;
		private static LocationService s_location = new LocationService();

		// The pointer in screen pixels, origin at the bottom left.
		public static Vector3 mousePosition
		{
			get { return new Vector3(s_vPointer.x, s_vPointer.y, 0f); }
		}

		public static bool GetMouseButton(int button)
		{
			return button == 0 && s_bPointerDown;
		}

		// The touch of the pointer while it is down, and on the frame it is released (phase Ended).
		public static Touch[] touches
		{
			get { return (Touch[])s_arrTouches.Clone(); }
		}

		public static bool GetKey(KeyCode key)
		{
			return s_setKeysHeld.Contains(key);
		}

		// True on the one frame that the key went down.
		public static bool GetKeyDown(KeyCode key)
		{
			return s_setKeysDown.Contains(key);
		}

		// "Mouse ScrollWheel" is what the host scrolled for this frame; other axes rest at 0.
		public static float GetAxis(string axisName)
		{
			return axisName == "Mouse ScrollWheel" ? s_fScrollWheel : 0f;
		}

		public static LocationService location
		{
			get { return s_location; }
		}

		// The characters typed this frame.
		internal static string inputString
		{
			get { return s_strInputString; }
		}

		// Where the pointer last went down, origin at the bottom left; a text field there has the keyboard.
		internal static Vector2 lastPressPosition
		{
			get { return s_vLastPress; }
		}

		// ePointerEvent is Press, Move or Release.
		internal static void EnqueuePointer(EInputEvent ePointerEvent, float x, float y)
		{
			InputEvent inputEvent = new InputEvent();
			inputEvent.m_eEvent = ePointerEvent;
			inputEvent.m_fX = x;
			inputEvent.m_fY = y;
			s_queueEvents.Enqueue(inputEvent);
		}

		internal static void EnqueueKey(KeyCode key, bool bDown)
		{
			InputEvent inputEvent = new InputEvent();
			inputEvent.m_eEvent = bDown ? EInputEvent.KeyDown : EInputEvent.KeyUp;
			inputEvent.m_eKey = key;
			s_queueEvents.Enqueue(inputEvent);
		}

		internal static void EnqueueScroll(float fDelta)
		{
			InputEvent inputEvent = new InputEvent();
			inputEvent.m_eEvent = EInputEvent.Scroll;
			inputEvent.m_fX = fDelta;
			s_queueEvents.Enqueue(inputEvent);
		}

		internal static void EnqueueText(string strText)
		{
			InputEvent inputEvent = new InputEvent();
			inputEvent.m_eEvent = EInputEvent.Text;
			inputEvent.m_strText = strText;
			s_queueEvents.Enqueue(inputEvent);
		}

		// Applies the queued events that fit into this frame, in order.
		internal static void NextFrame()
		{
			s_bPointerEventThisFrame = false;
			s_setKeysDown.Clear();
			s_setKeysChanged.Clear();
			s_fScrollWheel = 0f;
			s_strInputString = string.Empty;
			s_bTouchEndedThisFrame = false;
			s_eTouchPhase = TouchPhase.Stationary;
			while (s_queueEvents.Count > 0 && FitsThisFrame(s_queueEvents.Peek()))
			{
				Apply(s_queueEvents.Dequeue());
			}
			UpdateTouches();
		}

		// One pointer event a frame, one change of each key a frame.
		private static bool FitsThisFrame(InputEvent inputEvent)
		{
			switch (inputEvent.m_eEvent)
			{
				case EInputEvent.Press:
				case EInputEvent.Move:
				case EInputEvent.Release:
					return !s_bPointerEventThisFrame;
				case EInputEvent.KeyDown:
				case EInputEvent.KeyUp:
					return !s_setKeysChanged.Contains(inputEvent.m_eKey);
				default:
					return true;
			}
		}

		private static void Apply(InputEvent inputEvent)
		{
			switch (inputEvent.m_eEvent)
			{
				case EInputEvent.Press:
				case EInputEvent.Move:
				case EInputEvent.Release:
					s_bPointerEventThisFrame = true;
					s_vPointer = new Vector2(inputEvent.m_fX, inputEvent.m_fY);
					if (inputEvent.m_eEvent == EInputEvent.Press)
					{
						s_eTouchPhase = s_bPointerDown ? TouchPhase.Moved : TouchPhase.Began;
						if (!s_bPointerDown)
						{
							s_vLastPress = s_vPointer;
						}
						s_bPointerDown = true;
					}
					else if (inputEvent.m_eEvent == EInputEvent.Release)
					{
						s_bTouchEndedThisFrame = s_bPointerDown;
						s_bPointerDown = false;
					}
					else
					{
						s_eTouchPhase = TouchPhase.Moved;
					}
					break;
				case EInputEvent.KeyDown:
					s_setKeysChanged.Add(inputEvent.m_eKey);
					if (s_setKeysHeld.Add(inputEvent.m_eKey))
					{
						s_setKeysDown.Add(inputEvent.m_eKey);
					}
					break;
				case EInputEvent.KeyUp:
					s_setKeysChanged.Add(inputEvent.m_eKey);
					s_setKeysHeld.Remove(inputEvent.m_eKey);
					break;
				case EInputEvent.Scroll:
					s_fScrollWheel += inputEvent.m_fX;
					break;
				case EInputEvent.Text:
					s_strInputString += inputEvent.m_strText;
					break;
			}
		}

		private static void UpdateTouches()
		{
			if (s_bPointerDown)
			{
				s_arrTouches = new Touch[] { new Touch(s_eTouchPhase, s_vPointer) };
			}
			else if (s_bTouchEndedThisFrame)
			{
				s_arrTouches = new Touch[] { new Touch(TouchPhase.Ended, s_vPointer) };
			}
			else
			{
				s_arrTouches = new Touch[0];
			}
		}

		internal static void Reset()
		{
			s_queueEvents.Clear();
			s_bPointerDown = false;
			s_bPointerEventThisFrame = false;
			s_vPointer = Vector2.zero;
			s_vLastPress = new Vector2(-1f, -1f);
			s_arrTouches = new Touch[0];
			s_bTouchEndedThisFrame = false;
			s_setKeysHeld.Clear();
			s_setKeysDown.Clear();
			s_setKeysChanged.Clear();
			s_fScrollWheel = 0f;
			s_strInputString = string.Empty;
			s_location = new LocationService();
		}
	}
}
