

/// <summary>
/// Animates one item picture from a start to an end position over ItemConsumptionTime, blending
/// position, shrinking scale and fading alpha from 1 to 0 as a phase rises from MIN. Callers poll
/// FinishedAnimation and then call DestroyPic, which nulls the sprite, so Update must not run
/// afterwards.
/// </summary>
public class ConsumedItem
{
    protected Sprite2D m_itemPic;
    protected FixedVector2 m_vConsumedStartPos;
    protected FixedVector2 m_vConsumedEndPos;
    protected Phase m_animationPhase = new Phase(Phase.MIN);

    public ConsumedItem(Sprite2D itemPic, FixedVector2 vConsumedStartPos, FixedVector2 vConsumedEndPos)
    {
        m_itemPic = itemPic;
        m_vConsumedStartPos = vConsumedStartPos;
        m_vConsumedEndPos = vConsumedEndPos;
    }


    /// <summary> Destroy pic from World </summary>
    public void DestroyPic(World world)
    {
        world.Sprites.Destroy(m_itemPic); 
        m_itemPic = null;
    }


    /// <summary> Update animation </summary>
    public void Update(FixedPoint fDeltaTime)
    {
        m_animationPhase.Increment(fDeltaTime, Global.Consts.UI.Marketplace.ItemConsumptionTime);

        m_itemPic.CenterPos = m_animationPhase.BlendFromTo(m_vConsumedStartPos, m_vConsumedEndPos);
        m_itemPic.Scale     = m_animationPhase.BlendFromTo(1, Global.Consts.UI.Marketplace.ItemPicConsumedScale);
        // Squaring makes the shrink speed up; e.g. a blended scale of 0.5 becomes 0.25.
        m_itemPic.Scale *= m_itemPic.Scale;
        m_itemPic.Alpha     = m_animationPhase.BlendFromTo(1, 0);
    }


    /// <summary> Is animation finished? </summary>
    public bool FinishedAnimation()
    {
        return m_animationPhase.IsAtMax();
    }
} // end ConsumedItem
