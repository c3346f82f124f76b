/*
 * Builds and runs the computer opponent for a battle. Init stores the battle, then picks the Order
 * or Chaos setup from the shared side and creates three parts for it: a Mastermind filled with
 * weighted build, upgrade and recruit options, a Tactician for that side, and an Enchanter. The
 * Enchanter is only created if the battle lets that side use faith or rage, and it is loaded with
 * each enchantment the marketplace offers. Update then passes each time step to whichever parts
 * exist. All three start null, so Update does nothing until Init has run.
 */
using System.Collections.Generic;
using UnityEngine;
public class AI
{
/// <summary>
/// Set only by Init. Both mastermind builders read it, so it must be assigned before either of them
/// runs.
/// </summary>
protected Battle m_battle;
/// <summary>
/// Null before Init, or when the builder finds no qualifying marketplace item for the chosen side.
/// </summary>
protected Mastermind m_mastermind;
/// <summary>
/// Stays null unless the chosen side may use faith (Order) or rage (Chaos).
/// </summary>
protected Enchanter m_enchanter;
protected Tactician m_tactician;
public AI()
{
}
public Mastermind Mastermind
{
get
{
return this.m_mastermind;
}
}
public Enchanter Enchanter
{
get
{
return this.m_enchanter;
}
}
public Tactician Tactician
{
get
{
return this.m_tactician;
}
}
/// <summary>
/// Returns null when none of the Order buildings or warriors other than the castle is available, so
/// a castle alone yields no mastermind. Otherwise it adds up to four sub-strategies in a fixed
/// order: production when cottages exist, tower defence when guard towers exist, combat when any
/// warrior exists, then a final ungated one. Example: with only mercenaries available, the first
/// two are skipped, and the combat and final sub-strategies each get one mercenary option.
/// </summary>
protected Mastermind GetOrderMastermind(Game game)
{
// The availability flags are read once here and decide which sub-strategies and options get built.
bool hasCastle = this.m_battle.IsMarketplaceItemAvailable(EMarketplaceItem.Building_Castle);
bool hasCottage = this.m_battle.IsMarketplaceItemAvailable(EMarketplaceItem.Building_Cottage);
bool hasTemple = this.m_battle.IsMarketplaceItemAvailable(EMarketplaceItem.Building_Temple);
bool hasGuardTower = this.m_battle.IsMarketplaceItemAvailable(EMarketplaceItem.Building_GuardTower);
bool hasCannonTower = this.m_battle.IsMarketplaceItemAvailable(EMarketplaceItem.Building_CannonTower);
bool hasMercenary = this.m_battle.IsMarketplaceItemAvailable(EMarketplaceItem.Warrior_Mercenary);
bool hasKnight = this.m_battle.IsMarketplaceItemAvailable(EMarketplaceItem.Warrior_Knight);
bool hasPaladin = this.m_battle.IsMarketplaceItemAvailable(EMarketplaceItem.Warrior_Paladin);
if (!hasCottage && !hasTemple && !hasGuardTower && !hasCannonTower && !hasMercenary && !hasKnight && !hasPaladin)
{
return null;
}
Mastermind mastermind = new Mastermind();
mastermind.Init(this.m_battle, game.SharedState.Difficulty);
if (hasCottage)
{
SubStrategy subStrategy = new SubStrategy(this.m_battle);
// Gated on production-building value with threshold 3. The other gated sub-strategies use
// tower-defence value with 1 and warrior-combat value with 5.
subStrategy.InvalidIfMoreThan(SubStrategy.EMeasurementType.ProductionBuildingsValue, 3);
if (hasKnight)
{
// Each option takes a list of FixedPoint weights written as float literals. The list lengths vary
// per option, from one entry up to seven in this file.
subStrategy.AddOption(EStrategicOption.Recruit, EMarketplaceItem.Warrior_Knight, new List<FixedPoint> { 2f, 1f, 0.5f });
}
if (hasCottage)
{
subStrategy.AddOption(EStrategicOption.Build, EMarketplaceItem.Building_Cottage, new List<FixedPoint> { 7f, 5f, 1f });
subStrategy.AddOption(EStrategicOption.Upgrade, EMarketplaceItem.Building_Cottage, new List<FixedPoint> { 1f, 4f, 6f });
}
if (hasGuardTower)
{
subStrategy.AddOption(EStrategicOption.Build, EMarketplaceItem.Building_GuardTower, new List<FixedPoint> { 4f, 3f, 0.4f });
}
if (hasTemple)
{
subStrategy.AddOption(EStrategicOption.Build, EMarketplaceItem.Building_Temple, new List<FixedPoint> { 6f, 2f, 0.1f });
}
mastermind.Add(subStrategy);
}
if (hasGuardTower)
{
SubStrategy subStrategy2 = new SubStrategy(this.m_battle);
// Tower-defence sub-strategy. Its guard-tower and cottage build weights end in 0, unlike their
// entries in the production sub-strategy.
subStrategy2.InvalidIfMoreThan(SubStrategy.EMeasurementType.TowerDefenseValue, 1);
if (hasMercenary)
{
subStrategy2.AddOption(EStrategicOption.Recruit, EMarketplaceItem.Warrior_Mercenary, new List<FixedPoint> { 3f, 1.5f, 1f });
}
if (hasKnight)
{
subStrategy2.AddOption(EStrategicOption.Recruit, EMarketplaceItem.Warrior_Knight, new List<FixedPoint> { 2f, 1f, 0.5f });
}
if (hasPaladin)
{
// Paladin weights are small and end in 0, the same in the combat sub-strategy.
subStrategy2.AddOption(EStrategicOption.Recruit, EMarketplaceItem.Warrior_Paladin, new List<FixedPoint> { 0.1f, 0f });
}
if (hasGuardTower)
{
subStrategy2.AddOption(EStrategicOption.Build, EMarketplaceItem.Building_GuardTower, new List<FixedPoint> { 7f, 5f, 0f });
}
if (hasCottage)
{
subStrategy2.AddOption(EStrategicOption.Build, EMarketplaceItem.Building_Cottage, new List<FixedPoint> { 12f, 8f, 0f });
}
mastermind.Add(subStrategy2);
}
// Combat sub-strategy, built when at least one Order warrior type is on offer. It holds only
// recruit options.
if (hasMercenary || hasKnight || hasPaladin)
{
SubStrategy subStrategy3 = new SubStrategy(this.m_battle);
subStrategy3.InvalidIfMoreThan(SubStrategy.EMeasurementType.WarriorsCombatValue, 5);
if (hasMercenary)
{
subStrategy3.AddOption(EStrategicOption.Recruit, EMarketplaceItem.Warrior_Mercenary, new List<FixedPoint> { 3f, 2.5f, 1f });
}
if (hasKnight)
{
subStrategy3.AddOption(EStrategicOption.Recruit, EMarketplaceItem.Warrior_Knight, new List<FixedPoint> { 2f, 1f, 0.5f });
}
if (hasPaladin)
{
subStrategy3.AddOption(EStrategicOption.Recruit, EMarketplaceItem.Warrior_Paladin, new List<FixedPoint> { 0.1f, 0f });
}
mastermind.Add(subStrategy3);
}
// This final sub-strategy has no InvalidIfMoreThan gate and is added whenever the method gets past
// the null check, so a non-null result always holds it. It is the only place castle upgrades and
// cannon towers appear.
SubStrategy subStrategy4 = new SubStrategy(this.m_battle);
if (hasCastle)
{
subStrategy4.AddOption(EStrategicOption.Upgrade, EMarketplaceItem.Building_Castle, new List<FixedPoint> { 3f });
}
if (hasMercenary)
{
subStrategy4.AddOption(EStrategicOption.Recruit, EMarketplaceItem.Warrior_Mercenary, new List<FixedPoint> { 4f, 4f, 3f, 2f, 1f });
}
if (hasKnight)
{
subStrategy4.AddOption(EStrategicOption.Recruit, EMarketplaceItem.Warrior_Knight, new List<FixedPoint> { 3f, 1f });
}
if (hasPaladin)
{
subStrategy4.AddOption(EStrategicOption.Recruit, EMarketplaceItem.Warrior_Paladin, new List<FixedPoint> { 1f, 0.5f });
}
if (hasGuardTower)
{
subStrategy4.AddOption(EStrategicOption.Build, EMarketplaceItem.Building_GuardTower, new List<FixedPoint> { 3f, 2f, 0.2f });
subStrategy4.AddOption(EStrategicOption.Upgrade, EMarketplaceItem.Building_GuardTower, new List<FixedPoint> { 2f, 5f });
}
if (hasCannonTower)
{
// Cannon-tower build weights fall from 2 to 0.2 across four entries, and the upgrade has a single
// weight of 1.5.
subStrategy4.AddOption(EStrategicOption.Build, EMarketplaceItem.Building_CannonTower, new List<FixedPoint> { 2f, 1.5f, 1f, 0.2f });
subStrategy4.AddOption(EStrategicOption.Upgrade, EMarketplaceItem.Building_CannonTower, new List<FixedPoint> { 1.5f });
}
if (hasTemple)
{
subStrategy4.AddOption(EStrategicOption.Build, EMarketplaceItem.Building_Temple, new List<FixedPoint> { 7f, 3f, 0.2f });
subStrategy4.AddOption(EStrategicOption.Upgrade, EMarketplaceItem.Building_Temple, new List<FixedPoint> { 2f, 4f, 6f });
}
if (hasCottage)
{
subStrategy4.AddOption(EStrategicOption.Build, EMarketplaceItem.Building_Cottage, new List<FixedPoint> { 10f, 8f, 7f, 3f });
subStrategy4.AddOption(EStrategicOption.Upgrade, EMarketplaceItem.Building_Cottage, new List<FixedPoint> { 4f, 4f, 8f });
}
mastermind.Add(subStrategy4);
return mastermind;
}
/// <summary>
/// Chaos counterpart of GetOrderMastermind with the same four-part layout. Main camp takes the
/// castle's place and is likewise left out of the null test. Butchery, scout tower and the Chaos
/// warriors gate the production, tower-defence and combat sub-strategies. Poison towers appear only
/// in the final sub-strategy, while traps appear in both the production and final ones.
/// </summary>
protected Mastermind GetChaosMastermind(Game game)
{
bool hasMainCamp = this.m_battle.IsMarketplaceItemAvailable(EMarketplaceItem.Building_MainCamp);
bool hasTrap = this.m_battle.IsMarketplaceItemAvailable(EMarketplaceItem.Building_Trap);
bool hasButchery = this.m_battle.IsMarketplaceItemAvailable(EMarketplaceItem.Building_Butchery);
bool hasScoutTower = this.m_battle.IsMarketplaceItemAvailable(EMarketplaceItem.Building_ScoutTower);
bool hasPoisonTower = this.m_battle.IsMarketplaceItemAvailable(EMarketplaceItem.Building_PoisonTower);
bool hasGoblin = this.m_battle.IsMarketplaceItemAvailable(EMarketplaceItem.Warrior_Goblin);
bool hasOrc = this.m_battle.IsMarketplaceItemAvailable(EMarketplaceItem.Warrior_Orc);
bool hasMutant = this.m_battle.IsMarketplaceItemAvailable(EMarketplaceItem.Warrior_Mutant);
if (!hasTrap && !hasButchery && !hasScoutTower && !hasPoisonTower && !hasGoblin && !hasOrc && !hasMutant)
{
return null;
}
Mastermind mastermind = new Mastermind();
mastermind.Init(this.m_battle, game.SharedState.Difficulty);
if (hasButchery)
{
SubStrategy subStrategy = new SubStrategy(this.m_battle);
subStrategy.InvalidIfMoreThan(SubStrategy.EMeasurementType.ProductionBuildingsValue, 3);
if (hasGoblin)
{
subStrategy.AddOption(EStrategicOption.Recruit, EMarketplaceItem.Warrior_Goblin, new List<FixedPoint> { 3f, 2f, 0.5f });
}
if (hasOrc)
{
subStrategy.AddOption(EStrategicOption.Recruit, EMarketplaceItem.Warrior_Orc, new List<FixedPoint> { 2f, 1f, 0.5f });
}
if (hasButchery)
{
subStrategy.AddOption(EStrategicOption.Build, EMarketplaceItem.Building_Butchery, new List<FixedPoint> { 7f, 5f, 1f });
subStrategy.AddOption(EStrategicOption.Upgrade, EMarketplaceItem.Building_Butchery, new List<FixedPoint> { 1f, 3f });
}
if (hasScoutTower)
{
subStrategy.AddOption(EStrategicOption.Build, EMarketplaceItem.Building_ScoutTower, new List<FixedPoint> { 4f, 3f, 0.4f });
}
if (hasTrap)
{
subStrategy.AddOption(EStrategicOption.Build, EMarketplaceItem.Building_Trap, new List<FixedPoint> { 4f, 1f, 0.4f });
}
mastermind.Add(subStrategy);
}
if (hasScoutTower)
{
SubStrategy subStrategy2 = new SubStrategy(this.m_battle);
// Orc gets only two weights here, against three in the other gated sub-strategies.
subStrategy2.InvalidIfMoreThan(SubStrategy.EMeasurementType.TowerDefenseValue, 1);
if (hasGoblin)
{
subStrategy2.AddOption(EStrategicOption.Recruit, EMarketplaceItem.Warrior_Goblin, new List<FixedPoint> { 3f, 1.5f, 1f });
}
if (hasOrc)
{
subStrategy2.AddOption(EStrategicOption.Recruit, EMarketplaceItem.Warrior_Orc, new List<FixedPoint> { 2f, 0.5f });
}
if (hasMutant)
{
subStrategy2.AddOption(EStrategicOption.Recruit, EMarketplaceItem.Warrior_Mutant, new List<FixedPoint> { 0.1f, 0f });
}
if (hasScoutTower)
{
subStrategy2.AddOption(EStrategicOption.Build, EMarketplaceItem.Building_ScoutTower, new List<FixedPoint> { 7f, 5f, 0f });
}
if (hasButchery)
{
subStrategy2.AddOption(EStrategicOption.Build, EMarketplaceItem.Building_Butchery, new List<FixedPoint> { 12f, 8f, 0f });
}
mastermind.Add(subStrategy2);
}
if (hasGoblin || hasOrc || hasMutant)
{
SubStrategy subStrategy3 = new SubStrategy(this.m_battle);
subStrategy3.InvalidIfMoreThan(SubStrategy.EMeasurementType.WarriorsCombatValue, 5);
if (hasGoblin)
{
// Goblin weights here run to four entries, one more than the matching Order mercenary list.
subStrategy3.AddOption(EStrategicOption.Recruit, EMarketplaceItem.Warrior_Goblin, new List<FixedPoint> { 4f, 2.5f, 2f, 0.5f });
}
if (hasOrc)
{
subStrategy3.AddOption(EStrategicOption.Recruit, EMarketplaceItem.Warrior_Orc, new List<FixedPoint> { 3f, 2f, 0.5f });
}
if (hasMutant)
{
subStrategy3.AddOption(EStrategicOption.Recruit, EMarketplaceItem.Warrior_Mutant, new List<FixedPoint> { 0.1f, 0f });
}
mastermind.Add(subStrategy3);
}
SubStrategy subStrategy4 = new SubStrategy(this.m_battle);
if (hasMainCamp)
{
subStrategy4.AddOption(EStrategicOption.Upgrade, EMarketplaceItem.Building_MainCamp, new List<FixedPoint> { 4f });
}
if (hasGoblin)
{
// Chaos recruit lists in this final sub-strategy are longer and higher than the Order ones: seven
// goblin weights starting at 8, against five mercenary weights starting at 4.
subStrategy4.AddOption(EStrategicOption.Recruit, EMarketplaceItem.Warrior_Goblin, new List<FixedPoint> { 8f, 6f, 4f, 3f, 2f, 1f, 0.8f });
}
if (hasOrc)
{
subStrategy4.AddOption(EStrategicOption.Recruit, EMarketplaceItem.Warrior_Orc, new List<FixedPoint> { 10f, 7f, 4f, 2f, 1f });
}
if (hasMutant)
{
subStrategy4.AddOption(EStrategicOption.Recruit, EMarketplaceItem.Warrior_Mutant, new List<FixedPoint> { 5f, 3f, 2f, 1f, 0.5f });
}
if (hasScoutTower)
{
subStrategy4.AddOption(EStrategicOption.Build, EMarketplaceItem.Building_ScoutTower, new List<FixedPoint> { 6f, 5f, 3.6f, 1.7f });
subStrategy4.AddOption(EStrategicOption.Upgrade, EMarketplaceItem.Building_ScoutTower, new List<FixedPoint> { 3f, 2f, 1f });
}
if (hasPoisonTower)
{
subStrategy4.AddOption(EStrategicOption.Build, EMarketplaceItem.Building_PoisonTower, new List<FixedPoint> { 5f, 5f, 3f, 0.5f });
subStrategy4.AddOption(EStrategicOption.Upgrade, EMarketplaceItem.Building_PoisonTower, new List<FixedPoint> { 0.5f, 1f, 0.2f });
}
if (hasTrap)
{
subStrategy4.AddOption(EStrategicOption.Build, EMarketplaceItem.Building_Trap, new List<FixedPoint> { 4f, 3f, 2f, 1f, 0.2f });
subStrategy4.AddOption(EStrategicOption.Upgrade, EMarketplaceItem.Building_Trap, new List<FixedPoint> { 1f, 0.5f });
}
if (hasButchery)
{
subStrategy4.AddOption(EStrategicOption.Build, EMarketplaceItem.Building_Butchery, new List<FixedPoint> { 10f, 8f, 3f, 1f });
subStrategy4.AddOption(EStrategicOption.Upgrade, EMarketplaceItem.Building_Butchery, new List<FixedPoint> { 1f, 3f, 6f });
}
mastermind.Add(subStrategy4);
return mastermind;
}
/// <summary>
/// Any Side value other than Order selects the Order setup, and Order selects Chaos. Calling Init
/// again replaces the mastermind and tactician. The enchanter is replaced only when the new setup
/// creates one; otherwise the earlier one stays.
/// </summary>
public void Init(Battle battle, Game game)
{
// Assigned first because both mastermind builders called below read m_battle.
this.m_battle = battle;
if (game.SharedState.Side != ESide.Order)
{
// May store null when no Order item qualifies; Update checks for this.
this.m_mastermind = this.GetOrderMastermind(game);
this.m_tactician = new Tactician(this.m_battle, ESide.Order, game.SharedState.Difficulty);
if (this.m_battle.CanOrderUseFaith)
{
// Enchantments are added once for each available marketplace item. With none available, the
// enchanter still exists but holds no enchantments.
this.m_enchanter = new Enchanter();
this.m_enchanter.Init(this.m_battle, game.SharedState.Difficulty);
if (this.m_battle.IsMarketplaceItemAvailable(EMarketplaceItem.Enchantment_Armour))
{
this.m_enchanter.AddEnchantment(EEnchantment.Armour);
}
if (this.m_battle.IsMarketplaceItemAvailable(EMarketplaceItem.Enchantment_Repair))
{
this.m_enchanter.AddEnchantment(EEnchantment.Repair);
}
if (this.m_battle.IsMarketplaceItemAvailable(EMarketplaceItem.Enchantment_Explosives))
{
this.m_enchanter.AddEnchantment(EEnchantment.Explosives);
}
if (this.m_battle.IsMarketplaceItemAvailable(EMarketplaceItem.Enchantment_DoubleEffort))
{
this.m_enchanter.AddEnchantment(EEnchantment.DoubleEffort);
}
}
}
else
{
// Chaos setup, taken only when Side equals Order. Here rage rather than faith decides whether an
// enchanter is created.
this.m_mastermind = this.GetChaosMastermind(game);
this.m_tactician = new Tactician(this.m_battle, ESide.Chaos, game.SharedState.Difficulty);
if (this.m_battle.CanChaosUseRage)
{
this.m_enchanter = new Enchanter();
this.m_enchanter.Init(this.m_battle, game.SharedState.Difficulty);
if (this.m_battle.IsMarketplaceItemAvailable(EMarketplaceItem.Enchantment_Fear))
{
this.m_enchanter.AddEnchantment(EEnchantment.Fear);
}
if (this.m_battle.IsMarketplaceItemAvailable(EMarketplaceItem.Enchantment_Overwork))
{
this.m_enchanter.AddEnchantment(EEnchantment.Overwork);
}
if (this.m_battle.IsMarketplaceItemAvailable(EMarketplaceItem.Enchantment_PatchUp))
{
this.m_enchanter.AddEnchantment(EEnchantment.PatchUp);
}
if (this.m_battle.IsMarketplaceItemAvailable(EMarketplaceItem.Enchantment_Spikes))
{
this.m_enchanter.AddEnchantment(EEnchantment.Spikes);
}
}
}
}
/// <summary>
/// Ticks the mastermind, then the tactician, then the enchanter, all with the same delta. Each is
/// skipped when null, which covers calls before Init and setups without a mastermind or enchanter.
/// </summary>
public void Update(FixedPoint fDeltaTime)
{
if (this.m_mastermind != null)
{
this.m_mastermind.Update(fDeltaTime);
}
if (this.m_tactician != null)
{
this.m_tactician.Update(fDeltaTime);
}
if (this.m_enchanter != null)
{
this.m_enchanter.Update(fDeltaTime);
}
}
}
