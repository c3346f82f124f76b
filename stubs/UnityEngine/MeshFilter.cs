// Stand-in for the Unity engine: MeshFilter, the component that holds a GameObject's mesh.
namespace UnityEngine
{
	public class MeshFilter : Component
	{
		private Mesh m_mesh;

		// The object's mesh; an empty one is made on first use if none was given.
		public Mesh mesh
		{
			get
			{
				if (m_mesh == null)
				{
					m_mesh = new Mesh();
				}
				return m_mesh;
			}
			set { m_mesh = value; }
		}
	}
}
