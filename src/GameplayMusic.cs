/*
 * Plays background music that follows the battle's time of day, cross-fading between the morning,
 * noon, evening and night clips. The two AudioSources created here swap roles: the main player
 * carries the current clip while the fading player lets the previous one die out, and a third,
 * supplied source plays the pause track. Pause and resume restart only the players they themselves
 * paused, and while ForcePlayPauseMusic is set or after Stop the gameplay methods return without
 * touching the two gameplay players.
 */
using UnityEngine;

public class GameplayMusic
{
	//==================
	// Protected Fields
	//==================
	protected AudioSource	m_fadingMusicPlayer;
	protected AudioSource	m_mainMusicPlayer;
	protected AudioSource	m_pauseMusicPlayer;
	protected bool			m_bMainMusicPaused;
	protected bool			m_bFadingMusicPaused;
	protected bool			m_bMainMusicPauseOnResume;
	protected bool			m_bFadingMusicPauseOnResume;
	protected AudioClip		m_musicClipMorning;
	protected AudioClip		m_musicClipDay;
	protected AudioClip		m_musicClipEvening;
	protected AudioClip		m_musicClipNight;
	protected AudioClip		m_musicClipPause;
	protected Battle		m_battle;
	protected bool			m_bStop;

	protected bool			m_bForcePlayPauseMusic;

	/// <summary>
	/// Arms the one-time swap of players for the overlap window before a day-time change; Update
	/// clears it after the swap and sets it again once outside the window.
	/// </summary>
	protected bool			m_bAllowCrossFadingMusic = true;


	//==================
	// Public Constructor
	//==================
	public GameplayMusic(Battle battle, GameObject gameObject, AudioSource pauseMusicPlayer, AudioClip musicMorning, AudioClip musicDay, AudioClip musicEvening, AudioClip musicNight, AudioClip musicPause)
	{
		m_battle = battle;

		m_musicClipMorning = musicMorning;
		m_musicClipDay = musicDay;
		m_musicClipEvening = musicEvening;
		m_musicClipNight = musicNight;
		m_musicClipPause = musicPause;

		m_fadingMusicPlayer = gameObject.AddComponent<AudioSource>();
		m_mainMusicPlayer = gameObject.AddComponent<AudioSource>();
		m_pauseMusicPlayer = pauseMusicPlayer;
	}


