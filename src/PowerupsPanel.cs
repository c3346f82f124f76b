/*
 * Builds a spell-selection panel with a fixed number of slots. Each slot shows a spell or
 * enchantment with a lock state, a selection check and a gold price that falls one unit at a time
 * as the time since last use grows. PowerupsPanel creates one Powerup per slot from the item
 * manager's data for the player's side. Each Powerup owns its sprites and texts, adds its button
 * to the panel's PowerupButtons group and ties its overlay entities to its main sprite through a
 * LockedEntitiesManager. On each panel Update, every Powerup is placed at the panel's centre plus
 * its slot offset, sets its alphas, animates its selection effects and advances its price-drop
 * phase. UpdatePowerupTimers and ReturnAllSoldSpells reread item data or refund gold between
 * frames.
 */
using System;
using System.Collections.Generic;

#pragma warning disable 429

/// <summary>
/// One slot's visuals and pricing state. The gold price is kept as a whole number, m_nCostGold,
/// plus a Phase whose cycle lasts the seconds per gold unit. Each completed cycle lowers the price
/// by one while GoldPriceCanDrop holds.
/// </summary>
public class Powerup
{
    protected PowerupsPanel m_powerupsPanel;
    protected World m_world;
    protected EMarketplaceItem m_eMarketItem;

    protected Sprite2D m_spritePowerup;
    protected Sprite2D m_spriteLock;
    protected Sprite2D m_spriteBannerFront;
    protected Sprite2D m_spriteBannerRear;
    protected Sprite2D m_spriteBannerDisabled;
    protected Sprite2D m_spriteNowGold;
    protected Sprite2D m_spriteCheck;
    protected Sprite2D m_spriteSelectionGlowyOutline;
    protected Sprite2D m_spriteSelectionParticle1;
    protected Sprite2D m_spriteSelectionParticle2;

    protected Text m_textNowPrice;
    protected Text m_textName;
    protected Sprite2D m_spriteNameBg;
    protected Text m_textUnlockStars;
    protected Text m_textInfo;

    protected ESide m_eSide;

    protected FixedVector2 m_vScreenAreaRectOffset;

    protected int m_nStarsRequired;
    protected bool m_bSelected;
    protected int m_nPowerupNum;
    protected int m_nTimeTillFree;
    protected int m_nCostGold;
    protected int m_nCostDiamonds;

    protected Button m_btnPowerup;

    protected bool m_bUnlocked;
    protected bool m_bSold;

    /// <summary>
    /// Overlays are tied to m_spritePowerup here, so Update only has to move that sprite and then
    /// call this manager's Update to carry the banners, texts and icons along.
    /// </summary>
    protected LockedEntitiesManager m_lockedEntitiesManager = new LockedEntitiesManager();

    /// <summary>
    /// Holds the fraction of the current one-gold step. It also drives the glow rotation and the
    /// particle orbit in UpdateSelectionFX.
    /// </summary>
    protected Phase m_priceDropPhase = new Phase();
    /// <summary>
    /// Length of one phase cycle in seconds, which is the time between one-gold price drops.
    /// </summary>
    protected FixedPoint m_fPriceDropDuration = (FixedPoint)0;

    // During unlocking I need to lock any object which has to appear after a few frames
    // Or the whole thing will shift to the right for a few frames
    // So, to the LockedEntitiesManager add any entities which aren't instantly updated but will be at a default location initially at least

