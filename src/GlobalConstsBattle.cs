/*
 * Holds the tuning numbers of a battle as static readonly fields in nested static classes under
 * Global.Consts.Battle, so callers reach each one by its full path, such as
 * Global.Consts.Battle.Warriors.HP.Knight. Nothing here computes anything or keeps state: each
 * field is set once, by the type initializer of its class on first access. The only compile-time
 * const among them is the buildings' LevelUp.LevelCap. Game values are mostly FixedPoint, built
 * from float or int literals through FixedPoint's conversions, while some camera, warrior-limit
 * and AI-angle fields are plain float, and costs, counts and prices are int. Global and Consts are
 * partial, so other parts of them may declare further members.
 */
using UnityEngine;

/// <summary>
/// Design constants of the battle: AI, camera, buildings, warriors, spells and enchantments.
/// Distances are in world units (a warrior is about 2 tall), durations in seconds unless a
/// comment says otherwise, and Mult values are factors.
/// </summary>
public static partial class Global
{
	public static partial class Consts
	{
		/// <summary>
		/// Battle itself is not partial, unlike Global and Consts, so every battle constant has to
		/// be declared inside this one class body.
		/// </summary>
		public static class Battle
		{
			// A battle at least this long (seconds) counts as played seriously for the daily reward.
			public static readonly FixedPoint SignificantBattleDuration = 120;

			/// <summary>
			/// Improver holds the enchantment settings (probe angles around a building and the
			/// weight of buying nothing), and Tactician holds decision timing and the retreat and
			/// defence thresholds.
			/// </summary>
			public static class AI
			{
				/// <summary>
				/// A probe step of at most 45 degrees needs at least 360 / 45 = 8 steps to go once
				/// around a building. Against enchant options whose importance sums to 3, an
				/// IndecisivenessValue of 1 gives buying nothing a weight of 1 against their 3. The
				/// angle is a plain float, while the other two values are FixedPoint.
				/// </summary>
				public static class Improver
				{
					// Largest random step between two probe angles around a building (degrees).
					public static readonly float EnchantProbingAngleStepDeg = 45.0f;
					// Weight of "buy nothing" against the summed importance of the enchant options.
					public static readonly FixedPoint IndecisivenessValue = 1;
					public static readonly FixedPoint ReduceEnchantRange = 0.5f;
				}

				public static class Tactician
				{
					// Seconds between two decisions: the weakest AI waits the Max, the strongest the Min.
					public static readonly FixedPoint ActionDelayMax = 2.5f;
					/// <summary>
					/// Min has to stay below Max. 0.5 s allows up to 2 decisions per second,
					/// against 0.4 per second at the 2.5 s Max.
					/// </summary>
					public static readonly FixedPoint ActionDelayMin = 0.5f;
					// Share of the sent warriors' health lost before the attack may retreat.
					public static readonly FixedPoint DamageDoneToRetreatDefault = 0.5f;
					/// <summary>
					/// High and Low bracket the Default. Take five Knights of 100 health sent
					/// together, 500 in all: Default lets them lose 250 before a retreat, High 350
					/// and Low 175.
					/// </summary>
					public static readonly FixedPoint DamageDoneToRetreatHigh = 0.7f;
					/// <summary>
					/// Low has the same 0.35 as HomeLowOnHP below, but the two are separate fields
					/// and change independently.
					/// </summary>
					public static readonly FixedPoint DamageDoneToRetreatLow = 0.35f;
					// Health share of the main building below which the AI defends it.
					public static readonly FixedPoint HomeLowOnHP = 0.35f;
					public static readonly FixedPoint InitialDelay = 10;
					// Health share a waiting warrior needs to count as healed.
					public static readonly FixedPoint MinHPForHealthyWarrior = 0.75f;
				}
			}

			/// <summary>
			/// Mixes plain float fields with FixedPoint ones, so callers need the matching type for
			/// each. For example, ZoomDistance1 is float while SlowZoomInTime is FixedPoint.
			/// </summary>
			public static class Camera
			{
				// Ground area (x, y) the screen centre may look at: close up and far out.
				public static readonly Rect CameraBordersHighZoom = new Rect(-10.0f, -6.0f, 20.0f, 12.0f);
				/// <summary>
				/// Unity's Rect takes x, y, width and height. LowZoom therefore spans x from -22 to
				/// 22 and y from -12 to 12, and HighZoom spans -10 to 10 and -6 to 6; both are
				/// centred on the origin.
				/// </summary>
				public static readonly Rect CameraBordersLowZoom = new Rect(-22.0f, -12.0f, 44.0f, 24.0f);
				// Camera to look-at distance limits.
				public static readonly float DistanceToLookAtMax = 40.0f;
				/// <summary>
				/// ZoomDistance1 (20) and ZoomDistance2 (10) lie inside this 10 to 40 range, with
				/// ZoomDistance2 sitting exactly on the minimum.
				/// </summary>
				public static readonly float DistanceToLookAtMin = 10.0f;
				// The GUI fades out past the far distances and below the near ones.
				public static readonly FixedPoint GUIFarFadeEnd = 55;
				/// <summary>
				/// The far fade runs 15 units, from 40 to 55; its start is numerically the same as
				/// DistanceToLookAtMax.
				/// </summary>
				public static readonly FixedPoint GUIFarFadeStart = 40;
				/// <summary>
				/// The near fade spans 5 to 7, both numbers below the 10 of DistanceToLookAtMin.
				/// </summary>
				public static readonly FixedPoint GUINearFadeEnd = 7;
				public static readonly FixedPoint GUINearFadeStart = 5;
				// Decay ticks of the glide after a drag, per second.
				public static readonly FixedPoint InertialMovementUpdateFrequency = 60;
				/// <summary>
				/// At the 60 per second of InertialMovementUpdateFrequency, one glide decay tick
				/// comes every 1/60 s, about 0.0167 s. A MouseWheelMoveMult of 1.0 leaves wheel
				/// movement unscaled.
				/// </summary>
				public static readonly float MouseWheelMoveMult = 1.0f;
				public static readonly float MouseWheelZoomTime = 0.25f;
				// Average pan speed (world units per second) of a drag.
				public static readonly FixedPoint MoveSpeedAvg = 30;
				public static readonly FixedPoint MoveToLookAtMainBuildingInTheEndTime = 2;
				// Average two-finger twist (degrees per second).
				public static readonly float RotationSpeedAvg = 120.0f;
				/// <summary>
				/// Zooming in and zooming out both take 0.8 s. Both are FixedPoint, while
				/// MouseWheelZoomTime is float.
				/// </summary>
				public static readonly FixedPoint SlowZoomInTime = 0.8f;
				public static readonly FixedPoint SlowZoomOutTime = 0.8f;
				public static readonly FixedPoint TimeBetweenTapsForReset = 0.4f;
				public static readonly float ZoomAcceleration = 4.0f;
				// The default distance and the close-up that a double tap toggles to.
				public static readonly float ZoomDistance1 = 20.0f;
				/// <summary>
				/// The double tap halves the distance from 20 to 10, or doubles it back.
				/// </summary>
				public static readonly float ZoomDistance2 = 10.0f;
				// Downward view angle at the farthest and the closest distance (radians).
				public static readonly float ZoomMaxAngleRad = 1.0f;
				/// <summary>
				/// Using 180 / π ≈ 57.30, 0.6 rad is about 34.4 degrees and 1.0 rad about 57.3
				/// degrees. The view therefore steepens by 0.4 rad, about 22.9 degrees, from the
				/// closest distance to the farthest.
				/// </summary>
				public static readonly float ZoomMinAngleRad = 0.6f;
				// Average pinch speed (ground distance per second).
				public static readonly float ZoomSpeedAvg = 20.0f;
			}

			public static class Difficulty
			{
				// Hit strength at difficulty share 0 and 1.
				public static readonly FixedPoint DamageMax = 1.4f;
				/// <summary>
				/// 0.6 and 1.4 lie 0.4 either side of 1, so the band is symmetric around unscaled
				/// hit strength.
				/// </summary>
				public static readonly FixedPoint DamageMin = 0.6f;
			}

			// AI difficulty (0 to 1) on the first (Early) and the last (Late) campaign map.
			public static class DifficultyMods
			{
				/// <summary>
				/// Adding both this 0.05 and ImpossibleDifficultyAdd's 0.1 to the highest table
				/// value, 0.65, would give 0.8, still inside 0 to 1.
				/// </summary>
				public static readonly FixedPoint BossLevelDifficultyAdd = 0.05f;
				/// <summary>
				/// Each Late value equals the Early value of the next harder setting: LateEasy 0.45
				/// is EarlyHard, and LateHard 0.55 is EarlyUnfair.
				/// </summary>
				public static readonly FixedPoint ChaosEarlyEasy = 0.3f;
				public static readonly FixedPoint ChaosEarlyHard = 0.45f;
				public static readonly FixedPoint ChaosEarlyUnfair = 0.55f;
				public static readonly FixedPoint ChaosLateEasy = 0.45f;
				public static readonly FixedPoint ChaosLateHard = 0.55f;
				public static readonly FixedPoint ChaosLateUnfair = 0.65f;
				public static readonly FixedPoint ImpossibleDifficultyAdd = 0.1f;
				/// <summary>
				/// Order repeats the Chaos numbers one for one, but editing one side leaves the
				/// other unchanged.
				/// </summary>
				public static readonly FixedPoint OrderEarlyEasy = 0.3f;
				public static readonly FixedPoint OrderEarlyHard = 0.45f;
				public static readonly FixedPoint OrderEarlyUnfair = 0.55f;
				public static readonly FixedPoint OrderLateEasy = 0.45f;
				public static readonly FixedPoint OrderLateHard = 0.55f;
				public static readonly FixedPoint OrderLateUnfair = 0.65f;
			}