	//==================
	// Public Methods
	//==================
	public bool ForcePlayPauseMusic
	{
		get { return m_bForcePlayPauseMusic; }
		set
		{
			// Acts only on an actual change, so setting true twice does not restart the pause
			// track.
			if (m_bForcePlayPauseMusic != value)
			{
				m_bForcePlayPauseMusic = value;

				if (m_bForcePlayPauseMusic)
				{
					PlayPauseMusic();
				}
				else
				{
					StopPauseMusic();
				}
			}
		}
	}
	protected void PlayPauseMusic()
	{
		// Starting only when idle keeps repeated pause calls from restarting the track; with music
		// disabled the track still plays, at volume 0.
		if (!m_pauseMusicPlayer.isPlaying)
		{
			m_pauseMusicPlayer.clip = m_musicClipPause;
			m_pauseMusicPlayer.volume = m_battle.Game.SharedState.MusicEnabled ? Global.Consts.Audio.Volume.DefaultPauseMusic.ToFloat() : 0.0f;
			m_pauseMusicPlayer.Play();
		}
	}
	protected void StopPauseMusic()
	{
		m_pauseMusicPlayer.Stop();
		m_pauseMusicPlayer.clip = null;
	}
	protected AudioClip GetClip(EDayTime eDayTime)
	{
		switch (eDayTime)
		{
			case EDayTime.Morning:	return m_musicClipMorning;
			case EDayTime.Noon:		return m_musicClipDay;
			case EDayTime.Evening:	return m_musicClipEvening;
			case EDayTime.Night:	return m_musicClipNight;
			default:				return null;
		}
	}
	public void PreloadGameplayMusic(EDayTime eDayTime, FixedPoint fDayTimePhase)
	{
		if (ForcePlayPauseMusic || m_bStop)
		{
			return;
		}

		BattleTime battleTime = new BattleTime();
		battleTime.CurrentDayTime = eDayTime;
		battleTime.DayTimePhase.Value = fDayTimePhase;

		m_mainMusicPlayer.volume = 0.0f;
		m_mainMusicPlayer.clip = GetClip(battleTime.CurrentDayTime);
		// The position is the overlap lead-in plus the elapsed share of the day time; with an
		// overlap of 4 s, a duration of 60 s and phase 0.5 the clip starts at 34 s.
		m_mainMusicPlayer.time = (Global.Consts.Audio.GameplayMusicOverlapDuration + battleTime.DayTimePhase.Value * Global.Consts.Battle.Time.DayTimeDuration).ToFloat();
		m_mainMusicPlayer.Pause();

		OnPauseGameplay();
	}
	public void OnResumeGameplay()
	{
		if (ForcePlayPauseMusic || m_bStop)
		{
			return;
		}

		// A player that was not playing at pause time has no flag set and stays stopped here.
		if (m_bMainMusicPaused)
		{
			m_mainMusicPlayer.Play();
			m_bMainMusicPaused = false;
		}
		if (m_bFadingMusicPaused)
		{
			m_fadingMusicPlayer.Play();
			m_bFadingMusicPaused = false;
		}

		StopPauseMusic();
	}
	public void Stop()
	{
		// Stop is one-way: nothing in this class clears m_bStop, so afterwards the gameplay
		// methods return at once.
		if (m_bStop)
		{
			return;
		}
		m_bStop = true;

		m_pauseMusicPlayer.Stop();
		m_mainMusicPlayer.Stop();
		m_fadingMusicPlayer.Stop();
		m_bMainMusicPaused = false;
		m_bFadingMusicPaused = false;
	}
	public void OnPauseGameplay()
	{
		if (ForcePlayPauseMusic || m_bStop)
		{
			return;
		}

		if (m_mainMusicPlayer.isPlaying)
		{
			m_mainMusicPlayer.Pause();
			m_bMainMusicPaused = true;
		}
		if (m_fadingMusicPlayer.isPlaying)
		{
			m_fadingMusicPlayer.Pause();
			m_bFadingMusicPaused = true;
		}

		PlayPauseMusic();
	}
	public void UpdateAfterTimeChange(EDayTime eDayTime, FixedPoint fDayTimePhase)
	{
		if (ForcePlayPauseMusic || m_bStop)
		{
			return;
		}

		BattleTime battleTime = new BattleTime();
		battleTime.CurrentDayTime = eDayTime;
		battleTime.DayTimePhase.Value = fDayTimePhase;

		// A jump in time drops any fade in progress, restarts the main clip at the new position
		// and re-arms the cross-fade.
		m_fadingMusicPlayer.Stop();
		m_mainMusicPlayer.clip = GetClip(battleTime.CurrentDayTime);
		m_mainMusicPlayer.time = (Global.Consts.Audio.GameplayMusicOverlapDuration + battleTime.DayTimePhase.Value * Global.Consts.Battle.Time.DayTimeDuration).ToFloat();
		m_mainMusicPlayer.Play();
		m_mainMusicPlayer.volume = m_battle.Game.SharedState.MusicEnabled ? Global.Consts.DefaultMusicVolume.ToFloat() : 0.0f;

		m_bAllowCrossFadingMusic = true;
	}
	public void Update(BattleTime battleTime)
	{
		if (ForcePlayPauseMusic || m_bStop || m_bMainMusicPaused)
		{
			return;
		}

		BattleTime nextPhaseStart = new BattleTime();
		nextPhaseStart.CurrentDayTime = battleTime.CurrentDayTime;
		nextPhaseStart.DayTimePhase.Value = battleTime.DayTimePhase.Value;

		// Seconds left in the current day time; phase 0.95 with a 60 s duration leaves 3 s, inside
		// a 4 s overlap window.
		FixedPoint fTimeUntilNextPhaseStart = (1.0f - nextPhaseStart.DayTimePhase.Value) * Global.Consts.Battle.Time.DayTimeDuration;
		if (fTimeUntilNextPhaseStart <= Global.Consts.Audio.GameplayMusicOverlapDuration)
		{
			if (m_bAllowCrossFadingMusic)
			{
				AudioSource temp = m_fadingMusicPlayer;
				m_fadingMusicPlayer = m_mainMusicPlayer;
				m_mainMusicPlayer = temp;
				m_mainMusicPlayer.clip = GetClip(nextPhaseStart.NextDayTime());
				// The next clip starts at the overlap minus the time left, so it reaches the
				// overlap mark, where a fresh day time's position begins, just as the phase ends;
				// with 3 s left and a 4 s overlap it starts at 1 s.
				m_mainMusicPlayer.time = (Global.Consts.Audio.GameplayMusicOverlapDuration - fTimeUntilNextPhaseStart).ToFloat();
				m_mainMusicPlayer.Play();
				m_mainMusicPlayer.volume = m_battle.Game.SharedState.MusicEnabled ? Global.Consts.DefaultMusicVolume.ToFloat() : 0.0f;

				m_bAllowCrossFadingMusic = false;
			}

			if (m_fadingMusicPlayer.isPlaying)
			{
				// The old clip's volume falls linearly with the time left: 3 s of a 4 s overlap
				// gives 0.75 of the default volume, reaching 0 at the switch.
				FixedPoint fCurveFactor = fTimeUntilNextPhaseStart / Global.Consts.Audio.GameplayMusicOverlapDuration;

				m_fadingMusicPlayer.volume = ((m_battle.Game.SharedState.MusicEnabled ? Global.Consts.DefaultMusicVolume : (FixedPoint)0.0f) * fCurveFactor).ToFloat();
			}
		}
		else
		{
			if (m_fadingMusicPlayer.isPlaying)
			{
				// Outside the window any leftover fade is stopped and the swap is armed for the
				// next change.
				m_fadingMusicPlayer.Stop();
			}

			m_bAllowCrossFadingMusic = true;
		}
	}
}
