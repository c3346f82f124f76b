/*
 * Turns taps on the battle HUD into localized help pop-ups and places them on screen. At
 * construction, Helper builds a list of HelperArea hot spots for the player's side, scaled to the
 * current screen, and ClickedOnHelperArea maps a tap position to the first area that contains it.
 * A HelperStrings built from an EHelper, a marketplace item or a level object resolves to one
 * localized description through SetStrings. Show takes that description, opens the single shared
 * message box and clamps its center inside screen bounds. Show and Hide are both gated by the
 * m_bVisible flag, so a second Show with new text has no effect until Hide has run.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Class for helper messages when tap on areas in gui
/// </summary>
public class Helper
{
    protected Shop m_shop;
    protected World m_world;
    /// <summary>
    /// One message box reused for every help pop-up; Show and Hide only open, reposition or close
    /// it, they never create another.
    /// </summary>
    protected HelperMessageBox m_messageBox;
    /// <summary>
    /// Tap hot spots in screen coordinates, built once in the constructor for the player's side;
    /// list order decides which area wins if rectangles overlap.
    /// </summary>
    protected List<HelperArea> m_HelperAreas;
    /// <summary>
    /// Allowed range for the message box center, recomputed on every Show that actually opens the
    /// box.
    /// </summary>
    protected FixedRect m_rectHelperBounds;
    /// <summary>
    /// Side read from the shared game state in the constructor; it selects which set of areas and
    /// scaling modes is built.
    /// </summary>
    protected ESide m_eSide;
    protected FixedVector2 m_vHeaderOffset;
    /// <summary>
    /// True between an opening Show and the next Hide.
    /// </summary>
    protected Boolean m_bVisible;

    /// <summary>
    /// The side is read from stage.Game.SharedState before any area is added, because it chooses
    /// both the area layout and the EFix scaling mode each area gets.
    /// </summary>
    public Helper(World world, Stage stage, FastTexture texPanelBackground, AudioClip sndPopUp,
        AngelFont fontSmall, int nDepth)
    {
        m_messageBox = new HelperMessageBox(stage, texPanelBackground, sndPopUp, fontSmall, nDepth);
        m_world = world;
        m_eSide = stage.Game.SharedState.Side;

        m_HelperAreas = new List<HelperArea>();
        m_vHeaderOffset = (m_eSide == ESide.Order)
            ? new FixedVector2(0, -37 * Stage.FixNoStretch) : new FixedVector2(0, -35 * Stage.FixNoStretch);
        // Order areas use EFix.Order, so their x values stretch with FixX while y stays
        // unstretched; all start at y 0 and their x ranges are disjoint, so at most one matches a
        // tap.
        if (m_eSide == ESide.Order)
        {
            m_HelperAreas.Add(new HelperArea(new FixedRect(FixedRect.MinMaxRect(175, 0, 289, 50)), EHelper.OrderFood, EFix.Order)); // Food
            m_HelperAreas.Add(new HelperArea(new FixedRect(FixedRect.MinMaxRect(22, 0, 150, 54)), EHelper.Faith, EFix.Order)); // Faith
            m_HelperAreas.Add(new HelperArea(new FixedRect(FixedRect.MinMaxRect(714, 0, 795, 64)), EHelper.Mercenaries, EFix.Order)); // Mercenaries
            m_HelperAreas.Add(new HelperArea(new FixedRect(FixedRect.MinMaxRect(604, 0, 697, 53)), EHelper.Knights, EFix.Order)); // Knights
            m_HelperAreas.Add(new HelperArea(new FixedRect(FixedRect.MinMaxRect(510, 0, 592, 50)), EHelper.Paladins, EFix.Order)); // Paladins

            m_HelperAreas.Add(new HelperArea(new FixedRect(FixedRect.MinMaxRect(449, 0, 504, 55)), EHelper.Clock, EFix.Order)); // Clock
        }
        else
        {
            // Left-anchored Chaos areas scale both axes by FixNoStretch, so they keep their shape
            // and grow from the left screen edge; Rage 0 to 120 and Food 130 to 240 do not
            // overlap.
            m_HelperAreas.Add(new HelperArea(new FixedRect(FixedRect.MinMaxRect(130, 0, 240, 42)), EHelper.ChaosFood, EFix.ChaosLeft)); // Food
            m_HelperAreas.Add(new HelperArea(new FixedRect(FixedRect.MinMaxRect(0, 0, 120, 42)), EHelper.Rage, EFix.ChaosLeft)); // Rage

            // Right-anchored areas are given as distances from the right screen edge, larger
            // distance first; HelperArea mirrors each as ScreenWidth minus distance times
            // FixNoStretch, which turns the first value into the smaller x. With a width of 1024
            // and FixNoStretch 1, Goblins spans x 934 to 1022.
            m_HelperAreas.Add(new HelperArea(new FixedRect(FixedRect.MinMaxRect(90, 10, 2, 60)), EHelper.Goblins, EFix.ChaosRight)); // Goblins
            m_HelperAreas.Add(new HelperArea(new FixedRect(FixedRect.MinMaxRect(202, 10, 114, 60)), EHelper.Orcs, EFix.ChaosRight)); // Orcs
            m_HelperAreas.Add(new HelperArea(new FixedRect(FixedRect.MinMaxRect(307, 10, 218, 60)), EHelper.Mutants, EFix.ChaosRight)); // Mutants


            // Clock distances 314 to 370 lie just beyond Mutants' 218 to 307, so the
            // right-anchored areas stay disjoint after mirroring.
            m_HelperAreas.Add(new HelperArea(new FixedRect(FixedRect.MinMaxRect(370, 5, 314, 63)), EHelper.Clock, EFix.ChaosRight)); // Clock
        }
    }

    #region Probs

    /// <summary>
    /// Setting this changes only the flag, not the message box: setting it to true makes the next
    /// Show skip opening, and setting it to false lets Show reopen a box that was never hidden.
    /// </summary>
    public Boolean Visible
    {
        get { return m_bVisible; }
        set { m_bVisible = value; }
    }

    #endregion

    #region Click detect

    /// <summary>
    /// Scans the areas in insertion order and returns the first whose scaled rectangle contains the
    /// position, or null when none does or the list is missing; the position must be in the same
    /// screen coordinates the areas were scaled to.
    /// </summary>
    public HelperArea ClickedOnHelperArea(FixedVector2 vClickPos)
    {
        if (m_HelperAreas != null)
        {
            foreach (HelperArea area in m_HelperAreas)
            {
                FixedRect rectArea = area.RectArea;
                if (rectArea.Contains(vClickPos))
                {
                    return area;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Builds the frame's rectangle from its center and size and tests the tap against it: a sprite
    /// centered at (100, 50), 40 wide and 20 high, covers x 80 to 120 and y 40 to 60. No helper
    /// state is read or changed.
    /// </summary>
    public Boolean ClickedOn3dFrame(Sprite2D spriteFrame, FixedVector2 vClickPos)
    {
        FixedPoint xMin = spriteFrame.CenterPos.x - spriteFrame.Width / 2;
        FixedPoint yMin = spriteFrame.CenterPos.y - spriteFrame.Height / 2;
        FixedRect rectFrame = new FixedRect(xMin, yMin, spriteFrame.Width, spriteFrame.Height);
        if (rectFrame.Contains((FixedVector2)vClickPos.ToVector2()))
        {   // clicked on frame
            return true;
        }
        return false;
    }

    #endregion


    #region Operations

    /// <summary>
    /// Opens the box with the description near vHelpPos, keeping its center inside bounds derived
    /// from the background width. If the box is already visible, neither text nor position changes
    /// and only the zero-time Update runs, so showing new text needs a Hide first.
    /// </summary>
    public void Show(HelperStrings helperStr, FixedVector2 vHelpPos, Boolean bCanBeOverGui = false)
    {
        if (!m_bVisible)
        {
            m_bVisible = true;
            // ShowInfo runs before the bounds are computed, so the background width read next is
            // the one the box has after receiving this text.
            m_messageBox.ShowInfo(vHelpPos, helperStr.StrDescription);

            // Counting bound areas
            FixedPoint fBackHalfWidth = m_messageBox.SpriteBackground.Width * 0.5f;
            // With bCanBeOverGui the center may use the full screen height; otherwise a fixed top
            // margin and the bottom GUI strip also limit it.
            if (bCanBeOverGui)
            {   // Can be over gui, help is only side-limited
                // Half the background width plus the scaled side offset keeps both box edges on
                // screen. With a screen 800 wide, a background 200 wide, SideOffset 10 and FixX 1,
                // the center x is limited to 110 through 690.
                FixedPoint xBoundMin = fBackHalfWidth + (FixedPoint)Global.Consts.UI.Helper.SideOffset * Stage.FixX;
                FixedPoint xBoundMax = (FixedPoint)Stage.ScreenWidth - fBackHalfWidth - (FixedPoint)Global.Consts.UI.Helper.SideOffset * Stage.FixX;

                m_rectHelperBounds = new FixedRect(FixedRect.MinMaxRect(
                    xBoundMin, 0, xBoundMax, Stage.ScreenHeight));
            }
            else
            {   // Cant be over gui, help is side-limited and bottom-gui soft limited
                FixedPoint xBoundMin = fBackHalfWidth + (FixedPoint)Global.Consts.UI.Helper.SideOffset * Stage.FixX;
                FixedPoint xBoundMax = (FixedPoint)Stage.ScreenWidth - fBackHalfWidth - (FixedPoint)Global.Consts.UI.Helper.SideOffset * Stage.FixX;
                // The lower y bound is a fixed 100 unstretched units and the upper bound is the
                // screen height minus the bottom GUI height scaled by FixY; unlike x, neither y
                // bound adds the box's half height.
                FixedPoint yBoundMin = (FixedPoint)100 * Stage.FixNoStretch;
                FixedPoint yBoundMax = (FixedPoint)Stage.ScreenHeight - (FixedPoint)Global.Consts.UI.Helper.BottomGUIHeight * Stage.FixY;

                m_rectHelperBounds = new FixedRect(FixedRect.MinMaxRect(
                    xBoundMin, yBoundMin, xBoundMax, yBoundMax));
            }

            // Each axis is clamped separately, so in the example above a tap at x 50 moves the
            // center to 110, while a y that is already in range stays as it is.
            FixedPoint xSet = MathFixed.Clamp(vHelpPos.x, m_rectHelperBounds.xMin, m_rectHelperBounds.xMax);
            FixedPoint ySet = MathFixed.Clamp(vHelpPos.y, m_rectHelperBounds.yMin, m_rectHelperBounds.yMax);
            FixedVector2 vSet = new FixedVector2(xSet, ySet);

            m_messageBox.SetCenterPos(vSet);
        }
        // Runs even when the body was skipped, pushing the current state to the message box with
        // zero elapsed time.
        Update(0);
    }

    /// <summary>
    /// Forwards the frame time to the message box, which owns any per-frame behaviour; Show and
    /// Hide both call this with zero.
    /// </summary>
    public void Update(FixedPoint fDeltaTime)
    {
        m_messageBox.Update(fDeltaTime);
    }

    /// <summary>
    /// Closes the box only if it is visible and clears the flag so the next Show opens again; the
    /// zero-time Update runs either way.
    /// </summary>
    public void Hide()
    {
        if (m_bVisible)
        {
            m_bVisible = false;
            m_messageBox.Hide();
        }
        Update(0);
    }
    #endregion

    /// <summary>
    /// Class of helper area
    /// </summary>
    public class HelperArea
    {
        /// <summary>
        /// Rectangle in screen coordinates after the constructor's side-specific scaling.
        /// </summary>
        protected FixedRect m_rectArea;
        protected EHelper m_eHelper;

        /// <summary>
        /// Stores the given rectangle in the field and then rescales the field's corners from
        /// layout units to screen coordinates according to eFix; an eFix outside the three cases
        /// leaves it unscaled.
        /// </summary>
        public HelperArea(FixedRect rectArea, EHelper eHelperName, EFix eFix)
        {
            m_rectArea = rectArea;
            m_eHelper = eHelperName;
            switch (eFix)
            {
                // Order areas stretch horizontally with FixX but keep unstretched heights: an area
                // from x 175 to 289 becomes 350 to 578 when FixX is 2.
                case EFix.Order:
                    m_rectArea.xMin *= Stage.FixX;
                    m_rectArea.yMin *= Stage.FixNoStretch;
                    m_rectArea.xMax *= Stage.FixX;
                    m_rectArea.yMax *= Stage.FixNoStretch;
                    break;
                // Uniform scaling from the origin keeps left-anchored areas the same shape on
                // every screen.
                case EFix.ChaosLeft:
                    m_rectArea.xMin *= Stage.FixNoStretch;
                    m_rectArea.yMin *= Stage.FixNoStretch;
                    m_rectArea.xMax *= Stage.FixNoStretch;
                    m_rectArea.yMax *= Stage.FixNoStretch;
                    break;
                // Only x is mirrored from the right edge; y scales as for the other modes. With
                // width 1280 and FixNoStretch 1.5, a distance of 90 becomes x 1280 minus 135,
                // which is 1145.
                case EFix.ChaosRight:
                    m_rectArea.xMin = Stage.ScreenWidth - m_rectArea.xMin * Stage.FixNoStretch;
                    m_rectArea.yMin *= Stage.FixNoStretch;
                    m_rectArea.xMax = Stage.ScreenWidth - m_rectArea.xMax * Stage.FixNoStretch;
                    m_rectArea.yMax *= Stage.FixNoStretch;
                    break;
            }
        }

        /// <summary>
        /// A rectangle assigned here is used as it is, without the constructor's scaling.
        /// </summary>
        public FixedRect RectArea
        {
            get { return m_rectArea; }
            set { m_rectArea = value; }
        }

        /// <summary>
        /// SetStrings resolves every key the Helper constructor assigns to an area, provided the
        /// viewer side matches; Clock resolves to an empty text.
        /// </summary>
        public EHelper EHelper
        {
            get { return m_eHelper; }
            set { m_eHelper = value; }
        }
    }

    /// <summary>
    /// Class of helper obj, for using CURRENT LANGUAGE
    /// </summary>
    public class HelperStrings
    {
        /// <summary>
        /// Resolved localized text; it stays null when no branch of SetStrings matches.
        /// </summary>
        protected string m_strDescription;

        /// <summary>
        /// Source of the localized strings that SetStrings looks up by key.
        /// </summary>
        protected Texts m_texts;

        /// <summary>
        /// Maps both sides' marketplace items to EHelper keys in one switch. SetStrings resolves
        /// unit, enchantment and spell keys only in the table for eSide, so an item of the other
        /// side keeps a null description, and so does an item that is not mapped here.
        /// </summary>
        public HelperStrings(Texts texts, ESide eSide, EMarketplaceItem eMarketItem)
        {
            m_texts = texts;
            switch (eMarketItem)
            {
                case EMarketplaceItem.Warrior_Mercenary: SetStrings(eSide, EHelper.Mercenary); break;
                case EMarketplaceItem.Warrior_Knight: SetStrings(eSide, EHelper.Knight); break;
                case EMarketplaceItem.Warrior_Paladin: SetStrings(eSide, EHelper.Paladin); break;
                case EMarketplaceItem.Warrior_ChiefPaladin: SetStrings(eSide, EHelper.ChiefPaladin); break;

                case EMarketplaceItem.Building_Castle: SetStrings(eSide, EHelper.MarketCastle); break;
                case EMarketplaceItem.Building_Cottage: SetStrings(eSide, EHelper.MarketCottage); break;
                case EMarketplaceItem.Building_Temple: SetStrings(eSide, EHelper.MarketTemple); break;
                case EMarketplaceItem.Building_GuardTower: SetStrings(eSide, EHelper.MarketGuardTower); break;
                case EMarketplaceItem.Building_CannonTower: SetStrings(eSide, EHelper.MarketCannonTower); break;

                case EMarketplaceItem.Enchantment_Armour: SetStrings(eSide, EHelper.Armour); break;
                case EMarketplaceItem.Enchantment_Repair: SetStrings(eSide, EHelper.Repair); break;
                case EMarketplaceItem.Enchantment_Explosives: SetStrings(eSide, EHelper.Explosives); break;
                case EMarketplaceItem.Enchantment_DoubleEffort: SetStrings(eSide, EHelper.DoubleEffort); break;

                case EMarketplaceItem.Warrior_Goblin: SetStrings(eSide, EHelper.Goblin); break;
                case EMarketplaceItem.Warrior_Orc: SetStrings(eSide, EHelper.Orc); break;
                case EMarketplaceItem.Warrior_Mutant: SetStrings(eSide, EHelper.Mutant); break;
                case EMarketplaceItem.Warrior_SuperMutant: SetStrings(eSide, EHelper.SuperMutant); break;

                case EMarketplaceItem.Building_MainCamp: SetStrings(eSide, EHelper.MarketMainCamp); break;
                case EMarketplaceItem.Building_Butchery: SetStrings(eSide, EHelper.MarketSlaughterhouse); break;
                case EMarketplaceItem.Building_Trap: SetStrings(eSide, EHelper.MarketSlavesCage); break;
                case EMarketplaceItem.Building_ScoutTower: SetStrings(eSide, EHelper.MarketScoutTower); break;
                case EMarketplaceItem.Building_PoisonTower: SetStrings(eSide, EHelper.MarketPoisonTower); break;

                case EMarketplaceItem.Enchantment_Fear: SetStrings(eSide, EHelper.Fear); break;
                case EMarketplaceItem.Enchantment_Overwork: SetStrings(eSide, EHelper.Overwork); break;
                case EMarketplaceItem.Enchantment_PatchUp: SetStrings(eSide, EHelper.PatchUp); break;
                case EMarketplaceItem.Enchantment_Spikes: SetStrings(eSide, EHelper.Spikes); break;

                case EMarketplaceItem.Spell_Heal: SetStrings(eSide, EHelper.Heal); break;
                case EMarketplaceItem.Spell_Sprint: SetStrings(eSide, EHelper.Sprint); break;
                case EMarketplaceItem.Spell_Might: SetStrings(eSide, EHelper.Might); break;
                case EMarketplaceItem.Spell_Duplicate: SetStrings(eSide, EHelper.Duplicate); break;
                case EMarketplaceItem.Spell_Berserker: SetStrings(eSide, EHelper.Berserker); break;
                case EMarketplaceItem.Spell_StoneSkin: SetStrings(eSide, EHelper.StoneSkin); break;
                case EMarketplaceItem.Spell_Reanimate: SetStrings(eSide, EHelper.Reanimate); break;
                case EMarketplaceItem.Spell_Invisibility: SetStrings(eSide, EHelper.Invisibility); break;
            }
        }

        /// <summary>
        /// Builds the text for a placed level object: building types map to plain level keys,
        /// building places map by their owner, and the object's level is then filled in.
        /// </summary>
        public HelperStrings(Texts texts, ESide eSide, LevelObjModel levelObj)
        {
            m_texts = texts;
            switch (levelObj.LevelObj)
            {
                // Order
                case ELevelObj.Castle: SetStrings(eSide, EHelper.Castle); break;
                case ELevelObj.Cottage: SetStrings(eSide, EHelper.Cottage); break;
                case ELevelObj.Temple: SetStrings(eSide, EHelper.Temple); break;
                case ELevelObj.GuardTower: SetStrings(eSide, EHelper.GuardTower); break;
                case ELevelObj.CannonTower: SetStrings(eSide, EHelper.CannonTower); break;
                // Chaos
                case ELevelObj.MainCamp: SetStrings(eSide, EHelper.MainCamp); break;
                case ELevelObj.Slaughterhouse: SetStrings(eSide, EHelper.Slaughterhouse); break;
                case ELevelObj.SlavesCage: SetStrings(eSide, EHelper.SlavesCage); break;
                case ELevelObj.ScoutTower: SetStrings(eSide, EHelper.ScoutTower); break;
                case ELevelObj.PoisonTower: SetStrings(eSide, EHelper.PoisonTower); break;
                // The place's owner selects the key, and SetStrings swaps the meaning for a Chaos
                // viewer: an Order place seen from Chaos yields EnemyBuildingPlaceDescription, and
                // from Order it yields PlayerBuildingPlaceDescription.
                case ELevelObj.BuildingPlace:
                    if (levelObj.Side == ESide.Order)
                    { SetStrings(eSide, EHelper.BuildingPlaceOrder); }
                    else
                    { SetStrings(eSide, EHelper.BuildingPlaceChaos); }
                    break;
            }
            // Building places skip the substitution and never read Soul; other objects have every
            // {0} in the fetched text replaced by levelObj.Soul.Level, and a text without the
            // placeholder comes back unchanged.
            if (levelObj.LevelObj != ELevelObj.BuildingPlace)
            {
                string str = m_strDescription;
                m_strDescription = str.Replace("{0}", levelObj.Soul.Level.ToString());
            }
        }

        /// <summary>
        /// Direct route for HUD areas and tips whose EHelper is already known.
        /// </summary>
        public HelperStrings(Texts texts, ESide eSide, EHelper eHelper)
        {
            m_texts = texts;
            SetStrings(eSide, eHelper);
        }

        #region Get/Set

        public string StrDescription
        {
            get { return m_strDescription; }
            set { m_strDescription = value; }
        }

        #endregion

        /// <summary>
        /// Two-level lookup: the outer switch handles keys whose text is the same for both sides,
        /// and its default branch picks the Order or Chaos table by eSide. A key missing from the
        /// chosen table leaves m_strDescription as it was, so calling this again on an instance
        /// with such a key keeps the previous text.
        /// </summary>
        public void SetStrings(ESide eSide, EHelper eHelper)
        {
            switch (eHelper)
            {
                // =============================================================
                #region HEADER

                case EHelper.Gold:
                    m_strDescription = m_texts.GetText("GoldDescription");
                    break;
                case EHelper.Diamonds:
                    m_strDescription = m_texts.GetText("DiamondsDescription");
                    break;
                case EHelper.Stars:
                    m_strDescription = m_texts.GetText("StarsDescription");
                    break;
                case EHelper.TipBuildingLevelMax:
                    m_strDescription = m_texts.GetText("CantUpgradeMaxLevel");
                    break;
                case EHelper.TipBuildingToBuildingPlaces:
                    m_strDescription = m_texts.GetText("DragOnBuildingPlace");
                    break;
                case EHelper.TipDontUseEnemyBuildingPlaces:
                    m_strDescription = m_texts.GetText("CantUseEnemyBuildingPlaces");
                    break;
                case EHelper.TipBuildingSpellOnBuildings:
                    m_strDescription = m_texts.GetText("UseOnBuildings");
                    break;
                case EHelper.TipTowerSpellOnTowers:
                    m_strDescription = m_texts.GetText("UseOnTowers");
                    break;
                case EHelper.TipWarriorSpellOnWarriors:
                    m_strDescription = m_texts.GetText("UseOnLiveWarriors");
                    break;
                case EHelper.TipWarriorSpellOnDeadWarriors:
                    m_strDescription = m_texts.GetText("UseOnDeadWarriors");
                    break;
                case EHelper.TipTappingMarketplace:
                    m_strDescription = m_texts.GetText("DragToUse");
                    break;
                case EHelper.LockedItem:
                    m_strDescription = m_texts.GetText("UnlockInShop");
                    break;
                // Clock has no description; it resolves to an empty string rather than staying
                // null.
                case EHelper.Clock:
                    m_strDescription = String.Empty;
                    break;
                case EHelper.MainCamp:
                    m_strDescription = m_texts.GetText("MainCampLevel");
                    break;
                case EHelper.Slaughterhouse:
                    m_strDescription = m_texts.GetText("ButcheryLevel");
                    break;
                case EHelper.SlavesCage:
                    m_strDescription = m_texts.GetText("TrapLevel");
                    break;
                case EHelper.ScoutTower:
                    m_strDescription = m_texts.GetText("ScoutTowerLevel");
                    break;
                case EHelper.PoisonTower:
                    m_strDescription = m_texts.GetText("PoisonTowerLevel");
                    break;
                case EHelper.Castle:
                    m_strDescription = m_texts.GetText("CastleLevel");
                    break;
                case EHelper.Cottage:
                    m_strDescription = m_texts.GetText("CottageLevel");
                    break;
                case EHelper.Temple:
                    m_strDescription = m_texts.GetText("TempleLevel");
                    break;
                case EHelper.GuardTower:
                    m_strDescription = m_texts.GetText("GuardTowerLevel");
                    break;
                case EHelper.CannonTower:
                    m_strDescription = m_texts.GetText("CannonTowerLevel");
                    break;

                // Market keys are the ones the marketplace constructor maps building items to; the
                // plain building keys above are used by the level-object constructor before its
                // {0} substitution.
                case EHelper.MarketMainCamp:
                    m_strDescription = m_texts.GetText("MainCampHelperDescription");
                    break;
                case EHelper.MarketSlaughterhouse:
                    m_strDescription = m_texts.GetText("ButcheryHelperDescription");
                    break;
                case EHelper.MarketSlavesCage:
                    m_strDescription = m_texts.GetText("TrapHelperDescription");
                    break;
                case EHelper.MarketScoutTower:
                    m_strDescription = m_texts.GetText("ScoutTowerHelperDescription");
                    break;
                case EHelper.MarketPoisonTower:
                    m_strDescription = m_texts.GetText("PoisonTowerHelperDescription");
                    break;
                case EHelper.MarketCastle:
                    m_strDescription = m_texts.GetText("CastleHelperDescription");
                    break;
                case EHelper.MarketCottage:
                    m_strDescription = m_texts.GetText("CottageHelperDescription");
                    break;
                case EHelper.MarketTemple:
                    m_strDescription = m_texts.GetText("TempleHelperDescription");
                    break;
                case EHelper.MarketGuardTower:
                    m_strDescription = m_texts.GetText("GuardTowerHelperDescription");
                    break;
                case EHelper.MarketCannonTower:
                    m_strDescription = m_texts.GetText("CannonTowerHelperDescription");
                    break;

                #endregion
                // =============================================================

                default: // if is not HEADER
                    // Keys that reach here depend on the viewer's side, so the same EHelper can
                    // resolve to different text, or none, depending on eSide.
                    if (eSide == ESide.Order) // ORDER
                    {
                        switch (eHelper)
                        {
                            case EHelper.Mercenary:
                                m_strDescription = m_texts.GetText("MercenaryHelperDescription");
                                break;
                            case EHelper.Knight:
                                m_strDescription = m_texts.GetText("KnightHelperDescription");
                                break;
                            case EHelper.Paladin:
                                m_strDescription = m_texts.GetText("PaladinHelperDescription");
                                break;
                            case EHelper.ChiefPaladin:
                                m_strDescription = m_texts.GetText("ChiefPaladinHelperDescription");
                                break;
                            case EHelper.Armour:
                                m_strDescription = m_texts.GetText("ArmourDescription");
                                break;
                            case EHelper.Repair:
                                m_strDescription = m_texts.GetText("RepairDescription");
                                break;
                            case EHelper.Explosives:
                                m_strDescription = m_texts.GetText("ExplosivesDescription");
                                break;
                            case EHelper.DoubleEffort:
                                m_strDescription = m_texts.GetText("DoubleEffortDescription");
                                break;

                            // Building-place keys name the owner; from the Order view, an Order
                            // place is the player's own.
                            case EHelper.BuildingPlaceOrder:
                                m_strDescription = m_texts.GetText("PlayerBuildingPlaceDescription");
                                break;
                            case EHelper.BuildingPlaceChaos:
                                m_strDescription = m_texts.GetText("EnemyBuildingPlaceDescription");
                                break;

                            // Both sides' food areas resolve to the same FoodDescription key.
                            case EHelper.OrderFood:
                                m_strDescription = m_texts.GetText("FoodDescription");
                                break;
                            case EHelper.Faith:
                                m_strDescription = m_texts.GetText("FaithDescription");
                                break;
                            case EHelper.Mercenaries:
                                m_strDescription = m_texts.GetText("MercenariesQuantityDescription");
                                break;
                            case EHelper.Knights:
                                m_strDescription = m_texts.GetText("KnightsQuantityDescription");
                                break;
                            case EHelper.Paladins:
                                m_strDescription = m_texts.GetText("PaladinsQuantityDescription");
                                break;

                            case EHelper.Heal:
                                m_strDescription = m_texts.GetText("HealDescription");
                                break;
                            case EHelper.Sprint:
                                m_strDescription = m_texts.GetText("SprintDescription");
                                break;
                            case EHelper.Might:
                                m_strDescription = m_texts.GetText("MightDescription");
                                break;
                            case EHelper.Duplicate:
                                m_strDescription = m_texts.GetText("DuplicateDescription");
                                break;

                            // These tip keys resolve to castle texts here and to main camp texts
                            // in the Chaos table.
                            case EHelper.TipUpgradeMainBuilding:
                                m_strDescription = m_texts.GetText("UpgradeCastleBeforeUpgrading");
                                break;
                            case EHelper.TipOneMainBuilding:
                                m_strDescription = m_texts.GetText("OnlyOneCastle");
                                break;
                        }
                        break;
                    }
                    else // CHAOS
                    {
                        // Chaos table: any side value other than Order lands here.
                        switch (eHelper)
                        {
                            case EHelper.Goblin:
                                m_strDescription = m_texts.GetText("GoblinHelperDescription");
                                break;
                            case EHelper.Orc:
                                m_strDescription = m_texts.GetText("OrcHelperDescription");
                                break;
                            case EHelper.Mutant:
                                m_strDescription = m_texts.GetText("MutantHelperDescription");
                                break;
                            case EHelper.SuperMutant:
                                m_strDescription = m_texts.GetText("SuperMutantHelperDescription");
                                break;
                            case EHelper.Overwork:
                                m_strDescription = m_texts.GetText("OverworkDescription");
                                break;
                            case EHelper.Spikes:
                                m_strDescription = m_texts.GetText("SpikesDescription");
                                break;
                            case EHelper.Fear:
                                m_strDescription = m_texts.GetText("FearDescription");
                                break;
                            case EHelper.PatchUp:
                                m_strDescription = m_texts.GetText("PatchUpDescription");
                                break;

                            // Inverse of the Order table: from the Chaos view, an Order place is
                            // the enemy's and a Chaos place is the player's own.
                            case EHelper.BuildingPlaceOrder:
                                m_strDescription = m_texts.GetText("EnemyBuildingPlaceDescription");
                                break;
                            case EHelper.BuildingPlaceChaos:
                                m_strDescription = m_texts.GetText("PlayerBuildingPlaceDescription");
                                break;

                            case EHelper.ChaosFood:
                                m_strDescription = m_texts.GetText("FoodDescription");
                                break;
                            case EHelper.Rage:
                                m_strDescription = m_texts.GetText("RageDescription");
                                break;
                            case EHelper.Goblins:
                                m_strDescription = m_texts.GetText("GoblinsQuantityDescription");
                                break;
                            case EHelper.Orcs:
                                m_strDescription = m_texts.GetText("OrcsQuantityDescription");
                                break;
                            case EHelper.Mutants:
                                m_strDescription = m_texts.GetText("MutantsQuantityDescription");
                                break;

                            case EHelper.Berserker:
                                m_strDescription = m_texts.GetText("BerserkDescription");
                                break;
                            case EHelper.StoneSkin:
                                m_strDescription = m_texts.GetText("StoneSkinDescription");
                                break;
                            case EHelper.Reanimate:
                                m_strDescription = m_texts.GetText("ReanimateDescription");
                                break;
                            case EHelper.Invisibility:
                                m_strDescription = m_texts.GetText("InvisibilityDescription");
                                break;

                            // Chaos counterparts of the shared tip keys, naming the main camp
                            // instead of the castle.
                            case EHelper.TipUpgradeMainBuilding:
                                m_strDescription = m_texts.GetText("UpgradeMainCampBeforeUpgrading");
                                break;
                            case EHelper.TipOneMainBuilding:
                                m_strDescription = m_texts.GetText("OnlyOneMainCamp");
                                break;
                        }
                        break;
                    }
            }
        }

    }
}
