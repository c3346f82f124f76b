// Stand-in for the Unity engine: Screen, the size that the host sets (EngineHost.SetScreenSize) and the sleep setting.
namespace UnityEngine
{
	public class Screen
	{
		internal static int s_nWidth = 800;
		internal static int s_nHeight = 480;
		private static int s_nSleepTimeout = SleepTimeout.SystemSetting;

		public static int width
		{
			get { return s_nWidth; }
		}

		public static int height
		{
			get { return s_nHeight; }
		}

		public static int sleepTimeout
		{
			get { return s_nSleepTimeout; }
			set { s_nSleepTimeout = value; }
		}
	}
}
