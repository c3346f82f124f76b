using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// All achievements of both sides. Progress counts only between Init and Cleanup (a battle or an
/// end-game screen), and only for the side given to Init; completing one pays its reward and
/// raises the event given to Init.
/// </summary>
public class AchievementsCollection
{
	public class NewAchievementEventArgs : EventArgs
	{
		protected Achievement m_achievement;

		public NewAchievementEventArgs(Achievement achievement)
		{
			m_achievement = achievement;
		}

		public Achievement GetAchievement()
		{
			return m_achievement;
		}
	}

	protected List<Achievement> m_allAchievements = new List<Achievement>();
	protected Dictionary<string, Achievement> m_dictOrderAchievements = new Dictionary<string, Achievement>();
	protected Dictionary<string, Achievement> m_dictChaosAchievements = new Dictionary<string, Achievement>();

	protected Game m_game;
	protected ESide m_eCurrentSide = ESide.Unknown;
	protected bool m_bAutomatch;
	protected EventHandler m_onNewAchievementCompleted;

	/// <summary>
	/// The side whose achievements may progress now; Unknown outside Init and Cleanup.
	/// </summary>
	public ESide CurrentSide { get { return m_eCurrentSide; } }

	/// <summary>
	/// True while an automatch battle runs, the only time Duelist and Brawler achievements progress.
	/// </summary>
	public bool Automatch { get { return m_bAutomatch; } }

	/// <summary>
	/// Achievements keep the order in which they are added: the saved progress of a side is read
	/// back in that order.
	/// </summary>
	public void Add(Achievement achievement)
	{
		achievement.AchievementsCollection = this;
		m_allAchievements.Add(achievement);

		Dictionary<string, Achievement> dict = (achievement.Side == ESide.Order) ? m_dictOrderAchievements : m_dictChaosAchievements;
		dict[achievement.Type] = achievement;
	}

	public void Init(Game game, ESide eSide, bool bConnectToBattleTowers, EventHandler onNewAchievementCompleted)
	{
		m_game = game;
		m_eCurrentSide = eSide;
		m_bAutomatch = bConnectToBattleTowers;
		m_onNewAchievementCompleted = onNewAchievementCompleted;
	}

	/// <summary>
	/// Reports what changed since the last report and stops all progress until the next Init.
	/// </summary>
	public void Cleanup()
	{
		if (m_eCurrentSide != ESide.Unknown)
		{
			UpdateGameCenter(m_eCurrentSide, false);
		}

		m_eCurrentSide = ESide.Unknown;
		m_bAutomatch = false;
		m_onNewAchievementCompleted = null;
	}

	/// <summary>
	/// Null for Unknown.
	/// </summary>
	public Achievement Find(EOrderAchievementType eType)
	{
		Achievement achievement;
		m_dictOrderAchievements.TryGetValue(eType.ToString(), out achievement);
		return achievement;
	}

	/// <summary>
	/// Null for Unknown.
	/// </summary>
	public Achievement Find(EChaosAchievementType eType)
	{
		Achievement achievement;
		m_dictChaosAchievements.TryGetValue(eType.ToString(), out achievement);
		return achievement;
	}

	public List<Achievement> FindAllAchievements(EAchievmentGroup eGroup)
	{
		return m_allAchievements.FindAll(achievement => achievement.Group == eGroup);
	}

	/// <summary>
	/// The progress of each achievement of the side, in the order they were added.
	/// </summary>
	public int[] GetProgressValues(ESide eSide)
	{
		List<int> values = new List<int>();
		foreach (Achievement achievement in m_allAchievements)
		{
			if (achievement.Side == eSide)
			{
				values.Add(achievement.Progress);
			}
		}
		return values.ToArray();
	}

	/// <summary>
	/// Restores progress saved by GetProgressValues, silently: nothing is paid or raised.
	/// </summary>
	public void SetProgressValues(ESide eSide, int[] values)
	{
		int nIndex = 0;
		foreach (Achievement achievement in m_allAchievements)
		{
			if (achievement.Side != eSide)
			{
				continue;
			}
			if (nIndex >= values.Length)
			{
				break;
			}
			achievement.ForceSilentProgressUpdate(values[nIndex]);
			nIndex++;
		}
	}

	/// <summary>
	/// Called by an achievement once, when it is completed: pays its reward into the player's
	/// gold or diamonds and tells the listener given to Init.
	/// </summary>
	public void RaiseOnNewAchievementEvent(Achievement achievement)
	{
		Achievement.Reward reward = achievement.GetReward();
		if (reward != null && m_game != null)
		{
			if (reward.Currency == ECurrency.Diamonds)
			{
				m_game.SharedState.PlayerDiamonds.Inc(reward.Amount);
			}
			else
			{
				m_game.SharedState.PlayerGold.Inc(reward.Amount);
			}
		}

		if (m_onNewAchievementCompleted != null)
		{
			m_onNewAchievementCompleted(this, new NewAchievementEventArgs(achievement));
		}
	}

	/// <summary>
	/// Game Center is not here: the progress that would be reported is logged. With bReportAll
	/// every started achievement of the side is reported, else only those changed since the last
	/// report.
	/// </summary>
	public void UpdateGameCenter(ESide eSide, bool bReportAll)
	{
		foreach (Achievement achievement in m_allAchievements)
		{
			if (achievement.Side != eSide)
			{
				continue;
			}

			// Read every time, so the changed flag is cleared by a full report too.
			bool bChanged = achievement.WasRecentlyChanged;
			if (bReportAll ? achievement.Progress > 0 : bChanged)
			{
				Debug.Log("Game Center: " + achievement.GameCenterID + " " + achievement.GetPercents().ToString("0") + "%");
			}
		}
	}
}
