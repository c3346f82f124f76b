/*
 * Turns stylus, touch and mouse-wheel input into scrolling and zooming of a campaign map. The
 * scroll offset is kept in units divided by Stage.FixX/FixY, and GetScrollPosFix converts it back
 * to screen units. Update runs once per frame in this order: it refreshes the touch snapshots,
 * zooms around the input point, and then handles the drag. On the first frame of a press it
 * decides which group of related buttons owns the press and whether map dragging is locked. After
 * release, the velocity built up while dragging keeps scrolling the map in fixed time steps and
 * decays.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BattleMapInput
{
	/// <summary>
	/// True means the next frame with the stylus down starts a new press. Update sets it back to
	/// true whenever the stylus is up or the dimming phase is not at its minimum.
	/// </summary>
	protected bool							m_bInitScroll = true;
	protected CampaignMap					m_campaignMapStage;
	protected Stylus						m_stylus;
	protected Phase							m_dimmingPhase;
	/// <summary>
	/// While set, drag offsets and velocity updates are skipped until the press ends.
	/// </summary>
	protected bool							m_bMapDraggingLocked;
	/// <summary>
	/// Set when a press starts on a battle marker, while it is still undecided whether the press
	/// becomes a map drag or stays a click on the marker.
	/// </summary>
	protected bool							m_bTestForDraggingLock;
	/// <summary>
	/// Counts how long a marker press has stayed still. Reaching its maximum locks dragging, so the
	/// marker keeps the press.
	/// </summary>
	protected Phase							m_phaseWaitForClick = new Phase();
	protected FixedVector2					m_vScrollStartPos;
	protected FixedVector2					m_vPreviousStylusPos;
	/// <summary>
	/// Stored divided by FixX/FixY. ClampScrollPos keeps each axis at or below 0.
	/// </summary>
	protected FixedVector2					m_vScrollPos;
    protected FixedVector2					m_vAutoScrollSpeed = Vector2.zero;
    protected FixedVector2 					m_vStartingMapOffset = new FixedVector2(
												Global.Consts.Campaign.BattleMap.MapOffset.x * Stage.FixX, 
												Global.Consts.Campaign.BattleMap.MapOffset.y * Stage.FixY);
	/// <summary>
	/// Leftover time carried between frames so AutoScrollMap advances only in whole fixed steps.
	/// </summary>
	protected FixedPoint					m_fFixedUpdateTimeLeft = 0;
	/// <summary>
	/// Holds the previous frame's touches. Update compares its count with the current list to spot
	/// fingers being added or lifted.
	/// </summary>
	protected List<Vector2>					m_lastFrameTouchesList =    new List<Vector2>(2);		// Because we have 2 at max
	protected List<Vector2>					m_currentFrameTouchesList = new List<Vector2>(2);
	
	// Special buttons that handle click events
	protected RelatedButtons				m_currencyBoxButtons;
	protected RelatedButtons				m_battleMarkerButtons;
	protected RelatedButtons				m_campaignMapButtons;

    public BattleMapInput(CampaignMap campaignMapStage,
                          RelatedButtons currencyBoxButtons, RelatedButtons campaignMapButtons, RelatedButtons battleMarkerButtons,
                          Phase dimmingPhase, FixedVector2 vLastMarkerPos)
    {
        m_campaignMapStage = campaignMapStage;
        m_stylus = m_campaignMapStage.Game.Stylus;
        m_currencyBoxButtons = currencyBoxButtons;
        m_campaignMapButtons = campaignMapButtons;
        m_battleMarkerButtons = battleMarkerButtons;
        m_dimmingPhase = dimmingPhase;

        // Offset that brings the last marker to the screen centre: with ScreenWidth 800 and marker
        // x 1000 it is 400 - 1000 = -600. It is then divided by FixX/FixY to match the stored
        // units and clamped at zoom 1.
        FixedVector2 vScrollPosOffset = new FixedVector2(
            (FixedPoint)(Stage.ScreenWidth / 2) - vLastMarkerPos.x,
            (FixedPoint)(Stage.ScreenHeight / 2) - vLastMarkerPos.y);
        vScrollPosOffset.x /= Stage.FixX;
        vScrollPosOffset.y /= Stage.FixY;

        m_vScrollPos = ClampScrollPos(m_vScrollPos, vScrollPosOffset, 1);
    }
    
    public FixedVector2 GetScrollPosFix()
    {
        return new FixedVector2(m_vScrollPos.x * Stage.FixX, m_vScrollPos.y * Stage.FixY);
    }
    
    /// <summary>
    /// Copies the current snapshot into the last one, then rebuilds the current one from active
    /// touches only. The y axis is flipped so it grows downward: with a height of 480, a touch at y
    /// 0 becomes 479.
    /// </summary>
    protected void UpdateLastFrameTouches()
    {    
		m_lastFrameTouchesList.Clear();
		foreach (Vector2 touch in m_currentFrameTouchesList)
		{
			m_lastFrameTouchesList.Add(touch);
		}
		
		m_currentFrameTouchesList.Clear();
		foreach(Touch touch in Input.touches)
		{
			if (touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled)
			{
				m_currentFrameTouchesList.Add(new Vector2(touch.position.x, Stage.ScreenHeight - 1 - touch.position.y));
			}
		}
    }
    
    /// <summary>
    /// Adds the offset, then clamps each axis between -(map size * zoom) + 800 + 1 and 0. For
    /// example, Width 2000 at zoom 1 gives a floor of -1199, so -1500 becomes -1199 and a positive
    /// value becomes 0.
    /// </summary>
    protected FixedVector2 ClampScrollPos(FixedVector2 vPos, FixedVector2 vOffset, FixedPoint fZoom)
    {
        vPos.x = MathFixed.Clamp(
			         vPos.x + vOffset.x,
			         -Global.Consts.Campaign.BattleMap.Width * fZoom + 800 + 1, 0);
					 
        vPos.y = MathFixed.Clamp(
			         vPos.y + vOffset.y,
			         -Global.Consts.Campaign.BattleMap.Height * fZoom + 480 + 1, 0);
        
        return vPos;
    }

    //##################################################################################################################

    protected bool IsTakingInput(RelatedButtons relatedButtons)
    {
        // A press belongs to a group when CloseToAnyButton reports the stylus screen position as
        // near one of its buttons.
        Vector2 vStylusScreenPos = new Vector2(m_stylus.PosX, m_stylus.PosY);
        return relatedButtons.CloseToAnyButton(vStylusScreenPos);
    }

    //##################################################################################################################

    protected enum EAutoScrollSpeed
    {
        None,
        Slow,
        Fast,
    }

    /// <summary>
    /// Adds the frame time to the leftover, then runs one step per whole FixedUpdateStep. Each step
    /// moves the map by speed * step and multiplies the speed by 0.97 / (1 + |speed| /
    /// deceleration). With Slow (500), a speed of 500 is scaled by 0.485; with Fast (10000) it is
    /// scaled by about 0.92. With None it returns before adding time, so no leftover builds up
    /// while the stylus is held.
    /// </summary>
    protected void AutoScrollMap(FixedPoint fDeltaTime, FixedPoint fZoom, EAutoScrollSpeed eSpeed)
    {
        if (eSpeed == EAutoScrollSpeed.None) return;

        FixedPoint fsdStep = Global.Consts.Battle.Physics.FixedUpdateStep.Default;

        m_fFixedUpdateTimeLeft += fDeltaTime;

        while (m_fFixedUpdateTimeLeft >= fsdStep)
        {
            m_vScrollPos = ClampScrollPos(m_vScrollPos, m_vAutoScrollSpeed * fsdStep, fZoom);

            FixedPoint fDeceleration = (eSpeed == EAutoScrollSpeed.Fast) ? 10000 : 500;

            m_vAutoScrollSpeed *= 0.97f / (1 + m_vAutoScrollSpeed.Magnitude() / fDeceleration);

            m_fFixedUpdateTimeLeft -= fsdStep;
        }
    }
    
    /// <summary>
    /// Flags the group as clicked-and-missed and resets it. It then refreshes every button's
    /// surface so the reset shows in the same frame.
    /// </summary>
    protected void CleanDeactivateForThisClick(RelatedButtons relatedButtons)
    {
        relatedButtons.ClickAndMiss = true;
        relatedButtons.Reset();

        foreach (Button button in relatedButtons.List)
        {
            button.UpdateSurface();
        }
    }
    
    /// <summary>
    /// Subtracts the scroll in screen units and divides by zoom; GetMapToScreenPos below is its
    /// exact inverse.
    /// </summary>
    protected FixedVector2 GetScreenToMapPos(FixedVector2 vScreenPos, FixedPoint fZoom)
    {
        return (vScreenPos - GetScrollPosFix()) / fZoom;
    }
    
    protected FixedVector2 GetMapToScreenPos(FixedVector2 vMapPos, FixedPoint fZoom)
    {
        return vMapPos * fZoom + GetScrollPosFix();
    }
    
    //##################################################################################################################
    
    public void Update(FixedPoint fDeltaTime)
    {
        // Local copy of the zoom. It is replaced when zooming happens, so the drag clamp and the
        // momentum use the new zoom in the same frame.
        FixedPoint fZoom = m_campaignMapStage.Zoom;
		// Defaults
        Vector2 vStylusScreenPos = new Vector2(m_stylus.PosX, m_stylus.PosY);		
        FixedPoint fZoomFactor = 1.0f;
		
		UpdateLastFrameTouches();
		
        // Check if need to zoom in or out
        if (m_campaignMapStage.ZoomEnabled)
        {
            // The pinch factor is this frame's finger distance divided by last frame's, for
            // example 100 to 120 gives 1.2. It needs two touches in both frames, so the first
            // frame of a pinch leaves the factor at 1.
            if (m_currentFrameTouchesList.Count == 2)
            {
                if (m_lastFrameTouchesList.Count == 2)
                {
                    FixedPoint oldDistance = (m_lastFrameTouchesList[0] - m_lastFrameTouchesList[1]).magnitude;
                    FixedPoint newDistance = (m_currentFrameTouchesList[0] - m_currentFrameTouchesList[1]).magnitude;
                    
                    fZoomFactor = newDistance/oldDistance;
                }
                
                vStylusScreenPos = (m_currentFrameTouchesList[0] + m_currentFrameTouchesList[1])/2f;
            }
            else
            {	// Standalone version
                // Without two touches, the wheel axis is scaled by MouseWheelMult. A wheel value
                // of 0 gives a factor of exactly 1, so nothing zooms.
                FixedPoint fMouseWheel = Input.GetAxis("Mouse ScrollWheel");
                fZoomFactor = 1 + fMouseWheel * Global.Consts.Campaign.BattleMap.Zoom.MouseWheelMult;
            }
            
            // Keeps the map point under the pivot fixed. With FixX of 1, zooming from 1 to 2 at
            // pivot 400 with scroll 0: old map x is 400 and new map x is 200. The difference of
            // -200 times zoom 2 moves the scroll to -400, and (400 + 400) / 2 = 400 again. The
            // scroll is not clamped at this point.
            if (fZoomFactor != 1)
            {
                // Calculate Old Map position, and New Map position after zooming
                FixedVector2 vOldMapPos = GetScreenToMapPos(vStylusScreenPos, fZoom);

                fZoom = MathFixed.Clamp(m_campaignMapStage.Zoom * fZoomFactor, Global.Consts.Campaign.BattleMap.Zoom.Min, Global.Consts.Campaign.BattleMap.Zoom.Max);
                m_campaignMapStage.Zoom = fZoom;
                
                FixedVector2 vNewMapPos = GetScreenToMapPos(vStylusScreenPos, fZoom) - vOldMapPos;

                m_vScrollPos += new FixedVector2(vNewMapPos.x / Stage.FixX, vNewMapPos.y / Stage.FixY) * fZoom;
            }
        }

        // Check for dragging the map
        if (m_stylus.IsDown && m_dimmingPhase.IsAtMin())
        {
            FixedVector2 vScrollPosOffset = FixedVector2.zero;

            // The first frame of a press only records the start and picks the owner, so its offset
            // stays zero. Checks run in this order: currency box, campaign map buttons, then
            // battle markers, and the first match wins. The first two lock dragging at once, a
            // marker starts the drag-or-click test, and no match means a free drag.
            if (m_bInitScroll)
            {
                m_vScrollStartPos = vStylusScreenPos;
                m_bInitScroll = false;

                if (IsTakingInput(m_currencyBoxButtons))
                {
                    CleanDeactivateForThisClick(m_battleMarkerButtons);
                    CleanDeactivateForThisClick(m_campaignMapButtons);

                    m_bMapDraggingLocked = true;
                }
                else if (IsTakingInput(m_campaignMapButtons))
                {
                    CleanDeactivateForThisClick(m_currencyBoxButtons);
                    CleanDeactivateForThisClick(m_battleMarkerButtons);

                    m_bMapDraggingLocked = true;
                }
                else if (IsTakingInput(m_battleMarkerButtons))
                {
                    CleanDeactivateForThisClick(m_currencyBoxButtons);
                    CleanDeactivateForThisClick(m_campaignMapButtons);

                    m_bTestForDraggingLock = true;
                    m_phaseWaitForClick.Value = Phase.MIN;
                }
            }
            else
            {
				// The offset is skipped when the touch count changed since the last frame, because
				// the pivot jumps between a single touch and a midpoint. With a mouse both lists
				// are empty, so the counts match.
				if (m_lastFrameTouchesList.Count == m_currentFrameTouchesList.Count)
				{
                    vScrollPosOffset.x = (vStylusScreenPos.x - m_vPreviousStylusPos.x) / Stage.FixX;
                    vScrollPosOffset.y = (vStylusScreenPos.y - m_vPreviousStylusPos.y) / Stage.FixY;
				}

                // Moving past the activation distance, compared squared to avoid a square root,
                // turns the press into a drag and deactivates the markers. Staying within it for
                // WaitForClickTime locks dragging instead.
                if (m_bTestForDraggingLock)
                {
                    FixedVector2 vDragVector = vStylusScreenPos - m_vScrollStartPos;
                    FixedPoint fDistanceThreshold = Global.Consts.UI.Drag.ActivationDistance * Stage.FixX;

                    if (vDragVector.SqrMagnitude() > fDistanceThreshold * fDistanceThreshold)
                    {
                        m_bTestForDraggingLock = false;
                        CleanDeactivateForThisClick(m_battleMarkerButtons);
                    }
                    else
                    {
                        m_phaseWaitForClick.Increment(fDeltaTime, Global.Consts.UI.Drag.WaitForClickTime);

                        if (m_phaseWaitForClick.IsAtMax())
                        {
                            m_bTestForDraggingLock = false;
                            m_bMapDraggingLocked = true;
                        }
                    }
                }
            }

            if (!m_bMapDraggingLocked)
            {
                m_vScrollPos = ClampScrollPos(m_vScrollPos, vScrollPosOffset, fZoom);

                // The frame-time check avoids a division by zero. The velocity is 60% old and 40%
                // instantaneous: from 0, an offset of 10 over 0.02 gives 200.
                if (fDeltaTime > 0)
                {
                    m_vAutoScrollSpeed = m_vAutoScrollSpeed * 0.6f +
                        vScrollPosOffset / fDeltaTime * 0.4f;
                }
            }

            // Updated even while locked, so the next frame's offset is measured from this frame.
            m_vPreviousStylusPos = vStylusScreenPos;
        }
        else
        {
            m_bInitScroll = true;
            m_bMapDraggingLocked = false;
            m_bTestForDraggingLock = false;
        }

        // Handle momentum of the map when the stylus is not held down
        EAutoScrollSpeed eScrollSpeed = EAutoScrollSpeed.Fast;
        if (m_stylus.IsDown) eScrollSpeed = EAutoScrollSpeed.None;
        else if (m_bMapDraggingLocked || !m_dimmingPhase.IsAtMin()) eScrollSpeed = EAutoScrollSpeed.Slow;

        AutoScrollMap(fDeltaTime, fZoom, eScrollSpeed);
    }
}
