/*
 * Tracks the spells active on one warrior soul and a count per spell type. Adding, expiring and
 * ending spells keep these counts in step with the list and adjust a count before the spell's own
 * effect runs. Update also applies healing over time in whole ticks.
 */
using System;
using System.Collections.Generic;

public class SpellsManager
{
    protected WarriorSoul       m_warriorSoul;
    protected List<Spell>       m_spellsList = new List<Spell>();
    protected FixedPoint        m_fTimeSinceLastAppliedEffect = (FixedPoint)0.0f;
    protected Dictionary<ESpell, int> m_spellsCount = new Dictionary<ESpell, int>();

    //
    // Public
    //
    public SpellsManager(WarriorSoul warriorSoul)
    {
        m_warriorSoul = warriorSoul;
        InitSpellEffects();
    }
    
    protected void InitSpellEffects()
    {
        // Seeds a zero for every ESpell from Sprint up to Max, so the count indexer finds a key
        // for each of those types.
        for (int spellEffect = (int)ESpell.Sprint; spellEffect < (int)ESpell.Max; spellEffect++)
            m_spellsCount.Add((ESpell)spellEffect, 0);
    }

    public void Add(Spell spell)
    {
        m_spellsList.Add(spell);
        m_spellsCount[spell.Type]++;
        spell.ApplyInitialEffect();
    }

    public FixedPoint GetSpellsEffect(ESpell eSpell)
    {
        int nCount = m_spellsCount[eSpell];
        
        if (nCount <= 0)
            return (FixedPoint)0;
            
        FixedPoint fBaseEffect = m_warriorSoul.Battle.ItemManager.GetSpellBaseEffect(eSpell);
    
        // A zero base effect means the result is the number of active spells of that type, so two
        // stacked spells give 2.
        if (fBaseEffect == (FixedPoint)0)
            fBaseEffect = (FixedPoint)nCount;
        
        return fBaseEffect;
    }
    
    public void Update(FixedPoint fDeltaTime)
    {
        if (m_spellsList.Count == 0)
            return;
        
        // RemoveAll also serves as the update loop: each spell advances, and an expired spell has
        // its count lowered before AfterExpireEffect runs.
        m_spellsList.RemoveAll(delegate(Spell spell)
        {
            spell.Update(fDeltaTime);
            bool bExpired = spell.Expired();
            
            if (bExpired)
            {
                m_spellsCount[spell.Type]--;
                spell.AfterExpireEffect();
            }

            return bExpired;
        });
        
        FixedPoint fHealAmount = GetSpellsEffect(ESpell.Heal) * Global.Consts.Battle.Spells.ApplyEffectDelay * m_warriorSoul.Model.HealthMax;
        
        if (fHealAmount > (FixedPoint)0f && m_warriorSoul.Model.HealthNow > (FixedPoint)0f)
        {
            m_fTimeSinceLastAppliedEffect += fDeltaTime;
            // All whole delay periods that have passed are healed at once and the remainder
            // carries over: with 2.3 periods accumulated, two heals apply and 0.3 of a period is
            // kept. Health is capped at HealthMax.
            int nHealCount = MathFixed.FloorToInt(m_fTimeSinceLastAppliedEffect / Global.Consts.Battle.Spells.ApplyEffectDelay);
            m_fTimeSinceLastAppliedEffect -= (FixedPoint)nHealCount * Global.Consts.Battle.Spells.ApplyEffectDelay;

            m_warriorSoul.Model.HealthNow = MathFixed.Min(m_warriorSoul.Model.HealthMax, m_warriorSoul.Model.HealthNow + fHealAmount 
                                                                                       * (FixedPoint)nHealCount);
        }
    }

    public void EndAllSpells()
    {
        // Putting in a fresh list before the loop means any spell added during the expiry
        // callbacks goes to the new list, not the one being iterated.
        List<Spell> oldSpellList = m_spellsList;
        m_spellsList = new List<Spell>();

        foreach (Spell spell in oldSpellList)
        {
            m_spellsCount[spell.Type]--;
            spell.AfterExpireEffect();
        }
    }

    public void EndSpell(ESpell eSpell)
    {
        List<Spell> oldSpellList = m_spellsList;
        m_spellsList = new List<Spell>();
        
        foreach (Spell spell in oldSpellList)
        {
            if (spell.Type == eSpell)
            {
                m_spellsCount[spell.Type]--;
                spell.AfterExpireEffect();
            }
            else
                m_spellsList.Add(spell);
        }
    }
}
