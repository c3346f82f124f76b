// Stand-in for the Unity engine: Coroutine, a running routine of a MonoBehaviour; it can be yielded to wait for its end.
using System.Collections;

namespace UnityEngine
{
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_owner;
		internal IEnumerator m_routine;
		internal string m_strMethodName;
		internal bool m_bDone;

		// What the routine last yielded, and when.
		internal object m_waitFor;
		internal int m_nYieldFrame;
		internal float m_fResumeTime;
		internal bool m_bWaitEndOfFrame;
		internal bool m_bWaitFixedUpdate;

		internal Coroutine()
		{
		}
	}
}
