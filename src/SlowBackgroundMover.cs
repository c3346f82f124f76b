/// <summary>
/// Pans a background sprite back and forth horizontally. A cycled phase drives a cosine whose
/// amplitude is half of the sprite's excess width over the screen, and the sprite stays vertically
/// centred.
/// </summary>
public class SlowBackgroundMover
{
    protected Phase m_backgroundMove = new Phase();

    public void SlowlyMoveBackground(Sprite2D spriteBackground, FixedPoint fDeltaTime)
    {
        m_backgroundMove.IncrementCycled(fDeltaTime, (FixedPoint)200f);
        FixedPoint fXOffset = MathFixed.Cos(m_backgroundMove.Value * MathFixed.PI * (FixedPoint)2f) * (spriteBackground.Width - (FixedPoint)Stage.ScreenWidth) * (FixedPoint)0.5f;
        
        spriteBackground.CenterPos = new FixedVector2((FixedPoint)(Stage.ScreenWidth / 2) + fXOffset, (FixedPoint)(Stage.ScreenHeight / 2));
    }
}