    public Powerup(CommonElements commonElements, PowerupsPanel powerupsPanel, EMarketplaceItem eMarketItem, int nPowerupNum, int nStarsRequired, int nCostGold, int nCostDiamonds, int nTimeTillFree, FixedPoint fSecondsSinceLastUse, int nDepth)
    {
        m_powerupsPanel = powerupsPanel;

        m_eMarketItem = eMarketItem;
        m_nPowerupNum = nPowerupNum;
        m_nTimeTillFree = nTimeTillFree;
        m_nStarsRequired = nStarsRequired;
        m_nCostDiamonds = nCostDiamonds;

        // The price falls linearly from nCostGold to 0 as the elapsed seconds reach nTimeTillFree,
        // and Min holds it at 0 after that. Example: cost 100, time till free 1000 and 255 seconds
        // elapsed give 100 * (1 - 0.255) = 74.5.
        FixedPoint fCurrentGoldToUse = nCostGold * (1f - MathFixed.Min(fSecondsSinceLastUse, nTimeTillFree) / nTimeTillFree);

        // Floors to whole gold, so 74.5 becomes 74 and the stored price never exceeds the exact
        // value.
        m_nCostGold = MathFixed.FloorToInt(fCurrentGoldToUse);

        // Stores 1 minus the dropped fraction in the phase. A price of 74.5 starts the phase at
        // 0.5, and a whole price such as 75.0 starts it at 1.
        m_priceDropPhase.Value = 1f - (fCurrentGoldToUse - m_nCostGold);

        // With cost 100 over 1000 seconds, one gold drops every 10 seconds.
        m_fPriceDropDuration = nTimeTillFree / (FixedPoint)nCostGold;

        // A slot starts unlocked only when it needs no stars; the panel passes 0 stars for items
        // that are already available.
        m_bUnlocked = nStarsRequired == 0;

        // The side picks which of two offset sets Setup uses for the banners and texts.
        m_eSide = Marketplace.GetMarketplaceItemSide(eMarketItem);

        // Depths are relative to nDepth: rear banner at +0, picture +1, glow +2, disabled banner
        // and particles +3, front banner, lock and name background +4, stars, check, gold icon,
        // price and info +5, and name +6.
        m_spritePowerup = powerupsPanel.World.Sprites.Create();
        m_spritePowerup.Texture = powerupsPanel.TexPowerupPics [nPowerupNum];
        m_spritePowerup.ResizeToTextureFixNoStretch();
        m_spritePowerup.Scale = 0.91f;
        m_spritePowerup.Depth = nDepth + 1;

        m_spriteBannerDisabled = powerupsPanel.World.Sprites.Create();
        m_spriteBannerDisabled.Texture = powerupsPanel.TexPowerupsPanelPics [0];
        m_spriteBannerDisabled.ResizeToTextureFixNoStretch();
        m_spriteBannerDisabled.Depth = nDepth + 3;

        m_spriteLock = powerupsPanel.World.Sprites.Create();
        m_spriteLock.Texture = powerupsPanel.TexPowerupsPanelPics [1];
        m_spriteLock.ResizeToTextureFixNoStretch();
        m_spriteLock.Depth = nDepth + 4;

        m_textUnlockStars = powerupsPanel.World.Texts.Create();
        m_textUnlockStars.Font = commonElements.FontSmall;
        m_textUnlockStars.Value = m_nStarsRequired.ToString();
        m_textUnlockStars.Scale = Global.Consts.Campaign.PowerupsPanel.StarsRequiredTextScale;
        m_textUnlockStars.Colour = Global.Consts.UI.FontColour.OrderStarsRequired;
        m_textUnlockStars.ResizeToFitTextFixNoStretch();
        m_textUnlockStars.Depth = nDepth + 5;

        m_spriteBannerRear = powerupsPanel.World.Sprites.Create();
        m_spriteBannerRear.Texture = powerupsPanel.TexPowerupsPanelPics [3];
        m_spriteBannerRear.ResizeToTextureFixNoStretch();
        m_spriteBannerRear.Depth = nDepth;

        m_spriteSelectionGlowyOutline = powerupsPanel.World.Sprites.Create();
        m_spriteSelectionGlowyOutline.Texture = powerupsPanel.TexPowerupsPanelPics [5];
        m_spriteSelectionGlowyOutline.ResizeToTextureFixNoStretch();
        m_spriteSelectionGlowyOutline.Depth = nDepth + 2;

        m_spriteSelectionParticle1 = powerupsPanel.World.Sprites.Create();
        m_spriteSelectionParticle1.Texture = powerupsPanel.TexPowerupsPanelPics [6];
        m_spriteSelectionParticle1.ResizeToTextureFixNoStretch();
        m_spriteSelectionParticle1.Depth = nDepth + 3;

        m_spriteSelectionParticle2 = powerupsPanel.World.Sprites.Create();
        m_spriteSelectionParticle2.Texture = powerupsPanel.TexPowerupsPanelPics [6];
        m_spriteSelectionParticle2.ResizeToTextureFixNoStretch();
        m_spriteSelectionParticle2.Depth = nDepth + 3;

        m_spriteBannerFront = powerupsPanel.World.Sprites.Create();
        m_spriteBannerFront.Texture = powerupsPanel.TexPowerupsPanelPics [2];
        m_spriteBannerFront.ResizeToTextureFixNoStretch();
        m_spriteBannerFront.Depth = nDepth + 4;

        m_spriteCheck = powerupsPanel.World.Sprites.Create();
        m_spriteCheck.Texture = powerupsPanel.TexPowerupsPanelPics [4];
        m_spriteCheck.ResizeToTextureFixNoStretch();
        m_spriteCheck.Depth = nDepth + 5;

        m_spriteNowGold = powerupsPanel.World.Sprites.Create();
        m_spriteNowGold.Texture = commonElements.m_texCurrency [1];
        m_spriteNowGold.ResizeToTextureFixNoStretch();
        m_spriteNowGold.Scale = Global.Consts.Campaign.PowerupsPanel.GoldIconScale;
        m_spriteNowGold.Depth = nDepth + 5;

        m_textNowPrice = powerupsPanel.World.Texts.Create();
        m_textNowPrice.Font = commonElements.FontSmall;
        // This starts from the floored m_nCostGold, so the label shows the current price until the
        // first drop in Update rewrites it.
        m_textNowPrice.Value = m_nCostGold.ToString();
        m_textNowPrice.Scale = Global.Consts.Campaign.PowerupsPanel.GoldTextScale;
        m_textNowPrice.Colour = Global.Consts.UI.FontColour.OrderGoldCurrency;
        m_textNowPrice.ResizeToFitTextFixNoStretch();
        m_textNowPrice.Depth = nDepth + 5;

        m_textInfo = powerupsPanel.World.Texts.Create();
        m_textInfo.Font = commonElements.FontSmall;
        m_textInfo.Scale = Global.Consts.Campaign.PowerupsPanel.SpellTextScale;
        m_textInfo.Depth = nDepth + 5;

        // Must run after m_textInfo exists and after m_bUnlocked is set, because it picks the
        // label and colour from the lock and selection state.
        UpdateTextInfo();

        m_spriteNameBg = powerupsPanel.World.Sprites.Create();
        m_spriteNameBg.Texture = commonElements.m_texNameBg;
        m_spriteNameBg.ResizeToTextureFixNoStretch();
        m_spriteNameBg.Scale = 1f;
        m_spriteNameBg.Depth = nDepth + 4;

        m_textName = powerupsPanel.World.Texts.Create();
        m_textName.Font = commonElements.FontSmall;
        m_textName.Value = ItemName(m_eMarketItem);
        m_textName.Scale = 0.5f;
        m_textName.Colour = UnityEngine.Color.white;
        m_textName.ResizeToFitTextFixNoStretch();
        m_textName.Depth = nDepth + 6;
        m_textName.Alpha = 1f;

        // The button is built around the picture sprite and stores the slot index in FloatValue.
        m_btnPowerup = ButtonFactory.CreatePowerupButton(m_spritePowerup);
        m_btnPowerup.FloatValue = (FixedPoint)m_nPowerupNum;
        // Adding the button to the panel's PowerupButtons group puts it under that group's Update
        // and under the Reset that follows a click in either of the panel's groups.
        m_powerupsPanel.PowerupButtons.Add(m_btnPowerup);

        // Setup must come after the button exists because it sets the button's screen area. It
        // must also come before the Lock calls below, so they see the positions Setup assigns.
        Setup();

        // The glow and the two particles are not tied to the picture sprite; UpdateSelectionFX
        // places them from it every frame.
        m_lockedEntitiesManager.Lock(m_spriteBannerFront, m_spritePowerup);
        m_lockedEntitiesManager.Lock(m_spriteBannerRear, m_spritePowerup);
        m_lockedEntitiesManager.Lock(m_spriteBannerDisabled, m_spritePowerup);
        m_lockedEntitiesManager.Lock(m_spriteCheck, m_spritePowerup);
        m_lockedEntitiesManager.Lock(m_textUnlockStars, m_spritePowerup);
        m_lockedEntitiesManager.Lock(m_spriteNowGold, m_spritePowerup);
        m_lockedEntitiesManager.Lock(m_spriteLock, m_spritePowerup);
        m_lockedEntitiesManager.Lock(m_textNowPrice, m_spritePowerup);
        m_lockedEntitiesManager.Lock(m_spriteNameBg, m_spritePowerup);
        m_lockedEntitiesManager.Lock(m_textName, m_spritePowerup);
        m_lockedEntitiesManager.Lock(m_textInfo, m_spritePowerup);
    }

