/*
 * Sets the colours of two scene directional lights and the global ambient light from the battle's
 * day phase, and turns the main light as the day goes on. Init must run before Update, because it
 * finds the lights by GameObject name and fills four colour sets: morning, noon, evening and
 * midnight. On each Update the colour set for the current phase is chosen or blended. Then the
 * optional brightness boost is applied, then the three colour multipliers. After that the main
 * light's rotation and shadow strength are set, and a brightness value is stored from the final
 * colours.
 */
using UnityEngine;

public class Lights
{
	protected BattleTime m_battleTime;
	
	/// <summary>
	/// Only Update writes this value, so it is zero until the first Update.
	/// </summary>
	protected FixedPoint m_fBrightness;
	
	/// <summary>
	/// A multiplier of 1 leaves a colour alone, and a value below 1 darkens the colour toward
	/// black.
	/// </summary>
	protected FixedPoint m_fAmbientColourMult = 1;
	protected FixedPoint m_fMainDirectionalColourMult = 1;
	protected FixedPoint m_fWarriorsDirectionalColourMult = 1;

	protected Light m_dirLightMain;
	protected Light m_dirLightWarriors;
	
	protected Color m_morningMainDirColour;
	protected Color m_morningWarriorsDirColour;
	protected Color m_morningAmbColour;
	
	protected Color m_noonMainDirColour;
	protected Color m_noonWarriorsDirColour;
	protected Color m_noonAmbColour;
	
	protected Color m_eveningMainDirColour;
	protected Color m_eveningWarriorsDirColour;
	protected Color m_eveningAmbColour;
	
	protected Color m_midnightMainDirColour;
	protected Color m_midnightWarriorsDirColour;
	protected Color m_midnightAmbColour;
	
	public Lights()
	{
	}
	
	public FixedPoint Brightness
	{
		get
		{
			return m_fBrightness;
		}
	}
	
	public FixedPoint AmbientColourMult
	{
		get { return m_fAmbientColourMult; }
		set { m_fAmbientColourMult = value; }
	}
	
	public FixedPoint MainDirectionalColourMult
	{
		get { return m_fMainDirectionalColourMult; }
		set { m_fMainDirectionalColourMult = value; }
	}
	
	public FixedPoint WarriorsDirectionalColourMult
	{
		get { return m_fWarriorsDirectionalColourMult; }
		set { m_fWarriorsDirectionalColourMult = value; }
	}

	public void Init(BattleTime battleTime, ESide eSide)
	{
		// Save references
		m_battleTime = battleTime;
		
		// Set up UnityEngine lights
		GameObject dirGOMain = GameObject.Find("Directional Light");
		// GameObject.Find returns null when no active object has that exact name, and GetComponent
		// on null then throws, so the scene needs lights named "Directional Light" and
		// "WarriorsLight".
		m_dirLightMain = dirGOMain.GetComponent<Light>();
		GameObject dirGOWarriors = GameObject.Find("WarriorsLight");
		m_dirLightWarriors = dirGOWarriors.GetComponent<Light>();
		
		bool bChaos = eSide == ESide.Chaos;
		// Setup colours for the various times of day
		// Morning
		m_morningMainDirColour = bChaos ? new Color(0.7372549f, 0.6039216f, 0.13333334f) : new Color(0.7372549f, 0.6039216f, 0.13333334f);
		m_morningWarriorsDirColour = bChaos ? new Color(0.70980394f, 0.70980394f, 0.70980394f) : new Color(0.70980394f, 0.70980394f, 0.70980394f);
		m_morningAmbColour = bChaos ? new Color(0.29411766f, 0.38431373f, 0.85882354f) : new Color(0.29411766f, 0.38431373f, 0.85882354f);
		
		// Noon
		m_noonMainDirColour = bChaos ? new Color(1, 0.84705883f, 0.7019608f) : new Color(1, 0.84705883f, 0.7019608f);
		m_noonWarriorsDirColour = bChaos ? new Color(0.87058824f, 0.87058824f, 0.87058824f) : new Color(0.87058824f, 0.87058824f, 0.87058824f);
		m_noonAmbColour = bChaos ? new Color(0.4392157f, 0.40784314f, 0.32156864f) : new Color(0.4392157f, 0.40784314f, 0.32156864f);
		
		// Evening
		m_eveningMainDirColour = bChaos ? new Color(0.9607843f, 0.6862745f, 0.5764706f) : new Color(0.9607843f, 0.6862745f, 0.5764706f);
		m_eveningWarriorsDirColour = bChaos ? new Color(0.70980394f, 0.70980394f, 0.70980394f) : new Color(0.70980394f, 0.70980394f, 0.70980394f);
		m_eveningAmbColour = bChaos ? new Color(0.3372549f, 0.21960784f, 0.21960784f) : new Color(0.3372549f, 0.21960784f, 0.21960784f);
		
		// Midnight
		m_midnightMainDirColour = bChaos ? new Color(0.32941177f, 0.56078434f, 0.7607843f) : new Color(0.32941177f, 0.56078434f, 0.7607843f);
		m_midnightWarriorsDirColour = bChaos ? new Color(0.43529412f, 0.43529412f, 0.70980394f) : new Color(0.43529412f, 0.43529412f, 0.70980394f);
		m_midnightAmbColour = bChaos ? new Color(0.13333334f, 0.16078432f, 0.5882353f) : new Color(0.13333334f, 0.16078432f, 0.5882353f);
	}
	
