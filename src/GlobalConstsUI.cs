/*
 * Holds fixed GUI tuning values as nested static classes under Global.Consts.UI, reached by paths
 * such as Global.Consts.UI.Marketplace.ShowTime. None of this code computes anything or changes
 * any state. Each field is static readonly, so it is set once when its class is initialised, and
 * it cannot serve where C# needs a compile-time constant, such as a switch label or an attribute
 * argument. Most timings and sizes are FixedPoint, built from int and float literals through
 * implicit conversions. A few screen positions and offsets stay plain float, some counts are int,
 * and colours are UnityEngine Color values.
 */
using UnityEngine;

/// <summary>
/// Design constants of the GUI: buttons, panels, bars over the models, the marketplace strip and
/// the font colours. Durations are in seconds and sizes and offsets in pixels of the 800x480
/// reference screen, unless a comment says otherwise.
/// </summary>
public static partial class Global
{
	public static partial class Consts
	{
		/// <summary>
		/// Classes with a single member named Default, such as FinalizationAnimTime, are read as
		/// paths like Button.FinalizationAnimTime.Default.
		/// </summary>
		public static class UI
		{
			/// <summary>
			/// With LargerSensitiveAreaScale at 1.3, a button 100 pixels wide takes touches across
			/// 130 pixels.
			/// </summary>
			public static class Button
			{
				// Factor on a button's size for its touch area.
				public static readonly FixedPoint LargerSensitiveAreaScale = 1.3f;

				public static class DelayBeforeAppearing
				{
					/// <summary>
					/// Written as an int literal; FixedPoint also accepts float literals, as the
					/// values below show.
					/// </summary>
					public static readonly FixedPoint LoadingToPlay = 1;
				}

				public static class FinalizationAnimTime
				{
					public static readonly FixedPoint Default = 0.15f;
				}

				public static class GoingDownAnimTime
				{
					public static readonly FixedPoint Default = 0.1f;
				}

				public static class HoldDownToSelectTime
				{
					/// <summary>
					/// At 0.05 s, this is half the 0.1 s going-down animation above.
					/// </summary>
					public static readonly FixedPoint Default = 0.05f;
				}

				/// <summary>
				/// At 0.3 s, the initialization animation takes twice as long as the 0.15 s
				/// finalization and normalization ones.
				/// </summary>
				public static class InitializationAnimTime
				{
					public static readonly FixedPoint Default = 0.3f;
				}

				public static class NormalizationAnimTime
				{
					public static readonly FixedPoint Default = 0.15f;
				}
			}

			public static class CountText
			{
				public static readonly FixedPoint ZoomAnimationDuration = 0.3f;

				public static class MaxZoom
				{
					public static readonly FixedPoint Default = 1.3f;
					/// <summary>
					/// Resource counts peak at 1.2 times their size, below the default peak of 1.3.
					/// </summary>
					public static readonly FixedPoint Resources = 1.2f;
				}
			}

			public static class DayNightIcons
			{
				/// <summary>
				/// At two blinks per second, one blink cycle takes 0.5 s.
				/// </summary>
				public static readonly FixedPoint AlphaBlinkingStrength = 0.4f;
				// Blinks per second.
				public static readonly FixedPoint BlinkingSpeed = 2;
				public static readonly FixedPoint ScaleBlinkingStrength = 0.15f;
			}

			public static class DoubleTap
			{
				/// <summary>
				/// This is three times Drag.ActivationDistance, which is 10 pixels.
				/// </summary>
				public static readonly FixedPoint ActivationDistance = 30;
			}

			public static class Drag
			{
				public static readonly FixedPoint ActivationDistance = 10;
				/// <summary>
				/// In seconds, and equal to the 0.3 s of CountText.ZoomAnimationDuration.
				/// </summary>
				public static readonly FixedPoint WaitForClickTime = 0.3f;
			}

			public static class Enchantment
			{
				public static readonly FixedPoint FadeOutTime = 2;

				public static class Bar
				{
					/// <summary>
					/// Every bar class in this file uses BackAlpha 0.5 over FrontAlpha 1, so the
					/// back of the bar shows at half opacity.
					/// </summary>
					public static readonly FixedPoint BackAlpha = 0.5f;
					public static readonly FixedPoint FrontAlpha = 1;
				}

