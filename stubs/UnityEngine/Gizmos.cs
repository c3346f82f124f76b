// Stand-in for the Unity engine: Gizmos, editor-only scene drawing; it draws nothing.
namespace UnityEngine
{
	public class Gizmos
	{
		private static Color s_color = Color.white;

		// The colour for the gizmos drawn next.
		public static Color color
		{
			get { return s_color; }
			set { s_color = value; }
		}

		public static void DrawLine(Vector3 from, Vector3 to)
		{
		}

		public static void DrawIcon(Vector3 center, string name)
		{
		}
	}
}
