/*
 * Tracks targeted models on two separate tracks. Effective targeting keeps per-side linked lists
 * of models that passed the CanTarget checks. Visual targeting owns marker models that follow
 * their targets around. Each model stores its own LinkedListNode for either track, so disable
 * calls can remove it directly without searching. Init must supply the Battle before any check or
 * marker call, because these read its flags, prefab, sound and world. Update then animates every
 * marker each frame.
 */
using UnityEngine;
using System.Collections.Generic;

//############################################################################
public class TargetingManager
{
	/// <summary>
	/// Pairs a targeted model with its marker model and with the phase driving the marker's pulse;
	/// SetVisualTargeting creates and destroys these entries.
	/// </summary>
	public class VisualTarget {

		//#####
		protected Model m_targetModel;
		public Model TargetModel { get { return m_targetModel; } set { m_targetModel = value; } }
			
		protected Model m_markerModel;
		public Model MarkerModel { get { return m_markerModel; } set { m_markerModel = value; } }

		protected Phase m_sizePhase = new Phase();
		public Phase SizePhase { get { return m_sizePhase; } set { m_sizePhase = value; } }

		//#####

	}; //End of class VisualTarget

	//#####
	protected Battle m_battle;

	/// <summary>
	/// Owns the VisualTarget entries, and each target model's VisualTargetingNode points into this
	/// list.
	/// </summary>
	protected LinkedList<VisualTarget> m_visualTargetsList = new LinkedList<VisualTarget>();
	public LinkedList<Model> m_targetedOrderModelsList = new LinkedList<Model>();
	public LinkedList<Model> m_targetedChaosModelsList = new LinkedList<Model>();

	//#####
	public TargetingManager() {
	}

	//# Public Interface.
	//-----------------------
	public void Init(Battle battle) {
		m_battle = battle;
	}

	public int TargetedModelsCount(ESide eSide) {
		// Any side other than Order falls through to the Chaos list.
		LinkedList<Model> oTargetedModelsList = eSide == ESide.Order ? m_targetedOrderModelsList : m_targetedChaosModelsList;
		return oTargetedModelsList.Count;
	}

	public bool IsAnyModelTargeted(ESide eSide) {
		return TargetedModelsCount(eSide) > 0;
	}

	//# Hooks.
	//------------------------
	public bool IsVisuallyTargeted(Model targetModel) {
		foreach (VisualTarget oVisualTarget in m_visualTargetsList) {  
			if (oVisualTarget.TargetModel == targetModel) { 
				return true;
			}
		}
		return false;
	}

	public bool CanTargetLevelObj(LevelObjModel targetModel) {

		if (m_battle.TargetingEnabled == false) {
			return false;
		}

		if (targetModel == null) {
			return false;
		}

		if (targetModel.Soul == null) {
			return false;
		}

		if (targetModel.LevelObj == ELevelObj.None) {
			return false;
		}

		if (targetModel.Soul.LevelObjState != ELevelObjState.Building &&
		    targetModel.Soul.LevelObjState != ELevelObjState.Normal) {
			return false;
		}

		if (targetModel.Destructable == false) {
			return false;
		}

		// A zero SelectingThisBuildingPos means no restriction; once it is set, only the level
		// object at exactly that position passes.
		if (m_battle.SelectingThisBuildingPos != (FixedVector3) Vector3.zero &&
		    targetModel.Position != m_battle.SelectingThisBuildingPos) {
			return false;
		}

		// In orcs-only selection no level object can be targeted.
		if (m_battle.SelectingOnlyOrcsEnabled) {
			return false;
		}

		return true;
	}

	public bool CanTargetWarrior(WarriorModel targetModel) {

		if (m_battle.TargetingEnabled == false) {
			return false;
		}

		if (targetModel == null) {
			return false;
		}

		if (targetModel.HealthNow <= (FixedPoint) 0.0f) {
			return false;
		}

		if (targetModel.Visible == false) {
			return false;
		}

		if (targetModel.Soul.State != EWarriorState.Moving &&
		    targetModel.Soul.State != EWarriorState.Attacking) {
			return false;
		}

		// While a building position is being selected, no warrior passes.
		if (m_battle.SelectingThisBuildingPos != (FixedVector3) Vector3.zero) {
			return false;
		}

		if (m_battle.SelectingOnlyOrcsEnabled && targetModel.Warrior != EWarrior.Orc) {
			return false;
		}

		// A non-zero warrior position limits targets to a distance of 1 from it; for example, a
		// warrior 0.8 away passes and one 1.2 away fails.
		if (m_battle.SelectingThisWarriorPos != (FixedVector3) Vector3.zero) {
			if ((targetModel.Position - m_battle.SelectingThisWarriorPos).Magnitude() > (FixedPoint) 1) {
				return false;
			}
		}

		return true;
	}

