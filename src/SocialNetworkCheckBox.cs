/*
 * Shows a Facebook or Twitter tab with a tick box that slides out from the edge of a mission panel
 * and follows it. ShowAfterDelay restores the last saved tick state for that network, restarts
 * both phases and makes the button clickable. Each Update advances the delay phase. Once that
 * phase is at its maximum, Update advances the slide-in phase over 0.40 and then repositions the
 * sprites. Toggling the box writes the new state to the shared game state.
 */
using System;

public class SocialNetworkCheckBox
{

    public enum ESocialNetwork { Facebook, Twitter };

    protected Game        m_game;
    protected bool        m_bFacebook;

    protected Panel       m_missionPanel;
    protected FixedVector2  m_vEdgeOffset;
    protected FixedVector2  m_vVisibleOffset;
    protected FixedVector2  m_vHiddenOffset;
    protected FixedVector2  m_vCheckBoxOffset;

    protected Sprite2D    m_spriteBackground;
    protected Sprite2D    m_spriteCheckBox;
    protected Button      m_btnCheck;

    protected Phase       m_phaseInitialDelay    = new Phase();
    /// <summary>
    /// This stays the delay phase's duration until ShowAfterDelay sets a real delay.
    /// </summary>
    protected FixedPoint  m_fInitialDelay        = FixedPoint.MaxValue;
    
    protected Phase       m_phaseVisibility      = new Phase();
    /// <summary>
    /// Because this starts true and the setter acts only on a change, a constructor value of true
    /// leaves the button's alpha untouched. Only false changes it.
    /// </summary>
    protected bool        m_bChecked             = true;

    public SocialNetworkCheckBox(Game game, World world, Panel missionPanel, FastTexture[] texVirality, FastTexture texDiamonds, AngelFont fontSmall, ESocialNetwork eSocialNetwork, FixedVector2 vEdgeOffset, bool bChecked, int nDepth)
    {
        m_game = game;
        m_bFacebook = (eSocialNetwork == ESocialNetwork.Facebook);

        m_spriteBackground = world.Sprites.Create();
        m_spriteBackground.Texture = texVirality[(m_bFacebook ? 0 : 1)];
        m_spriteBackground.ResizeToTextureFixNoStretch();
        m_spriteBackground.Depth = nDepth;

        m_spriteCheckBox = world.Sprites.Create();
        m_spriteCheckBox.Texture = texVirality[2];
        m_spriteCheckBox.ResizeToTextureFixNoStretch();
        m_spriteCheckBox.Depth = nDepth + 1;

        m_btnCheck = ButtonFactory.CreateMainMenuButton(m_spriteCheckBox);
        m_btnCheck.OnClickEvent += new EventHandler(OnCheckBoxToggle);
        m_btnCheck.LargerSensitivityArea = 3.3f;
        m_btnCheck.SetScaleForAllStates(1.00f);
        // The button stays unclickable until ShowAfterDelay is called.
        m_btnCheck.Active = false;

        missionPanel.RelatedButtons.Add(m_btnCheck);

        m_missionPanel = missionPanel;
        m_vEdgeOffset = vEdgeOffset;
        // The visible tab is shifted 0.3 widths one way and the hidden tab 0.6 widths the other.
        // With a width of 100, the tab slides from +60 to -30.
        m_vVisibleOffset = new FixedVector2(m_spriteBackground.Width * -0.3f,
                                       0);
        m_vHiddenOffset = new FixedVector2(m_spriteBackground.Width * 0.6f,
                                      0);

        m_vCheckBoxOffset = (m_bFacebook ? new FixedVector2(m_spriteBackground.Width * -0.275f,
                                                       m_spriteBackground.Height * -0.20f)
                                    : new FixedVector2(m_spriteBackground.Width * -0.275f,
                                                       m_spriteBackground.Height * -0.23f));

        Checked = bChecked;

        // Places the sprites at once rather than waiting for the first frame's update.
        Update(0.0f);
    }

    public Phase PhaseVisibility
    {
        get { return m_phaseVisibility; }
    }

    public bool Checked
    {
        get { return m_bChecked; }
        set
        {
            if (m_bChecked != value)
            {
                m_bChecked = value;
                // Alpha 1 shows the tick and alpha 0 hides it.
                m_btnCheck.SetAlphaForAllStates(m_bChecked ? 1 : 0);
            }
        }
    }

    protected void OnCheckBoxToggle(object sender, EventArgs e)
    {
        Checked = !m_bChecked;

        if (m_bFacebook)
        {
            m_game.SharedState.LastFacebookBoxChecked = Checked;
        }
        else
        {
            m_game.SharedState.LastTwitterBoxChecked = Checked;
        }

        // Any manual toggle, on either network, sets this flag to false.
        m_game.SharedState.ShowShareWithFriends = false;
    }

    public void ShowAfterDelay(FixedPoint fInitialDelay)
    {
        Checked = (m_bFacebook ? m_game.SharedState.LastFacebookBoxChecked : m_game.SharedState.LastTwitterBoxChecked);
        m_fInitialDelay = fInitialDelay;
        m_phaseInitialDelay.Value = 0.0f;
        m_phaseVisibility.Value = 0.0f;
        m_btnCheck.Active = true;
    }

    protected void UpdatePositions()
    {
        // Eased progress. At Value 0 the sine term is 0, so the tab sits at the hidden offset. At
        // Value 1, sin(PI) is 0, so progress is exactly 1 and the tab is fully out. In between,
        // the sine term weighted by InvValue moves the tab away from a plain linear slide.
        FixedPoint fPhase = m_phaseVisibility.Value + m_phaseVisibility.InvValue * MathFixed.Sin(MathFixed.PI * (m_phaseVisibility.Value * m_phaseVisibility.Value));
        FixedVector2 vOffset = m_vHiddenOffset + (m_vVisibleOffset - m_vHiddenOffset) * fPhase;
        // The position is rebuilt from the panel's centre on every call, so the tab tracks a
        // moving panel.
        m_spriteBackground.CenterPos = m_missionPanel.CenterPos + m_vEdgeOffset + vOffset;
        m_btnCheck.SetPositionForAllStates(m_spriteBackground.CenterPos + m_vCheckBoxOffset);
        m_btnCheck.UpdateSurface();
    }

    public void Update(FixedPoint fDeltaTime)
    {
        m_phaseInitialDelay.Increment(fDeltaTime, m_fInitialDelay);

        if (m_phaseInitialDelay.IsAtMax())
        {
            m_phaseVisibility.Increment(fDeltaTime, 0.40f);
        }

        UpdatePositions();
    }
}
