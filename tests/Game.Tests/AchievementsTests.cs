/*
 * Tests of the achievements and the map missions built from the game's texts. The achievement
 * tests check four things: an achievement that reaches its objective pays its reward into
 * SharedState and raises the completion event once; progress counts only while Init has bound a
 * game of the achievement's own side; each group holds ten achievements; and a side's progress is
 * saved and loaded as an array. The last test builds the missions of every campaign map for both
 * sides and checks their types, state and descriptions.
 */
using System;
using UnityEngine;
using Xunit;

public class AchievementsTests
{
	/// <summary>
	/// Gives the collection a Game with a SharedState on the same object, so that a completed
	/// achievement has a gold balance to pay into.
	/// </summary>
	private static Game CreateGame()
	{
		GameObject gameObject = new GameObject("Game");
		Game game = gameObject.AddComponent<Game>();
		game.SharedState = gameObject.AddComponent<SharedState>();
		return game;
	}

	[Fact]
	public void AnAchievementCompletesAtItsTargetPaysItsRewardAndRaisesItsEventOnce()
	{
		Game game = CreateGame();
		AchievementsCollection achievements = AchievementFactory.GetDefaultAchievementsCollection(Game.SlowlyBuildAllTexts());
		int nEvents = 0;
		Achievement completed = null;
		// Init binds the collection to the game and to the Order side. The handler counts the
		// completion events and keeps the achievement that each one carries.
		achievements.Init(game, ESide.Order, false, delegate(object sender, EventArgs e)
		{
			nEvents++;
			completed = ((AchievementsCollection.NewAchievementEventArgs)e).GetAchievement();
		});
		Achievement recruiter = achievements.Find(EOrderAchievementType.Recruiter);
		int nGoldBefore = game.SharedState.PlayerGold.Get();

		// Five increments past the objective check that Progress stops at Objective and that
		// neither the event nor the reward repeats.
		for (int i = 0; i < recruiter.Objective + 5; i++)
		{
			recruiter.Progress++;
		}

		Assert.Equal("Recruiter", recruiter.Name);
		Assert.True(recruiter.IsCompleted());
		Assert.Equal(recruiter.Objective, recruiter.Progress);
		Assert.Equal(1, nEvents);
		Assert.Same(recruiter, completed);
		// The reward is paid once. For example, with 100 gold before and a reward of 50, the
		// balance must end at exactly 150.
		Assert.Equal(nGoldBefore + recruiter.GetReward().Amount, game.SharedState.PlayerGold.Get());
	}

	[Fact]
	public void ProgressCountsOnlyForTheCurrentSideBetweenInitAndCleanup()
	{
		AchievementsCollection achievements = AchievementFactory.GetDefaultAchievementsCollection(Game.SlowlyBuildAllTexts());
		Achievement butcher = achievements.Find(EChaosAchievementType.Butcher);

		// Of these four increments only the one made under Init with ESide.Chaos counts. Progress
		// stays put before Init, under Order and after Cleanup, so it ends at 1.
		butcher.Progress++;
		achievements.Init(CreateGame(), ESide.Order, false, null);
		butcher.Progress++;
		achievements.Cleanup();
		achievements.Init(CreateGame(), ESide.Chaos, false, null);
		butcher.Progress++;
		achievements.Cleanup();
		butcher.Progress++;

		Assert.Equal(1, butcher.Progress);
		// Find returns null for a type with no achievement rather than throwing.
		Assert.Null(achievements.Find(EOrderAchievementType.Unknown));
	}

	[Fact]
	public void EachSideHasTenAchievementsInEveryGroupAndItsProgressIsSavedInOrder()
	{
		AchievementsCollection achievements = AchievementFactory.GetDefaultAchievementsCollection(Game.SlowlyBuildAllTexts());

		// Every group must have exactly ten achievements, all on the side that
		// Achievement.GetAchievementsSide gives for that group.
		foreach (EAchievmentGroup eGroup in Enum.GetValues(typeof(EAchievmentGroup)))
		{
			Assert.Equal(10, achievements.FindAllAchievements(eGroup).Count);
			Assert.All(achievements.FindAllAchievements(eGroup), a => Assert.Equal(Achievement.GetAchievementsSide(eGroup), a.Side));
		}

		// The saved array for one side has fifty values, and the load below shows that its first
		// entry feeds the first Greenhorn achievement.
		int[] nSaved = achievements.GetProgressValues(ESide.Chaos);
		Assert.Equal(50, nSaved.Length);
		nSaved[0] = 3;
		AchievementsCollection loaded = AchievementFactory.GetDefaultAchievementsCollection(Game.SlowlyBuildAllTexts());
		loaded.SetProgressValues(ESide.Chaos, nSaved);
		Assert.Equal(3, loaded.FindAllAchievements(EAchievmentGroup.Greenhorn)[0].Progress);
		// Setting Chaos values leaves Order untouched: the fresh collection still reports fifty
		// zeros for Order.
		Assert.Equal(new int[50], loaded.GetProgressValues(ESide.Order));
	}

	[Fact]
	public void EverySideMapGetsItsMissionsDescribed()
	{
		Texts texts = Game.SlowlyBuildAllTexts();

		// Each map must have MissionsPerBattle missions, none of type Unknown and none already
		// completed. Each description must have no '{' left over from formatting and must not
		// begin with "Mission". The description is passed as the failure message.
		foreach (ESide eSide in new ESide[] { ESide.Order, ESide.Chaos })
		{
			for (int nMap = 0; nMap < Global.Consts.Campaign.BattleMap.Count; nMap++)
			{
				var mapMissions = MapMissionsFactory.CreateMapMissions(texts, eSide, nMap);

				Assert.Equal(Global.Consts.Battle.Missions.MissionsPerBattle, mapMissions.AllMissionsList.Count);
				foreach (Mission mission in mapMissions.AllMissionsList)
				{
					Assert.NotEqual(EMission.Unknown, mission.Type);
					Assert.False(mission.Completed);
					Assert.DoesNotContain("{", mission.Description);
					Assert.False(mission.Description.StartsWith("Mission"), mission.Description);
				}
			}
		}
	}
}
