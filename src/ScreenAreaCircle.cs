/// <summary>
/// Tests integer screen points against a circle whose centre is truncated to whole units; points on
/// the circle count as inside. UseOnlyBottom further requires y not less than the centre's, and
/// UseOnlyRight requires x not less than the centre's. Example: centre (10,10), radius 5, point
/// (13,14) gives 9+16=25, which does not exceed 25, and it passes both limits since 14 and 13 are
/// at least 10.
/// </summary>
public class ScreenAreaCircle : ScreenArea
{
    // Attributes
    protected FixedPoint m_fX;
    protected FixedPoint m_fY;
    protected FixedPoint m_fRadius;
    protected bool m_bUseOnlyBottom;
    protected bool m_bUseOnlyRight;

    // Operations
    public ScreenAreaCircle(FixedPoint fX, FixedPoint fY, FixedPoint fRadius)
    {
        m_fX = fX;
        m_fY = fY;
        m_fRadius = fRadius;
    }

    public FixedPoint X { get { return m_fX; } set { m_fX = value; } }
    public FixedPoint Y { get { return m_fY; } set { m_fY = value; } }
    public FixedPoint Radius { get { return m_fRadius; } set { m_fRadius = value; } }
    public bool UseOnlyBottom { get { return m_bUseOnlyBottom; } set { m_bUseOnlyBottom = value; } }
    public bool UseOnlyRight { get { return m_bUseOnlyRight; } set { m_bUseOnlyRight = value; } }

    public override bool IsWithinArea(int nPosX, int nPosY)
    {
        int fPosX = m_fX.ToInt();
        int fPosY = m_fY.ToInt();

        float nDistance = ((nPosX - fPosX) * (nPosX - fPosX)) + ((nPosY - fPosY) * (nPosY - fPosY));
        bool bIsInRadius = nDistance <= (m_fRadius * m_fRadius).ToFloat();

        bool bIsInBottom = m_bUseOnlyBottom ? nPosY >= fPosY : true;
        bool bIsInRight = m_bUseOnlyRight ? nPosX >= fPosX : true;

        bool bIsInArea = bIsInRadius && bIsInBottom && bIsInRight;
        return bIsInArea;
    }
}
