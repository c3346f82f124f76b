/*
 * Base for per-model screen overlays. Each Update projects a point above the model to screen
 * space, records whether it projected, and keeps the pixel-rounded position for subclasses to draw
 * at.
 */
using UnityEngine;

public class ModelGUI
{
    protected bool m_bVisible;
    protected Battle m_battle;
    protected World m_world;
    protected Model m_model;
    protected FixedVector3 m_vScreenPos;
    protected FixedPoint m_fTotalBarWidth;

    public ModelGUI(Battle battle, World world, Model model, FixedPoint fTotalBarWidth)
    {
        m_battle = battle;
        m_world = world;
        m_model = model;
        // Floored so the bar width is a whole number of pixels.
        m_fTotalBarWidth = MathFixed.FloorToInt(fTotalBarWidth);
    }

    public Battle Battle
    {
        get { return m_battle; }
    }

    public World World
    {
        get { return m_world; }
    }

    public Model Model
    {
        get { return m_model; }
    }

    public FixedVector3 ScreenPos
    {
        get { return m_vScreenPos; }
        set { m_vScreenPos = value; }
    }

    public FixedPoint TotalBarWidth
    {
        get { return m_fTotalBarWidth; }
    }

    public bool IsVisible()
    {
        return m_bVisible;
    }

    public FixedPoint GetScaledPixelsBetweenElements()
    {
        return MathFixed.RoundToInt(Global.Consts.UI.ModelGUI.PixelsBetweenElements * Stage.FixNoStretch);
    }

    public virtual void Update(FixedPoint fDeltaTime)
    {
        // The anchor is the scaled model height plus a fixed margin, added on z to the model's
        // position.
        FixedPoint fHeightToWhereToStandAbove = m_model.Height * m_model.ScaleUp + Global.Consts.UI.ModelGUI.MetersAboveModel;
        FixedVector3 vGroundedPos = m_model.Position + new FixedVector3(0, 0, fHeightToWhereToStandAbove);
        FixedVector3? screenPos = m_world.ActiveCamera.GetWorldToScreen(vGroundedPos);
        // When the camera returns no screen point, the GUI is marked invisible and ScreenPos keeps
        // its previous value.
        m_bVisible = screenPos.HasValue;
        if (m_bVisible)
        {
            m_vScreenPos = (FixedVector3)(UnityEngine.Vector3)screenPos.Value;
            // x and y are rounded to whole pixels; z is kept as projected.
            m_vScreenPos.x = MathFixed.RoundToInt(m_vScreenPos.x);
            m_vScreenPos.y = MathFixed.RoundToInt(m_vScreenPos.y);
        }
    }
}
