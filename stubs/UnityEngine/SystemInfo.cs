// Stand-in for the Unity engine: SystemInfo, facts about the device. The device is the install: its id belongs to EngineHost.DataFolder, so two data folders are two devices.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public class SystemInfo
	{
		private static string s_strDeviceUniqueIdentifier;
		private static string s_strDeviceFolder;

		// A stable id of this install, in hex: the SHA-1 of the machine's name for the folder beside the program (the default),
		// of the machine's name, a newline and the folder's full path for any other data folder.
		public static string deviceUniqueIdentifier
		{
			get
			{
				string strFolder = Path.TrimEndingDirectorySeparator(Path.GetFullPath(EngineHost.DataFolder));
				if (s_strDeviceFolder != strFolder)
				{
					string strSource = Environment.MachineName;
					if (strFolder != Path.TrimEndingDirectorySeparator(Path.GetFullPath(AppContext.BaseDirectory)))
					{
						strSource += "\n" + strFolder;
					}
					byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes(strSource));
					s_strDeviceUniqueIdentifier = Convert.ToHexString(hash).ToLowerInvariant();
					s_strDeviceFolder = strFolder;
				}
				return s_strDeviceUniqueIdentifier;
			}
		}
	}
}
