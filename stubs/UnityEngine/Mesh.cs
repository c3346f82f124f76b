// Stand-in for the Unity engine: Mesh, vertex and triangle arrays kept as given, with bounds taken from the vertices.
namespace UnityEngine
{
	public class Mesh : Object
	{
		private Vector3[] m_aVertices = new Vector3[0];
		private Vector2[] m_aUV = new Vector2[0];
		private Color[] m_aColors = new Color[0];
		private int[] m_aTriangles = new int[0];
		private Bounds m_bounds;

		public Vector3[] vertices
		{
			get { return (Vector3[])m_aVertices.Clone(); }
			set
			{
				m_aVertices = (Vector3[])value.Clone();
				RecalculateBounds();
			}
		}

		public Vector2[] uv
		{
			get { return (Vector2[])m_aUV.Clone(); }
			set { m_aUV = (Vector2[])value.Clone(); }
		}

		public Color[] colors
		{
			get { return (Color[])m_aColors.Clone(); }
			set { m_aColors = (Color[])value.Clone(); }
		}

		public int[] triangles
		{
			get { return (int[])m_aTriangles.Clone(); }
			set { m_aTriangles = (int[])value.Clone(); }
		}

		// The box round all vertices, in the mesh's own space.
		public Bounds bounds
		{
			get { return m_bounds; }
		}

		// Empties all the arrays.
		public void Clear()
		{
			m_aVertices = new Vector3[0];
			m_aUV = new Vector2[0];
			m_aColors = new Color[0];
			m_aTriangles = new int[0];
			m_bounds = new Bounds();
		}

		private void RecalculateBounds()
		{
			if (m_aVertices.Length == 0)
			{
				m_bounds = new Bounds();
				return;
			}
			Vector3 vMin = m_aVertices[0];
			Vector3 vMax = m_aVertices[0];
			foreach (Vector3 v in m_aVertices)
			{
				vMin = new Vector3(Mathf.Min(vMin.x, v.x), Mathf.Min(vMin.y, v.y), Mathf.Min(vMin.z, v.z));
				vMax = new Vector3(Mathf.Max(vMax.x, v.x), Mathf.Max(vMax.y, v.y), Mathf.Max(vMax.z, v.z));
			}
			m_bounds = new Bounds((vMin + vMax) * 0.5f, vMax - vMin);
		}
	}
}