				public static class Icon
				{
					public static readonly FixedPoint Alpha = 1;
					public static readonly FixedPoint ScreenOffsetY = 2;
				}
			}

			public static class EndGame
			{
				public static readonly FixedPoint DelayBeforeFinalMainMenuButton = 3;
				/// <summary>
				/// An int map number, unlike the FixedPoint timings around it.
				/// </summary>
				public static readonly int LowestMapNumToRateTheGame = 3;
				public static readonly FixedPoint NextFinalTextDelays = 1;
				// Stars shown for the missions of a battle.
				public static readonly int StarCount = 5;

				// Pauses between the steps of the end of battle panel. The panel is up (InitialDelay +
				// ShowThePanelDelay) before the shop that a defeat opens over it after 1 s (src/EndGame.cs).
				public static class Animations
				{
					public static readonly FixedPoint AfterGoldDelay = 0.5f;
					public static readonly FixedPoint BeforeDiamondsReward = 0.5f;
					public static readonly FixedPoint BeforeGoldDelay = 0.5f;
					public static readonly FixedPoint GiveDiamondsDelay = 0.4f;
					/// <summary>
					/// InitialDelay plus ShowThePanelDelay is 0.5 + 0.4 = 0.9 s, which is 0.1 s
					/// before the 1 s shop. If either value is raised so that the sum passes 1 s,
					/// that order no longer holds.
					/// </summary>
					public static readonly FixedPoint InitialDelay = 0.5f;
					public static readonly FixedPoint ShowGoldReward = 1.5f;
					public static readonly FixedPoint ShowThePanelDelay = 0.4f;
				}

				public static class Stars
				{
					/// <summary>
					/// The stars go from ScaleDefault 1 up to ScaleMax 1.5, and this 0.5 s is given
					/// for that scale animation.
					/// </summary>
					public static readonly FixedPoint ScaleAnimationDuration = 0.5f;
					public static readonly FixedPoint ScaleDefault = 1;
					public static readonly FixedPoint ScaleMax = 1.5f;
				}
			}

			// The victory or defeat picture at the end of a battle.
			public static class EndGameTexture
			{
				public static readonly FixedPoint FadeInTime = 0.5f;
				// Share of the zoom in at which the bump peaks.
				public static readonly FixedPoint ScaleBumpPhaseAt = 0.7f;
				public static readonly FixedPoint ScaleBumpStrength = 0.2f;
				/// <summary>
				/// ScaleMin 0.2 is below both targets, the final 1.2 and the normal 1.
				/// </summary>
				public static readonly FixedPoint ScaleMin = 0.2f;
				public static readonly FixedPoint ScaleTargetFinal = 1.2f;
				public static readonly FixedPoint ScaleTargetNormal = 1;
				public static readonly FixedPoint ShowDelay = 1;
				public static readonly FixedPoint TotalDuration = 4;
				/// <summary>
				/// With ZoomInTime at 1 s and ScaleBumpPhaseAt at 0.7, the bump peaks 0.7 s into
				/// the zoom-in. ShowDelay plus ZoomInTime takes up 2 s of the 4 s TotalDuration.
				/// </summary>
				public static readonly FixedPoint ZoomInTime = 1;
			}

			public static class ExperienceBar
			{
				public static readonly FixedPoint BackAlpha = 0.5f;
				/// <summary>
				/// Color takes red, green, blue and alpha, each from 0 to 1.
				/// </summary>
				public static readonly Color Colour = new Color(1.0f, 0.85f, 0.25f, 1.0f);
				public static readonly FixedPoint FrontAlpha = 1;
				public static readonly FixedPoint Height = 3;
				public static readonly FixedPoint ScreenOffsetY = 4;
			}

			// The produced amounts that rise over the buildings.
			public static class FlyingResourcesText
			{
				/// <summary>
				/// At a fade-out share of 0.25, the fade takes 0.25 × 1.5 = 0.375 s.
				/// </summary>
				public static readonly FixedPoint AnimationDuration = 1.5f;
				// Shares of the animation.
				public static readonly FixedPoint FadeOutPercentage = 0.25f;
				// World units.
				public static readonly FixedPoint FlyHeight = 3;
				public static readonly FixedPoint InitialLevelObjHeightMult = 1;
				public static readonly FixedPoint ScaleBouncePercentage = 0.2f;
			}

