using System;
using UnityEngine;

/// <summary>
/// Design constants of the game outside the battle and its GUI: audio, the campaign map, rewards,
/// offers, fading, the story texts, the tutorial and the servers. Durations are in seconds and
/// screen positions in pixels of the 800x480 reference screen, unless a comment says otherwise.
/// </summary>
public static partial class Global
{
	public static partial class Consts
	{
		// Seconds the application must have been paused before rewards and updates are checked again.
		public static readonly float CheckForRewardsAndUpdatesCooldown = 300.0f;
		// Pulls the battle lights toward white (0 leaves them as they are, 1 is full white).
		public static readonly FixedPoint DefaultBrightnessBoost = 0.15f;
		public static readonly FixedPoint DefaultMusicVolume = 0.7f;
		public static readonly FixedPoint DefaultSoundVolume = 1;
		// Connections log their traffic and exceptions.
		public static readonly bool DetailedLogs = false;
		public static readonly FixedPoint SplashScreenDelay = 3;

		// The multiplayer action server. It answers on this machine.
		public static class ActionServer
		{
			public static readonly string ServerAddress = "127.0.0.1";
			public static readonly int PortUDP = 18081;
			// The reserve of buffered movie (seconds) grows by this per second while it runs low
			// and shrinks by the other while it is comfortable, up to the limit.
			public static readonly float DecreaseReservedMovieTimeMult = 0.05f;
			public static readonly float IncreaseReservedMovieTimeMult = 0.5f;
			public static readonly FixedPoint LowMovieReserveTimeMult = 0.5f;
			public static readonly float ReservedMovieTimeLimit = 1.0f;
			// With this much movie buffered (seconds) the simulation runs at its fastest.
			public static readonly FixedPoint MaxPhysicsSpeedAtTime = 2;
			public static readonly FixedPoint MaxPhysicsSpeedTimeMult = 1.5f;
			public static readonly FixedPoint MinPhysicsSpeedTimeMult = 0.5f;
			public static readonly float ForcedDelayToRestartConnection = 20.0f;
			public static readonly float MaxTimeBetweenPings = 5.0f;
			public static readonly float TimeSinceLastPingToRestartConnection = 10.0f;
		}

		public static class Audio
		{
			public static readonly FixedPoint GameplayMusicOverlapDuration = 3;

			public static class Volume
			{
				// Building damage from ForEffectsMin to ForEffectsMax maps onto the volumes
				// EffectsMin to EffectsMax.
				public static readonly FixedPoint BuildingDamageEffectsMax = 1;
				public static readonly FixedPoint BuildingDamageEffectsMin = 0.3f;
				public static readonly FixedPoint BuildingDamageForEffectsMax = 100;
				public static readonly FixedPoint BuildingDamageForEffectsMin = 5;
				public static readonly FixedPoint BuildingFireEffects = 0.6f;
				public static readonly FixedPoint DefaultMusic = 0.7f;
				public static readonly FixedPoint DefaultPauseMusic = 0.5f;
				public static readonly FixedPoint WarriorHitEffectsLaud = 1;
				public static readonly FixedPoint WarriorHitEffectsMedium = 0.7f;
				public static readonly FixedPoint WarriorHitEffectsWeak = 0.4f;
			}
		}

		public static class Campaign
		{
			// Spells and enchantments offered before a battle.
			public static readonly int MaxPowerups = 8;
			// Stars to win on each map, one per mission.
			public static readonly int MaxStars = 5;

			// The campaign map: one battle marker per map of a side.
			public static class BattleMap
			{
				public static readonly int Count = 18;
				public static readonly Color DimmedColor = new Color(0.4f, 0.4f, 0.4f, 1.0f);
				public static readonly FixedPoint DimmingDuration = 0.3f;
				public static readonly int FirstMapIndex = 0;
				// Size of the map picture.
				public static readonly FixedPoint Height = 1200;
				public static readonly int LastMapIndex = 17;
				public static readonly Color LightColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
				public static readonly FixedPoint LightingUpDuration = 0.3f;
				// Centre of the map picture when the map is scrolled to its top left corner.
				public static readonly Vector2 MapOffset = new Vector2(1000.0f, 600.0f);
				public static readonly FixedPoint Width = 2000;

