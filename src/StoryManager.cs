/*
 * Shows a tutorial narrator portrait with a speech box of text. Both pop in with an overshooting
 * scale animation, the player can tap to skip them, and a tap-to-continue prompt flashes once the
 * story may be dismissed. ShowStory(string) lays out the sprites and restarts the phases. Update
 * must then be called every frame: it advances the ignore-clicks, show and wait phases, and the
 * wait only counts once the show phase is complete. HideStory, the parameterless ShowStory,
 * PauseStory and UnpauseStory only switch alphas and phases, so they rely on ShowStory(string)
 * having created the sprites first.
 */
using UnityEngine;

public class StoryManager
{
    public StoryManager(World world, Battle battle, RelatedButtons relatedButtons,
                        AudioClip sndPopUp, ESide eSide, int nDepth)
    {
        m_world = world;
        m_battle = battle;
        m_elements = m_battle.TutorialElements;
        m_relatedButtons = relatedButtons;
        m_eSide = eSide;
        m_font = m_battle.CommonElements.FontSmall;
        m_nDepth = nDepth;
        m_sndPopUp = sndPopUp;

        // The prompt text is created once here and starts fully transparent; UpdateTextContinue
        // and the hide, pause and show methods drive its alpha from then on.
        m_textContinue = world.Texts.Create();
        m_textContinue.Font = m_font;
        m_textContinue.Value = m_battle.Game.SharedState.Texts.GetText("TapToContinue");
        m_textContinue.Depth = m_nDepth + 1;
        // This is half of one cinematic strip's height, so the prompt is centred in a strip-high
        // band along the ScreenHeight edge. For instance, a 600-high screen with a ratio of 0.1
        // gives fTextSpace 30 and a centre y of 570.
        FixedPoint fTextSpace = (Stage.ScreenHeight * Global.Consts.Tutorial.CinematicStrips.StripToScreenHeightRatio) / 2;
        m_textContinue.CenterPos = new FixedVector2(Stage.ScreenWidth / 2f, Stage.ScreenHeight - fTextSpace);
        // The prompt is measured after Font and Value are set, because its size comes from the
        // current text and font.
        m_textContinue.ResizeToFitTextFixNoStretch();
        m_textContinue.Alpha = 0;
    }

    public bool Skippable
    {
        get { return m_bSkippable; }
        set { m_bSkippable = value; }
    }

    public bool Hideable
    {
        get { return m_bHideable; }
        set { m_bHideable = value; }
    }

    public bool ClickAttack
    {
        get { return m_bClickAttack; }
        set { m_bClickAttack = value; }
    }

    public bool ClickDefend
    {
        get { return m_bClickDefend; }
        set { m_bClickDefend = value; }
    }

    public bool ClickTarget
    {
        get { return m_bClickTarget; }
        set { m_bClickTarget = value; }
    }

    /// <summary>
    /// Backed by m_bPurchaseButchery.
    /// </summary>
    public bool PurchaseTower
    {
        get { return m_bPurchaseButchery; }
        set { m_bPurchaseButchery = value; }
    }

    public bool PurchaseKnights
    {
        get { return m_bPurchaseKnights; }
        set { m_bPurchaseKnights = value; }
    }

    public bool PurchasePaladins
    {
        get { return m_bPurchasePaladins; }
        set { m_bPurchasePaladins = value; }
    }

    public bool ClickSpeedUpBtn
    {
        get { return m_bClickSpeedUpBtn; }
        set { m_bClickSpeedUpBtn = value; }
    }

    public bool ClickNormalBtn
    {
        get { return m_bClickNormalBtn; }
        set { m_bClickNormalBtn = value; }
    }

    public bool SkipStory
    {
        get { return m_bSkipStory; }
        set { m_bSkipStory = value; }
    }

    public string Text
    {
        get { return m_text; }
        set { m_text = value; }
    }

    public AngelFont Font
    {
        get { return m_font; }
        set { m_font = value; }
    }

    /// <summary>
    /// A zero vector means no custom position, so ShowStory falls back to the narrator's preset;
    /// the exact origin itself can't be used as a custom position.
    /// </summary>
    public FixedVector2 CustomPos
    {
        get { return m_vCustomPos; }
        set { m_vCustomPos = value; }
    }

