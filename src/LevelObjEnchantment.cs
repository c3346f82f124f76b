/*
 * Draws an enchantment icon with a progress bar for a level object's model, taking the enchantment
 * kind and its phase from the model's soul. Show creates the icon sprite on its first call and
 * sets the icon texture on every call. Update moves the icon each frame and then shifts the shared
 * ModelGUI.ScreenPos, so anything ModelGUI places after it lands beyond the icon. Hide destroys
 * what Show created.
 */
using System;
using UnityEngine;

public class LevelObjEnchantment
{
	protected ModelGUI				m_modelGUI;

	protected bool					m_bCreated;

	protected ProgressBar			m_progressBar;
	
	protected Sprite2D				m_upgradeIcon;
	
	public LevelObjEnchantment(ModelGUI modelGUI)
	{
		m_modelGUI = modelGUI;
		
		m_progressBar = new ProgressBar(m_modelGUI);
		m_progressBar.FrontAlpha = Global.Consts.UI.Enchantment.Bar.FrontAlpha;
		m_progressBar.BackAlpha = Global.Consts.UI.Enchantment.Bar.BackAlpha;
	}
	
	public bool IsVisible()
	{
		return m_bCreated && m_modelGUI.IsVisible();
	}
	
	protected LevelObjSoul GetLevelObjSoul()
	{
		return (m_modelGUI.Model as LevelObjModel).Soul;
	}
	
	public void Show()
	{
		if (!m_bCreated)
		{
			// Create graphical objects here.
			m_upgradeIcon = m_modelGUI.World.Sprites.Create();
			m_upgradeIcon.Depth = 3;
			
			m_progressBar.Show();
			
			m_bCreated = true;
		}
		
		LevelObjSoul soul = GetLevelObjSoul();
		
		// The enchantment enum value, cast to int, is the index into the texture array, so the
		// enum order must match the array order.
		m_upgradeIcon.Texture = m_modelGUI.Battle.m_texAllEnchantments[(int)soul.Enchantment];
		m_upgradeIcon.ResizeToTextureFixNoStretch();
		
		// A zero-delta Update places the icon straight away instead of on the next frame.
		Update(0f);
	}
	
	public void Hide()
	{
		if (m_bCreated)
		{
			// Destroy all object created in Show.
			m_modelGUI.World.Sprites.Destroy(m_upgradeIcon);
			m_upgradeIcon = null;
			
			m_progressBar.Hide();
			
			m_bCreated = false;
		}
	}
	
	public void SetTransparency(FixedPoint fAlpha)
	{
		if (!m_bCreated)
		{
			return;
		}
		
		if (!IsVisible())
		{
			// While the model GUI is hidden, the icon and bar are made fully transparent whatever
			// alpha is passed in.
			fAlpha = 0;
		}

		m_upgradeIcon.Alpha = Global.Consts.UI.Enchantment.Icon.Alpha * fAlpha;
		m_progressBar.FrontAlpha = Global.Consts.UI.Enchantment.Bar.FrontAlpha * fAlpha;
		m_progressBar.BackAlpha = Global.Consts.UI.Enchantment.Bar.BackAlpha * fAlpha;
	}
	
	public void Update(FixedPoint fDeltaTime)
	{
		m_progressBar.Update(fDeltaTime);
		
		if (IsVisible())
		{
			LevelObjSoul soul = GetLevelObjSoul();
			
			m_progressBar.Progress = soul.EnchantmentPhase.Value;

			// The x term lines the icon's left edge up with the left end of the bar span centred
			// on ScreenPos.x. For example, ScreenPos.x 400, TotalBarWidth 100 and icon width 20
			// give a centre x of 360 and a left edge of 350.
			m_upgradeIcon.CenterPos = new FixedVector2(m_modelGUI.ScreenPos.x,m_modelGUI.ScreenPos.y) - new FixedVector2(m_modelGUI.TotalBarWidth * 0.5f - m_upgradeIcon.Width / 2,m_upgradeIcon.Height / 2 - Global.Consts.UI.Enchantment.Icon.ScreenOffsetY);
			
			// ScreenPos is moved by the icon height plus the element spacing, so the next element
			// is not drawn over this icon.
			m_modelGUI.ScreenPos -= new FixedVector3(0f, m_upgradeIcon.Height + m_modelGUI.GetScaledPixelsBetweenElements(), 0f);
		}
	}
}