				// The dotted path between two markers.
				public static class Spline
				{
					public static readonly FixedPoint DotSpacing = 18;
					public static readonly int FragmentsCount = 20;
				}

				public static class Zoom
				{
					public static readonly FixedPoint Max = 1.5f;
					public static readonly FixedPoint Min = 0.5f;
					public static readonly FixedPoint MouseWheelMult = 0.5f;
				}
			}

			public static class Buttons
			{
				public static readonly FixedPoint HideDuration = 0.3f;
				public static readonly FixedPoint ShowDuration = 0.4f;
			}

			public static class CurrencyBox
			{
				// Factors on the box size for its touch area.
				public static readonly FixedPoint SensitivityAreaHeightMult = 1.5f;
				public static readonly FixedPoint SensitivityAreaWidthMult = 1.2f;
				// All stars of both campaigns.
				public static readonly int StarsLimit = 180;
				public static readonly FixedPoint ValueChangeDownAnimationDuration = 0.5f;
				public static readonly FixedPoint ValueChangeUpAnimationDuration = 1;

				public static class Buttons
				{
					public static class MaxScale
					{
						public static readonly FixedPoint Default = 1.15f;
					}
				}
			}

			public static class MissionsPanel
			{
				public static readonly FixedPoint LockedMissionAlpha = 0.4f;
				public static readonly FixedPoint MissionDescriptionFontScale = 0.8f;
				public static readonly FixedPoint RewardFontScale = 0.9f;
			}

			public static class Panel
			{
				public static readonly FixedPoint HideDuration = 0.3f;
				public static readonly FixedPoint ShowDurationFast = 0.2f;
				public static readonly FixedPoint ShowDurationNormal = 0.4f;
			}

			public static class PowerupsPanel
			{
				public static readonly FixedPoint GoldIconScale = 0.6f;
				public static readonly FixedPoint GoldTextScale = 0.8f;
				// Slot of each powerup, relative to the panel centre: two rows of four.
				public static readonly FixedVector2[] PowerupsPos = new FixedVector2[]
				{
					new FixedVector2(-240, -50),
					new FixedVector2(-80, -50),
					new FixedVector2(80, -50),
					new FixedVector2(240, -50),
					new FixedVector2(-240, 70),
					new FixedVector2(-80, 70),
					new FixedVector2(80, 70),
					new FixedVector2(240, 70),
				};
				public static readonly FixedPoint SpellTextMaxWidth = 300;
				public static readonly FixedPoint SpellTextScale = 0.8f;
				public static readonly FixedPoint StarsRequiredTextScale = 0.9f;
			}

			// The packs of gold and diamonds for real money, one a button of the panel's 2x2 grid. The
			// price tables are shared by both currencies and indexed like the option tables. Button 0 is the largest
			// and dearest pack: each amount is what AutoControl.PurchaseSuccess credits for the code that its button sends.
			public static class PurchasePanel
			{
				public static readonly int[] DiamondOptions = new int[] { 100, 50, 20, 6 };
				public static readonly string[] DiamondSpecialTexts = new string[] { "200", "100", "40", "12" };
				public static readonly string[] DiamondTexts = new string[] { "100", "50", "20", "6" };
				public static readonly int[] GoldOptions = new int[] { 80000, 40000, 16500, 5500 };
				public static readonly string[] GoldSpecialTexts = new string[] { "160000", "80000", "33000", "11000" };
				public static readonly string[] GoldTexts = new string[] { "80000", "40000", "16500", "5500" };
				public static readonly FixedPoint[] PricesCHN = new FixedPoint[] { 98, 45, 18, 6 };
				public static readonly FixedPoint[] PricesHKD = new FixedPoint[] { 118, 55, 23, 8 };
				public static readonly FixedPoint[] PricesUSD = new FixedPoint[] { 14.99f, 6.99f, 2.99f, 0.99f };
			}

