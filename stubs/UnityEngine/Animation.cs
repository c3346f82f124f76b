// Stand-in for the Unity engine: Animation and AnimationState. Nothing is animated: the states keep the speeds set on them and the component remembers the clip last played.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Animation : Behaviour
	{
		private Dictionary<string, AnimationState> m_dictStates = new Dictionary<string, AnimationState>();
		private string m_strPlaying;

		// The state of the named clip (made at first use).
		public AnimationState this[string name]
		{
			get
			{
				AnimationState state;
				if (!m_dictStates.TryGetValue(name, out state))
				{
					state = new AnimationState();
					m_dictStates[name] = state;
				}
				return state;
			}
		}

		// A copy made by Instantiate gets states of its own, with the same speeds.
		internal void CopyStatesForClone()
		{
			Dictionary<string, AnimationState> dictStates = new Dictionary<string, AnimationState>();
			foreach (KeyValuePair<string, AnimationState> pair in m_dictStates)
			{
				AnimationState state = new AnimationState();
				state.speed = pair.Value.speed;
				state.normalizedSpeed = pair.Value.normalizedSpeed;
				dictStates[pair.Key] = state;
			}
			m_dictStates = dictStates;
		}

		public bool Play(string animation)
		{
			m_strPlaying = animation;
			return true;
		}

		public void CrossFade(string animation)
		{
			m_strPlaying = animation;
		}

		public void Rewind()
		{
		}

		public void Sample()
		{
		}
	}

	public sealed class AnimationState : TrackedReference
	{
		private float m_fSpeed = 1f;

		public float speed
		{
			get { return m_fSpeed; }
			set { m_fSpeed = value; }
		}

		// The speed relative to the clip's length; with no clips it is kept as it is set.
		public float normalizedSpeed { get; set; }
	}
}
