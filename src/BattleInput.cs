/*
 * Turns each frame's stylus, touch and mouse-wheel input into camera motion, model selection,
 * marketplace scrolling and dragging, and purchases of buildings, warriors, enchantments and
 * spells. Update is the entry point and is meant to run once per frame with the frame's delta
 * time. It works as a state machine on m_eStylusDownReason: the reason is chosen on the first
 * pressed frame, moved on while the stylus stays down, and resolved on the first released frame,
 * after which it returns to None. Drags and pinches feed inertial speeds that
 * GroundInertialMovement keeps applying and damping. Purchases that lack resources can be stored
 * in InGamePurchaseStates and are carried out in a later Update once MakePurchases is set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BattleInput {
	/// <summary>
	/// Gesture kind for the current press. It is picked on the first frame the stylus is down and
	/// drives which branch of Update runs while the stylus is held and on release; None means no
	/// press is being tracked.
	/// </summary>
	public enum EStylusDownReason: int {
		None = 0,
		InteractWithUI,
		DragOrSelect,
		Drag,
		Marketplace,
		MarketplaceItem,
		MarketplaceScroll,
		Zoom,
		Helper,

		MAX
	}


	/// <summary>
	/// Snapshot of a two-finger gesture for one frame: both screen positions, the ground point
	/// under their midpoint, the ground-space distance and heading between the two touched ground
	/// points, and their screen-space spacing.
	/// </summary>
	protected class TouchMetrics {
		protected List<FixedVector2> m_vScreenPosList = new List<FixedVector2>(2);
		protected FixedVector3 m_vGroundPos = FixedVector3.zero;
		protected FixedPoint m_fDistance = 0;
		protected FixedPoint m_fAngle = 0;
		protected FixedPoint m_fTouchesDistance = 0;

		/// <summary>
		/// Two zero entries are added up front so that GetTouchMetricsFromFrameTouches can assign
		/// indices 0 and 1 directly; with any other finger count the list stays at two zero
		/// positions.
		/// </summary>
		public TouchMetrics() {
			m_vScreenPosList.Add(FixedVector2.zero);
			m_vScreenPosList.Add(FixedVector2.zero);
		}

		public List<FixedVector2> ScreenPosList {
			get { return m_vScreenPosList; }
			set { m_vScreenPosList = value; }
		}

		public FixedVector3 GroundPos {
			get { return m_vGroundPos; }
			set { m_vGroundPos = value; }
		}

		public FixedPoint Distance {
			get { return m_fDistance; }
			set { m_fDistance = value; }
		}

		public FixedPoint Angle {
			get { return m_fAngle; }
			set { m_fAngle = value; }
		}

		public FixedPoint TouchesDistance {
			get { return m_fTouchesDistance; }
			set { m_fTouchesDistance = value; }
		}
	}


	/// <summary>
	/// When false, DragOrSelect still turns into Drag once the finger leaves the activation area,
	/// but the camera is not moved.
	/// </summary>
	protected bool m_bDragEnabled = true;
	/// <summary>
	/// Gates both the direct marketplace scroll during a drag and the momentum scroll in
	/// AutoScrollMarketplace.
	/// </summary>
	protected bool m_bMarketScrollEnabled = true;
	/// <summary>
	/// When true, MoveItem pins the dragged item to the target x and clamps its y instead of
	/// letting it follow the stylus.
	/// </summary>
	protected bool m_bLimitedItemDrag = false;

	protected Battle m_battle;
	protected Stylus m_stylus;
	protected World m_world;
	protected ESide m_eSide;
	protected RelatedButtons m_relatedButtons;
	protected BattleMarket m_marketplace;
	protected Tutorial m_tutorial;
	protected Texts m_texts;

	protected Model m_selectedModel;
	protected Model m_lastSelectedModel;
	/// <summary>
	/// Current gesture; every release branch of Update, and FinalizeItemConsumption, sets it back
	/// to None.
	/// </summary>
	protected BattleInput.EStylusDownReason m_eStylusDownReason = BattleInput.EStylusDownReason.None;
	/// <summary>
	/// Screen point where the current press began, used as the reference for the activation
	/// distance and for the vertical pull that lifts a marketplace item out of the strip.
	/// </summary>
	protected FixedVector2 m_vStylusDownScreenPos = FixedVector2.zero;
	/// <summary>
	/// Stylus position from the previous held frame. It gives the horizontal scroll delta, and the
	/// release branches select at this point because it is the last position seen while the stylus
	/// was down.
	/// </summary>
	protected FixedVector2 m_vLastStylusScreenPos = FixedVector2.zero;
	/// <summary>
	/// Smoothed stylus trail for camera dragging: on each held frame New moves halfway toward the
	/// real stylus and Old keeps the previous New. Example: New at x 100 and stylus at 120 gives
	/// Old 100 and New 110.
	/// </summary>
	protected FixedVector2	m_vStylusSlowScreenPosOld = FixedVector2.zero;
	protected FixedVector2	m_vStylusSlowScreenPosNew = FixedVector2.zero;
	protected FixedVector2	m_vMarketHelperPos = FixedVector2.zero;
	/// <summary>
	/// The two most recent press times (real time since startup) and positions. The double-tap zoom
	/// on release compares the current time and position with the press before the current one.
	/// </summary>
	protected FixedPoint	m_fPreLastTapGameTime = 0.0f;
	protected FixedVector2	m_vPreLastTapScreenPos = FixedVector2.zero;
	protected FixedPoint	m_fLastTapGameTime = 0.0f;
	protected FixedVector2	m_vLastTapScreenPos = FixedVector2.zero;
	protected int m_nMarketplaceTapCount = 0;
	/// <summary>
	/// Momentum for the marketplace strip, blended from the drag velocity and decayed in
	/// AutoScrollMarketplace; a purchase release sets it to zero.
	/// </summary>
	protected float m_fMarketplaceAutoScrollSpeed = 0.0f;
	protected FixedPoint m_fMarketplaceAutoScrollTime = 0.0f;
	protected bool m_bPrevStylusState = false;
	/// <summary>
	/// Set false when a tap on the field is released without selecting anything, and back to true
	/// on the next frame with no press in progress; the item hold timer only advances while it is
	/// false.
	/// </summary>
	protected bool m_bReleasedStylus = true;
	/// <summary>
	/// Marketplace item that was under the finger on the previous frame, so the hold timer only
	/// advances while the same item stays under it.
	/// </summary>
	protected MarketplaceItem m_prevMarketItem;
	/// <summary>
	/// Level object chosen on the previous tap release; tapping the same object again shows its
	/// helper text.
	/// </summary>
	protected LevelObjModel m_prevLvlObjModel;
	protected EGameState m_PrevGameState = EGameState.Playing;
	/// <summary>
	/// Hold timer for a marketplace item. While it is at its maximum a tap release on the field
	/// skips selection, and FinalizeItemConsumption resets it to Phase.MIN.
	/// </summary>
	protected Phase m_ItemHoldPhase = new Phase();
	/// <summary>
	/// When true, the next two-finger frame only records touch positions instead of computing
	/// deltas, so a fresh pinch does not jump the camera by the gap between old and new fingers.
	/// </summary>
	protected bool m_bReinitMultitouch = true;
	/// <summary>
	/// Smoothed touch positions from the previous and current frame, filled by
	/// UpdateLastFrameTouches.
	/// </summary>
	protected List<FixedVector2> m_oldFrameTouchesList = new List<FixedVector2>(2);
	protected List<FixedVector2> m_currentFrameTouchesList = new List<FixedVector2>(2);
	/// <summary>
	/// Inertial camera state: pan velocity in world units per second, the ground pivot that
	/// rotation and zoom inertia act around, rotation speed in degrees per second, change in camera
	/// distance per second, and the time accumulated for the fixed-rate damping loop.
	/// </summary>
	protected UnityEngine.Vector3 m_vGroundMoveInertialSpeed = UnityEngine.Vector3.zero;
	protected UnityEngine.Vector3 m_vGroundPosForInertialMovement = UnityEngine.Vector3.zero;
	protected float m_fGroundRotateInertialSpeed = 0.0f;
	protected float m_fGroundDistanceChanceSpeed = 0.0f;
	protected FixedPoint m_fGroundInertialMovementUpdateTime = 0.0f;

	/// <summary>
	/// Shows and hides the drop-target highlights while a marketplace item is pulled out over the
	/// field.
	/// </summary>
	protected DropTargetsHighlight m_dropTargetsHighlight;

	/// <summary>
	/// When false, Update only handles the pause-to-play restore; no input, inertia or stored
	/// purchase is processed.
	/// </summary>
	protected bool m_bEnabled = true;

	/// <summary>
	/// Holds at most one stored purchase per item kind, waiting for resources to be bought; Update
	/// carries them out once MakePurchases is set.
	/// </summary>
	protected InGamePurchaseStates m_inGamePurchaseStates;

	// Constructor:
	public BattleInput(Battle battle, World world, RelatedButtons relatedButtons, Stylus stylus, BattleMarket marketplace) {
		// battle must be non-null, because texts and the player's side are read from its shared
		// state straight away.
		m_battle = battle;
		m_texts = m_battle.Game.SharedState.Texts;
		m_eSide = m_battle.Game.SharedState.Side;
		m_world = world;
		m_relatedButtons = relatedButtons;
		m_stylus = stylus;
		m_marketplace = marketplace;
		m_dropTargetsHighlight = new DropTargetsHighlight(battle, marketplace);
		m_inGamePurchaseStates = new InGamePurchaseStates();
	}

	// Properties:
	public bool DragEnabled {
		get { return m_bDragEnabled; }
		set { m_bDragEnabled = value; }
	}

	public bool MarketScrollEnabled {
		get { return m_bMarketScrollEnabled; }
		set { m_bMarketScrollEnabled = value; }
	}

	public bool LimitedItemDrag {
		get { return m_bLimitedItemDrag; }
		set { m_bLimitedItemDrag = value; }
	}

	public Battle Battle {
		get { return m_battle; }
		set { m_battle = value; }
	}

 	public Stylus Stylus {
		get { return m_stylus; }
		set { m_stylus = value; }
	}

	public World World {
		get { return m_world; }
		set { m_world = value; }
	}

	public BattleMarket BattleMarket {
		get { return m_marketplace; }
		set { m_marketplace = value; }
	}

	public Model SelectedModel {
		get { return m_selectedModel; }
		set { m_selectedModel = value; }
	}

	public Model LastSelectedModel {
		get { return m_lastSelectedModel; }
		set { m_lastSelectedModel = value; }
	}

	/// <summary>
	/// Read-only so that only the gesture logic in this class changes the reason.
	/// </summary>
	public BattleInput.EStylusDownReason StylusDownReason {
		get { return m_eStylusDownReason; }
	}

	public float MarketplaceAutoScrollSpeed {
		get { return m_fMarketplaceAutoScrollSpeed; }
		set { m_fMarketplaceAutoScrollSpeed = value; }
	}

	public Phase ItemHoldPhase {
		get { return m_ItemHoldPhase; }
		set { m_ItemHoldPhase = value; }
	}

	public bool Enabled {
		get { return m_bEnabled; }
		set { m_bEnabled = value; }
	}

	public InGamePurchaseStates InGamePurchaseStates {
		get { return m_inGamePurchaseStates; }
		set { m_inGamePurchaseStates = value; }
	}

	// User methods:
	public void SelectAtScreenPos(FixedVector2 vScreenPos) {
		// The previous selection is kept and the current one cleared first, so if there is no
		// camera or the ray misses the ground the method ends with nothing selected. The segment
		// from the camera to the ground point under the screen position is tested against each
		// selectable's bounding shape; among hits, the model whose position is nearest that ground
		// point wins. Example: two models hit at 3 and 5 units from the ground point, so the first
		// one is selected.
		m_lastSelectedModel = m_selectedModel;
		m_selectedModel = null;

		FixedPoint fClosestDist = FixedPoint.MaxValue;
		SmartCamera activeCamera = m_world.ActiveCamera;
		if (activeCamera == null) return;

		Vector3? vSelectAtGroundPosNullable = activeCamera.FindPointOnGround(vScreenPos);
		if (vSelectAtGroundPosNullable == null) return;

		FixedVector3 vSelectAtGroundPos = (FixedVector3)vSelectAtGroundPosNullable;
		FixedVector3 vCameraPosToSelectAtGroundPosDir = vSelectAtGroundPos - activeCamera.Position;
		FixedPoint fSelectDist = vCameraPosToSelectAtGroundPosDir.Magnitude();
		foreach (Model model in m_world.AllSelectablesList) {
			Model contactModel = null;
			if (model.BoundingShape.IsInContact(activeCamera.Position, vSelectAtGroundPos, fSelectDist)) {
				contactModel = model;
			} else {
				continue;
			}

			if (contactModel != null) {
				FixedPoint fModelDist = (contactModel.Position - vSelectAtGroundPos).Magnitude();
				if (fModelDist < fClosestDist) {
					m_selectedModel = contactModel;
					fClosestDist = fModelDist;
				}
			}
		}
	}

	/// <summary>
	/// True only while a tap or drag on the field, or a marketplace item pulled over the field, is
	/// in progress; zoom, strip scrolling and UI presses do not count.
	/// </summary>
	public bool IsBusy() {
		return (
			m_eStylusDownReason == EStylusDownReason.MarketplaceItem ||
			m_eStylusDownReason == EStylusDownReason.DragOrSelect ||
			m_eStylusDownReason == EStylusDownReason.Drag
		);
	}

	/// <summary>
	/// Collects touches that are not ended or canceled and flips y with (ScreenHeight - 1) - y, so
	/// with a height of 1080 a touch at y 0 becomes 1079. When the count matches the previous frame
	/// and no reinit is pending, each touch is averaged halfway with its previous smoothed value
	/// and stored back as the new previous value, which smooths out jitter. Otherwise both lists
	/// restart from the raw positions.
	/// </summary>
	protected void UpdateLastFrameTouches() {
		m_currentFrameTouchesList.Clear();
		foreach (Touch touch in UnityEngine.Input.touches) {
			if (touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled) {
				m_currentFrameTouchesList.Add(new UnityEngine.Vector2(touch.position.x, (Stage.ScreenHeight - 1) - touch.position.y));
			}
		}
		if (m_oldFrameTouchesList.Count > 0 && m_oldFrameTouchesList.Count == m_currentFrameTouchesList.Count && !m_bReinitMultitouch) {
			for (int i = 0; i < m_oldFrameTouchesList.Count; i++) {
				m_currentFrameTouchesList[i] = FixedVector2.Lerp(m_oldFrameTouchesList[i], m_currentFrameTouchesList[i], 0.5f);
				m_oldFrameTouchesList[i] = m_currentFrameTouchesList[i];
			}
		} else {
			m_oldFrameTouchesList.Clear();
			foreach (UnityEngine.Vector2 touchPosition in m_currentFrameTouchesList) {
				m_oldFrameTouchesList.Add(touchPosition);
			}
		}
	}

	/// <summary>
	/// Only exactly two touches are measured; any other count returns metrics holding zero
	/// positions and zero distances. Without lastFrameMetrics, distance and angle come from the
	/// touches as they are. With it, the screen shift of the two-finger midpoint since that frame
	/// is subtracted from both touches before they are projected, so distance and angle measure
	/// only pinch and twist, not pan. Example: both fingers moving 10 px right gives a shift of 10
	/// px, which is removed.
	/// </summary>
	protected BattleInput.TouchMetrics GetTouchMetricsFromFrameTouches(SmartCamera camera, BattleInput.TouchMetrics lastFrameMetrics) {
		BattleInput.TouchMetrics metrics = new BattleInput.TouchMetrics();
		if (m_currentFrameTouchesList.Count == 2) {
			metrics.ScreenPosList[0] = m_currentFrameTouchesList[0];
			metrics.ScreenPosList[1] = m_currentFrameTouchesList[1];
			Vector3? posForTouch0 = camera.FindPointOnGround(m_currentFrameTouchesList[0]);
			Vector3? posForTouch1 = camera.FindPointOnGround(m_currentFrameTouchesList[1]);
			if (posForTouch0 != null && posForTouch1 != null) {
				// GroundPos stays the real midpoint on the ground, so the caller can derive
				// panning from it.
				metrics.GroundPos = ((FixedVector3)posForTouch0 + (FixedVector3)posForTouch1) / 2;
				if (lastFrameMetrics == null) {
					FixedVector3 heightDelta = (FixedVector3)posForTouch0 - (FixedVector3)posForTouch1;
					metrics.Distance = heightDelta.Magnitude();
					// Heading of the ground vector between the two touched points, in degrees and
					// negated, for use with RotateAroundPos.
					metrics.Angle = -Global.Math.CalcHeading((FixedVector2)heightDelta) * MathFixed.Rad2Deg;
					metrics.TouchesDistance = (m_currentFrameTouchesList[0] - m_currentFrameTouchesList[1]).Magnitude();
				}
			}
			if (lastFrameMetrics != null) {
				FixedVector2 deltaTwoTouchCenters = ((m_currentFrameTouchesList[0] + m_currentFrameTouchesList[1]) / 2) - ((lastFrameMetrics.ScreenPosList[0] + lastFrameMetrics.ScreenPosList[1]) / 2);
				posForTouch0 = camera.FindPointOnGround(m_currentFrameTouchesList[0] - deltaTwoTouchCenters);
				posForTouch1 = camera.FindPointOnGround(m_currentFrameTouchesList[1] - deltaTwoTouchCenters);
				if (posForTouch0 != null && posForTouch1 != null) {
					FixedVector3 heightDelta = (FixedVector3)posForTouch0 - (FixedVector3)posForTouch1;
					metrics.Distance = heightDelta.Magnitude();
					metrics.Angle = -Global.Math.CalcHeading((FixedVector2)heightDelta) * MathFixed.Rad2Deg;
					metrics.TouchesDistance = (m_currentFrameTouchesList[0] - m_currentFrameTouchesList[1]).Magnitude();
				}
			}
		}
		return metrics;
	}

	/// <summary>
	/// Inertia is paused while a drag or pinch is steering the camera directly, so the two never
	/// fight. Damping runs in fixed steps of 1 / InertialMovementUpdateFrequency, so the decay per
	/// second does not depend on the frame rate, while the movement itself scales with fDeltaTime.
	/// </summary>
	protected void GroundInertialMovement(FixedPoint fDeltaTime) {
		SmartCamera camera = m_world.ActiveCamera;
		if (	camera == null ||
				m_eStylusDownReason == EStylusDownReason.Zoom ||
				m_eStylusDownReason == EStylusDownReason.Drag ||
				m_eStylusDownReason == EStylusDownReason.DragOrSelect) {
			return;
		}
		FixedPoint fUpdateInterval = 1 / Global.Consts.Battle.Camera.InertialMovementUpdateFrequency;
		m_fGroundInertialMovementUpdateTime += fDeltaTime;
		while (m_fGroundInertialMovementUpdateTime >= fUpdateInterval) {
			// Each step multiplies by 0.97 and divides by 1 + |speed| / 2000, so fast motion slows
			// more. Example: 1000 becomes 1000 * 0.97 / 1.5 ≈ 647. Distance speed uses 100 as the
			// divisor and so fades much faster: 100 becomes 48.5.
			m_vGroundMoveInertialSpeed = m_vGroundMoveInertialSpeed * 0.97f / (1 + m_vGroundMoveInertialSpeed.magnitude / 2000);
			m_fGroundRotateInertialSpeed = m_fGroundRotateInertialSpeed * 0.97f / (1 + UnityEngine.Mathf.Abs(m_fGroundRotateInertialSpeed) / 2000);
			m_fGroundDistanceChanceSpeed = m_fGroundDistanceChanceSpeed * 0.97f / (1 + UnityEngine.Mathf.Abs(m_fGroundDistanceChanceSpeed) / 100);
			m_fGroundInertialMovementUpdateTime -= fUpdateInterval;
		}
		// The pivot is moved by the same pan as the camera, so rotation and zoom inertia keep
		// acting on the ground point they started around.
		camera.Move((FixedVector3)(m_vGroundMoveInertialSpeed * fDeltaTime.ToFloat()));
		m_vGroundPosForInertialMovement += m_vGroundMoveInertialSpeed * fDeltaTime.ToFloat();
		camera.RotateAroundPos((FixedPoint)(-m_fGroundRotateInertialSpeed) * fDeltaTime, (FixedVector3)m_vGroundPosForInertialMovement);
		// --- Zoom ---
		FixedPoint fCurrentDistanceToGroundPos = (camera.Position - (FixedVector3)m_vGroundPosForInertialMovement).Magnitude();
		// The distance speed becomes a zoom factor about the pivot. Example: distance 50, speed
		// -10, dt 0.1 gives 49, so the factor is 0.98.
		FixedPoint fNewDistanceToGroundPos = fCurrentDistanceToGroundPos + (FixedPoint)m_fGroundDistanceChanceSpeed * fDeltaTime;
		FixedPoint fZoomFactor = fNewDistanceToGroundPos / fCurrentDistanceToGroundPos;
		camera.Zoom(fZoomFactor, (FixedVector3)m_vGroundPosForInertialMovement);
	}

	/// <summary>
	/// With LimitedItemDrag, x stays at the marketplace target x and y follows the stylus, held
	/// between the target y and the panel y; otherwise the item follows the stylus freely.
	/// </summary>
	protected void MoveItem(FixedVector2 vStylusPos) {
		if (m_bLimitedItemDrag) {
			int x = (int)m_marketplace.TargetDragPos.x;
			int y = (int)MathFixed.Clamp((int)vStylusPos.y, m_marketplace.TargetDragPos.y, (int)m_marketplace.GetMarketplacePanelPos().y);
			m_marketplace.MoveItemWithoutOffset(x, y);
		} else {
			m_marketplace.MoveAnItem((int)vStylusPos.x, (int)vStylusPos.y);
		}
	}

	/// <summary>
	/// Runs once per frame. A press is classified on its first frame, advanced on later held
	/// frames, and resolved on the first frame the stylus is up. Inertia and stored purchases are
	/// then handled, all only while m_bEnabled is set.
	/// </summary>
	public void Update(FixedPoint fDeltaTime) {
		// Take stylus control back when state is changed from Paused to Playing
		if (m_battle.GameState == EGameState.Playing && m_PrevGameState == EGameState.Paused) {
			// Restores the stylus enabled state saved in m_bPrevStylusState once the game leaves
			// Paused.
			m_stylus.Enabled = m_bPrevStylusState;
			m_PrevGameState = EGameState.Playing;
		}

		if (m_bEnabled) {
			// Handle mouse scroll, but not in tutorial and not in Battle Intro:
			if (!m_battle.IsTutorialEnabled() && !m_battle.HasBattleIntro) {
				// Mouse wheel zoom: the new distance to the look-at point is current * (1 -
				// scroll), clamped to the allowed range, and the factor passed on is current /
				// new. Example: distance 40 and scroll 0.1 give 36, so the factor is about 1.11,
				// zooming in about the stylus point.
				float fScroll = UnityEngine.Input.GetAxis("Mouse ScrollWheel") *
					Global.Consts.Battle.Camera.MouseWheelMoveMult;
				if (fScroll != 0) {
					SmartCamera camera = m_world.ActiveCamera;
					Vector3 cameraToLookAtDir = (camera.Position - camera.LookAt).ToVector3();
					float fCurrentDistanceToLookAt = cameraToLookAtDir.magnitude;
					float fNewDistance = Mathf.Clamp(fCurrentDistanceToLookAt * (1 - fScroll),
						Global.Consts.Battle.Camera.DistanceToLookAtMin,
						Global.Consts.Battle.Camera.DistanceToLookAtMax);
					FixedPoint fZoomTime = (FixedPoint)Global.Consts.Battle.Camera.MouseWheelZoomTime;
					float fZoomFactor =  fCurrentDistanceToLookAt / fNewDistance;
					FixedVector2 vZoomAtScreenPoint = new FixedVector2(m_stylus.PosX, m_stylus.PosY);
					float fZoomAcceleration = Global.Consts.Battle.Camera.ZoomAcceleration;
					camera.Soul.Zoom(fZoomFactor, fZoomTime, fZoomAcceleration, vZoomAtScreenPoint);
				}
			}

			// Handle touches
			if (m_stylus.IsDown) {
				// Any press hides the helper popup and resets the idle timer used for the AFK
				// achievement.
				if (m_battle.Helper.Visible) {
					m_battle.Helper.Hide();
				}
				m_battle.BattleStatistics.TimeSinceLastTouch = 0;
				FixedVector2 vStylusPos = new FixedVector2(m_stylus.PosX, m_stylus.PosY);
				FixedVector2 vStylusMoveDelta = vStylusPos - m_vStylusDownScreenPos;
				FixedPoint fStylusMoveLength = vStylusMoveDelta.Magnitude();
				// A press still counts as a tap while the finger stays within the activation
				// distance, scaled by Stage.FixX, of where it went down.
				bool withinActivationArea = fStylusMoveLength < Global.Consts.UI.Drag.ActivationDistance * Stage.FixX;
				bool interactingWithUI = m_relatedButtons.FindButtonAtPoint(m_stylus.PosX, m_stylus.PosY) != null;
				// If this is a first frame when we touch the screen
				if (m_eStylusDownReason == EStylusDownReason.None) {
					// First pressed frame: both smoothed positions start at the press point, so
					// the first camera drag step is zero.
					m_vStylusDownScreenPos.x = m_stylus.PosX;
					m_vStylusDownScreenPos.y = m_stylus.PosY;
					m_vStylusSlowScreenPosNew.x = m_stylus.PosX;
					m_vStylusSlowScreenPosNew.y = m_stylus.PosY;
					m_vStylusSlowScreenPosOld.x = m_stylus.PosX;
					m_vStylusSlowScreenPosOld.y = m_stylus.PosY;

					// Priority order: a UI button, then a marketplace item (Marketplace if it can
					// be grabbed, otherwise MarketplaceScroll), the strip panel, two fingers
					// (Zoom), a helper area while the top GUI is visible, and finally a tap or
					// drag on the field.
					EMarketplaceSelect marketPlaceSelect = m_marketplace != null ? m_marketplace.IsWithinArea(m_stylus.PosX, m_stylus.PosY) : EMarketplaceSelect.Outside;
					if (interactingWithUI) {
						m_eStylusDownReason = EStylusDownReason.InteractWithUI;
						AutoScrollMarketplace(fDeltaTime);
					} else if (marketPlaceSelect == EMarketplaceSelect.Item) {
						bool grabbedAnItem = m_marketplace.GrabAnItem((int)vStylusPos.x, (int)vStylusPos.y);
						m_eStylusDownReason = (grabbedAnItem ? EStylusDownReason.Marketplace : EStylusDownReason.MarketplaceScroll);
					} else if (marketPlaceSelect == EMarketplaceSelect.Panel) {
						m_eStylusDownReason = EStylusDownReason.MarketplaceScroll;
					}
					else if (Stylus.GetFingersCount() == 2) {
						m_eStylusDownReason = EStylusDownReason.Zoom;
					} else if (m_battle.BattleGUI.TopGuiVisible && m_battle.Helper.ClickedOnHelperArea(new FixedVector2(Stylus.PosX, Stylus.PosY)) != null) {
						m_eStylusDownReason = EStylusDownReason.Helper;
					} else {
						m_eStylusDownReason = EStylusDownReason.DragOrSelect;
						AutoScrollMarketplace(fDeltaTime);
					}

					// Shifts the tap history so that on release the previous press is available
					// for the double-tap test.
					FixedPoint fPressedAtGameTime = (FixedPoint)UnityEngine.Time.realtimeSinceStartup;
					m_fPreLastTapGameTime = m_fLastTapGameTime;
					m_vPreLastTapScreenPos = m_vLastTapScreenPos;
					m_fLastTapGameTime = fPressedAtGameTime;
					m_vLastTapScreenPos = new UnityEngine.Vector2(m_stylus.PosX, m_stylus.PosY);
				} else { // Not first frame
					// Held frames: the smoothed trail advances halfway toward the real stylus each
					// frame.
					m_vStylusSlowScreenPosOld.x = m_vStylusSlowScreenPosNew.x;
					m_vStylusSlowScreenPosOld.y = m_vStylusSlowScreenPosNew.y;
					m_vStylusSlowScreenPosNew.x = MathFixed.Lerp(m_vStylusSlowScreenPosNew.x, m_stylus.PosX, 0.5f);
					m_vStylusSlowScreenPosNew.y = MathFixed.Lerp(m_vStylusSlowScreenPosNew.y, m_stylus.PosY, 0.5f);
					if (m_eStylusDownReason == EStylusDownReason.Marketplace || m_eStylusDownReason == EStylusDownReason.MarketplaceScroll) {
						// The horizontal delta since the last frame scrolls the strip directly,
						// plus the selected item's picture and tag offset times SnapMoveMult.
						FixedPoint difX = vStylusPos.x - m_vLastStylusScreenPos.x;
						float fStylusVelocity = difX.ToFloat();
						float fItemPicAndTagOffset = 0f;
						MarketplaceItem selectedItem = m_marketplace.GetSelectedItem();
						if (selectedItem != null) {
							fItemPicAndTagOffset = selectedItem.GetItemPicAndTagOffetXIn800() * Global.Consts.Input.SnapMoveMult;
						}
						if (m_bMarketScrollEnabled) {
							m_marketplace.HorizontalMove((fStylusVelocity + fItemPicAndTagOffset) / Stage.FixX.ToFloat());
							if (fDeltaTime > 0) {
								FixedPoint fStylusVelocityPerSecond = difX / fDeltaTime;
								// Per-second velocity is blended 60/40 into the momentum so the
								// strip keeps moving after release. Example: 5 px in 0.02 s is 250
								// px/s, so momentum 0 becomes 100.
								m_fMarketplaceAutoScrollSpeed = m_fMarketplaceAutoScrollSpeed * 0.6f + fStylusVelocityPerSecond.ToFloat() * 0.4f;
							}
						}
						m_vLastStylusScreenPos.x = m_stylus.PosX;
						m_vLastStylusScreenPos.y = m_stylus.PosY;
						// When nothing is grabbed, the item under the finger is grabbed only to
						// read it for hold timing, and the selection is cleared again a few lines
						// below.
						bool forceGrabbedAnItem = false;
						if (m_marketplace.GetSelectedItem() == null) {
							m_marketplace.ForceGrabAnItem(m_stylus.PosX, m_stylus.PosY);
							forceGrabbedAnItem = true;
						}
						MarketplaceItem selectedMarketItem = m_marketplace.GetSelectedItem();
						// The hold timer advances while the finger stays in the activation area on
						// the same item with the stylus not released, but stops at its maximum
						// unless the overlay is visible. The helper position is zeroed so it is
						// recomputed the next time it is shown.
						if (withinActivationArea &&
							selectedMarketItem != null && !m_bReleasedStylus && (m_prevMarketItem == selectedMarketItem)) {
							if (!m_ItemHoldPhase.IsAtMax() || m_battle.Overlay.Visible) {
								m_ItemHoldPhase.Increment(fDeltaTime, Global.Consts.UI.Helper.ItemHoldDuration);
								m_vMarketHelperPos = UnityEngine.Vector2.zero;
							}
						}
						m_prevMarketItem = selectedMarketItem;

						if (forceGrabbedAnItem) {
							m_marketplace.SelectedItem = null;
						}
						if (m_eStylusDownReason == EStylusDownReason.Marketplace) {
							MoveItem(vStylusPos);
							FixedVector2 verticalDeltaToDownPos = m_vStylusDownScreenPos - vStylusPos;
							// Pulling the finger up from the press point by at least
							// CriticalVerticalDist lifts the item out of the strip: it turns
							// semi-transparent, drop targets light up and a sound plays.
							if (verticalDeltaToDownPos.y >= Global.Consts.Input.CriticalVerticalDist) {
								m_eStylusDownReason = EStylusDownReason.MarketplaceItem;
								m_marketplace.SelectedItem.IsSemiTransparent = true;
								m_dropTargetsHighlight.Show();
								m_battle.Game.SoundPlayer.PlayOneShot(m_battle.m_sndItemAttach);
								m_marketplace.SelectedItem.ItemPic.Alpha = Global.Consts.Battle.Marketplace.PurchaseItemAlpha;
							}
						}
					} else if (m_eStylusDownReason == EStylusDownReason.MarketplaceItem) {
						// The item follows the stylus. Coming back within CriticalVerticalDist
						// vertically of the press point, above or below, drops it back into strip
						// mode; otherwise the drop highlights keep updating.
						MoveItem(vStylusPos);
						FixedVector2 verticalDeltaToDownPos = vStylusPos - m_vStylusDownScreenPos;
						FixedPoint yAbs = MathFixed.Abs(verticalDeltaToDownPos.y);
						if (yAbs < Global.Consts.Input.CriticalVerticalDist) {
							m_eStylusDownReason = EStylusDownReason.Marketplace;
							m_marketplace.SelectedItem.IsSemiTransparent = false;
							m_dropTargetsHighlight.Hide();
							m_battle.Game.SoundPlayer.PlayOneShot(m_battle.m_sndItemAttach);
						} else {
							m_dropTargetsHighlight.Update(fDeltaTime);
						}
					}
					else if (m_eStylusDownReason == EStylusDownReason.DragOrSelect || m_eStylusDownReason == EStylusDownReason.Drag) {
						// A second finger turns a tap or drag into a pinch at any time.
						if (Stylus.GetFingersCount() == 2) {
							m_eStylusDownReason = EStylusDownReason.Zoom;
						} else {
							// Leaving the activation area turns a pending tap into a drag and
							// drops the selection, so releasing will not select anything.
							if (m_eStylusDownReason == EStylusDownReason.DragOrSelect && !withinActivationArea) {
								SelectedModel = null;
								m_eStylusDownReason = EStylusDownReason.Drag;
							}
							if (m_bDragEnabled) {
								SmartCamera camera = m_world.ActiveCamera;
								if (camera != null) {
									// The camera moves by old minus new ground point under the
									// smoothed trail, so the ground stays under the finger.
									Vector3? vOldLookAtPos = camera.FindPointOnGround(m_vStylusSlowScreenPosOld);
									Vector3? vNewLookAtPos = camera.FindPointOnGround(m_vStylusSlowScreenPosNew);
									if (vOldLookAtPos != null && vNewLookAtPos != null) {
										FixedVector3 vCameraMoveHorVec = (FixedVector3)vOldLookAtPos - (FixedVector3)vNewLookAtPos;
										if (fDeltaTime > 0) {
											FixedPoint speed = vCameraMoveHorVec.Magnitude() / fDeltaTime;
											FixedPoint speedFactor = speed / Global.Consts.Battle.Camera.MoveSpeedAvg;
											// Fast drags are boosted: factor = (speed /
											// MoveSpeedAvg)^1.15 clamped to 1..2. Example: twice
											// the average speed gives 2^1.15 ≈ 2.22, clamped to 2.
											FixedPoint multiplyByFactor = MathFixed.Clamp(MathFixed.Pow(speedFactor, 1.15f), 1.0f, 2.0f);
											vCameraMoveHorVec *= multiplyByFactor;
											// Pan inertia blends 70/30 toward this frame's
											// velocity, and rotation and zoom inertia are cleared
											// because a one-finger drag only pans.
											m_vGroundMoveInertialSpeed = m_vGroundMoveInertialSpeed * 0.7f + vCameraMoveHorVec.ToVector3() / fDeltaTime.ToFloat() * 0.3f;
											m_fGroundRotateInertialSpeed = 0;
											m_fGroundDistanceChanceSpeed = 0;
										}
										camera.Move(vCameraMoveHorVec);
									}
								}
							}
						}
						AutoScrollMarketplace(fDeltaTime);
					} else if (m_eStylusDownReason == EStylusDownReason.Zoom && !m_battle.IsTutorialEnabled() && !m_battle.HasBattleIntro) {
						// This branch is skipped in the tutorial and the battle intro, so a pinch
						// there does nothing until release. Dropping to one finger continues as a
						// drag, and reinit makes a later second finger start clean.
						int fingersCount = Stylus.GetFingersCount();
						if (fingersCount == 1) {
							m_eStylusDownReason = EStylusDownReason.Drag;
							m_bReinitMultitouch = true;
						}
						if (fingersCount == 2) {
							SmartCamera camera = m_world.ActiveCamera;
							if (camera != null) {
								// On the first frame of a finger, or after reinit, touches are
								// only recorded, so the next frame has a valid previous state.
								if (Stylus.EitherFingerFirstTouch() || m_bReinitMultitouch) {
									UpdateLastFrameTouches();
									m_bReinitMultitouch = false;
								} else {
									// Previous metrics come from last frame's smoothed touches,
									// read before UpdateLastFrameTouches overwrites them; current
									// metrics are given the previous ones so pan is removed from
									// pinch and twist.
									TouchMetrics oldTouchesMetrics = GetTouchMetricsFromFrameTouches(camera, null);
									UpdateLastFrameTouches();
									TouchMetrics touchesMetrics = GetTouchMetricsFromFrameTouches(camera, oldTouchesMetrics);

									// --- Find a ratio of touches dist to other parameters to understand if user is trying to zoom or rotate ---
									FixedPoint oldTouchesDistance = (oldTouchesMetrics.ScreenPosList[0] - oldTouchesMetrics.ScreenPosList[1]).Magnitude();
									// fLerpFactor is the share of the fingers' total travel that
									// changed their spacing: close to 1 for a pure pinch and close
									// to 0 for a twist or pan. Example: fingers 100 px apart each
									// moving 10 px outward along their line give a spacing change
									// of 20 and a travel of 20, so 1.
									FixedPoint newTouchesDistance = (touchesMetrics.ScreenPosList[0] - touchesMetrics.ScreenPosList[1]).Magnitude();
									float oldTouchesLength = (oldTouchesDistance + newTouchesDistance).ToFloat() * 0.5f;
									FixedPoint touchesLengthsDelta = MathFixed.Abs(oldTouchesDistance - newTouchesDistance);
									// Rotation weight from average spacing relative to screen
									// width, raised to 0.7, so twists with fingers close together
									// rotate less.
									float touchesLengthsDeltaRatio = Mathf.Pow(oldTouchesLength / Stage.ScreenWidth, 0.7f);
									FixedPoint touchesDistanceOldToNew = (touchesMetrics.ScreenPosList[0] - oldTouchesMetrics.ScreenPosList[0]).Magnitude() +
										(touchesMetrics.ScreenPosList[1] - oldTouchesMetrics.ScreenPosList[1]).Magnitude();
									float fLerpFactor = touchesLengthsDelta.ToFloat() / touchesDistanceOldToNew.ToFloat();

									// --- Move ---
									if (
										oldTouchesMetrics.GroundPos.x != touchesMetrics.GroundPos.x ||
										oldTouchesMetrics.GroundPos.y != touchesMetrics.GroundPos.y ||
										oldTouchesMetrics.GroundPos.z != touchesMetrics.GroundPos.z
									) {
										// Pan by how far the ground midpoint moved, with the same
										// boost as a drag but clamped to 1..3; inertia blends
										// 60/40, and with no movement it decays by 0.6.
										FixedVector3 cameraMoveVec = oldTouchesMetrics.GroundPos - touchesMetrics.GroundPos;
										if (fDeltaTime > 0) {
											FixedPoint speed = cameraMoveVec.Magnitude() / fDeltaTime;
											FixedPoint speedFactor = speed / Global.Consts.Battle.Camera.MoveSpeedAvg;
											FixedPoint multiplyByFactor = MathFixed.Clamp(MathFixed.Pow(speedFactor, 1.15f), 1.0f, 3.0f);
											cameraMoveVec *= multiplyByFactor;
										}
										camera.Move(cameraMoveVec);
										if (fDeltaTime > 0) {
											m_vGroundMoveInertialSpeed = m_vGroundMoveInertialSpeed * 0.6f + cameraMoveVec.ToVector3() / fDeltaTime.ToFloat() * 0.4f;
										}
									} else {
										m_vGroundMoveInertialSpeed = m_vGroundMoveInertialSpeed * 0.6f;
									}

									// --- Zoom ---
									float touchesDistRatio = Mathf.Pow(touchesMetrics.TouchesDistance.ToFloat() / (Stage.ScreenWidth * 0.1f), 5);
									// Weight for how much of the measured ground distance change
									// is applied: r = (spacing / 10% of screen width)^5 and weight
									// = r / (r + 1). Example: spacing at 10% of the width gives
									// 0.5, at 20% gives 32 / 33 ≈ 0.97.
									float fShouldLerpDistRatio = touchesDistRatio / (touchesDistRatio + 1);
									// Distances of 1 or less are skipped so the ratio below never
									// divides by a near-zero old distance.
									if (oldTouchesMetrics.Distance != touchesMetrics.Distance && oldTouchesMetrics.Distance > 1 && touchesMetrics.Distance > 1) {
										float lerpedTouchesDistance = Mathf.Lerp(oldTouchesMetrics.Distance.ToFloat(), touchesMetrics.Distance.ToFloat(), fShouldLerpDistRatio);
										// The zoom ratio is applied only in proportion to
										// fLerpFactor cubed, so twisting barely zooms.
										float fZoomFactor = Mathf.Lerp(1.0f, lerpedTouchesDistance / oldTouchesMetrics.Distance.ToFloat(), Mathf.Pow(fLerpFactor, 3));
										if (fDeltaTime > 0) {
											FixedPoint zoomSpeed = (FixedPoint)lerpedTouchesDistance - oldTouchesMetrics.Distance;
											float fZoomSpeed = MathFixed.Abs(zoomSpeed).ToFloat() / fDeltaTime.ToFloat();
											float fZoomSpeedFactor = fZoomSpeed / Global.Consts.Battle.Camera.ZoomSpeedAvg;
											float fMulitiplyByFactor = Mathf.Clamp(Mathf.Pow(fZoomSpeedFactor, 1.15f), 1.0f, 3.0f);
											// Fast pinches are boosted by raising the factor to a
											// power of (zoomSpeed / ZoomSpeedAvg)^1.15, clamped to
											// 1..3.
											fZoomFactor = Mathf.Pow(fZoomFactor, fMulitiplyByFactor);
											FixedVector3 vCameraToStcreenCenterBegin = camera.Position - touchesMetrics.GroundPos;
											Vector3 vCameraToStcreenCenterBegin2 = vCameraToStcreenCenterBegin.ToVector3();
											float fCameraToScreenCenterBeginDist = vCameraToStcreenCenterBegin2.magnitude;
											// Converts the zoom into a change of camera distance
											// per second for inertia: distance * (factor - 1) /
											// dt, blended 60/40.
											float inertialSpeedChange = fCameraToScreenCenterBeginDist * (fZoomFactor - 1) / fDeltaTime.ToFloat();
											m_fGroundDistanceChanceSpeed = m_fGroundDistanceChanceSpeed * 0.6f + inertialSpeedChange * 0.4f;
										}
										camera.Zoom((FixedPoint)fZoomFactor, touchesMetrics.GroundPos);
									} else {
										m_fGroundDistanceChanceSpeed = m_fGroundDistanceChanceSpeed * 0.6f;
									}

									// --- Rotate ---
									if (oldTouchesMetrics.Angle != touchesMetrics.Angle) {
										float fShouldLerpRotationRatio = fShouldLerpDistRatio * (1 - Mathf.Pow(fLerpFactor, 3)) * touchesLengthsDeltaRatio;
										// Brings both angles onto the same side of the ±180 wrap.
										// Example: old -170 and new 170 differ by 340, so old
										// becomes 190 and the step is -20 degrees, not +340.
										if (touchesMetrics.Angle - oldTouchesMetrics.Angle > 180) {
											oldTouchesMetrics.Angle += 360;
										} else if (oldTouchesMetrics.Angle - touchesMetrics.Angle > 180) {
											touchesMetrics.Angle += 360;
										}
										// Rotation is weighted down by the pinch share and by the
										// spacing weights, so a mainly pinching gesture hardly
										// rotates.
										float fLerpedTouchesAngle = Mathf.Lerp(oldTouchesMetrics.Angle.ToFloat(), touchesMetrics.Angle.ToFloat(), fShouldLerpRotationRatio);
										float fRotationAngle = fLerpedTouchesAngle - oldTouchesMetrics.Angle.ToFloat();
										if (fDeltaTime > 0) {
											float fMulitiplyByFactor = Mathf.Abs(fRotationAngle) / fDeltaTime.ToFloat();
											float fMulitiplyByFactor2 = fMulitiplyByFactor / Global.Consts.Battle.Camera.RotationSpeedAvg;
											// Fast twists are boosted by (speed /
											// RotationSpeedAvg)^1.5 clamped to 1..5; the inertia
											// pivot is set to this midpoint so rotation inertia
											// turns about where the fingers were.
											float fMulitiplyByFactor3 = Mathf.Clamp(Mathf.Pow(fMulitiplyByFactor2, 1.5f), 1.0f, 5.0f);
											fRotationAngle *= fMulitiplyByFactor3;
											m_fGroundRotateInertialSpeed = m_fGroundRotateInertialSpeed * 0.6f + fRotationAngle / fDeltaTime.ToFloat() * 0.4f;
											m_vGroundPosForInertialMovement = touchesMetrics.GroundPos.ToVector3();
										}
										camera.RotateAroundPos((FixedPoint)(-fRotationAngle), touchesMetrics.GroundPos);
									} else {
										m_fGroundRotateInertialSpeed = m_fGroundRotateInertialSpeed * 0.6f;
									}
								}
							}
						} else {
							// Zero or three or more fingers keep Zoom but force a clean restart of
							// the two-finger tracking.
							m_bReinitMultitouch = true;
						}
						AutoScrollMarketplace(fDeltaTime);
					} else if (m_eStylusDownReason == EStylusDownReason.InteractWithUI) {
						AutoScrollMarketplace(fDeltaTime);
					}
				}
				// Saved on every held frame because the release branches read the stylus position
				// from here.
				m_vLastStylusScreenPos.x = m_stylus.PosX;
				m_vLastStylusScreenPos.y = m_stylus.PosY;
			} else if (m_eStylusDownReason == EStylusDownReason.DragOrSelect) {
				// In this frame the stylus is UP first time, while it was just down in a previous frame.
				AutoScrollMarketplace(fDeltaTime);

				// Selectables
				SelectAtScreenPos(m_vLastStylusScreenPos);
				// Tap released on the field. Tapping an enemy model toggles targeting, counts an
				// action and clears the selection.
				if (SelectedModel != null && SelectedModel.Side != m_battle.Game.SharedState.Side) {
					m_battle.ToggleTargeting(SelectedModel);
					m_battle.BattleStatistics.Actions++;
					SelectedModel = null;
				} else if (!m_ItemHoldPhase.IsAtMax() && m_battle.SelectingEnabled) {
					// A second tap on the same level object that is not a Prop shows its helper
					// text offset above or below the stylus, chosen by comparing the scaled stylus
					// coordinate with OffsetDownIfAbove, and clears the selection.
					if (SelectedModel != null && SelectedModel == m_prevLvlObjModel) {
						LevelObjModel levelObjModel = SelectedModel as LevelObjModel;
						if (levelObjModel != null && levelObjModel.LevelObj != ELevelObj.Prop) {
							FixedPoint offsetY = (m_stylus.PosX / Stage.FixX < Global.Consts.UI.Helper.MessageBox.OffsetDownIfAbove ?
								Global.Consts.UI.Helper.MessageBox.OffsetDown : Global.Consts.UI.Helper.MessageBox.OffsetUp) * Stage.FixNoStretch;
							FixedVector2 vHelperPos = new FixedVector2(m_stylus.PosX, m_stylus.PosY + offsetY);
							m_battle.Helper.Show(new Helper.HelperStrings(m_texts, m_eSide, levelObjModel), vHelperPos);
						}
						SelectedModel = null;
					} else {
						// Double tap: the press before this one must be within
						// TimeBetweenTapsForReset seconds and within the double-tap distance
						// scaled by Stage.FixNoStretch.
						m_bReleasedStylus = false;
						FixedPoint fPressedAtGameTime = (FixedPoint)UnityEngine.Time.realtimeSinceStartup;
						FixedPoint fInvervalInSec = fPressedAtGameTime - m_fPreLastTapGameTime;
						FixedPoint fInvervalInSecMax = Global.Consts.Battle.Camera.TimeBetweenTapsForReset;
						FixedPoint fDistToScreenCenter = ((FixedVector2)new UnityEngine.Vector2(m_stylus.PosX, m_stylus.PosY) - m_vPreLastTapScreenPos).Magnitude();
						if (fDistToScreenCenter < Global.Consts.UI.DoubleTap.ActivationDistance * Stage.FixNoStretch &&
							fInvervalInSec < fInvervalInSecMax && !m_battle.IsTutorialEnabled() && !m_battle.HasBattleIntro) {
							SmartCamera camera = m_world.ActiveCamera;
							if (camera != null) {
								camera.Soul.ToggleZoom(m_vLastStylusScreenPos);
							}
							// Zeroing the last tap time makes the next press's previous time 0, so
							// a third quick tap is far outside the time window and does not toggle
							// the zoom back.
							m_fLastTapGameTime = 0;
						}
					}
					// The chosen level object is remembered so a second tap on it shows its
					// helper.
					m_battle.UpdateEntitySelection();
					m_prevLvlObjModel = SelectedModel as LevelObjModel;
				}

				m_eStylusDownReason = EStylusDownReason.None;
			} else if (m_eStylusDownReason == EStylusDownReason.Drag) {
				// A finished drag never selects anything; the previous selection is kept in
				// LastSelectedModel.
				m_lastSelectedModel = m_selectedModel;
				m_selectedModel = null;
				if (m_battle.SelectingEnabled) {
					m_battle.UpdateEntitySelection();
				}
				m_eStylusDownReason = EStylusDownReason.None;
			} else if (m_eStylusDownReason == EStylusDownReason.MarketplaceItem) {
				// --- Purchase an item from the marketplace ---
				m_fMarketplaceAutoScrollSpeed = 0.0f;
				// Item released over the field. It is consumed only if a purchase or network
				// command succeeds; otherwise FinalizeItemConsumption sends it back with a snap
				// sound.
				bool bConsumed = false;
				MarketplaceItem marketplaceItem = m_marketplace.GetSelectedItem();
				// No purchase after the game has ended or when the item cannot be grabbed.
				if (m_battle.GameState != EGameState.EndGame && marketplaceItem != null && marketplaceItem.CanBeGrabbed()) {
					if (marketplaceItem.ItemType == EMarketplaceItemType.Warrior) {
						SelectAtScreenPos(marketplaceItem.Position);
					}
					// The four item kinds handled below pass this test on their own, whatever the
					// selection.
					if (m_selectedModel != null || marketplaceItem.ItemType == EMarketplaceItemType.Warrior ||
						marketplaceItem.ItemType == EMarketplaceItemType.Spell || marketplaceItem.ItemType == EMarketplaceItemType.Enchantment ||
						marketplaceItem.ItemType == EMarketplaceItemType.Building) {
						switch(marketplaceItem.ItemType) {
							// Buildings go onto a level object of the building's side near the
							// drop point, either upgrading one of the same type or filling an
							// empty place.
							case EMarketplaceItemType.Building: {
								ELevelObj eLevelObj = Marketplace.GetLevelObjType(marketplaceItem.Item);
								ESide pickedMarketSide = ItemDataManager.GetLevelObjSide(eLevelObj);

								// --- Upgrade/Expand level object ---
								SmartCamera camera = m_world.ActiveCamera;
								if (camera == null) break;
								Vector3? vGroundPosition = camera.FindPointOnGround(marketplaceItem.Position);
								if (vGroundPosition == null) break;
								FixedVector3 vGroundPos = (FixedVector3)vGroundPosition;

								// --- Find all objectsInArea of pickedMarketSide: ---
								LevelObjModel closestGoodModel = null; // That can be upgraded or expanded
								// Two scans in one loop: the nearest usable object (same type and
								// alive, or an empty place of this side when the building is not a
								// main building) and the nearest object of any kind, both by
								// distance to the drop point with z set to 0.
								LevelObjModel closestModel = null; // Any model
								LinkedList<LevelObjModel> objectsInArea = m_battle.Game.World.LevelObjs.List(pickedMarketSide);
								foreach (LevelObjModel currLvlObjModel in objectsInArea) {
									// --- Test currModel: ---
									FixedVector3 vCurrPosition = new FixedVector3(currLvlObjModel.Position.x, currLvlObjModel.Position.y, 0);
									bool bIsUpgradeableOrEvolveable = currLvlObjModel.LevelObj == eLevelObj &&
											currLvlObjModel.HealthNow > 0;
									bool bIsExpandable = currLvlObjModel.LevelObj == ELevelObj.None && currLvlObjModel.Side == pickedMarketSide &&
											currLvlObjModel.Side == pickedMarketSide && eLevelObj != ELevelObj.Castle && eLevelObj != ELevelObj.MainCamp;
									bool bIsUpgradableExpandableModel = bIsExpandable || bIsUpgradeableOrEvolveable;
									if (bIsUpgradableExpandableModel) {
										if (closestGoodModel == null) {
											closestGoodModel = currLvlObjModel;
										} else if (Global.Math.IsPos1CloserToTargetPos(vCurrPosition, closestGoodModel.Position, vGroundPos)) {
											closestGoodModel = currLvlObjModel;
										}
									}
									if (closestModel == null) {
										closestModel = currLvlObjModel;
									} else if (Global.Math.IsPos1CloserToTargetPos(vCurrPosition, closestModel.Position, vGroundPos)) {
										closestModel = currLvlObjModel;
									}
								}
								if (closestGoodModel != null) {
									FixedVector3 closestModelPos = closestGoodModel.Position;
									FixedVector3 closestModelPos3D = new FixedVector3(closestModelPos.x, closestModelPos.y, 0);
									FixedVector3 closestModelToPurchasePosVec = (closestModelPos3D - vGroundPos);
									// The drop counts only within the object's radius plus
									// IconDropDistance; the break after this block leaves the case
									// and skips the tips below.
									if (closestModelToPurchasePosVec.Magnitude() < closestGoodModel.Radius + Global.Consts.Battle.LevelObjs.LevelUp.IconDropDistance) {
										// Upgrades stop at LevelCap, and an ordinary building may
										// not reach the main building's tier; each case shows its
										// tip instead of buying.
										if (closestGoodModel.LevelObj == eLevelObj && closestGoodModel.Soul.Level >= Global.Consts.Battle.LevelObjs.LevelUp.LevelCap) {
											m_battle.Helper.Show(new Helper.HelperStrings(m_texts, pickedMarketSide, EHelper.TipBuildingLevelMax), marketplaceItem.Position);
										} else if (closestGoodModel.LevelObj == eLevelObj && closestGoodModel.Soul.Level >= m_battle.GetTier(pickedMarketSide) &&
											eLevelObj != ELevelObj.Castle && eLevelObj != ELevelObj.MainCamp) {
											if (!m_battle.IsTutorialEnabled() && !m_battle.HasBattleIntro) {
												m_battle.Helper.Show(new Helper.HelperStrings(m_texts, pickedMarketSide, EHelper.TipUpgradeMainBuilding), marketplaceItem.Position);
											}
										} else if (!marketplaceItem.DoesPlayerHaveEnoughResourceToBuy()) {
											// Without enough resources, outside multiplayer modes,
											// the purchase is stored and a purchase dialog opens
											// for the shortfall. Example: price 50 with 30 held
											// asks for 20.
											if (!m_battle.Multiplayer &&m_battle.Game.SharedState.GameType != EGameType.SingleMultiplayer) {
												m_inGamePurchaseStates.Building = new InGamePurchaseStates.BuildingPurchase(marketplaceItem, closestGoodModel, eLevelObj);
												int amount = marketplaceItem.FinalPrice - marketplaceItem.GetCurrentResource();
												m_battle.BattleGUI.ShowResourcePurchase(marketplaceItem, amount);
											}
										} else {
											// In multiplayer only a command is sent, and it is
											// counted as consumed right away.
											if (m_battle.Multiplayer) {
												m_battle.NetworkManager.AddBuyBuildingCommand(eLevelObj, vGroundPos);
												bConsumed = true;
											} else {
												bConsumed = TryPurchaseBuilding(marketplaceItem, closestGoodModel, eLevelObj);
											}
											if (bConsumed) {
												RegisterBuildingUsed(eLevelObj, closestGoodModel);
											}
										}
										break;
									}
								}
								// Dropping near an empty place of the enemy side shows a specific
								// tip and ends the case.
								if (closestModel != null) {
									FixedVector3 closestModelPos = closestModel.Position;
									FixedVector3 closestModelPos3D = new FixedVector3(closestModelPos.x, closestModelPos.y, 0);
									FixedVector3 closestModelToPurchasePosVec = (closestModelPos3D - vGroundPos);
									if (closestModelToPurchasePosVec.Magnitude() < closestModel.Radius + Global.Consts.Battle.LevelObjs.LevelUp.IconDropDistance &&
										closestModel.LevelObj == ELevelObj.None && closestModel.Side == ItemDataManager.GetEnemySide(pickedMarketSide)
									) {
										m_battle.Helper.Show(new Helper.HelperStrings(m_texts, pickedMarketSide, EHelper.TipDontUseEnemyBuildingPlaces), marketplaceItem.Position);
										break;
									}
								}
								// Any other drop shows a tip about where buildings go; main
								// buildings get the one-main-building tip.
								if (eLevelObj == ELevelObj.MainCamp || eLevelObj == ELevelObj.Castle) {
									m_battle.Helper.Show(new Helper.HelperStrings(m_texts, pickedMarketSide, EHelper.TipOneMainBuilding), marketplaceItem.Position);
								} else if (!m_battle.IsTutorialEnabled() && !m_battle.HasBattleIntro) {
									m_battle.Helper.Show(new Helper.HelperStrings(m_texts, pickedMarketSide, EHelper.TipBuildingToBuildingPlaces), marketplaceItem.Position);
								}
							} break;
							// Warriors need the player's main building, Castle for Order and
							// MainCamp otherwise; without one the drop does nothing and the item
							// returns.
							case EMarketplaceItemType.Warrior: {
								SmartCamera camera = m_world.ActiveCamera;
								if (camera == null) break;
								Vector3? vGroundPosition = camera.FindPointOnGround(marketplaceItem.Position);
								if (vGroundPosition == null) break;
								FixedVector3 vGroundPos = (FixedVector3)vGroundPosition;
								ELevelObj eMainBuilding = (m_battle.Game.SharedState.Side == ESide.Order ? ELevelObj.Castle : ELevelObj.MainCamp);
								LevelObjModel mainBuilding = m_battle.Game.World.LevelObjs.FindFirstLevelObj(eMainBuilding);
								if (mainBuilding != null) {
									if (!marketplaceItem.DoesPlayerHaveEnoughResourceToBuy()) {
										if (!m_battle.Multiplayer && m_battle.Game.SharedState.GameType != EGameType.SingleMultiplayer) {
											m_inGamePurchaseStates.Warrior = new InGamePurchaseStates.WarriorPurchase(marketplaceItem, vGroundPos, mainBuilding);
											int amount = marketplaceItem.FinalPrice - marketplaceItem.GetCurrentResource();
											m_battle.BattleGUI.ShowResourcePurchase(marketplaceItem, amount);
										}
									} else {
										// The warrior is hired at the drop point through the main
										// building. Apart from ChiefPaladin and SuperMutant, the
										// main building becomes the selection so the consume
										// animation flies to it.
										EWarrior eWarrior = Marketplace.GetWarriorType(marketplaceItem.Item);
										if (m_battle.Multiplayer) {
											m_battle.NetworkManager.AddHireWarriorCommand(eWarrior, vGroundPos);
											bConsumed = true;
										} else {
											bConsumed = m_battle.TryPurchaseWarrior(eWarrior, vGroundPos, mainBuilding);
										}
										if (bConsumed) {
											RegisterWarriorPurchased(eWarrior);
											if (eWarrior != EWarrior.ChiefPaladin && eWarrior != EWarrior.SuperMutant) {
												m_selectedModel = mainBuilding;
											}
										}
									}
								}
							} break;
							// Enchantments need a level object in range that accepts them;
							// otherwise a tip chosen by enchantment kind is shown.
							case EMarketplaceItemType.Enchantment: {
								EEnchantment eEnchantType = Marketplace.GetEnchantmentType(marketplaceItem.Item);
								ESide eEnchantSide = Marketplace.GetMarketplaceItemSide(marketplaceItem.Item);
								SmartCamera camera = m_world.ActiveCamera;
								if (camera == null) break;
								Vector3? vGroundPos = camera.FindPointOnGround(marketplaceItem.Position);
								if (vGroundPos == null) break;
								FixedVector3 vGroundPoint = (FixedVector3)vGroundPos;
								if (HaveTargetsToCastEnchantment(eEnchantType, vGroundPoint)) {
									if (!marketplaceItem.DoesPlayerHaveEnoughResourceToBuy()) {
										if (!m_battle.Multiplayer) {
											m_inGamePurchaseStates.Enchantment = new InGamePurchaseStates.EnchantmentPurchase(marketplaceItem, eEnchantType, vGroundPoint);
											int amount = marketplaceItem.FinalPrice - marketplaceItem.GetCurrentResource();
											m_battle.BattleGUI.ShowResourcePurchase(marketplaceItem, amount);
										}
									} else {
										if (m_battle.Multiplayer) {
											m_battle.NetworkManager.AddEnchantBuildingCommand(eEnchantType, vGroundPoint);
											bConsumed = true;
										} else {
											bConsumed = m_battle.ApplyEnchantAtPosition(vGroundPoint, eEnchantType);
										}
										if (bConsumed) {
											RegisterEnchantmentUsed(eEnchantType);
										}
									}
								} else if (eEnchantType == EEnchantment.Explosives) {
									m_battle.Helper.Show(new Helper.HelperStrings(m_texts, eEnchantSide, EHelper.TipTowerSpellOnTowers), marketplaceItem.Position);
								} else {
									m_battle.Helper.Show(new Helper.HelperStrings(m_texts, eEnchantSide, EHelper.TipBuildingSpellOnBuildings), marketplaceItem.Position);
								}
							} break;
							// Spells need a living target warrior in range, or a reanimatable one
							// for Reanimate; otherwise a tip naming the needed target is shown.
							case EMarketplaceItemType.Spell: {
								ESpell eSpell = Marketplace.GetSpellType(marketplaceItem.Item);
								SmartCamera camera = m_world.ActiveCamera;
								if (camera == null) break;
								Vector3? vGroundPosition = camera.FindPointOnGround(marketplaceItem.Position);
								if (vGroundPosition == null) break;
								FixedVector3 vGroundPoint = (FixedVector3)vGroundPosition;
								if (HaveTargetsToCastSpell(marketplaceItem, vGroundPoint)) {
									if (!marketplaceItem.DoesPlayerHaveEnoughResourceToBuy()) {
										if (!m_battle.Multiplayer) {
											m_inGamePurchaseStates.Spell = new InGamePurchaseStates.SpellPurchase(marketplaceItem, eSpell, vGroundPoint);
											int amount = marketplaceItem.FinalPrice - marketplaceItem.GetCurrentResource();
											m_battle.BattleGUI.ShowResourcePurchase(marketplaceItem, amount);
										}
									} else {
										if (m_battle.Multiplayer) {
											m_battle.NetworkManager.AddCastSpellCommand(eSpell, vGroundPoint);
											bConsumed = true;
										} else {
											bConsumed = m_battle.ApplySpellAtPosition(vGroundPoint, eSpell);
										}
										if (bConsumed) {
											RegisterSpellUsed(eSpell);
										}
									}
								} else {
									ESide eSpellSide = Marketplace.GetMarketplaceItemSide(marketplaceItem.Item);
									EHelper eHelper = (marketplaceItem.Item == EMarketplaceItem.Spell_Reanimate ? EHelper.TipReanimateSpellOnUnits : EHelper.TipDefensiveSpellOnUnits);
									m_battle.Helper.Show(new Helper.HelperStrings(m_texts, eSpellSide, eHelper), marketplaceItem.Position);
								}
							} break;
						}
					}
				}
				// Called for every release that reaches this branch, consumed or not, so the item
				// is always released and the gesture state reset.
				FinalizeItemConsumption(marketplaceItem, bConsumed);
			} else if (m_eStylusDownReason == EStylusDownReason.Marketplace || m_eStylusDownReason == EStylusDownReason.MarketplaceScroll) {
				// Strip drag released: the snap sound is louder the further the finger had been
				// pulled up. volume = min(1, max(0, down.y - now.y) / CriticalVerticalDist).
				// Example: 40 px with a threshold of 100 plays at 0.4 times the default volume.
				if (m_marketplace.GetSelectedItem() != null) {
					m_marketplace.ReleaseGrabbedItem();

					FixedPoint difY = MathFixed.Max(0, m_vStylusDownScreenPos.y - m_stylus.PosY);
					FixedPoint volume = MathFixed.Min(1, difY / Global.Consts.Input.CriticalVerticalDist);
					FixedPoint toSoundVolume = (m_battle.Game.SharedState.SoundEnabled ? Global.Consts.DefaultSoundVolume : 0);

					FixedPoint finalVolume = toSoundVolume * volume;
					m_battle.Game.SoundPlayer.PlayOneShot(m_battle.m_sndItemSnap, finalVolume.ToFloat());
				}

				// A release on an item near this press's start point counts as a tap on it.
				EMarketplaceSelect marketSelect = m_marketplace.IsWithinArea(m_stylus.PosX, m_stylus.PosY);
				if (marketSelect == EMarketplaceSelect.Item) {
					UnityEngine.Vector2 vCurrentTouch = new UnityEngine.Vector2(m_stylus.PosX, m_stylus.PosY);
					FixedPoint fVectorDistance = ((FixedVector2)vCurrentTouch - m_vLastTapScreenPos).Magnitude();
					if (fVectorDistance < Global.Consts.UI.DoubleTap.ActivationDistance * Stage.FixNoStretch && !m_battle.IsTutorialEnabled() && m_marketplace.SelectingEnabled) {
						m_marketplace.ForceGrabAnItem(m_stylus.PosX, m_stylus.PosY);
						MarketplaceItem selectedMarketItem = m_marketplace.GetSelectedItem();
						// Tapping an unavailable item opens its purchase screen; when only the
						// temple is selectable, only the temple does.
						if (!selectedMarketItem.Available) {
							if (!m_marketplace.OnlyTempleSelectable || (m_marketplace.OnlyTempleSelectable && selectedMarketItem.Item == EMarketplaceItem.Building_Temple)) {
								m_battle.BattleGUI.ShowItemPurchase(selectedMarketItem);
							}
						} else {
							// The helper for an available item sits 90 units, scaled by
							// Stage.FixY, above its picture; the position is cached until the next
							// press resets it.
							FixedPoint deltaHeightBetweenMarketAndHelper = (FixedPoint)90 * Stage.FixY;
							if (m_vMarketHelperPos == UnityEngine.Vector2.zero) {
								m_vMarketHelperPos = new FixedVector2(selectedMarketItem.ItemPic.CenterPos.x,
									selectedMarketItem.ItemPic.CenterPos.y - deltaHeightBetweenMarketAndHelper);
							}
							if (selectedMarketItem.Available) {
								m_battle.Helper.Show(new Helper.HelperStrings(m_texts, m_eSide, selectedMarketItem.Item), m_vMarketHelperPos, true);
							}
						}
						m_marketplace.SelectedItem = null;
					}
				}

				m_eStylusDownReason = EStylusDownReason.None;
			} else if (m_eStylusDownReason == EStylusDownReason.Helper) {
				// Helper tap. The area is looked up again at the release point, so releasing off
				// the area does nothing.
				Helper.HelperArea helperArea = m_battle.Helper.ClickedOnHelperArea(new UnityEngine.Vector2(Stylus.PosX, Stylus.PosY));
				if (helperArea != null) {
					// Text tip:
					bool bIsFoodOrFaith = helperArea.EHelper == EHelper.OrderFood || helperArea.EHelper == EHelper.Faith || helperArea.EHelper == EHelper.ChaosFood || helperArea.EHelper == EHelper.Rage;
					// Resource areas show a description in multiplayer modes and open the resource
					// purchase screen otherwise, but nothing in the tutorial or battle intro.
					if (bIsFoodOrFaith && !m_battle.IsTutorialEnabled() && !m_battle.HasBattleIntro ) {
						if (m_battle.Multiplayer || m_battle.Game.SharedState.GameType == EGameType.SingleMultiplayer) {
							string sPurchase = string.Empty;
							switch (helperArea.EHelper) {
								case EHelper.OrderFood:
								case EHelper.ChaosFood:
									sPurchase = m_texts.GetText("FoodDescription");
									break;
								case EHelper.Faith:
									sPurchase = m_texts.GetText("FaithDescription");
									break;
								case EHelper.Rage:
									sPurchase = m_texts.GetText("RageDescription");
									break;
							}
							if (sPurchase.Length > 0) {
								FixedVector2 vHelperPos = new FixedVector2(helperArea.RectArea.center.x, helperArea.RectArea.center.y + 50 * Stage.FixNoStretch);
								Helper.HelperStrings helperStrings = new Helper.HelperStrings(m_texts, m_eSide, helperArea.EHelper);
								helperStrings.StrDescription = sPurchase;
								m_battle.Helper.Show(helperStrings, vHelperPos);
							}
						} else {
							switch (helperArea.EHelper) {
								case EHelper.OrderFood: m_battle.BattleGUI.ShowResourcePurchase(EBattleResource.OrderFood); break;
								case EHelper.ChaosFood: m_battle.BattleGUI.ShowResourcePurchase(EBattleResource.ChaosFood); break;
								case EHelper.Faith: m_battle.BattleGUI.ShowResourcePurchase(EBattleResource.Faith); break;
								case EHelper.Rage: m_battle.BattleGUI.ShowResourcePurchase(EBattleResource.Rage); break;
							}
						}
					}

					// Other non resource tips
					if (!bIsFoodOrFaith) {
						// Other areas show their own tip 50 units, scaled by FixNoStretch, below
						// the area's center.
						FixedVector2 vHelperPos = new FixedVector2(helperArea.RectArea.center.x, helperArea.RectArea.center.y + 50 * Stage.FixNoStretch);
						Helper.HelperStrings helperStrings = new Helper.HelperStrings(m_texts, m_eSide, helperArea.EHelper);
						if (helperArea.EHelper == EHelper.Clock) {
							BattleTime battleTime = new BattleTime();
							battleTime.CurrentDayTime = m_battle.BattleTime.CurrentDayTime;
							battleTime.DayTimePhase.Value = m_battle.BattleTime.DayTimePhase.Value;
							battleTime.DaysInGame = m_battle.BattleTime.DaysInGame;
							// Builds the clock text from the day-time name and a day number of
							// DaysInGame + 1, so 0 shows as 1. The strength part is average in the
							// morning and evening; Order is mighty at noon and weak at night, and
							// the other side the reverse.
							string sDayNumber = m_texts.GetText("DayNumber") + ", " + m_texts.GetText(battleTime.CurrentDayTime.ToString());
							helperStrings.StrDescription = sDayNumber.Replace("{0}", (battleTime.DaysInGame + 1).ToString());
							string sStrongness = string.Empty;
							switch (battleTime.CurrentDayTime) {
								case EDayTime.Morning:
								case EDayTime.Evening:
									sStrongness = m_texts.GetText("Average");
									break;
								case EDayTime.Noon:
									sStrongness = m_battle.Game.SharedState.Side == ESide.Order ? m_texts.GetText("Mighty") : m_texts.GetText("Weak");
									break;
								case EDayTime.Night:
									sStrongness = m_battle.Game.SharedState.Side == ESide.Order ? m_texts.GetText("Weak") : m_texts.GetText("Mighty");
									break;
							}
							helperStrings.StrDescription += " | " + m_texts.GetText("YourWarriorsStrength") + " " + sStrongness;
						}
						m_battle.Helper.Show(helperStrings, vHelperPos);
					}
					m_eStylusDownReason = EStylusDownReason.None;
				} else {
					m_eStylusDownReason = EStylusDownReason.None;
				}
			} else {
				// No press and no pending release: per-press flags are reset and idle time builds
				// up. From 120 seconds on, every further idle frame adds AFK progress.
				m_bReleasedStylus = true;
				m_vMarketHelperPos = UnityEngine.Vector2.zero;
				m_bReinitMultitouch = true;
				m_eStylusDownReason = EStylusDownReason.None;
				AutoScrollMarketplace(fDeltaTime);
				m_battle.BattleStatistics.TimeSinceLastTouch += fDeltaTime;
				if (m_battle.BattleStatistics.TimeSinceLastTouch >= 120) {
					m_battle.Game.SharedState.Achievements.Find(EOrderAchievementType.AFK).Progress++;
				}
			}
			// Inertia runs after the input handling, so branches that clear or set the speeds take
			// effect in the same frame.
			GroundInertialMovement(fDeltaTime);
			// Stored purchases are attempted once when MakePurchases is set, in the order
			// building, warrior, enchantment, spell. Each is registered if it succeeds, finalized
			// and cleared; FinalizeItemConsumption also ends any gesture in progress.
			if (m_inGamePurchaseStates.MakePurchases) {
				bool bConsumed = false;
				if (m_inGamePurchaseStates.Building != null) {
					bConsumed = TryPurchaseBuilding(m_inGamePurchaseStates.Building.m_marketplaceItem, m_inGamePurchaseStates.Building.m_closestGoodModel, m_inGamePurchaseStates.Building.m_ePickedLevelObj);
					if (bConsumed) {
						RegisterBuildingUsed(m_inGamePurchaseStates.Building.m_ePickedLevelObj, m_inGamePurchaseStates.Building.m_closestGoodModel);
					}
					FinalizeItemConsumption(m_inGamePurchaseStates.Building.m_marketplaceItem, bConsumed);
					m_inGamePurchaseStates.Building = null; // Nullify
				}
				if (m_inGamePurchaseStates.Warrior != null) {
					EWarrior eWarrior = Marketplace.GetWarriorType(m_inGamePurchaseStates.Warrior.m_marketplaceItem.Item);
					bConsumed = m_battle.TryPurchaseWarrior(eWarrior, m_inGamePurchaseStates.Warrior.m_vGroundPos, m_inGamePurchaseStates.Warrior.m_mainBuilding);
					if (bConsumed) {
						RegisterWarriorPurchased(eWarrior);
					}
					FinalizeItemConsumption(m_inGamePurchaseStates.Warrior.m_marketplaceItem, bConsumed);
					m_inGamePurchaseStates.Warrior = null; // Nullify
				}
				if (m_inGamePurchaseStates.Enchantment != null) {
					bConsumed = m_battle.ApplyEnchantAtPosition(m_inGamePurchaseStates.Enchantment.m_vGroundPoint, m_inGamePurchaseStates.Enchantment.m_eEnchantment);
					if (bConsumed) {
						RegisterEnchantmentUsed(m_inGamePurchaseStates.Enchantment.m_eEnchantment);
					}
					FinalizeItemConsumption(m_inGamePurchaseStates.Enchantment.m_marketplaceItem, bConsumed);
					m_inGamePurchaseStates.Enchantment = null; // Nullify
				}
				if (m_inGamePurchaseStates.Spell != null) {
					bConsumed = m_battle.ApplySpellAtPosition(m_inGamePurchaseStates.Spell.m_vGroundPoint, m_inGamePurchaseStates.Spell.m_eSpell);
					if (bConsumed) {
						RegisterSpellUsed(m_inGamePurchaseStates.Spell.m_eSpell);
					}
					FinalizeItemConsumption(m_inGamePurchaseStates.Spell.m_marketplaceItem, bConsumed);
					m_inGamePurchaseStates.Spell = null; // Nullify
				}
				m_inGamePurchaseStates.HasStatesReady = false;
				m_inGamePurchaseStates.MakePurchases = false;
			}
		}
	}

	/// <summary>
	/// Only the listed spells can return true. Ranges are compared squared to avoid a square root:
	/// reach = spell area + warrior radius. Example: area 3 and radius 1 give 16, compared with the
	/// squared distance. Heal-type spells and Duplicate look for a living, non-ghost warrior of the
	/// spell's side; Reanimate looks at every warrior that CanBeReanimated reports.
	/// </summary>
	protected bool HaveTargetsToCastSpell(MarketplaceItem marketplaceItem, FixedVector3 vGroundPoint) {
		bool allowedToAppear = false;
		ESpell eSpell = Marketplace.GetSpellType(marketplaceItem.Item);
		ESide areaEffectSide = ItemDataManager.GetSpellSide(eSpell);
		FixedPoint fSpellPosVsWarriorRadiusSum = m_battle.ItemManager.GetSpellArea(eSpell);
		switch (eSpell) {
			case ESpell.Heal: case ESpell.Sprint: case ESpell.Might: case ESpell.Berserker: case ESpell.StoneSkin: case ESpell.Invisibility:
				LinkedList<WarriorModel> allies = m_battle.Game.World.Warriors.List(areaEffectSide);
				foreach (WarriorModel model in allies) {
					FixedPoint affectArea = fSpellPosVsWarriorRadiusSum + model.Radius;
					FixedPoint squareArea = affectArea * affectArea;
					if (model.HealthNow > 0 && !model.Ghost) {
						if ((model.Position - vGroundPoint).SqrMagnitude() <= squareArea) {
							allowedToAppear = true;
							break;
						}
					}
				}
				break;

			case ESpell.Duplicate: {
				LinkedList<WarriorModel> mine = m_battle.Game.World.Warriors.List(areaEffectSide);
				foreach (WarriorModel model in mine) {
					FixedPoint affectArea = fSpellPosVsWarriorRadiusSum + model.Radius;
					FixedPoint squareArea = affectArea * affectArea;
					if (model.HealthNow > 0 && !model.Ghost) {
						if ((model.Position - vGroundPoint).SqrMagnitude() <= squareArea) {
							allowedToAppear = true;
							break;
						}
					}
				}
			} break;

			case ESpell.Reanimate:
				LinkedList<WarriorModel> warriors = m_battle.Game.World.Warriors.ListAll;
				foreach (WarriorModel model in warriors) {
					FixedPoint affectArea = fSpellPosVsWarriorRadiusSum + model.Radius;
					FixedPoint squareArea = affectArea * affectArea;
					if (model.Soul.CanBeReanimated()) {
						if ((model.Position - vGroundPoint).SqrMagnitude() <= squareArea) {
							allowedToAppear = true;
							break;
						}
					}
				}
				break;
		}
		return allowedToAppear;
	}

	/// <summary>
	/// Counts the spell in the battle statistics and in the per-item use table indexed by the item
	/// enum, plays the purchase sound and advances achievements.
	/// </summary>
	protected void RegisterSpellUsed(ESpell eSpell) {
		EMarketplaceItem marketplaceItem = Marketplace.GetMarketplaceItem(eSpell);
		m_battle.BattleStatistics.UsedSpells++;
		m_battle.Game.SharedState.LastBattleMarketItemUses[(int)marketplaceItem]++;
		m_battle.Game.SoundPlayer.PlayOneShot(m_battle.m_sndBoughtEnchantment);
		switch (eSpell) {
			case ESpell.Heal:
				++m_battle.BattleStatistics.HealSpellsUsed;
				// From the 20th Heal on, each Heal adds Fanatic progress while no mercenaries or
				// knights were bought and PurchasedPaladins equals 1.
				if (m_battle.BattleStatistics.HealSpellsUsed >= 20) {
					bool noMercenaries = m_battle.BattleStatistics.PurchasedMercenaries == 0;
					bool noKnights = m_battle.BattleStatistics.PurchasedKnights == 0;
					bool oneOrLessPaladins = m_battle.BattleStatistics.PurchasedPaladins == 1;
					if (noMercenaries && noKnights && oneOrLessPaladins) {
						m_battle.Game.SharedState.Achievements.Find(EOrderAchievementType.Fanatic).Progress++;
					}
				}
				break;

			case ESpell.Berserker:
				m_battle.BattleStatistics.BerserkSpellsUsed++;
				if (m_battle.BattleStatistics.BerserkSpellsUsed >= 3) {
					m_battle.Game.SharedState.Achievements.Find(EChaosAchievementType.Onslaught).Progress++;
				}
				break;
		}
	}

	/// <summary>
	/// True when any level object of the enchantment's side accepts it and lies within the
	/// enchantment area plus its own radius, using true distance, not squared.
	/// </summary>
	protected bool HaveTargetsToCastEnchantment(EEnchantment eEnchantment, FixedVector3 vGroundPoint) {
		bool allowedToAppear = false;
		ESide enchantSide = ItemDataManager.GetEnchantSide(eEnchantment);
		FixedPoint areaEffect = m_battle.ItemManager.GetEnchantmentArea(eEnchantment);
		foreach (LevelObjModel model in m_battle.Game.World.LevelObjs.List(enchantSide)) {
			LevelObjSoul soul = model.Soul;
			if (soul.CanApplyEnchantment(eEnchantment)) {
				if ((model.Position - vGroundPoint).Magnitude() <= areaEffect + model.Radius) {
					allowedToAppear = true;
					break;
				}
			}
		}
		return allowedToAppear;
	}

	/// <summary>
	/// The Chaos powerup type is cast to EOrderPowerup so both sides index the same enchantment
	/// sound array.
	/// </summary>
	protected void RegisterEnchantmentUsed(EEnchantment eEnchantment) {
		EMarketplaceItem marketplaceItem = Marketplace.GetMarketplaceItem(eEnchantment);
		m_battle.Game.SharedState.LastBattleMarketItemUses[(int)marketplaceItem]++;
		m_battle.BattleStatistics.UsedEnchants++;
		EOrderPowerup orderPowerupType = (m_eSide == ESide.Order ? Marketplace.GetOrderPowerupType(marketplaceItem) : (EOrderPowerup)Marketplace.GetChaosPowerupType(marketplaceItem));
		m_battle.Game.SoundPlayer.PlayOneShot(m_battle.m_sndEnchantments[(int)orderPowerupType]);
		if (!m_battle.HasBattleIntro) {
			m_battle.Game.SharedState.Achievements.Find(EOrderAchievementType.Enchanter).Progress++;
		}
		switch (eEnchantment) {
			case EEnchantment.PatchUp:
				++m_battle.BattleStatistics.PatchUpEnchantUses;
				if (m_battle.BattleStatistics.PatchUpEnchantUses >= 10) {
					m_battle.Game.SharedState.Achievements.Find(EChaosAchievementType.Overhauling).Progress++;
				}
				break;

			case EEnchantment.Fear:
				++m_battle.BattleStatistics.FearEnchantUsed;
				if (m_battle.BattleStatistics.FearEnchantUsed >= 20) {
					m_battle.Game.SharedState.Achievements.Find(EChaosAchievementType.SpineChilling).Progress++;
				}
				break;
		}
	}

	/// <summary>
	/// The per-item use table is only counted for warriors of the player's side. ChiefPaladin and
	/// SuperMutant skip the warrior count and the recruit and Garrison achievements, which from 25
	/// waiting plus spawning warriors at the first castle add progress on each purchase.
	/// </summary>
	protected void RegisterWarriorPurchased(EWarrior eWarrior) {
		ESide warriorSide = ItemDataManager.GetWarriorSide(eWarrior);
		EMarketplaceItem marketplaceItem = Marketplace.GetMarketplaceItem(eWarrior);
		if (warriorSide == m_battle.Game.SharedState.Side) {
			m_battle.Game.SharedState.LastBattleMarketItemUses[(int)marketplaceItem]++;
		}
		if (eWarrior != EWarrior.ChiefPaladin && eWarrior != EWarrior.SuperMutant) {
			++m_battle.BattleStatistics.PurchasedWarriors;
			if (!m_battle.IsTutorialEnabled()) {
				m_battle.Game.SharedState.Achievements.Find(EOrderAchievementType.Recruiter).Progress++;
				m_battle.Game.SharedState.Achievements.Find(EOrderAchievementType.RoyalRecruiter).Progress++;
				m_battle.Game.SharedState.Achievements.Find(EChaosAchievementType.BloodyBreeder).Progress++;
			}

			// --- Garrison Achievement ---
			LinkedListNode<LevelObjModel> castleNode = m_battle.Game.World.LevelObjs.List(ELevelObj.Castle).First;
			LevelObjModel castle = castleNode != null ? castleNode.Value : null;
			if (castle != null) {
				int warriorsCount = castle.Soul.AllWarriorsWaiting.List.Count + castle.Soul.AllWarriorsSpawning.List.Count;
				if (warriorsCount >= 25) {
					m_battle.Game.SharedState.Achievements.Find(EOrderAchievementType.Garrison).Progress++;
				}
			}
		}
		switch (eWarrior) {
			case EWarrior.Mercenary:
				++m_battle.BattleStatistics.PurchasedMercenaries;
				break;

			case EWarrior.Knight:
				++m_battle.BattleStatistics.PurchasedKnights;
				break;

			case EWarrior.Paladin:
				++m_battle.BattleStatistics.PurchasedPaladins;
				break;

			case EWarrior.Goblin:
				++m_battle.BattleStatistics.PurchasedGoblins;
				break;

			case EWarrior.Orc:
				++m_battle.BattleStatistics.PurchasedOrcs;
				break;

			case EWarrior.Mutant:
				++m_battle.BattleStatistics.PurchasedMutants;
				break;
		}
		m_battle.Game.SoundPlayer.PlayOneShot(m_battle.m_sndBoughtWarrior);
	}

	/// <summary>
	/// On success the item is paid for and animates toward the selected model's ground point on
	/// screen, except for spells and enchantments or when nothing is selected, which animate at the
	/// item's own position. On failure only the snap sound plays. Either way the item is released,
	/// the gesture, selection and hold timer are reset and the drop highlights hidden.
	/// </summary>
	protected void FinalizeItemConsumption(MarketplaceItem marketplaceItem, bool bConsumed) {
		// Can't consume? Play some sound
		if (bConsumed) {
			FixedVector2 vAnimatePos = marketplaceItem.Position;
			m_battle.BattleStatistics.Actions++;
			if (marketplaceItem.ItemType != EMarketplaceItemType.Spell && marketplaceItem.ItemType != EMarketplaceItemType.Enchantment && m_selectedModel != null) {
				FixedVector3 vGroundPos = m_selectedModel.Position;
				vGroundPos.z = 0;
				FixedVector3? screenPosForGround = m_world.ActiveCamera.GetWorldToScreen(vGroundPos);
				if (screenPosForGround != null) {
					FixedVector3 screenPos = (FixedVector3)screenPosForGround;
					vAnimatePos = new FixedVector2(screenPos.x, screenPos.y);
				}
			}
			m_battle.NotifyPlayerSpentResources(marketplaceItem.Resource, marketplaceItem.FinalPrice);
			marketplaceItem.PayAndConsumeAtScreenPos(vAnimatePos);
		} else {
			m_battle.Game.SoundPlayer.PlayOneShot(m_battle.m_sndItemSnap);
		}

		// --- Fly back ---
		if (m_marketplace.SelectedItem != null) {
			m_marketplace.SelectedItem.IsSemiTransparent = false;
		}
		m_marketplace.ReleaseGrabbedItem();
		m_eStylusDownReason = EStylusDownReason.None;
		m_selectedModel = null;
		m_ItemHoldPhase.Value = Phase.MIN;

		// --- Invisible drag zones ---
		m_dropTargetsHighlight.Hide();
	}

	/// <summary>
	/// Builds the prefab for the chosen type onto the target level object; the result reports
	/// whether the build happened.
	/// </summary>
	private bool TryPurchaseBuilding(MarketplaceItem marketplaceItem, LevelObjModel closestGoodModel, ELevelObj ePickedLevelObj) {
		GameObject prefabPluin = m_battle.GetLevelObjPrefab(ePickedLevelObj);
		bool bConsumed = m_battle.TryBuild(prefabPluin, closestGoodModel);
		return bConsumed;
	}

	/// <summary>
	/// False as soon as any Order level object is an empty place or below LevelCap; an empty list
	/// gives true.
	/// </summary>
	protected bool FullyExpandedAndUpgradedOrderVillage() {
		LinkedList<LevelObjModel> levelObjs = m_battle.Game.World.LevelObjs.List(ESide.Order);
		foreach (LevelObjModel model in levelObjs) {
			if (model.LevelObj == ELevelObj.None || model.Soul.Level < Global.Consts.Battle.LevelObjs.LevelUp.LevelCap) {
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// The target becomes the selection so the consume animation flies to it. A target already of
	/// the bought type means an upgrade; otherwise a new building filled an empty place, and only
	/// new buildings count toward the per-type purchase statistics.
	/// </summary>
	protected void RegisterBuildingUsed(ELevelObj eLevelObj, LevelObjModel closestGoodModel) {
		m_selectedModel = closestGoodModel;
		bool upgradedExisting = closestGoodModel.LevelObj == eLevelObj;
		if (!upgradedExisting) {
			++m_battle.BattleStatistics.PurchasedBuildings;
			if (!m_battle.IsTutorialEnabled()) {
				m_battle.Game.SharedState.Achievements.Find(EOrderAchievementType.Architect).Progress++;
				m_battle.Game.SharedState.Achievements.Find(EOrderAchievementType.GrandArchitect).Progress++;
				m_battle.Game.SharedState.Achievements.Find(EChaosAchievementType.Expansionist).Progress++;
			}
		} else {
			if (!m_battle.HasBattleIntro) {
				m_battle.Game.SharedState.Achievements.Find(EOrderAchievementType.Improver).Progress++;
			}

			// --- Perfectionist achievement ---
			if (m_battle.Multiplayer && !m_battle.Game.SharedState.Achievements.Find(EOrderAchievementType.Perfectionist).IsCompleted() &&
				FullyExpandedAndUpgradedOrderVillage()
			) {
				m_battle.Game.SharedState.Achievements.Find(EOrderAchievementType.Perfectionist).Progress++;
			}
		}
		switch (eLevelObj) {
			case ELevelObj.Castle:
				++m_battle.BattleStatistics.UpgradedCastle;
				break;

			case ELevelObj.MainCamp:
				++m_battle.BattleStatistics.UpgradedMainCamp;
				break;

			case ELevelObj.Cottage:
				if (!upgradedExisting) {
					++m_battle.BattleStatistics.PurchasedCottages;
				}
				break;

			case ELevelObj.Temple:
				if (!upgradedExisting) {
					++m_battle.BattleStatistics.PurchasedTemples;
				}
				break;

			case ELevelObj.GuardTower:
				if (!upgradedExisting) {
					++m_battle.BattleStatistics.PurchasedGuardTowers;
				}
				break;

			case ELevelObj.CannonTower:
				if (!upgradedExisting) {
					++m_battle.BattleStatistics.PurchasedCannonTowers;
					if (m_battle.BattleStatistics.PurchasedCannonTowers >= 10) {
						m_battle.Game.SharedState.Achievements.Find(EOrderAchievementType.BringItOn).Progress++;
					}
				}
				break;

			case ELevelObj.Slaughterhouse:
				if (!upgradedExisting) {
					++m_battle.BattleStatistics.PurchasedButcheries;
				}
				break;

			case ELevelObj.SlavesCage:
				if (!upgradedExisting) {
					++m_battle.BattleStatistics.PurchasedSlaveCages;
				}
				break;

			case ELevelObj.ScoutTower:
				if (!upgradedExisting) {
					++m_battle.BattleStatistics.PurchasedScoutTowers;
				}
				break;
		}
		m_battle.Game.SoundPlayer.PlayOneShot(m_battle.m_sndBoughtBuilding);
	}

	/// <summary>
	/// Momentum scroll for the strip, damped at a fixed rate like the camera inertia: each step
	/// multiplies by 0.99 and divides by 1 + |speed| / 10000. Example: 1000 becomes 990 / 1.1 =
	/// 900. The strip then moves by speed * dt.
	/// </summary>
	public void AutoScrollMarketplace(FixedPoint fDeltaTime) {
		if (m_bMarketScrollEnabled) {
			FixedPoint updateInterval = 1 / Global.Consts.Battle.Marketplace.AutoScrollUpdateFrequency;
			m_fMarketplaceAutoScrollTime += fDeltaTime;
			while (m_fMarketplaceAutoScrollTime >= updateInterval) {
				float autoScrollSpeed = m_fMarketplaceAutoScrollSpeed * 0.99f / (1 + Mathf.Abs(m_fMarketplaceAutoScrollSpeed) / 10000);
				m_fMarketplaceAutoScrollSpeed = autoScrollSpeed;
				m_fMarketplaceAutoScrollTime -= updateInterval;
			}
			m_marketplace.HorizontalMove(m_fMarketplaceAutoScrollSpeed * fDeltaTime.ToFloat());
		}
	}
}
