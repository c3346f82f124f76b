// Stand-in for the Unity engine: the copying behind Object.Instantiate. A GameObject is copied with its children and components; each component's fields are copied shallowly, and fields (or array elements) that refer to objects inside the copied hierarchy are pointed at the copies. The copies get Awake/OnEnable once all of them exist.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Cloner
	{
		private const BindingFlags DeclaredInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal static Object Clone(Object original)
		{
			GameObject gameObject = original as GameObject;
			Component component = original as Component;
			if (gameObject == null && component == null)
			{
				// Any other object (an asset) is a plain shallow copy.
				Object copy = (Object)CloneShallow(original);
				return copy;
			}
			GameObject root = gameObject ?? component.m_gameObject;
			Dictionary<Object, Object> dictCopies = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			List<KeyValuePair<Component, Component>> listComponents = new List<KeyValuePair<Component, Component>>();
			GameObject rootCopy;
			Engine.BeginDefer();
			try
			{
				rootCopy = CopyHierarchy(root, null, dictCopies, listComponents);
				rootCopy.m_strName = root.m_strName + "(Clone)";
				rootCopy.m_transform.position = root.m_transform.position;
				rootCopy.m_transform.rotation = root.m_transform.rotation;
				foreach (KeyValuePair<Component, Component> pair in listComponents)
				{
					CopyFields(pair.Key, pair.Value, dictCopies);
				}
			}
			finally
			{
				Engine.EndDefer();
			}
			if (gameObject != null)
			{
				return rootCopy;
			}
			return (Object)dictCopies[component];
		}

		// Makes the objects and components of the hierarchy; their fields are filled in afterwards.
		private static GameObject CopyHierarchy(GameObject original, Transform parent, Dictionary<Object, Object> dictCopies, List<KeyValuePair<Component, Component>> listComponents)
		{
			GameObject copy = new GameObject(original.m_strName);
			copy.m_strTag = original.m_strTag;
			copy.m_bActiveSelf = original.m_bActiveSelf;
			if (parent != null)
			{
				copy.m_transform.m_parent = parent;
				parent.m_listChildren.Add(copy.m_transform);
			}
			copy.m_transform.localPosition = original.m_transform.localPosition;
			copy.m_transform.localRotation = original.m_transform.localRotation;
			copy.m_transform.localScale = original.m_transform.localScale;
			dictCopies[original] = copy;
			dictCopies[original.m_transform] = copy.m_transform;
			foreach (Component component in original.m_listComponents.ToArray())
			{
				if (component is Transform || component.m_bDestroyed)
				{
					continue;
				}
				Component componentCopy = (Component)Activator.CreateInstance(component.GetType(), true);
				componentCopy.m_gameObject = copy;
				Behaviour behaviour = component as Behaviour;
				if (behaviour != null)
				{
					((Behaviour)componentCopy).m_bEnabled = behaviour.m_bEnabled;
				}
				copy.m_listComponents.Add(componentCopy);
				dictCopies[component] = componentCopy;
				listComponents.Add(new KeyValuePair<Component, Component>(component, componentCopy));
			}
			foreach (KeyValuePair<Component, Component> pair in listComponents)
			{
				if (pair.Value.m_gameObject == copy)
				{
					Engine.OnComponentAdded(pair.Value);
				}
			}
			foreach (Transform child in original.m_transform.m_listChildren.ToArray())
			{
				CopyHierarchy(child.m_gameObject, copy.m_transform, dictCopies, listComponents);
			}
			return copy;
		}

		// Copies the fields that the component's own classes declare (not the engine's bookkeeping in Object, Component, Behaviour and MonoBehaviour).
		private static void CopyFields(Component original, Component copy, Dictionary<Object, Object> dictCopies)
		{
			for (Type type = original.GetType(); type != null && type != typeof(MonoBehaviour) && type != typeof(Behaviour) && type != typeof(Component); type = type.BaseType)
			{
				// Unity carries over only serialized fields (public ones or those marked
				// SerializeField) and gives the rest their defaults, whereas this stub copies
				// every instance field as it is, private and non-serialized ones included.
				foreach (FieldInfo field in type.GetFields(DeclaredInstance))
				{
					field.SetValue(copy, Remap(field.GetValue(original), dictCopies));
				}
			}
			Animation animation = copy as Animation;
			if (animation != null)
			{
				animation.CopyStatesForClone();
			}
		}

		private static object Remap(object value, Dictionary<Object, Object> dictCopies)
		{
			Object obj = value as Object;
			if (obj != null)
			{
				Object copy;
				return dictCopies.TryGetValue(obj, out copy) ? copy : value;
			}
			Array array = value as Array;
			// Unity also points references held in serialized List fields and nested serializable
			// classes at the copies, whereas this stub remaps only direct fields and
			// one-dimensional arrays, so a List element or a nested reference keeps pointing at
			// the original.
			if (array != null && array.Rank == 1 && typeof(Object).IsAssignableFrom(array.GetType().GetElementType()))
			{
				Array arrayCopy = null;
				for (int i = 0; i < array.Length; i++)
				{
					Object element = array.GetValue(i) as Object;
					Object elementCopy;
					if (element != null && dictCopies.TryGetValue(element, out elementCopy))
					{
						if (arrayCopy == null)
						{
							arrayCopy = (Array)array.Clone();
						}
						arrayCopy.SetValue(elementCopy, i);
					}
				}
				return arrayCopy ?? value;
			}
			return value;
		}

		private static object CloneShallow(Object original)
		{
			MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
			Object copy = (Object)memberwiseClone.Invoke(original, null);
			copy.m_nInstanceID = Object.NextInstanceID();
			copy.m_strName = original.m_strName + "(Clone)";
			copy.m_bDontDestroyOnLoad = false;
			return copy;
		}
	}
}