			/// <summary>
			/// Each of the eight enchantments (Armour, DoubleEffort, Explosives, Fear, Overwork,
			/// PatchUp, Repair, Spikes) has one entry in Cost, Duration and Range. Effect holds one
			/// or more factors per enchantment, named by prefix.
			/// </summary>
			public static class Enchantments
			{
				// Paid in Faith (Order) or Rage (Chaos).
				public static class Cost
				{
					/// <summary>
					/// These costs are int, unlike the FixedPoint spell costs in Spells.Cost, so
					/// the two kinds of cost cannot be mixed without a conversion.
					/// </summary>
					public static readonly int Armour = 200;
					public static readonly int DoubleEffort = 150;
					public static readonly int Explosives = 250;
					public static readonly int Fear = 150;
					public static readonly int Overwork = 200;
					/// <summary>
					/// PatchUp and Repair, at 100, are the cheapest enchantments; Explosives and
					/// Spikes, at 250, are the dearest.
					/// </summary>
					public static readonly int PatchUp = 100;
					public static readonly int Repair = 100;
					public static readonly int Spikes = 250;
				}

				public static class Duration
				{
					/// <summary>
					/// Every duration is 15 s except DoubleEffort and Overwork, which last 20 s.
					/// </summary>
					public static readonly FixedPoint Armour = 15;
					public static readonly FixedPoint DoubleEffort = 20;
					public static readonly FixedPoint Explosives = 15;
					public static readonly FixedPoint Fear = 15;
					public static readonly FixedPoint Overwork = 20;
					public static readonly FixedPoint PatchUp = 15;
					public static readonly FixedPoint Repair = 15;
					public static readonly FixedPoint Spikes = 15;
				}

				public static class Effect
				{
					// Factor on the damage an armoured building takes.
					public static readonly FixedPoint Armour = 0.5f;
					/// <summary>
					/// DoubleEffort doubles construction speed and halves reload and effort time.
					/// Overwork repeats these three factors and adds a loss of health.
					/// </summary>
					public static readonly FixedPoint DoubleEffortConstructionSpeedMult = 2;
					public static readonly FixedPoint DoubleEffortReloadMult = 0.5f;
					public static readonly FixedPoint DoubleEffortTimeMult = 0.5f;
					public static readonly FixedPoint ExplosivesDamageMult = 1.5f;
					public static readonly FixedPoint ExplosivesRadiusMult = 1.3f;
					// Factor on how attractive a feared building is as a target.
					public static readonly FixedPoint Fear = 0.2f;
					public static readonly FixedPoint OverworkConstructionSpeedMult = 2;
					// Share of maximum health lost per second.
					public static readonly FixedPoint OverworkDamageMult = 0.02f;
					/// <summary>
					/// Over the full 20 s Duration, OverworkDamageMult's 0.02 per second costs 0.4
					/// of maximum health: 400 of a CannonTower's 1000.
					/// </summary>
					public static readonly FixedPoint OverworkEffortTimeMult = 0.5f;
					public static readonly FixedPoint OverworkReloadMult = 0.5f;
					// Repairs restore these shares of maximum health per second.
					public static readonly FixedPoint PatchUpMainCamp = 0.02f;
					/// <summary>
					/// Over a 15 s PatchUp, 0.04 per second restores 0.6 of maximum health, so a
					/// Cottage's 200 gives 120. The main-camp rate of 0.02 gives 0.3, which is 600
					/// of a MainCamp's 2000.
					/// </summary>
					public static readonly FixedPoint PatchUpNormal = 0.04f;
					public static readonly FixedPoint RepairCastle = 0.02f;
					/// <summary>
					/// Repair mirrors PatchUp: the castle rate is half the normal one, restoring
					/// 0.3 instead of 0.6 of maximum health over 15 s.
					/// </summary>
					public static readonly FixedPoint RepairNormal = 0.04f;
					public static readonly FixedPoint SpikesDamageToBuildingMult = 0.7f;
					public static readonly FixedPoint SpikesDamageToWarriorsMult = 0.5f;
				}

				// Radius of the enchanted area.
				public static class Range
				{
					/// <summary>
					/// All eight radii are 5, a circle 10 units across. Editing one leaves the
					/// others unchanged.
					/// </summary>
					public static readonly FixedPoint Armour = 5;
					public static readonly FixedPoint DoubleEffort = 5;
					public static readonly FixedPoint Explosives = 5;
					public static readonly FixedPoint Fear = 5;
					public static readonly FixedPoint Overwork = 5;
					public static readonly FixedPoint PatchUp = 5;
					public static readonly FixedPoint Repair = 5;
					public static readonly FixedPoint Spikes = 5;
				}
			}

			// Prices in diamonds, amounts in battle resource units.
			public static class InGamePurchases
			{
				public static readonly int SpellEnablePrice = 5;
				public static readonly int SpellTryPrice = 3;
				public static readonly FixedPoint TryPriceMultiplier = 0.3f;

				/// <summary>
				/// The larger pack gives more per diamond: 500 / 5 = 100 units in the small pack,
				/// against 1200 / 10 = 120 in the large. OrderFood repeats these numbers.
				/// </summary>
				public static class ChaosFood
				{
					public static readonly int Price1 = 5;
					public static readonly int Price2 = 10;
					public static readonly int Units1 = 500;
					public static readonly int Units2 = 1200;
				}

				/// <summary>
				/// Faith works out at 300 / 5 = 60 units per diamond in the small pack and 700 / 10
				/// = 70 in the large. Rage uses the same four numbers.
				/// </summary>
				public static class Faith
				{
					public static readonly int Price1 = 5;
					public static readonly int Price2 = 10;
					public static readonly int Units1 = 300;
					public static readonly int Units2 = 700;
				}

				public static class OrderFood
				{
					public static readonly int Price1 = 5;
					public static readonly int Price2 = 10;
					public static readonly int Units1 = 500;
					public static readonly int Units2 = 1200;
				}

				public static class Rage
				{
					public static readonly int Price1 = 5;
					public static readonly int Price2 = 10;
					public static readonly int Units1 = 300;
					public static readonly int Units2 = 700;
				}
			}

			/// <summary>
			/// The per-building tables (BuildTime, Cost, HP, Height, Production, Weapons) are keyed
			/// by building name. BuildTime, HP and Height also carry a Default entry.
			/// </summary>
			public static class LevelObjs
			{
				public static readonly FixedPoint CollapseMult = 0.5f;
				public static readonly FixedPoint CollapsedScaleSides = 1.2f;
				public static readonly FixedPoint CollapsedScaleUp = 0.2f;
				/// <summary>
				/// DefaultRadius 2 stays under MaxOrderBuildingRadius and MaxChaosBuildingRadius,
				/// which are both 3.
				/// </summary>
				public static readonly FixedPoint DefaultRadius = 2;
				public static readonly FixedPoint FoodOnDestructionCostMult = 0.5f;
				public static readonly FixedPoint MaxChaosBuildingRadius = 3;
				public static readonly int MaxCountPerSide = 30;
				public static readonly FixedPoint MaxOrderBuildingRadius = 3;
				public static readonly FixedPoint NoSellAfterHitTime = 3;
				public static readonly FixedPoint OrderFaithOnDestructionCostMult = 0.5f;
				public static readonly FixedPoint PosZ = 0;
				// Each hit sets reload and production back by ((add + damage) / health max) * mult seconds.
				public static readonly FixedPoint ProductivityPenaltyDamageAdd = 5;
				/// <summary>
				/// By the formula above, a 45-point hit on a Slaughterhouse with 500 maximum health
				/// costs ((5 + 45) / 500) × 10 = 1 s. Because of the add of 5, even a 1-point hit
				/// on a 200-health Cottage costs (6 / 200) × 10 = 0.3 s.
				/// </summary>
				public static readonly FixedPoint ProductivityPenaltyMult = 10;
				public static readonly FixedPoint SellMult = 0.5f;
				// Share of maximum health a building has when its construction starts.
				public static readonly FixedPoint SpawnHealthMult = 0.1f;