    public ESide Side
    {
        get { return m_eSide; }
        set { m_eSide = value; }
    }

    public bool Visible
    {
        get { return m_bVisible; }
        set { m_bVisible = value; }
    }

    public bool HideNarrator
    {
        get { return m_bHideNarrator; }
        set { m_bHideNarrator = value; }
    }

    public Phase ShowPhase
    {
        get { return m_ShowPhase; }
        set { m_ShowPhase = value; }
    }

    /// <summary>
    /// This is read-only, so callers poll it after Wait to learn when the wait has run out. It
    /// stays at MAX until Wait resets it.
    /// </summary>
    public Phase WaitPhase
    {
        get { return m_WaitPhase; }
    }

    public ETutorialNarrator Narrator
    {
        get { return m_eNarrator; }
        set { m_eNarrator = value; }
    }

    /// <summary>
    /// Narrators not listed in the switch leave the previous position and rotation untouched. The
    /// positions are unscaled presets; ShowStory applies Stage.FixNoStretch afterwards.
    /// </summary>
    public void SetupPositionAndRotation(ETutorialNarrator eNarrator)
    {
        switch (eNarrator)
        {
            case ETutorialNarrator.OrderRecklessCommander:
                m_vNarratorPos = Global.Consts.Tutorial.Position.Left;
                m_fTextRotation = new FixedPoint(0.08f);
                break;
            case ETutorialNarrator.OrderExperiencedCommander:
                m_vNarratorPos = Global.Consts.Tutorial.Position.Center;
                m_fTextRotation = new FixedPoint(0.08f);
                break;
            case ETutorialNarrator.OrderSoldier:
                m_vNarratorPos = Global.Consts.Tutorial.Position.Right;
                m_fTextRotation = new FixedPoint(6.25f);
                break;
            case ETutorialNarrator.ChaosGoblin:
                m_vNarratorPos = Global.Consts.Tutorial.Position.RightCenter;
                m_fTextRotation = new FixedPoint(6.25f);
                break;
            case ETutorialNarrator.ChaosCommander:
                m_vNarratorPos = Global.Consts.Tutorial.Position.Right;
                m_fTextRotation = new FixedPoint(6.25f);
                break;
            case ETutorialNarrator.OrderGirlScared:
            case ETutorialNarrator.OrderGirlNormal:
                m_vNarratorPos = Global.Consts.Tutorial.Position.LeftCenter;
                m_fTextRotation = new FixedPoint(0.08f);
                break;
        }
    }

