/*
 * Builds and animates one campaign-map battle marker. The constructor reads the player's side from
 * the shared state and picks one of three looks: the Order tutorial with a graveyard sprite, a
 * completed battle with mission stars and an optional boss lock, or an unfinished battle with glow
 * sprites and optional boss swords. Every decoration sprite is locked to the button sprite through
 * a LockedEntitiesManager, and a clickable button is appended to the shared RelatedButtons list.
 * After that, UpdatePos and Update move, tint and scale the button and its locked sprites.
 * Unfinished non-tutorial markers hand their per-frame animation to the nested
 * GlowingCombatMarker.
 */
using UnityEngine;
using System.Collections.Generic;
using ClashOfLights;

public class BattleMarker
{
	protected Game m_game = null;	
	
	protected FastTexture m_texStarEmpty = null;
	protected FastTexture m_texStarFull = null;
	protected FastTexture m_texSpriteLock = null;	
	
	protected List<Sprite2D> m_spriteStars = null;
	
	protected RelatedButtons m_battleButtons = null;	
	
	/// <summary>
	/// Star offsets in unscaled units from the marker centre, five per side, laid out as an arc.
	/// The constructor indexes these tables by star number, so Global.Consts.Campaign.MaxStars must
	/// not exceed five.
	/// </summary>
	protected FixedVector2[] m_vStarOffsetsOrder = new FixedVector2[] { new FixedVector2(-30, 15), new FixedVector2(-17, 27), new FixedVector2(00, 32),
		                                                                new FixedVector2(17, 27), new FixedVector2(30, 15) };
	protected FixedVector2[] m_vStarOffsetsChaos = new FixedVector2[] { new FixedVector2(-20, 11), new FixedVector2(-11, 20), new FixedVector2(02, 24),
		                                                                new FixedVector2(15, 20), new FixedVector2(24, 11) };
	
	protected GlowingCombatMarker m_glowingCombatMarker = null;
	
	/// <summary>
	/// Holds the decoration sprites locked to the button. Update walks its List to tint and scale
	/// every locked sprite, and its Update is called again after the button is moved or scaled.
	/// </summary>
	protected LockedEntitiesManager m_lockedEntitiesManager = new LockedEntitiesManager();
	
	protected bool m_bOrderTutorial = false;
	
	/// <summary>
	/// Also used as the index of this marker's button in m_battleButtons.List by UpdatePos and
	/// Update.
	/// </summary>
	protected int m_nBattleNum = 0;
	protected bool m_bCompleted = false;
	
	protected FixedVector2 m_vDefaultPos;
	
