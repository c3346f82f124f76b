// Stand-in for the Unity engine: Object, the base of everything the engine keeps (name, Destroy, Instantiate, null checks of destroyed objects).
using System;

namespace UnityEngine
{
	public class Object
	{
		private static int s_nNextInstanceID = 1;

		internal string m_strName = "";
		internal bool m_bDestroyed;
		internal bool m_bDontDestroyOnLoad;
		internal int m_nInstanceID;

		public Object()
		{
			m_nInstanceID = NextInstanceID();
		}

		internal static int NextInstanceID()
		{
			return s_nNextInstanceID++;
		}

		public string name
		{
			get
			{
				Component component = this as Component;
				if (component != null && component.m_gameObject != null)
				{
					return component.m_gameObject.m_strName;
				}
				return m_strName;
			}
			set
			{
				Component component = this as Component;
				if (component != null && component.m_gameObject != null)
				{
					component.m_gameObject.m_strName = value;
					return;
				}
				m_strName = value;
			}
		}

		public int GetInstanceID()
		{
			return m_nInstanceID;
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		public override bool Equals(object other)
		{
			Object obj = other as Object;
			if (other != null && obj == null)
			{
				return false;
			}
			return this == obj;
		}

		public override int GetHashCode()
		{
			return m_nInstanceID;
		}

		// A destroyed object compares equal to null, as in Unity.
		private static bool IsNull(Object obj)
		{
			return ReferenceEquals(obj, null) || obj.m_bDestroyed;
		}

		public static bool operator ==(Object a, Object b)
		{
			bool bANull = IsNull(a);
			bool bBNull = IsNull(b);
			if (bANull || bBNull)
			{
				return bANull && bBNull;
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object obj)
		{
			return !IsNull(obj);
		}

		// Destroys the object at the end of the current frame.
		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		// Destroys the object t seconds (scaled time) from now, at the end of that frame.
		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj))
			{
				return;
			}
			Engine.ScheduleDestroy(obj, t);
		}

		// Copies the object; a GameObject or Component is copied with its whole hierarchy and its components' fields.
		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Instantiate((Object)original);
		}

		public static Object Instantiate(Object original)
		{
			if (IsNull(original))
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			return Cloner.Clone(original);
		}

		// Keeps the object (the root of its hierarchy) alive through scene loads.
		public static void DontDestroyOnLoad(Object target)
		{
			if (IsNull(target))
			{
				return;
			}
			GameObject gameObject = target as GameObject;
			if (gameObject == null)
			{
				Component component = target as Component;
				if (component != null)
				{
					gameObject = component.m_gameObject;
				}
			}
			// Assets are never unloaded here, so only GameObjects need the mark.
			if (gameObject != null)
			{
				gameObject.transform.root.gameObject.m_bDontDestroyOnLoad = true;
			}
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)FindObjectOfType(typeof(T));
		}

		// The first active, loaded object of the given type (components of active GameObjects, or active GameObjects).
		public static Object FindObjectOfType(Type type)
		{
			foreach (GameObject gameObject in Engine.AllGameObjects())
			{
				if (!gameObject.activeInHierarchy)
				{
					continue;
				}
				if (type.IsAssignableFrom(typeof(GameObject)))
				{
					return gameObject;
				}
				foreach (Component component in gameObject.m_listComponents)
				{
					if (!component.m_bDestroyed && type.IsInstanceOfType(component))
					{
						return component;
					}
				}
			}
			return null;
		}
	}
}
