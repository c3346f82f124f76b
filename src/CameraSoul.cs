/*
 * Moves, zooms and rotates a SmartCamera each frame. It combines scripted animations started by
 * the public MoveToLookAt*, Zoom and Rotate calls with WASD, C-key and mouse input, then keeps the
 * ground point under the screen centre inside zoom-dependent borders. The public calls only store
 * a goal and a duration and reset a Phase to MIN. Update then advances each Phase by the frame
 * time and hands the camera the change since the last frame. m_vRotationCenter is shifted by every
 * camera move so that scripted rotations keep pivoting about the same ground point. Camera must be
 * assigned before any move or Update call.
 */
using UnityEngine;
using System;


public class CameraSoul : Soul
{
	public bool MovementEnabled = true;
	protected bool m_bCameraFPSMode;
	public bool CameraFPSMode
	{
		get { return m_bCameraFPSMode; }
		set { m_bCameraFPSMode = value; }
	}
	protected bool m_bIgnoreBorders;
	public bool IgnoreBorders
	{
		get { return m_bIgnoreBorders; }
		set { m_bIgnoreBorders = value; }
	}
	protected bool m_bMoveCameraLeft;
	protected bool m_bMoveCameraRight;
	protected bool m_bMoveCameraForward;
	protected bool m_bMoveCameraBackwards;
	protected bool m_bRotateCameraLeft;
	protected bool m_bRotateCameraRight;

	//Camera Moving To Specified Position
	protected bool m_bBendMovement = false;
	/// <summary>
	/// Pivot for scripted rotation; each move below adds its offset here so the pivot travels with
	/// the view.
	/// </summary>
	protected FixedVector3 m_vRotationCenter = Vector3.zero;
	protected FixedVector3 m_vMoveOverTime = FixedVector3.zero;
	protected FixedVector3 m_vStartingMovePos = Vector3.zero;
	protected FixedVector3 m_vFinalMovePos = Vector3.zero;
	protected Vector2 m_vMoveBend1 = Vector2.zero;
	protected Vector2 m_vMoveBend2 = Vector2.zero;
	protected Vector2 m_vZoomBend = Vector2.zero;
	protected FixedPoint m_fRotateDegrees = 0;
	protected bool m_bMoveAccelerating = false;
	protected FixedPoint m_fRotateOverTime = 0;
	public Phase MovePhase { get { return m_movePhase; } }
	/// <summary>
	/// Phases start at MAX, which the per-frame steps treat as finished, so nothing animates until
	/// a call resets one to MIN.
	/// </summary>
	protected Phase m_movePhase = new Phase(Phase.MAX);
	protected FixedPoint m_fMoveOverTime = 0.0f;
	protected Phase m_rotationPhase = new Phase(Phase.MAX);

	//Camera Zooming
	protected float m_fFinalRotationDegrees;
	protected bool m_bRotateAccelerating;
	protected float m_fRotationAcceleration;
	protected bool m_bBendZoom = false;
	/// <summary>
	/// Zoom values are relative to the zoom at the start of the animation, which counts as 1.0; Now
	/// is what has already been applied.
	/// </summary>
	protected float m_fZoomValueNow;
	protected float m_fZoomValueGoal;
	protected Phase m_zoomPhase = new Phase(Phase.MAX);
	protected FixedPoint m_fZoomOverTime = 0.0f;
	protected float m_fCameraRotMouseX;
	protected float m_fCameraRotMouseY;
	protected float m_fMoveAcceleration;
	protected float m_fMoveDeceleration;
	protected float m_fZoomAcceleration;
	/// <summary>
	/// Only the screen position is kept; the ground point under it is looked up again each frame,
	/// so it follows the camera as it zooms.
	/// </summary>
	protected FixedVector2 m_vZoomAtScreenPos;
	protected SmartCamera m_camera;

	public SmartCamera Camera { get { return m_camera; } set { m_camera = value; } }

