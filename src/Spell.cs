/*
 * Models one timed spell on a warrior soul. The duration comes from the battle's item manager at
 * construction; Update advances a phase toward it, and Expired reports when the phase is full.
 * ApplyInitialEffect sets the spell's flags and refreshes stats, and AfterExpireEffect undoes
 * them. SpellsManager changes its per-type count before each of these calls, so GetSpellsEffect
 * inside them includes this spell on apply and excludes it on expiry.
 */
using System.Collections.Generic;

/// <summary>
/// This class models a spell which is attached to a model in the game.
/// </summary>
[System.Reflection.Obfuscation(ApplyToMembers = false)]
public class Spell
{
    protected SpellGlowManager  m_spellGlowManager;
    protected WarriorSoul       m_warriorSoul;
    protected ESpell            m_eSpell;
    protected Phase             m_phase = new Phase();
    protected FixedPoint        m_fDuration = (FixedPoint)0.0f;

    public Spell(SpellGlowManager spellGlowManager, WarriorSoul warriorSoul, ESpell eSpell)
    {
        m_spellGlowManager = spellGlowManager;
        m_warriorSoul = warriorSoul;
        m_fDuration = warriorSoul.Battle.ItemManager.GetSpellDuration(eSpell);
        m_eSpell = eSpell;
    }

    public ESpell Type
    {
        get { return m_eSpell; }
    }
    
    /// <summary>
    /// Advances the achievement once per call when the chaos side has at least 30 warriors, at
    /// least 30 of them invisible and at least 30 with an active Invisibility effect; a completed
    /// achievement is left alone.
    /// </summary>
    public void CheckShadowWarriorsAchievement()
    {
        int warriorsCountToTest = 30;
        Game game = m_warriorSoul.Battle.Game;
        Achievement achievement = game.SharedState.Achievements.Find(EChaosAchievementType.ShadowWarriors);
        
        if (achievement.IsCompleted())
            return;
        
        LinkedList<WarriorModel> allChaosWarriorsList = game.World.Warriors.List(ESide.Chaos);
        
        if (allChaosWarriorsList.Count < warriorsCountToTest)
            return;
        
        int invisibleWarriorsCount = 0;
        
        foreach (WarriorModel warrior in allChaosWarriorsList)
        {
            if (!warrior.Visible)
                invisibleWarriorsCount++;
        }

        if (invisibleWarriorsCount < warriorsCountToTest)
            return;

        int invisibilityWarriorsCount = 0;

        foreach (WarriorModel warrior in allChaosWarriorsList)
        {
            if (warrior.Soul.SpellsManager.GetSpellsEffect(ESpell.Invisibility) > (FixedPoint)0)
                invisibilityWarriorsCount++;
        }
        
        if (invisibilityWarriorsCount >= warriorsCountToTest)
            achievement.Progress++;
    }

    public void ApplyInitialEffect()
    {
        switch (m_eSpell)
        {
            case ESpell.Sprint:
                m_warriorSoul.Model.Sprinting = true;
                m_warriorSoul.UpdateRunSpeed();
                m_warriorSoul.Battle.God.ResetWarriorAnimationSpeeds(m_warriorSoul.Model);
                break;
            case ESpell.Heal:
                // Poison damage is cleared before the run speed is recomputed, so the
                // recomputation runs with zero poison; every cast also advances the healer
                // achievement.
                m_warriorSoul.PoisonDamage = (FixedPoint)0f;
                m_warriorSoul.UpdateRunSpeed();
                m_warriorSoul.Battle.God.ResetWarriorAnimationSpeeds(m_warriorSoul.Model);
                m_warriorSoul.Battle.Game.SharedState.Achievements.Find(EOrderAchievementType.Healer).Progress++;
                break;
            case ESpell.Might:
                m_warriorSoul.UpdateLevelStats();
                break;
            case ESpell.StoneSkin:
                m_warriorSoul.UpdateLevelStats();
                // The stone-skin texture comes from the battle that the glow manager holds, and a
                // cast on a Mutant advances the stone golem achievement.
                m_warriorSoul.Model.TexStoneSkin = m_spellGlowManager.Battle.m_texStoneSkin;
                m_warriorSoul.Model.StoneSkin = true;
                
                if (m_warriorSoul.Model.Warrior == EWarrior.Mutant)
                    m_warriorSoul.Game.SharedState.Achievements.Find(EChaosAchievementType.StoneGolem).Progress++;
                break;
            case ESpell.Berserker:
                m_warriorSoul.UpdateLevelStats();
                m_warriorSoul.ForceAttack = true;
                m_warriorSoul.TryToAttackRandomEnemyBuildingAndReturnHomeLater();
                m_warriorSoul.Model.Berserker = true;
                break;
            case ESpell.Invisibility:
                m_warriorSoul.Model.Visible = false;
                // The warrior is hidden and dropped as a target before the achievement check, so
                // this warrior already counts as invisible there.
                m_warriorSoul.Battle.MakeSureNoOneTargetsWarrior(m_warriorSoul.Model);
                CheckShadowWarriorsAchievement();
                break;
        }

        m_spellGlowManager.AddGlow(m_warriorSoul.Model, m_fDuration);
    }

    public void AfterExpireEffect()
    {
        switch (m_eSpell)
        {
            case ESpell.Sprint:
                m_warriorSoul.UpdateRunSpeed();
                m_warriorSoul.Battle.God.ResetWarriorAnimationSpeeds(m_warriorSoul.Model);
                // Sprinting is cleared only when no other Sprint spell remains on this soul; stone
                // skin, berserker and invisibility follow the same rule below, while Might only
                // refreshes stats.
                if (m_warriorSoul.SpellsManager.GetSpellsEffect(ESpell.Sprint) == (FixedPoint)0)
                    m_warriorSoul.Model.Sprinting = false;
                break;
            case ESpell.Might:
                m_warriorSoul.UpdateLevelStats();
                break;
            case ESpell.StoneSkin:
                m_warriorSoul.UpdateLevelStats();
                if (m_warriorSoul.SpellsManager.GetSpellsEffect(ESpell.StoneSkin) == (FixedPoint)0)
                    m_warriorSoul.Model.StoneSkin = false;
                break;
            case ESpell.Berserker:
                m_warriorSoul.UpdateLevelStats();
                if (m_warriorSoul.SpellsManager.GetSpellsEffect(ESpell.Berserker) == (FixedPoint)0)
                {
                    // When the last berserker spell ends, a soul without a Home keeps ForceAttack
                    // set; a soul with a Home has it cleared and is sent on an attack that returns
                    // home later.
                    m_warriorSoul.ForceAttack = (m_warriorSoul.Home == null);
                    if (!m_warriorSoul.ForceAttack)
                        m_warriorSoul.TryToAttackRandomEnemyBuildingAndReturnHomeLater();
                    m_warriorSoul.Model.Berserker = false;
                }
                break;
            case ESpell.Invisibility:
                if (m_warriorSoul.SpellsManager.GetSpellsEffect(ESpell.Invisibility) == (FixedPoint)0)
                    m_warriorSoul.Model.Visible = true;
                break;
        }

        m_spellGlowManager.RemoveGlow(m_warriorSoul.Model);
    }

    /// <summary>
    /// Update and Expired work as a pair: SpellsManager calls Expired right after each Update, so a
    /// spell expires on the tick its phase reaches the maximum.
    /// </summary>
    public bool Expired()
    {
        return m_phase.IsAtMax();
    }

    public void Update(FixedPoint fDeltaTime)
    {
        m_phase.Increment(fDeltaTime, m_fDuration);
    }
}
