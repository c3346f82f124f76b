/*
 * Turns stylus input into horizontal paging of an achievements panel that sits between a left and
 * a right neighbour panel. Update runs each frame and drives a small state machine held in
 * m_eStylusDownReason. A press starts as DragOrSelect and becomes Drag once it moves past an
 * activation distance. On release, a drag snaps to the previous or next group, and a tap near the
 * navigation dots enters ShopNavigation, which scrolls one group each time the center panel's
 * visibility phase reaches max until the tapped group is shown. Each scroll sets up all three
 * panels again around the new center group, records that group in the shared state for the current
 * side, and restarts the center panel's visibility phase from a custom position.
 */
using System;
using UnityEngine;

public class AchievementsInput
{
    /// <summary>
    /// Gesture state kept between frames: DragOrSelect means pressed but not yet moved far, Drag
    /// means the panel follows the stylus, and ShopNavigation means stepping toward a tapped dot,
    /// which can continue after release.
    /// </summary>
    public enum EStylusDownReason
    {
        None,
        DragOrSelect,
        Drag,
        OutsidePanel,
        ShopNavigation,

        MAX
    }


    // MEMBERS -------------------------------------------------------------

    protected AchievementsPanel m_achievementsPanel = null;
    protected Stylus m_stylus = null;

    protected EStylusDownReason m_eStylusDownReason = EStylusDownReason.None;
    /// <summary>
    /// Press position recorded on the first down frame; both the drag threshold and the snap
    /// decision measure from it.
    /// </summary>
    protected Vector2 m_vStylusDownScreenPos = Vector2.zero;
    protected Vector2 m_vLastStylusScreenPos = Vector2.zero;
    protected bool m_bPrevStylusState = false;
    /// <summary>
    /// Panel center X captured when the drag starts, so the panel moves by the stylus offset from
    /// that point.
    /// </summary>
    protected FixedPoint m_fOriginalPanelPosX = FixedPoint.Zero;

    protected AchievementsPanel m_leftAchievementsPanel = null;
    protected AchievementsPanel m_rightAchievementsPanel = null;


    // PROPERTIES ----------------------------------------------------------

    public Stylus Stylus
    {
        get{ return m_stylus;  }
        set{ m_stylus = value; }
    }

    public EStylusDownReason StylusDownReason { get { return m_eStylusDownReason; } }

    // SHOP NAVIGATION
    public AchievementsPanel LeftAchievementsPanel  { get { return m_leftAchievementsPanel;  } }
    public AchievementsPanel RightAchievementsPanel { get { return m_rightAchievementsPanel; } }


    // INIT ----------------------------------------------------------------

    public AchievementsInput(AchievementsPanel achievementsPanel,
        AchievementsPanel leftAchievementsPanel, AchievementsPanel rightAchievementsPanel,
        Stylus stylus)
    {
        m_achievementsPanel = achievementsPanel;

        // SHOP NAVIGATION
        m_leftAchievementsPanel = leftAchievementsPanel;
        m_rightAchievementsPanel = rightAchievementsPanel;

        m_stylus = stylus;
    }


    // EDIT ----------------------------------------------------------------

