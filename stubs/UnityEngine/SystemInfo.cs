// Stand-in for the Unity engine: SystemInfo, facts about the device.
using System;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public class SystemInfo
	{
		private static string s_strDeviceUniqueIdentifier;

		// A stable id of this machine: the SHA-1 of its name, in hex.
		public static string deviceUniqueIdentifier
		{
			get
			{
				if (s_strDeviceUniqueIdentifier == null)
				{
					byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName));
					s_strDeviceUniqueIdentifier = Convert.ToHexString(hash).ToLowerInvariant();
				}
				return s_strDeviceUniqueIdentifier;
			}
		}
	}
}
