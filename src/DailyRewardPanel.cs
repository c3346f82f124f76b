/*
 * Builds a daily-reward panel with one marker per reward day, a character picture, a line showing
 * today's reward and one confirmation button. The constructor creates all sprites and texts in the
 * game world and hooks the button group to the stage's update event. It hides the inherited close
 * button by zeroing its alpha and starts the panel at HiddenPanelPos. Update recomputes every
 * child position from the panel's current CenterPos on each call, so the children follow wherever
 * the base class moves the panel. The completed-day count decides which markers show a reward
 * amount and which currency and amount appear as today's reward.
 */
using System;
using System.Collections.Generic;

public class DailyRewardPanel : Panel
{
    protected Game             m_game;
    protected World            m_world;
    protected RelatedButtons m_dailyRewardButtons;
    protected DailyRewardPanelElements m_dailyRewardElements;
    protected CommonElements   m_commonElements;

    protected Button m_btnGreat;
    protected Sprite2D m_spriteGirl;
    protected Sprite2D m_spriteReward;
    protected Text m_textTodaysReward;
    protected Text m_textRewardValue;
    protected int m_nCompletedDays;

    protected List<DayMarker> m_dayMarkers = new List<DayMarker>();
    /// <summary>
    /// Set once in the constructor from the player's side and applied to the picture's X position
    /// in every Update.
    /// </summary>
    protected FixedPoint m_vSpriteGirlOffsetX = 0;

    /// <summary>
    /// One day's marker sprite, day label and optional reward text; it stores only its day index
    /// and lays itself out from the panel centre passed to Update.
    /// </summary>
    public class DayMarker
    {
        protected Sprite2D m_spriteDayMarker;
        protected Text m_textDayMarker;
        protected Text m_textDayReward;
        protected int m_nDay;

        /// <summary>
        /// For completed days no reward text is created, so m_textDayReward stays null, and Update
        /// checks for that.
        /// </summary>
        public DayMarker(World world, Texts texts, FastTexture m_texDayMarker, AngelFont font, int nDepth, int nDay, int nRewardValue, bool bCompleted)
        {
            m_nDay = nDay;

            m_spriteDayMarker = world.Sprites.Create();
            m_spriteDayMarker.Texture = m_texDayMarker;
            m_spriteDayMarker.ResizeToTextureFixNoStretch();
            m_spriteDayMarker.Depth = nDepth + 2;

            m_textDayMarker = world.Texts.Create();
            m_textDayMarker.Font = font;
            // Localization key built from the one-based day number; e.g. day index 0 looks up
            // "Day1".
            m_textDayMarker.Value = texts.GetText("Day" + (nDay + 1));
            m_textDayMarker.ResizeToFitTextFixNoStretch();
            m_textDayMarker.Depth = nDepth + 2;
            m_textDayMarker.Scale = 0.85f;
            m_textDayMarker.Colour = Global.Consts.UI.FontColour.OrderMoney;
            // Caps the label at 90 units scaled by Stage.FixX, so long translated labels cannot
            // exceed the marker spacing.
            m_textDayMarker.Width = MathFixed.Min(m_textDayMarker.Width, 90 * Stage.FixX);

            if (!bCompleted)
            {
                m_textDayReward = world.Texts.Create();
                m_textDayReward.Font = font;
                m_textDayReward.Value = nRewardValue.ToString();
                m_textDayReward.ResizeToFitTextFixNoStretch();
                m_textDayReward.Depth = nDepth + 3;
                // Days at or beyond DiamondsDayNum get a larger number in the diamond colour;
                // earlier days use the gold colour.
                m_textDayReward.Scale = nDay >= Global.Consts.DailyRewards.DiamondsDayNum ? 1.4f : 0.85f;
                m_textDayReward.Colour = nDay >= Global.Consts.DailyRewards.DiamondsDayNum ? Global.Consts.UI.FontColour.OrderDiamondsCurrency : Global.Consts.UI.FontColour.OrderGoldCurrency;
            }
        }