    public void Update(FixedPoint fDeltaTime)
    {
        Vector2 vCurrentStylusScreenPos = new Vector2((float)m_stylus.PosX, (float)m_stylus.PosY);
        if (m_stylus.IsDown)
        {
            // On the first down frame this still measures from the previous press, but the result
            // is only read in the DragOrSelect branch, after the new press point has been stored.
            Vector2 vTotalDeltaTouch =
                vCurrentStylusScreenPos - m_vStylusDownScreenPos;

            FixedPoint fTotalDeltaDistance = (FixedPoint)vTotalDeltaTouch.magnitude;

            // Scaled by Stage.FixX so the threshold follows the stage scale rather than raw
            // pixels.
            FixedPoint fActivationDistance =
                Global.Consts.UI.Drag.ActivationDistance
                    * Stage.FixX;

            bool bCloseToStylusDownPos = fTotalDeltaDistance < fActivationDistance;

            if (m_eStylusDownReason == EStylusDownReason.None)
            {
                m_vStylusDownScreenPos.x = m_stylus.PosX;
                m_vStylusDownScreenPos.y = m_stylus.PosY;

                m_eStylusDownReason = EStylusDownReason.DragOrSelect;
            }
            else if (m_eStylusDownReason == EStylusDownReason.DragOrSelect)
            {
                // Only movement beyond the activation distance turns the press into a drag; a
                // release before that is handled as a tap.
                if (!bCloseToStylusDownPos)
                {
                    m_fOriginalPanelPosX = m_achievementsPanel.CenterPos.x;

                    m_eStylusDownReason = EStylusDownReason.Drag;
                }
            }
            else if (m_eStylusDownReason == EStylusDownReason.Drag)
            {
                // Only X follows the stylus. For example, an original X of 400, a press at 300 and
                // a current X of 260 give a panel X of 360.
                m_achievementsPanel.VisiblePanelPos = new FixedVector2(m_fOriginalPanelPosX +
                    (FixedPoint)vCurrentStylusScreenPos.x - (FixedPoint)m_vStylusDownScreenPos.x,
                    m_achievementsPanel.VisiblePanelPos.y);
            }
            else if (m_eStylusDownReason == EStylusDownReason.ShopNavigation)
            {
                // Called with the current position before TappedGroupIndex is read below; its
                // return value is not used here.
                m_achievementsPanel.Navigation.IsCloseToDots((FixedVector2)vCurrentStylusScreenPos);
                int nCurrentGroupIndex = Achievement.GetGroupIndex(m_achievementsPanel.SelectedGroup);
                if (nCurrentGroupIndex != m_achievementsPanel.Navigation.TappedGroupIndex &&
                    m_achievementsPanel.VisibilityPhase.IsAtMax())
                {
                    // Jumps of two or more groups use the fast show duration. For example, current
                    // 1 and tapped 4 differ by 3, so the jump is fast.
                    bool bFast = Math.Abs(nCurrentGroupIndex - m_achievementsPanel.Navigation.TappedGroupIndex) >= 2;
                    m_achievementsPanel.ShowPanelDuration = bFast ? Global.Consts.Campaign.Panel.ShowDurationFast : Global.Consts.Campaign.Panel.ShowDurationNormal;

                    // A current index below the tapped index calls ScrollShopRight, which centers
                    // the next group; otherwise ScrollShopLeft centers the previous one.
                    if (nCurrentGroupIndex < m_achievementsPanel.Navigation.TappedGroupIndex)
                    {
                        // Slide left
                        ScrollShopRight();
                    }
                    else
                    {
                        // Slide right
                        ScrollShopLeft();
                    }
                }
            }

            m_vLastStylusScreenPos.x = m_stylus.PosX;
            m_vLastStylusScreenPos.y = m_stylus.PosY;
        }
        else
        {
            // The stylus is not down anymore

            if (m_eStylusDownReason == EStylusDownReason.DragOrSelect)
            {
                // This is a tap release: near the dots it starts dot navigation, anywhere else it
                // ends the gesture.
                if (m_achievementsPanel.Navigation.IsCloseToDots((FixedVector2)vCurrentStylusScreenPos))
                {
                    m_eStylusDownReason = EStylusDownReason.ShopNavigation;
                }
                else
                {
                    m_eStylusDownReason = EStylusDownReason.None;
                }
            }
            else if (m_eStylusDownReason == EStylusDownReason.Drag)
            {
                // Snap threshold of 25 scaled units. With FixX at 1, a release 30 units left of
                // the press gives -30 < -25, so it calls ScrollShopRight.
                FixedPoint fSnapToNextDelta =
                25 *
                    Stage.FixX;

                FixedPoint fTotalDeltaX =
                        (FixedPoint)(vCurrentStylusScreenPos.x - m_vStylusDownScreenPos.x);

                // SHOP NAVIGATION 
                if (fTotalDeltaX < -fSnapToNextDelta)
                {
                    // Slide right
                    ScrollShopRight();
                }
                else if (fTotalDeltaX > fSnapToNextDelta)
                {
                    // Slide left
                    ScrollShopLeft();
                }
                else
                {
                    // Within the threshold the group stays the same, and the dragged position
                    // becomes the custom start position so the panel returns to center from where
                    // it was released.
                    m_achievementsPanel.OffscreenState = Panel.EOffscreenState.CustomPos;
                    m_achievementsPanel.CustomPanelPos = m_achievementsPanel.VisiblePanelPos;
                }

                // Every drag outcome restores the original center as the visible target and resets
                // the phase to MIN, restarting the show transition.
                m_achievementsPanel.VisiblePanelPos = m_achievementsPanel.GetOriginalCenterPos();
                m_achievementsPanel.VisibilityPhase.Value = Phase.MIN;

                m_eStylusDownReason = EStylusDownReason.None;
            }
            else if(m_eStylusDownReason == EStylusDownReason.ShopNavigation)
            {
                // The same stepping continues while the stylus is up, so one tap can walk across
                // several groups over later updates.
                int nCurrentGroupIndex = Achievement.GetGroupIndex(m_achievementsPanel.SelectedGroup);
                if (nCurrentGroupIndex != m_achievementsPanel.Navigation.TappedGroupIndex)
                {
                    bool bFast = Math.Abs(nCurrentGroupIndex - m_achievementsPanel.Navigation.TappedGroupIndex) >= 2;
                        
                    if (m_achievementsPanel.VisibilityPhase.IsAtMax())
                    {
                        // Set a shorter duration for long distance jumps
                        m_achievementsPanel.ShowPanelDuration = bFast ? Global.Consts.Campaign.Panel.ShowDurationFast : Global.Consts.Campaign.Panel.ShowDurationNormal;

                        if (nCurrentGroupIndex < m_achievementsPanel.Navigation.TappedGroupIndex)
                        {
                            // Slide left
                            ScrollShopRight();
                        }
                        else
                        {
                            // Slide right
                            ScrollShopLeft();
                        }
                    }

                    // SelectedGroup is read again after a possible scroll; navigation ends only
                    // once the tapped group is centered, and the normal duration is restored then.
                    if (Achievement.GetGroupIndex(m_achievementsPanel.SelectedGroup) == m_achievementsPanel.Navigation.TappedGroupIndex)
                    {
                        m_eStylusDownReason = EStylusDownReason.None;
                        m_achievementsPanel.ShowPanelDuration = Global.Consts.Campaign.Panel.ShowDurationNormal;
                    }
                }
                else
                {
                    // A tap on the dot of the group already shown replays the show transition from
                    // the panel's current center.
                    m_achievementsPanel.OffscreenState = Panel.EOffscreenState.CustomPos;
                    m_achievementsPanel.CustomPanelPos = m_achievementsPanel.CenterPos;
                    m_achievementsPanel.VisiblePanelPos = m_achievementsPanel.GetOriginalCenterPos();
                    m_achievementsPanel.VisibilityPhase.Value = Phase.MIN;

                    m_eStylusDownReason = EStylusDownReason.None;
                    m_achievementsPanel.ShowPanelDuration = Global.Consts.Campaign.Panel.ShowDurationNormal;
                }
            }
            else
            {
                // Any other state clears to None on release.
                m_eStylusDownReason = EStylusDownReason.None;
            }
        }
    }

