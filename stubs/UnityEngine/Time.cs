// Stand-in for the Unity engine: Time, the frame clock. It advances by the host's fixed step a frame, so a run is the same however fast it goes.
namespace UnityEngine
{
	public class Time
	{
		// Scaled seconds since the start, as of the beginning of this frame.
		public static float time
		{
			get { return Engine.s_fTime; }
		}

		// Scaled seconds that the last frame took.
		public static float deltaTime
		{
			get { return Engine.s_fDeltaTime; }
		}

		// How fast scaled time goes: 0 stops time and deltaTime, 1 is real speed.
		public static float timeScale
		{
			get { return Engine.s_fTimeScale; }
			set { Engine.s_fTimeScale = value < 0f ? 0f : value; }
		}

		public static int frameCount
		{
			get { return Engine.s_nFrameCount; }
		}

		// Unscaled seconds since the start: the sum of the frame steps, whatever the time scale.
		public static float realtimeSinceStartup
		{
			get { return Engine.s_fRealtime; }
		}

		// Scaled seconds since the last scene load.
		public static float timeSinceLevelLoad
		{
			get { return Engine.s_fTime - Engine.s_fLevelLoadTime; }
		}
	}
}
