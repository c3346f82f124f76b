
/// <summary>
/// Abstract base for a panel that shows mission bars for the current map, with a left and a right
/// button beside them. The constructor creates the bars and sets the hidden position one and a half
/// screen widths across, beyond the right edge. The title starts as a single space and is filled
/// with the localized map name by UpdateMissions. The two buttons are not created here: subclasses
/// build them, for example with CreateMissionsButton. Update dereferences both, so they must exist
/// before the first Update.
/// </summary>
public abstract class MissionsPanel : Panel
{
    protected Game m_game;
    protected MissionBars m_missionBars;
    protected Button m_btnRight;
    protected Button m_btnLeft;
    protected FastTexture[] m_texMissionsPanelPics;
    protected FastTexture[] m_texAllButtons;
    protected AngelFont m_font;

    public MissionsPanel(Stage stage, CommonElements commonElements, FastTexture[] texMissionsPanelPics, FastTexture texBtnClose, MissionBars.ESpacing eSpacing, int nDepth)
        : base(stage, commonElements, 410 * Stage.FixNoStretch, 360 * Stage.FixNoStretch, " ", texBtnClose, nDepth)
    {
        m_game = stage.Game;
        m_texMissionsPanelPics = texMissionsPanelPics;
        m_texAllButtons = commonElements.m_texBtnEmpty;
        m_font = commonElements.FontMain;
        // The bars draw two depth steps above the panel and take the same picture set the buttons
        // use.
        m_missionBars = new MissionBars(m_game.World, m_game, texMissionsPanelPics, commonElements.FontSmall, eSpacing, nDepth + 2);
        HiddenPanelPos = new FixedVector2(Stage.ScreenWidth * 1.5f, 270 * Stage.FixY);
    }

    public MissionBars MissionBars
    {
        get { return m_missionBars; }
        set { m_missionBars = value; }
    }

    public Button BtnRight
    {
        get { return m_btnRight; }
    }

    public Button BtnLeft
    {
        get { return m_btnLeft; }
    }

    protected void CreateMissionsButton(ref Button button, EMissionsPanelPic eButtonPicIndex, string strTextKey)
    {
        // The enum value indexes the picture array directly, so it must be within the array's
        // length.
        FastTexture texButtonPic = m_texMissionsPanelPics[(int)eButtonPicIndex];
        DualSpriteWithText sprite = new DualSpriteWithText(m_game.World, texButtonPic, m_texAllButtons, m_font, m_game.SharedState.Side);
        // The text sits 4% of the sprite height off the sprite's centre, at half text scale. The
        // sprite is three depth steps above the background.
        sprite.TextOffset = new FixedVector2(0, sprite.Height * 0.04f);
        sprite.Depth = SpritePanelBackground.Depth + 3;
        sprite.TextValue = m_game.SharedState.Texts.GetText(strTextKey);
        sprite.TextScaleMult = 0.5f;
        button = ButtonFactory.CreateMainMenuButton(sprite);
        RelatedButtons.Add(button);
    }

    /// <summary>
    /// Maps MapNumber to a localized name key, with separate lists of 20 maps (0 to 19) for Order
    /// and for any other side. A number outside 0 to 19 falls out of the switch and returns an
    /// empty string. For example, Order map 3 gives the text for "AbandonedInn".
    /// </summary>
    public string GetMapName()
    {
        Texts texts = m_game.SharedState.Texts;

        if (m_game.SharedState.Side == ESide.Order)
            switch (m_game.SharedState.MapNumber)
            {
                case 0:
                    return texts.GetText("FirstSteps");
                case 1:
                    return texts.GetText("OnTheLongRoad");
                case 2:
                    return texts.GetText("MythicalStatues");
                case 3:
                    return texts.GetText("AbandonedInn");
                case 4:
                    return texts.GetText("CairnStones");
                case 5:
                    return texts.GetText("NearTheBridge");
                case 6:
                    return texts.GetText("ForgottenObelisks");
                case 7:
                    return texts.GetText("RazedFarmlands");
                case 8:
                    return texts.GetText("TreacherousPlains");
                case 9:
                    return texts.GetText("ValleyOfDeath");
                case 10:
                    return texts.GetText("TwistedPath");
                case 11:
                    return texts.GetText("CloseToTheShore");
                case 12:
                    return texts.GetText("DesertedFlatlands");
                case 13:
                    return texts.GetText("RockySteppes");
                case 14:
                    return texts.GetText("LifelessLands");
                case 15:
                    return texts.GetText("NastyRituals");
                case 16:
                    return texts.GetText("EndlessShadows");
                case 17:
                    return texts.GetText("DeadForest");
                case 18:
                    return texts.GetText("RottenBones");
                case 19:
                    return texts.GetText("ChaosStronghold");
            }
        else
            switch (m_game.SharedState.MapNumber)
            {
                case 0:
                    return texts.GetText("FirstEncounters");
                case 1:
                    return texts.GetText("DullBones");
                case 2:
                    return texts.GetText("CursedForest");
                case 3:
                    return texts.GetText("InTheShadows");
                case 4:
                    return texts.GetText("BloodyRituals");
                case 5:
                    return texts.GetText("TheDesert");
                case 6:
                    return texts.GetText("RockyPath");
                case 7:
                    return texts.GetText("ForsakenLands");
                case 8:
                    return texts.GetText("TheGreatWaters");
                case 9:
                    return texts.GetText("MountainAmbush");
                case 10:
                    return texts.GetText("SteepMountains");
                case 11:
                    return texts.GetText("StoneGuardians");
                case 12:
                    return texts.GetText("ForgottenFarmlands");
                case 13:
                    return texts.GetText("ObelisksOfPower");
                case 14:
                    return texts.GetText("OnTheOtherSide");
                case 15:
                    return texts.GetText("IronskinOnslaught");
                case 16:
                    return texts.GetText("LootlessInn");
                case 17:
                    return texts.GetText("AncientStatues");
                case 18:
                    return texts.GetText("VillageOutskirts");
                case 19:
                    return texts.GetText("TheLairOfMetalskins");
            }

        return string.Empty;
    }

    /// <summary>
    /// Call this after the map number changes, so the title and bar values match the current map.
    /// </summary>
    public void UpdateMissions()
    {
        Title = GetMapName();
        m_missionBars.UpdateValues();
    }
    
    public override void Update(FixedPoint fDeltaTime)
    {
        base.Update(fDeltaTime);
        // The bars are repositioned from the panel centre every frame, so they follow the panel as
        // it moves.
        m_missionBars.Update(fDeltaTime, CenterPos);

        // The buttons sit at -90 and +95 from the centre. The y offset puts each button's edge 28
        // units beyond the background's edge: with a background 360 high and a button 60 high, the
        // offset is 180 - 30 + 28 = 178.
        m_btnLeft.SetPositionForAllStates(CenterPos + new FixedVector2(-90 * Stage.FixNoStretch, SpritePanelBackground.Height * 0.5f - m_btnLeft.Entity.Height * 0.5f + 28 * Stage.FixNoStretch));
        m_btnLeft.UpdateSurface();

        m_btnRight.SetPositionForAllStates(CenterPos + new FixedVector2(95 * Stage.FixNoStretch, SpritePanelBackground.Height * 0.5f - m_btnRight.Entity.Height * 0.5f + 28 * Stage.FixNoStretch));
        m_btnRight.UpdateSurface();
    }
}
