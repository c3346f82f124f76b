/*
 * Root entity type holding its World; once a World is set, any later assignment throws.
 */
using System;

public abstract class Entity
{
	private World m_world = null;
	
	//-------------------
	
	public Entity()
	{
	}
	
	public World World
	{
		get { return m_world; }
		set
		{
			if (m_world == null)
			{
				m_world = value;
			}
			else
			{
				throw new Exception("World variable of entity should be set only once and by the world.");
			}
		}
	}
}
