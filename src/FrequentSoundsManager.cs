/*
 * Keeps a fixed pool of AudioSource components on one GameObject so several short sounds can
 * overlap; Play hands each clip to the first idle source and drops the sound when all are busy.
 */
using UnityEngine;

public class FrequentSoundsManager
{
	//==================
	// Protected Fields
	//==================
	protected AudioSource[]	m_audioSourceArray;

	protected FixedPoint	m_fMasterVolume = 1.0f;


	//==================
	// Public Constructor
	//==================
	public FrequentSoundsManager(GameObject gameObject, int nAudioSources)
	{
		m_audioSourceArray = new AudioSource[nAudioSources];

		for (int i = 0; i < nAudioSources; ++i)
		{
			AudioSource audioSource = gameObject.AddComponent<AudioSource>();
			m_audioSourceArray[i] = audioSource;
		}
	}


	//==================
	// Public Properties
	//==================
	public FixedPoint MasterVolume
	{
		get { return m_fMasterVolume; }
		set { m_fMasterVolume = value; }
	}



	//==================
	// Public Methods
	//==================
	public void Play(AudioClip audioClip, FixedPoint fVolume)
	{
		foreach (AudioSource audioSource in m_audioSourceArray)
		{
			if (!audioSource.isPlaying)
			{
				// The requested level is multiplied by the master volume and a random factor from
				// 0.8 to 1, then clamped to 0..1; for example 2 × 1 × 0.8 gives 1.6, played at 1.
				FixedPoint fActualVolume = MathFixed.Clamp(fVolume * m_fMasterVolume * (FixedPoint)Random.Range(0.8f, 1f), 0f, 1f);
				audioSource.clip = audioClip;
				audioSource.volume = fActualVolume.ToFloat();
				audioSource.Play();

				break;
			}
		}
	}
}
