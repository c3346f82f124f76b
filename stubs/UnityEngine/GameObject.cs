// Stand-in for the Unity engine: GameObject, a named, tagged, activatable holder of components, always with a Transform.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal List<Component> m_listComponents = new List<Component>();
		internal Transform m_transform;
		internal bool m_bActiveSelf = true;
		internal string m_strTag = "Untagged";

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name)
		{
			m_strName = name;
			m_transform = new Transform();
			m_transform.m_gameObject = this;
			m_listComponents.Add(m_transform);
			Engine.RegisterGameObject(this);
		}

		public Transform transform
		{
			get { return m_transform; }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public string tag
		{
			get { return m_strTag; }
			set { m_strTag = value; }
		}

		public Camera camera
		{
			get { return GetComponent<Camera>(); }
		}

		public Animation animation
		{
			get { return GetComponent<Animation>(); }
		}

		// Whether this object is active and all its parents are.
		public bool activeInHierarchy
		{
			get
			{
				if (!m_bActiveSelf)
				{
					return false;
				}
				Transform parent = m_transform.m_parent;
				return parent == null || parent.m_gameObject.activeInHierarchy;
			}
		}

		// The old (Unity 4) flag: reads whether the object is active in the scene, writes its own state.
		public bool active
		{
			get { return activeInHierarchy; }
			set
			{
				if (m_bActiveSelf == value)
				{
					return;
				}
				m_bActiveSelf = value;
				Engine.OnActiveChanged(this);
			}
		}

		// Sets the active state of this object and of all its children.
		public void SetActiveRecursively(bool state)
		{
			SetActiveSelfRecursively(this, state);
			Engine.OnActiveChanged(this);
		}

		private static void SetActiveSelfRecursively(GameObject gameObject, bool state)
		{
			gameObject.m_bActiveSelf = state;
			foreach (Transform child in gameObject.m_transform.m_listChildren)
			{
				SetActiveSelfRecursively(child.m_gameObject, state);
			}
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		// Adds a new component of the type; a MonoBehaviour gets Awake and OnEnable now if this object is active.
		public Component AddComponent(Type componentType)
		{
			if (!typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
			{
				throw new ArgumentException("AddComponent: " + componentType + " is not a component type");
			}
			if (componentType == typeof(Transform))
			{
				return m_transform;
			}
			Component component = (Component)Activator.CreateInstance(componentType, true);
			component.m_gameObject = this;
			m_listComponents.Add(component);
			Engine.OnComponentAdded(component);
			return component;
		}

		public T GetComponent<T>() where T : Component
		{
			return (T)GetComponent(typeof(T));
		}

		public Component GetComponent(Type type)
		{
			foreach (Component component in m_listComponents)
			{
				if (!component.m_bDestroyed && type.IsInstanceOfType(component))
				{
					return component;
				}
			}
			return null;
		}

		// The component whose class has the given name.
		public Component GetComponent(string type)
		{
			foreach (Component component in m_listComponents)
			{
				if (!component.m_bDestroyed && component.GetType().Name == type)
				{
					return component;
				}
			}
			return null;
		}

		public T[] GetComponents<T>() where T : Component
		{
			List<T> list = new List<T>();
			foreach (Component component in m_listComponents)
			{
				T found = component as T;
				if (found != null && !component.m_bDestroyed)
				{
					list.Add(found);
				}
			}
			return list.ToArray();
		}

		// The first component of the type on this object or its active descendants, depth first.
		public T GetComponentInChildren<T>() where T : Component
		{
			List<T> list = new List<T>();
			CollectInChildren(this, list, false, true);
			return list.Count > 0 ? list[0] : null;
		}

		// All components of the type on this object and its active descendants, depth first.
		public T[] GetComponentsInChildren<T>() where T : Component
		{
			List<T> list = new List<T>();
			CollectInChildren(this, list, false, false);
			return list.ToArray();
		}

		private static void CollectInChildren<T>(GameObject gameObject, List<T> list, bool bIncludeInactive, bool bFirstOnly) where T : Component
		{
			if (!bIncludeInactive && !gameObject.activeInHierarchy)
			{
				return;
			}
			foreach (Component component in gameObject.m_listComponents)
			{
				T found = component as T;
				if (found != null && !component.m_bDestroyed)
				{
					list.Add(found);
					if (bFirstOnly)
					{
						return;
					}
				}
			}
			foreach (Transform child in gameObject.m_transform.m_listChildren)
			{
				CollectInChildren(child.m_gameObject, list, bIncludeInactive, bFirstOnly);
				if (bFirstOnly && list.Count > 0)
				{
					return;
				}
			}
		}

		// Calls the method of that name on every MonoBehaviour of this object that has one.
		public void SendMessage(string methodName, object value)
		{
			bool bReceived = false;
			foreach (Component component in m_listComponents.ToArray())
			{
				MonoBehaviour behaviour = component as MonoBehaviour;
				if (behaviour == null || behaviour.m_bDestroyed)
				{
					continue;
				}
				if (Messages.SendWithValue(behaviour, methodName, value))
				{
					bReceived = true;
				}
			}
			if (!bReceived)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}

		// The first active object with that name.
		public static GameObject Find(string name)
		{
			foreach (GameObject gameObject in Engine.AllGameObjects())
			{
				if (gameObject.m_strName == name && gameObject.activeInHierarchy)
				{
					return gameObject;
				}
			}
			return null;
		}

		// All active objects with that tag.
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> list = new List<GameObject>();
			foreach (GameObject gameObject in Engine.AllGameObjects())
			{
				if (gameObject.m_strTag == tag && gameObject.activeInHierarchy)
				{
					list.Add(gameObject);
				}
			}
			return list.ToArray();
		}
	}
}