    public EMarketplaceItem EMarketItem
    {
        get { return m_eMarketItem; }
        set { m_eMarketItem = value; }
    }

    public int StarsRequired
    {
        get { return m_nStarsRequired; }
    }

    public bool Selected
    {
        get { return m_bSelected; }
        // Changing the selection refreshes the info label between the "Taken" and "Free" texts.
        set { m_bSelected = value; UpdateTextInfo(); }
    }

    public int PowerupNum
    {
        get { return m_nPowerupNum; }
    }

    public int CostGold
    {
        get { return m_nCostGold; }
        set { m_nCostGold = value; }
    }

    public int CostDiamonds
    {
        get { return m_nCostDiamonds; }
        set { m_nCostDiamonds = value; }
    }

    public Button BtnPowerup
    {
        get { return m_btnPowerup; }
        set { m_btnPowerup = value; }
    }

    public bool Unlocked
    {
        get { return m_bUnlocked; }
        // Changing the lock state refreshes the info label and its colour.
        set { m_bUnlocked = value; UpdateTextInfo(); }
    }

    public bool Sold
    {
        get { return m_bSold; }
        // Sold affects price dropping only through GoldPriceCanDrop; the panel clears it when it
        // refunds this slot.
        set { m_bSold = value; }
    }

    /// <summary>
    /// Returns the enum name of the spell or enchantment type, not the localized label that
    /// ItemName gives.
    /// </summary>
    public string GetName()
    {
        EMarketplaceItemType eType = Marketplace.GetMarketplaceItemType(EMarketItem);
        string sResult = (eType == EMarketplaceItemType.Spell) ? Marketplace.GetSpellType(EMarketItem).ToString() : Marketplace.GetEnchantmentType(EMarketItem).ToString();
        return sResult;
    }

    protected void UpdateTextInfo()
    {
        Texts texts = m_powerupsPanel.Game.SharedState.Texts;

        // Locked slots show "Unlock" in the diamonds colour. Unlocked slots show "Taken" when
        // selected and "Free" otherwise, in the gold colour.
        m_textInfo.Colour = m_bUnlocked ? Global.Consts.UI.FontColour.OrderGoldCurrency : Global.Consts.UI.FontColour.OrderDiamondsCurrency;
        m_textInfo.Value = m_bUnlocked ? (m_bSelected ? texts.GetText("Taken") : texts.GetText("Free")) : texts.GetText("Unlock");
        m_textInfo.ResizeToFitTextFixNoStretch();
        // Long translations are narrowed to SpellTextMaxWidth scaled by Stage.FixX after the
        // fit-to-text resize.
        if (m_textInfo.Width > Global.Consts.Campaign.PowerupsPanel.SpellTextMaxWidth * Stage.FixX) {
            m_textInfo.Width = Global.Consts.Campaign.PowerupsPanel.SpellTextMaxWidth * Stage.FixX;
        }
    }