				public static class BuildTime
				{
					/// <summary>
					/// Spelled CanonTower here but CannonTower in Cost, HP, Height and every
					/// Weapons table, so callers must use each table's own spelling. Build times
					/// run from Cottage's 8 s to CanonTower's 15 s, and Default is 10.
					/// </summary>
					public static readonly FixedPoint CanonTower = 15;
					public static readonly FixedPoint Cottage = 8;
					public static readonly FixedPoint Default = 10;
					public static readonly FixedPoint GuardTower = 10;
					public static readonly FixedPoint PoisonTower = 14;
					public static readonly FixedPoint ScoutTower = 10;
					public static readonly FixedPoint Slaughterhouse = 10;
					public static readonly FixedPoint SlavesCage = 12;
					public static readonly FixedPoint Temple = 12;
				}

				public static class Colour
				{
					/// <summary>
					/// Unity Color components run from 0 to 1; both colours are opaque, with alpha
					/// 1.
					/// </summary>
					public static readonly Color Collapsed = new Color(0.3f, 0.28f, 0.25f, 1.0f);
					public static readonly Color Damage = new Color(1.0f, 0.35f, 0.25f, 1.0f);
				}

				// Paid in OrderFood (Order) or ChaosFood (Chaos); Castle and MainCamp are level-ups.
				public static class Cost
				{
					/// <summary>
					/// Building costs are int, while building HP and Height values are FixedPoint.
					/// </summary>
					public static readonly int CannonTower = 600;
					public static readonly int Castle = 600;
					public static readonly int Cottage = 150;
					public static readonly int GuardTower = 200;
					public static readonly int MainCamp = 900;
					public static readonly int PoisonTower = 400;
					public static readonly int ScoutTower = 200;
					public static readonly int Slaughterhouse = 300;
					public static readonly int SlavesCage = 500;
					public static readonly int Temple = 300;
				}

				public static class Damage
				{
					public static class SingleShakeDuration
					{
						public static readonly FixedPoint Default = 0.3f;
					}
				}

				/// <summary>
				/// Before other factors, a CannonTower at 1000 health takes 1000 / 18 ≈ 55.6, so 56
				/// top Knight hits, or 12 SuperMutant hits at their maximum of 90.
				/// </summary>
				public static class HP
				{
					public static readonly FixedPoint CannonTower = 1000;
					public static readonly FixedPoint Castle = 2000;
					public static readonly FixedPoint Cottage = 200;
					public static readonly FixedPoint Default = 100;
					public static readonly FixedPoint GuardTower = 400;
					/// <summary>
					/// Castle and MainCamp share 2000, the highest value in this table.
					/// </summary>
					public static readonly FixedPoint MainCamp = 2000;
					public static readonly FixedPoint PoisonTower = 500;
					public static readonly FixedPoint Prop = 100;
					public static readonly FixedPoint ScoutTower = 360;
					public static readonly FixedPoint Slaughterhouse = 500;
					public static readonly FixedPoint SlavesCage = 300;
					public static readonly FixedPoint Temple = 400;
				}

				public static class Height
				{
					/// <summary>
					/// BuildingPlace's 0.2 is far below the 4 to 10 of the buildings themselves.
					/// </summary>
					public static readonly FixedPoint BuildingPlace = 0.2f;
					public static readonly FixedPoint CannonTower = 6;
					public static readonly FixedPoint Castle = 10;
					public static readonly FixedPoint Cottage = 4;
					public static readonly FixedPoint Default = 4;
					public static readonly FixedPoint GuardTower = 7;
					public static readonly FixedPoint MainCamp = 9;
					public static readonly FixedPoint PoisonTower = 6;
					public static readonly FixedPoint ScoutTower = 7;
					public static readonly FixedPoint Slaughterhouse = 5;
					public static readonly FixedPoint SlavesCage = 4;
					public static readonly FixedPoint Temple = 6;
				}

				/// <summary>
				/// Building levels stop at LevelCap 3. Being a const, it is copied into callers
				/// when they compile, so changing it needs them rebuilt. The static readonly
				/// Warriors.LevelCap, which has the same value, is read at run time instead.
				/// </summary>
				public static class LevelUp
				{
					// Factors per level above 1.
					public static readonly FixedPoint DamageMult = 1.3f;
					/// <summary>
					/// Applied once for each level above 1, a CannonTower's 1000 health becomes
					/// 1500 at level 2 and 1500 × 1.5 = 2250 at level 3, the cap. DamageMult
					/// likewise gives 1.3 × 1.3 = 1.69 at level 3.
					/// </summary>
					public static readonly FixedPoint HealthMaxMult = 1.5f;
					public static readonly FixedPoint IconDropDistance = 1.5f;
					public const int LevelCap = 3;
					// Production grows by this many times the base for each level above 1.
					public static readonly int ProductionAdd = 1;
					/// <summary>
					/// By the production rule above with ProductionAdd 1, a Cottage making 10 makes
					/// 10 + 1 × 10 = 20 at level 2 and 30 at level 3.
					/// </summary>
					public static readonly FixedPoint ScaleMult = 1.1f;
				}

				// Quantities are produced once per ResourceProductionTime.
				public static class Production
				{
					// Factor on the production time of a building at zero health.
					public static readonly FixedPoint DamageSlowDownMax = 2;

					/// <summary>
					/// A MainCamp's 25 per 4 s comes to 6.25 per second; a Slaughterhouse's 15 per
					/// 4 s comes to 3.75.
					/// </summary>
					public static class ChaosFood
					{
						public static readonly FixedPoint MainCamp = 25;
						public static readonly FixedPoint Slaughterhouse = 15;
					}

					public static class Faith
					{
						/// <summary>
						/// A Temple makes 20 Faith every 5 s, 4 per second. From empty, one Temple
						/// alone takes 750 s to reach the Divine cap of 3000.
						/// </summary>
						public static readonly FixedPoint Temple = 20;
					}

					public static class OrderFood
					{
						/// <summary>
						/// A Castle's 30 per 5 s comes to 6 per second; a Cottage's 10 per 3 s
						/// comes to about 3.33.
						/// </summary>
						public static readonly FixedPoint Castle = 30;
						public static readonly FixedPoint Cottage = 10;
					}

					public static class Rage
					{
						/// <summary>
						/// If the factor applies to this 10, a cage with a prisoner makes 10 × 3 =
						/// 30 Rage per 5 s, 6 per second, against 2 per second without one.
						/// </summary>
						public static readonly FixedPoint SlavesCageNoPrisoner = 10;
						public static readonly FixedPoint SlavesCageWithPrisonerMult = 3;
					}

					/// <summary>
					/// At zero health, DamageSlowDownMax doubles these times, so a Cottage's 3 s
					/// becomes 6 s.
					/// </summary>
					public static class ResourceProductionTime
					{
						public static readonly FixedPoint Castle = 5;
						public static readonly FixedPoint Cottage = 3;
						public static readonly FixedPoint MainCamp = 4;
						public static readonly FixedPoint Slaughterhouse = 4;
						public static readonly FixedPoint SlavesCage = 5;
						public static readonly FixedPoint Temple = 5;
					}
				}

				// The construction animation, timed by the build time that remains.
				public static class Spawning
				{
					public static readonly FixedPoint BounceMax = 0.15f;
					public static readonly FixedPoint JumpHeight = 0.8f;
					public static readonly FixedPoint JumpToTime = 1;
					public static readonly FixedPoint RaiseScaleSidesMult = 0.8f;
					public static readonly FixedPoint RaiseScaleUpMult = 1.2f;
					public static readonly FixedPoint RaiseToTime = 2;
				}

				/// <summary>
				/// Before other factors, the mean of min and max damage divided by ReloadTime gives
				/// damage per second: CannonTower (200 + 250) / 2 / 4 = 56.25, GuardTower 15 / 1.2
				/// = 12.5 and ScoutTower 13 / 1 = 13.
				/// </summary>
				public static class Weapons
				{
					public static readonly FixedPoint AimingTimeMax = 0.5f;
					// Factor on the reload time of a tower at zero health.
					public static readonly FixedPoint DamageSlowDownReloadMax = 2;
					// Seconds of torture a slave cage deals per stroke.
					public static readonly FixedPoint SlavesCageTortureDelay = 2;

					// Damage per shot; for the slave cage a share of the prisoner's health per second.
					public static class Damage
					{
						/// <summary>
						/// Even the 200 minimum exceeds a Goblin's or Mercenary's 40 health, so one
						/// shot is enough before other factors.
						/// </summary>
						public static readonly FixedPoint CannonTowerMax = 250;
						public static readonly FixedPoint CannonTowerMin = 200;
						public static readonly FixedPoint CastleMax = 25;
						public static readonly FixedPoint CastleMin = 15;
						/// <summary>
						/// GuardTower hits of 12 to 18 kill a 40-health Mercenary in 3 to 4 shots:
						/// 40 / 18 ≈ 2.2 rounds up to 3, and 40 / 12 ≈ 3.3 rounds up to 4.
						/// </summary>
						public static readonly FixedPoint GuardTowerMax = 18;
						public static readonly FixedPoint GuardTowerMin = 12;
						public static readonly FixedPoint MainCampMax = 25;
						public static readonly FixedPoint MainCampMin = 15;
						public static readonly FixedPoint PoisonTowerMax = 6;
						public static readonly FixedPoint PoisonTowerMin = 4;
						public static readonly FixedPoint ScoutTowerMax = 16;
						public static readonly FixedPoint ScoutTowerMin = 10;
						/// <summary>
						/// These values are shares, not points. At 0.08 per second a full prisoner
						/// is drained in 12.5 s; at 0.03 it takes about 33.3 s.
						/// </summary>
						public static readonly FixedPoint SlavesCageMax = 0.08f;
						public static readonly FixedPoint SlavesCageMin = 0.03f;
					}