        public void Update(FixedVector2 vPanelCenter)
        {
            // Markers sit 95 units apart, starting at -180; e.g. day index 2 lands at -180 + 190 =
            // 10, all scaled by FixNoStretch.
            m_spriteDayMarker.CenterPos = vPanelCenter + new FixedVector2(-180 + 95 * m_nDay, -40) * Stage.FixNoStretch;
            m_textDayMarker.CenterPos = m_spriteDayMarker.CenterPos + new FixedVector2(-10, -65) * Stage.FixNoStretch;

            if (m_textDayReward != null)
            {
                if (m_nDay >= Global.Consts.DailyRewards.DiamondsDayNum)
                    m_textDayReward.CenterPos = m_spriteDayMarker.CenterPos + new FixedVector2(0, 35) * Stage.FixNoStretch;
                else
                    m_textDayReward.CenterPos = m_spriteDayMarker.CenterPos + new FixedVector2(-5, 40) * Stage.FixNoStretch;
            }
        }
    }


    public DailyRewardPanel(Stage stage, CommonElements commonElements, DailyRewardPanelElements dailyRewardElements, int nDepth, int nCompletedDays) :
        base(stage, commonElements, 600 * Stage.FixNoStretch, 270 * Stage.FixNoStretch, stage.Game.SharedState.Texts.GetText("DailyRewards"), commonElements.m_texBtnX, nDepth)
    {
        m_game = stage.Game;
        m_world = m_game.World;
        m_dailyRewardElements = dailyRewardElements;
        m_commonElements = commonElements;
        m_nCompletedDays = nCompletedDays;

        // Clicks reset the whole group through ResetRelatedButtons, and the stage's update event
        // drives the group's Update each frame.
        m_dailyRewardButtons      = new RelatedButtons(m_game.Stylus, m_game.SoundPlayer);
        m_dailyRewardButtons.OnClickEvent += ResetRelatedButtons;
        stage.UpdateEvent += m_dailyRewardButtons.Update;

        // Completed days all reuse marker texture 0 and reward 0, while pending days use their own
        // texture index and their GetDailyRewardSum value, so m_texDayMarkers needs an entry for
        // every pending index below DayCount.
        for(int i = 0; i < Global.Consts.DailyRewards.DayCount; i++)
        {
            DayMarker dayMarker;
            if (i < nCompletedDays)
                dayMarker = new DayMarker(m_world, stage.Game.SharedState.Texts, m_dailyRewardElements.m_texDayMarkers[0], commonElements.FontSmall, nDepth, i, 0, true);
            else
                dayMarker = new DayMarker(m_world, stage.Game.SharedState.Texts, m_dailyRewardElements.m_texDayMarkers[i], commonElements.FontSmall, nDepth, i, CampaignMap.GetDailyRewardSum(i), false);
            
            m_dayMarkers.Add(dayMarker);
        }

        m_spriteGirl = m_world.Sprites.Create();
        m_spriteGirl.Texture = m_dailyRewardElements.m_texRewardGirl;
        m_spriteGirl.ResizeToTextureFixNoStretch();
        m_spriteGirl.Depth = nDepth + 3;
        // The horizontal offset differs by side.
        m_vSpriteGirlOffsetX = m_game.SharedState.Side == ESide.Order? -215 * Stage.FixNoStretch : -190 * Stage.FixNoStretch;

        m_spriteReward = m_world.Sprites.Create();
        // Strict '>' on the count matches '>=' on the zero-based day index; e.g. with
        // DiamondsDayNum 5, six completed days means today is index 5, which picks texture 0 to
        // match the diamond-coloured markers.
        m_spriteReward.Texture = m_commonElements.m_texCurrency[nCompletedDays > Global.Consts.DailyRewards.DiamondsDayNum ? 0 : 1];
        m_spriteReward.ResizeToTextureFixNoStretch();
        m_spriteReward.Depth = nDepth + 2;
        m_spriteReward.Scale = 0.4f;

        m_textTodaysReward = m_world.Texts.Create();
        m_textTodaysReward.Font = commonElements.FontSmall;
        m_textTodaysReward.Value = stage.Game.SharedState.Texts.GetText("TodaysReward");
        m_textTodaysReward.ResizeToFitTextFixNoStretch();
        m_textTodaysReward.Depth = nDepth + 2;
        m_textTodaysReward.Scale = 0.8f;
        m_textTodaysReward.Colour = Global.Consts.UI.FontColour.OrderMoney;

        m_textRewardValue = m_world.Texts.Create();
        m_textRewardValue.Font = commonElements.FontSmall;
        // Shows the sum for the most recently completed day index; e.g. 3 completed days shows
        // GetDailyRewardSum(2).
        m_textRewardValue.Value = CampaignMap.GetDailyRewardSum(nCompletedDays - 1).ToString();
        m_textRewardValue.ResizeToFitTextFixNoStretch();
        m_textRewardValue.Depth = nDepth + 2;
        m_textRewardValue.Scale = 0.8f;
        m_textRewardValue.Colour = Global.Consts.UI.FontColour.OrderMoney;

        // Create labeled button for closing panel
        DualSpriteWithText btnGreat = new DualSpriteWithText(m_world, m_commonElements.m_texBtnGreat, new FastTexture[] { m_commonElements.m_texBtnEmpty[0] }, 
                                                    commonElements.FontMain, m_game.SharedState.Side);

        btnGreat.TextValue = m_game.SharedState.Texts.GetText("Great");
        btnGreat.TextScaleMult = 0.5f;
        btnGreat.Depth = nDepth + 3;
        btnGreat.TextOffset = new FixedVector2(0, 3);

        m_btnGreat = ButtonFactory.CreateMainMenuButton(btnGreat);
        m_dailyRewardButtons.Add(m_btnGreat);
       
        // Hide the standard close button
        BtnClose.SetAlphaForAllStates(0);

        // Hidden position is half a screen width past the right edge; the visible position is
        // horizontally centred.
        HiddenPanelPos = new FixedVector2(Stage.ScreenWidth * 1.5f, 260 * Stage.FixY);
        VisiblePanelPos = new FixedVector2(Stage.ScreenWidth / 2, 270 * Stage.FixY);
        CenterPos = HiddenPanelPos;
        // Lays out all children immediately, so nothing sits at its default position before the
        // first frame.
        Update(0);
    } // end DailyRewardPanel()