    /// <summary>
    /// Recomputes the price the same way as the constructor, but from fresh item data and with
    /// guards. A time till free of 0 gives a price of 0, and a gold cost of 0 makes each drop cycle
    /// last FixedPoint.MaxValue.
    /// </summary>
    public void UpdateTimer(int nItemGoldCost, int nTimeTillFree, FixedPoint fSecondsSinceLastUse)
    {
        m_nTimeTillFree = nTimeTillFree;

        FixedPoint fCurrentGoldToUse = 0;
        if (nTimeTillFree > 0) {
            // (T - elapsed) / T equals the constructor's 1 - elapsed / T. Example: cost 60, T 600
            // and 150 seconds give 60 * 450 / 600 = 45, so the price is 45 and the phase starts at
            // 1.
            fCurrentGoldToUse = nItemGoldCost * ((nTimeTillFree - MathFixed.Min(fSecondsSinceLastUse, nTimeTillFree)) / nTimeTillFree);
        }

        m_nCostGold = MathFixed.FloorToInt(fCurrentGoldToUse);

        m_priceDropPhase.Value = 1f - (fCurrentGoldToUse - m_nCostGold);
        // For cost 60 over 600 seconds, each cycle is 10 seconds.
        m_fPriceDropDuration = nItemGoldCost > 0 ? m_nTimeTillFree / (FixedPoint)nItemGoldCost : FixedPoint.MaxValue;
    }

    /// <summary>
    /// Maps each item to its localized name key; any item not listed in the switch yields an empty
    /// string.
    /// </summary>
    protected string ItemName(EMarketplaceItem eItem)
    {
        Texts texts = m_powerupsPanel.Game.SharedState.Texts;
        string sResult = string.Empty;
        switch (eItem) {
        case EMarketplaceItem.Spell_Berserker:
            sResult = texts.GetText("BerserkerSpell");
            break;
        case EMarketplaceItem.Spell_Duplicate:
            sResult = texts.GetText("DuplicateSpell");
            break;
        case EMarketplaceItem.Spell_Heal:
            sResult = texts.GetText("HealSpell");
            break;
        case EMarketplaceItem.Spell_Invisibility:
            sResult = texts.GetText("InvisibilitySpell");
            break;
        case EMarketplaceItem.Spell_Might:
            sResult = texts.GetText("MightSpell");
            break;
        case EMarketplaceItem.Spell_Reanimate:
            sResult = texts.GetText("ReanimateSpell");
            break;
        case EMarketplaceItem.Spell_Sprint:
            sResult = texts.GetText("SprintSpell");
            break;
        case EMarketplaceItem.Spell_StoneSkin:
            sResult = texts.GetText("StoneSkinSpell");
            break;
        case EMarketplaceItem.Enchantment_Armour:
            sResult = texts.GetText("ArmourSpell");
            break;
        case EMarketplaceItem.Enchantment_DoubleEffort:
            sResult = texts.GetText("DoubleEffortSpell");
            break;
        case EMarketplaceItem.Enchantment_Explosives:
            sResult = texts.GetText("ExplosivesSpell");
            break;
        case EMarketplaceItem.Enchantment_Fear:
            sResult = texts.GetText("FearSpell");
            break;
        case EMarketplaceItem.Enchantment_Overwork:
            sResult = texts.GetText("OverworkSpell");
            break;
        case EMarketplaceItem.Enchantment_PatchUp:
            sResult = texts.GetText("PatchUpSpell");
            break;
        case EMarketplaceItem.Enchantment_Repair:
            sResult = texts.GetText("RepairSpell");
            break;
        case EMarketplaceItem.Enchantment_Spikes:
            sResult = texts.GetText("SpikesSpell");
            break;
        }
        return sResult;
    }

    /// <summary>
    /// Sets every state-driven alpha each frame from Unlocked and GoldPriceCanDrop. Locked slots
    /// show the disabled banner, the lock, the stars and the info label, and hide the rest.
    /// </summary>
    protected void UpdateLockedState()
    {
        FixedPoint fLockedUnlockedAlpha = Unlocked ? 0f : 1f;
        FixedPoint fUnlockedLockedAlpha = Unlocked ? 1f : 0f;
        m_spriteBannerDisabled.Alpha = fLockedUnlockedAlpha;
        m_spriteLock.Alpha = fLockedUnlockedAlpha;
        m_textUnlockStars.Alpha = fLockedUnlockedAlpha;

        m_spriteBannerRear.Alpha = fUnlockedLockedAlpha;
        m_spriteBannerFront.Alpha = fUnlockedLockedAlpha;
        // Unlocked slots show the gold icon, price and selection effects only while the price can
        // still drop. Once it can't, the info label is shown in their place.
        m_spriteNowGold.Alpha = GoldPriceCanDrop() ? fUnlockedLockedAlpha : 0f;
        m_textNowPrice.Alpha = GoldPriceCanDrop() ? fUnlockedLockedAlpha : 0f;
        m_textInfo.Alpha = Unlocked ? GoldPriceCanDrop() ? 0f : fUnlockedLockedAlpha : fLockedUnlockedAlpha;

        m_spriteSelectionGlowyOutline.Alpha = GoldPriceCanDrop() ? fUnlockedLockedAlpha : 0f;
        m_spriteSelectionParticle1.Alpha = GoldPriceCanDrop() ? fUnlockedLockedAlpha : 0f;
        m_spriteSelectionParticle2.Alpha = GoldPriceCanDrop() ? fUnlockedLockedAlpha : 0f;
    }

    public void Unlock()
    {
        // Assigning the property rather than the field also refreshes the info label.
        Unlocked = true;
        // Zero stars send Update down its unlocked branch.
        m_nStarsRequired = 0;
        // A cost of 0 makes GoldPriceCanDrop false, so the price and effects hide and the info
        // label shows.
        m_nCostGold = 0;
        UpdateLockedState();
    }

