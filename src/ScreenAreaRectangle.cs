/*
 * Tests integer screen points against an axis-aligned rectangle stored as a centre, width and
 * height. The edge-based constructor converts corner coordinates into that form, and the empty one
 * leaves the fields at their defaults until Setup is called.
 */
using UnityEngine;

public class ScreenAreaRectangle : ScreenArea
{
    // Attributes
    protected FixedVector2 m_vCenterPos;
    protected FixedPoint m_fWidth;
    protected FixedPoint m_fHeight;

    // Operations
    public ScreenAreaRectangle()
    {
    }

    public ScreenAreaRectangle(int nLeft, int nTop, int nRight, int nBottom)
    {
        // Corners may be given in either order, since sizes use absolute differences. Left 0 and
        // right 10 give a centre x of 5 and a width of 10.
        Setup((FixedVector2)new Vector2((nRight + nLeft) * 0.5f, (nTop + nBottom) * 0.5f), (FixedPoint)Mathf.Abs(nRight - nLeft), (FixedPoint)Mathf.Abs(nTop - nBottom));
    }

    public ScreenAreaRectangle(FixedVector2 vCenterPos, FixedPoint fWidth, FixedPoint fHeight)
    {
        Setup(vCenterPos, fWidth, fHeight);
    }

    public FixedVector2 CenterPos { get { return m_vCenterPos; } set { m_vCenterPos = value; } }
    public FixedPoint Width { get { return m_fWidth; } set { m_fWidth = value; } }
    public FixedPoint Height { get { return m_fHeight; } set { m_fHeight = value; } }

    public override bool IsWithinArea(int nPosX, int nPosY)
    {
        // Strict comparisons exclude the edges: with a centre of 5 and a width of 10, x 0 and x 10
        // are both outside.
        return
            MathFixed.Abs(CenterPos.x - nPosX) < m_fWidth * (FixedPoint)0.5f &&
            MathFixed.Abs(CenterPos.y - nPosY) < m_fHeight * (FixedPoint)0.5f;
    }

    public void Setup(FixedVector2 vCenterPos, FixedPoint fWidth, FixedPoint fHeight)
    {
        CenterPos = vCenterPos;
        Width = fWidth;
        Height = fHeight;
    }
}
