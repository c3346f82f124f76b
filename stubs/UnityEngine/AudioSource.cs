// Stand-in for the Unity engine: AudioSource, a component that plays clips; nothing is heard. Clips have no
// length, so a clip that does not loop has ended by the next frame.
namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		private AudioClip m_clip;
		private float m_fVolume = 1f;
		private bool m_bLoop;
		private float m_fTime;
		private bool m_bPlaying;
		private int m_nPlayFrame;

		public AudioClip clip
		{
			get { return m_clip; }
			set { m_clip = value; }
		}

		// From 0 to 1.
		public float volume
		{
			get { return m_fVolume; }
			set { m_fVolume = Mathf.Clamp01(value); }
		}

		public bool loop
		{
			get { return m_bLoop; }
			set { m_bLoop = value; }
		}

		// The playing position in seconds.
		public float time
		{
			get { return m_fTime; }
			set { m_fTime = value; }
		}

		// True from Play until Stop or Pause when looping; otherwise until the frame of Play is over.
		public bool isPlaying
		{
			get { return m_bPlaying && m_clip != null && (m_bLoop || Time.frameCount == m_nPlayFrame); }
		}

		// Plays the clip from the current position (where Pause left it, or 0 after Stop).
		public void Play()
		{
			m_bPlaying = true;
			m_nPlayFrame = Time.frameCount;
		}

		// Stops playing and keeps the position.
		public void Pause()
		{
			m_bPlaying = false;
		}

		// Stops playing and goes back to the start.
		public void Stop()
		{
			m_bPlaying = false;
			m_fTime = 0f;
		}

		// Plays the clip once over whatever plays; it leaves clip and isPlaying as they are.
		public void PlayOneShot(AudioClip clip)
		{
		}

		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
		}
	}
}
