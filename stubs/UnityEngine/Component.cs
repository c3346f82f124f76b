// Stand-in for the Unity engine: Component, a part attached to a GameObject.
namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject m_gameObject;

		public GameObject gameObject
		{
			get { return m_gameObject; }
		}

		public Transform transform
		{
			get { return m_gameObject != null ? m_gameObject.transform : null; }
		}

		public Camera camera
		{
			get { return m_gameObject != null ? m_gameObject.camera : null; }
		}
	}
}
