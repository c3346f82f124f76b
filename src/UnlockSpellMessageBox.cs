/*
 * Shows a dialog that offers to unlock one spell for diamonds. The constructor builds
 * side-specific tables of titles and descriptions indexed by spell number. It also creates an icon
 * sprite tied to the panel background, and a diamond sprite and price text tied to the confirm
 * button. SetupSpell fills the dialog for one powerup: it sets the title, icon and description
 * (with the stars required put in place of {0}) and the price, and stores the spell number on the
 * confirm button. Update re-centres the message beside the icon on each frame.
 */
using System;


public class UnlockSpellMessageBox : MessageBox{
	
	/// <summary>
	/// Eight localized entries each, indexed by PowerupNum in the same order as the picture
	/// textures.
	/// </summary>
	protected string[] m_strTitlesArray;
	protected string[] m_strDescriptionsArray;
	protected FastTexture[] m_texPowerupPics;
	
	protected Sprite2D m_spriteIcon;
	protected Sprite2D m_spriteCurrency;
	protected Text m_textPrice;


	public UnlockSpellMessageBox(Stage stage, 
		CommonElements commonElements,
		SharedPanelsElements sharedPanelElements, 
		FastTexture texDiamonds,
		int nDepth)
		: base (stage, 
			commonElements, 
			680 * Stage.FixNoStretch
			,170 * Stage.FixNoStretch
			,commonElements.m_texBtnEmpty[4], 
			commonElements.m_texBtnX, 
			nDepth, 
			" ", 
			String.Empty, 
			String.Empty)
	{
		Texts texts = stage.Game.SharedState.Texts;
	
		// Appended to every description; any {0} in the combined text is replaced with the
		// powerup's StarsRequired in SetupSpell.
		string strTransition = " " + texts.GetText("StarsRequirement") + " " + texts.GetText("UnlockNowQuestion");
		// Order gets its eight spells and any other side gets the second set; the order of the
		// entries defines each spell's index.
		if (stage.Game.SharedState.Side == ESide.Order)
		{
			m_strTitlesArray = new string[]{texts.GetText("SprintSpell"), texts.GetText("MightSpell"), texts.GetText("HealSpell"), texts.GetText("DuplicateSpell"),
						texts.GetText("RepairSpell"), texts.GetText("DoubleEffortSpell"), texts.GetText("ArmourSpell"), texts.GetText("ExplosivesSpell")};
			
			m_strDescriptionsArray = new string[]{texts.GetText("SprintDescription") + strTransition, 
								texts.GetText("MightDescription") + strTransition, 
								texts.GetText("HealDescription") + strTransition, 
								texts.GetText("DuplicateDescription") + strTransition,
								texts.GetText("RepairDescription") + strTransition, 
								texts.GetText("DoubleEffortDescription") + strTransition, 
								texts.GetText("ArmourDescription") + strTransition, 
								texts.GetText("ExplosivesDescription") + strTransition};
		}
		else
		{
			m_strTitlesArray = new string[]{texts.GetText("BerserkerSpell"), texts.GetText("StoneSkinSpell"), texts.GetText("InvisibilitySpell"), texts.GetText("ReanimateSpell"),
						texts.GetText("PatchUpSpell"), texts.GetText("FearSpell"), texts.GetText("SpikesSpell"), texts.GetText("OverworkSpell")};
				
			m_strDescriptionsArray = new string[]{texts.GetText("BerserkDescription") + strTransition, 
								texts.GetText("StoneSkinDescription") + strTransition, 
								texts.GetText("InvisibilityDescription") + strTransition, 
								texts.GetText("ReanimateDescription") + strTransition,
								texts.GetText("PatchUpDescription") + strTransition, 
								texts.GetText("FearDescription") + strTransition, 
								texts.GetText("SpikesDescription") + strTransition, 
								texts.GetText("OverworkDescription") + strTransition};
		}
		
		m_texPowerupPics = sharedPanelElements.m_texPowerupPics;
		m_spriteIcon = stage.Game.World.Sprites.Create();
		m_spriteIcon.Depth = nDepth + 2;
		// The icon is placed once, from the first picture's width rather than the current icon's.
		// At a factor of 1, with background width 680 and picture width 100, its centre lands 340
		// - 75 = 265 left of the background centre.
		m_spriteIcon.CenterPos = SpritePanelBackground.CenterPos 
			+ new FixedVector2(sharedPanelElements.m_texPowerupPics[0].Width * 0.75f * Stage.FixNoStretch - SpritePanelBackground.Width * 0.5f, 0);
		
		m_spriteCurrency = stage.Game.World.Sprites.Create();
		m_spriteCurrency.Texture = texDiamonds;
		m_spriteCurrency.ResizeToTextureFixNoStretch();
		// The currency sprite and the price text sit one depth above the confirm button's entity.
		m_spriteCurrency.Depth = m_btnConfirm.Entity.Depth + 1;
		m_spriteCurrency.Scale = 0.35999998f;
		
		m_textPrice = stage.Game.World.Texts.Create();
		m_textPrice.Font = commonElements.FontMain;
		m_textPrice.Depth = m_btnConfirm.Entity.Depth + 1;
		m_textPrice.Scale = 0.585f;
		m_textPrice.Colour = Global.Consts.UI.FontColour.OrderDiamondsCurrency;
		
		// The currency and price are registered against the confirm button, and the icon against
		// the background.
		m_lockedEntitiesManager.Lock(m_spriteCurrency, m_btnConfirm.Entity);
		m_lockedEntitiesManager.Lock(m_textPrice, m_btnConfirm.Entity);
		m_lockedEntitiesManager.Lock(m_spriteIcon, SpritePanelBackground);
		
		// The hidden position is centred horizontally at y -800 * FixY.
		HiddenPanelPos = new FixedVector2(Stage.ScreenWidth / 2, -800 * Stage.FixY);
		
	}

