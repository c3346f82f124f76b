// Stand-in for the Unity engine: finds and calls the message methods of MonoBehaviours (Awake, Update, SendMessage targets ...) by name through reflection, at any access level, as Unity does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Messages
	{
		// For SendMessage and StartCoroutine by name: a method of no parameter or of one.
		internal const int AnyParameters = -1;

		private const BindingFlags DeclaredInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		private static Dictionary<Type, Dictionary<string, MethodInfo>> s_dictCache = new Dictionary<Type, Dictionary<string, MethodInfo>>();

		// The most derived method of that name and parameter count on the type or its bases (null if none).
		internal static MethodInfo FindMethod(Type type, string methodName, int nParameters)
		{
			Dictionary<string, MethodInfo> dictMethods;
			if (!s_dictCache.TryGetValue(type, out dictMethods))
			{
				dictMethods = new Dictionary<string, MethodInfo>();
				s_dictCache[type] = dictMethods;
			}
			string key = methodName + "/" + nParameters;
			MethodInfo method;
			if (dictMethods.TryGetValue(key, out method))
			{
				return method;
			}
			method = null;
			for (Type current = type; current != null && current != typeof(MonoBehaviour) && method == null; current = current.BaseType)
			{
				foreach (MethodInfo candidate in current.GetMethods(DeclaredInstance))
				{
					if (candidate.Name != methodName || candidate.IsGenericMethodDefinition)
					{
						continue;
					}
					int nCandidateParameters = candidate.GetParameters().Length;
					if (nParameters == AnyParameters ? nCandidateParameters <= 1 : nCandidateParameters == nParameters)
					{
						if (method == null || nCandidateParameters < method.GetParameters().Length)
						{
							method = candidate;
						}
					}
				}
			}
			dictMethods[key] = method;
			return method;
		}

		// Sends an engine message with exactly these arguments; a message that returns an IEnumerator (e.g. Start) runs as a coroutine.
		internal static void Send(MonoBehaviour behaviour, string methodName, params object[] args)
		{
			MethodInfo method = FindMethod(behaviour.GetType(), methodName, args.Length);
			if (method == null)
			{
				return;
			}
			RunResult(behaviour, Invoke(behaviour, method, args.Length == 0 ? null : args));
		}

		// SendMessage: calls the method if the behaviour has one, with the value if it takes a parameter.
		internal static bool SendWithValue(MonoBehaviour behaviour, string methodName, object value)
		{
			MethodInfo method = FindMethod(behaviour.GetType(), methodName, AnyParameters);
			if (method == null)
			{
				return false;
			}
			object[] args = method.GetParameters().Length == 0 ? null : new object[] { value };
			RunResult(behaviour, Invoke(behaviour, method, args));
			return true;
		}

		private static void RunResult(MonoBehaviour behaviour, object result)
		{
			IEnumerator routine = result as IEnumerator;
			if (routine != null)
			{
				Engine.StartCoroutine(behaviour, routine, null);
			}
		}

		// Calls the method; an exception that it throws is logged, as Unity does, and does not stop the frame.
		internal static object Invoke(object target, MethodInfo method, object[] args)
		{
			try
			{
				return method.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
				return null;
			}
		}
	}
}
