// Stand-in for the Unity engine: Renderer, the component that would draw a GameObject with its material.
namespace UnityEngine
{
	public class Renderer : Component
	{
		private Material m_sharedMaterial;

		// The material as assigned, possibly shared with other renderers.
		public Material sharedMaterial
		{
			get { return m_sharedMaterial; }
			set { m_sharedMaterial = value; }
		}

		// This renderer's own material: the first read replaces a material that this renderer does not
		// own (one shared with other renderers or copied with the object) by a copy, so that changing it
		// changes no other renderer.
		public Material material
		{
			get
			{
				if (m_sharedMaterial != null && !ReferenceEquals(m_sharedMaterial.m_owner, this))
				{
					m_sharedMaterial = new Material(m_sharedMaterial);
					m_sharedMaterial.m_owner = this;
				}
				return m_sharedMaterial;
			}
			set { m_sharedMaterial = value; }
		}
	}
}