	/// <summary>
	/// Returns target minus the ground point seen at half width and 44% height. For example,
	/// looking at (10,5,0) with target (12,9,0) gives (2,4,0). Returns zero if that screen point
	/// hits no ground.
	/// </summary>
	public FixedVector3 MoveRequiredToLookAt(FixedVector3 vPos)
	{
		FixedVector3 vMoveRequiredToLookAtPosition = FixedVector3.zero;
		FixedVector2 vScreenLookAt = new FixedVector2(Stage.ScreenWidth / 2, Stage.ScreenHeight * 0.44f);
		FixedVector3? vLookAt = m_camera.FindPointOnGround(vScreenLookAt);
		if (vLookAt.HasValue)
		{
			FixedVector3 vLookingAt = vLookAt.Value;
			FixedVector3 vMoveTowards = vPos;
			vMoveRequiredToLookAtPosition = vMoveTowards - vLookingAt;
		}
		return vMoveRequiredToLookAtPosition;
	}

	/// <summary>
	/// Bent move: the start is the current ground look point. If none is found, the previous start
	/// is kept. bend1 and bend2 offset the spline's inner control points from start and end. A zero
	/// or negative time jumps at once.
	/// </summary>
	public void MoveToLookAtEntity(Entity3D entity, FixedPoint fOverTime, Vector2 vBend1, Vector2 vBend2)
	{
		if (fOverTime <= 0.0f)
		{
			MoveToLookAtEntity(entity);
		}
		else
		{
			FixedVector2 vScreenLookAt = new FixedVector2(Stage.ScreenWidth / 2, Stage.ScreenHeight * 0.44f);
			FixedVector3? vLookAt = m_camera.FindPointOnGround(vScreenLookAt);
			if (vLookAt != null)
			{
				m_vStartingMovePos = vLookAt.Value;
			}
			m_vFinalMovePos = entity.Position;
			m_fMoveOverTime = fOverTime;
			m_movePhase.Value = Phase.MIN;
			m_bBendMovement = true;
			m_vMoveBend1 = vBend1;
			m_vMoveBend2 = vBend2;
		}
	}

	/// <summary>
	/// The whole offset is computed now, so MoveToLookAtSomething applies a fixed total even if the
	/// camera is moved by other means meanwhile.
	/// </summary>
	public void MoveToLookAtEntity(Entity3D entity, FixedPoint fOverTime)
	{
		if (fOverTime <= 0.0f)
		{
			MoveToLookAtEntity(entity);
		}
		else
		{
			m_fMoveOverTime = fOverTime;
			m_vMoveOverTime = MoveRequiredToLookAt(entity.Position);
			m_bBendMovement = false;
			m_movePhase.Value = Phase.MIN;
		}
	}

	/// <summary>
	/// Instant move. The rotation centre is shifted by the same amount, so a rotation already under
	/// way still orbits the same ground point.
	/// </summary>
	public void MoveToLookAtEntity(Entity3D entity)
	{
		FixedVector3 vMoveRequiredToLookAtPosition = MoveRequiredToLookAt(entity.Position);
		m_camera.Move(vMoveRequiredToLookAtPosition);
		m_vRotationCenter += vMoveRequiredToLookAtPosition;
	}

	public void MoveToLookAtPos(FixedVector3 vPos, FixedPoint fOverTime, Vector2 vBend1, Vector2 vBend2)
	{
		if (fOverTime <= 0.0f)
		{
			MoveToLookAtPos(vPos);
		}
		else
		{
			FixedVector2 vScreenLookAt = new FixedVector2(Stage.ScreenWidth / 2, Stage.ScreenHeight * 0.44f);
			FixedVector3? vLookAt = m_camera.FindPointOnGround(vScreenLookAt);
			if (vLookAt != null)
			{
				m_vStartingMovePos = vLookAt.Value;
			}
			m_vFinalMovePos = vPos;
			m_fMoveOverTime = fOverTime;
			m_movePhase.Value = Phase.MIN;
			m_bBendMovement = true;
			m_vMoveBend1 = vBend1;
			m_vMoveBend2 = vBend2;
		}
	}

	public void MoveToLookAtPos(FixedVector3 vPos, FixedPoint fOverTime)
	{
		if (fOverTime <= 0.0f)
		{
			MoveToLookAtPos(vPos);
		}
		else
		{
			m_fMoveOverTime = fOverTime;
			m_vMoveOverTime = MoveRequiredToLookAt(vPos);
			m_bBendMovement = false;
			m_movePhase.Value = Phase.MIN;
		}
	}