    public World World
    {
        get { return m_world; }
    }

    public RelatedButtons DailyRewardButtons
    {
        get { return m_dailyRewardButtons; }
    }


    public override bool Visible
    {
        get { return base.Visible; }
        set
        {
            base.Visible = value;
            // Reads base.Visible back instead of using value, so button input follows whatever
            // visibility the base class actually kept.
            m_dailyRewardButtons.Active = base.Visible;
        }
    }


    public Button BtnGreat
    {
        get { return m_btnGreat; }
    }

    public int CompletedDays
    {
        get { return m_nCompletedDays; }
    }


    protected void ResetRelatedButtons(object sender, EventArgs e)
    {
        m_dailyRewardButtons.Reset();
    }


    /// <summary> Update daily reward panel. Call periodically! </summary>
    public override void Update(FixedPoint fDeltaTime)
    {
        base.Update(fDeltaTime);

        m_spriteGirl.CenterPos = CenterPos + new FixedVector2(m_vSpriteGirlOffsetX, 50 * Stage.FixNoStretch);

        foreach(DayMarker dayMarker in m_dayMarkers)
        {
            dayMarker.Update(CenterPos);
        }

        // Half the scaled width keeps the text's left edge fixed at -120; e.g. width 100 at scale
        // 0.8 puts the centre at -120 + 40 = -80.
        FixedPoint fTodaysRewardHalfWidth = m_textTodaysReward.Width * m_textTodaysReward.Scale / 2;
        m_textTodaysReward.CenterPos = CenterPos + new FixedVector2(-120 * Stage.FixNoStretch + fTodaysRewardHalfWidth, 40 * Stage.FixNoStretch);
        // Places the currency sprite 23 units past the text's right edge; the amount then starts
        // 20 units right of the sprite centre by adding its own scaled half-width.
        m_spriteReward.CenterPos = m_textTodaysReward.CenterPos + new FixedVector2(23 * Stage.FixNoStretch + fTodaysRewardHalfWidth, -5 * Stage.FixNoStretch);
        m_textRewardValue.CenterPos = m_spriteReward.CenterPos + new FixedVector2(20 * Stage.FixNoStretch + m_textRewardValue.Width * m_textRewardValue.Scale / 2, 5 * Stage.FixNoStretch);

       // Update button states and position
        m_btnGreat.SetPositionForAllStates(CenterPos + new FixedVector2(50 * Stage.FixNoStretch, 110 * Stage.FixNoStretch));
        // Runs after repositioning on every call, so the button's surface matches its new
        // position.
        m_btnGreat.UpdateSurface();
    } // end Update()

} // end DailyRewardPanel
