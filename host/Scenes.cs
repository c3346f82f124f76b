// The start program, which does the engine's part of starting the game: the scenes. Each loader creates the
// objects that the scripts find in that scene (by name, tag and component) and sets their inspector values,
// as the scene files do in the game. Battle scenes are built by BattleScene.
using System;
using UnityEngine;

namespace GameHost
{
	public static class Scenes
	{
		// The holders of panel art that ElementsManager finds as <Side><Name> (and TutorialElements without a side).
		private static readonly Type[] ms_aElementHolders =
		{
			typeof(CommonElements),
			typeof(SharedPanelsElements),
			typeof(ShopElements),
			typeof(MissionsPanelElements),
			typeof(AchievementsElements),
			typeof(DailyRewardPanelElements),
			typeof(LoginPanelElements),
			typeof(FirstPayElements),
			typeof(MarketplaceElements),
			typeof(TutorialElements),
		};

		private static readonly ESide[] ms_aSides = { ESide.Order, ESide.Chaos };

		private static int ms_nNextIndex;

		// Registers every scene that the scripts load, by name or (the first two) by build index.
		public static void RegisterAll()
		{
			ms_nNextIndex = 0;
			Register("Logo", BuildLogo);
			Register("Intro", BuildIntro);
			foreach (ESide eSide in ms_aSides)
			{
				ESide eMapSide = eSide;
				Register("CampaignMap" + eSide, () => BuildCampaignMap(eMapSide));
			}
			Register("TutorialOrderMap", () => BattleScene.Build(ESide.Order, true, false, false));
			foreach (ESide eSide in ms_aSides)
			{
				ESide eMapSide = eSide;
				for (int nMap = 0; nMap < Global.Consts.Campaign.BattleMap.Count; nMap++)
				{
					// The first Order maps have a scripted intro (src/BattleIntro.cs: maps 0 to 2).
					bool bBattleIntro = eSide == ESide.Order && nMap <= 2;
					// The intro of map 1 repairs a damaged cottage before the castle.
					bool bDamagedCottage = eSide == ESide.Order && nMap == 1;
					Register("Story" + eSide + "Map" + nMap, () => BattleScene.Build(eMapSide, false, bBattleIntro, bDamagedCottage));
				}
				// The match against the computer when no opponent is found.
				Register("Story" + eSide + "Map20", () => BattleScene.Build(eMapSide, false, false, false));
				Register("Duel" + eSide + "Map1", () => BattleScene.Build(eMapSide, false, false, false));
				Register("EndGame" + eSide, () => BuildEndGame(eMapSide));
			}
		}

		// The loader also says in the log which scene it builds.
		private static void Register(string strName, Action build)
		{
			EngineHost.RegisterScene(strName, ms_nNextIndex, () =>
			{
				Console.WriteLine("Scene " + strName);
				build();
			});
			ms_nNextIndex++;
		}

		// Adds a script of the game and fills its inspector fields.
		public static T AddScript<T>(GameObject gameObject) where T : Component
		{
			T component = gameObject.AddComponent<T>();
			Inspector.Fill(component);
			return component;
		}

		// Scene 0: the company logo, which loads scene 1; and the analytics, which stay for the whole run.
		private static void BuildLogo()
		{
			GameObject logoObject = new GameObject("Logo");
			GUITexture guiTexture = logoObject.AddComponent<GUITexture>();
			Logo logo = AddScript<Logo>(logoObject);
			logo.logo = guiTexture;
			logo.f1 = 0.5f;

			AddScript<UmengManager>(new GameObject("UmengManager"));
			AddScript<xmAnalytics>(new GameObject("xmAnalytics"));
		}

		// The objects of every scene that a Game runs: Game, NewSharedState (with the stage that the scene starts
		// with), the GUI camera and the panel art.
		public static void BuildGameObjects(string strFirstStage)
		{
			AddScript<Game>(new GameObject("Game"));

			SharedState sharedState = AddScript<SharedState>(new GameObject("NewSharedState"));
			sharedState.NextStageName = strFirstStage;
			sharedState.Side = ESide.Order;

			GameObject guiCamera = new GameObject("GUI Camera");
			Camera camera = guiCamera.AddComponent<Camera>();
			camera.orthographic = true;
			AddScript<GUICam>(guiCamera);

			foreach (Type holderType in ms_aElementHolders)
			{
				foreach (ESide eSide in ms_aSides)
				{
					GameObject holder = new GameObject(eSide + holderType.Name);
					Inspector.Fill(holder.AddComponent(holderType));
				}
			}
			AddScript<TutorialElements>(new GameObject("TutorialElements"));
		}

		// A fade-out splash that switches to the named stage (the first stage after a splash fade-in loads a scene).
		public static void AddSplashFadeOut(string strNextStage)
		{
			SplashScreen splash = AddScript<SplashScreen>(new GameObject("SplashScreen"));
			splash.m_type = SplashScreen.EType.OnlyFadeOut;
			splash.m_strStageName = strNextStage;
		}

		// Scene 1: the intro video, the OS logo and the splash screen, which loads the campaign map or the tutorial.
		private static void BuildIntro()
		{
			BuildGameObjects("IntroVideo");

			IntroVideo introVideo = AddScript<IntroVideo>(new GameObject("IntroVideo"));
			introVideo.strNextStageName = "OSLogo";

			OSLogo osLogo = AddScript<OSLogo>(new GameObject("OSLogo"));
			osLogo.m_type = Fade.Type.FadeOut;
			osLogo.m_strStageName = "SplashScreen";

			SplashScreen splash = AddScript<SplashScreen>(new GameObject("SplashScreen"));
			splash.m_type = SplashScreen.EType.OnlyFadeIn;
			// The stage that the next scene (campaign map or tutorial) starts with: its fade-out splash.
			splash.m_strStageName = "SplashScreen";

			// The bridge for the phone's billing and exit callbacks, kept from here on.
			AddScript<AutoControl>(new GameObject("AutoControl"));
		}

		private static void BuildCampaignMap(ESide eSide)
		{
			BuildGameObjects("SplashScreen");
			AddSplashFadeOut("CampaignMap" + eSide);
			AddScript<CampaignMap>(new GameObject("CampaignMap" + eSide));

			xmAnalyticsOpenPage openPage = AddScript<xmAnalyticsOpenPage>(new GameObject("AnalyticsOpenPage"));
			openPage.selectPage = eSide == ESide.Order ? xmAnalyticsOpenPage.ESelectPage.OrderChampainPage : xmAnalyticsOpenPage.ESelectPage.ChaosChampainPage;
		}

		// The end of a battle: victory and defeat screens, and the screen for a finished campaign.
		private static void BuildEndGame(ESide eSide)
		{
			BuildGameObjects("EndGame" + eSide + ELastGame.Victory);
			AddScript<EndGame>(new GameObject("EndGame" + eSide + ELastGame.Victory));
			AddScript<EndGame>(new GameObject("EndGame" + eSide + ELastGame.Defeat));
			AddScript<EndCampaignScreen>(new GameObject("EndCampaignScreen" + eSide));
		}
	}
}
