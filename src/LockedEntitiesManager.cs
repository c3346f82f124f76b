using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Provides methods for locking to one 2D entity to another.
/// Masking is not locked.
/// </summary>
public class LockedEntitiesManager
{
	/// <summary>
	/// Holds one slave/master pair with both entities' centre and scale captured when the lock is
	/// created.
	/// </summary>
	public class LockedEntity
	{
		protected Entity2D m_slaveEntity;
		protected Entity2D m_masterEntity;
		protected FixedVector2 m_vOriginalSlavePos;
		protected FixedPoint m_fOriginalSlaveScale;
		protected FixedVector2 m_vOriginalMasterPos;
		protected FixedPoint m_fOriginalMasterScale;

		public LockedEntity(Entity2D slaveEntity, Entity2D masterEntity)
		{
			m_slaveEntity = slaveEntity;
			m_masterEntity = masterEntity;

			m_vOriginalSlavePos = slaveEntity.CenterPos;
			m_fOriginalSlaveScale = slaveEntity.Scale;
			m_vOriginalMasterPos = masterEntity.CenterPos;
			m_fOriginalMasterScale = masterEntity.Scale;
		}

		public Entity2D SlaveEntity
		{
			get { return m_slaveEntity; }
			set { m_slaveEntity = value; }
		}

		public Entity2D MasterEntity
		{
			get { return m_masterEntity; }
			set { m_masterEntity = value; }
		}

		public void Update()
		{
			// The master's movement and scale are measured against the values captured at lock
			// time, not against the previous frame, so repeated calls do not accumulate drift.
			FixedVector2 vMasterChange = (m_masterEntity.CenterPos - m_vOriginalMasterPos);
			// The ratio divides by the master's scale at lock time, so that scale must be non-zero
			// when Lock is called.
			FixedPoint fMasterScaleRate = m_masterEntity.Scale / m_fOriginalMasterScale;
			FixedPoint fMasterScaleChange = m_masterEntity.Scale - m_fOriginalMasterScale;

			// The slave keeps its original centre, is moved by the same amount as the master, and
			// gets an extra shift from its offset to the master multiplied by the master's scale
			// change relative to its scale at lock time.
			m_slaveEntity.CenterPos = m_vOriginalSlavePos + vMasterChange + (m_vOriginalSlavePos - m_vOriginalMasterPos) * (fMasterScaleChange / m_fOriginalMasterScale);
			// The slave's scale follows the master's proportionally. For example, master 1 to 2
			// and slave 0.5 gives a slave scale of 1.
			m_slaveEntity.Scale = m_fOriginalSlaveScale * fMasterScaleRate;
		}
	}

	/// <summary>
	/// Attuale lista degli oggetti lockati.
	/// </summary>
	protected List<LockedEntity> m_allLockedEntities = new List<LockedEntity>();
	
	/// <summary>
	/// Il costruttore di default.
	/// </summary>
	public LockedEntitiesManager()
	{

	}

	/// <summary>
	/// Restituisce/setta la lista degli oggetti lockati.
	/// </summary>
	public List<LockedEntity> List
	{
		get { return m_allLockedEntities; }
		set { m_allLockedEntities = value; }
	}

	/// <summary>
	/// Lockare due entity, riportando l'entity che deve seguire.
	/// </summary>
	public void Lock(Entity2D slaveEntity, Entity2D masterEntity)
	{
		// Each call adds a new entry even for a slave that is already locked, so a duplicate slave
		// will be updated once per entry.
		LockedEntity lockSelf = new LockedEntity(slaveEntity, masterEntity);
		m_allLockedEntities.Add(lockSelf);
	}

	/// <summary>
	/// Unlock di due entity.
	/// </summary>
	public void Unlock(Entity2D slaveEntity)
	{
		// Removes every lock whose slave matches, whatever its master is. An unknown slave leaves
		// the list unchanged.
		m_allLockedEntities.RemoveAll(delegate(LockedEntity lockedEntity) { return lockedEntity.SlaveEntity == slaveEntity; });
	}
	
	/// <summary>
	/// Chiamata ciclica per aggiornamento del locking movement.
	/// </summary>
	public void Update()
	{
		// Locks are applied in insertion order. Nothing here may call Lock or Unlock during this
		// loop, because changing a List while a foreach runs over it throws.
		foreach (LockedEntity lockedEntity in m_allLockedEntities)
		{
			lockedEntity.Update();
		}
	}
}
