/*
 * Base class for game stages run as Unity components. It holds screen-size scale factors shared by
 * all stages, the Game reference that StageManager assigns, and an update event that UpdateWorld
 * raises with each frame's delta. Handlers are tracked in a list so SetupWorld can drop all of
 * them before a subclass registers its own.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class Stage : MonoBehaviour
{
	#region Fields

	public class UpdateEventArgs : EventArgs
	{
		private FixedPoint	m_fDeltaTime;

		public UpdateEventArgs(FixedPoint fDeltaTime)
		{
			m_fDeltaTime = fDeltaTime;
		}

		public FixedPoint GetDeltaTime()
		{
			return m_fDeltaTime;
		}
	}

	/// <summary>
	/// Static, shared by every stage, and only changed by UpdateFixVariables.
	/// </summary>
	protected static FixedPoint 	m_fFixX = 0;
	protected static FixedPoint 	m_fFixY = 0;
	protected static FixedPoint 	m_fFixNoStretch = 0;
	protected static int		m_nScreenWidth = 0;
	protected static int		m_nScreenHeight = 0;

	private Game	m_game;
	private EventHandler	m_updateEvent;

	protected List<EventHandler>	m_allEventHandlers = new List<EventHandler>();

	#endregion Fields

	#region Methods

	public static FixedPoint FixX
	{
		get { return m_fFixX; }
	}

	public static FixedPoint FixY
	{
		get { return m_fFixY; }
	}

	public static FixedPoint FixNoStretch
	{
		get { return m_fFixNoStretch; }
	}

	public static int ScreenWidth
	{
		get { return m_nScreenWidth; }
	}

	public static int ScreenHeight
	{
		get { return m_nScreenHeight; }
	}

	/// <summary>
	/// Scale factors are relative to an 800x480 reference screen. For example, 1280x480 gives FixX
	/// 1.6 and FixY 1, and FixNoStretch takes the smaller, 1, so uniform scaling never overflows
	/// either axis.
	/// </summary>
	public static void UpdateFixVariables()
	{
		m_nScreenWidth = Screen.width;
		m_nScreenHeight = Screen.height;

		m_fFixX = (FixedPoint)((m_nScreenWidth * 1.0f)/800.0f);
		m_fFixY = (FixedPoint)((m_nScreenHeight * 1.0f)/480.0f);
		m_fFixNoStretch = MathFixed.Min(m_fFixX, m_fFixY);
	}

	public Game Game
	{
		get { return m_game; }
		set { m_game = value; }
	}

	/// <summary>
	/// Custom accessors keep the delegate and the handler list in step, which RemoveAllUpdateEvents
	/// relies on.
	/// </summary>
	public event EventHandler UpdateEvent
	{
		add
		{
			m_updateEvent += value;
			m_allEventHandlers.Add(value);
		}
		remove
		{
			m_updateEvent -= value;
			m_allEventHandlers.Remove(value);
		}
	}

	/// <summary>
	/// Clearing handlers first keeps a repeated setup from leaving earlier handlers subscribed;
	/// overrides call this before adding their own.
	/// </summary>
	public virtual void SetupWorld(World world)
	{
		RemoveAllUpdateEvents();
	}

	public virtual void CleanupWorld(World world)
	{
	}

	protected void RemoveAllUpdateEvents()
	{
		// Each removal goes through the event accessor, which also removes the entry from the
		// list, so the count shrinks on every pass.
		while(m_allEventHandlers.Count > 0)
		{
			EventHandler handler = m_allEventHandlers[0];
			this.UpdateEvent -= handler;
		}
	}

	public virtual void UpdateWorld(World world, FixedPoint fDeltaTime)
	{
		if(m_updateEvent != null)
		{
			UpdateEventArgs a = new UpdateEventArgs(fDeltaTime);
			m_updateEvent(this, a);
		}
	}

	public virtual void RenderParticles(World world)
	{
	}

	#endregion Methods
}
