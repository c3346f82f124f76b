/*
 * Drives a Unity camera on an Entity3D from a fixed-point position and look-at target in a logic
 * space where z is up. Unity's y is up, so vectors cross over through SwapYZ or an explicit y/z
 * exchange. Within this class, only the LookAt setter turns the GameObject, so Move,
 * AdjustVerticalAngle, RotateAroundPos and Reset write Position before LookAt. Zoom and
 * AdjustVerticalAngle keep a chosen ground point under the same pixel: they project it to the
 * screen, move the camera, cast a ray back through that pixel and shift camera and target by the
 * gap. The GUI alpha multiplier depends on camera distance and is recomputed by Zoom, Reset and
 * ForceDimGUI.
 */
using System;
using UnityEngine;



// The Vector3 Position is in logic coordinate system
public class SmartCamera : Entity3D
{
    protected CameraSoul    m_soul;
    protected bool          m_bForceDimGUI = false; 
    protected FixedPoint    m_fClipPlaneNear = 0.1f;
    protected FixedPoint    m_fClipPlaneFar = 1000.0f;
    /// <summary>
    /// Logic-space up is +z.
    /// </summary>
    FixedVector3            m_vUp = (FixedVector3)new Vector3(0, 0, 1);
    FixedVector3            m_vLookAt = (FixedVector3)Vector3.zero;

    // cam scale is not to be confused with Scale: the latter is a general-purpose property like in
    // any other entity, and this one is a special parameter that affects default behaviour: it
    // defines how many fixed points in forward direction the camera will be looking at each pixel
    // of the screen
    protected static readonly FixedPoint CAMERA_SCALE_MIN = (FixedPoint)0.01f;

    // Vertical & horisontal FOVs precalculated for default viewport!
    protected static readonly FixedPoint CAMERA_DEFAULT_HORISONTAL_ANGLE = (FixedPoint)90.0f;
    protected static readonly FixedPoint m_fHorisontalFOV = CAMERA_DEFAULT_HORISONTAL_ANGLE * MathFixed.Deg2Rad;
    /// <summary>
    /// Vertical FOV comes from the 90° horizontal angle and the screen aspect: 2 * atan(tan(45°) *
    /// H / W). Example: 1920x1080 gives 2 * atan(0.5625), about 58.7°. Static initialisation reads
    /// Stage's screen size once.
    /// </summary>
    protected static readonly FixedPoint m_fVerticalFOV =
        MathFixed.Atan(MathFixed.Tan(CAMERA_DEFAULT_HORISONTAL_ANGLE / 2.0f * 0.0174532925f) /
            (FixedPoint)Stage.ScreenWidth * (FixedPoint)Stage.ScreenHeight) * 2.0f;

    protected FixedPoint m_fGUIAlphaMult = (FixedPoint)1;


    // public properties
    public FixedPoint ClipPlaneNear { get { return m_fClipPlaneNear; } set { m_fClipPlaneNear = value; } }
    public FixedPoint ClipPlaneFar { get { return m_fClipPlaneFar; } set { m_fClipPlaneFar = value; } }
    public FixedVector3 Up { get { return m_vUp; } set { m_vUp = value; } }
    public FixedVector3 LookAt
    {
        get { return m_vLookAt; }
        set
        {
            m_vLookAt = value;

            // The direction is taken from the current Position, so Position must already hold its
            // new value. A zero-length direction leaves the rotation as it was, because
            // LookRotation needs a nonzero forward vector.
            FixedVector3 vDirection = m_vLookAt - Position;
            FixedVector3 vUp = m_vUp;
            Global.Helper.SwapYZ(ref vDirection);
            Global.Helper.SwapYZ(ref vUp);
            if(vDirection.x != 0 || vDirection.y != 0 || vDirection.z != 0)
            {
                GameObject.transform.rotation = Quaternion.LookRotation(vDirection.ToVector3(), vUp.ToVector3());
            }
        }
    }
    public CameraSoul Soul { get { return m_soul; } set { m_soul = value; } }
    public FixedPoint GUIAlphaMult { get { return m_fGUIAlphaMult; } }
    public bool   ForceDimGUI
    {
        get { return m_bForceDimGUI; }
        set
        {
            // The multiplier is only recomputed when the flag actually changes.
            if(m_bForceDimGUI != value)
            {
                m_bForceDimGUI = value;
                UpdateGUIAlphaMult();
            }
        }
    }