			// Order uses light, blue and gold tones; Chaos dark and red ones.
			public static class FontColour
			{
				public static readonly Color CampaignMapOrderText = new Color(0.25f, 0.18f, 0.1f, 1.0f);
				/// <summary>
				/// The two CantAfford colours are the only ones here with alpha 0.6; every other
				/// colour is opaque.
				/// </summary>
				public static readonly Color CantAffordChaos = new Color(0.5f, 0.4f, 0.4f, 0.6f);
				public static readonly Color CantAffordOrder = new Color(0.6f, 0.6f, 0.65f, 0.6f);
				public static readonly Color ChaosMenuInfoTextColour = new Color(0.95f, 0.75f, 0.6f, 1.0f);
				public static readonly Color ChaosPanelTitleTextColour = new Color(0.85f, 0.15f, 0.1f, 1.0f);
				public static readonly Color ChaosRealMoney = new Color(0.5f, 0.9f, 0.4f, 1.0f);
				public static readonly Color DefaultChaos = new Color(1.0f, 0.55f, 0.45f, 1.0f);
				public static readonly Color DefaultOrder = new Color(1.0f, 0.95f, 0.8f, 1.0f);
				public static readonly Color FacebookColour = new Color(0.23f, 0.35f, 0.6f, 1.0f);
				public static readonly Color FaithResForOrder = new Color(0.6f, 0.85f, 1.0f, 1.0f);
				public static readonly Color LevelUpChaos = new Color(1.0f, 0.4f, 0.2f, 1.0f);
				public static readonly Color LevelUpOrder = new Color(1.0f, 0.9f, 0.3f, 1.0f);
				public static readonly Color LimitedTimeOffer = new Color(1.0f, 0.3f, 0.2f, 1.0f);
				public static readonly Color OrderDiamondsCurrency = new Color(0.3f, 0.8f, 1.0f, 1.0f);
				public static readonly Color OrderGoldCurrency = new Color(1.0f, 0.8f, 0.2f, 1.0f);
				public static readonly Color OrderGoldCurrencyDisabled = new Color(0.55f, 0.5f, 0.4f, 1.0f);
				public static readonly Color OrderMenuInfoTextColour = new Color(0.12f, 0.18f, 0.35f, 1.0f);
				public static readonly Color OrderMoney = new Color(0.2f, 0.3f, 0.55f, 1.0f);
				public static readonly Color OrderPanelTitleTextColour = new Color(0.85f, 0.65f, 0.15f, 1.0f);
				public static readonly Color OrderRealMoney = new Color(0.1f, 0.45f, 0.15f, 1.0f);
				public static readonly Color OrderStarsCurrency = new Color(1.0f, 0.95f, 0.4f, 1.0f);
				public static readonly Color OrderStarsRequired = new Color(1.0f, 0.85f, 0.3f, 1.0f);
				public static readonly Color RageRes = new Color(0.9f, 0.15f, 0.1f, 1.0f);
				public static readonly Color StoryChaosText = new Color(0.9f, 0.25f, 0.15f, 1.0f);
				public static readonly Color StoryOrderText = new Color(0.95f, 0.9f, 0.75f, 1.0f);
				public static readonly Color TwitterColour = new Color(0.11f, 0.63f, 0.95f, 1.0f);
			}

			public static class GUIBar
			{
				/// <summary>
				/// This bar is 4 pixels high, one more than ExperienceBar.Height.
				/// </summary>
				public static readonly FixedPoint Height = 4;
			}

			public static class GUIPanels
			{
				public static readonly FixedPoint HideTimeChaos = 0.4f;
				public static readonly FixedPoint HideTimeOrder = 0.4f;
				public static readonly FixedPoint ShowTimeChaos = 0.5f;
				public static readonly FixedPoint ShowTimeOrder = 0.5f;
			}

			public static class HealthBar
			{
				public static readonly FixedPoint BackAlpha = 0.5f;
				public static readonly Color ChaosHealthColour = new Color(0.9f, 0.2f, 0.15f, 1.0f);
				public static readonly FixedPoint FrontAlpha = 1;
				/// <summary>
				/// A level object's bar can be up to 60 pixels wide, two and a half times the
				/// 24-pixel WarriorHealthBarWidthMax.
				/// </summary>
				public static readonly FixedPoint LevelObjGUIBarWidthMax = 60;
				public static readonly FixedPoint MinimumPixelsIfAlive = 2;
				public static readonly Color OrderHealthColour = new Color(0.3f, 0.7f, 1.0f, 1.0f);
				public static readonly FixedPoint WarriorHealthBarWidthMax = 24;
			}

