// Stand-in for the Unity engine: Graphics, drawing of meshes; there is no graphics device, so it draws nothing.
namespace UnityEngine
{
	public class Graphics
	{
		public static void DrawMeshNow(Mesh mesh, Vector3 position, Quaternion rotation)
		{
		}
	}
}
