using System;
using System.Collections.Generic;
using UnityEngine;

//
// Keeps track of all warriors which currently exist in the world
//
public class WorldWarriorsManager {
	protected World m_world;
	protected Battle m_battle;
	protected God m_god;

	protected SpaceGrid<WarriorModel> m_grid;

	// List of all warriors
	private LinkedList<WarriorModel> m_allWarriorsList = new LinkedList<WarriorModel>();

	// Warriors by side and type
	protected Dictionary<ESide, LinkedList<WarriorModel>> m_allWarriorsBySide =
		new Dictionary<ESide, LinkedList<WarriorModel>>();
	protected Dictionary<EWarrior, LinkedList<WarriorModel>> m_allWarriorsByType =
		new Dictionary<EWarrior, LinkedList<WarriorModel>>();


	// Internal structure for quick list item deletion
	public class WarriorNodes
	{
		public LinkedListNode<WarriorModel> m_mainListNode;
		public LinkedListNode<WarriorModel> m_bySideListNode;
		public LinkedListNode<WarriorModel> m_byTypeListNode;
	};



	// Construction
	public WorldWarriorsManager(Battle battle)
	{
		m_world = battle.Game.World;
		m_battle = battle;
		m_god = battle.God;
		// Grid covers x from -50 to 50 and y from -30 to 30 in cells of size 1.
		m_grid = new SpaceGrid<WarriorModel>(-50f, 50f, -30f, 30f, 1f);

		// Prepare structure for side list
		foreach (ESide eSide in Enum.GetValues(typeof(ESide)))
		{
			m_allWarriorsBySide[eSide] = new LinkedList<WarriorModel>();
		}		
		// Prepare structure for types list
		foreach (EWarrior eWarrior in Enum.GetValues(typeof(EWarrior)))
		{
			m_allWarriorsByType[eWarrior] = new LinkedList<WarriorModel>();
		}
	}


	#region Public accessors
	// Warrior lists
	public LinkedList<WarriorModel> ListAll
	{
		get { return m_allWarriorsList; }
	}

	public LinkedList<WarriorModel> List(ESide eSide)
	{
		return m_allWarriorsBySide[eSide];
	}

	public LinkedList<WarriorModel> List(EWarrior eWarrior)
	{
		return m_allWarriorsByType[eWarrior];
	}


	public SpaceGrid<WarriorModel> Grid
	{ get { return m_grid; } }
	#endregion



	#region Warrior management
	protected GameObject GetWarriorPrefab(EWarrior eWarrior)
	{
		switch (eWarrior)
		{
			case EWarrior.Mercenary:
				return m_battle.m_prfbMercenary;
			case EWarrior.Knight:
				return m_battle.m_prfbKnight;
			case EWarrior.Paladin:
				return m_battle.m_prfbPaladin;
			// ChiefPaladin shares the Paladin prefab, and SuperMutant below shares the Mutant
			// prefab.
			case EWarrior.ChiefPaladin:
				return m_battle.m_prfbPaladin;
			case EWarrior.Goblin:
				return m_battle.m_prfbGoblin;
			case EWarrior.Orc:
				return m_battle.m_prfbOrc;
			case EWarrior.Mutant:
				return m_battle.m_prfbMutant;
			case EWarrior.SuperMutant:
				return m_battle.m_prfbMutant;
		}
		// Unknown types return null, which Create would then pass to Instantiate.
		return null;
	}


	// Update all warrior positions in the grid
	public void UpdateGrid()
	{
		foreach (WarriorModel warrior in m_allWarriorsList)
		{
			m_grid.UpdateModelPosition(warrior);
		}
	}


	
	// Adding / removing warriors to internal mechanisms
	//
	protected void AddToAllLists(WarriorModel model)
	{
		// The stored nodes let RemoveFromAllLists unlink each list in constant time instead of
		// searching.
		model.WarriorNodes.m_mainListNode = m_allWarriorsList.AddLast(model);
		model.WarriorNodes.m_bySideListNode = m_allWarriorsBySide[model.Side].AddLast(model);
		model.WarriorNodes.m_byTypeListNode = m_allWarriorsByType[model.Warrior].AddLast(model);

		// Only warriors not on the local player's side go into the world's selectable list;
		// RemoveFromAllLists checks SelectableNode for null to match this.
		if (model.Side != m_battle.Game.SharedState.Side)
			model.SelectableNode = m_world.AllSelectablesList.AddLast(model);

		m_grid.AddModel(model);
	}