	public void MoveToLookAtPos(FixedVector3 vPos, FixedPoint fOverTime, float fAcceleration, float fDeceleration)
	{
		MoveToLookAtPos(vPos, fOverTime);
		m_bMoveAccelerating = true;
		m_fMoveAcceleration = fAcceleration;
		m_fMoveDeceleration = fDeceleration;
	}

	public void MoveToLookAtPos(FixedVector3 vPos)
	{
		FixedVector3 vMoveRequiredToLookAtPosition = MoveRequiredToLookAt(vPos);
		m_camera.Move(vMoveRequiredToLookAtPosition);
		m_vRotationCenter += vMoveRequiredToLookAtPosition;
	}

	/// <summary>
	/// Degrees are applied once in the next Update and then reset to zero.
	/// </summary>
	public void Rotate(FixedVector3 vRotationPoint, FixedPoint fDegrees)
	{
		m_fRotateDegrees = fDegrees;
		m_vRotationCenter = vRotationPoint;
	}

	/// <summary>
	/// Stores the total angle; RotateOverTime turns it into a per-frame slice.
	/// </summary>
	public void Rotate(FixedVector3 vRotationPoint, FixedPoint fDegrees, FixedPoint fOverTime)
	{
		if (fOverTime <= 0.0f)
		{
			Rotate(vRotationPoint.ToVector3(), fDegrees.ToFloat());
		}
		else
		{
			m_fRotateOverTime = fOverTime;
			m_vRotationCenter = vRotationPoint;
			m_fFinalRotationDegrees = fDegrees.ToFloat();
			m_rotationPhase.Value = Phase.MIN;
		}
	}

	/// <summary>
	/// Same as the timed rotation, but each slice follows phase raised to fAcceleration instead of
	/// a straight line.
	/// </summary>
	public void Rotate(FixedVector3 vRotationPoint, FixedPoint fDegrees, FixedPoint fOverTime, FixedPoint fAcceleration)
	{
		Rotate(vRotationPoint, fDegrees, fOverTime);
		m_fRotationAcceleration = fAcceleration.ToFloat();
		m_bRotateAccelerating = true;
	}

	//Interpolation moves faster at first then settles down nearing the end making it appear smoother.
	protected FixedVector3 GetMoveAmountFromPhase(Phase phase)
	{
		FixedPoint fFinalLerpValue;
		// Mixes linear and ease-out half and half. At phase 0.5 the ease-out is 0.75, and the mix
		// is 0.5*0.5 + 0.75*0.5 = 0.625, so early frames cover more ground. Phase 0 gives 0 and
		// phase 1 gives 1.
		FixedPoint fEaseOut = (1.0f - (1.0f - phase.Value) * (1.0f - phase.Value));
		FixedPoint fLerpAmount = 0.5f;
        fFinalLerpValue = phase.Value * (1.0f - fLerpAmount) + fEaseOut * fLerpAmount;
		return m_vMoveOverTime * fFinalLerpValue;
	}

	/// <summary>
	/// Applies the difference between the amounts before and after the phase step, so the frames
	/// add up to exactly m_vMoveOverTime.
	/// </summary>
	protected void MoveToLookAtSomething(FixedPoint fDeltaTime)
	{
		if (!m_movePhase.IsAtMax())
		{
			FixedVector3 vBefore = GetMoveAmountFromPhase(m_movePhase);

			m_movePhase.Increment(fDeltaTime, m_fMoveOverTime);

			FixedVector3 vAfter = GetMoveAmountFromPhase(m_movePhase);

			FixedVector3 vMoveDelta = vAfter - vBefore;

			m_camera.Move(vMoveDelta);
			m_vRotationCenter += vMoveDelta;
		}
	}

