// Stand-in for the Unity engine: NetworkReachability, whether the internet can be reached.
namespace UnityEngine
{
	public enum NetworkReachability
	{
		NotReachable = 0,
		ReachableViaLocalAreaNetwork = 2,
	}
}