	/// <summary>
	/// Side and Warrior must be unchanged since AddToAllLists, or the wrong lists are indexed.
	/// Calling this twice passes null nodes to Remove.
	/// </summary>
	protected void RemoveFromAllLists(WarriorModel model)
	{
		m_allWarriorsList.Remove(model.WarriorNodes.m_mainListNode);
		model.WarriorNodes.m_mainListNode = null;

		m_allWarriorsBySide[model.Side].Remove(model.WarriorNodes.m_bySideListNode);
		model.WarriorNodes.m_bySideListNode = null;

		m_allWarriorsByType[model.Warrior].Remove(model.WarriorNodes.m_byTypeListNode);
		model.WarriorNodes.m_byTypeListNode = null;

		if (model.SelectableNode != null)
		{
			m_world.AllSelectablesList.Remove(model.SelectableNode);
			model.SelectableNode = null;
		}

		// Targeting is cleared here so no targeting state keeps pointing at a warrior that has
		// left the lists.
		if (model.Targeted)
		{
			m_battle.TargetingManager.SetVisualTargeting(model, false);
			m_battle.TargetingManager.SetEffectiveTargeting(model, model.Side, false);
		}

		m_grid.RemoveModel(model);
	}
	#endregion


	#region Warrior creation and destruction
	// Create a warrior
	public WarriorModel Create(EWarrior eWarrior)
	{
		WarriorModel model = new WarriorModel();
		model.World = m_world;
		GameObject prfbWarrior = GetWarriorPrefab(eWarrior);
		model.GameObject = (GameObject)GameObject.Instantiate(prfbWarrior);
		model.Warrior = eWarrior;
		model.Side = ItemDataManager.GetWarriorSide(eWarrior);
		model.BoundingShape = new BoundingSphere(model);
		model.Scale = ItemDataManager.GetWarriorScale(eWarrior);
		model.TintColor = Color.white;
		model.Soul = new WarriorSoul(m_battle.Game, m_battle, model, m_god);
		model.CollisionEnabled = true;
		model.WarriorsAttackingCount = 0;

		// Add to lists
		AddToAllLists(model);

		return model;
	}


	// Destroy a warrior
	public void Destroy(WarriorModel model)
	{
		// The soul is dropped before unlinking; the GameObject reference is cleared but the
		// instance itself is not destroyed here.
		model.Soul = null;
		// Remove from lists
		RemoveFromAllLists(model);
		model.GameObject = null;
	}

	#endregion

		
	#region Searching
	
	// Searching for nearest warriors
	public WarriorModel FindNearestWarrior(FixedVector2 vPosition, ESide eSide)
	{
		return m_world.FindNearestModel<WarriorModel>(vPosition, List(eSide));
	}
	public WarriorModel FindNearestWarrior(FixedVector2 vPosition, EWarrior eWarrior)
	{
		return m_world.FindNearestModel<WarriorModel>(vPosition, List(eWarrior));
	}
	public WarriorModel FindAnyWarriorWithinRange(FixedVector2 vPosition, FixedPoint fRange, ESide eSide)
	{
		// Squared range
		FixedPoint fRange2 = fRange * fRange;

		// Chosen enemy warrior
		WarriorModel chosenWarrior = null;

		// Loop of all warriors
		int count = 0;
		foreach (WarriorModel warrior in List(eSide))
		{
			FixedPoint fHealth = warrior.HealthNow;
			// Dead or invisible warriors are ignored, matching the territory check below.
			if (fHealth > 0 && warrior.Visible)
			{
				FixedPoint fDistance2 = ((FixedVector2)warrior.Position - vPosition).SqrMagnitude();
				if (fDistance2 <= fRange2)
				{
					// Among all enemy warriors within our range, choose one at random, with equal probabilities
					//
					++count;
					// Reservoir sampling: the k-th in-range warrior replaces the choice with
					// probability 1/k, so each of the n matches ends up chosen with probability
					// 1/n in one pass. Returns null when none match.
					int r = Global.NetRandom.Range(0, count, "WorldWarriorsManager(207).FindAnyWarriorWithinRange()");
					if (r == 0)
						chosenWarrior = warrior;
				}
			}
		}

		return chosenWarrior;
	}


	// Check if enemies have arrived to our territory
	public bool HaveEnemyWarriorsInOurTerritory(ESide eEnemySide)
	{
		// Side boundary
		FixedPoint fBoundary = 0f;

		foreach (WarriorModel warrior in List(eEnemySide))
		{
			if (warrior.HealthNow > 0 && warrior.Visible)
			{
				// Order's territory is x below 0, the other side's is x above 0, so an Order enemy
				// is in ours above 0 and a Chaos enemy below 0; a warrior exactly at 0 counts for
				// neither.
				if ((eEnemySide == ESide.Order) ?
						warrior.Position.x > fBoundary : 
						warrior.Position.x < fBoundary)
					return true;
			}
		}
		return false;
	}
	#endregion
};
