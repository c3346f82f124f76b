// Stand-in for the Unity engine: PlayerPrefs, small saved settings. Kept in the file PlayerPrefs.txt in EngineHost.DataFolder: read at first use, written on Save and when the application quits. A line is "i" or "s", the key and the value, separated by tabs (tab, newline and backslash escaped).
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class PlayerPrefs
	{
		internal const string FileName = "PlayerPrefs.txt";

		// Values are int or string.
		private static Dictionary<string, object> s_dictValues;

		private static Dictionary<string, object> Values
		{
			get
			{
				if (s_dictValues == null)
				{
					s_dictValues = Load();
				}
				return s_dictValues;
			}
		}

		public static bool HasKey(string key)
		{
			return Values.ContainsKey(key);
		}

		// 0 when the key is missing or holds a string.
		public static int GetInt(string key)
		{
			object value;
			if (Values.TryGetValue(key, out value) && value is int)
			{
				return (int)value;
			}
			return 0;
		}

		public static void SetInt(string key, int value)
		{
			Values[key] = value;
		}

		// "" when the key is missing or holds an int.
		public static string GetString(string key)
		{
			object value;
			if (Values.TryGetValue(key, out value) && value is string)
			{
				return (string)value;
			}
			return "";
		}

		public static void SetString(string key, string value)
		{
			Values[key] = value ?? "";
		}

		public static void DeleteKey(string key)
		{
			Values.Remove(key);
		}

		// Writes all values to the file.
		public static void Save()
		{
			if (s_dictValues == null)
			{
				return;
			}
			StringBuilder builder = new StringBuilder();
			foreach (KeyValuePair<string, object> pair in s_dictValues)
			{
				builder.Append(pair.Value is int ? "i" : "s");
				builder.Append('\t');
				builder.Append(Escape(pair.Key));
				builder.Append('\t');
				builder.Append(pair.Value is int ? ((int)pair.Value).ToString(CultureInfo.InvariantCulture) : Escape((string)pair.Value));
				builder.Append('\n');
			}
			Directory.CreateDirectory(EngineHost.DataFolder);
			File.WriteAllText(FilePath, builder.ToString(), new UTF8Encoding(false));
		}

		private static string FilePath
		{
			get { return Path.Combine(EngineHost.DataFolder, FileName); }
		}

		private static Dictionary<string, object> Load()
		{
			Dictionary<string, object> dictValues = new Dictionary<string, object>();
			if (!File.Exists(FilePath))
			{
				return dictValues;
			}
			foreach (string line in File.ReadAllLines(FilePath, Encoding.UTF8))
			{
				string[] parts = line.Split('\t');
				if (parts.Length != 3)
				{
					continue;
				}
				string key = Unescape(parts[1]);
				int nValue;
				if (parts[0] == "i" && int.TryParse(parts[2], NumberStyles.Integer, CultureInfo.InvariantCulture, out nValue))
				{
					dictValues[key] = nValue;
				}
				else if (parts[0] == "s")
				{
					dictValues[key] = Unescape(parts[2]);
				}
			}
			return dictValues;
		}

		private static string Escape(string text)
		{
			return text.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
		}

		private static string Unescape(string text)
		{
			StringBuilder builder = new StringBuilder(text.Length);
			for (int i = 0; i < text.Length; i++)
			{
				char c = text[i];
				if (c == '\\' && i + 1 < text.Length)
				{
					i++;
					char next = text[i];
					builder.Append(next == 't' ? '\t' : next == 'n' ? '\n' : next == 'r' ? '\r' : next);
				}
				else
				{
					builder.Append(c);
				}
			}
			return builder.ToString();
		}

		// Forgets the values read (not the file); they are read again at next use.
		internal static void Reset()
		{
			s_dictValues = null;
		}
	}
}