					// Horizontal speed (world units per second).
					public static class ProjectileSpeed
					{
						/// <summary>
						/// CannonTower's 10 per second is the slowest. Crossing its full 12-unit
						/// Range takes 1.2 s horizontally, while ScoutTower's 18 covers its 10
						/// units in about 0.56 s.
						/// </summary>
						public static readonly FixedPoint CannonTower = 10;
						public static readonly FixedPoint Castle = 14;
						public static readonly FixedPoint GuardTower = 15;
						public static readonly FixedPoint MainCamp = 14;
						public static readonly FixedPoint PoisonTower = 16;
						public static readonly FixedPoint ScoutTower = 18;
					}

					public static class Range
					{
						/// <summary>
						/// CannonTower reaches farthest at 12 and PoisonTower least far at 8.
						/// </summary>
						public static readonly FixedPoint CannonTower = 12;
						public static readonly FixedPoint Castle = 10;
						public static readonly FixedPoint GuardTower = 9;
						public static readonly FixedPoint MainCamp = 10;
						public static readonly FixedPoint PoisonTower = 8;
						public static readonly FixedPoint ScoutTower = 10;
					}

					public static class ReloadTime
					{
						/// <summary>
						/// PoisonTower's 3 s is ten times its RapidReload of 0.3 s.
						/// </summary>
						public static readonly FixedPoint CannonTower = 4;
						public static readonly FixedPoint Castle = 1.5f;
						public static readonly FixedPoint GuardTower = 1.2f;
						public static readonly FixedPoint MainCamp = 1.5f;
						public static readonly FixedPoint PoisonTower = 3;
						// Between the shots of one poison tower series.
						public static readonly FixedPoint RapidReload = 0.3f;
						public static readonly FixedPoint ScoutTower = 1;
					}
				}
			}

			/// <summary>
			/// AutoScrollUpdateFrequency's 60 per second gives one fling decay tick every 1/60 s,
			/// the same rate as the camera glide. PanelScrollAddY's 20 pixels is about 4% of the
			/// 480-pixel screen height.
			/// </summary>
			public static class Marketplace
			{
				// Decay ticks of the marketplace fling, per second.
				public static readonly FixedPoint AutoScrollUpdateFrequency = 60;
				// Items that are unlocked from the start: those without an unlock price.
				public static readonly EMarketplaceItem[] ChaosDefaultItems = new EMarketplaceItem[]
				{
					EMarketplaceItem.Building_ScoutTower,
					EMarketplaceItem.Warrior_Goblin,
					EMarketplaceItem.Warrior_SuperMutant,
				};
				/// <summary>
				/// readonly fixes only the array reference, so writing an element would change the
				/// list for every reader. The Order list holds five items and the Chaos list three.
				/// </summary>
				public static readonly EMarketplaceItem[] OrderDefaultItems = new EMarketplaceItem[]
				{
					EMarketplaceItem.Building_Castle,
					EMarketplaceItem.Building_Cottage,
					EMarketplaceItem.Building_GuardTower,
					EMarketplaceItem.Warrior_Mercenary,
					EMarketplaceItem.Warrior_ChiefPaladin,
				};
				// Pixels on the 800x480 screen.
				public static readonly FixedPoint PanelScrollAddY = 20;
				public static readonly FixedPoint PurchaseItemAlpha = 0.5f;
			}

			/// <summary>
			/// DestroyFastMissionTimer's 3 days come to 360 s, since Time gives a day as
			/// DayTimeDuration × DayTimesPerDay = 30 × 4 = 120 s.
			/// </summary>
			public static class Missions
			{
				// In days of battle time.
				public static readonly int DestroyFastMissionTimer = 3;
				// Missions that count on each difficulty.
				public static readonly int EasyMissions = 3;
				/// <summary>
				/// EasyMissions 3 and HardMissions 4 are below MissionsPerBattle 5, which
				/// UnfairMissions equals.
				/// </summary>
				public static readonly int HardMissions = 4;
				public static readonly int MissionsPerBattle = 5;
				public static readonly int UnfairMissions = 5;
			}

			/// <summary>
			/// The PosZ values rise from BuildingPlace's 0.02, through TowerRangeMarker's 0.04 and
			/// the 0.05 shared by BuildingSelectMarker and DropTargetMarker, to TargetingMarker's
			/// 0.06.
			/// </summary>
			public static class OtherObjects
			{
				public static class BuildingPlace
				{
					public static readonly FixedPoint PosZ = 0.02f;
					public static readonly FixedPoint Scale = 1;
				}

				// Scales multiply the radius of the marked model.
				public static class BuildingSelectMarker
				{
					public static readonly FixedPoint PosZ = 0.05f;
					/// <summary>
					/// Scale 1.3 on the marked model's radius gives a marker of radius 2.6 on a
					/// building of DefaultRadius 2.
					/// </summary>
					public static readonly FixedPoint Scale = 1.3f;
				}

				public static class DropTargetMarker
				{
					public static readonly FixedPoint AppearingDelay = 0.3f;
					/// <summary>
					/// Both marker colours have alpha 0.6; the invalid one is strongest in red, the
					/// valid one in green.
					/// </summary>
					public static readonly Color InvalidColour = new Color(1.0f, 0.25f, 0.2f, 0.6f);
					public static readonly FixedPoint PosZ = 0.05f;
					public static readonly FixedPoint Scale = 1;
					public static readonly Color ValidColour = new Color(0.35f, 1.0f, 0.35f, 0.6f);
				}

				public static class TargetingMarker
				{
					public static readonly FixedPoint PosZ = 0.06f;
					// Degrees per second.
					public static readonly FixedPoint RotationSpeed = 90;
					/// <summary>
					/// At 90 degrees per second, one full turn takes 4 s.
					/// </summary>
					public static readonly FixedPoint Scale = 1.3f;
					public static readonly FixedPoint SizeAnimationDuration = 1;
					public static readonly FixedPoint SizeAnimationScale = 0.1f;
				}

				public static class TowerRangeMarker
				{
					public static readonly FixedPoint PosZ = 0.04f;
					public static readonly FixedPoint Scale = 1;
				}
			}

			/// <summary>
			/// The counts must stay consistent with the layout described above: 6 points × 2
			/// vertices = 12 Vertices, 6 points need 5 Quads between them, and 5 quads × 2
			/// triangles × 3 points = 30 TrianglePoints. PathPositions is FixedPoint, while the
			/// other counts are int.
			/// </summary>
			public static class Particles
			{
				// A tail is PathPositions points, two vertices each, joined by Quads quads of two
				// triangles; distances in world units.
				public static class ProjectilesTail
				{
					public static readonly FixedPoint BrightnessMin = 0.3f;
					public static readonly FixedPoint MaxAlpha = 1;
					/// <summary>
					/// Changing this 6 means changing the counts below with it. For n points there
					/// are n − 1 quads, 2n vertices and 6(n − 1) triangle points.
					/// </summary>
					public static readonly FixedPoint PathPositions = 6;
					public static readonly int Quads = 5;
					public static readonly int TailNextQuadsLen = 1;
					public static readonly int TailSecondDist = 1;
					public static readonly FixedPoint TailStartDist = 0.3f;
					public static readonly int TrianglePoints = 30;
					public static readonly int Vertices = 12;
				}
			}

			public static class Pause
			{
				/// <summary>
				/// Hiding, at 0.3 s, is quicker than showing, at 0.4 s.
				/// </summary>
				public static readonly FixedPoint PanelHideDuration = 0.3f;
				public static readonly FixedPoint PanelShowDuration = 0.4f;
			}

			/// <summary>
			/// From rest, a drop under 15 units per second squared is 0.5 × 15 × t², which is 7.5
			/// units in the first second.
			/// </summary>
			public static class Physics
			{
				// World units per second squared.
				public static readonly FixedPoint GravityForProjectiles = 15;
				// Projectiles leave a tower at this share of its height and radius.
				public static readonly FixedPoint TowerFireHeightMult = 0.9f;
				/// <summary>
				/// A CannonTower of height 6 fires from 0.9 × 6 = 5.4 up, and a building of
				/// DefaultRadius 2 from 0.3 × 2 = 0.6 out.
				/// </summary>
				public static readonly FixedPoint TowerFireRadiusMult = 0.3f;
				/// <summary>
				/// 0.25 s is four look-at updates per second.
				/// </summary>
				public static readonly FixedPoint WarriorLookAtTargetUpdateDelay = 0.25f;

