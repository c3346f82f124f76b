// Stand-in for the Prime31 plugins' shared classes: the demo GUI base class and the object logger.
using System.Collections;
using UnityEngine;

namespace Prime31
{
	public class MonoBehaviourGUI : MonoBehaviour
	{
	}

	public static class Utils
	{
		public static void logObject(object obj)
		{
			if (obj is IDictionary dictionary)
			{
				foreach (DictionaryEntry entry in dictionary)
					Debug.Log(entry.Key + ": " + entry.Value);
			}
			else if (obj is IEnumerable list && !(obj is string))
			{
				foreach (object item in list)
					Debug.Log(item);
			}
			else
				Debug.Log(obj);
		}
	}
}
