// Stand-in for the Unity engine: AsyncOperation, a background operation (a scene load) that a coroutine can yield to wait for its end.
namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		internal bool m_bDone;

		public bool isDone
		{
			get { return m_bDone; }
		}
	}
}
