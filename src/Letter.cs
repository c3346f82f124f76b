/*
 * Animates one character of story text. It fades in while doing a damped squash-and-stretch jump
 * above a fixed ground line. Once told to fade out, it snaps back to its resting shape and fades
 * from whatever alpha it had. The phases advance only through Update, and the colour's own alpha
 * scales every alpha written.
 */
using UnityEngine;

public class Letter
{
    // Position:
    protected FixedVector2 m_vTargetPos;
    protected Text m_sprite;
    protected FixedPoint m_fOriginalHeight;
    protected FixedPoint m_fOriginalGround;
    // Timing:
    protected Phase m_fadeIn = new Phase();
    protected Phase m_jump = new Phase();
    protected Phase m_fadeOut = new Phase();
    protected bool m_bFadeOut;
    protected World m_world;
    protected FixedPoint m_fAlphaMax;
    protected FixedPoint m_fAlphaMult;

    public Letter(World world, FixedVector2 vTargetPos, string strLetter, AngelFont font, UnityEngine.Color fontColour, FixedPoint fScale, FixedPoint fWidthMult, int nDepth)
    {
        // Position:
        m_world = world;
        m_vTargetPos = vTargetPos;
        m_sprite = world.Texts.Create();
        m_sprite.Font = font;
        m_sprite.Value = strLetter;
        // The text is sized before Scale is applied, so the recorded height is the unscaled one.
        m_sprite.ResizeToFitTextFix();
        m_fOriginalHeight = m_sprite.Height;
        m_sprite.Colour = fontColour;
        m_sprite.Depth = nDepth;
        m_sprite.CenterPos = vTargetPos;
        m_sprite.Scale = fScale;
        m_sprite.Width *= fWidthMult;
        // The ground is the bottom edge at rest: target y plus half the height. The jump keeps the
        // bottom edge near this line.
        m_fOriginalGround = vTargetPos.y + (m_fOriginalHeight / 2);
        m_fAlphaMult = (FixedPoint)fontColour.a;
    }

    public Text Sprite
    {
        get { return m_sprite; }
        set { m_sprite = value; }
    }

    public void StartToFadeOut()
    {
        m_bFadeOut = true;
        // Restores the resting height and position, so a letter caught mid-jump fades out
        // undistorted. Its current alpha becomes the starting maximum for the fade-out.
        m_sprite.Height = m_fOriginalHeight;
        m_sprite.CenterPos = new FixedVector2(m_sprite.CenterPos.x, m_fOriginalGround - (m_fOriginalHeight / 2));
        m_sprite.Depth = m_sprite.Depth - 1;
        m_fAlphaMax = m_sprite.Alpha;
    }

    public void Update(FixedPoint fDeltaTime)
    {
        if (m_bFadeOut)
        {
            m_fadeOut.Increment(fDeltaTime, Global.Consts.Story.Letters.FadeOutDelay.Default);
            m_sprite.Alpha = m_fAlphaMax * (1f - m_fadeOut.Value) * m_fAlphaMult;
        }
        else
        {
            m_fadeIn.Increment(fDeltaTime, Global.Consts.Story.Letters.FadeInDelay.Default);
            m_jump.Increment(fDeltaTime, Global.Consts.Story.Letters.JumpDelay.Default);
            m_sprite.Alpha = m_fadeIn.Value * m_fAlphaMult;
            // The jump uses the squared phase value t. The bottom lifts by |sin(3πt)| and the top
            // swings by cos(4πt), both damped by (1 - t). At t = 0 the height differs from rest by
            // TopJumpMult times the original height. At t = 1 both terms vanish, leaving the
            // bottom on the ground and the height at its original value.
            FixedPoint tJump = m_jump.Value * m_jump.Value;
            FixedPoint fBottomJumpMult = Global.Consts.Story.Letters.BottomJumpMult.Default;
            FixedPoint fTopJumpMult = Global.Consts.Story.Letters.TopJumpMult.Default;
            FixedPoint fBottomY = m_fOriginalGround - (m_fOriginalHeight * fBottomJumpMult) * MathFixed.Abs(MathFixed.Sin(tJump * 3 * MathFixed.PI)) * (1f - tJump);
            FixedPoint fTopY = m_fOriginalGround - m_fOriginalHeight + fTopJumpMult * m_fOriginalHeight * MathFixed.Cos(tJump * 4 * MathFixed.PI) * (1f - tJump);
            m_sprite.Height = fBottomY - fTopY;
            m_sprite.CenterPos = new FixedVector2(m_sprite.CenterPos.x, (fBottomY + fTopY) / 2);
        }
    }
}