	public BattleMarker(World world, Game game, RelatedButtons battleButtons, AudioClip sndMenuClick, int nBattleNum,
		                FastTexture[] texBattleMarkerPics, FixedVector2 vDefaultPos, bool bCompleted, int nDepth)
	{
		m_game = game;
		m_nBattleNum = nBattleNum;
		m_bCompleted = bCompleted;
		m_battleButtons = battleButtons;
		m_vDefaultPos = vDefaultPos;	
	
		Sprite2D spriteButton = world.Sprites.Create();
		
		spriteButton.Depth = nDepth;
		spriteButton.CenterPos = vDefaultPos;
		
		// Side-dependent stuff
		
		List<MapMissions> orderCampaignBattles;
		bool bIsBoss = false;
		m_bOrderTutorial = false;
	
		// Order numbering starts with the tutorial at 0, so Order mission lists are read at battle
		// number minus one (battle 1 reads OrderMissionLists[0]). The tutorial branch never reads
		// the list, so its index of -1 goes unused. Chaos reads the list at the battle number
		// itself.
		int nCampaignMarkerNum = nBattleNum;
		if(game.SharedState.Side == ESide.Order)
		{
			orderCampaignBattles = game.SharedState.OrderMissionLists;
			// Order bosses fall on 0, 5, 10 and so on, but 0 takes the tutorial branch, so boss
			// looks start at 5. Chaos bosses fall on 4, 9, 14.
			bIsBoss = (nBattleNum % 5) == 0;
			m_bOrderTutorial = (nBattleNum == 0);

			nCampaignMarkerNum -= 1;			
		}
		else
		{
			orderCampaignBattles = game.SharedState.ChaosMissionLists;
			bIsBoss = (nBattleNum % 5) == 4;
			
		}		

		// State-dependent stuff
		
		if(m_bOrderTutorial)
		{
			// Tutorial look: the button picture plus a graveyard sprite one layer above it,
			// centred on the same point.
			spriteButton.Texture = texBattleMarkerPics[1];
			spriteButton.ResizeToTextureFixNoStretch();
			
			Sprite2D spriteGraveyard = world.Sprites.Create();					
			spriteGraveyard.Texture = texBattleMarkerPics[13];
			spriteGraveyard.ResizeToTextureFixNoStretch();
			spriteGraveyard.Depth = nDepth+1;
			spriteGraveyard.CenterPos = vDefaultPos + new FixedVector2(0, 0) * Stage.FixNoStretch;

			m_lockedEntitiesManager.Lock(spriteGraveyard, spriteButton);
			m_lockedEntitiesManager.Lock(spriteGraveyard, spriteButton);
		}
		else if(bCompleted == true)
		{
			// Completed look: one star per mission, read from AllMissionsList by star number, so
			// that list needs at least MaxStars entries. A star is full or empty by its mission's
			// Completed flag. Any empty star keeps the button on picture 1 instead of picture 2.
			m_spriteStars = new List<Sprite2D>();
			
			m_texStarEmpty = texBattleMarkerPics[3];
			m_texStarFull = texBattleMarkerPics[4];

			bool bAllStarsCompleted = true;
			
			for(int nStarNum = 0; nStarNum < Global.Consts.Campaign.MaxStars; nStarNum++)
			{
				Sprite2D spriteStar = world.Sprites.Create();	
				
				if(orderCampaignBattles[nCampaignMarkerNum].AllMissionsList[nStarNum].Completed == true)
				{
					spriteStar.Texture = m_texStarFull;
				}
				else
				{
					spriteStar.Texture = m_texStarEmpty;
					bAllStarsCompleted = false;
				}

				spriteStar.ResizeToTextureFixNoStretch();

				bool bIsEvenStar = (nStarNum % 2) == 0;

				// Even stars go to nDepth+1 and odd stars to nDepth+2, so neighbouring stars sit
				// on alternating layers.
				spriteStar.Depth = bIsEvenStar ? nDepth+1 : nDepth+2;

				FixedVector2 vStarOffset = (game.SharedState.Side == ESide.Order) ? m_vStarOffsetsOrder[nStarNum] : m_vStarOffsetsChaos[nStarNum];

				// Each axis of the offset is scaled separately. For example, the first Order star
				// lands at vDefaultPos plus (-30, 15) multiplied by Stage.FixNoStretch.
				spriteStar.CenterPos = vDefaultPos + new FixedVector2(vStarOffset.x * Stage.FixNoStretch,
					                                                  vStarOffset.y * Stage.FixNoStretch);				
				
				m_spriteStars.Add(spriteStar);
			}
			
			spriteButton.Texture = texBattleMarkerPics[bAllStarsCompleted ? 2 : 1];
			spriteButton.ResizeToTextureFixNoStretch();
			
			for(int nStarNum = 0; nStarNum < Global.Consts.Campaign.MaxStars; nStarNum++)
			{
				m_lockedEntitiesManager.Lock(m_spriteStars[nStarNum], spriteButton);
			}
			
			// Completed boss battles also get a lock sprite, placed at (0, -31) scaled from the
			// centre.
			if(bIsBoss)
			{
				Sprite2D spriteLock = world.Sprites.Create();				
				spriteLock.Texture = texBattleMarkerPics[11];
				spriteLock.ResizeToTextureFixNoStretch();
				spriteLock.Depth = nDepth+1;
				spriteLock.CenterPos = vDefaultPos + new FixedVector2(0, -31) * Stage.FixNoStretch;

				m_lockedEntitiesManager.Lock(spriteLock, spriteButton);
			}
		}
		else
		{
			// Unfinished look, with layers from the bottom up: glow1 at nDepth, glow2 at nDepth+1,
			// the button at nDepth+2, the inner circle at nDepth+3, and for bosses the swords at
			// nDepth+4 and nDepth+5.
			spriteButton.Texture = texBattleMarkerPics[7];
			spriteButton.ResizeToTextureFixNoStretch();
			spriteButton.Depth = nDepth+2;
			
			Sprite2D spriteInnerCircle = world.Sprites.Create();
			spriteInnerCircle.Texture = texBattleMarkerPics[8];
		    spriteInnerCircle.ResizeToTextureFixNoStretch();
			spriteInnerCircle.Depth = nDepth+3;
			spriteInnerCircle.CenterPos = vDefaultPos;
			
			Sprite2D spriteGlow1 = world.Sprites.Create();
			spriteGlow1.Texture = texBattleMarkerPics[5];
		    spriteGlow1.ResizeToTextureFixNoStretch();
			spriteGlow1.Depth = nDepth;
			spriteGlow1.CenterPos = vDefaultPos;
			
			Sprite2D spriteGlow2 = world.Sprites.Create();
			spriteGlow2.Texture = texBattleMarkerPics[6];
		    spriteGlow2.ResizeToTextureFixNoStretch();
			spriteGlow2.Depth = nDepth+1;
			spriteGlow2.CenterPos = vDefaultPos;
			
			Sprite2D spriteSwords1 = null;
			Sprite2D spriteSwords2 = null;

			if(bIsBoss)
			{
				spriteSwords1 = world.Sprites.Create();
				spriteSwords1.Texture = texBattleMarkerPics[9];
			    spriteSwords1.ResizeToTextureFixNoStretch();
				spriteSwords1.Depth = nDepth+4;
				spriteSwords1.CenterPos = vDefaultPos;

				spriteSwords2 = world.Sprites.Create();
				spriteSwords2.Texture = texBattleMarkerPics[10];
			    spriteSwords2.ResizeToTextureFixNoStretch();
				spriteSwords2.Depth = nDepth+5;
				spriteSwords2.CenterPos = vDefaultPos;
				
				m_lockedEntitiesManager.Lock(spriteSwords1, spriteButton);
				m_lockedEntitiesManager.Lock(spriteSwords2, spriteButton);
			}
			
			m_lockedEntitiesManager.Lock(spriteInnerCircle, spriteButton);
			m_lockedEntitiesManager.Lock(spriteGlow1, spriteButton);
			m_lockedEntitiesManager.Lock(spriteGlow2, spriteButton);

			// Arguments are positional. The button and inner circle fill the swords1 and swords2
			// slots. The boss sword sprites, which are null on non-boss battles, fill skull1 and
			// skull2.
			m_glowingCombatMarker = new GlowingCombatMarker(spriteGlow1, spriteGlow2, spriteButton, spriteInnerCircle, spriteSwords1, spriteSwords2);			
		}
		
		Button buttonBattle = ButtonFactory.CreateMainMenuButton(spriteButton);
		// The battle number is stored on the button's FloatValue, so whatever handles the click
		// can tell which battle was picked.
		buttonBattle.FloatValue = nBattleNum;
		buttonBattle.ClickSound = sndMenuClick;
		
		// Appending puts the button at index m_nBattleNum only if markers are created in
		// battle-number order from zero, with nothing else in the list. UpdatePos and Update index
		// the list on that basis.
		m_battleButtons.Add(buttonBattle);
	}	