			public static class ShopButton
			{
				public static class Shining
				{
					// Radians.
					public static readonly FixedPoint Angle = 0.6f;
					public static readonly FixedPoint RadiusMult = 1.2f;
					public static readonly FixedPoint ShiningTime = 0.6f;
					public static readonly FixedPoint TotalAnimationTime = 3;
				}
			}

			public static class TapHere
			{
				public static readonly FixedPoint FlashDuration = 1;
				public static readonly FixedPoint HideDuration = 0.3f;
				public static readonly FixedPoint ShowDuration = 0.3f;
			}
		}

		// Rewards for coming back on following days: gold on the first four days, diamonds after.
		public static class DailyRewards
		{
			public static readonly int DayCount = 5;
			public static readonly int DayFiveDiamonds = 5;
			public static readonly int DayFourGold = 2500;
			public static readonly int DayOneGold = 500;
			public static readonly int DayThreeGold = 1500;
			public static readonly int DayTwoGold = 1000;
			// Days counted from 0; this day and later ones give diamonds.
			public static readonly int DiamondsDayNum = 4;
		}

		public static class Fade
		{
			public static class Colours
			{
				public static readonly Color Chaos = new Color(0.15f, 0.02f, 0.02f, 1.0f);
				public static readonly Color Neutral = new Color(0.0f, 0.0f, 0.0f, 1.0f);
				public static readonly Color Order = new Color(0.92f, 0.88f, 0.75f, 1.0f);
			}

			public static class FadeInTime
			{
				public static readonly FixedPoint Default = 0.5f;
				public static readonly FixedPoint FastSplashScreen = 0.3f;
				public static readonly FixedPoint SplashScreen = 1;
			}

			public static class FadeOutTime
			{
				public static readonly FixedPoint Default = 0.5f;
				public static readonly FixedPoint FastSplashScreen = 0.3f;
				public static readonly FixedPoint SplashScreen = 1;
			}

			public static class LoadingScreen
			{
				// Last share of the cover over which the loading picture fades.
				public static readonly FixedPoint ImageFadePercentage = 0.25f;
			}

			public static class MusicFadeInTime
			{
				public static readonly FixedPoint Default = 1;
			}

			public static class MusicFadeOutTime
			{
				public static readonly FixedPoint Default = 1;
			}
		}

		public static class Input
		{
			// Pixels a marketplace item must be lifted before it is dragged into the battle.
			public static readonly FixedPoint CriticalVerticalDist = 40;
			public static readonly float SnapMoveMult = 1.0f;
		}

		// The server that hands the payment SDKs a deal number. It is looked for on this machine.
		public static class Billing
		{
			public static readonly string KeyServerAddress = "127.0.0.1";
		}

		// The main game server. It answers on this machine.
		public static class MainServerCommunications
		{
			public static readonly string ServerAddress = "127.0.0.1";
			// HTTP port of the server.
			public static readonly int ServerPort = 18080;
			// Joins the queued messages in the save game.
			public static readonly string MessagesSeparator = "#|#";
			// Seconds after the last answer before the server is asked for news again.
			public static readonly float RefreshInterval = 60.0f;
			// Seconds between two looks at the queue of unsent messages.
			public static readonly float SendInterval = 5.0f;
		}

		public static class Multiplayer
		{
			public static class GlobalGame
			{
				public static readonly TimeSpan ScoreDataCachingDuration = TimeSpan.FromMinutes(5);
			}
		}

		public static class OneTimeOffers
		{
			public static readonly FixedPoint OfferDuration = 86400;
			public static readonly FixedPoint PriceUSD_ABTestGroupA = 4.99f;
			public static readonly FixedPoint PriceUSD_ABTestGroupB = 2.99f;
			public static readonly int RewardDiamonds = 100;
		}