				public static class FixedUpdateStep
				{
					/// <summary>
					/// 0.02 s per fixed step gives 50 steps per second, so Spells' 0.5 s
					/// ApplyEffectDelay spans 25 steps.
					/// </summary>
					public static readonly FixedPoint Default = 0.02f;
				}

				// Added to a warrior's radius when a projectile lands near it.
				public static class WarriorHitRadiusAdd
				{
					/// <summary>
					/// A Knight of radius 0.45 counts as hit within 0.95, or within 1.45 when it is
					/// the target.
					/// </summary>
					public static readonly FixedPoint Normal = 0.5f;
					public static readonly FixedPoint Targeted = 1;
				}
			}

			public static class Powerups
			{
				/// <summary>
				/// The Actual colours are opaque, and the Potential ones have alpha 0.6.
				/// </summary>
				public static class Colour
				{
					public static readonly Color ActualDropTargetChaos = new Color(1.0f, 0.3f, 0.2f, 1.0f);
					public static readonly Color ActualDropTargetOrder = new Color(0.45f, 0.8f, 1.0f, 1.0f);
					public static readonly Color ForceNoEffect = new Color(0.5f, 0.5f, 0.5f, 1.0f);
					public static readonly Color PotentialDropTargetChaos = new Color(0.8f, 0.4f, 0.3f, 0.6f);
					public static readonly Color PotentialDropTargetOrder = new Color(0.65f, 0.85f, 1.0f, 0.6f);
				}
			}

			/// <summary>
			/// With the int factor 1, 100 damage done to buildings yields 100 Rage.
			/// </summary>
			public static class Resources
			{
				// Rage gained per point of damage done to buildings.
				public static readonly int DamageToBloodMult = 1;

				/// <summary>
				/// Divine's 3000 covers ten casts of Reanimate or Duplicate at 300 each.
				/// Production's 9999 covers six ChiefPaladins at 1500, with 999 left over.
				/// </summary>
				public static class MaxLimit
				{
					// Cap of Faith and Rage.
					public static readonly int Divine = 3000;
					public static readonly FixedPoint FlashDuration = 0.6f;
					public static readonly FixedPoint FlashMinAlpha = 0.3f;
					// Cap of OrderFood and ChaosFood.
					public static readonly int Production = 9999;
				}
			}

			/// <summary>
			/// Each of the eight spells has one entry in Cost, Duration and Range. Effect holds
			/// factors for seven of them and none for Invisibility.
			/// </summary>
			public static class Spells
			{
				// Heal is applied once per this many seconds.
				public static readonly FixedPoint ApplyEffectDelay = 0.5f;

				// Paid in Faith (Order) or Rage (Chaos).
				public static class Cost
				{
					/// <summary>
					/// Spell costs are FixedPoint, unlike the int enchantment and building costs.
					/// </summary>
					public static readonly FixedPoint Berserker = 150;
					public static readonly FixedPoint Duplicate = 300;
					public static readonly FixedPoint Heal = 150;
					public static readonly FixedPoint Invisibility = 250;
					public static readonly FixedPoint Might = 200;
					public static readonly FixedPoint Reanimate = 300;
					public static readonly FixedPoint Sprint = 100;
					public static readonly FixedPoint StoneSkin = 200;
				}

				public static class Duration
				{
					public static readonly FixedPoint Berserker = 10;
					/// <summary>
					/// A duplicate losing 0.1 of maximum health per second empties a full bar in 10
					/// s, shorter than this 15 s duration.
					/// </summary>
					public static readonly FixedPoint Duplicate = 15;
					/// <summary>
					/// At 0.05 of maximum health per 0.5 s, a 5 s Heal applies up to 10 times and
					/// restores up to 0.5 of maximum health, which is 50 for a 100-health Knight.
					/// </summary>
					public static readonly FixedPoint Heal = 5;
					public static readonly FixedPoint Invisibility = 8;
					public static readonly FixedPoint Might = 10;
					public static readonly FixedPoint Reanimate = 20;
					public static readonly FixedPoint Sprint = 8;
					public static readonly FixedPoint StoneSkin = 10;
				}

				public static class Effect
				{
					/// <summary>
					/// Berserker trades defence for attack. A Knight's 12 to 18 hits become 19.2 to
					/// 28.8, while it takes 1.3 times the damage.
					/// </summary>
					public static readonly FixedPoint BerserkerAttackSpeedMult = 1.5f;
					public static readonly FixedPoint BerserkerDamageDealtMult = 1.6f;
					public static readonly FixedPoint BerserkerDamageReceivedMult = 1.3f;
					public static readonly FixedPoint BerserkerRunSpeedMult = 1.3f;
					// Share of maximum health a duplicate loses per second.
					public static readonly FixedPoint DuplicateHeathLoss = 0.1f;
					// Share of maximum health restored per ApplyEffectDelay.
					public static readonly FixedPoint Heal = 0.05f;
					/// <summary>
					/// Under Might, a Knight runs 2.8 × 0.9 = 2.52, hits for 18 to 27 and takes 0.7
					/// of incoming damage.
					/// </summary>
					public static readonly FixedPoint MightAttackSpeedMult = 1.2f;
					public static readonly FixedPoint MightDamageDealtMult = 1.5f;
					public static readonly FixedPoint MightDamageReceivedMult = 0.7f;
					public static readonly FixedPoint MightMassMult = 2;
					public static readonly FixedPoint MightRunSpeedMult = 0.9f;
					public static readonly FixedPoint MightScaleMult = 1.3f;
					/// <summary>
					/// Reanimate applies three factors of 0.8, to attack speed, damage and run
					/// speed.
					/// </summary>
					public static readonly FixedPoint ReanimateAttackSpeedMult = 0.8f;
					public static readonly FixedPoint ReanimateDamageMult = 0.8f;
					public static readonly FixedPoint ReanimateRunSpeedMult = 0.8f;
					// Added to the run speed (world units per second).
					public static readonly FixedPoint SprintRunSpeedMult = 2;
					/// <summary>
					/// With the 2 added as noted above, a Knight's 2.8 becomes 4.8, equal to a
					/// ChiefPaladin's base speed. SprintTowerDamageMult halves tower damage.
					/// </summary>
					public static readonly FixedPoint SprintTowerDamageMult = 0.5f;
					public static readonly FixedPoint StoneSkinAttackSpeedMult = 0.8f;
					public static readonly FixedPoint StoneSkinDamageDealtMult = 0.8f;
					/// <summary>
					/// Only 0.3 of the damage gets through, so a 250 cannon hit lands as 75. The
					/// warrior's mass is tripled and its run speed cut to 0.6.
					/// </summary>
					public static readonly FixedPoint StoneSkinDamageReceivedMult = 0.3f;
					public static readonly FixedPoint StoneSkinMassMult = 3;
					public static readonly FixedPoint StoneSkinRunSpeedMult = 0.6f;
					public static readonly FixedPoint StoneSkinScaleMult = 1.1f;
				}

				// The glow drawn around an enchanted warrior.
				public static class Glow
				{
					/// <summary>
					/// Color32 takes bytes from 0 to 255, unlike the 0 to 1 Color used elsewhere
					/// here; both glow colours are opaque at 255.
					/// </summary>
					public static readonly FixedPoint AlphaFinish = 0.8f;
					public static readonly FixedPoint AlphaPulseImportance = 0.3f;
					public static readonly FixedPoint AlphaStart = 0.4f;
					public static readonly Color32 ChaosColour = new Color32(210, 40, 30, 255);
					public static readonly FixedPoint CoreAlphaSineIntensity = 0.2f;
					public static readonly FixedPoint FinalAlphaMult = 0.8f;
					public static readonly FixedPoint FinalScaleMult = 3;
					public static readonly Color32 OrderColour = new Color32(255, 230, 150, 255);
					public static readonly FixedPoint PosZ = 0.1f;
					// Degrees per second.
					public static readonly FixedPoint RotationSpeed = 60;
					/// <summary>
					/// At the RotationSpeed of 60 degrees per second, one full turn takes 6 s.
					/// </summary>
					public static readonly FixedPoint ScaleFinish = 0.9f;
					public static readonly FixedPoint ScaleStart = 1.2f;
					public static readonly FixedPoint SineIntensityScaleMult = 0.2f;
					public static readonly FixedPoint SineShiftIntensity = 2;
				}

				// Radius of the area a spell affects.
				public static class Range
				{
					/// <summary>
					/// Might and StoneSkin reach 3.5, Duplicate 3 and the other five spells 4.
					/// </summary>
					public static readonly FixedPoint Berserker = 4;
					public static readonly FixedPoint Duplicate = 3;
					public static readonly FixedPoint Heal = 4;
					public static readonly FixedPoint Invisibility = 4;
					public static readonly FixedPoint Might = 3.5f;
					public static readonly FixedPoint Reanimate = 4;
					public static readonly FixedPoint Sprint = 4;
					public static readonly FixedPoint StoneSkin = 3.5f;
				}
			}