    public void ShowStory(string text)
    {
        // Restarting the show phase is what makes Update run its pop-in branch again; until then
        // m_ShowPhase stays at MAX from construction.
        m_ShowPhase.Value = Phase.MIN;
        m_battle.SetDebugTimeMult(1);
        if (m_battle.Tutorial != null)
        {
            m_battle.Tutorial.CinematicStrips.FastFwdEnabled = false;
            m_battle.Tutorial.MakeArrowsAppear = false;
        }

        // The narrator pops in again only if it was hidden along with the box. When HideNarrator
        // is false, its phase is left where it was and a narrator kept on screen doesn't shrink
        // and regrow.
        if (m_bHideNarrator)
        {
            m_NarratorAppearingPhase.Value = Phase.MIN;
        }
        m_TextBoxAppearingPhase.Value = Phase.MIN;

        // A press seen while the story could not be skipped restarts the ignore-clicks period, so
        // Update ignores clicks for IgnoreClicksDuration after this story appears.
        if (m_bTapAttempt)
        {
            m_IgnoreClicksPhase.Value = Phase.MIN;
            m_bTapAttempt = false;
        }

        // Show time grows with text length: if the base were 1 and the multiplier 0.05, a
        // 40-character text would show for 1 + 40 × 0.05 = 3. The duration is recomputed even when
        // a story is already visible.
        m_fShowDuration = Global.Consts.Tutorial.TextDelayBase + (FixedPoint)text.Length * Global.Consts.Tutorial.TextDelayMult;

        // When a story is already visible, only the phases and duration above are reset. The
        // displayed text, layout and sprites are kept, so the new text is not shown.
        if (!m_bVisible)
        {
            m_battle.Game.SoundPlayer.PlayOneShot(m_sndPopUp);

            m_bVisible = true;

            m_text = text;

            SetupPositionAndRotation(m_eNarrator);

            if (m_vCustomPos != FixedVector2.zero)
            {
                m_vNarratorPos = m_vCustomPos;
            }
            // Both positions are converted to screen scale here. The (15, 65) box offset is scaled
            // the same way, so the box keeps its place relative to the narrator on any screen.
            m_vNarratorPos = m_vNarratorPos * Stage.FixNoStretch;// NoStretch
            m_vTextBoxPos = m_vNarratorPos + new FixedVector2(15, 65) * Stage.FixNoStretch;//NoStretch

            // The InfoText and sprites are created on first use and reused by every later story.
            if (m_TextNarrative == null)
            {
                m_TextNarrative = new InfoText(m_world, m_font, m_eSide, Global.Consts.Tutorial.TextBox.Scale.Min * Global.Consts.Tutorial.TextBox.Scale.Ratio);
            }

            // The row count is measured against the width of the first, one-row box texture,
            // scaled like everything else.
            m_nRowCount = m_TextNarrative.GetRowCount(m_text, m_font, m_elements.m_texTextBoxes[0].Width * Stage.FixNoStretch);

            if (m_spriteNarrator == null)
            {
                m_spriteNarrator = m_world.Sprites.Create();
            }
            m_spriteNarrator.Texture = m_elements.m_texNarrators[(int)m_eNarrator];
            m_spriteNarrator.ResizeToTextureFixNoStretch();//NoStretch
            m_spriteNarrator.Depth = m_nDepth;
            m_spriteNarrator.Scale = Global.Consts.Tutorial.Narrator.Scale.LinearMin;
            m_spriteNarrator.CenterPos = m_vNarratorPos;

            // Each row moves the box 15 units further along y before scaling; for example, 3 rows
            // gives (0, 45) times FixNoStretch.
            FixedVector2 vDifference = new FixedVector2(0, 15 * m_nRowCount) * Stage.FixNoStretch;//NoStretch
            m_vTextBoxPos += vDifference;

            // An empty text skips the box and text setup and leaves their alphas as they were.
            if (m_text != string.Empty)
            {
                if (m_spriteTextBox == null)
                {
                    m_spriteTextBox = m_world.Sprites.Create();
                }
                // One, two and three rows use their matching textures; any other count, including
                // zero or more than three, uses the fourth.
                switch (m_nRowCount)
                {
                    case 1:
                        m_spriteTextBox.Texture = m_elements.m_texTextBoxes[0];
                        break;
                    case 2:
                        m_spriteTextBox.Texture = m_elements.m_texTextBoxes[1];
                        break;
                    case 3:
                        m_spriteTextBox.Texture = m_elements.m_texTextBoxes[2];
                        break;
                    default:
                        m_spriteTextBox.Texture = m_elements.m_texTextBoxes[3];
                        break;
                }
                m_spriteTextBox.ResizeToTextureFixNoStretch();//NoStretch

                // Past four rows the fourth texture is stretched by 24 units per extra row; for
                // example, 6 rows adds 48 × FixNoStretch to its height.
                if (m_nRowCount > 4)
                {
                    m_spriteTextBox.Height += 24 * (m_nRowCount - 4) * Stage.FixNoStretch;
                }
                m_spriteTextBox.Depth = m_nDepth + 1;
                m_spriteTextBox.Scale = Global.Consts.Tutorial.TextBox.Scale.Min;
                m_spriteTextBox.CenterPos = m_vTextBoxPos;
                m_spriteTextBox.Rotation = m_fTextRotation;

                FixedVector2 vSize = new FixedVector2(m_spriteTextBox.Width, m_spriteTextBox.Height);
                // The text is placed 2 units off the box centre on y and fitted to the box's full
                // size.
                FixedVector2 vPos = m_vTextBoxPos + new FixedVector2(0, 2) * Stage.FixNoStretch;//NoStretch
                m_TextNarrative.SetText(vPos, vSize, m_text);

                m_TextNarrative.SetDepth(m_nDepth + 2);
                m_TextNarrative.SetRotation(m_fTextRotation);

                m_spriteNarrator.Alpha = 1;
                m_spriteTextBox.Alpha = 1;
                m_TextNarrative.SetAlpha(1);

                // The whole screen becomes the area that Update hands to the stylus as disabled
                // while the story can be skipped.
                m_NarrativeArea = new FixedRect(FixedRect.MinMaxRect(0, 0, Stage.ScreenWidth, Stage.ScreenHeight));// NoStretch
            }

            // The scales for the current phase values are applied at once, so the sprites have the
            // size matching their phase before the first Update. The text scale follows the box so
            // both grow together.
            m_spriteNarrator.Scale = GetScale(m_NarratorAppearingPhase.Value) * Global.Consts.Tutorial.Narrator.Scale.Final;
            m_spriteTextBox.Scale = GetScale(m_TextBoxAppearingPhase.Value) * Global.Consts.Tutorial.TextBox.Scale.Final;
            m_TextNarrative.OverallScale = m_spriteTextBox.Scale * Global.Consts.Tutorial.TextBox.Scale.Ratio;
        }
    }

