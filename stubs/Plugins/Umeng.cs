// Stand-in for the Umeng analytics SDK: events are written to the log and sent nowhere.
using UnityEngine;

namespace Umeng
{
	/// <summary>
	/// Keeps the app key and channel, logs events only while logging is enabled, sends nothing.
	/// </summary>
	public class Analytics
	{
		public static string AppKey { get; private set; }
		public static string ChannelId { get; private set; }
		static bool ms_bLogEnabled;

		public static void StartWithAppKeyAndChannelId(string appKey, string channelId)
		{
			AppKey = appKey;
			ChannelId = channelId;
		}

		public static void SetLogEnabled(bool value)
		{
			ms_bLogEnabled = value;
		}

		public static void Event(string eventId)
		{
			Event(eventId, null);
		}

		public static void Event(string eventId, string label)
		{
			if (ms_bLogEnabled)
				Debug.Log("Analytics event " + eventId + (label != null ? " " + label : ""));
		}

		public static void onPause()
		{
		}

		public static void onResume(string appKey, string channelId)
		{
		}

		public static void onKillProcess()
		{
		}
	}

	public class GA : Analytics
	{
		public static void StartLevel(string level)
		{
			Event("StartLevel", level);
		}
	}
}