			// Resources and warriors given at the start of a campaign battle; prices in diamonds.
			public static class StartBonuses
			{
				/// <summary>
				/// Best gives 1500 of each food, 1000 each of Faith and Rage, and 6 Knights or
				/// Orcs, for 10 diamonds. Better gives 700 and 500 for 5 diamonds, with no
				/// warriors.
				/// </summary>
				public static class Best
				{
					public static readonly int ChaosFood = 1500;
					public static readonly int Faith = 1000;
					public static readonly int Knights = 6;
					public static readonly int Orcs = 6;
					public static readonly int OrderFood = 1500;
					public static readonly int PriceDiamonds = 10;
					public static readonly int Rage = 1000;
				}

				public static class Better
				{
					public static readonly int ChaosFood = 700;
					public static readonly int Faith = 500;
					public static readonly int OrderFood = 700;
					public static readonly int PriceDiamonds = 5;
					public static readonly int Rage = 500;
				}

				/// <summary>
				/// Easy gives 300 food bonus and 200 spiritual bonus; Hard gives 100 and 50.
				/// </summary>
				public static class Easy
				{
					public static readonly int PlayerFoodBonus = 300;
					public static readonly int PlayerSpiritualBonus = 200;
				}

				public static class Hard
				{
					public static readonly int PlayerFoodBonus = 100;
					public static readonly int PlayerSpiritualBonus = 50;
				}

				// Given to the opponent on Impossible; PerMap is added once per map number.
				public static class Impossible
				{
					/// <summary>
					/// On map 10 the opponent gets 100 + 20 × 10 = 300 of each resource, and on map
					/// 1 it gets 120.
					/// </summary>
					public static readonly int ChaosFoodPerMap = 20;
					public static readonly int ChaosFoodStart = 100;
					public static readonly int FaithPerMap = 20;
					public static readonly int FaithStart = 100;
					public static readonly int Knights = 4;
					public static readonly int Orcs = 4;
					public static readonly int OrderFoodPerMap = 20;
					public static readonly int OrderFoodStart = 100;
					public static readonly int RagePerMap = 20;
					public static readonly int RageStart = 100;
				}
			}

			public static class SuperchargedOffer
			{
				/// <summary>
				/// 15 diamonds is more than the 10 of the Best start bonus.
				/// </summary>
				public static readonly int CostDiamonds = 15;
			}

			/// <summary>
			/// A day is 30 × 4 = 120 s, the same as SignificantBattleDuration, so a battle lasting
			/// one full day counts.
			/// </summary>
			public static class Time
			{
				// Combat effectiveness (0 to 1) at the edges of the day times.
				public static readonly FixedPoint CombatEffectivenessHigh = 0.75f;
				public static readonly FixedPoint CombatEffectivenessLow = 0.25f;
				// Seconds of one day time; a day is DayTimesPerDay of them.
				public static readonly FixedPoint DayTimeDuration = 30;
				public static readonly FixedPoint DayTimesPerDay = 4;
				public static readonly EDayTime DefaultDayTime = EDayTime.Morning;
			}

			/// <summary>
			/// Tables here are keyed by warrior name, but not every table lists every warrior.
			/// ResurrectTime and LevelUpExperience leave out ChiefPaladin and SuperMutant, and
			/// LevelUpExperience and the OnKill tables carry Default entries.
			/// </summary>
			public static class Warriors
			{
				/// <summary>
				/// With AllWarriorsHealHP at 0.1 per 1 s, a waiting warrior goes from 0 to full
				/// health in 10 s and passes the AI's 0.75 healthy mark after about 8 s.
				/// </summary>
				public static readonly FixedPoint AllWarriorsHealDelay = 1;
				// Share of maximum health that warriors waiting at home heal per AllWarriorsHealDelay.
				public static readonly float AllWarriorsHealHP = 0.1f;
				public static readonly FixedPoint ApplyPoisonDamageDelay = 1;
				// Time of day factors, at the worst and the best combat effectiveness.
				public static readonly FixedPoint AttackSpeedBestTimeMult = 1.2f;
				/// <summary>
				/// At the best time attacks run 1.2 times base speed, at the worst 0.8. Similar
				/// pairs follow below for run speed (1.1, 0.85), scale (1.1, 0.9) and damage taken
				/// (0.8, 1.25).
				/// </summary>
				public static readonly FixedPoint AttackSpeedWorstTimeMult = 0.8f;
				// Probabilities (0 to 1).
				public static readonly FixedPoint AttackType2Chance = 0.5f;
				public static readonly Color BerserkerColour = new Color(1.0f, 0.45f, 0.4f, 1.0f);
				public static readonly Color BlackOutBodyColour = new Color(0.15f, 0.15f, 0.15f, 1.0f);
				// Factors on a warrior's own radius.
				public static readonly FixedPoint CloseToTargetDistanceMult = 1.5f;
				public static readonly FixedPoint DeathReleaseAnimationSpeed = 1;
				public static readonly FixedPoint DeathType2Chance = 0.5f;
				public static readonly FixedPoint DescentToGraveDuration = 1.5f;
				public static readonly FixedPoint DyingDuration = 5;
				public static readonly FixedPoint EnemyWarriorSightRangeAdd = 2;
				public static readonly FixedPoint EnemyWarriorSightRangeNormal = 8;
				public static readonly FixedPoint GettingColderAfterDeathDuration = 2;
				public static readonly FixedPoint GraveDepth = 1;
				// Share of maximum health restored when a warrior leaves its building.
				public static readonly FixedPoint HealOnSpawn = 0.25f;
				/// <summary>
				/// Warriors.LevelCap is static readonly and read at run time, unlike the const
				/// LevelCap of the buildings' LevelUp.
				/// </summary>
				public static readonly int LevelCap = 3;
				/// <summary>
				/// For a Knight of radius 0.45, being close to target means within 1.5 × 0.45 =
				/// 0.675. Hits reach 0.9, and splash reaches 3 × 0.45 = 1.35.
				/// </summary>
				public static readonly FixedPoint MaxHitDistanceMult = 2;
				public static readonly FixedPoint MaxSlpashDamageDistanceMult = 3;
				public static readonly int MaxWarriorsAttackOneWarrior = 3;
				// A warrior that moved less than this share of its expected way is stuck.
				public static readonly FixedPoint NoStuckDistanceMult = 0.2f;
				public static readonly FixedPoint NormalPushImpulseMult = 0.05f;
				public static readonly FixedPoint OnDeathPushImpulseMult = 0.2f;
				// Poison is counted in shares of maximum health per ApplyPoisonDamageDelay.
				public static readonly FixedPoint PoisonDamageLost = 0.01f;
				public static readonly FixedPoint PoisonPerDartDamage = 0.05f;
				public static readonly FixedPoint PoisonRunSpeedMult = 0.5f;
				public static readonly FixedPoint PoisonSlowDownStrengthPow = 0.5f;
				public static readonly FixedPoint PoisonedBlinkingDuration = 0.6f;
				public static readonly Color PoisonedColourDark = new Color(0.2f, 0.5f, 0.1f, 1.0f);
				public static readonly Color PoisonedColourLight = new Color(0.6f, 1.0f, 0.4f, 1.0f);
				public static readonly FixedPoint PushForceEffectMult = 5;
				public static readonly FixedPoint ReleaseSoulDelay = 1.5f;
				public static readonly FixedPoint RetreatDamageMult = 0.7f;
				public static readonly FixedPoint RunSpeedBestTimeMult = 1.1f;
				public static readonly FixedPoint RunSpeedWorstTimeMult = 0.85f;
				public static readonly FixedPoint ScaleBestTimeMult = 1.1f;
				public static readonly FixedPoint ScaleLeftPow = 2;
				public static readonly FixedPoint ScaleWorstTimeMult = 0.9f;
				// Seconds between two warriors leaving a building.
				public static readonly FixedPoint SpawnDelay = 0.5f;
				/// <summary>
				/// At the SpawnDelay of 0.5 s, ten warriors leave one building in 9 × 0.5 = 4.5 s.
				/// If the expected way is run speed times this 1 s, a Knight at 2.8 counts as stuck
				/// below 0.2 × 2.8 = 0.56.
				/// </summary>
				public static readonly FixedPoint StuckCheckDelay = 1;
				public static readonly FixedPoint TakeDamageBestTimeMult = 0.8f;
				/// <summary>
				/// 1.25 is the inverse of 0.8, so the worst and best damage-taken factors multiply
				/// to exactly 1.
				/// </summary>
				public static readonly FixedPoint TakeDamageWorstTimeMult = 1.25f;
				// Factor on the run speed at zero health.
				public static readonly FixedPoint WoundedRunSpeedSlowest = 0.6f;

				/// <summary>
				/// Knight 25 and Paladin 40 compare with their costs of 320 and 600. Default and
				/// Mercenary are both 10.
				/// </summary>
				public static class ChaosFoodOnKill
				{
					public static readonly int Default = 10;
					public static readonly int Knight = 25;
					public static readonly int Mercenary = 10;
					public static readonly int Paladin = 40;
				}

