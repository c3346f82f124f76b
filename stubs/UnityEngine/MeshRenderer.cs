// Stand-in for the Unity engine: MeshRenderer, the renderer of a GameObject's MeshFilter mesh.
namespace UnityEngine
{
	public class MeshRenderer : Renderer
	{
	}
}