	/// <summary>
	/// Only Update reads this, to choose between the glow animation and the plain tint-and-scale
	/// path. The sprites built by the constructor are not rebuilt when it changes.
	/// </summary>
	public bool Completed
	{
		set
		{
			m_bCompleted = value;
		}
		
		get
		{
			return m_bCompleted;
		}		
	}
	
	public void UpdatePos(FixedVector2 vOffset, FixedPoint fZoom)
	{
		// The button goes to its default position scaled by zoom and shifted by the offset. For
		// example, default (100, 50), zoom 2 and offset (10, 0) give (210, 100). The locked
		// sprites are refreshed afterwards.
		m_battleButtons.List[m_nBattleNum].Entity.CenterPos = m_vDefaultPos * fZoom + vOffset;
		m_lockedEntitiesManager.Update();
	}		
	
	public void Update(FixedPoint fDeltaTime, FixedPoint fZoom, Color dimmingColour)
	{
		// Only unfinished non-tutorial markers own a GlowingCombatMarker. All other markers
		// directly tint the button and every locked sprite and multiply their scales.
		if(m_bCompleted == false && m_bOrderTutorial == false)
		{
			m_glowingCombatMarker.Update(fDeltaTime, fZoom, dimmingColour);			
		}		
		else
		{
			m_battleButtons.List[m_nBattleNum].Entity.Colour = dimmingColour;			        
			m_battleButtons.List[m_nBattleNum].Entity.Scale *= fZoom;	
			
			foreach(LockedEntitiesManager.LockedEntity lockedEntity in m_lockedEntitiesManager.List)
			{
				lockedEntity.SlaveEntity.Colour = dimmingColour;			        
				lockedEntity.SlaveEntity.Scale *= fZoom;	
			}			

			m_lockedEntitiesManager.Update();
		}
	}
	