				// Paid in OrderFood (Order) or ChaosFood (Chaos).
				public static class Cost
				{
					/// <summary>
					/// ChiefPaladin at 1500 and SuperMutant at 1200 are the dearest, and Goblin at
					/// 150 the cheapest.
					/// </summary>
					public static readonly int ChiefPaladin = 1500;
					public static readonly int Goblin = 150;
					public static readonly int Knight = 320;
					public static readonly int Mercenary = 160;
					public static readonly int Mutant = 500;
					public static readonly int Orc = 320;
					public static readonly int Paladin = 600;
					public static readonly int SuperMutant = 1200;
				}

				public static class FaithOnKill
				{
					public static readonly int Default = 5;
					public static readonly int Goblin = 5;
					public static readonly int Mutant = 20;
					public static readonly int Orc = 10;
				}

				public static class HP
				{
					/// <summary>
					/// Health per point of cost is about 0.27 for a Goblin (40 / 150), 0.31 for a
					/// Knight (100 / 320) and 1.08 for a SuperMutant (1300 / 1200).
					/// </summary>
					public static readonly FixedPoint ChiefPaladin = 1000;
					public static readonly FixedPoint Goblin = 40;
					public static readonly FixedPoint Knight = 100;
					public static readonly FixedPoint Mercenary = 40;
					public static readonly FixedPoint Mutant = 400;
					public static readonly FixedPoint Orc = 100;
					public static readonly FixedPoint Paladin = 400;
					public static readonly FixedPoint SuperMutant = 1300;
				}

				public static class Height
				{
					public static readonly FixedPoint ChiefPaladin = 3;
					public static readonly FixedPoint Goblin = 1.2f;
					public static readonly FixedPoint Knight = 1.9f;
					// The tallest warrior.
					public static readonly float Max = 3.5f;
					public static readonly FixedPoint Mercenary = 1.8f;
					public static readonly FixedPoint Mutant = 2.8f;
					public static readonly FixedPoint Orc = 2;
					public static readonly FixedPoint Paladin = 2.6f;
					/// <summary>
					/// SuperMutant is the tallest at 3.5, equal to the float Max above, so any
					/// taller entry would need Max raised with it.
					/// </summary>
					public static readonly FixedPoint SuperMutant = 3.5f;
				}

				// Factors per level above 1.
				public static class LevelUp
				{
					/// <summary>
					/// Two levels above 1, a level 3 warrior gets 1.2 × 1.2 = 1.44 times its health
					/// and damage, so a Knight reaches 144 health. Attack speed and scale rise 1.1
					/// × 1.1 = 1.21.
					/// </summary>
					public static readonly FixedPoint AttackSpeedMult = 1.1f;
					public static readonly FixedPoint DamageMult = 1.2f;
					public static readonly FixedPoint DeathRewardMult = 1.5f;
					public static readonly FixedPoint ExperienceMaxMult = 1.5f;
					public static readonly FixedPoint HealthMaxMult = 1.2f;
					public static readonly FixedPoint ResurrectTimeMult = 1.25f;
					/// <summary>
					/// A level 3 Paladin runs 4.5 × 1.05 × 1.05 ≈ 4.96, still under Speed.MAX's 6.
					/// </summary>
					public static readonly FixedPoint RunSpeedMult = 1.05f;
					public static readonly FixedPoint ScaleMult = 1.1f;
				}

				// Experience needed for level 2.
				public static class LevelUpExperience
				{
					public static readonly int Default = 100;
					public static readonly int Goblin = 60;
					public static readonly int Knight = 150;
					public static readonly int Mercenary = 80;
					public static readonly int Mutant = 300;
					public static readonly int Orc = 150;
					public static readonly int Paladin = 300;
				}

				// Seconds between two looks for enemy warriors on the way to a target.
				public static class LookForEnemyWarriors
				{
					public static readonly FixedPoint WhenTargetingBuilding = 1;
					public static readonly FixedPoint WhenTargetingWarrior = 2;
				}

				public static class Mass
				{
					/// <summary>
					/// ChiefPaladin at 5 and SuperMutant at 6 are the heaviest. StoneSkin's factor
					/// of 3 makes a Knight 4.5, and Might's 2 makes it 3.
					/// </summary>
					public static readonly FixedPoint ChiefPaladin = 5;
					public static readonly FixedPoint Goblin = 0.7f;
					public static readonly FixedPoint Knight = 1.5f;
					public static readonly FixedPoint Mercenary = 1;
					public static readonly FixedPoint Mutant = 3;
					public static readonly FixedPoint Orc = 1.5f;
					public static readonly FixedPoint Paladin = 3;
					public static readonly FixedPoint SuperMutant = 6;
				}

				// Probabilities (0 to 1).
				public static class NormalChangeTargetChance
				{
					/// <summary>
					/// The heaviest warriors change target least, ChiefPaladin and SuperMutant at
					/// 0.1, while the light Goblin changes most at 0.3.
					/// </summary>
					public static readonly FixedPoint ChiefPaladin = 0.1f;
					public static readonly FixedPoint Goblin = 0.3f;
					public static readonly FixedPoint Knight = 0.2f;
					public static readonly FixedPoint Mercenary = 0.25f;
					public static readonly FixedPoint Mutant = 0.15f;
					public static readonly FixedPoint Orc = 0.2f;
					public static readonly FixedPoint Paladin = 0.15f;
					public static readonly FixedPoint SuperMutant = 0.1f;
				}

				/// <summary>
				/// Orc 25 and Mutant 40 mirror ChaosFoodOnKill's Knight 25 and Paladin 40.
				/// </summary>
				public static class OrderFoodOnKill
				{
					public static readonly int Default = 10;
					public static readonly int Goblin = 10;
					public static readonly int Mutant = 40;
					public static readonly int Orc = 25;
				}

				public static class Radius
				{
					/// <summary>
					/// Radii run from Goblin's 0.35 to SuperMutant's 0.9, so by MaxHitDistanceMult
					/// a Goblin's hit reach is 2 × 0.35 = 0.7.
					/// </summary>
					public static readonly FixedPoint ChiefPaladin = 0.8f;
					public static readonly FixedPoint Goblin = 0.35f;
					public static readonly FixedPoint Knight = 0.45f;
					public static readonly FixedPoint Mercenary = 0.4f;
					public static readonly FixedPoint Mutant = 0.7f;
					public static readonly FixedPoint Orc = 0.5f;
					public static readonly FixedPoint Paladin = 0.7f;
					public static readonly FixedPoint SuperMutant = 0.9f;
				}

				public static class ResurrectTime
				{
					/// <summary>
					/// With ResurrectTimeMult 1.25 per level above 1, a level 3 Knight's 12 s
					/// becomes 12 × 1.25 × 1.25 = 18.75 s.
					/// </summary>
					public static readonly FixedPoint Goblin = 6;
					public static readonly FixedPoint Knight = 12;
					public static readonly FixedPoint Mercenary = 8;
					public static readonly FixedPoint Mutant = 20;
					public static readonly FixedPoint Orc = 12;
					public static readonly FixedPoint Paladin = 18;
				}

				public static class Scale
				{
					/// <summary>
					/// SuperMutant's 1.5, times LevelUp's ScaleMult 1.1 twice, reaches 1.815 at
					/// level 3.
					/// </summary>
					public static readonly FixedPoint ChiefPaladin = 1.3f;
					public static readonly FixedPoint Goblin = 0.9f;
					public static readonly FixedPoint Knight = 1;
					public static readonly FixedPoint Mercenary = 1;
					public static readonly FixedPoint Mutant = 1.2f;
					public static readonly FixedPoint Orc = 1.1f;
					public static readonly FixedPoint Paladin = 1;
					public static readonly FixedPoint SuperMutant = 1.5f;
				}

				// The logic of living warriors and the flight of dead warriors' souls home.
				public static class Souls
				{
					/// <summary>
					/// At 6 units per second, a soul crosses 44 units, the width of the far camera
					/// border, in about 7.3 s.
					/// </summary>
					public static readonly FixedPoint AvgFlyingSpeed = 6;
					public static readonly FixedPoint ChaosSoulSpeedMult = 1;
					public static readonly FixedPoint CloseToTargetDist = 2;
					public static readonly FixedPoint FlyingAccelerationEffect = 0.5f;
					public static readonly FixedPoint FlyingHeightMax = 4;
					public static readonly FixedPoint FlyingHeightMin = 2;
					public static readonly FixedPoint FlyingUpDuration = 1.5f;
					public static readonly FixedPoint MainBuildingLevelUpSpeedMult = 1.25f;
					public static readonly FixedPoint OrderSoulSpeedMult = 1;
					/// <summary>
					/// Position and size are each updated every 0.1 s, ten times per second.
					/// </summary>
					public static readonly FixedPoint PosUpdateDelay = 0.1f;
					public static readonly FixedPoint ScalePhase1Duration = 1.3f;
					public static readonly FixedPoint ScalePhase2Duration = 0.9f;
					public static readonly FixedPoint ScalePulsingScaleMax = 1;
					public static readonly FixedPoint ScalePulsingScaleMin = 0.7f;
					public static readonly FixedPoint ShakeAmplitudeMax = 0.3f;
					public static readonly FixedPoint ShakeAmplitudeMin = 0.1f;
					public static readonly FixedPoint ShakeDurationMax = 1.2f;
					public static readonly FixedPoint ShakeDurationMin = 0.6f;
					public static readonly FixedPoint SizeUpdateDelay = 0.1f;