	protected void ZoomOverTime(FixedPoint fDeltaTime)
	{
		if (m_zoomPhase.IsAtMax())
		{
			return;
		}
		// The phase advances even when no ground point is found. Because m_fZoomValueNow is then
		// left unchanged, the next successful frame's ratio includes the skipped share.
		m_zoomPhase.Increment(fDeltaTime, m_fZoomOverTime);

		FixedVector3? vZoomPoint = m_camera.FindPointOnGround(m_vZoomAtScreenPos);
		if (vZoomPoint == null)
		{
			return;
		}


		// t climbs toward 1 as the phase runs; fZoomAcceleration shapes the curve, and 1 keeps it
		// linear.
		float t = 1.0f - Mathf.Pow(m_zoomPhase.InvValue.ToFloat(), m_fZoomAcceleration);
		float fValueToZoomTo = Mathf.Lerp(1.0f, m_fZoomValueGoal, t); 
		// The camera zooms by ratios, so it gets new value over applied value. Example: goal 2,
		// applied 1.5, new 1.8 gives 1.2, and the product of all ratios equals the current target
		// value.
		FixedPoint delta = fValueToZoomTo / m_fZoomValueNow;

		m_camera.Zoom(delta, vZoomPoint.Value);
		m_fZoomValueNow = fValueToZoomTo;
	}

	protected void BentZoomOverTime(FixedPoint fDeltaTime)
	{
		if (m_zoomPhase.IsAtMax())
		{
			return;
		}
		m_zoomPhase.Increment(fDeltaTime, m_fZoomOverTime);
		FixedVector3? vZoomPoint = m_camera.FindPointOnGround(m_vZoomAtScreenPos);
		if (vZoomPoint == null)
		{
			return;
		}
		

		// Spline control points are 1, 1+bend.x, goal+bend.y and goal, so the zoom starts at 1 and
		// ends at the goal, bowing by the bend on the way.
		float fValueToZoomTo = Global.Math.GetSpline(1.0f, 1.0f + m_vZoomBend.x, m_fZoomValueGoal + m_vZoomBend.y, m_fZoomValueGoal, m_zoomPhase.Value.ToFloat());
		FixedPoint delta = fValueToZoomTo / m_fZoomValueNow;

		m_camera.Zoom(delta, vZoomPoint.Value);
		m_fZoomValueNow = fValueToZoomTo;
	}

	protected void RotateOverTime(FixedPoint fDeltaTime)
	{
		if (m_rotationPhase.IsAtMax())
		{
			return;
		}

		// Same before/after difference as the move. Final 90 with phase 0.2 then 0.3 gives 27-18 =
		// 9 degrees this frame.
		FixedPoint fBefore = MathFixed.Lerp(0, m_fFinalRotationDegrees, m_rotationPhase.Value);

		m_rotationPhase.Increment(fDeltaTime, m_fRotateOverTime);

		m_fRotateDegrees = MathFixed.Lerp(0, m_fFinalRotationDegrees, m_rotationPhase.Value) - fBefore;
	}

	protected void RotateAcceleratingOverTime(FixedPoint fDeltaTime)
	{
		if (m_rotationPhase.IsAtMax())
		{
			// The flag is cleared at the end, so a later timed rotation without acceleration uses
			// the linear curve.
			m_bRotateAccelerating = false;
			return;
		}

		// With acceleration 2, phase 0.5 then 0.6 gives 0.25 then 0.36; for 90 degrees that is a
		// 9.9-degree slice, small at first and growing.
		FixedPoint pow = MathFixed.Pow(m_rotationPhase.Value, m_fRotationAcceleration);
        FixedPoint fBefore = MathFixed.Lerp(0, m_fFinalRotationDegrees, pow);

		m_rotationPhase.Increment(fDeltaTime, m_fRotateOverTime);

        pow = MathFixed.Pow(m_rotationPhase.Value, m_fRotationAcceleration);

        m_fRotateDegrees = MathFixed.Lerp(0, m_fFinalRotationDegrees, pow) - fBefore;
	}

	/// <summary>
	/// No duration and an acceleration of 1; what a zero duration does is decided by
	/// Phase.Increment.
	/// </summary>
	public void Zoom(float fZoomGoal, FixedVector2 vScreenPos)
	{
		m_zoomPhase.Value = Phase.MIN;
		m_fZoomValueNow = 1.0f;
		m_fZoomValueGoal = fZoomGoal;
		m_fZoomOverTime = 0;
		m_vZoomAtScreenPos = vScreenPos;
		m_fZoomAcceleration = 1.0f;
		m_bBendZoom = false;
	}