	/// <summary>
	/// Centres the combined diamond, gap and price group on the confirm button. With a scaled
	/// currency width of 36, a gap of 5 and a price width of 59, the total is 100. The diamond
	/// centre goes to -32, spanning -50 to -14, and the price centre goes to 20.5, spanning -9 to
	/// 50.
	/// </summary>
	protected void SetPrice(int nPrice)
	{
		m_textPrice.Value = nPrice.ToString();
		m_textPrice.ResizeToFitTextFixNoStretch();
		
		FixedPoint fCurrencyWidth = m_spriteCurrency.Width * m_spriteCurrency.Scale;
		FixedPoint fOffsetBetweenWith = 5 * Stage.FixNoStretch;
		FixedPoint fPriceWidth = m_textPrice.Width * m_textPrice.Scale;
		FixedPoint fTotalWidth = fCurrencyWidth + fOffsetBetweenWith + fPriceWidth;
		
		// The locks are released before the positions are written and taken again afterwards, so
		// the new placement is what gets tied to the button.
		m_lockedEntitiesManager.Unlock(m_spriteCurrency);
		m_lockedEntitiesManager.Unlock(m_textPrice);
		
		m_spriteCurrency.CenterPos = m_btnConfirm.Entity.CenterPos + new FixedVector2((fCurrencyWidth - fTotalWidth) / 2, -2 * Stage.FixNoStretch);
		m_textPrice.CenterPos = m_btnConfirm.Entity.CenterPos + new FixedVector2((fTotalWidth - fPriceWidth) / 2, 1 * Stage.FixNoStretch);
		
		m_lockedEntitiesManager.Lock(m_spriteCurrency, m_btnConfirm.Entity);
		m_lockedEntitiesManager.Lock(m_textPrice, m_btnConfirm.Entity);
	}
	
	/// <summary>
	/// PowerupNum indexes the titles, descriptions and pictures directly, so it must be a valid
	/// index into all three; the text arrays hold eight entries.
	/// </summary>
	public void SetupSpell(Powerup powerup)
	{
		int nSpellType = powerup.PowerupNum;
		// Stores the spell number on the confirm button as a float.
		BtnConfirm.FloatValue = nSpellType;
		Title = m_strTitlesArray[nSpellType];
		m_spriteIcon.Texture = m_texPowerupPics[nSpellType];
		m_spriteIcon.ResizeToTextureFixNoStretch();
		// The message box width is the background width minus 1.45 icon widths, which leaves room
		// for the icon; its height is the full background height.
		m_message.TextBoxDimensions = new FixedVector2(SpritePanelBackground.Width - m_spriteIcon.Width * 1.45f, SpritePanelBackground.Height);
		
		string strDescription = m_strDescriptionsArray[nSpellType];
		strDescription = strDescription.Replace("{0}", powerup.StarsRequired.ToString());
		
		m_message.SetText(strDescription);
		
		// The price is laid out last, from the powerup's diamond cost.
		SetPrice(powerup.CostDiamonds);
	}
	
	public override void Update(FixedPoint fDeltaTime)
	{
		base.Update(fDeltaTime);
		// The message centre is moved right by 0.625 of the current icon width on every frame.
		m_message.CenterPos = CenterPos + new FixedVector2(m_spriteIcon.Width * 0.625f, 0);
	}
	
}
