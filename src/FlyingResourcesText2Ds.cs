/*
 * Owns the screen-space rising labels. Create takes one from a FlyingResourcesText2DPool and
 * tracks it as active. Update first releases labels that finished on an earlier frame, then
 * animates the rest with the camera's GUI alpha. Finished labels report through
 * m_oldFlyingResourcesTextList, which is handed to the pool, so the active list changes only
 * outside its own enumeration.
 */
using System.Collections.Generic;

public class FlyingResourcesText2Ds
{
    protected Battle m_battle;
    protected FlyingResourcesText2DPool m_pool;
    protected List<object> m_activeFlyingResourcesTextList;
    protected List<object> m_oldFlyingResourcesTextList;

    public FlyingResourcesText2Ds(Battle battle, int nEstimatedMax, int nDepth)
    {
        m_battle = battle;
        m_activeFlyingResourcesTextList = new List<object>(nEstimatedMax);
        m_oldFlyingResourcesTextList = new List<object>(nEstimatedMax);
        m_pool = new FlyingResourcesText2DPool(battle, battle.Game.World, m_oldFlyingResourcesTextList, nEstimatedMax, nDepth);
    }

    protected void RemoveOldFlyingResourcesText()
    {
        foreach (FlyingResourcesText2D flyingResourceText in m_oldFlyingResourcesTextList)
        {
            Destroy(flyingResourceText);
        }

        m_oldFlyingResourcesTextList.Clear();
    }

    public FlyingResourcesText2D Create()
    {
        FlyingResourcesText2D flyingResourceText = m_pool.Request();
        m_activeFlyingResourcesTextList.Add(flyingResourceText);
        
        return flyingResourceText;
    }

    public void Destroy(FlyingResourcesText2D flyingResourceText)
    {
        // Remove changes nothing if the label is not tracked, but the pool release still runs.
        m_activeFlyingResourcesTextList.Remove(flyingResourceText);
        m_pool.Release(flyingResourceText);
    }

    public void AllocateMax()
    {
        m_pool.AllocateMax();
    }

    public void Update(FixedPoint fDeltaTime)
    {
        // Runs before the loop because removing from m_activeFlyingResourcesTextList while
        // enumerating it would throw.
        RemoveOldFlyingResourcesText();

        FixedPoint nAlpha = m_battle.Game.World.ActiveCamera.GUIAlphaMult;
        foreach (FlyingResourcesText2D flyingResourceText in m_activeFlyingResourcesTextList)
        {
            flyingResourceText.Update(fDeltaTime, nAlpha);
        };
    }
}