    public void Setup()
    {
        // The picture is parked at (-1000, -1000) and every overlay is offset from it, with
        // offsets scaled by Stage.FixNoStretch. Update later moves the picture to its slot.
        m_spritePowerup.CenterPos = (FixedVector2)new UnityEngine.Vector2(-1000f, -1000f);
        m_spriteCheck.CenterPos = m_spritePowerup.CenterPos + new FixedVector2(30f * Stage.FixNoStretch, -19f * Stage.FixNoStretch);
        m_spriteBannerDisabled.CenterPos = m_spritePowerup.CenterPos + ((m_eSide == ESide.Order) ? new FixedVector2(2f * Stage.FixNoStretch, 16 * Stage.FixNoStretch) : new FixedVector2(2 * Stage.FixNoStretch, 29 * Stage.FixNoStretch));
        m_spriteBannerRear.CenterPos = m_spritePowerup.CenterPos + new FixedVector2(2f * Stage.FixNoStretch, 11f * Stage.FixNoStretch);
        m_spriteBannerFront.CenterPos = m_spritePowerup.CenterPos + ((m_eSide == ESide.Order) ? new FixedVector2(0f * Stage.FixNoStretch, 52 * Stage.FixNoStretch) : new FixedVector2(1 * Stage.FixNoStretch, 50 * Stage.FixNoStretch));
        // Must follow the front banner's placement, because the price, icon and name are
        // positioned from it.
        UpdateGoldPricePositions();
        // Also placed from the front banner, so it too must come after that banner's placement.
        m_textInfo.CenterPos = m_spriteBannerFront.CenterPos + ((m_eSide == ESide.Order) ? new FixedVector2(0f * Stage.FixNoStretch, -2 * Stage.FixNoStretch) : new FixedVector2(0 * Stage.FixNoStretch, 0 * Stage.FixNoStretch));
        m_spriteLock.CenterPos = m_spritePowerup.CenterPos + new FixedVector2(0f * Stage.FixNoStretch, -5f * Stage.FixNoStretch);
        m_textUnlockStars.CenterPos = m_spritePowerup.CenterPos + ((m_eSide == ESide.Order) ? new FixedVector2(0 * Stage.FixNoStretch, 1 * Stage.FixNoStretch) : new FixedVector2(0 * Stage.FixNoStretch, 1 * Stage.FixNoStretch));
        // The hit rectangle is 140 by 108 scaled units, offset 12 scaled units on y from the
        // picture centre. Update reapplies the same offset each frame.
        m_vScreenAreaRectOffset = new FixedVector2(0, 12 * Stage.FixNoStretch);
        m_btnPowerup.Entity.ScreenArea = new ScreenAreaRectangle(m_spritePowerup.CenterPos + m_vScreenAreaRectOffset, 140 * Stage.FixNoStretch, 108 * Stage.FixNoStretch);
        m_lockedEntitiesManager.Update();
    }

    /// <summary>
    /// Centres the icon, the gap and the price text as one group on the front banner. Example: icon
    /// 20, gap 3 and text 30 give a total of 53, so the icon centre is at -16.5 and the text centre
    /// at 11.5 (plus 2). That places the icon from -26.5 to -6.5 and the text from -3.5 to 26.5.
    /// </summary>
    protected void UpdateGoldPricePositions()
    {
        FixedPoint fCurrencyIconWidth = m_spriteNowGold.Width * m_spriteNowGold.Scale;
        // The gap is not multiplied by Stage.FixNoStretch, unlike the other offsets.
        FixedPoint fCurrencyIconToTextGap = 3f;
        FixedPoint fCurrencyTextWidth = m_textNowPrice.Width * m_textNowPrice.Scale;
        FixedPoint fTotalCurrencyWidth = fCurrencyIconWidth + fCurrencyIconToTextGap + fCurrencyTextWidth;
        m_spriteNowGold.CenterPos = m_spriteBannerFront.CenterPos + new FixedVector2(((fCurrencyIconWidth - fTotalCurrencyWidth) / 2f) - 0 * Stage.FixNoStretch, -6 * Stage.FixNoStretch);
        m_textNowPrice.CenterPos = m_spriteBannerFront.CenterPos + new FixedVector2(((fTotalCurrencyWidth - fCurrencyTextWidth) / 2f) + 2 * Stage.FixNoStretch, -3 * Stage.FixNoStretch);
        m_textName.CenterPos = m_spriteBannerFront.CenterPos + new FixedVector2(0, -89 * Stage.FixNoStretch);
        m_spriteNameBg.CenterPos = m_spriteBannerFront.CenterPos + new FixedVector2(0, -89 * Stage.FixNoStretch);
    }

