/*
 * Tracks the panel on screen and a stack of panels that were pushed aside. ShowPanel slides the
 * current panel offscreen, opposite the side the new panel enters from, and stacks it unless it is
 * Fragile. Closing, or a Fragile panel pushing itself away, pops the stack to restore the previous
 * panel, or leaves no current panel when the stack is empty.
 */
using System.Collections.Generic;
using UnityEngine;

public class PanelManager
{
protected Game m_game;
readonly Stack<Panel> m_hiddenPanels = new Stack<Panel>();

public PanelManager()
{
}

public PanelManager(Game game)
{
m_game = game;
}

public Panel CurrentPanel
{
get;
protected set;
}

public void FlushHiddenPanels()
{
m_hiddenPanels.Clear();
}

public void ShowPanel(Panel panel)
{
if (panel is PurchasePanel)
{
// For a PurchasePanel the game reference is found in the scene, so it is set even when the
// parameterless constructor was used.
m_game = GameObject.FindObjectOfType<Game>();
}
if (CurrentPanel != null)
{
CurrentPanel.OffscreenState = Panel.EOffscreenState.Pushed;
// The push direction depends on the incoming panel's hidden position, so the two panels move
// apart.
CurrentPanel.PushedPanelPos = GetNewPushedPos(CurrentPanel, panel.HiddenPanelPos);
if (!CurrentPanel.Fragile)
{
m_hiddenPanels.Push(CurrentPanel);
}
CurrentPanel.Visible = false;
}
panel.Visible = true;
panel.OffscreenState = Panel.EOffscreenState.Hidden;
CurrentPanel = panel;
}

public FixedVector2 GetNewPushedPos( Panel currentPanel, FixedVector2 vNextPanelHiddenPos )
{
// A new panel entering from the right sends this one to −½ screen width, and one entering from the
// left sends it to 1.5 widths. Otherwise it moves vertically to the negated hidden y, e.g.
// 800·FixY becomes −800·FixY.
if (vNextPanelHiddenPos.x > Stage.ScreenWidth)
{
return new FixedVector2 ( -Stage.ScreenWidth / 2, currentPanel.VisiblePanelPos.y );
}
else if (vNextPanelHiddenPos.x < 0)
{
return new FixedVector2 ( Stage.ScreenWidth * 1.5f, currentPanel.VisiblePanelPos.y );
}
else
{
return new FixedVector2 ( currentPanel.VisiblePanelPos.x, -vNextPanelHiddenPos.y );
}
}

public void PushCurrentPanelByItself()
{
if (CurrentPanel == null)
{
return;
}
CurrentPanel.PushedPanelPos = GetNewPushedPos( CurrentPanel, CurrentPanel.HiddenPanelPos );
CurrentPanel.OffscreenState = Panel.EOffscreenState.Pushed;
CurrentPanel.Visible = false;
if (CurrentPanel.Fragile)
{
ShowLastPanel();
}
}

public void PushBackCurrentPanelByItself()
{
// Negating the hidden position reverses the direction: the default (W/2, 800) becomes (−W/2,
// −800), which has negative x, so the panel goes to 1.5 screen widths on the right.
CurrentPanel.PushedPanelPos = GetNewPushedPos(CurrentPanel, -CurrentPanel.HiddenPanelPos);
CurrentPanel.OffscreenState = Panel.EOffscreenState.Pushed;
CurrentPanel.Visible = false;
if (CurrentPanel.Fragile)
{
ShowLastPanel();
}
}

public int GetHiddenPanelsCount()
{
return m_hiddenPanels.Count;
}

public void ShowLastPanel()
{
if (m_hiddenPanels.Count > 0)
{
Panel panel = m_hiddenPanels.Pop();
// The restored panel's pushed point is derived from the outgoing panel's hidden position, so it
// comes back from the side opposite where the outgoing panel goes.
panel.PushedPanelPos = GetNewPushedPos(panel, CurrentPanel.HiddenPanelPos);
panel.OffscreenState = Panel.EOffscreenState.Pushed;
panel.Visible = true;
CurrentPanel = panel;
}
else
{
CurrentPanel = null;
}
}

public void CloseCurrentPanel()
{
if (CurrentPanel != null)
{
// Closing sends the panel to its hidden position, whereas pushing sends it to PushedPanelPos.
CurrentPanel.OffscreenState = Panel.EOffscreenState.Hidden;
CurrentPanel.Visible = false;
}
ShowLastPanel();
}
}
