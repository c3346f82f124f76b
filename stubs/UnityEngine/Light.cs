// Stand-in for the Unity engine: Light, a light source's settings; nothing is lit.
namespace UnityEngine
{
	public class Light : Behaviour
	{
		private Color m_color = Color.white;
		private float m_fShadowStrength = 1f;

		public Color color
		{
			get { return m_color; }
			set { m_color = value; }
		}

		// How dark the shadows are, from 0 (none) to 1.
		public float shadowStrength
		{
			get { return m_fShadowStrength; }
			set { m_fShadowStrength = value; }
		}
	}
}