    /// <summary>
    /// The angle is the phase times 2π, so the glow turns once and the particles orbit once per
    /// one-gold drop.
    /// </summary>
    protected void UpdateSelectionFX()
    {
        // The effects are drawn 10% larger than the picture's current scale.
        FixedPoint fExpandingScale = m_spritePowerup.Scale * 1.1f;
        FixedPoint fColourAndRotation = (m_priceDropPhase.Value) * 3.1415927f * 2.0f;

        m_spriteSelectionGlowyOutline.CenterPos = m_spritePowerup.CenterPos;
        m_spriteSelectionGlowyOutline.Rotation = fColourAndRotation + 1.9f;
        m_spriteSelectionGlowyOutline.Scale = fExpandingScale;

        FixedPoint fParticleRadius = 46f;
        // The direction (-sin, cos) is (0, 1) at phase 0 and (-1, 0) at phase 0.25, each times
        // FixNoStretch. The 46 radius grows with the effect scale.
        FixedVector2 vParticleOffsetDir = new FixedVector2(-MathFixed.Sin(fColourAndRotation) * Stage.FixNoStretch, MathFixed.Cos(fColourAndRotation) * Stage.FixNoStretch);
        FixedVector2 vParticleCenterPos = m_spritePowerup.CenterPos + vParticleOffsetDir * (fParticleRadius * fExpandingScale);

        m_spriteSelectionParticle1.CenterPos = vParticleCenterPos;
        // Particle 1 spins 5 turns per phase cycle, and particle 2 spins 4 turns the other way.
        m_spriteSelectionParticle1.Rotation = (m_priceDropPhase.Value) * 3.1415927f * 10.0f;
        m_spriteSelectionParticle1.Scale = fExpandingScale;

        m_spriteSelectionParticle2.CenterPos = vParticleCenterPos;
        m_spriteSelectionParticle2.Rotation = -(m_priceDropPhase.Value) * 3.1415927f * 8.0f;
        m_spriteSelectionParticle2.Scale = fExpandingScale;
    }

    /// <summary>
    /// Releases the gold icon and the lock sprite so UpdateGoldPricePositions can move the icon to
    /// fit the new price width. Both are then tied back to the picture sprite.
    /// </summary>
    protected void UpdateGoldPricePositionsWithRelock()
    {
        m_lockedEntitiesManager.Unlock(m_spriteNowGold);
        m_lockedEntitiesManager.Unlock(m_spriteLock);
        UpdateGoldPricePositions();
        m_lockedEntitiesManager.Lock(m_spriteNowGold, m_spritePowerup);
        m_lockedEntitiesManager.Lock(m_spriteLock, m_spritePowerup);
    }

    protected bool GoldPriceCanDrop()
    {
        // The price keeps falling only for an unlocked, unsold slot with gold still to drop; at 0
        // the falling stops.
        bool bResult = m_bUnlocked && m_nCostGold > 0 && !Sold;
        return bResult;
    }

    public void Update(FixedVector2 vPanelPos, FixedPoint fDeltaTime)
    {
        // PowerupsPos is indexed by slot number, so it needs an entry for every slot.
        FixedVector2 vPowerupPos = new FixedVector2(Global.Consts.Campaign.PowerupsPanel.PowerupsPos [m_nPowerupNum].x * Stage.FixNoStretch, Global.Consts.Campaign.PowerupsPanel.PowerupsPos [m_nPowerupNum].y * Stage.FixNoStretch);
        m_spritePowerup.CenterPos = vPanelPos + vPowerupPos;

        if (m_nStarsRequired == 0) {
            m_spriteLock.Alpha = 0f;
            m_textUnlockStars.Alpha = 0f;
            // This branch is the only place the check's alpha is set; it shows only for a
            // selected, star-free slot.
            m_spriteCheck.Alpha = m_bSelected ? 1f : 0f;
            m_textNowPrice.Colour = Global.Consts.UI.FontColour.CampaignMapOrderText;
            m_spriteNowGold.Scale = Global.Consts.Campaign.PowerupsPanel.GoldTextScale;
        } else {
            m_spriteLock.Alpha = 1f;
            m_textUnlockStars.Alpha = 1f;
            m_spriteNowGold.Alpha = 0f;
            m_textNowPrice.Alpha = 0f;
            m_spriteCheck.Alpha = 0f;
        }
        ((ScreenAreaRectangle)m_btnPowerup.Entity.ScreenArea).CenterPos = m_spritePowerup.CenterPos + m_vScreenAreaRectOffset;
        // Runs after the branch above and reassigns the lock, stars, gold icon and price alphas
        // from Unlocked and GoldPriceCanDrop.
        UpdateLockedState();
        // Moves the tied overlays only after the picture's position for this frame is set.
        m_lockedEntitiesManager.Update();
        // Uses the phase value from before this frame's increment below.
        UpdateSelectionFX();
        // IncrementCycled runs first in the && and so is called every frame, which keeps the phase
        // and effects moving even when the price can't drop. The price falls by one only when a
        // cycle completes and GoldPriceCanDrop holds.
        if (m_priceDropPhase.IncrementCycled(fDeltaTime, m_fPriceDropDuration) && GoldPriceCanDrop()) {
            m_nCostGold--;
            m_textNowPrice.Value = m_nCostGold.ToString();
            // The resize has to come first, because the repositioning centres the group using the
            // text's new width.
            m_textNowPrice.ResizeToFitTextFixNoStretch();
            UpdateGoldPricePositionsWithRelock();
        }
    }
}

/// <summary>
/// Panel that owns one Powerup per slot, the two button groups and the shared textures, and
/// forwards its position to the slots each frame.
/// </summary>
public class PowerupsPanel : Panel
{
    // Others
    protected Game m_game;
    protected World m_world;

    /// <summary>
    /// Each slot's button is added to this group in the Powerup constructor.
    /// </summary>
    protected RelatedButtons m_powerupButtons;
    protected RelatedButtons m_startGameplayButtons;

    protected FastTexture[] m_texPowerupPics;
    protected FastTexture[] m_texPowerupsPanelPics;

    protected LockedEntitiesManager m_lockedEntitiesManager;

    protected List<Powerup> m_powerups;

    protected CommonElements m_commonElements;