			// The help bubbles.
			public static class Helper
			{
				public static readonly FixedPoint AnimationDuration = 0.3f;
				/// <summary>
				/// BottomGUIHeight and SideOffset are plain float, not FixedPoint, so callers using
				/// them with floats need no conversion.
				/// </summary>
				public static readonly float BottomGUIHeight = 110.0f;
				public static readonly FixedPoint ItemHoldDuration = 0.5f;
				public static readonly Vector2 ShadowOffset = new Vector2(3.0f, 3.0f);
				public static readonly float SideOffset = 10.0f;

				public static class Alpha
				{
					public static readonly FixedPoint LinearMax = 1;
					public static readonly FixedPoint LinearMin = 0;
				}

				// Bubble offsets from the tap; a tap left of OffsetDownIfAbove shows it below.
				public static class MessageBox
				{
					/// <summary>
					/// OffsetUp is the negative of OffsetDown, so both are 80 pixels from the tap.
					/// </summary>
					public static readonly FixedPoint OffsetDown = 80;
					public static readonly FixedPoint OffsetDownIfAbove = 400;
					public static readonly FixedPoint OffsetUp = -80;
				}

				public static class Scale
				{
					public static readonly FixedPoint BoxFinal = 1;
					public static readonly FixedPoint LinearMax = 1;
					/// <summary>
					/// The linear scale runs from 0.3 to 1, while the alpha range above runs from 0
					/// to 1.
					/// </summary>
					public static readonly FixedPoint LinearMin = 0.3f;
					public static readonly FixedPoint OrderDescFinal = 0.8f;
					public static readonly FixedPoint SinMult = 0.2f;
				}
			}

			// Added to the radius of a model for tapping it (world units).
			public static class Map
			{
				/// <summary>
				/// With 0.5 added, a model of radius 1 answers taps within 1.5 world units.
				/// </summary>
				public static readonly FixedPoint CircleSensitiveAreaAdd = 0.5f;
				public static readonly FixedPoint SphereSensitiveAreaAdd = 0.5f;
			}

			// The strip of items at the bottom of the battle screen.
			public static class Marketplace
			{
				// Pixels per second of scrolling that make no sound.
				public static readonly FixedPoint AutoScrollSpeed = 100;
				public static readonly FixedPoint ChaosMarketplaceHorizontalPhaseOffset = 0.1f;
				public static readonly FixedPoint GrabbedItemAlpha = 0.5f;
				public static readonly FixedPoint HideTime = 0.3f;
				public static readonly FixedPoint ItemConsumptionTime = 0.4f;
				public static readonly FixedPoint ItemFadeOutTime = 0.3f;
				public static readonly FixedPoint ItemPicConsumedScale = 0.3f;
				// Screen x of the ends of the track.
				public static readonly float ItemPosFromX = 100.0f;
				/// <summary>
				/// ItemPosToX minus ItemPosFromX gives a track of 700 − 100 = 600 pixels on the
				/// reference screen.
				/// </summary>
				public static readonly float ItemPosToX = 700.0f;
				public static readonly FixedPoint ItemRespawnTime = 0.5f;
				public static readonly int ItemSensitiveAreaMult = 1;
				// Shares of the track length between two items and between two item types.
				public static readonly float ItemSpacing = 0.125f;
				/// <summary>
				/// On the 600-pixel track, ItemSpacing is 0.125 × 600 = 75 pixels and
				/// ItemTypeSpacing is 0.06 × 600 = 36 pixels.
				/// </summary>
				public static readonly float ItemTypeSpacing = 0.06f;
				public static readonly int ItemsCountMin = 12;
				public static readonly FixedPoint ShowTime = 0.3f;

				public static class Contraction
				{
					public static class AnimationTime
					{
						/// <summary>
						/// Chaos and Order use the same 0.3 s, so changing only one of them makes
						/// the two factions differ.
						/// </summary>
						public static readonly FixedPoint Chaos = 0.3f;
						public static readonly FixedPoint Order = 0.3f;
					}
				}
			}

