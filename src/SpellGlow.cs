/*
 * Animates a glow under each warrior affected by spells and draws all glows as particles of the
 * scene's SpellGlowParticles particle system. SpellGlowManager keeps one SpellGlow per warrior
 * together with a count of active spells. Adding to a warrior that already glows restarts its
 * animation with the new duration. Removing drops the glow only when the count reaches zero. Each
 * manager Update advances every SpellGlow and replaces the system's particles with a fresh array,
 * two counter-rotating particles per warrior. Adding, removing and updating do nothing if that
 * object has no ParticleSystem.
 */
using System;
using System.Collections.Generic;
using UnityEngine;



// All related glow transformations data
public class SpellGlow
{
    // protected
    protected WarriorModel m_warriorModel;
    /// <summary>
    /// The glow phase is advanced by Increment over the spell duration, the pulse phase by
    /// IncrementCycled over the pulse period.
    /// </summary>
    protected Phase m_glowPhase = new Phase();
    protected Phase m_pulsingPhase = new Phase();

    protected FixedPoint m_fPulsingDuration = 0;
    protected FixedPoint m_fSpellDuration = 0;
    protected FixedPoint m_fTotalRotationAngle = 0;

    protected FixedPoint m_fScale1 = 0;
    protected FixedPoint m_fScale2 = 0;
    protected FixedPoint m_fRotate1 = 0;
    protected FixedPoint m_fRotate2 = 0;
    protected FixedPoint m_fAlpha1 = 0;
    protected FixedPoint m_fAlpha2 = 0;


    // - public functions - 
    // properties
    public WarriorModel WarriorModel { get { return m_warriorModel; } }
    public FixedPoint Scale1 { get { return m_fScale1; } }
    public FixedPoint Scale2 { get { return m_fScale2; } }
    public FixedPoint Rotate1 { get { return m_fRotate1; } }
    public FixedPoint Rotate2 { get { return m_fRotate2; } }
    public FixedPoint Alpha1 { get { return m_fAlpha1; } }
    public FixedPoint Alpha2 { get { return m_fAlpha2; } }

    public void Init(WarriorModel warriorModel, FixedPoint fDuration)
    {
        m_warriorModel = warriorModel;
        ReInit(fDuration);
        // Each glow gets its own random pulse period of 0.15 to 0.25. ReInit keeps this period and
        // the pulse phase, and resets only the glow phase. Init must run before Update, which
        // reads the warrior's radius.
        m_fPulsingDuration = (FixedPoint)UnityEngine.Random.Range(0.15f, 0.25f);
    }
    public void ReInit(FixedPoint fDuration)
    {
        m_glowPhase.Value = 0;
        m_fSpellDuration = fDuration;
        // Example: duration 2 with RotationSpeed 90 gives 180 over the glow's life.
        m_fTotalRotationAngle = fDuration * Global.Consts.Battle.Spells.Glow.RotationSpeed;
    }
    public void Update(FixedPoint fDeltaTime)
    {
        m_glowPhase.Increment(fDeltaTime, m_fSpellDuration);
        m_pulsingPhase.IncrementCycled(fDeltaTime, m_fPulsingDuration);

        FixedPoint fScaleCalced = MathFixed.Lerp(Global.Consts.Battle.Spells.Glow.ScaleStart,
            Global.Consts.Battle.Spells.Glow.ScaleFinish, m_glowPhase.Value);
        // sin(phase·π) is 0 at phases 0 and 1 and largest at 0.5, so alpha rises from AlphaStart
        // toward AlphaFinish and back.
        FixedPoint fAlphaCalced = MathFixed.Lerp(Global.Consts.Battle.Spells.Glow.AlphaStart,
            Global.Consts.Battle.Spells.Glow.AlphaFinish, MathFixed.Sin(m_glowPhase.Value * MathFixed.PI));

        // The same sine bump applied to 1 - InvValue^SineShiftIntensity, so SineShiftIntensity
        // moves where the bump peaks. It modulates both core alpha and scale.
        FixedPoint fSine = MathFixed.Sin(
            (1.0f - MathFixed.Pow(m_glowPhase.InvValue, Global.Consts.Battle.Spells.Glow.SineShiftIntensity)) * MathFixed.PI);

        FixedPoint fPulsingValueForPrimer = m_pulsingPhase.Value;
        FixedPoint fPulseAlpha = MathFixed.Sin(fPulsingValueForPrimer * MathFixed.PI);
        FixedPoint fPulsingValueForSecondary;
        // The second particle pulses half a cycle apart. Example: phase 0.2 maps to 0.7, giving
        // pulse values sin(0.2π) ≈ 0.59 and sin(0.7π) ≈ 0.81.
        if(m_pulsingPhase.Value >= 0.5f)
        {
            fPulsingValueForSecondary = m_pulsingPhase.Value - 0.5f;
        }
        else
        {
            fPulsingValueForSecondary = m_pulsingPhase.Value + 0.5f;
        }
        FixedPoint fPulseAlpha2 = MathFixed.Sin(fPulsingValueForSecondary * MathFixed.PI);


        // The combined alpha is clamped to 0..1 before FinalAlphaMult is applied.
        FixedPoint fAlpha = MathFixed.Clamp01((fAlphaCalced + fSine * Global.Consts.Battle.Spells.Glow.CoreAlphaSineIntensity)) *
            Global.Consts.Battle.Spells.Glow.FinalAlphaMult;

        m_fScale1 = m_warriorModel.Radius * Global.Consts.Battle.Spells.Glow.FinalScaleMult *
            (fScaleCalced + fSine * Global.Consts.Battle.Spells.Glow.SineIntensityScaleMult);
        // AlphaPulseImportance blends from no pulsing (0) to full pulsing (1). Example: importance
        // 0.3 and pulse 0.5 give a factor of 0.85.
        m_fAlpha1 = fAlpha * MathFixed.Lerp(1.0f, fPulseAlpha, Global.Consts.Battle.Spells.Glow.AlphaPulseImportance);
        m_fRotate1 = m_glowPhase.Value * m_fTotalRotationAngle;

        m_fScale2 = m_fScale1;
        m_fAlpha2 = fAlpha * MathFixed.Lerp(1.0f, fPulseAlpha2, Global.Consts.Battle.Spells.Glow.AlphaPulseImportance);
        // Rotate2 runs from the total angle down to 0 while Rotate1 runs up, so the two particles
        // turn in opposite directions.
        m_fRotate2 = m_fTotalRotationAngle - m_fRotate1;
    }
}

