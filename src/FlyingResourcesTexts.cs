/*
 * Owns the world-space rising labels, in the same way as the screen-space manager but with
 * FlyingResourcesText and its pool. Labels that finish during Update land in
 * m_oldFlyingResourcesTextList, which is shared with the pool at construction. The next Update
 * destroys them before animating the rest.
 */
using System.Collections.Generic;

public class FlyingResourcesTexts
{
    protected Battle m_battle;
    protected FlyingResourcesTextPool m_pool;
    protected List<object> m_activeFlyingResourcesTextList;
    protected List<object> m_oldFlyingResourcesTextList;

    public FlyingResourcesTexts(Battle battle, int nEstimatedMax, int nDepth)
    {
        m_battle = battle;
        // These are initial capacities only; both lists grow past nEstimatedMax if needed.
        m_activeFlyingResourcesTextList = new List<object>(nEstimatedMax);
        m_oldFlyingResourcesTextList = new List<object>(nEstimatedMax);
        m_pool = new FlyingResourcesTextPool(battle, battle.Game.World, m_oldFlyingResourcesTextList, nEstimatedMax, nDepth);
    }

    protected void RemoveOldFlyingResourcesText()
    {
        // Each entry is cast to FlyingResourcesText. Destroy edits only the active list, so
        // enumerating the old list here is allowed, and the Clear afterwards keeps a label from
        // being released twice.
        foreach (FlyingResourcesText flyingResourceText in m_oldFlyingResourcesTextList)
        {
            Destroy(flyingResourceText);
        }

        m_oldFlyingResourcesTextList.Clear();
    }

    public FlyingResourcesText Create()
    {
        FlyingResourcesText flyingResourceText = m_pool.Request();
        m_activeFlyingResourcesTextList.Add(flyingResourceText);

        return flyingResourceText;
    }

    public void Destroy(FlyingResourcesText flyingResourceText)
    {
        m_activeFlyingResourcesTextList.Remove(flyingResourceText);
        m_pool.Release(flyingResourceText);
    }

    public void AllocateMax()
    {
        m_pool.AllocateMax();
    }

    public void Update(FixedPoint fDeltaTime)
    {
        RemoveOldFlyingResourcesText();

        FixedPoint nAlpha = m_battle.Game.World.ActiveCamera.GUIAlphaMult;
        foreach (FlyingResourcesText flyingResourceText in m_activeFlyingResourcesTextList)
        {
            flyingResourceText.Update(fDeltaTime, nAlpha);
        };
    }
}