					// Length of one logic step of a warrior.
					public static class UpdateDelay
					{
						/// <summary>
						/// Attack's 0.05 s gives 20 steps per second, Combat's 0.1 gives 10 and
						/// Default's 0.2 gives 5. An Attack step spans 2.5 of the 0.02 s fixed
						/// steps.
						/// </summary>
						public static readonly FixedPoint Attack = 0.05f;
						public static readonly FixedPoint BackToDefault = 1;
						public static readonly FixedPoint Combat = 0.1f;
						public static readonly FixedPoint Default = 0.2f;
					}
				}

				public static class Specials
				{
					public static readonly FixedPoint MutantsSplashDamageMult = 0.5f;
					/// <summary>
					/// If the dash factor scales run speed, an Orc at 3 dashes at 5.4 units per
					/// second for 1 s.
					/// </summary>
					public static readonly FixedPoint OrcDashSpeedMult = 1.8f;
					public static readonly FixedPoint OrcDashTime = 1;
					/// <summary>
					/// A Paladin's 25 to 35 becomes 37.5 to 52.5 against buildings.
					/// </summary>
					public static readonly FixedPoint PaladinsExtraDamageToBuildingsMult = 1.5f;
					public static readonly FixedPoint SuperWarriorsAttackMainBuildingDamageMult = 0.5f;
				}

				// World units per second.
				public static class Speed
				{
					/// <summary>
					/// ChiefPaladin's 4.8 is the fastest base speed and Knight's 2.8 the slowest.
					/// MAX is a float, while the rest are FixedPoint.
					/// </summary>
					public static readonly FixedPoint ChiefPaladin = 4.8f;
					public static readonly FixedPoint Goblin = 3.3f;
					public static readonly FixedPoint Knight = 2.8f;
					// The fastest upgraded warrior.
					public static readonly float MAX = 6.0f;
					/// <summary>
					/// Under Berserker's 1.3 run speed factor, a Mercenary's 3 becomes 3.9.
					/// </summary>
					public static readonly FixedPoint Mercenary = 3;
					public static readonly FixedPoint Mutant = 3.6f;
					public static readonly FixedPoint Orc = 3;
					public static readonly FixedPoint Paladin = 4.5f;
					public static readonly FixedPoint SuperMutant = 4.2f;
				}

				/// <summary>
				/// A rare hit doubles a Knight's 12 to 18 into 24 to 36. At a 0.15 chance, damage
				/// averages 0.85 + 0.15 × 2 = 1.15 times the normal hit.
				/// </summary>
				public static class Weapons
				{
					// Attack speed factors at zero and full health.
					public static readonly FixedPoint AttackSpeedMultHealthBest = 1;
					public static readonly FixedPoint AttackSpeedMultHealthWorst = 0.7f;
					public static readonly FixedPoint RareHitDamageMult = 2;
					public static readonly FixedPoint RareHitProbability = 0.15f;

					// Damage per hit.
					public static class Damage
					{
						/// <summary>
						/// Taking the mean of min and max over NormalAttackDuration1 gives, before
						/// other factors, a Knight 15 / 1 = 15 per second, a Goblin 7 / 0.8 = 8.75
						/// and a SuperMutant 75 / 1.5 = 50.
						/// </summary>
						public static readonly FixedPoint ChiefPaladinMax = 80;
						public static readonly FixedPoint ChiefPaladinMin = 60;
						public static readonly FixedPoint GoblinMax = 9;
						public static readonly FixedPoint GoblinMin = 5;
						public static readonly FixedPoint KnightMax = 18;
						public static readonly FixedPoint KnightMin = 12;
						public static readonly FixedPoint MercenaryMax = 10;
						public static readonly FixedPoint MercenaryMin = 6;
						public static readonly FixedPoint MutantMax = 35;
						public static readonly FixedPoint MutantMin = 25;
						public static readonly FixedPoint OrcMax = 18;
						public static readonly FixedPoint OrcMin = 12;
						public static readonly FixedPoint PaladinMax = 35;
						public static readonly FixedPoint PaladinMin = 25;
						public static readonly FixedPoint SuperMutantMax = 90;
						public static readonly FixedPoint SuperMutantMin = 60;
					}

					// Seconds of one swing.
					public static class NormalAttackDuration1
					{
						/// <summary>
						/// Goblin is quickest at 0.8 s per swing and SuperMutant slowest at 1.5 s.
						/// </summary>
						public static readonly FixedPoint ChiefPaladin = 1.2f;
						public static readonly FixedPoint Goblin = 0.8f;
						public static readonly FixedPoint Knight = 1;
						public static readonly FixedPoint Mercenary = 1;
						public static readonly FixedPoint Mutant = 1.4f;
						public static readonly FixedPoint Orc = 1.2f;
						public static readonly FixedPoint Paladin = 1.2f;
						public static readonly FixedPoint SuperMutant = 1.5f;
					}

					public static class NormalAttackDuration2
					{
						public static readonly FixedPoint ChiefPaladin = 1.3f;
						public static readonly FixedPoint Goblin = 0.9f;
						public static readonly FixedPoint Knight = 1.3f;
						public static readonly FixedPoint Mercenary = 1.1f;
						public static readonly FixedPoint Mutant = 1.3f;
						public static readonly FixedPoint Orc = 1.1f;
						public static readonly FixedPoint Paladin = 1.3f;
						public static readonly FixedPoint SuperMutant = 1.4f;
					}

					// Share of the swing (0 to 1) at which a hit lands; the 2 values are second hits.
					public static class NormalHitAtPhase1
					{
						/// <summary>
						/// A Mutant's 1.4 s swing lands hits at 0.35 × 1.4 = 0.49 s and 0.75 × 1.4
						/// = 1.05 s. Entries ending in 2 exist only for warriors with a second hit,
						/// and their phase comes after the first.
						/// </summary>
						public static readonly FixedPoint ChiefPaladin = 0.5f;
						public static readonly FixedPoint Goblin = 0.5f;
						public static readonly FixedPoint Knight = 0.5f;
						public static readonly FixedPoint Mercenary = 0.5f;
						public static readonly FixedPoint Mutant = 0.35f;
						public static readonly FixedPoint Mutant2 = 0.75f;
						public static readonly FixedPoint Orc = 0.35f;
						public static readonly FixedPoint Orc2 = 0.7f;
						public static readonly FixedPoint Paladin = 0.5f;
						public static readonly FixedPoint SuperMutant = 0.35f;
						public static readonly FixedPoint SuperMutant2 = 0.75f;
					}

					public static class NormalHitAtPhase2
					{
						public static readonly FixedPoint ChiefPaladin = 0.55f;
						public static readonly FixedPoint Goblin = 0.55f;
						/// <summary>
						/// In a Knight's 1.3 s second swing, hits land at 0.455 s and 0.91 s.
						/// </summary>
						public static readonly FixedPoint Knight = 0.35f;
						public static readonly FixedPoint Knight2 = 0.7f;
						public static readonly FixedPoint Mercenary = 0.55f;
						public static readonly FixedPoint Mutant = 0.55f;
						public static readonly FixedPoint Orc = 0.55f;
						public static readonly FixedPoint Paladin = 0.55f;
						public static readonly FixedPoint SuperMutant = 0.55f;
					}

					public static class RareAttackDuration
					{
						/// <summary>
						/// Rare swings are longer than normal ones: a ChiefPaladin's is 1.8 s,
						/// against 1.2 s and 1.3 s normally.
						/// </summary>
						public static readonly FixedPoint ChiefPaladin = 1.8f;
						public static readonly FixedPoint Goblin = 1.4f;
						public static readonly FixedPoint Knight = 1.6f;
						public static readonly FixedPoint Mercenary = 1.5f;
						public static readonly FixedPoint Mutant = 2;
						public static readonly FixedPoint Orc = 1.6f;
						public static readonly FixedPoint Paladin = 1.8f;
						public static readonly FixedPoint SuperMutant = 2;
					}

					public static class RareHitAtPhase
					{
						public static readonly FixedPoint ChiefPaladin = 0.6f;
						/// <summary>
						/// A Goblin's 1.4 s rare swing hits at 0.49 s and 0.98 s.
						/// </summary>
						public static readonly FixedPoint Goblin = 0.35f;
						public static readonly FixedPoint Goblin2 = 0.7f;
						public static readonly FixedPoint Knight = 0.6f;
						public static readonly FixedPoint Mercenary = 0.6f;
						public static readonly FixedPoint Mutant = 0.65f;
						public static readonly FixedPoint Orc = 0.6f;
						public static readonly FixedPoint Paladin = 0.6f;
						public static readonly FixedPoint SuperMutant = 0.65f;
					}
				}
			}
		}
	}
}

