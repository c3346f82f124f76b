/*
 * A 2D entity drawn from a FastTexture. Assigning a texture also sets NativeTextureID, or 0 for
 * null. The resize methods set Width and Height from the texture's size, either raw, scaled per
 * axis by Stage.FixX/FixY, or scaled uniformly. Each resize needs a texture.
 */
using UnityEngine;



public class Sprite2D : Entity2D
{
    // private
    private FastTexture m_texture;

    // public properties
    public FastTexture  Texture
    {
        get { return m_texture; }
        set
        {
            if(m_texture != value)
            {
                m_texture = value;
                NativeTextureID = m_texture != null ? m_texture.MainTextureUniqueID : 0;
            }
        }
    }

    public void ResizeToTexture()
    {
		Width = (FixedPoint)m_texture.Width;
		Height = (FixedPoint)m_texture.Height;
    }
	public void ResizeToTextureFix()
	{
		Width = (FixedPoint)m_texture.Width * Stage.FixX;
		Height = (FixedPoint)m_texture.Height * Stage.FixY;
	}
	public void ResizeToTextureFixNoStretch()
	{
		// Uses the smaller factor on both axes to keep the aspect ratio. Example: FixX 1.5 and
		// FixY 1.2 scale both by 1.2.
		FixedPoint fFix = MathFixed.Min(Stage.FixX, Stage.FixY);
		Width = (FixedPoint)m_texture.Width * fFix;
		Height = (FixedPoint)m_texture.Height * fFix;
    }
}