// Draws the glows of all warriors under spells through a shared particle system
public class SpellGlowManager
{
    protected Battle m_battle;

    protected UnityEngine.ParticleSystem m_glowParticleSystem;
    protected Dictionary<WarriorModel, SpellGlowData> m_allSpellGlowsDictionary = new Dictionary<WarriorModel, SpellGlowData>();

    public SpellGlowManager(Battle battle)
    {
        m_battle = battle;

        GameObject gameObject = GameObject.Find("SpellGlowParticles");
        m_glowParticleSystem = gameObject.GetComponent<ParticleSystem>();
        gameObject.transform.position = Vector3.zero;
    }

    public Battle Battle { get { return m_battle; } }

    public bool NotReady()
    {
        return m_glowParticleSystem == null;
    }
    public void AddGlow(WarriorModel warrior, FixedPoint fDuration)
    {
        if (NotReady())
        {
            return;
        }
        if (m_allSpellGlowsDictionary.ContainsKey(warrior))
        {
            // A repeat spell raises the count and restarts the glow phase with the new duration.
            ++m_allSpellGlowsDictionary[warrior].SpellsCount;
            m_allSpellGlowsDictionary[warrior].SpellGlow.ReInit(fDuration);
        }
        else
        {
            SpellGlow spellGlow = new SpellGlow();
            spellGlow.Init(warrior, fDuration);
            SpellGlowData spellGlowData = new SpellGlowData(spellGlow);
            m_allSpellGlowsDictionary.Add(warrior, spellGlowData);
        }
    }
    public void RemoveGlow(WarriorModel warrior)
    {
        if (NotReady())
        {
            return;
        }
        // The indexer throws for a warrior with no glow, so every call must follow an AddGlow for
        // that warrior.
        SpellGlowData spellGlowData = m_allSpellGlowsDictionary[warrior];
        if (--spellGlowData.SpellsCount == 0)
        {
            m_allSpellGlowsDictionary.Remove(warrior);
        }
    }
    protected void SetupParticle(ref UnityEngine.ParticleSystem.Particle particle, bool bOrder, FixedVector3 vPosition,
        FixedPoint fAlpha, FixedPoint fScale, FixedPoint fRotate)
    {
        // Logic (x, y) becomes Unity (x, PosZ, y), so every glow sits at one fixed height.
        particle.position = new FixedVector3(vPosition.x, Global.Consts.Battle.Spells.Glow.PosZ,
            vPosition.y).ToVector3();
        particle.lifetime = 1;
        Color32 colour = bOrder ? Global.Consts.Battle.Spells.Glow.OrderColour : Global.Consts.Battle.Spells.Glow.ChaosColour;
        // The cast truncates: alpha 0.5 gives 127.
        byte alpha = (byte)(int)(255 * fAlpha);
        particle.color = new Color32(colour.r, colour.g, colour.b, alpha);
        particle.size = fScale.ToFloat();
        particle.rotation = fRotate.ToFloat();
    }
    public void Update(FixedPoint fDeltaTime)
    {
        if (NotReady())
        {
            return;
        }

        foreach (SpellGlowData spellGlowData in m_allSpellGlowsDictionary.Values)
        {
            spellGlowData.SpellGlow.Update(fDeltaTime);
        }

        // set alpha and scale
        int nTotalParticles = m_allSpellGlowsDictionary.Count * 2;
        // The array is allocated every frame with exactly two slots per glow. With no glows it is
        // empty and the system is given zero particles.
        UnityEngine.ParticleSystem.Particle[] particles = new UnityEngine.ParticleSystem.Particle[nTotalParticles];
        int nIndex = 0;
        foreach (KeyValuePair<WarriorModel, SpellGlowData> pair in m_allSpellGlowsDictionary)
        {
            SpellGlow glow = pair.Value.SpellGlow;
            WarriorModel warrior = pair.Key;
            bool bOrder = warrior.Side == ESide.Order;

            SetupParticle(ref particles[nIndex++], bOrder, warrior.Position, glow.Alpha1,
                glow.Scale1, glow.Rotate1);
            SetupParticle(ref particles[nIndex++], bOrder, warrior.Position, glow.Alpha2,
                glow.Scale2, glow.Rotate2);
        }
        m_glowParticleSystem.SetParticles(particles, nTotalParticles);
    }
    // - protected class SpellGlowData -
    protected class SpellGlowData
    {
        protected SpellGlow m_spellGlow;
        /// <summary>
        /// Starts at 1 for the spell that created the entry.
        /// </summary>
        protected int m_nSpellsCount = 1;

        public SpellGlowData(SpellGlow spellGlow)
        {
            m_spellGlow = spellGlow;
        }

        // properties
        public int SpellsCount { get { return m_nSpellsCount; } set { m_nSpellsCount = value; } }
        public SpellGlow SpellGlow { get { return m_spellGlow; } set { m_spellGlow = value; } }
    }
}
