// Stand-in for the Unity engine: MonoBehaviour, the base of the game's scripts (coroutines, print); its messages are sent by the frame loop in Engine.cs.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool m_bAwoken;
		internal bool m_bStarted;
		internal bool m_bOnEnableSent;

		// Runs the routine up to its first yield now, then on each frame as its yields allow.
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null)
			{
				throw new ArgumentNullException("routine");
			}
			return Engine.StartCoroutine(this, routine, null);
		}

		// Starts the coroutine method of this behaviour with the given name (taking no argument or the one given).
		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo method = Messages.FindMethod(GetType(), methodName, Messages.AnyParameters);
			if (method == null || !typeof(IEnumerator).IsAssignableFrom(method.ReturnType))
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			object[] args = method.GetParameters().Length == 0 ? null : new object[] { value };
			IEnumerator routine = (IEnumerator)Messages.Invoke(this, method, args);
			return Engine.StartCoroutine(this, routine, methodName);
		}

		public void StopCoroutine(string methodName)
		{
			Engine.StopCoroutines(this, methodName);
		}

		public void StopCoroutine(Coroutine routine)
		{
			Engine.StopCoroutine(routine);
		}

		public void StopAllCoroutines()
		{
			Engine.StopCoroutines(this, null);
		}

		public static void print(object message)
		{
			Debug.Log(message);
		}
	}
}
