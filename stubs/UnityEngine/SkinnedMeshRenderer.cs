// Stand-in for the Unity engine: SkinnedMeshRenderer, the renderer of an animated, skinned mesh.
namespace UnityEngine
{
	public class SkinnedMeshRenderer : Renderer
	{
	}
}