    // protected methods
    protected void UpdateGUIAlphaMult()
    {
        // In the middle distance band the multiplier stays 1. Beyond GUIFarFadeStart it is
        // InverseLerp from GUIFarFadeEnd to the start value. Example: start 20, end 30, distance
        // 25 gives 0.5. Below GUINearFadeEnd it fades the same way toward GUINearFadeStart.
        FixedPoint fDistanceToLookAt = (LookAt - Position).Magnitude();
        m_fGUIAlphaMult = (FixedPoint)1;
        if(fDistanceToLookAt > Global.Consts.Battle.Camera.GUIFarFadeStart)
        {
            m_fGUIAlphaMult = MathFixed.InverseLerp(Global.Consts.Battle.Camera.GUIFarFadeEnd,
                Global.Consts.Battle.Camera.GUIFarFadeStart, fDistanceToLookAt);
        }
        else if (fDistanceToLookAt < Global.Consts.Battle.Camera.GUINearFadeEnd)
        {
            m_fGUIAlphaMult = MathFixed.InverseLerp(Global.Consts.Battle.Camera.GUINearFadeStart,
                Global.Consts.Battle.Camera.GUINearFadeEnd, fDistanceToLookAt);
        }
        if(m_bForceDimGUI)
        {
            // Forced dimming quarters whatever the distance fade produced, e.g. 0.5 becomes 0.125.
            m_fGUIAlphaMult *= (FixedPoint)0.25f;
        }
    }

    public void Move(FixedVector3 vVector)
    {
        // Position is moved first so the LookAt setter orients from the new position.
        Position   += vVector;
        LookAt    += vVector;
    }

    public void Zoom(FixedPoint fZoom, FixedVector3 vToGroundPos)
    {
        // The new distance is the old one divided by fZoom, clamped to the configured range.
        // Example: distance 20 and zoom 2 give 10, so fZoom above 1 moves the camera closer.
        Vector3 vOriginalPositionToLookAt = (Position - LookAt).ToVector3();
        float fOriginalDistanceToLookAt = vOriginalPositionToLookAt.magnitude;
        float fTargetDistanceToLookAt = Mathf.Clamp(fOriginalDistanceToLookAt / fZoom.ToFloat(),
            Global.Consts.Battle.Camera.DistanceToLookAtMin, Global.Consts.Battle.Camera.DistanceToLookAtMax);

        // The anchor pixel is captured before moving. If the ground point is too far off-screen,
        // the distance stays unchanged, but the tilt and GUI fade below still run.
        FixedVector3? vTargetToScreenO = GetWorldToScreen(vToGroundPos);
        if(vTargetToScreenO != null)
        {
            FixedVector2 vTargetToScreen = (FixedVector2)(Vector3)vTargetToScreenO.Value;

            Position = LookAt + (FixedVector3)(vOriginalPositionToLookAt * (fTargetDistanceToLookAt / fOriginalDistanceToLookAt));
            // The pixel is re-cast onto the plane at the anchor's own height. Shifting camera and
            // target by the miss puts the anchor back under that pixel.
            Vector3? vNewScreenToGroundO = FindPointOnGroundAtHeight(vTargetToScreen, vToGroundPos.z.ToFloat());
            if(vNewScreenToGroundO != null)
            {
                FixedVector3 vDifference = vToGroundPos - (FixedVector3)vNewScreenToGroundO.Value;
                Position    += vDifference;
                LookAt      += vDifference;
            }
        }

        AdjustVerticalAngle(vToGroundPos);
        UpdateGUIAlphaMult();
    }

