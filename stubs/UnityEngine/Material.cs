// Stand-in for the Unity engine: Material, a shader with its named colours and textures; SetPass draws nothing.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		private Shader m_shader;
		private Dictionary<string, Color> m_dictColors = new Dictionary<string, Color>();
		private Dictionary<string, Texture> m_dictTextures = new Dictionary<string, Texture>();

		// The renderer whose own copy this is (see Renderer.material), or null.
		internal Renderer m_owner;

		public Material(Shader shader)
		{
			m_shader = shader;
		}

		// A copy of the other material, with its own copies of the colours and textures.
		public Material(Material source)
		{
			m_strName = source.m_strName;
			m_shader = source.m_shader;
			m_dictColors = new Dictionary<string, Color>(source.m_dictColors);
			m_dictTextures = new Dictionary<string, Texture>(source.m_dictTextures);
		}

		public Shader shader
		{
			get { return m_shader; }
			set { m_shader = value; }
		}

		// The "_Color" colour; white until set.
		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		// The "_MainTex" texture.
		public Texture mainTexture
		{
			get { return GetTexture("_MainTex"); }
			set { SetTexture("_MainTex", value); }
		}

		public Color GetColor(string propertyName)
		{
			Color color;
			if (m_dictColors.TryGetValue(propertyName, out color))
			{
				return color;
			}
			return Color.white;
		}

		public void SetColor(string propertyName, Color color)
		{
			m_dictColors[propertyName] = color;
		}

		public Texture GetTexture(string propertyName)
		{
			Texture texture;
			if (m_dictTextures.TryGetValue(propertyName, out texture))
			{
				return texture;
			}
			return null;
		}

		public void SetTexture(string propertyName, Texture texture)
		{
			m_dictTextures[propertyName] = texture;
		}

		// Activates the pass for drawing; nothing is drawn, so it only reports success.
		public bool SetPass(int pass)
		{
			return true;
		}
	}
}
