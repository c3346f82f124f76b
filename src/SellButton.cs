/*
 * Shows a sell button stacked above a model's GUI and turns clicks into a building sale. Show
 * creates the sprite and button and adds them to a RelatedButtons group. Hide removes and destroys
 * them, so Update and clicks rely on Show having run first. Each Update while visible recomputes
 * whether selling is allowed and restyles the button only when that answer changes. It then places
 * the button from the GUI's ScreenPos and lowers ScreenPos.y by the space it used, so the next GUI
 * element stacks past it.
 */
using System;
using System.Collections.Generic;

public class SellButton
{
	protected bool		m_bVisible;
	protected ModelGUI	m_modelGUI;
	
	protected RelatedButtons	m_relatedButtons;
	protected Button			m_btnSell;
	protected Sprite2D			m_btnSellSprite;
	/// <summary>
	/// Last computed enabled state; it starts false, so the button first shows the disabled look
	/// until an Update finds selling allowed.
	/// </summary>
	protected bool				m_bIsEnabled;
	/// <summary>
	/// Outside switch exposed as Enabled; Update ANDs it with the battle's CanSellBuilding, so it
	/// can only block selling, never force it.
	/// </summary>
	protected bool				m_bShouldBeEnabled = true;
	
	public SellButton( ModelGUI modelGUI )
	{
		m_modelGUI = modelGUI;
	}
	
	public Button BtnSell
	{
		get { return m_btnSell; }
		set { m_btnSell = value; }
	}
	
	public bool Enabled
	{
		get	{ return m_bShouldBeEnabled; }
		set	{ m_bShouldBeEnabled = value; }
	}
	
	public bool IsVisible()
	{
		return m_bVisible;
	}
	
	public void Show( RelatedButtons relatedButtons )
	{
		if (!IsVisible())
		{
			// The sprite starts with the enabled texture, but the UpdateSellButton call below
			// swaps it to match the cached state.
			m_btnSellSprite = m_modelGUI.World.Sprites.Create();
			m_btnSellSprite.Depth = 3;
			m_btnSellSprite.Texture = m_modelGUI.Battle.m_texBtnSell;
			m_btnSellSprite.ResizeToTextureFixNoStretch();
			
			m_btnSell = ButtonFactory.CreateMainMenuButton( m_btnSellSprite );
			m_btnSell.SetScaleForAllStates( 2 );
			m_btnSell.OnClickEvent += OnSellButtonClick;
			
			m_relatedButtons = relatedButtons;
			
			m_relatedButtons.Add( m_btnSell );
			
			m_bVisible = true;
			
			UpdateSellButton();
			
			m_modelGUI.Update( 0 );
		}
	}
	
	public void Hide()
	{
		if (IsVisible())
		{
			// Take the button out of the group before dropping the references, or the group would
			// keep a button whose sprite is destroyed.
			m_relatedButtons.Remove( m_btnSell );
			m_btnSell = null;
			m_relatedButtons = null;
				
			m_modelGUI.World.Sprites.Destroy( m_btnSellSprite );
			m_btnSellSprite = null;
			
			m_bVisible = false;
		}
	}
	
	protected void UpdateSellButton()
	{
		if (m_bIsEnabled)
		{
			m_btnSellSprite.Texture = m_modelGUI.Battle.m_texBtnSell;
			// Enabled: larger at rest and smaller when selected; the disabled branch sets both to
			// 1, so a disabled button gets no press feedback.
			m_btnSell.State(Button.EStableState.Initial).Scale = 1.1664001f;	//1.08f^2
			m_btnSell.State(Button.EStableState.Selected).Scale = 0.8649f;		//0.93f^2
			m_btnSell.ClickSound = m_modelGUI.Battle.m_sndSellBuilding;
		}
		else
		{
			m_btnSellSprite.Texture = m_modelGUI.Battle.m_texBtnSellDisabled;
			m_btnSell.State(Button.EStableState.Initial).Scale = 1;	   
			m_btnSell.State(Button.EStableState.Selected).Scale = 1;	   
			m_btnSell.ClickSound = m_modelGUI.Battle.m_sndMenuClick;
		}
		
		Stage.UpdateEventArgs args = new Stage.UpdateEventArgs(0);
		m_relatedButtons.Update( this, args );
	}
	
	protected void OnSellButtonClick( object sender, EventArgs e )
	{
		// The group is reset on every click, even when selling is disabled.
		m_relatedButtons.Reset();
		
		if (m_bIsEnabled)
		{
			Battle battle = m_modelGUI.Battle;
			if (battle.Multiplayer)
			{
				// In multiplayer the sale is sent as a command keyed by the building's position.
				// The building is also deselected and removed from the selectables list right
				// away.
				LevelObjModel levelObjModel = battle.BattleInput.SelectedModel as LevelObjModel;
			    if (battle.CanSellBuilding(levelObjModel))
				{
	                battle.NetworkManager.AddSellBuildingCommand(levelObjModel.Position);
	                battle.DeselectedIfSelected(levelObjModel);
	                battle.Game.World.AllSelectablesList.Remove(levelObjModel);
	                levelObjModel.SelectableNode = null;
				}
			}
			else
			{
				battle.TryToSellSelectedBuilding();
			}
		}
	}
	
	public void Update( FixedPoint fDeltaTime )
	{
		if (!IsVisible())
			return;
		
		// Only the alpha follows the GUI's visibility; the button stays in the group and keeps
		// being positioned.
		m_btnSellSprite.Alpha = m_modelGUI.IsVisible() ? 1 : 0;
		
		LevelObjModel selectedModel = m_modelGUI.Model as LevelObjModel;
		
		bool isEnabled = m_modelGUI.Battle.CanSellBuilding( selectedModel ) && m_bShouldBeEnabled;
		
		if (m_bIsEnabled != isEnabled)
		{
			m_bIsEnabled = isEnabled;
			UpdateSellButton();
		}
		
		// Example: ScreenPos.y 400, Height 60 and offset 0 give a center y of 370.
		m_btnSellSprite.CenterPos = new FixedVector2( m_modelGUI.ScreenPos.x, m_modelGUI.ScreenPos.y - m_btnSellSprite.Height / 2
									+ Global.Consts.UI.SellButton.ScreenOffsetY );
		
		m_btnSell.SetPositionForAllStates( m_btnSellSprite.CenterPos );
		// Reserves the button's height plus the scaled modifier and element spacing, so the next
		// GUI element is placed further along.
		m_modelGUI.ScreenPos -= new FixedVector3( 0, m_btnSellSprite.Height + Global.Consts.UI.SellButton.GUIElementHeightModifier * Stage.FixNoStretch + m_modelGUI.GetScaledPixelsBetweenElements(), 0 );
	}
}