    /// <summary>
    /// Re-tilts the camera by its distance. t = InverseLerp(DistanceToLookAtMin,
    /// DistanceToLookAtMax, distance) picks the pitch between ZoomMinAngleRad and ZoomMaxAngleRad
    /// and a look-at height from 2.5 (closest) down to 0 (farthest). Example: t = 0.5 gives height
    /// 1.25 and the middle pitch. Heading and distance are kept, and the ground point is then
    /// re-anchored on the z = 0 plane.
    /// </summary>
    public void AdjustVerticalAngle(FixedVector3 vGroundPos)
    {
        FixedVector3? vTargetToScreenO = GetWorldToScreen(vGroundPos);
        if(vTargetToScreenO == null)
        {
            return;
        }

        FixedVector3 vTargetToScreen = (FixedVector3)(Vector3)vTargetToScreenO.Value;
        FixedVector2 vTargetToScreen2 = (FixedVector2)vTargetToScreen;
        // Horizontal heading from target to camera. With the camera straight above the target this
        // is zero, Unity's Normalize leaves it zero, and the offset becomes purely vertical.
        Vector3 vLookAtToPositionNormalized = new Vector3((Position.x - LookAt.x).ToFloat(), (Position.y - LookAt.y).ToFloat(), 0);
        vLookAtToPositionNormalized.Normalize();
        float   fDistanceToLookAt = (Position - LookAt).ToVector3().magnitude;

        float   fInvLerpDistanceToLookAt = Mathf.InverseLerp(Global.Consts.Battle.Camera.DistanceToLookAtMin,
                                                    Global.Consts.Battle.Camera.DistanceToLookAtMax, fDistanceToLookAt);
        float fVerticalLookAngleRad = Mathf.Lerp(Global.Consts.Battle.Camera.ZoomMinAngleRad,
            Global.Consts.Battle.Camera.ZoomMaxAngleRad, fInvLerpDistanceToLookAt);
       
        const float fVerticalLookAtZOffsetMax = 2.5f;
        const float fVerticalLookAtZOffsetMin = 0.0f;
        float fVerticalLookAtZOffset = Mathf.Lerp(fVerticalLookAtZOffsetMax, fVerticalLookAtZOffsetMin, fInvLerpDistanceToLookAt);
        LookAt = new FixedVector3(LookAt.x, LookAt.y, (FixedPoint)fVerticalLookAtZOffset);

        // The offset keeps the old distance: cos(pitch) of it along the heading and sin(pitch) of
        // it straight up.
        FixedVector3 vNewVectorPositionToLookAt =
        (FixedVector3)(Mathf.Cos(fVerticalLookAngleRad) * vLookAtToPositionNormalized * fDistanceToLookAt
            + new Vector3(0, 0, Mathf.Sin(fVerticalLookAngleRad) * fDistanceToLookAt));
        Position = LookAt + vNewVectorPositionToLookAt;
        LookAt = LookAt;        // to update rotation

        Vector3? vScreenToGroundO = FindPointOnGround(vTargetToScreen2);
        if(vScreenToGroundO != null)
        {
            FixedVector3 vGroundPosDiff = vGroundPos - (FixedVector3)vScreenToGroundO.Value;
            Position = Position + vGroundPosDiff;
            LookAt = LookAt + vGroundPosDiff;
        }
    }

    public void RotateAroundPos(FixedPoint fAngle, FixedVector3 vToGroundPos)
    {
        // Quaternion.AngleAxis takes degrees, and the axis is logic-space up, so the rotation
        // turns about a vertical line through vToGroundPos.
        Quaternion q = Quaternion.AngleAxis(fAngle.ToFloat(), new Vector3(0, 0, 1));
        Matrix4x4 m = Matrix4x4.TRS(Vector3.zero, q, Vector3.one);

        // Offsets relative to the pivot are rotated. The matrix has no translation, so
        // MultiplyVector only turns them.
        FixedVector3 vLookAt = LookAt - vToGroundPos;
        FixedVector3 vPosition = Position - vToGroundPos;

        vLookAt = (FixedVector3)m.MultiplyVector(vLookAt.ToVector3());
        vPosition = (FixedVector3)m.MultiplyVector(vPosition.ToVector3());

        Position = vToGroundPos + vPosition;
        LookAt = vToGroundPos + vLookAt;
    }
    public FixedVector3 GetForwardVector()
    {
        FixedVector3 vectorDir = m_vLookAt - Position;
        vectorDir.Normalize();
        return vectorDir;
    }
    public FixedVector3 GetRightVector()
    {
        // Right is forward × Up, normalised. GetUpVector then crosses right with forward again,
        // giving an up exactly perpendicular to forward even when Up is not.
        FixedVector3 vectorRight = FixedVector3.Cross(GetForwardVector(), m_vUp);
        vectorRight.Normalize();
        return vectorRight;
    }
    public FixedVector3 GetUpVector()
    {
        return FixedVector3.Cross(GetRightVector(), GetForwardVector());
    }

    public FixedPoint GetEffectiveScale()
    {
        // The 0.01 floor bounds the division by scale in the near-plane calculation.
        return MathFixed.Max(CAMERA_SCALE_MIN, Scale);
    }

