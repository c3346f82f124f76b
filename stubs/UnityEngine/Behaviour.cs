// Stand-in for the Unity engine: Behaviour, a component that can be enabled or disabled.
namespace UnityEngine
{
	public class Behaviour : Component
	{
		internal bool m_bEnabled = true;

		// Disabled behaviours get no Update; the change sends OnEnable/OnDisable to an active MonoBehaviour.
		public bool enabled
		{
			get { return m_bEnabled; }
			set
			{
				if (m_bEnabled == value)
				{
					return;
				}
				m_bEnabled = value;
				Engine.OnEnabledChanged(this);
			}
		}
	}
}
