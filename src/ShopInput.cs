/*
 * Turns stylus input into shop carousel actions. Three Shop panels work together: the main shop
 * shows the selected item, and LeftShop and RightShop show its neighbours in a fixed, wrapping
 * list of nine items chosen by side. Update is a state machine driven by m_eStylusDownReason. A
 * press is classed as a UI touch or a possible drag or selection, and moving far enough turns it
 * into a drag of the main panel. The release then selects a stat or picture, scrolls one step, or
 * starts dot navigation that scrolls one step per frame until the tapped item shows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ShopInput {
    /// <summary>
    /// Size of a rectangle centered on m_centerPos. Selection events fire only when the release
    /// point lies strictly inside it.
    /// </summary>
    public float m_widthCanGetEvent;
    public float m_heightCanGetEvent;

    protected Shop m_shop;
    protected Stylus m_stylus;

    public enum EStylusDownReason {
        None,
        InteractWithUI,
        DragOrSelect,
        Drag,
        OutsidePanel,
        ShopNavigation,
        MAX,
    }
    /// <summary>
    /// Kept across frames: it is set on the first frame the stylus is down and read on later
    /// frames, including frames after release.
    /// </summary>
    protected EStylusDownReason m_eStylusDownReason;
    protected bool m_bPrevStylusState;
    public UnityEngine.Vector2 m_centerPos = UnityEngine.Vector2.zero;
    protected UnityEngine.Vector2 m_vStylusDownScreenPos = UnityEngine.Vector2.zero;
    protected UnityEngine.Vector2 m_vLastStylusScreenPos = UnityEngine.Vector2.zero;
    /// <summary>
    /// Main panel x at the moment a drag starts; the drag offsets it by the stylus movement.
    /// </summary>
    protected FixedPoint m_fOriginalPanelPosX;
    protected Shop m_leftShop;
    protected Shop m_rightShop;
    protected EventHandler m_selectItemChangeHandle;
    protected EventHandler m_leftScrollEventHandle;
    protected EventHandler m_rightScrollEventHandle;
    protected EMarketplaceItem[] m_allItemsArray;

    public ShopInput(Shop shop, Stylus stylus, ESide eSide) {
        m_shop = shop;
        m_stylus = stylus;
        // These arrays set the carousel order. Indices from GetIndexOfItem are compared with the
        // navigation's tapped index, so positions here line up with those indices.
        if (eSide == ESide.Order) {
            m_allItemsArray = new EMarketplaceItem[] {
                EMarketplaceItem.Building_Castle, EMarketplaceItem.Building_Cottage, EMarketplaceItem.Building_Temple, EMarketplaceItem.Building_GuardTower, EMarketplaceItem.Building_CannonTower,
                EMarketplaceItem.Warrior_Mercenary, EMarketplaceItem.Warrior_Knight, EMarketplaceItem.Warrior_Paladin, EMarketplaceItem.Warrior_ChiefPaladin };
        } else {
            m_allItemsArray = new EMarketplaceItem[] {
                EMarketplaceItem.Building_MainCamp, EMarketplaceItem.Building_Butchery, EMarketplaceItem.Building_Trap, EMarketplaceItem.Building_ScoutTower, EMarketplaceItem.Building_PoisonTower,
                EMarketplaceItem.Warrior_Goblin, EMarketplaceItem.Warrior_Orc, EMarketplaceItem.Warrior_Mutant, EMarketplaceItem.Warrior_SuperMutant };

        }

    }
    public event EventHandler SelectItemChangeHandle {
        add {
            m_selectItemChangeHandle += value;
        }
        remove {
            m_selectItemChangeHandle -= value;
        }
    }
    public event EventHandler LeftScrollEventHandle {
        add {
            m_leftScrollEventHandle += value;
        }
        remove {
            m_leftScrollEventHandle -= value;
        }
    }
    public event EventHandler RightScrollEventHandle {
        add {
            m_rightScrollEventHandle += value;
        }
        remove {
            m_rightScrollEventHandle -= value;
        }
    }

    public Stylus Stylus { get { return m_stylus; } set { m_stylus = value; } }
    public EStylusDownReason StylusDownReason { get { return m_eStylusDownReason; } }
    public Shop LeftShop {
        get { return m_leftShop; }
        set { m_leftShop = value; }
    }
    public Shop RightShop {
        get { return m_rightShop; }
        set { m_rightShop = value; }
    }

    /// <summary>
    /// Linear search; returns -1 for an item not in this side's list.
    /// </summary>
    public int GetIndexOfItem(EMarketplaceItem eItem) {
        for (int i = 0; i < m_allItemsArray.Length; ++i) {
            if (m_allItemsArray[i] == eItem)
                return i;
        }
        return -1;
    }
    public EMarketplaceItem GetItemFromIndex(int nIndex) {
        // Adding the length first lets one step below zero wrap: with nine items, index -1 gives 8
        // and index 9 gives 0.
        int n = (nIndex + m_allItemsArray.Length) % m_allItemsArray.Length;
        EMarketplaceItem eItem = m_allItemsArray[n];
        return eItem;
    }

    /// <summary>
    /// Returns the item a given number of steps from the current one, wrapping at both ends; -1
    /// from the first item gives the last.
    /// </summary>
    protected EMarketplaceItem NextItem(EMarketplaceItem eCurrentItem, int nIndexAdjust) {
        int n = GetIndexOfItem(eCurrentItem);
        EMarketplaceItem eItem = GetItemFromIndex(n + nIndexAdjust);
        return eItem;
    }

    protected void MarkCurrentItemOffetAsShow() {
        m_shop.Game.SharedState.ShopOffers.MarkAsShown(m_shop.SelectedItem);
    }

    public void Update(FixedPoint fDeltaTime) {
        Vector2 vCurrStylusScreenPos = new Vector2(m_stylus.PosX, m_stylus.PosY);

        if (m_stylus.IsDown) {
            Vector2 vDelta = vCurrStylusScreenPos - m_vStylusDownScreenPos;
            // Plain distance in screen pixels, compared with the activation distance scaled by the
            // screen's X factor.
            FixedPoint distanceSqr = vDelta.magnitude;
            FixedPoint activationDistanceSqr = Global.Consts.UI.Drag.ActivationDistance * Stage.FixX;

            bool bCloseEnough = distanceSqr < activationDistanceSqr;

            // First frame of a press: record where it started and classify it. A press inside any
            // related button is left to the UI, and no drag or selection follows.
            if (m_eStylusDownReason == EStylusDownReason.None) {
                m_vStylusDownScreenPos.x = m_stylus.PosX;
                m_vStylusDownScreenPos.y = m_stylus.PosY;
                bool bInsideRelatedButton = false;
                foreach (Button button in m_shop.RelatedButtons.List) {
                    if (button.IsPointWithinArea(m_stylus.PosX, m_stylus.PosY)) {
                        bInsideRelatedButton = true;
                        break;
                    }
                }
                m_eStylusDownReason = bInsideRelatedButton ? EStylusDownReason.InteractWithUI : EStylusDownReason.DragOrSelect;
            } else if (m_eStylusDownReason == EStylusDownReason.DragOrSelect) {
                // With the prompt flag at 0 and scrolling locked, the frame is skipped and the
                // state is unchanged. The gesture resumes if the lock clears while the stylus is
                // still down.
                if (PlayerPrefs.HasKey("OpenPromptPanel") && PlayerPrefs.GetInt("OpenPromptPanel") == 0 && CampaignMap.m_lockScrollEvent) {
                    return;
                }

                // Leaving the activation distance commits to a drag. The panel x is captured so
                // the drag moves the panel relative to where it was.
                if (!bCloseEnough) {
                    m_fOriginalPanelPosX = m_shop.CenterPos.x;
                    m_eStylusDownReason = EStylusDownReason.Drag;
                }
            } else if (m_eStylusDownReason == EStylusDownReason.Drag) {
                if (PlayerPrefs.HasKey("OpenPromptPanel") && PlayerPrefs.GetInt("OpenPromptPanel") == 0 && CampaignMap.m_lockScrollEvent) {
                    return;
                }

                // Only the horizontal stylus offset moves the panel; y is kept.
                m_shop.VisiblePanelPos = new FixedVector2(m_fOriginalPanelPosX + vCurrStylusScreenPos.x - m_vStylusDownScreenPos.x,
                m_shop.VisiblePanelPos.y);
            } else if (m_eStylusDownReason == EStylusDownReason.ShopNavigation) {
                if (PlayerPrefs.HasKey("OpenPromptPanel") && PlayerPrefs.GetInt("OpenPromptPanel") == 0 && CampaignMap.m_lockScrollEvent) {
                    return;
                }

                // Called with the current position before TappedItemIndex is read; its returned
                // value is not used here.
                m_shop.ShopNavigation.IsCloseToDots(vCurrStylusScreenPos);
                int nSelectedItemIndex = GetIndexOfItem(m_shop.SelectedItem);
                // Scrolls one step per frame, and only after the previous show animation reaches
                // full visibility. A gap of two or more items, such as index 1 to 5, uses the fast
                // duration. A gap of one uses the normal duration and marks the offer as shown.
                if (nSelectedItemIndex != m_shop.ShopNavigation.TappedItemIndex && m_shop.VisibilityPhase.IsAtMax()) {
                    bool bFast = Math.Abs(nSelectedItemIndex - m_shop.ShopNavigation.TappedItemIndex) >= 2;
                    m_shop.ShowPanelDuration = bFast ? Global.Consts.Campaign.Panel.ShowDurationFast : Global.Consts.Campaign.Panel.ShowDurationNormal;
                    // A tapped index above the current one moves the carousel right.
                    if (nSelectedItemIndex < m_shop.ShopNavigation.TappedItemIndex) {
                        ScrollShopRight();
                    } else {
                        ScrollShopLeft();
                    }

                    if (!bFast) {
                        MarkCurrentItemOffetAsShow();
                    }
                }
            }

            // Not updated on frames that returned early above.
            m_vLastStylusScreenPos.x = m_stylus.PosX;
            m_vLastStylusScreenPos.y = m_stylus.PosY;
        } else {
            // This release branch runs on every frame the stylus is up. A state left set here,
            // such as ShopNavigation, keeps acting on later frames.
            if (m_eStylusDownReason == EStylusDownReason.DragOrSelect) {
                int nClickedSquare = m_shop.GetClickedOnRectangleNum(vCurrStylusScreenPos);
                // A release on a stat rectangle selects that stat, but only for an available item.
                if (nClickedSquare != -1 && m_shop.SelectedItemData.Available) {
                    m_shop.SelectedStatNum = nClickedSquare;
                    m_shop.UpdateUpgrades();
                    if (vCurrStylusScreenPos.x > m_centerPos.x - m_widthCanGetEvent / 2 &&
                    vCurrStylusScreenPos.x < m_centerPos.x + m_widthCanGetEvent / 2 &&
                    vCurrStylusScreenPos.y > m_centerPos.y - m_heightCanGetEvent / 2 &&
                    vCurrStylusScreenPos.y < m_centerPos.y + m_heightCanGetEvent / 2) {
                        if (m_selectItemChangeHandle != null) {
                            m_selectItemChangeHandle(this, null);
                        }
                    }
                    m_shop.PlayClickSound();

                    m_eStylusDownReason = EStylusDownReason.None;
                } else if (m_shop.ShopNavigation.IsCloseToDots(vCurrStylusScreenPos)) {
                    m_eStylusDownReason = EStylusDownReason.ShopNavigation;
                } else {
                    // Clicking the picture clears the stat selection to -1. Unlike the stat case,
                    // the event here also requires the prompt flag to be 0.
                    if (m_shop.IsClickOnPicture(vCurrStylusScreenPos)
                    && m_shop.SelectedItemData.Available) {
                        m_shop.SelectedStatNum = -1;
                        if (PlayerPrefs.HasKey("OpenPromptPanel") && PlayerPrefs.GetInt("OpenPromptPanel") == 0 && vCurrStylusScreenPos.x > m_centerPos.x - m_widthCanGetEvent / 2 &&
                        vCurrStylusScreenPos.x < m_centerPos.x + m_widthCanGetEvent / 2 &&
                        vCurrStylusScreenPos.y > m_centerPos.y - m_heightCanGetEvent / 2 &&
                        vCurrStylusScreenPos.y < m_centerPos.y + m_heightCanGetEvent / 2) {
                            if (m_selectItemChangeHandle != null) {
                                m_selectItemChangeHandle(this, null);
                            }
                        }
                        m_shop.PlayClickSound();
                        m_shop.UpdateUpgrades();
                    }
                    // Any release in this branch ends the gesture, whether or not the picture was
                    // hit.
                    m_eStylusDownReason = EStylusDownReason.None;
                }
            } else if (m_eStylusDownReason == EStylusDownReason.Drag) {
                if (PlayerPrefs.HasKey("OpenPromptPanel") && PlayerPrefs.GetInt("OpenPromptPanel") == 0 && CampaignMap.m_lockScrollEvent) {
                    return;
                }

                // Swipe threshold of 25 scaled pixels. With a scale factor of 1, a drag of 30 to
                // the left scrolls right and a drag of 20 snaps back.
                FixedPoint scrollDistance = 25 * Stage.FixX;
                FixedPoint deltaX = vCurrStylusScreenPos.x - m_vStylusDownScreenPos.x;
                if (deltaX < -scrollDistance) {
                    ScrollShopRight();
                    MarkCurrentItemOffetAsShow();
                } else if (deltaX > scrollDistance) {
                    ScrollShopLeft();
                    MarkCurrentItemOffetAsShow();
                } else {
                    // Short drag: the panel animates back from where it was dragged to.
                    m_shop.OffscreenState = Panel.EOffscreenState.CustomPos;
                    m_shop.CustomPanelPos = m_shop.VisiblePanelPos;
                }
                // Resets the target to the original center and restarts the show animation from
                // MIN, so the panel slides from its custom start position back into place.
                m_shop.VisiblePanelPos = m_shop.GetOriginalCenterPos();
                m_shop.VisibilityPhase.Value = Phase.MIN;

                m_eStylusDownReason = EStylusDownReason.None;
            } else if (m_eStylusDownReason == EStylusDownReason.ShopNavigation) {
                if (PlayerPrefs.HasKey("OpenPromptPanel") && PlayerPrefs.GetInt("OpenPromptPanel") == 0 && CampaignMap.m_lockScrollEvent) {
                    return;
                }

                int nSelectedItemIndex = GetIndexOfItem(m_shop.SelectedItem);
                // Steps toward the tapped index one scroll at a time, waiting for each animation
                // to finish. The state ends, and the normal duration is restored, only once the
                // selected index matches.
                if (nSelectedItemIndex != m_shop.ShopNavigation.TappedItemIndex) {
                    if (m_shop.VisibilityPhase.IsAtMax()) {
                        bool bFast = Math.Abs(nSelectedItemIndex - m_shop.ShopNavigation.TappedItemIndex) >= 2;
                        m_shop.ShowPanelDuration = bFast ? Global.Consts.Campaign.Panel.ShowDurationFast : Global.Consts.Campaign.Panel.ShowDurationNormal;
                        if (nSelectedItemIndex < m_shop.ShopNavigation.TappedItemIndex) {
                            ScrollShopRight();
                        } else {
                            ScrollShopLeft();
                        }
                    }

                    if (GetIndexOfItem(m_shop.SelectedItem) == m_shop.ShopNavigation.TappedItemIndex) {
                        m_eStylusDownReason = EStylusDownReason.None;
                        m_shop.ShowPanelDuration = Global.Consts.Campaign.Panel.ShowDurationNormal;
                    }
                } else {
                    m_shop.OffscreenState = Panel.EOffscreenState.CustomPos;
                    m_shop.CustomPanelPos = m_shop.CenterPos;
                    m_shop.VisiblePanelPos = m_shop.GetOriginalCenterPos();
                    m_shop.VisibilityPhase.Value = Phase.MIN;

                    m_eStylusDownReason = EStylusDownReason.None;
                    m_shop.ShowPanelDuration = Global.Consts.Campaign.Panel.ShowDurationNormal;
                }
            } else {
                m_eStylusDownReason = EStylusDownReason.None;
            }
        }
    }

    protected void ScrollShopLeft() {
        // The scroll event is raised only while the prompt flag is 0.
        if (PlayerPrefs.HasKey("OpenPromptPanel") && PlayerPrefs.GetInt("OpenPromptPanel") == 0 && m_leftScrollEventHandle != null) {
            m_leftScrollEventHandle(this, null);
        }
        RightShop.SelectedItem = m_shop.SelectedItem;
        RightShop.SelectedStatNum = m_shop.SelectedStatNum;

        m_shop.SelectedItem = LeftShop.SelectedItem;
        m_shop.SelectedStatNum = LeftShop.SelectedStatNum;

        LeftShop.SelectedItem = NextItem(LeftShop.SelectedItem, -1);
        LeftShop.SelectedStatNum = 0;

        m_shop.OffscreenState = Panel.EOffscreenState.CustomPos;
        m_shop.CustomPanelPos = LeftShop.CenterPos;
        m_shop.VisibilityPhase.Value = Phase.MIN;

        m_shop.UpdateUpgrades();
        LeftShop.UpdateUpgrades();
        RightShop.UpdateUpgrades();
    }
    /// <summary>
    /// Mirror of ScrollShopLeft. The left shop takes the current item, the main shop the right one,
    /// and the right shop moves one step forward, wrapping from the last item to the first. The
    /// main panel animates in from the right shop's position.
    /// </summary>
    protected void ScrollShopRight() {
        if (PlayerPrefs.HasKey("OpenPromptPanel") && PlayerPrefs.GetInt("OpenPromptPanel") == 0 && m_rightScrollEventHandle != null) {
            m_rightScrollEventHandle(this, null);
        }
        LeftShop.SelectedItem = m_shop.SelectedItem;
        LeftShop.SelectedStatNum = m_shop.SelectedStatNum;

        m_shop.SelectedItem = RightShop.SelectedItem;
        m_shop.SelectedStatNum = RightShop.SelectedStatNum;

        RightShop.SelectedItem = NextItem(RightShop.SelectedItem, +1);
        RightShop.SelectedStatNum = 0;

        m_shop.OffscreenState = Panel.EOffscreenState.CustomPos;
        m_shop.CustomPanelPos = RightShop.CenterPos;
        m_shop.VisibilityPhase.Value = Phase.MIN;

        // All three shops refresh after the swap so each shows its new item.
        m_shop.UpdateUpgrades();
        LeftShop.UpdateUpgrades();
        RightShop.UpdateUpgrades();
    }
}