    public Matrix4x4 GetWorldToClip(FixedPoint fAspectRatio)
    {
        // Builds the camera pose from logic-space vectors and multiplies it by the main camera's
        // projection matrix.
        Quaternion qRotationInverse = Quaternion.LookRotation((m_vLookAt - Position).ToVector3(), m_vUp.ToVector3());
        Matrix4x4 mPositionRotationInverse = Matrix4x4.TRS(Position.ToVector3(), qRotationInverse, Vector3.one);

        Camera cust = Camera.main;
        Matrix4x4 mProjection = cust.projectionMatrix;

        Matrix4x4 mWorldClip = mPositionRotationInverse * mProjection;
        return mWorldClip;
    }
    public FixedVector3? GetWorldToScreen(FixedVector3 vPosition)
    {
        Vector3 vWorldPos = new Vector3(vPosition.x.ToFloat(), vPosition.z.ToFloat(), vPosition.y.ToFloat());
        Vector3 vScreenPos = m_gameObject.GetComponent<Camera>().WorldToScreenPoint(vWorldPos);
        // Unity's screen y grows upward. It is flipped here so y is measured from the top,
        // matching the other screen-position methods.
        Vector3 vPosOnScreen = new Vector3(vScreenPos.x, Stage.ScreenHeight - vScreenPos.y, vScreenPos.z);

        // pos2target
        if(vPosOnScreen.x < -Stage.ScreenWidth || vPosOnScreen.x > Stage.ScreenWidth * 2 ||
            vPosOnScreen.y < -Stage.ScreenHeight || vPosOnScreen.y > Stage.ScreenHeight * 2 ||
            vPosOnScreen.z < FixedPoint.MinValue.ToFloat() || vPosOnScreen.y > FixedPoint.MaxValue.ToFloat())
        {
            return null;
        }
        return (FixedVector3)vPosOnScreen;
    }
    private FixedVector3? FindWorldVectorToNearPlane(FixedVector2 screenPos)
    {
        if(screenPos.x < 0 || screenPos.x >= Stage.ScreenWidth || screenPos.y < 0 || screenPos.y >= Stage.ScreenHeight)
        {
            return null;
        }

        FixedVector3 vNearPos = GetForwardVector();
        FixedPoint fScale = GetEffectiveScale();

        // Screen coordinates map linearly to -1..1 (x = 0 to -1, x = W - 1 to +1) and scale
        // tan(FOV/2) / scale along the right and up vectors. Up is subtracted because screen y
        // grows downward. The sum is then scaled to the near clip distance.
        FixedPoint fYScalarOfUpVector = MathFixed.Tan(m_fVerticalFOV / 2) / fScale;
        vNearPos -= (GetUpVector() * fYScalarOfUpVector * (screenPos.y / (FixedPoint)(Stage.ScreenHeight - 1) * 2.0f - 1.0f));

        FixedPoint fXScalarOfRightVector = MathFixed.Tan(m_fHorisontalFOV / 2) / fScale;
        vNearPos += (GetRightVector() * fXScalarOfRightVector * (screenPos.x / (FixedPoint)(Stage.ScreenWidth - 1) * 2.0f - 1.0f));

        vNearPos *= m_fClipPlaneNear;
        return vNearPos;
    }
    public Vector3? FindPointOnGround(FixedVector2 screenPos)
    {
        return FindPointOnGroundAtHeight(screenPos, 0.0f);
    }
    public Vector3? FindPointOnGroundAtHeight(FixedVector2 screenPos, float fHeight)
    {
        Camera cust = m_gameObject.GetComponent<Camera>();
        // Unprojects the pixel at depth 1 through the Unity camera, flipping y back, then swaps
        // into logic axes to form a ray from Position.
        Vector3 vNearPos = cust.ScreenToWorldPoint(new Vector3(screenPos.x.ToFloat(), (Stage.ScreenHeight - screenPos.y).ToFloat(), 1.0f));
        Global.Helper.SwapYZ(ref vNearPos);
        Vector3 vDir = vNearPos - Position.ToVector3();
        // A ray that isn't heading downward never reaches a plane below the camera, so no point is
        // returned.
        if(vDir.z >= 0)
        {
            return null;
        }
        // The ray parameter is (camera z - height) / -dir.z. Example: camera z 10, height 0, dir.z
        // -2 gives t = 5, and the point's z is 10 - 10 = 0.
        return Position.ToVector3() + vDir * ((Position.z.ToFloat() - fHeight) / -vDir.z);
    }

    public void Reset()
    {
        FixedVector3 vLookAt = LookAt;
        // Puts the camera behind (negative y) and above the current target at ZoomDistance1.
        // AdjustVerticalAngle then replaces this starting angle with the pitch for that distance.
        Position = LookAt + new FixedVector3(0, -8.8f, 11.7f).normalized * (FixedPoint)Global.Consts.Battle.Camera.ZoomDistance1;
        // Reassigning the same target reruns the setter, so rotation follows the new Position.
        LookAt = vLookAt;
        AdjustVerticalAngle(LookAt);
        UpdateGUIAlphaMult();
    }
}