	public void Update()
	{
		// Phase bands: 0–0.2 blends morning to noon, up to 0.375 is noon, up to 0.5 blends to
		// evening, up to 0.675 is evening, up to 0.7125 blends to midnight, up to 0.925 is
		// midnight, and the rest blends back to morning.
		FixedPoint fDayPhase = m_battleTime.GetDayPhase().Value;
		
		// Interpolate positions & colours of sun, moon and ambient light
		if (fDayPhase <= 0.2f)
		{
			// Interpolate sunrise
			FixedPoint fUnitTime = fDayPhase / 0.2f;
			m_dirLightMain.color = Color.Lerp(m_morningMainDirColour, m_noonMainDirColour, fUnitTime.ToFloat());
			m_dirLightWarriors.color = Color.Lerp(m_morningWarriorsDirColour, m_noonWarriorsDirColour, fUnitTime.ToFloat());
			RenderSettings.ambientLight = Color.Lerp(m_morningAmbColour, m_noonAmbColour, fUnitTime.ToFloat());
		}
		else if (fDayPhase <= 0.375f)
		{
			m_dirLightMain.color = m_noonMainDirColour;
			m_dirLightWarriors.color = m_noonWarriorsDirColour;
			RenderSettings.ambientLight = m_noonAmbColour;
		}
		else if (fDayPhase <= 0.5f)
		{
			// Example: a phase of 0.4375 gives 0.0625 / 0.125 = 0.5, halfway from noon to evening.
			FixedPoint fUnitTime = (fDayPhase - 0.375f) / 0.125f;
			m_dirLightMain.color = Color.Lerp(m_noonMainDirColour, m_eveningMainDirColour, fUnitTime.ToFloat());
			m_dirLightWarriors.color = Color.Lerp(m_noonWarriorsDirColour, m_eveningWarriorsDirColour, fUnitTime.ToFloat());
			RenderSettings.ambientLight = Color.Lerp(m_noonAmbColour, m_eveningAmbColour, fUnitTime.ToFloat());
		}
		else if (fDayPhase <= 0.675f)
		{
			m_dirLightMain.color = m_eveningMainDirColour;
			m_dirLightWarriors.color = m_eveningWarriorsDirColour;
			RenderSettings.ambientLight = m_eveningAmbColour;
		}
		else if (fDayPhase <= 0.7125f)
		{
			FixedPoint fUnitTime = (fDayPhase - 0.675f) / 0.0375f;
			m_dirLightMain.color = Color.Lerp(m_eveningMainDirColour, m_midnightMainDirColour, fUnitTime.ToFloat());
			m_dirLightWarriors.color = Color.Lerp(m_eveningWarriorsDirColour, m_midnightWarriorsDirColour, fUnitTime.ToFloat());
			RenderSettings.ambientLight = Color.Lerp(m_eveningAmbColour, m_midnightAmbColour, fUnitTime.ToFloat());
		}
		else if (fDayPhase <= 0.925f)
		{
			m_dirLightMain.color = m_midnightMainDirColour;
			m_dirLightWarriors.color = m_midnightWarriorsDirColour;
			RenderSettings.ambientLight = m_midnightAmbColour;
		}
		else
		{
			// The last band ends at phase 1, where the blend reaches the morning colours, so the
			// colours join up with phase 0.
			FixedPoint fUnitTime = (fDayPhase - 0.925f) / 0.075f;
			m_dirLightMain.color = Color.Lerp(m_midnightMainDirColour, m_morningMainDirColour, fUnitTime.ToFloat());
			m_dirLightWarriors.color = Color.Lerp(m_midnightWarriorsDirColour, m_morningWarriorsDirColour, fUnitTime.ToFloat());
			RenderSettings.ambientLight = Color.Lerp(m_midnightAmbColour, m_morningAmbColour, fUnitTime.ToFloat());
		}

		// The boost pulls both lights toward white and the ambient light toward mid grey by the
		// boost fraction. It runs before the multipliers, so they scale the boosted colour.
		if (Global.Consts.DefaultBrightnessBoost != 0)
		{
			Color brightBoost = new Color(1f, 1f, 1f);
			Color ambBoost = new Color(0.5f, 0.5f, 0.5f);
			m_dirLightMain.color = Color.Lerp(m_dirLightMain.color, brightBoost, Global.Consts.DefaultBrightnessBoost.ToFloat());
			m_dirLightWarriors.color = Color.Lerp(m_dirLightWarriors.color, brightBoost, Global.Consts.DefaultBrightnessBoost.ToFloat());
			RenderSettings.ambientLight = Color.Lerp(RenderSettings.ambientLight, ambBoost, Global.Consts.DefaultBrightnessBoost.ToFloat());
		}

		if (AmbientColourMult != 1)
		{
			// Lerping from black scales each channel by the multiplier. Unity's Color.Lerp clamps
			// t to 0..1, so a multiplier above 1 gives the same result as 1.
			RenderSettings.ambientLight = Color.Lerp(Color.black, RenderSettings.ambientLight, AmbientColourMult.ToFloat());
		}
		
		if (MainDirectionalColourMult != 1)
		{
			m_dirLightMain.color = Color.Lerp(Color.black, m_dirLightMain.color, MainDirectionalColourMult.ToFloat());
		}
		
		if (WarriorsDirectionalColourMult != 1)
		{
			m_dirLightWarriors.color = Color.Lerp(Color.black, m_dirLightWarriors.color, WarriorsDirectionalColourMult.ToFloat());
		}

		// Update light angles
		
		FixedPoint ENightAngX = 26;
		FixedPoint MNightAngX = 10;
		FixedPoint ENightAngY = 30;
		FixedPoint MNightAngY = 10;
		FixedPoint ENightAngZ1 = 40;
		FixedPoint ENightAngZ2 = -60;
		
		FixedPoint NightShadowsOff = 0;
		FixedPoint NightShadowsOn = 0.6f;
		
		FixedPoint NightTimeStart = 0.72f;
		FixedPoint NightTimeEnd = 0.95f;
		// Phases outside 0.72–0.95 make one daytime stretch that wraps through 1, with length 1 +
		// 0.72 − 0.95 = 0.77. For example, phase 0.335 gives (0.335 + 0.05) / 0.77 = 0.5.
		// Sin(0.5π) = 1, so the x angle becomes 30 and shadow strength becomes 0.6. The z
		// multiplier is (cos(0.5π) + 1) / 2 = 0.5, which gives a z angle of −10.
		if (fDayPhase < NightTimeStart || fDayPhase > NightTimeEnd)
		{
			FixedPoint fTimeOfDay = fDayPhase > NightTimeEnd ? fDayPhase - NightTimeEnd : fDayPhase + (1 - NightTimeEnd);
			FixedPoint fUnitNightTime = fTimeOfDay / (1 + NightTimeStart - NightTimeEnd);
			FixedPoint fUnitDayTime = MathFixed.Sin(fUnitNightTime * MathFixed.PI);
			// During the day this multiplier falls from 1 to 0, which moves the angle from −60
			// back to 40. At night the multiplier rises from 0 to 1, so the angle is the same on
			// both sides of each boundary.
			FixedPoint fUnitNightTimeMult = (MathFixed.Cos(fUnitNightTime * MathFixed.PI) + 1) * 0.5f;
			
			ENightAngX = MathFixed.Lerp(MNightAngY, ENightAngY, fUnitDayTime);
			ENightAngZ1 = MathFixed.Lerp(ENightAngZ1, ENightAngZ2, fUnitNightTimeMult);
			// Shadow strength follows the sine curve: 0 at both ends of the daytime stretch and
			// 0.6 in the middle.
			m_dirLightMain.shadowStrength = MathFixed.Lerp(NightShadowsOff, NightShadowsOn, fUnitDayTime).ToFloat();
		}
		else
		{
			FixedPoint fUnitNightTime = (fDayPhase - NightTimeStart) / (NightTimeEnd - NightTimeStart);
			// Across the night this goes smoothly from 0 to 1, so the angle moves from 40 to −60
			// while shadows stay off.
			FixedPoint fUnitNightTimeMult = (1 - MathFixed.Cos(fUnitNightTime * 3.1415927f)) * 0.5f;
			
			ENightAngX = MNightAngY;
			ENightAngZ1 = MathFixed.Lerp(ENightAngZ1, ENightAngZ2, fUnitNightTimeMult);
			m_dirLightMain.shadowStrength = NightShadowsOff.ToFloat();
		}
		
		// Only the main light is turned; the warriors light keeps whatever rotation it already
		// has.
		m_dirLightMain.transform.rotation = Quaternion.Euler(ENightAngX.ToFloat(), ENightAngZ1.ToFloat(), 0);
		
		// Ambient red counts twice as much as the main light's red. For example, ambient red 0.3
		// and main red 0.9 give (0.6 + 0.9) / 3 = 0.5.
		m_fBrightness = (RenderSettings.ambientLight.r * 2f + m_dirLightMain.color.r) / 3;
	}
}
