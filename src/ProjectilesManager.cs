/*
 * Owns all live projectiles, grouped in one list per EProjectile value. FireProjectile builds a
 * projectile with its tower's speed and files it by type. Update advances every projectile, calls
 * ExplodeProjectile on the tick its impact is first reported, and drops it once its Balistics
 * reports the flight over. ExplodeProjectile hits the assigned target if it is still set and
 * valid. Otherwise it hits the nearest enemy warrior within reach, or else the first enemy level
 * object whose radius covers the blast point. The damage methods also feed battle statistics and
 * achievements.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ProjectilesManager {
    protected Dictionary<EProjectile, List<Projectile>> m_projectilesDict = new Dictionary<EProjectile, List<Projectile>>();
    protected Dictionary<string, HitMissData> m_projectileHitMissData = new Dictionary<string, HitMissData>();
    protected Battle m_battle;

    public ProjectilesManager(Battle match) {
        m_battle = match;
        // Every enum value gets a list up front, so the lookup by projectile type in
        // FireProjectile finds a list.
        foreach (EProjectile eType in Enum.GetValues(typeof(EProjectile))) {
            m_projectilesDict.Add(eType, new List<Projectile>());
        }
    }

    public Dictionary<EProjectile, List<Projectile>> ProjectilesDict { get { return m_projectilesDict; } }

    protected bool UpdateParticleAndRemoveOnImpact(Projectile projectile, FixedPoint fDeltaTime) {
        projectile.Update(fDeltaTime);
        // The Unity object is destroyed at impact, but the projectile stays in its list until
        // IsOver returns true. After that point Projectile.Update no longer writes the transform.
        if (projectile.Impact()) {
            UnityEngine.Object.Destroy(projectile.ProjectileModel);
            ExplodeProjectile(projectile);
        }
        // This result is the RemoveAll predicate: true removes the projectile.
        return projectile.Balistics.IsOver();
    }

    public void FireProjectile(LevelObjModel tower, Model targetModel, FixedPoint fDamage, FixedPoint fPoisonDamage) {
        FixedPoint horizontalSpeed = ItemDataManager.GetProjectileSpeed(tower.LevelObj);
        Projectile projectile = new Projectile(m_battle.m_prfbTowerProjectiles, tower, targetModel, horizontalSpeed, fDamage, fPoisonDamage);

        List<Projectile> projectileList = m_projectilesDict[projectile.Type];
        projectileList.Add(projectile);
    }

    protected void ApplyProjectileDamageToWarrior(WarriorModel warrior, Projectile projectile) {
        WarriorSoul warriorSoul = warrior.Soul;
        FixedPoint projectileDamage = projectile.ImpactDamage;
        // Sprint on the target scales the damage by a constant multiplier before any of the checks
        // below use it.
        if (warriorSoul.SpellsManager.GetSpellsEffect(ESpell.Sprint) > 0f) {
            projectileDamage *= Global.Consts.Battle.Spells.Effect.SprintTowerDamageMult;
        }

        warriorSoul.HitOnlyByWeaklings = false;

        EWarrior type = warriorSoul.Model.Warrior;
        int level = warriorSoul.Level;
        FixedPoint healthCurrent = warriorSoul.Model.HealthNow;
        FixedPoint healthAfterHit = healthCurrent - projectileDamage;
        // Counts a one-shot kill: a level-capped Mutant at full health whose health would drop to
        // zero or below from this single hit.
        if (type == EWarrior.Mutant && level == Global.Consts.Battle.Warriors.LevelCap) {
            if (warriorSoul.Model.HealthNow >= warriorSoul.Model.HealthMax) {
                if (healthAfterHit <= 0) {
                    m_battle.Game.SharedState.Achievements.Find(EOrderAchievementType.YouShallNotPass).Progress++;
                }
            }
        }

        // Damage is added to the player's building damage total only for warriors not on the local
        // player's side.
        if (warrior.Side != m_battle.Game.SharedState.Side) {
            m_battle.Game.SharedState.DamageDoneByPlayerBuildings += projectileDamage.ToFloat();
        }
        warriorSoul.TakeDamage(projectile.Balistics.LaunchPos, projectileDamage);

        if (projectile.PoisonDamage > 0) {
            // Poison is not applied while a Heal effect is active.
            if (warriorSoul.SpellsManager.GetSpellsEffect(ESpell.Heal) == 0) {
                warriorSoul.PoisonDamage += projectile.PoisonDamage;
                // Equality after adding means the warrior had no poison before: 0 + 5 == 5, but 3
                // + 5 != 5. Only this first poisoning counts toward the achievement and triggers
                // the run-speed and animation refresh.
                if (warriorSoul.PoisonDamage == projectile.PoisonDamage) {
                    m_battle.Game.SharedState.Achievements.Find(EChaosAchievementType.Viperous).Progress++;

                    warriorSoul.UpdateRunSpeed();
                    m_battle.God.ResetWarriorAnimationSpeeds(warrior);
                }
            }
        }
    }
    protected void ApplyProjectileDamageToLevelObj(LevelObjModel levelObj, Projectile projectile) {
        FixedPoint projectileDamage = projectile.ImpactDamage;
        levelObj.Soul.TakeDamage(projectile.Balistics.LaunchPos, projectileDamage);
        // Checked after the hit, so any hit that leaves health at or below zero is counted.
        if (levelObj.Soul.Model.HealthNow <= 0) {
            m_battle.BattleStatistics.DestroyedBuildingsWithTowers++;
            if (levelObj.LevelObj == ELevelObj.MainCamp) {
                m_battle.Game.SharedState.Achievements.Find(EOrderAchievementType.TowerDefence).Progress++;
            }
        }
    }

    /// <summary>
    /// Compares squared values to avoid a square root. With radius 1 and add 0.5 the limit is 2.25,
    /// so a squared distance of 2 hits and 2.25 does not.
    /// </summary>
    protected bool IsDistanceSqrCloseEnoughToWarrior(WarriorModel warrior, FixedPoint fDistanceSqr, FixedPoint fRadiusAdd) {
        FixedPoint targetRadiusSqr = MathFixed.Pow(warrior.Radius + fRadiusAdd, 2);
        bool bCloseEnough = fDistanceSqr < targetRadiusSqr;
        return bCloseEnough;
    }

    /// <summary>
    /// Same squared test with no added reach: radius 3 gives a limit of 9.
    /// </summary>
    protected bool IsDistanceSqrCloseEnoughtToLevelObj(LevelObjModel levelObj, FixedPoint fDistanceSqr) {
        FixedPoint levelObjRadiusSqr = levelObj.Radius * levelObj.Radius;
        bool bCloseEnough = fDistanceSqr < levelObjRadiusSqr;
        return bCloseEnough;
    }

    /// <summary>
    /// Clears references to a model on every live projectile. Those projectiles then skip the
    /// targeted branch of ExplodeProjectile and use the area search, and a cleared warrior target
    /// is no longer tracked in flight.
    /// </summary>
    public void MakeSureToNotTarget(Model model) {
        foreach (List<Projectile> projectileList in m_projectilesDict.Values) {
            foreach (Projectile projectile in projectileList) {
                if (projectile.TargetModel == model) {
                    projectile.TargetModel = null;
                }
            }
        }
    }
    protected void ExplodeProjectile(Projectile projectile) {
        // The blast point is the ballistic target projected to z = 0, and all distances below are
        // measured from it.
        FixedVector3 projectileExplosionPosition = new FixedVector3(projectile.Balistics.TargetPos.x, projectile.Balistics.TargetPos.y, 0);
        if (projectile.TargetModel != null) {
            FixedPoint distanceSqrFromTarget = (projectile.TargetModel.Position - projectileExplosionPosition).SqrMagnitude();

            WarriorModel warriorModel = projectile.TargetModel as WarriorModel;
            if (warriorModel != null) {
                // A targeted warrior uses the Targeted reach. If it has moved out of reach, the
                // code falls through to the nearest-warrior search.
                if (IsDistanceSqrCloseEnoughToWarrior(warriorModel, distanceSqrFromTarget, Global.Consts.Battle.Physics.WarriorHitRadiusAdd.Targeted)) {
                    ApplyProjectileDamageToWarrior(warriorModel, projectile);
                    return;
                }
            } else {
                // Any non-warrior target is treated as a level object and is hit without a
                // distance check.
                LevelObjModel levelObj = projectile.TargetModel as LevelObjModel;
                ApplyProjectileDamageToLevelObj(levelObj, projectile);
                return;
            }
        }

        ESide enemySide = ItemDataManager.GetEnemySide(projectile.Side);

        WarriorModel closestWarrior = null;
        FixedPoint closestWarriorDistanceSqr = FixedPoint.MaxValue;
        // Only the single closest enemy warrior is tested against the Normal reach. If it is out
        // of reach, no other warrior is tried.
        foreach (WarriorModel warrior in m_battle.Game.World.Warriors.List(enemySide)) {
            FixedPoint warriorDistanceSqr = (warrior.Position - projectileExplosionPosition).SqrMagnitude();
            if (warriorDistanceSqr < closestWarriorDistanceSqr) {
                closestWarriorDistanceSqr = warriorDistanceSqr;
                closestWarrior = warrior;
            }
        }
        if (closestWarrior != null && IsDistanceSqrCloseEnoughToWarrior(closestWarrior, closestWarriorDistanceSqr, Global.Consts.Battle.Physics.WarriorHitRadiusAdd.Normal)) {
            ApplyProjectileDamageToWarrior(closestWarrior, projectile);
            return;
        }

        // Level objects are checked in list order, and only the first that covers the blast point
        // is damaged. If none does, the shot deals no damage.
        foreach (LevelObjModel levelObj in m_battle.Game.World.LevelObjs.List(enemySide)) {
            FixedPoint levelObjDistanceSqr = (levelObj.Position - projectileExplosionPosition).SqrMagnitude();
            if (IsDistanceSqrCloseEnoughtToLevelObj(levelObj, levelObjDistanceSqr)) {
                ApplyProjectileDamageToLevelObj(levelObj, projectile);
                return;
            }
        }
    }

    public void Update(FixedPoint fDeltaTime) {
        foreach (List<Projectile> projectileList in m_projectilesDict.Values) {
            // RemoveAll both updates each projectile and removes the finished ones in one pass.
            projectileList.RemoveAll((Projectile projectile) => {
                return UpdateParticleAndRemoveOnImpact(projectile, fDeltaTime);
            });
        }
    }

    protected class HitMissData {
        public int m_nHits;
        public int m_nMiss;
    }
}
