
/// <summary>
/// Gathers the on-screen elements drawn over a level object: health bar, sell button, reload and
/// production bars, enchantment display and caged slave display, each created with this object as
/// its owner. Update first lets the base refresh the projected screen position and visibility. It
/// then hands the camera's GUI alpha multiplier to the elements and updates them in a fixed order.
/// </summary>
public class LevelObjGUI : ModelGUI
{
    protected HealthBar m_healthBar;
    protected LevelObjEnchantment m_levelObjEnchantment;
    protected SellButton m_sellButton;
    protected ProgressBar m_reloadBar;
    protected ProgressBar m_productionBar;
    protected LevelObjSlave m_slaveInCage;

    public LevelObjGUI(Battle battle, World world, Model levelObjModel)
        : base(battle, world, levelObjModel, Global.Consts.UI.HealthBar.LevelObjGUIBarWidthMax * Stage.FixNoStretch)
    {
        m_healthBar = new HealthBar(this);
        // Sets a floor on the health bar's drawn width, taken from the alive-case constant.
        m_healthBar.MinimumPixels = Global.Consts.UI.HealthBar.MinimumPixelsIfAlive * Stage.FixNoStretch;
        m_sellButton = new SellButton(this);
        m_reloadBar = new ProgressBar(this);
        m_reloadBar.Colour = Global.Consts.UI.ReloadWeaponsBar.Colour;
        m_reloadBar.FrontAlpha = Global.Consts.UI.ReloadWeaponsBar.FrontAlpha;
        m_reloadBar.BackAlpha = Global.Consts.UI.ReloadWeaponsBar.BackAlpha;
        m_productionBar = new ProgressBar(this);
        m_productionBar.Colour = Global.Consts.UI.ResourceProductionBar.DefaultColour;
        m_productionBar.FrontAlpha = Global.Consts.UI.ResourceProductionBar.FrontAlpha;
        m_productionBar.BackAlpha = Global.Consts.UI.ResourceProductionBar.BackAlpha;
        m_levelObjEnchantment = new LevelObjEnchantment(this);
        m_slaveInCage = new LevelObjSlave(this);
    }

    public HealthBar HealthBar
    {
        get { return m_healthBar; }
    }

    public LevelObjEnchantment LevelObjEnchantment
    {
        get { return m_levelObjEnchantment; }
    }

    public SellButton SellButton
    {
        get { return m_sellButton; }
    }

    public ProgressBar ReloadBar
    {
        get { return m_reloadBar; }
    }

    public ProgressBar ProductionBar
    {
        get { return m_productionBar; }
    }

    public LevelObjSlave SlaveInCage
    {
        get { return m_slaveInCage; }
    }

    public override void Update(FixedPoint fDeltaTime)
    {
        // Runs first, so ScreenPos and IsVisible are already current for this frame when the
        // elements update.
        base.Update(fDeltaTime);

        // Set transparency of sliding stats:
        FixedPoint fTransparency = Battle.Game.World.ActiveCamera.GUIAlphaMult;
        m_healthBar.AlphaMult = fTransparency;
        m_slaveInCage.SetTransparency(fTransparency);
        m_reloadBar.AlphaMult = fTransparency;
        m_productionBar.AlphaMult = fTransparency;
        m_levelObjEnchantment.SetTransparency(fTransparency);

        // Update them:
        m_healthBar.Update(fDeltaTime);
        m_slaveInCage.Update(fDeltaTime);
        m_sellButton.Update(fDeltaTime);
        m_reloadBar.Update(fDeltaTime);
        m_productionBar.Update(fDeltaTime);
        m_levelObjEnchantment.Update(fDeltaTime);
    }
}
