/*
 * Generic object pool. Request reuses the most recently released free item or, when none is free,
 * builds one through the subclass's AllocateNewDeactivated, and passes it through Activate before
 * returning it. Release calls Deactivate and puts the item back on the free list. AllocateMax can
 * prefill the free list up to the estimated maximum.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class Pool<T> where T : class
{
    // Attributes
    protected LinkedList<T> m_allFreeItems;
    /// <summary>
    /// Counts only items created inside Request; items made by AllocateMax are not included.
    /// </summary>
    protected int m_nCreatedItems;
    protected int m_nEstimatedMax;

    protected FixedPoint m_fScreenWidth;
    protected FixedPoint m_fScreenHeight;

    // Operations
    public Pool(int nEstimatedMax)
    {
        m_allFreeItems = new LinkedList<T>();
        m_nEstimatedMax = nEstimatedMax;

        // Screen size is read once here, so subclasses activate items with the dimensions in
        // effect when the pool was built.
        m_fScreenWidth = Stage.ScreenWidth;
        m_fScreenHeight = Stage.ScreenHeight;
    }

    public abstract T AllocateNewDeactivated();
    public abstract void Activate(T item);
    public abstract void Deactivate(T item);

    protected void AddDeactivated(T item)
    {
        m_allFreeItems.AddLast(item);
    }

    public T Request()
    {
        T alloc = null;

        if (m_allFreeItems.Count > 0)
        {
            // Taking from the end, where Release adds, makes reuse last-in, first-out.
            alloc = m_allFreeItems.Last.Value;
            m_allFreeItems.RemoveLast();
        }
        else
        {
            alloc = AllocateNewDeactivated();
            m_nCreatedItems++;
        }

        Activate(alloc);
        return alloc;
    }

    public void Release(T item)
    {
        Deactivate(item);

        m_allFreeItems.AddLast(item);
    }

    public void AllocateMax()
    {
        // Tops up from the current free count, so items already handed out are not counted: with 5
        // free and a maximum of 8, three more are made.
        while (m_allFreeItems.Count < m_nEstimatedMax)
        {
            AddDeactivated(AllocateNewDeactivated());
        }
    }
}
