/*
 * Treats a list of screen areas as their union.
 */
using System.Collections.Generic;

public class MultiScreenArea : ScreenArea
{
    // Attributes
    protected List<ScreenArea> m_list = new List<ScreenArea>();

    // Accessors
    public List<ScreenArea> List { get { return m_list; } }

    // Operations
    public override bool IsWithinArea(int nPosX, int nPosY)
    {
        // Returns true as soon as any member contains the point, so an empty list contains
        // nothing.
        foreach (ScreenArea area in List)
        {
            if (area.IsWithinArea(nPosX, nPosY))
                return true;
        }
        return false;
    }
}