			// The bars and icons over the models.
			public static class ModelGUI
			{
				// World units.
				public static readonly FixedPoint MetersAboveModel = 0.5f;
				public static readonly FixedPoint PixelsBetweenElements = 2;
			}

			public static class ObjectivePanel
			{
				public static readonly FixedPoint BumpOffset = 10;
				// Share of the slide spent sliding in before the bump.
				public static readonly FixedPoint ExtractPhase = 0.6f;
				public static readonly FixedPoint HideTimeOrder = 0.4f;
				public static readonly FixedPoint MaxOffset = 195;
				/// <summary>
				/// With ExtractPhase at 0.6, the 0.6 s show spends 0.36 s sliding in and 0.24 s on
				/// the 10-pixel bump.
				/// </summary>
				public static readonly FixedPoint ShowTimeOrder = 0.6f;
			}

			public static class Panel
			{
				public static readonly FixedPoint TitleScale = 1;
			}

			public static class Pause
			{
				public static readonly FixedPoint BumpOffset = 15;
				/// <summary>
				/// This is the same 0.6 share as ObjectivePanel.ExtractPhase; over the 0.4 s show
				/// time it comes to 0.24 s.
				/// </summary>
				public static readonly FixedPoint ExtractPhase = 0.6f;
				public static readonly FixedPoint HideTimeChaos = 0.3f;
				public static readonly FixedPoint HideTimeOrder = 0.3f;
				/// <summary>
				/// Both values are larger than in ObjectivePanel: 200 against 195 for the offset,
				/// and 15 against 10 for the bump.
				/// </summary>
				public static readonly FixedPoint MaxOffset = 200;
				public static readonly FixedPoint ShowTimeChaos = 0.4f;
				public static readonly FixedPoint ShowTimeOrder = 0.4f;
			}

			public static class ReloadWeaponsBar
			{
				public static readonly FixedPoint BackAlpha = 0.5f;
				public static readonly Color Colour = new Color(1.0f, 0.8f, 0.2f, 1.0f);
				/// <summary>
				/// Fades in 0.5 s, a quarter of the 2 s Enchantment.FadeOutTime.
				/// </summary>
				public static readonly FixedPoint FadeOutTime = 0.5f;
				public static readonly FixedPoint FrontAlpha = 1;
			}

			public static class ResourceProductionBar
			{
				public static readonly FixedPoint BackAlpha = 0.5f;
				/// <summary>
				/// Each faction has its own resurrect colour, while DefaultColour is shared.
				/// </summary>
				public static readonly Color ChaosResurrectColour = new Color(0.8f, 0.2f, 0.2f, 1.0f);
				public static readonly Color DefaultColour = new Color(0.3f, 0.9f, 0.3f, 1.0f);
				public static readonly FixedPoint FrontAlpha = 1;
				public static readonly Color OrderResurrectColour = new Color(0.5f, 0.8f, 1.0f, 1.0f);
			}

			public static class Screenshot
			{
				/// <summary>
				/// Flash, hide and show each take 0.3 s.
				/// </summary>
				public static readonly FixedPoint FlashDuration = 0.3f;
				public static readonly FixedPoint HideDuration = 0.3f;
				public static readonly FixedPoint ShowDuration = 0.3f;
			}

			public static class SellButton
			{
				public static readonly FixedPoint GUIElementHeightModifier = 2;
				/// <summary>
				/// This is the only negative ScreenOffsetY in the file; the others are 2, 4, 8 and
				/// 14.
				/// </summary>
				public static readonly FixedPoint ScreenOffsetY = -4;
			}

			public static class SlaveInCage
			{
				public static class Bar
				{
					public static readonly FixedPoint BackAlpha = 0.5f;
					public static readonly FixedPoint FrontAlpha = 1;
					/// <summary>
					/// The slave bar sits at 14 pixels, above its icon at 8.
					/// </summary>
					public static readonly FixedPoint ScreenOffsetY = 14;
				}

				public static class Icon
				{
					public static readonly FixedPoint Alpha = 1;
					public static readonly FixedPoint ScreenOffsetY = 8;
				}
			}

			public static class Title
			{
				public static class ShowAnimationDuration
				{
					/// <summary>
					/// At 0.5 s, this equals EndGameTexture.FadeInTime.
					/// </summary>
					public static readonly FixedPoint Default = 0.5f;
				}
			}
		}
	}
}

