// Stand-in for the Unity engine: SleepTimeout, the values of Screen.sleepTimeout.
namespace UnityEngine
{
	public class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}
}
