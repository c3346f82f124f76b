/*
 * Fixed-capacity array queue of waypoints, plus the waypoint type holding a 2D position, reach
 * distance and kind. WayQueue is filled with Enqueue, locked by Finalise, read in order by Dequeue
 * and reset for reuse by Clear.
 */
using UnityEngine;

class WayQueue
{
    /// <summary>
    /// Capacity is fixed at construction; the parameterless constructor makes it 0, and enqueuing
    /// past capacity throws from the array index.
    /// </summary>
    private Waypoint[] m_WayQueue;
    private uint m_NextPosition;
    private uint m_ReadPosition;
    private bool m_Finalised;

    public WayQueue()
    {
        m_WayQueue = new Waypoint[ 0 ];
    }

    public WayQueue( uint size )
    {
        m_WayQueue = new Waypoint[ size ];
    }

    public void Enqueue( Waypoint wp )
    {
        if ( m_Finalised )
        {
            return;
        }

        m_WayQueue[ m_NextPosition ] = wp;
        m_NextPosition++;
    }

    public void Finalise()
    {
        m_Finalised = true;
    }

    public void Clear()
    {
        // Only the positions and the lock are reset; old entries stay in the array until
        // overwritten.
        m_NextPosition = 0;
        m_ReadPosition = 0;
        m_Finalised = false;
    }

    public Waypoint Dequeue()
    {
        // Returns the oldest unread waypoint, or null when all written waypoints have been read.
        if ( m_ReadPosition >= m_NextPosition )
        {
            return null;
        }
        return m_WayQueue[ m_ReadPosition++ ];
    }
}

/// <summary>
/// A 2D Waypoint
/// </summary>
public class Waypoint
{
    public enum EType
    {
        Waypoint,
        Attack,
        Disband
    }

    protected EType m_Type;

    protected FixedVector2 m_Position;
    
    protected FixedPoint m_fReachDistance = 0;

    public Waypoint( FixedVector2 Pos, FixedPoint fReachDistance )
    {
        m_Position = Pos;
        m_fReachDistance = fReachDistance;
        // This is the only constructor, so every Waypoint starts as EType.Waypoint; Type has no
        // setter, leaving m_Type to derived classes.
        m_Type = EType.Waypoint;
    }

    public FixedVector2 Position
    {
        get { return m_Position; }
        set { m_Position = value; }
    }

    public FixedPoint ReachDistance
    {
        get { return m_fReachDistance; }
        set { m_fReachDistance = value; }
    }

    public EType Type
    {
        get { return m_Type; }
    }
}