		public static class Shop
		{
			public static readonly FixedPoint FadeAlpha = 0.4f;
			public static readonly FixedPoint NavigationDotSpacing = 20;
			public static readonly FixedPoint StatsSelectorWidthMult = 1.2f;

			public static class UpgradePanel
			{
				public static readonly FixedPoint FinalPosY = 240;
			}
		}

		// Given once for connecting each social network.
		public static class SocialBonuses
		{
			public static readonly int FacebookLoginDiamonds = 10;
			public static readonly int FacebookLoginGold = 2000;
			public static readonly FixedPoint IconsScale = 0.5f;
			public static readonly FixedPoint LoginPanelCloseTime = 2;
			public static readonly int TwitterLoginDiamonds = 5;
			public static readonly int TwitterLoginGold = 1000;
		}

		// The text of the campaign's end, written letter by letter.
		public static class Story
		{
			public static class Letters
			{
				// Shares of the letter height.
				public static class BottomJumpMult
				{
					public static readonly FixedPoint Default = 0.3f;
				}

				public static class FadeInDelay
				{
					public static readonly FixedPoint Default = 0.3f;
				}

				public static class FadeOutDelay
				{
					public static readonly FixedPoint Default = 0.5f;
				}

				public static class JumpDelay
				{
					public static readonly FixedPoint Default = 0.6f;
				}

				// Seconds before the next letter appears.
				public static class SpawnDelay
				{
					public static readonly FixedPoint Comma = 0.3f;
					public static readonly FixedPoint Default = 0.05f;
					public static readonly FixedPoint InitialDelay = 1;
					public static readonly FixedPoint Sentence = 0.6f;
					public static readonly FixedPoint Space = 0.05f;
				}

				public static class TopJumpMult
				{
					public static readonly FixedPoint Default = 0.2f;
				}
			}

			public static class TextWindow
			{
				public static class NextLineOffsetY
				{
					public static readonly FixedPoint Chaos = 32;
					public static readonly FixedPoint Order = 32;
				}

				public static class RowsMax
				{
					public static readonly int Default = 8;
				}
			}
		}

		public static class SuperOfferPanel
		{
			// The offer shows when a random value from 0 to 1 reaches this.
			public static readonly FixedPoint MinChanceToShow = 0.7f;
			public static readonly int MinMapToShowChaos = 2;
			public static readonly int MinMapToShowOrder = 3;
			public static readonly int PriceDiamonds = 15;
		}