    /// <summary>
    /// Update advances this wait only once the show phase is at MAX, and a zero or negative
    /// duration finishes on that same frame.
    /// </summary>
    public void Wait(FixedPoint fDuration)
    {
        m_fWaitDuration = fDuration;
        m_WaitPhase.Value = 0;
    }

    public void Wait()
    {
        m_fWaitDuration = Global.Consts.Tutorial.DefaultWait;
        m_WaitPhase.Value = 0;
    }

    /// <summary>
    /// Grows linearly from LinearMin to LinearMax and adds a sine bump that is zero at both ends.
    /// Phase 0 gives LinearMin, and phase 1 gives LinearMax because sin(π) is 0. The bump peaks
    /// where the cubed phase is 0.5, about phase 0.79, producing the overshoot. The narrator
    /// constants are used for the text box too; callers multiply by their own Final scale.
    /// </summary>
    protected FixedPoint GetScale(FixedPoint phaseValue)
    {
        FixedPoint fLinear = MathFixed.Lerp(Global.Consts.Tutorial.Narrator.Scale.LinearMin, Global.Consts.Tutorial.Narrator.Scale.LinearMax, phaseValue);
        FixedPoint fSinScale = MathFixed.Sin(phaseValue * phaseValue * phaseValue * MathFixed.PI) * Global.Consts.Tutorial.Narrator.Scale.SinMult;
        return fLinear + fSinScale;
    }