    protected bool m_bForceRepairSelect;

    /// <summary>
    /// The panel is 670 by 338 scaled units, with a localized title and a close button texture.
    /// </summary>
    public PowerupsPanel(Stage stage, CommonElements commonElements, SharedPanelsElements sharedPanelElements, int nDepth) : base(stage, commonElements, 670 * Stage.FixNoStretch, 338 * Stage.FixNoStretch, stage.Game.SharedState.Texts.GetText("ChooseYourSpells"), commonElements.m_texBtnX, nDepth)
    {
        m_game = stage.Game;
        m_world = m_game.World;
        m_commonElements = commonElements;

        // Start Gameplay Button
        m_startGameplayButtons = new RelatedButtons(m_game.Stylus, m_game.SoundPlayer);
        m_startGameplayButtons.OnClickEvent += ResetRelatedButtons;
        // Both groups are updated through the stage's UpdateEvent, not through this panel's
        // Update.
        stage.UpdateEvent += m_startGameplayButtons.Update;

        // Powerup Buttons
        m_powerupButtons = new RelatedButtons(m_game.Stylus, m_game.SoundPlayer);
        m_powerupButtons.OnClickEvent += ResetRelatedButtons;
        stage.UpdateEvent += m_powerupButtons.Update;

        m_texPowerupPics = sharedPanelElements.m_texPowerupPics;
        m_texPowerupsPanelPics = sharedPanelElements.m_texPowerupsPanelPics;

        m_powerups = new List<Powerup>();

        // Eight items for each side, in slot order. The array index becomes the slot number, which
        // also selects the texture and the PowerupsPos entry.
        EMarketplaceItem[] side = (m_game.SharedState.Side == ESide.Order ? new EMarketplaceItem[] {
            EMarketplaceItem.Spell_Sprint,
            EMarketplaceItem.Spell_Might,
            EMarketplaceItem.Spell_Heal,
            EMarketplaceItem.Spell_Duplicate,
            EMarketplaceItem.Enchantment_Repair,
            EMarketplaceItem.Enchantment_DoubleEffort,
            EMarketplaceItem.Enchantment_Armour,
            EMarketplaceItem.Enchantment_Explosives } :
            new EMarketplaceItem[] {
            EMarketplaceItem.Spell_Berserker,
            EMarketplaceItem.Spell_StoneSkin,
            EMarketplaceItem.Spell_Invisibility,
            EMarketplaceItem.Spell_Reanimate,
            EMarketplaceItem.Enchantment_PatchUp,
            EMarketplaceItem.Enchantment_Fear,
            EMarketplaceItem.Enchantment_Spikes,
            EMarketplaceItem.Enchantment_Overwork });
        for (int nPowerup = 0; nPowerup < Global.Consts.Campaign.MaxPowerups; nPowerup++) {
            EMarketplaceItem eMarketItem = side [nPowerup];
            // The as-cast expects SpellItemData for every listed item.
            SpellItemData spellItemData = m_game.SharedState.ItemManager.GetItemData(eMarketItem) as SpellItemData;
            int nItemGoldCost = spellItemData.CostGold;
            int nTimeTillFree = spellItemData.TimeTillFree;
            int nStarsRequired = spellItemData.StarsRequired;
            // The stars required also serve as the diamond cost. An available item gets 0 for
            // both, which makes its slot start unlocked.
            int nActualDiamondCost = nStarsRequired;
            if (m_game.SharedState.ItemManager.GetItemData(eMarketItem).Available) {
                nStarsRequired = 0;
                nActualDiamondCost = 0;
            }
            TimeSpan timeLapsedSinceLastUse = System.DateTime.Now - spellItemData.LastUseDateTime;
            // Elapsed seconds are clamped to FixedPoint.MaxValue before conversion. Any gap at
            // least as long as the time till free gives a price of 0.
            FixedPoint fSecondsSinceLastUse = timeLapsedSinceLastUse.TotalSeconds > FixedPoint.MaxValue.ToDouble() ? FixedPoint.MaxValue : (FixedPoint)timeLapsedSinceLastUse.TotalSeconds;

            // Slots are drawn two depth levels above the panel.
            var powerup = new Powerup(commonElements, this, eMarketItem, nPowerup, nStarsRequired, nItemGoldCost, nActualDiamondCost, nTimeTillFree, fSecondsSinceLastUse, nDepth + 2);
            m_powerups.Add(powerup);
        }

        // The hidden position is at 1.5 screen widths on x, past the screen's width; the visible
        // position is centred horizontally.
        HiddenPanelPos = new FixedVector2(Stage.ScreenWidth * 1.5f, 270 * Stage.FixY);
        VisiblePanelPos = new FixedVector2(Stage.ScreenWidth / 2, 270 * Stage.FixY);

        m_lockedEntitiesManager = new LockedEntitiesManager();
    }

    public Game Game
    {
        get { return m_game; }
        set { m_game = value; }
    }

    public World World
    {
        get { return m_world; }
    }

    public RelatedButtons PowerupButtons
    {
        get { return m_powerupButtons; }
    }

    public RelatedButtons StartGameplayButtons
    {
        get { return m_startGameplayButtons; }
    }

    public override bool Visible
    {
        get { return base.Visible; }
        // Both groups are active only while the panel is visible; the setter reads Visible back
        // after the base setter runs.
        set { base.Visible = value; m_powerupButtons.Active = Visible; UpdateStartButtonsAvailability(); }
    }

