// Stand-in for the Unity engine: UnityEngine.Profiling.Profiler. The game only names it in a using alias, so it has no members.
namespace UnityEngine.Profiling
{
	public static class Profiler
	{
	}
}