    public void Update(FixedPoint fDeltaTime, Stylus stylus)
    {
        // Clicks are handled only once the ignore-clicks phase is full; until then that phase just
        // advances.
        if (m_IgnoreClicksPhase.IsAtMax())
        {
            // With no related button under the stylus, clicks on the narrative area are disabled
            // for everything else, and a new click attempt skips and hides the story. Presses over
            // a button, or while the story is not skippable, are only remembered as a tap attempt
            // for the next ShowStory.
            if (m_bSkippable && m_relatedButtons.FindButtonAtPoint(stylus.PosX, stylus.PosY) == null)
            {
                stylus.DisabledClickArea = m_NarrativeArea;
                // Comparing with the previous frame reacts only to the rising edge of the click
                // attempt, so a held click skips once.
                if (stylus.ClickAttempt && m_bPreviousClick != stylus.ClickAttempt)
                {
                    m_battle.StoryManager.Skip();
                    // A follow phase that has already started is pushed to its end along with the
                    // skipped story.
                    if (m_battle.Tutorial != null && m_battle.Tutorial.FollowPhase.Value != Phase.MIN)
                    {
                        m_battle.Tutorial.FollowPhase.Value = Phase.MAX;
                    }
                    HideStory();
                }
                m_bPreviousClick = stylus.ClickAttempt;
            }
            else if (stylus.IsDown)
            {
                m_bTapAttempt = true;
            }
            // The prompt flashes only after the box has fully appeared and the show time is over,
            // and only for hideable stories.
            if (m_TextBoxAppearingPhase.IsAtMax() && m_ShowPhase.IsAtMax() && m_bVisible && m_bHideable)
            {
                UpdateTextContinue(fDeltaTime);
            }
        }
        else
        {
            m_IgnoreClicksPhase.Increment(fDeltaTime, Global.Consts.Tutorial.IgnoreClicksDuration);
        }

        // The wait only counts after the show phase completes, so a story lasts its show duration
        // plus its wait duration.
        if (m_ShowPhase.IsAtMax())
        {
            if (m_fWaitDuration <= 0)
            {
                m_WaitPhase.Value = Phase.MAX;
            }
            else
            {
                m_WaitPhase.Increment(fDeltaTime, m_fWaitDuration);
            }
        }
        else
        {
            m_ShowPhase.Increment(fDeltaTime, m_fShowDuration);

            // Narrator
            m_spriteNarrator.Scale = GetScale(m_NarratorAppearingPhase.Value) * Global.Consts.Tutorial.Narrator.Scale.Final;
            // The narrator scale above used the phase value from before this increment, so the
            // first frame after ShowStory shows the starting size.
            m_NarratorAppearingPhase.Increment(fDeltaTime, Global.Consts.Tutorial.Narrator.FadeInDuration);

            // Text Box
            if (m_NarratorAppearingPhase.Value >= Global.Consts.Tutorial.TextBox.StartPhase)
            {
                // The box starts growing only once the narrator's phase reaches
                // TextBox.StartPhase.
                m_spriteTextBox.Scale = GetScale(m_TextBoxAppearingPhase.Value) * Global.Consts.Tutorial.TextBox.Scale.Final;
                m_TextNarrative.OverallScale = m_spriteTextBox.Scale * Global.Consts.Tutorial.TextBox.Scale.Ratio;
                m_TextBoxAppearingPhase.Increment(fDeltaTime, Global.Consts.Tutorial.TextBox.FadeInDuration);
            }

            // Arrow
            if (m_NarratorAppearingPhase.Value >= Global.Consts.Tutorial.Arrow.StartPhase && m_battle.Tutorial != null)
            {
                // Arrows are switched on once the narrator reaches Arrow.StartPhase;
                // ShowStory(string) switches them off again.
                m_battle.Tutorial.MakeArrowsAppear = true;
            }
        }
    }

    public void HideStory()
    {
        // Nothing happens unless the story is both visible and hideable. Setting the show phase to
        // MAX ends any pop-in still running, so Update moves straight on to the wait phase.
        if (m_bVisible && m_bHideable)
        {
            m_bVisible = false;
            // The narrator stays on screen when HideNarrator is false.
            if (m_bHideNarrator)
            {
                m_spriteNarrator.Alpha = 0;
            }
            m_spriteTextBox.Alpha = 0;
            m_TextNarrative.SetAlpha(0);
            m_textContinue.Alpha = 0;
            m_ShowPhase.Value = Phase.MAX;
        }
    }

    /// <summary>
    /// Restores everything at once, including the prompt, with no pop-in and regardless of
    /// Hideable; the sprites must already exist.
    /// </summary>
    public void ShowStory()
    {
        m_bVisible = true;
        m_spriteNarrator.Alpha = 1;
        m_spriteTextBox.Alpha = 1;
        m_TextNarrative.SetAlpha(1);
        m_textContinue.Alpha = 1;
        m_ShowPhase.Value = Phase.MAX;
    }

    public void PauseStory()
    {
        if (m_bVisible)
        {
            m_spriteNarrator.Alpha = 0;
            m_spriteTextBox.Alpha = 0;
            m_TextNarrative.SetAlpha(0);
            // Only an exactly opaque prompt is remembered as shown. A prompt caught mid-flash
            // below 1 stays hidden after UnpauseStory until Update flashes it again.
            m_bPrevContinueVisible = m_textContinue.Alpha == 1 ? true : false;
        }
        // The prompt is hidden even when no story is visible.
        m_textContinue.Alpha = 0;
    }