	/// <summary>
	/// Pulses the glow sprites and the sword and skull sprites of an unfinished marker from two
	/// independent phases, advanced with cycle arguments 1.5 and 2.7.
	/// </summary>
	public class GlowingCombatMarker
	{
		public Phase m_glowPhase = new Phase();
		public Phase m_swordsPhase = new Phase();

		public Sprite2D m_glow1;
		public Sprite2D m_glow2;
		public Sprite2D m_swords1;
		public Sprite2D m_swords2;
		public Sprite2D m_skull1;
		public Sprite2D m_skull2;		
		
		public GlowingCombatMarker(Sprite2D glow1, Sprite2D glow2, Sprite2D swords1, Sprite2D swords2, Sprite2D skull1, Sprite2D skull2)
		{
			m_glow1 = glow1;
			m_glow2 = glow2;
			m_swords1 = swords1;
			m_swords2 = swords2;
			m_skull1 = skull1;
			m_skull2 = skull2;
		}
		
		public void Update(FixedPoint fDeltaTime, FixedPoint fZoom, Color dimmingColour)
		{
		    m_glowPhase.IncrementCycled(fDeltaTime, 1.5f);
		    m_swordsPhase.IncrementCycled(fDeltaTime, 2.7f);
			
			m_glow1.Colour = dimmingColour;
			m_glow2.Colour = dimmingColour;			
			m_swords1.Colour = dimmingColour;
			m_swords2.Colour = dimmingColour;

			// The squared sine keeps each alpha between 0.25 and 0.5. glow2 is half a phase ahead,
			// and sin²(x + π/2) = cos²(x), so the two alphas always sum to 0.75. At phase 0, glow1
			// is 0.25 and glow2 is 0.5.
			m_glow1.Alpha = 0.25f + MathFixed.Pow(MathFixed.Sin(m_glowPhase.Value * MathFixed.PI), 2) * 0.25f;
			m_glow2.Alpha = 0.25f + MathFixed.Pow(MathFixed.Sin((m_glowPhase.Value + 0.5f) * MathFixed.PI), 2) * 0.25f;
			
			m_glow1.Rotation += fDeltaTime * 0.3f;
			m_glow2.Rotation -= fDeltaTime * 0.3f;
			
			// Scale is the zoom plus 1.2·alpha². Alpha 0.25 adds 0.075 and alpha 0.5 adds 0.3.
			m_glow1.Scale = fZoom + 4 * m_glow1.Alpha * m_glow1.Alpha * 0.3f;
			m_glow2.Scale = fZoom + 4 * m_glow2.Alpha * m_glow2.Alpha * 0.3f;						

			m_swords1.Alpha = 1;
			// The 20th power turns the sine into a short flash. It stays near 0 for most of the
			// cycle and reaches 1 where the sine is ±1, twice per unit of phase.
			m_swords2.Alpha = MathFixed.Pow(MathFixed.Sin((m_swordsPhase.Value + 0.3f) * MathFixed.PI * 2), 20);

			// Multiplies the existing scale, adding up to 5% while swords2 flashes. swords2 then
			// copies the result so both stay the same size.
			m_swords1.Scale *= fZoom * (1 + m_swords2.Alpha * 0.05f);
			m_swords2.Scale = m_swords1.Scale;
			
			// Only skull1 is tested, because the shown caller passes skull1 and skull2 either both
			// set or both null.
			if(m_skull1 != null)
			{
			    m_skull1.Colour = dimmingColour;
			    m_skull2.Colour = dimmingColour;

			    m_skull1.Alpha = m_swords1.Alpha;
			    m_skull1.Scale = m_swords1.Scale;
			    
			    m_skull2.Alpha = m_swords2.Alpha;
			    m_skull2.Scale = m_swords2.Scale;
			}
		}
	}
}
