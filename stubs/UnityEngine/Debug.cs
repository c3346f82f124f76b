// Stand-in for the Unity engine: Debug, the log; every line goes to standard output.
using System;

namespace UnityEngine
{
	public class Debug
	{
		public static void Log(object message)
		{
			Console.WriteLine(ToText(message));
		}

		public static void LogWarning(object message)
		{
			Console.WriteLine("Warning: " + ToText(message));
		}

		public static void LogError(object message)
		{
			Console.WriteLine("Error: " + ToText(message));
		}

		public static void LogException(Exception exception)
		{
			Console.WriteLine("Exception: " + exception);
		}

		/// <summary>
		/// Unity compiles Assert calls only when UNITY_ASSERTIONS is defined, whereas this stub
		/// always checks.
		/// </summary>
		public static void Assert(bool condition, string message)
		{
			if (!condition)
			{
				LogError("Assertion failed: " + message);
			}
		}

		private static string ToText(object message)
		{
			return message == null ? "Null" : message.ToString();
		}
	}
}
