// Stand-in for the Unity engine: TextAsset, the contents of a text or binary file (from Resources.Load, or set by the host as an inspector value).
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		private byte[] m_arrBytes;

		internal TextAsset(byte[] bytes)
		{
			m_arrBytes = bytes ?? new byte[0];
		}

		public TextAsset(string text) : this(new UTF8Encoding(false).GetBytes(text ?? ""))
		{
		}

		public byte[] bytes
		{
			get { return (byte[])m_arrBytes.Clone(); }
		}

		// The bytes read as UTF-8, without a leading byte order mark.
		public string text
		{
			get
			{
				string text = Encoding.UTF8.GetString(m_arrBytes);
				return text.Length > 0 && text[0] == '\uFEFF' ? text.Substring(1) : text;
			}
		}
	}
}
