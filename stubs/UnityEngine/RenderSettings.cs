// Stand-in for the Unity engine: RenderSettings, the scene's lighting settings.
namespace UnityEngine
{
	public class RenderSettings
	{
		private static Color s_ambientLight = new Color(0.2f, 0.2f, 0.2f, 1f);

		// The light that reaches every object from all sides.
		public static Color ambientLight
		{
			get { return s_ambientLight; }
			set { s_ambientLight = value; }
		}
	}
}
