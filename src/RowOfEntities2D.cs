/*
 * Lays out 2D entities in one horizontal row around a centre point, in the order they were added.
 * The row's width is the sum of each entity's scaled width plus Spacing between neighbours, and
 * its height is that of the tallest scaled entity. Setting CenterPos stores the centre and places
 * every entity from left to right. Add, Remove, Spacing and any resize of a member move nothing
 * until CenterPos is set again or UpdateSpritePositions is called. Depth and Alpha are write-only
 * and are pushed to every member.
 */
using System.Collections.Generic;



// Entities can be resized
public class RowOfEntities2D
{
    FixedVector2 m_vCenterPos;
    LinkedList<Entity2D> m_allEntities2D = new LinkedList<Entity2D>();
    /// <summary>
    /// Width counts this gap Count - 1 times, so a single entity adds no spacing.
    /// </summary>
    FixedPoint m_fSpacing = 0;  // number in between



    // public properties

    public LinkedList<Entity2D> AllEntities2D { get { return m_allEntities2D; } }

    public void Add(Entity2D entity)
    {
        m_allEntities2D.AddLast(entity);
    }

    public void Remove(Entity2D entity)
    {
        m_allEntities2D.Remove(entity);
    }

    public FixedPoint Spacing { get { return m_fSpacing; } set { m_fSpacing = value; } }

    public FixedPoint Width
    {
        get
        {
            FixedPoint fWidth = 0;
            if(m_allEntities2D.Count > 0)
            {
                foreach(Entity2D entity in m_allEntities2D)
                {
                    fWidth += entity.Width * entity.Scale;
                }
                // Example: scaled widths 10, 20 and 30 with Spacing 5 give 60 + 2 * 5 = 70. The
                // count check keeps an empty row at 0 instead of -Spacing.
                fWidth += (m_allEntities2D.Count - 1) * Spacing;
            }
            return fWidth;
        }
    }
    public FixedPoint Height
    {
        get
        {
            // An empty row reports height 0.
            FixedPoint fHeight = 0;
            foreach(Entity2D entity in m_allEntities2D)
            {
                FixedPoint fCurrentHeight = entity.Height * entity.Scale;
                fHeight = fCurrentHeight > fHeight ? fCurrentHeight : fHeight;
            }
            return fHeight;
        }
    }
    public int Depth
    {
        set
        {
            foreach(Entity2D entity in m_allEntities2D)
            {
                entity.Depth = value;
            }
        }
    }
    public FixedPoint Alpha
    {
        set
        {
            foreach(Entity2D entity in m_allEntities2D)
            {
                entity.Alpha = value;
            }
        }
    }
    public virtual FixedVector2 CenterPos
    {
        get { return m_vCenterPos; }
        set
        {
            m_vCenterPos = value;
            UpdateSpritePositions();
        }
    }

    public void UpdateSpritePositions()
    {
        // The cursor starts at the row's left edge and walks right, putting each entity's centre
        // half its scaled width past the cursor. Example: centre x 0, widths 10 and 20, spacing 5,
        // total 35: start -17.5, first centre -12.5, cursor -2.5, second centre 7.5.
        FixedVector2 start = m_vCenterPos - new FixedVector2(Width / 2, 0);
        foreach(Entity2D entity in m_allEntities2D)
        {
            FixedPoint halfWidth = entity.Width * entity.Scale * (FixedPoint)0.5f;
            start += new FixedVector2(halfWidth, (FixedPoint)0);
            entity.CenterPos = start;
            start += new FixedVector2(halfWidth + Spacing, (FixedPoint)0);
        }
    }
}
