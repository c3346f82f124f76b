//############################################################################


//############################################################################
public class TitleSprite
{
	//#####
	protected Sprite2D m_sprite;
	public Sprite2D Sprite { get { return m_sprite; } }

	protected Phase m_showPhase;
	protected FixedPoint m_showAnimationDuration;

	public void Reset() {
		// Rewinding the phase restarts the slide-in on the next Update; Create must run first,
		// because it allocates the phase.
		m_showPhase.Value = Phase.MIN;
	}

	//# Properties
	public FixedPoint ShowAnimationDuration { get { return m_showAnimationDuration; } set { m_showAnimationDuration = value; } }

	//#####
	public TitleSprite() {
	}

	public void Create(World world, FastTexture texture) {

		m_showPhase = new Phase();

		m_sprite = world.Sprites.Create();
		m_sprite.Texture = texture;
		m_sprite.ResizeToTextureFix();
		m_sprite.Depth = 12;
		// The sprite is centred horizontally, with one edge at y = 0.
		m_sprite.CenterPos = new FixedVector2(Stage.ScreenWidth / 2, m_sprite.Height / 2);

		m_showAnimationDuration = Global.Consts.UI.Title.ShowAnimationDuration.Default;
	}

	public void Update(FixedPoint fDeltaTime) {

		// Once the phase reaches its maximum, the sprite stays where the last step left it.
		if (m_showPhase.IsAtMax()) {
			return;
		}

		m_showPhase.Increment(fDeltaTime, m_showAnimationDuration);

		// This is a quadratic ease-out: a phase of 0.5 maps to 1 - 0.5 * 0.5 = 0.75, so the motion
		// slows near the end.
		FixedPoint fPhase = 1 - (1 - m_showPhase.Value) * (1 - m_showPhase.Value); //## Note: Ease Out

		// The start places the sprite fully past the y = 0 edge, plus a margin of 100 units scaled
		// by FixY.
		FixedPoint fStarTweenPos = -m_sprite.Height / 2 - (FixedPoint) 100 * Stage.FixY;
		FixedPoint fEndTweenPos = m_sprite.Height / 2;

		FixedPoint fCenterPosY = MathFixed.Lerp(fStarTweenPos, fEndTweenPos, fPhase);

		m_sprite.CenterPos = new FixedVector2(Stage.ScreenWidth / 2, fCenterPosY);
	}

	//#####
}; //End of class TitleSprite
