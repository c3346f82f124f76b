/*
 * Draws a caged-slave icon with a health bar for a level object's model. Show creates the icon
 * sprite and shows the bar once, which m_bVisible tracks, and sets the texture again on every
 * call. Update rebuilds the icon position from ModelGUI.ScreenPos, then gives the bar a point
 * offset from the icon along with the icon width. Unlike the enchantment element, this code leaves
 * ScreenPos unchanged.
 */
using System;

public class LevelObjSlave
{
	protected ModelGUI			m_modelGUI;

	protected bool				m_bVisible;
	
	protected HealthBar			m_healthBar;
	
	protected Sprite2D			m_slaveIcon;
	
	public LevelObjSlave(ModelGUI modelGUI)
	{
		m_modelGUI = modelGUI;
		
		m_healthBar = new HealthBar(m_modelGUI);
		// The minimum bar width is scaled by the same no-stretch factor used for the icon offsets.
		m_healthBar.MinimumPixels = Global.Consts.UI.HealthBar.MinimumPixelsIfAlive * Stage.FixNoStretch;
		m_healthBar.FrontAlpha = Global.Consts.UI.SlaveInCage.Bar.FrontAlpha;
		m_healthBar.BackAlpha = Global.Consts.UI.SlaveInCage.Bar.BackAlpha;
	}

	/// <summary>
	/// Health reads and writes the bar's progress directly, so it can be set before Show is called.
	/// </summary>
	public FixedPoint Health
	{
		get { return m_healthBar.Progress; }
		set { m_healthBar.Progress = value; }
	}
	
	public bool IsVisible()
	{
		return m_bVisible;
	}
	
	protected LevelObjSoul GetLevelObjSoul()
	{
		return (m_modelGUI.Model as LevelObjModel).Soul;
	}

	public void Show()
	{
		if (!IsVisible())
		{
			// Create graphical objects here.
			m_slaveIcon = m_modelGUI.World.Sprites.Create();
			m_slaveIcon.Depth = 3;
			
			m_healthBar.Show();
			
			m_bVisible = true;
		}
		
		m_slaveIcon.Texture = m_modelGUI.Battle.m_texSlaveInCage;
		
		m_slaveIcon.ResizeToTextureFixNoStretch();
	}
	
	public void Hide()
	{
		if (IsVisible())
		{
			// Destroy all object created in Show.
			m_modelGUI.World.Sprites.Destroy(m_slaveIcon);
			m_slaveIcon = null;
			
			m_healthBar.Hide();
			
			m_bVisible = false;
		}
	}
	
	public void SetTransparency(FixedPoint fAlpha)
	{
		if (IsVisible())
		{
			m_slaveIcon.Alpha = Global.Consts.UI.SlaveInCage.Icon.Alpha * fAlpha;
			
			m_healthBar.FrontAlpha = Global.Consts.UI.SlaveInCage.Bar.FrontAlpha * fAlpha;
			m_healthBar.BackAlpha = Global.Consts.UI.SlaveInCage.Bar.BackAlpha * fAlpha;
		}
	}
	
	public void Update(FixedPoint fDeltaTime)
	{
		if (IsVisible())
		{
			// The icon's left edge meets the left end of the bar span centred on ScreenPos.x, and
			// the vertical offset is scaled by FixNoStretch.
			m_slaveIcon.CenterPos = (FixedVector2)m_modelGUI.ScreenPos - new FixedVector2(m_modelGUI.TotalBarWidth * 0.5f - m_slaveIcon.Width / 2, Global.Consts.UI.SlaveInCage.Icon.ScreenOffsetY * Stage.FixNoStretch - m_slaveIcon.Height / 2);
			
			FixedVector3 v3 = new FixedVector3(m_slaveIcon.CenterPos.x, m_slaveIcon.CenterPos.y - Global.Consts.UI.SlaveInCage.Bar.ScreenOffsetY * Stage.FixNoStretch, 0);
			// The bar is centred on the icon's x and offset vertically by the scaled bar offset.
			// It gets the icon width so the two share a width.
			m_healthBar.UpdateOverride(fDeltaTime, v3, m_slaveIcon.Width);
		}
	}
}