    public void UnpauseStory()
    {
        if (m_bVisible)
        {
            m_spriteNarrator.Alpha = 1;
            m_spriteTextBox.Alpha = 1;
            m_TextNarrative.SetAlpha(1);
            m_textContinue.Alpha = m_bPrevContinueVisible ? 1 : 0;
        }
    }

    public void Skip()
    {
        // Both show and wait end at once by setting them to 1, but only for hideable stories.
        // Update's click handling calls this on the battle's story manager before hiding.
        if (m_bHideable)
        {
            m_ShowPhase.Value = 1;
            m_WaitPhase.Value = 1;
        }
    }

    protected void UpdateTextContinue(FixedPoint fDeltaTime)
    {
        if (m_bHideable)
        {
            // One flash cycle takes ContinueFlashDuration. sin(phase × π) rises from 0 to 1 at
            // mid-cycle and falls back, so the alpha swings from ContinueFlashMinAlpha up to 1 and
            // down again.
            m_flashPhase.IncrementCycled(fDeltaTime, Global.Consts.Tutorial.ContinueFlashDuration);
            FixedPoint fFlashValue = MathFixed.Sin(m_flashPhase.Value * MathFixed.PI);
            m_textContinue.Alpha = MathFixed.Lerp(Global.Consts.Tutorial.ContinueFlashMinAlpha, 1, fFlashValue);
        }
        else
        {
            m_textContinue.Alpha = 0;
        }
    }

    protected World m_world;
    protected Battle m_battle;
    protected TutorialElements m_elements;
    protected RelatedButtons m_relatedButtons;
    protected string m_text;
    protected int m_nRowCount;
    protected AngelFont m_font;
    protected Sprite2D m_spriteNarrator;
    protected Sprite2D m_spriteTextBox;
    /// <summary>
    /// Stories default to hideable, so they can be hidden and skipped unless a caller clears this.
    /// </summary>
    protected bool m_bHideable = true;
    protected InfoText m_TextNarrative;
    protected Text m_textContinue;
    protected FixedVector2 m_vTextBoxPos;
    /// <summary>
    /// These are set by the last ShowStory(string) and are already scaled by Stage.FixNoStretch.
    /// </summary>
    protected FixedVector2 m_vNarratorPos;
    protected FixedVector2 m_vCustomPos = FixedVector2.zero;
    protected FixedRect m_NarrativeArea = new FixedRect();
    protected ESide m_eSide;
    protected FixedPoint m_fTextRotation;
    protected bool m_bVisible;
    protected bool m_bHideNarrator = true;
    protected bool m_bSkipStory;
    protected bool m_bSkippable;
    protected bool m_bClickAttack, m_bClickDefend;
    protected bool m_bPurchaseButchery, m_bPurchaseKnights, m_bPurchasePaladins;
    protected bool m_bClickSpeedUpBtn, m_bClickNormalBtn, m_bClickTarget;
    /// <summary>
    /// m_bPreviousClick holds the last frame's click attempt for edge detection; m_bTapAttempt
    /// records a press that could not skip the story.
    /// </summary>
    protected bool m_bPreviousClick, m_bTapAttempt;

    // Phases related to showing, hiding, etc. of text box
    protected Phase m_NarratorAppearingPhase = new Phase();
    protected Phase m_TextBoxAppearingPhase = new Phase();
    protected Phase m_flashPhase = new Phase();
    /// <summary>
    /// Show and wait start at MAX, so a new manager sits idle: Update doesn't animate sprites that
    /// don't exist yet, and WaitPhase reads as finished.
    /// </summary>
    protected Phase m_ShowPhase = new Phase(Phase.MAX);
    protected Phase m_WaitPhase = new Phase(Phase.MAX);
    protected Phase m_IgnoreClicksPhase = new Phase();

    protected FixedPoint m_fShowDuration = 0f;
    protected FixedPoint m_fWaitDuration = 0f;
    protected ETutorialNarrator m_eNarrator = ETutorialNarrator.OrderSoldier;
    /// <summary>
    /// Records whether the prompt was fully opaque when PauseStory ran.
    /// </summary>
    protected bool m_bPrevContinueVisible;

    // SFX
    protected AudioClip m_sndPopUp;

    // Depth
    protected int m_nDepth;
}