	public bool CanTargetModel(Model targetModel) {

		// Anything that is not a level object is cast with as, so a non-warrior becomes null and
		// the null check in CanTargetWarrior rejects it.
		return targetModel is LevelObjModel
				   ? CanTargetLevelObj(targetModel as LevelObjModel)
				   : CanTargetWarrior(targetModel as WarriorModel);
	}

	public void SetVisualTargeting(Model targetModel, bool bEnabled) {

		if (bEnabled)
		{
			// The stored node prevents a second marker for the same model, so the selection sound
			// also plays only on the first enable.
			if (targetModel.VisualTargetingNode == null)
			{								
				VisualTarget oVisualTarget = new VisualTarget();
				oVisualTarget.TargetModel = targetModel;
				
				oVisualTarget.MarkerModel = m_battle.Game.World.Models.Create(m_battle.m_prfbTargetBuilding);
				oVisualTarget.MarkerModel.Position = new FixedVector3(
					targetModel.Position.x,
					targetModel.Position.y, 
					Global.Consts.Battle.OtherObjects.TargetingMarker.PosZ);

				// This is the same base scale that Update later multiplies by its pulse factor.
				oVisualTarget.MarkerModel.Scale = targetModel.Radius * Global.Consts.Battle.OtherObjects.TargetingMarker.Scale;
				
				targetModel.VisualTargetingNode = m_visualTargetsList.AddLast(oVisualTarget);

				m_battle.Game.SoundPlayer.PlayOneShot(m_battle.m_sndSelected);
			}
		}
		else
		{
			if (targetModel.VisualTargetingNode != null)
			{											
				VisualTarget oVisualTarget = targetModel.VisualTargetingNode.Value;
				// The marker is destroyed first, while the node's Value still gives access to it.
				m_battle.Game.World.Models.Destroy(oVisualTarget.MarkerModel);

				m_visualTargetsList.Remove(targetModel.VisualTargetingNode);
				targetModel.VisualTargetingNode = null;
			}
		}
	}

	public void SetEffectiveTargeting(Model targetModel, ESide eEffectiveSideOfTargetModel, bool bEnabled) {

		LinkedList<Model> oTargetedModelsList = eEffectiveSideOfTargetModel == ESide.Order ? m_targetedOrderModelsList : m_targetedChaosModelsList;

		// Enabling an already targeted model, or disabling an untargeted one, matches neither
		// branch and changes nothing.
		bool bAlreadyTargetingThisModel = targetModel.Targeted;
		
		if (bAlreadyTargetingThisModel && bEnabled == false)
		{
			oTargetedModelsList.Remove(targetModel.EffectiveTargetingNode);
			targetModel.EffectiveTargetingNode = null;
		}
		else if (bAlreadyTargetingThisModel == false && bEnabled)
		{
			// Validity is checked only when adding, so a model already in the list stays there
			// even if it later fails CanTargetModel.
			bool bValidTarget = CanTargetModel(targetModel);
			
			if (bValidTarget)
			{
				targetModel.EffectiveTargetingNode = oTargetedModelsList.AddLast(targetModel);
			}
		}
	}

	public void Update(FixedPoint fDeltaTime) {

		// All markers share one grey tint, halved from 0.25 to 0.125 when the camera forces the
		// GUI dim.
		FixedPoint fBaseIntensity = m_battle.Game.World.ActiveCamera.ForceDimGUI ? (FixedPoint) 0.125f : (FixedPoint) 0.25f;
		Color oTintColor = new Color(fBaseIntensity.ToFloat(), fBaseIntensity.ToFloat(), fBaseIntensity.ToFloat(), 1.0f);

		foreach (VisualTarget oVisualTarget in m_visualTargetsList) {  
			oVisualTarget.SizePhase.IncrementCycled(fDeltaTime, Global.Consts.Battle.OtherObjects.TargetingMarker.SizeAnimationDuration);
			// The sine keeps the factor within 1 plus or minus SizeAnimationScale, so markers
			// pulse around their static scale.
			FixedPoint fCurrentSizeScale = 1.0f + MathFixed.Sin(oVisualTarget.SizePhase.Value * MathFixed.PI * 2) * Global.Consts.Battle.OtherObjects.TargetingMarker.SizeAnimationScale;

			oVisualTarget.MarkerModel.Position = new FixedVector3(
				oVisualTarget.TargetModel.Position.x, 
				oVisualTarget.TargetModel.Position.y, 
				Global.Consts.Battle.OtherObjects.TargetingMarker.PosZ);
			
			oVisualTarget.MarkerModel.Scale = oVisualTarget.TargetModel.Radius * Global.Consts.Battle.OtherObjects.TargetingMarker.Scale * (fCurrentSizeScale);
			// Rotation accumulates each frame, turning at RotationSpeed per unit of time.
			oVisualTarget.MarkerModel.Rotation += fDeltaTime * Global.Consts.Battle.OtherObjects.TargetingMarker.RotationSpeed;

			oVisualTarget.MarkerModel.TintColor = oTintColor;
		}
	}

	//#####
}; //End of class TargetingManager
