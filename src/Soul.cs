/*
 * Abstract base holding game, God and linked-list node references through unchecked accessors.
 */
using System.Collections.Generic;

public abstract class Soul
{
	protected Game m_game;
	protected God m_god;
	protected LinkedListNode<Soul> m_node;

	public Game Game
	{
		get
		{
			return m_game;
		}
		set
		{
			m_game = value;
		}
	}
	public God God
	{
		get
		{
			return m_god;
		}
		set
		{
			m_god = value;
		}
	}
	public LinkedListNode<Soul> Node
	{
		get
		{
			return m_node;
		}
		set
		{
			m_node = value;
		}
	}
	
	/// <summary>
	/// Each subclass defines how it advances for the elapsed fixed-point time.
	/// </summary>
	public abstract void Update(FixedPoint fDeltaTime);
}