    /// <summary>
    /// Sets up the left panel with the previous group and the right panel with the next group
    /// around the new center, then stores the center group under the side that is active in the
    /// shared state.
    /// </summary>
    protected void ResetupPanels(EAchievmentGroup eCenterGroup)
    {
        LeftAchievementsPanel.Resetup(Achievement.GetPrevAchievementsGroup(eCenterGroup));
        m_achievementsPanel.Resetup(eCenterGroup);
        RightAchievementsPanel.Resetup(Achievement.GetNextAchievementsGroup(eCenterGroup));

        SharedState state = m_achievementsPanel.Game.SharedState;
        {
            // Order and Chaos each keep their own current group, so switching sides does not
            // overwrite the other side's group.
            if (state.Side == ESide.Order)
            {
                state.CurrentOrderAchievementsGroup = eCenterGroup;
            }
            else
            {
                state.CurrentChaosAchievementsGroup = eCenterGroup;
            }
        }
    }

    /// <summary>
    /// Centers the previous group. The center panel starts from the left panel's center, which is
    /// read after the setup, so the transition begins from the left.
    /// </summary>
    protected void ScrollShopLeft()
    {
        ResetupPanels(Achievement.GetPrevAchievementsGroup(m_achievementsPanel.SelectedGroup));
        m_achievementsPanel.OffscreenState = Panel.EOffscreenState.CustomPos;
        m_achievementsPanel.CustomPanelPos = LeftAchievementsPanel.CenterPos;
        m_achievementsPanel.VisibilityPhase.Value = Phase.MIN;
    }

    /// <summary>
    /// Mirrors ScrollShopLeft: centers the next group and starts the transition from the right
    /// panel's center.
    /// </summary>
    protected void ScrollShopRight()
    {
        ResetupPanels(Achievement.GetNextAchievementsGroup(m_achievementsPanel.SelectedGroup));
        m_achievementsPanel.OffscreenState = Panel.EOffscreenState.CustomPos;
        m_achievementsPanel.CustomPanelPos = RightAchievementsPanel.CenterPos;
        m_achievementsPanel.VisibilityPhase.Value = Phase.MIN;
    }
}