	public void Zoom(float fZoomGoal, FixedPoint fOverTime, float fAcceleration, FixedVector2 vScreenPos)
	{
		m_zoomPhase.Value = Phase.MIN;
		m_fZoomValueNow = 1.0f;
		m_fZoomValueGoal = fZoomGoal;
		m_fZoomOverTime = fOverTime;
		m_vZoomAtScreenPos = vScreenPos;
		m_fZoomAcceleration = fAcceleration;
		m_bBendZoom = false;
	}

	public void Zoom(float fZoomGoal, FixedPoint fOverTime, FixedVector2 vScreenPos, Vector2 vBend)
	{
		m_zoomPhase.Value = Phase.MIN;
		m_fZoomValueNow = 1.0f;
		m_fZoomValueGoal = fZoomGoal;
		m_fZoomOverTime = fOverTime;
		m_vZoomAtScreenPos = vScreenPos;
		m_bBendZoom = true;
		m_vZoomBend = vBend;
	}

	public void ToggleZoom(FixedVector2 vScreenPos)
	{
        // Goes to whichever preset distance is farther from the current one. At distance 20 with
        // presets 18 and 40, delta1 = 2 is smaller, so the target is 40 with SlowZoomOutTime and a
        // zoom value of 20/40 = 0.5.
        float fDistanceFromLookAt = (m_camera.Position - m_camera.LookAt).ToVector3().magnitude;
		FixedPoint delta1 = MathFixed.Abs(fDistanceFromLookAt - Global.Consts.Battle.Camera.ZoomDistance1);
		FixedPoint delta2 = MathFixed.Abs(fDistanceFromLookAt - Global.Consts.Battle.Camera.ZoomDistance2);

		float fNewZoomDistance = delta1 < delta2 ? Global.Consts.Battle.Camera.ZoomDistance2 : Global.Consts.Battle.Camera.ZoomDistance1;
		FixedPoint fZoomTime = delta1 < delta2 ? Global.Consts.Battle.Camera.SlowZoomOutTime : Global.Consts.Battle.Camera.SlowZoomInTime;
		float fZoomValue = fDistanceFromLookAt / fNewZoomDistance;
		float fZoomAccel = Global.Consts.Battle.Camera.ZoomAcceleration;

		Zoom(fZoomValue, fZoomTime, fZoomAccel, vScreenPos);
	}

	protected void BentMoveToLookAtSomething(FixedPoint fDeltaTime)
	{
		// At max the flag is cleared, but this frame still steps and moves to the end point. The
		// next Update then goes through the linear path.
		if (m_movePhase.IsAtMax())
		{
			m_bBendMovement = false;
		}

		m_movePhase.Increment(fDeltaTime, m_fMoveOverTime);

		FixedVector3 vPos = FixedVector3.zero;
		// Only x and y follow the spline. z stays zero, and MoveToLookAtPos then shifts the camera
		// so the ground look point lands on this point.
		vPos.x = Global.Math.GetSpline(m_vStartingMovePos.x, (FixedPoint)m_vStartingMovePos.x + (FixedPoint)m_vMoveBend1.x, m_vFinalMovePos.x + (FixedPoint)m_vMoveBend2.x, m_vFinalMovePos.x, m_movePhase.Value);
		vPos.y = Global.Math.GetSpline(m_vStartingMovePos.y, (FixedPoint)m_vStartingMovePos.y + (FixedPoint)m_vMoveBend1.y, m_vFinalMovePos.y + (FixedPoint)m_vMoveBend2.y, m_vFinalMovePos.y, m_movePhase.Value);

		MoveToLookAtPos(vPos);
	}

	protected void ControlCamera(FixedPoint fDeltaTime)
	{
		// C toggles free-look mode; W, A, S and D are read as held keys every frame.
		if (Input.GetKeyDown(KeyCode.C))
		{
			m_bCameraFPSMode = !m_bCameraFPSMode;
		}

		m_bMoveCameraLeft = Input.GetKey(KeyCode.A);
		m_bMoveCameraRight = Input.GetKey(KeyCode.D);
		m_bMoveCameraForward = Input.GetKey(KeyCode.W);
		m_bMoveCameraBackwards = Input.GetKey(KeyCode.S);

		// Mouse offset from screen centre: x is positive right of centre, y is positive below it,
		// since Unity's mouse origin is bottom-left.
		m_fCameraRotMouseX = -(Stage.ScreenWidth / 2 - Input.mousePosition.x);
		m_fCameraRotMouseY = Stage.ScreenHeight / 2 - Input.mousePosition.y;
	}