		public static class Tutorial
		{
			public static readonly FixedPoint BasicOverlayAlpha = 0.6f;
			// Added to a place the camera is sent to look at (world units).
			public static readonly Vector3 CameraOffset = new Vector3(0.0f, 2.0f, 0.0f);
			public static readonly FixedPoint ContinueFlashDuration = 1.2f;
			public static readonly FixedPoint ContinueFlashMinAlpha = 0.3f;
			// Angles (degrees) around the building at which warriors leave it in the tutorial and
			// the battle intros, by how many of that warrior are still inside.
			public static readonly FixedPoint[] DefaultSpawningAnglesChaos = new FixedPoint[]
			{
				180, 317.5f, 95, 232.5f, 10, 147.5f, 285, 62.5f,
				200, 337.5f, 115, 252.5f, 30, 167.5f, 305, 82.5f,
				220, 357.5f, 135, 272.5f, 50, 187.5f, 325, 102.5f,
				240, 17.5f, 155, 292.5f, 70, 207.5f, 345, 122.5f,
				260, 37.5f, 175, 312.5f, 90, 227.5f, 5, 142.5f,
				280, 57.5f, 195, 332.5f, 110, 247.5f, 25, 162.5f,
				300, 77.5f, 215, 352.5f, 130, 267.5f, 45, 182.5f,
				320, 97.5f, 235, 12.5f, 150, 287.5f, 65, 202.5f,
			};
			public static readonly FixedPoint[] DefaultSpawningAnglesOrder = new FixedPoint[]
			{
				0, 137.5f, 275, 52.5f, 190, 327.5f, 105, 242.5f,
				20, 157.5f, 295, 72.5f, 210, 347.5f, 125, 262.5f,
				40, 177.5f, 315, 92.5f, 230, 7.5f, 145, 282.5f,
				60, 197.5f, 335, 112.5f, 250, 27.5f, 165, 302.5f,
				80, 217.5f, 355, 132.5f, 270, 47.5f, 185, 322.5f,
				100, 237.5f, 15, 152.5f, 290, 67.5f, 205, 342.5f,
				120, 257.5f, 35, 172.5f, 310, 87.5f, 225, 2.5f,
				140, 277.5f, 55, 192.5f, 330, 107.5f, 245, 22.5f,
			};
			public static readonly FixedPoint DefaultWait = 3;
			public static readonly FixedPoint FastFwdTimeMult = 3;
			public static readonly FixedPoint GoblinAttackerCount = 4;
			public static readonly FixedPoint IgnoreClicksDuration = 0.5f;
			// Height on the screen a warrior is dragged to in the demonstration.
			public static readonly FixedPoint MaxWarriorDragDistY = 200;
			// Seconds of tutorial shown as a full progress bar.
			public static readonly FixedPoint MechanicalTimeToComplete = 240;
			public static readonly FixedPoint SuggestionDelay = 5;
			// Seconds a text stays: the base plus this per character.
			public static readonly FixedPoint TextDelayBase = 2;
			public static readonly FixedPoint TextDelayMult = 0.06f;

			public static class Arrow
			{
				public static readonly FixedPoint AnimationDuration = 1;
				public static readonly int Count = 3;
				public static readonly FixedPoint FadeInDuration = 1;
				public static readonly FixedPoint Movement = 12;
				public static readonly FixedPoint MovementMultiplier = 10;
				public static readonly FixedPoint StartPhase = 0.9f;
			}

			public static class CinematicStrips
			{
				public static readonly FixedPoint Alpha = 0.85f;
				public static readonly FixedPoint HideDuration = 0.5f;
				public static readonly FixedPoint ProgressBarBorderSize = 2;
				public static readonly FixedPoint ShowDuration = 0.5f;
				// Height of each strip as a share of the screen height.
				public static readonly FixedPoint StripToScreenHeightRatio = 0.12f;
			}

			// The hand that shows how to drag an item.
			public static class Demo
			{
				public static readonly FixedPoint NormalDuration = 1.2f;
				public static readonly FixedPoint PickDuration = 0.4f;
				public static readonly FixedPoint ReleaseDuration = 0.3f;
			}

			public static class Narrator
			{
				public static readonly FixedPoint FadeInDuration = 0.6f;

				public static class Scale
				{
					public static readonly FixedPoint Final = 1;
					public static readonly FixedPoint LinearMax = 1;
					public static readonly FixedPoint LinearMin = 0.2f;
					public static readonly FixedPoint SinMult = 0.3f;
				}
			}

			// Where a narrator stands.
			public static class Position
			{
				public static readonly FixedVector2 Center = new FixedVector2(400, 300);
				public static readonly FixedVector2 Left = new FixedVector2(130, 300);
				public static readonly FixedVector2 LeftCenter = new FixedVector2(250, 300);
				public static readonly FixedVector2 Right = new FixedVector2(670, 300);
				public static readonly FixedVector2 RightCenter = new FixedVector2(550, 300);
			}

			public static class TextBox
			{
				public static readonly FixedPoint FadeInDuration = 0.4f;
				// Share of the narrator's appearance after which the text box appears.
				public static readonly FixedPoint StartPhase = 0.5f;

				public static class Scale
				{
					public static readonly FixedPoint Final = 1;
					public static readonly FixedPoint Min = 0.2f;
					// Text scale against the box scale.
					public static readonly FixedPoint Ratio = 0.8f;
				}
			}
		}
	}
}

