/*
 * Runs the end-of-campaign victory screen. SetupWorld starts the victory music, builds a
 * full-screen background and a fade rectangle, and begins a fade-in. Each frame, UpdateWorld polls
 * SpawnAllFinalTexts, which adds the four congratulation lines one at a time, each with a dark
 * offset copy drawn underneath as a shadow. Once every line has started, the method creates a
 * single Done button. Clicking it puts up the loading image, text and logo and starts a fade-out.
 * The shared Fade's FinishedEvent then loads the side's campaign map, but only after the button
 * flag has been set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EndCampaignScreen : Stage
{
    // --------------------------------------------------
    // FORMERLY IN THE EDITOR
    // --------------------------------------------------

    // The music: victory.
    public AudioClip m_musicVictory;
    // The "Done" image.
    public FastTexture m_texBtnDone;
    // The Battle towers logo for the loading screen.
    public FastTexture m_texBattleTowersLogo;
    // The background image.
    public FastTexture m_texBackground;
    // The pure white.
    public FastTexture m_texPureWhite;
    // The loading image.
    public FastTexture m_texLoading;
    // The sound played when we click on the done button.
    public AudioClip m_sndMenuClick;
    // --------------------------------------------------

    // The fade object used to do fades.
    protected Fade m_fade;
    // The game world.
    protected World m_world;
    // The class to manage buttons who works together.
    protected RelatedButtons m_relatedButtons;
    // The loading text sprite.
    protected Text m_textLoading;

    /// <summary>
    /// Main letter managers, one per spawned line, in spawn order. Only the last entry decides
    /// whether the next line may start. The shadow list below grows in step with this one.
    /// </summary>
    protected List<LettersManager> m_lettersManagersList = new List<LettersManager>();
    protected List<LettersManager> m_letterShadowsManagersList = new List<LettersManager>();

    // The background where we do the menus.
    protected Sprite2D m_spriteBackground;
    // The battle towers logo in the loading screen.
    Sprite2D m_spriteBattleTowersLogo;
    // The done button.
    protected Button m_btnDone;
    // The number of final texts that are spawned on the screen.
    protected int m_nFinalText;
    // All the final texts that will be shown in the end credits.
    protected string[] m_strFinalTextsArray;
    // The common elements used to make the ui of that stage.
    protected CommonElements m_commonElements;
    // Check if we already show the Main Menu button.
    protected bool m_bFinalMainMenuButtonVisible;
    // The last text written.
    protected Text m_text;

    // The height of each of the final texts.
    protected FixedPoint[] m_fFinalTextsHeightArray = new FixedPoint[] { 100, 200, 250, 300 };

    /// <summary>
    /// Draw layers. Values follow declaration order, so D19_Fade is 4, D21_Topmost is 6 and MAX is
    /// 7. The numbers in the names are not the depths.
    /// </summary>
    public enum EDepth
    {
        D00_Default = 0,
        D01_Background,
        D02_Results,
        D03_Button,

        D19_Fade,
        D20_AboveFade,
        D21_Topmost,

        MAX,
    }

    public CommonElements CommonElements { get { return m_commonElements; } }

    /// <summary>
    /// Called at the start of SetupWorld, before any sprite or button is given these textures.
    /// </summary>
    public void SetupFastTextures()
    {
        m_texBackground.Setup(1);
        m_texBtnDone.Setup(0.66667f);
        m_texLoading.Setup(1);
        m_texPureWhite.Setup(1f);
        m_texBattleTowersLogo.Setup(0.71289f);
    }

    public override void SetupWorld(World world)
    {
        base.SetupWorld(world);

        SetupFastTextures();

        m_strFinalTextsArray = new string[]
        {
            Game.SharedState.Texts.GetText("Congratulations"),
            Game.SharedState.Texts.GetText("YouHaveDefeated"),
            Game.SharedState.Texts.GetText("ThisProvesYourWisdom"),
            Game.SharedState.Texts.GetText("FromNowOn")
        };

        m_world = world;

        // Fetched for the current side. It supplies the main and small fonts and the empty button
        // texture used later.
        m_commonElements = ElementsManager.GetElements<CommonElements>("CommonElements", Game.SharedState.Side);
        ElementsManager.SetupTextures(m_commonElements);

        Game.MusicPlayer.clip = m_musicVictory;
        Game.MusicPlayer.Play();

        m_relatedButtons = new RelatedButtons(Game.Stylus, Game.SoundPlayer);

        // Background
        m_spriteBackground = world.Sprites.Create();
        m_spriteBackground.Texture = m_texBackground;
        m_spriteBackground.ResizeToFullScreenKeepAspectRatio();
        m_spriteBackground.Depth = (int)EDepth.D01_Background;

        // Fade
        Rectangle2D rectangleFade = world.Rectangles.Create();
        // Starts fully transparent. Its depth puts it above the background, text and button but
        // below the loading image and loading text.
        rectangleFade.ResizeToFullScreen();
        rectangleFade.Alpha = 0;
        rectangleFade.Depth = (int)EDepth.D19_Fade;

        m_fade = new Fade(rectangleFade);

        // FinishedEvent fires for both the opening fade-in and the later fade-out. OnFadeFinished
        // tells them apart only by the button flag.
        m_fade.FinishedEvent += OnFadeFinished;
        // The fade only advances while it is subscribed to the stage update.
        UpdateEvent += m_fade.Update;

        m_fade.StartFading(Game.SharedState.Side, Fade.Type.FadeIn);
    }

    /// <summary>
    /// Returns one scale shared by all lines, so every line keeps the same letter size. Each width
    /// is multiplied by FixX and 0.85. If the widest is over 95% of ScreenWidth, the result shrinks
    /// it to fit: ScreenWidth 1000 and a widest line of 1200 give 950/1200 ≈ 0.79. Otherwise the
    /// result is 1.
    /// </summary>
    protected FixedPoint GetWidthMult()
    {
        FixedPoint fMaxWidth = 0;

        FixedPoint fMaxWidthMult = 0.85f;

        // Calculate the max width of all texts
        for (int nText = 0; nText < m_strFinalTextsArray.Length; ++nText)
        {
            FixedPoint fWidth = 0, fHeight = 0;
            m_commonElements.FontMain.GetTextSize(out fWidth, out fHeight, m_strFinalTextsArray[nText]);

            fMaxWidth = MathFixed.Max(fMaxWidth, fWidth * FixX * fMaxWidthMult);
        }

        FixedPoint fSizeMult = 1;

        // If it is wider than the screen we reduce it.
        FixedPoint fScreenWidthHalf = ScreenWidth * 0.95f;
        if (fMaxWidth > fScreenWidthHalf)
        {
            fSizeMult = fScreenWidthHalf / fMaxWidth;
        }

        return fSizeMult;
    }

    protected void SpawnAllFinalTexts()
    {
        // Runs every frame. A new line starts only when there are no lines yet or the newest main
        // line has finished spawning, so lines appear strictly one after another. Shadows are not
        // checked.
        if (m_lettersManagersList.Count == 0 || !m_lettersManagersList[m_lettersManagersList.Count - 1].IsSpawning())
        {
            // m_nFinalText also indexes the height array, whose four entries match the four texts.
            if (m_nFinalText < m_strFinalTextsArray.Length)
            {
                FixedPoint fSizeMult = GetWidthMult();
                FixedPoint fMaxWidthMult = 0.85f;

                // Line spacing and colour both depend on the campaign side.
                bool bChaos = Game.SharedState.Side == ESide.Chaos;

                FixedPoint fFontSpaceY = (bChaos ? Global.Consts.Story.TextWindow.NextLineOffsetY.Chaos : Global.Consts.Story.TextWindow.NextLineOffsetY.Order) * Stage.FixY;
                Color clrCurrentFontColourText = bChaos ? Global.Consts.UI.FontColour.StoryChaosText : Global.Consts.UI.FontColour.StoryOrderText;
                
                // Main text is one layer above its shadow. D02_Results + 1 has the same value as
                // D03_Button.
                LettersManager lettersManager = new LettersManager(Game.World, m_commonElements.FontMain, fFontSpaceY, clrCurrentFontColourText, fMaxWidthMult, (int)EDepth.D02_Results + 1);
                string strText = m_strFinalTextsArray[m_nFinalText];
                // Centred horizontally. The vertical positions 100, 200, 250 and 300 are scaled by
                // FixY.
                FixedVector2 fvPos = new FixedVector2(ScreenWidth / 2, m_fFinalTextsHeightArray[m_nFinalText] * FixY);
                
                // Special delay for first text spawned
                if (m_nFinalText > 0)
                {
                    lettersManager.DelayBeforeFirstText = Global.Consts.UI.EndGame.NextFinalTextDelays;
                }

                lettersManager.SpawnCenteredText(strText, fvPos, fSizeMult);

                m_lettersManagersList.Add(lettersManager);

                // Incremented before the shadow is built, but strText and fvPos already hold this
                // line's values.
                ++m_nFinalText;

                // Shadow font colour
                Color m_cFontColourShadow = new Color(0f, 0f, 0f, 0.5f);

                // Shadow
                LettersManager letterShadowsManager = new LettersManager(Game.World, m_commonElements.FontMain, fFontSpaceY, m_cFontColourShadow, fMaxWidthMult, (int)EDepth.D02_Results);
                // The shadow is half-transparent black, offset 2 units right and 1 down. It copies
                // the main line's delay, so both reveal together.
                FixedVector2 fvPosShadow = fvPos + new FixedVector2(FixX * 2, FixY * 1);
                letterShadowsManager.DelayBeforeFirstText = lettersManager.DelayBeforeFirstText;
                letterShadowsManager.SpawnCenteredText(strText, fvPosShadow, fSizeMult);

                m_letterShadowsManagersList.Add(letterShadowsManager);
            }
            else if (!m_bFinalMainMenuButtonVisible)
            {
                DualSpriteWithText dspriteDone = new DualSpriteWithText(m_world, m_texBtnDone, new FastTexture[] { m_commonElements.m_texBtnEmpty[0] }, m_commonElements.FontMain, Game.SharedState.Side);
                dspriteDone.TextValue = Game.SharedState.Texts.GetText("Great");
                dspriteDone.TextScaleMult = 0.5f;
                dspriteDone.Depth = (int)EDepth.D03_Button;

                dspriteDone.CenterPos = new FixedVector2((ScreenWidth / 2), 425f * FixY);

                m_btnDone = ButtonFactory.CreateMainMenuButton(dspriteDone);
                // Each of the Initial, Done and Vanished states is moved 170 FixY-scaled units
                // down from the 425 centre. Done and Vanished are also shrunk to 0.6.
                m_btnDone.State(Button.EStableState.Initial).PositionY += 170f * FixY;
                m_btnDone.State(Button.EStableState.Done).PositionY += 170f * FixY;
                m_btnDone.State(Button.EStableState.Done).Scale = 0.6f;
                m_btnDone.State(Button.EStableState.Vanished).PositionY += 170f * FixY;
                m_btnDone.State(Button.EStableState.Vanished).Scale = 0.6f;

                // Begins in the Initial transition with its phase at minimum and waits
                // DelayBeforeFinalMainMenuButton before appearing.
                m_btnDone.TransitionState = Button.ETransitionState.Initial;
                m_btnDone.DelayBeforeAppearing = Global.Consts.UI.EndGame.DelayBeforeFinalMainMenuButton;
                m_btnDone.Phase.Value = Phase.MIN;
                m_btnDone.UpdateSurface();

                // A click only starts the fade-out. The level load waits until that fade finishes.
                m_btnDone.OnClickEvent += OnFadeOutToCampaignMap;
                m_btnDone.ClickSound = m_sndMenuClick;

                m_relatedButtons.Add(m_btnDone);

                // Buttons receive updates only from here on. The flag keeps this subscription from
                // being added twice.
                UpdateEvent += m_relatedButtons.Update;

                m_bFinalMainMenuButtonVisible = true;
            }
        }
    }

    /// <summary>
    /// Advances every main and shadow manager each frame, including those that have finished
    /// spawning.
    /// </summary>
    protected void UpdateLettersAndShadowsManagers(FixedPoint fDeltaTime)
    {
        foreach (LettersManager lettersManager in m_lettersManagersList)
        {
            lettersManager.Update(fDeltaTime);
        }

        foreach (LettersManager letterShadowsManager in m_letterShadowsManagersList)
        {
            letterShadowsManager.Update(fDeltaTime);
        }
    }

    protected void StartFadeoutToLoadingScreen()
    {
        // The loading image sits above the fade rectangle, and the text and logo are topmost.
        // UpdateWorld drives their alpha from the fade's visual phase.
        m_fade.SetFadeTexture(Game.World, m_texLoading, false, true, (int)EDepth.D20_AboveFade);

        m_textLoading = Global.Helper.CreateLoadingText(m_world, Game.SharedState.Texts, m_commonElements.FontSmall, Game.SharedState.Side, 0, (int)EDepth.D21_Topmost);
        m_spriteBattleTowersLogo = Global.Helper.CreateLoadingLogo(m_world, m_texBattleTowersLogo, Game.SharedState.Side, 0, (int)EDepth.D21_Topmost);

        m_fade.StartFading(Game.SharedState.Side, Fade.Type.FadeOut);
    }

    /// <summary>
    /// Handler for the Done button click.
    /// </summary>
    protected void OnFadeOutToCampaignMap(object sender, EventArgs e)
    {
        StartFadeoutToLoadingScreen();
    }

    protected void OnFadeFinished(object sender, EventArgs e)
    {
        // True only once the Done button exists, so a fade that ends before then loads nothing.
        if (m_bFinalMainMenuButtonVisible)
        {
            // The next stage name is stored and the shared state saved before the level load
            // begins.
            Game.SharedState.NextStageName = "CampaignMap" + Game.SharedState.Side;
            Game.WriteSharedState();
            Game.LoadLevel("CampaignMap" + Game.SharedState.Side);
        }
    }

    protected void UpdateButtonDoneShadow()
    {

    }

    public override void UpdateWorld(World world, FixedPoint fDeltaTime)
    {
        base.UpdateWorld(world, fDeltaTime);

        // Both are null until the fade-out starts. After that they fade in with the loading image.
        if (m_textLoading != null)
        {
            m_textLoading.Alpha = m_fade.VisualPhase.Value;
        }

        if (m_spriteBattleTowersLogo != null)
        {
            m_spriteBattleTowersLogo.Alpha = m_fade.VisualPhase.Value;
        }

        // Spawning runs before the managers update, so a line created this frame also gets its
        // first update this frame.
        SpawnAllFinalTexts();
        UpdateLettersAndShadowsManagers(fDeltaTime);
        UpdateButtonDoneShadow();
    }
}