    public void UpdateStartButtonsAvailability()
    {
        bool bActive = Visible;
        m_startGameplayButtons.Active = bActive;
    }

    public FastTexture[] TexPowerupPics
    {
        get { return m_texPowerupPics; }
    }

    public FastTexture[] TexPowerupsPanelPics
    {
        get { return m_texPowerupsPanelPics; }
    }

    public List<Powerup> Powerups
    {
        get { return m_powerups; }
    }

    public bool ForceRepairSelect
    {
        get { return m_bForceRepairSelect; }
        set { m_bForceRepairSelect = value; }
    }

    /// <summary>
    /// Deselects every selected slot and gives back its current CostGold. The refund is added to
    /// the player's gold, reported as earned game currency and taken off GoldSpentOnPowerups.
    /// </summary>
    public void ReturnAllSoldSpells()
    {
        for (int nPowerup = 0; nPowerup < Global.Consts.Campaign.MaxPowerups; nPowerup++) {
            bool bForceIndependentRepairPrice = m_bForceRepairSelect && m_powerups [nPowerup].EMarketItem == EMarketplaceItem.Enchantment_Repair;
            // When repair is forced, its slot is refunded 0, matching the zero price
            // UpdatePowerupTimers gives it.
            int nPriceToReturn = bForceIndependentRepairPrice ? 0 : m_powerups [nPowerup].CostGold;
            if (m_powerups [nPowerup].Selected) {
                m_powerups [nPowerup].Selected = false;
                // With a zero refund the slot is only deselected; gold, the spent total and Sold
                // are left as they are.
                if (nPriceToReturn > 0) {
                    m_game.SharedState.PlayerGold.Inc(nPriceToReturn);
                    Wrappers.CallFn_onEarningGameCurrency(nPriceToReturn, false);
                    m_game.SharedState.GoldSpentOnPowerups -= nPriceToReturn;
                    m_powerups [nPowerup].Sold = false;
                }
            }
        }
    }

    public void UpdatePowerupTimers()
    {
        // Must run first, because the flag decides whether repair is priced from item data or
        // forced to 0.
        UpdateForceRepairSelect();
        for (int nPowerup = 0; nPowerup < Global.Consts.Campaign.MaxPowerups; nPowerup++) {
            // Only slots with no stars required are refreshed; locked slots keep their constructor
            // prices.
            if (m_powerups [nPowerup].StarsRequired == 0) {
                bool bForceIndependentRepairPrice = m_bForceRepairSelect && m_powerups [nPowerup].EMarketItem == EMarketplaceItem.Enchantment_Repair;
                SpellItemData spellItemData = m_game.SharedState.ItemManager.GetItemData(m_powerups [nPowerup].EMarketItem) as SpellItemData;
                int nItemGoldCost = bForceIndependentRepairPrice ? 0 : spellItemData.CostGold;
                int nTimeTillFree = bForceIndependentRepairPrice ? 0 : spellItemData.TimeTillFree;
                // A selected, unsold slot is deselected when it has any price or timer. A forced
                // repair, with cost 0 and time 0, therefore stays selected.
                if (m_powerups [nPowerup].Selected && !m_powerups [nPowerup].Sold) {
                    if (nItemGoldCost != 0 || nTimeTillFree != 0) {
                        m_powerups [nPowerup].Selected = false;
                    }
                }
                TimeSpan timeLapsedSinceLastUse = System.DateTime.Now - spellItemData.LastUseDateTime;
                FixedPoint fSecondsSinceLastUse = timeLapsedSinceLastUse.TotalSeconds > FixedPoint.MaxValue.ToDouble() ? FixedPoint.MaxValue : (FixedPoint)timeLapsedSinceLastUse.TotalSeconds;
                // A forced repair has time 0 and cost 0, so UpdateTimer sets its price to 0 and
                // its drop cycle to FixedPoint.MaxValue.
                m_powerups [nPowerup].UpdateTimer(nItemGoldCost, nTimeTillFree, fSecondsSinceLastUse);
            }
        }
    }

    protected void ResetRelatedButtons(object sender, EventArgs e)
    {
        // Wired to the click event of both groups, so a click in either one resets both.
        m_startGameplayButtons.Reset();
        m_powerupButtons.Reset();
    }

    public bool IsRepairSelected()
    {
        // Returns true as soon as any repair slot is selected.
        foreach (var powerup in m_powerups) {
            if (powerup.EMarketItem == EMarketplaceItem.Enchantment_Repair && powerup.Selected) {
                return true;
            }
        }
        return false;
    }

    // * Order Only - 1st Battle, not multiplayer - Force Repairs Spell
    protected void UpdateForceRepairSelect()
    {
        // Repair is forced only on the Order side, on map 1, in a game type that is neither
        // Multiplayer nor SingleMultiplayer.
        m_bForceRepairSelect = m_game.SharedState.Side == ESide.Order && m_game.SharedState.MapNumber == 1 && m_game.SharedState.GameType != EGameType.Multiplayer && m_game.SharedState.GameType != EGameType.SingleMultiplayer;
    }

    public override void Update(FixedPoint fDeltaTime)
    {
        // base.Update runs first, so the CenterPos passed to the slots is the panel's position
        // after its own update this frame.
        base.Update(fDeltaTime);

        // Powerups
        for (int nPowerup = 0; nPowerup < Global.Consts.Campaign.MaxPowerups; nPowerup++) {
            m_powerups [nPowerup].Update(CenterPos, fDeltaTime);
        }
    }
}