	public override void Update(FixedPoint fDeltaTime)
	{
		// Scripted animation runs first, then input, then free movement, then rotation. The border
		// clamp comes last so it constrains every move made this frame.
		if (MovementEnabled)
		{
			if (m_bBendMovement)
			{
				BentMoveToLookAtSomething(fDeltaTime);
			}
			else
			{
				MoveToLookAtSomething(fDeltaTime);
			}

			if (m_bBendZoom)
			{
				BentZoomOverTime(fDeltaTime);
			}
			else
			{
				ZoomOverTime(fDeltaTime);
			}

			if (m_bRotateAccelerating)
			{
				RotateAcceleratingOverTime(fDeltaTime);
			}
			else
			{
				RotateOverTime(fDeltaTime);	
			}
		}

		ControlCamera(fDeltaTime);

		FixedPoint fCameraSpeed = 5.0f;

		FixedVector3 vMove = FixedVector3.zero;
		FixedVector3 vCameraDir = m_camera.LookAt - m_camera.Position;
		if (!m_bCameraFPSMode)
		{
			// Outside free-look, the view direction is flattened onto the ground plane (z is up,
			// as the rotation axis below shows), so W and S keep the camera's height.
			vCameraDir.z = 0;
		}
		vCameraDir.Normalize();
		// The sideways axis is taken from the view direction and the camera's Up; A and D move
		// along it.
		FixedVector3 vCameraDirRight = FixedVector3.Cross(vCameraDir, m_camera.Up);

		if (m_bMoveCameraLeft)
		{
			vMove -= vCameraDirRight;
		}

		if (m_bMoveCameraRight)
		{
			vMove += vCameraDirRight;
		}

		if (m_bMoveCameraForward)
		{
			vMove += vCameraDir;
		}

		if (m_bMoveCameraBackwards)
		{
			vMove -= vCameraDir;
		}

		// Opposing keys cancel to zero, and no move is made. Normalizing keeps diagonals from
		// being faster; the speed is 5 units per second.
		if (vMove.SqrMagnitude() > 0)
		{
			vMove.Normalize();
			vMove *= fCameraSpeed * fDeltaTime;
			m_camera.Position += vMove;
			m_camera.LookAt += vMove;
		}

		// Rotation is needed when scripted degrees are pending, when exactly one rotate flag is
		// set, or in free-look with a mouse offset.
		if (m_fRotateDegrees != 0 || m_bRotateCameraLeft != m_bRotateCameraRight || (m_bCameraFPSMode && (m_fCameraRotMouseX != 0 || m_fCameraRotMouseY != 0)))
		{
			FixedPoint fRotationSpeed = (FixedPoint)(Mathf.PI * 0.5f);

			//Set Up Variables
			FixedVector3 vLookAt = (m_camera.LookAt - m_camera.Position);
			FixedVector3 vRotationPoint = m_camera.LookAt - m_vRotationCenter;
			FixedVector3 vPosition = m_camera.Position - m_vRotationCenter;
			FixedPoint spinSpeed = 0.0f;
			FixedPoint spinUpDownSpeed = 0.0f;
			if (m_bRotateCameraLeft)
			{
				spinSpeed -= fRotationSpeed * fDeltaTime;
			}

			if (m_bRotateCameraRight)
			{
				spinSpeed += fRotationSpeed * fDeltaTime;
			}

			if (m_bCameraFPSMode)
			{
				//Ok, we have to preserve our "old" vLookAt vector... then rotate that by the proper amount and then set the look at to that  + camera position
				spinSpeed *= -1.0f;
				//Side to side
				FixedPoint temp = 0.14f;
				// In free-look, the mouse offset times 0.14 times the rotation speed and the frame
				// time turns the view. The offsets are cleared once used.
				spinSpeed -= m_fCameraRotMouseX * temp * fRotationSpeed * fDeltaTime;
				//top down
				spinUpDownSpeed -= m_fCameraRotMouseY * temp * fRotationSpeed * fDeltaTime;
				m_fCameraRotMouseX = 0;
				m_fCameraRotMouseY = 0;
			}

			//Construct the rotation matrix
			Quaternion rotateQuaternion = Quaternion.AngleAxis((spinSpeed + m_fRotateDegrees).ToFloat(), new Vector3(0, 0, 1)) * Quaternion.AngleAxis(spinUpDownSpeed.ToFloat(), vCameraDirRight.ToVector3());
			Matrix4x4 rotation = Matrix4x4.TRS(Vector3.zero, rotateQuaternion, Vector3.one);

			//Rotate both the position and look direction vectors
			vLookAt = rotation.MultiplyVector(vLookAt.ToVector3());

			// Scripted degrees orbit both position and look point about the rotation centre.
			// Otherwise, free-look turns the view about a fixed position, and the default mode
			// orbits the position about the fixed look point.
			if (m_fRotateDegrees != 0)
			{
				vRotationPoint = rotation.MultiplyVector(vRotationPoint.ToVector3());
				vPosition = rotation.MultiplyVector(vPosition.ToVector3());
				//Modify camera vectors
				m_camera.Position = m_vRotationCenter + vPosition;
				m_camera.LookAt = m_vRotationCenter + vRotationPoint;
			}
			else if (m_bCameraFPSMode)
			{
				m_camera.LookAt = m_camera.Position + vLookAt;
			}
			else
			{
				m_camera.Position = m_camera.LookAt - vLookAt;
			}
			// Consumed each frame; RotateOverTime writes a fresh slice on the next Update.
			m_fRotateDegrees = 0;
		}

        if (!m_bCameraFPSMode && !m_bIgnoreBorders)
        {
            // This uses the true screen centre, not the 44% height used when aiming moves.
            FixedVector3? vLookAtPointOnGround = m_camera.FindPointOnGround(new FixedVector2(Stage.ScreenWidth / 2, Stage.ScreenHeight / 2));
            if (vLookAtPointOnGround != null)
            {
                FixedVector3 vLookAtPoint = vLookAtPointOnGround.Value;
                FixedPoint fPositionNow = (m_camera.Position - m_camera.LookAt).Magnitude();
                // Camera distance maps to 0 at DistanceToLookAtMin and 1 at Max. The border
                // rectangle is blended between the low-zoom and high-zoom rectangles by that
                // fraction.
                FixedPoint fLerpValue = MathFixed.InverseLerp(Global.Consts.Battle.Camera.DistanceToLookAtMin, Global.Consts.Battle.Camera.DistanceToLookAtMax, fPositionNow);
                FixedPoint fLeftSide = MathFixed.Lerp(Global.Consts.Battle.Camera.CameraBordersLowZoom.xMin, Global.Consts.Battle.Camera.CameraBordersHighZoom.xMin, fLerpValue);
                FixedPoint fRightSide = MathFixed.Lerp(Global.Consts.Battle.Camera.CameraBordersLowZoom.xMax, Global.Consts.Battle.Camera.CameraBordersHighZoom.xMax, fLerpValue);
                FixedPoint fTop = MathFixed.Lerp(Global.Consts.Battle.Camera.CameraBordersLowZoom.yMin, Global.Consts.Battle.Camera.CameraBordersHighZoom.yMin, fLerpValue);
                FixedPoint fBottom = MathFixed.Lerp(Global.Consts.Battle.Camera.CameraBordersLowZoom.yMax, Global.Consts.Battle.Camera.CameraBordersHighZoom.yMax, fLerpValue);


                FixedPoint fNewX = MathFixed.Clamp(vLookAtPoint.x, fLeftSide, fRightSide);
                FixedPoint fNewY = MathFixed.Clamp(vLookAtPoint.y, fTop, fBottom);
                FixedVector3 vNewPos = new FixedVector3(fNewX, fNewY, vLookAtPoint.z);
                // The camera is shifted by the clamp correction, with the pivot shifted alike. For
                // example, ground x 105 with a right border of 100 moves the camera by (-5,0,0).
                m_camera.Move(vNewPos - vLookAtPoint);
                m_vRotationCenter += vNewPos - vLookAtPoint;
            }
        }
	}
}
