/// <summary>
/// Draws a health bar and an experience bar over a warrior model. Update runs the base update,
/// copies the camera's GUI alpha multiplier into both bars and updates the health bar. It then
/// shifts ScreenPos by the experience bar's vertical offset before updating that bar, so the two
/// bars are drawn apart. The experience bar is hidden with alpha 0 while health progress is at
/// least 1 or experience is zero; otherwise its front and back alphas are restored from constants
/// on each frame.
/// </summary>
public class WarriorGUI : ModelGUI {

    // Members
    protected HealthBar m_healthBar;
    protected ProgressBar m_experienceBar;


    // Constructor
    public WarriorGUI(Battle battle, World world, Model warriorModel)
        : base(battle, world, warriorModel, Global.Consts.UI.HealthBar.WarriorHealthBarWidthMax * Stage.FixNoStretch) {
        m_healthBar = new HealthBar(this);
        m_healthBar.MinimumPixels = Global.Consts.UI.HealthBar.MinimumPixelsIfAlive * Stage.FixNoStretch;

        m_experienceBar = new ProgressBar(this);
        m_experienceBar.Colour = Global.Consts.UI.ExperienceBar.Colour;
        m_experienceBar.FrontAlpha = Global.Consts.UI.ExperienceBar.FrontAlpha;
        m_experienceBar.BackAlpha = Global.Consts.UI.ExperienceBar.BackAlpha;
        m_experienceBar.Height = Global.Consts.UI.ExperienceBar.Height;
    }

    // Properties.
    public HealthBar HealthBar { get { return m_healthBar; } }
    public ProgressBar ExperienceBar { get { return m_experienceBar; } }

    // Methods.
    public override void Update(FixedPoint fDeltaTime) {
        base.Update(fDeltaTime);

        // Update bar alphas
        FixedPoint fAlphaMult = this.Battle.Game.World.ActiveCamera.GUIAlphaMult;
        m_healthBar.AlphaMult = fAlphaMult;
        m_experienceBar.AlphaMult = fAlphaMult;

        // Update health bar
        m_healthBar.Update(fDeltaTime);

        // Update experience bar
        this.ScreenPos += new FixedVector3(0f, Global.Consts.UI.ExperienceBar.ScreenOffsetY * Stage.FixNoStretch, 0f);
        m_experienceBar.Update(fDeltaTime);
		
		if ((m_healthBar.Progress >= 1) || (m_experienceBar.Progress == 0))
			this.m_experienceBar.Alpha = 0;
		else{
			this.m_experienceBar.FrontAlpha = Global.Consts.UI.ExperienceBar.FrontAlpha;
    		this.m_experienceBar.BackAlpha = Global.Consts.UI.ExperienceBar.BackAlpha;
		}
    }
}
