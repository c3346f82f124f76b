/*
 * Base for screen-space sprites, holding position, size, scale, rotation, depth and colour and
 * deciding from them whether to draw. Changes to position, size, scale, colour or alpha rerun
 * CheckVisibility, which flips Rendering. Rendering then adds the entity to or removes it from the
 * World's rendering set. Depth or texture changes on a rendered entity remove and re-add it under
 * the new value. Screen y grows downward, and Activate supplies the screen size the on-screen test
 * measures against.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class Entity2D : Entity
{
	// Creation default values.
	public static readonly FixedPoint DEFAULT_NO_SCALE = 1f;
	public static readonly FixedPoint DEFAULT_NO_ROTATION = 0f;
	public static readonly FixedPoint DEFAULT_FULLY_VISIBLE = 1f;

	// Attributes
	// ----------
	private int m_nNativeTextureID = 0;
	private FixedVector2 m_vCenterPos = new FixedVector2();
	private FixedPoint m_fWidth = 0;
	/// <summary>
	/// Cached half sizes after scaling, kept in step by the Width, Height and Scale setters and
	/// read by CheckVisibility.
	/// </summary>
	private FixedPoint m_fScaledHalfWidth = 0;
	private FixedPoint m_fHeight = 0;
	private FixedPoint m_fScaledHalfHeight = 0;
	private FixedPoint m_fScale = DEFAULT_NO_SCALE;
	private FixedPoint m_nRotation = DEFAULT_NO_ROTATION;
	private int m_eDepth = 0;
	protected Color m_colour = new Color(1f, 1f, 1f, 1f);
	private bool m_bActivated = false;

	protected bool m_bRendering = false;
	protected FixedPoint m_fScreenHalfWidth;
	protected FixedPoint m_fScreenHalfHeight;
	protected ScreenArea m_screenArea;
	private LinkedListNode<Entity2D> m_renderingNode = null;

	// Constructor
	// -----------
	protected Entity2D()
	{
	}

	// Properties
	// ----------
	public int NativeTextureID 
	{ 
		get	{ return m_nNativeTextureID;	} 
		protected set
		{
			if (m_nNativeTextureID != value)
			{
				if (Rendering)
				{
					World.RemEntity2DFromRendering(this);
				}
				m_nNativeTextureID = value;
				if (Rendering)
				{
					World.AddEntity2DForRendering(this);
				}
			}
		}
	}
	
	public virtual FixedVector2 CenterPos { 
		get { return m_vCenterPos; } 
		set
		{
			if (m_vCenterPos.x != value.x || m_vCenterPos.y != value.y)
			{
				m_vCenterPos = value;
				CheckVisibility();
			}
		}
	}
	
	public virtual FixedPoint Width 
	{ 
		get 
		{
			return m_fWidth;
		} 
		set
		{
			if (m_fWidth != value)			
			{
				m_fWidth = value;
				m_fScaledHalfWidth = m_fWidth * 0.5f * m_fScale;
				CheckVisibility();
			}
		}
	}
	
	public virtual FixedPoint Height 
	{ 
		get 
		{
			return m_fHeight;
		} 
		set
		{
			if (m_fHeight != value)			
			{
				m_fHeight = value;
				m_fScaledHalfHeight = m_fHeight * 0.5f * m_fScale;
				CheckVisibility();
			}
		}
	}

	public virtual int Depth 
	{ 
		get 
		{
			return m_eDepth;
		} 
		set
		{
			if (m_eDepth != value)
			{
				if (Rendering)
				{
					World.RemEntity2DFromRendering(this);
				}
				m_eDepth = value;
				if (Rendering)
				{
					World.AddEntity2DForRendering(this);
				}
			}
		}
	}

	public virtual FixedPoint Scale 
	{ 
		get 
		{
			return m_fScale;
		} 
		set
		{
			if (m_fScale != value)
			{
				m_fScale = value;
				m_fScaledHalfWidth = m_fWidth * 0.5f * m_fScale;
				m_fScaledHalfHeight = m_fHeight * 0.5f * m_fScale;
				CheckVisibility();
			}
		}
	}

	public virtual FixedPoint Rotation 
	{ 
		get 
		{
			return m_nRotation;
		} 
		set
		{
			// Stored without a visibility check; the value takes effect at the next check
			// triggered by another setter.
			m_nRotation = value;
		}
	}

	public virtual Color Colour
	{
		get
		{
			return m_colour;
		}
		set
		{
			if (Global.Helper.ColoursAreDifferent(m_colour, value))
			{
				m_colour = value;
				CheckVisibility();
			}
		}
	}

	public virtual FixedPoint Alpha
	{
		get
		{
			return (FixedPoint)m_colour.a;
		}
		set
		{
			if ((FixedPoint)m_colour.a != value)
			{
				m_colour.a = value.ToFloat();
				CheckVisibility();
			}
		}
	}

	public bool Activated { get { return m_bActivated; } }
	
	public bool Rendering
	{
		get { return m_bRendering; }
		protected set
		{
			if (m_bRendering != value)
			{
				m_bRendering = value;
				if (m_bRendering)
				{
					World.AddEntity2DForRendering(this);
				}
				else
				{
					World.RemEntity2DFromRendering(this);
				}
			}
		}
	}

	/// <summary>
	/// Does nothing if already active; otherwise records half the screen size, resets rotation,
	/// colour and scale, and runs the first visibility check.
	/// </summary>
	public void Activate(FixedPoint fScreenWidth, FixedPoint fScreenHeight)
	{
		if (m_bActivated)
		{
			return;
		}

		m_fScreenHalfWidth = fScreenWidth * 0.5f;
		m_fScreenHalfHeight = fScreenHeight * 0.5f;
		m_nRotation = 0;
		m_colour = new Color(1f, 1f, 1f, 1f);
		m_fScale = 1f;

		m_bActivated = true;

		CheckVisibility();
	}

	/// <summary>
	/// Clears the active flag and takes the entity out of rendering; a second call does nothing.
	/// </summary>
	public void Deactivate()
	{

		if (!m_bActivated)
		{
			return;
		}

		m_bActivated = false;
		Rendering = false;
	}

	/// <summary>
	/// Hidden when alpha is zero or less; otherwise hidden only when fully outside the screen on
	/// either axis. For example, with screen width 1280 (half 640) and scaled half width 50, a
	/// center at x = -60 gives 700 &gt; 690 and is hidden, while x = -40 gives 680 and is shown.
	/// </summary>
	protected void CheckVisibility()
	{
		if (Alpha <= 0f)
		{
			Rendering = false;
		}
		else if (Rotation == 0f)
		{
			if (MathFixed.Abs(m_fScreenHalfWidth - m_vCenterPos.x) > m_fScreenHalfWidth + m_fScaledHalfWidth)
			{
				Rendering = false;
			}
			else if (MathFixed.Abs(m_fScreenHalfHeight - m_vCenterPos.y) > m_fScreenHalfHeight + m_fScaledHalfHeight)
			{
				Rendering = false;
			}
			else
			{
				Rendering = true;
			}
		}
		else
		{
			// With rotation, the larger half extent times about the square root of two bounds the
			// turned sprite on both axes.
			FixedPoint maxHalfDimension = MathFixed.Max(m_fScaledHalfWidth, m_fScaledHalfHeight);
			FixedPoint halfDiagonal = maxHalfDimension * 1.415f; // 1.415 = sqrt(2) approx

			if (MathFixed.Abs(m_fScreenHalfWidth - m_vCenterPos.x) > m_fScreenHalfWidth + halfDiagonal)
			{
				Rendering = false;
			}
			else if (MathFixed.Abs(m_fScreenHalfHeight - m_vCenterPos.y) > m_fScreenHalfHeight + halfDiagonal)
			{
				Rendering = false;
			}
			else
			{
				Rendering = true;
			}
		}
	}

	/// <summary>
	/// Edges are inclusive and use the scaled size; the top is center y minus half the height.
	/// </summary>
	public bool IsPointWithinArea(int nPosX, int nPosY)
	{
		FixedPoint fHalfScaledWidth = Width * Scale * 0.5f;
		FixedPoint fRealLeft = CenterPos.x - fHalfScaledWidth;
		FixedPoint fRealRight = CenterPos.x + fHalfScaledWidth;

		FixedPoint fHalfScaledHeight = Height * Scale * 0.5f;
		FixedPoint fRealTop = CenterPos.y - fHalfScaledHeight;
		FixedPoint fRealBottom = CenterPos.y + fHalfScaledHeight;

		bool bIsWithingArea = ((FixedPoint)nPosX >= fRealLeft) && ((FixedPoint)nPosX <= fRealRight) && ((FixedPoint)nPosY >= fRealTop) && ((FixedPoint)nPosY <= fRealBottom);

		return bIsWithingArea;
	}

	public void ResetScale()
	{
		Scale = DEFAULT_NO_SCALE;
	}

	public void ResetRotation()
	{
		Rotation = DEFAULT_NO_ROTATION;
	}

	/// <summary>
	/// Arguments are inclusive pixel coordinates, hence the +1: 0 to 1279 gives width 1280 and
	/// center x 640. Scale and rotation are reset afterwards.
	/// </summary>
	public void ResizeToScreenPixelArea(FixedPoint fLeft, FixedPoint fTop, FixedPoint fRight, FixedPoint fBottom)
	{
		Width = fRight - fLeft + 1f;
		Height = fBottom - fTop + 1;
		CenterPos = new FixedVector2(fLeft + (m_fWidth / 2f), fTop + (m_fHeight / 2f));
		ResetScale();
		ResetRotation();
	}

	public void ResizeToFullScreen()
	{
		ResizeToScreenPixelArea(0, 0, Stage.ScreenWidth - 1, Stage.ScreenHeight - 1);
	}
	
	public void ResizeToFullScreenKeepAspectRatio()
	{
		// The reference ratio is 1280/768, about 1.667. At 1024x768 the ratio is 1.333, so right
		// edge 1023 grows by 1.25 to 1278.75 and the area overhangs the right side. At 1920x1080
		// the ratio is 1.778, so halfDiff is 0.111 * 0.5 / 1.667 * 1080 = 36 and the area runs
		// from -36 to 1115 vertically.
		FixedPoint maxAspectRatio = 1280f / 768f;
		FixedPoint realAspectRatio = (FixedPoint)Stage.ScreenWidth / (FixedPoint)Stage.ScreenHeight;
		
		FixedPoint fLeft = 0;
		FixedPoint fTop = 0;
		FixedPoint fRight = Stage.ScreenWidth - 1;
		FixedPoint fBottom = Stage.ScreenHeight - 1;
		if (realAspectRatio <= maxAspectRatio)
		{
			// If the screen is TALLER that 1280x768 we need to cut it vertically
			fRight *= maxAspectRatio / realAspectRatio;
		}
		else
		{
			// If the screen is WIDER that 1280x768 we need to cut it horizontally
			FixedPoint halfDiff = (realAspectRatio - maxAspectRatio) * (FixedPoint)0.5f / maxAspectRatio * (FixedPoint)Stage.ScreenHeight;
			fTop -= halfDiff;
			fBottom += halfDiff;
		}
		
		ResizeToScreenPixelArea(fLeft, fTop, fRight, fBottom);
	}
	
	/// <summary>
	/// Puts edges on whole pixels. An odd scaled width with a whole-number center moves the center
	/// right by 0.5, and an even width with a fractional center floors it; y is handled the same
	/// way. For example, width 5 at x 10 becomes 10.5, giving edges 8 and 13.
	/// </summary>
	public void AllignPositionToPixels()
	{
		bool isWidthOdd = (MathFixed.FloorToInt(Width * Scale) % 2 == 1);
		bool isHeightOdd = (MathFixed.FloorToInt(Height * Scale) % 2 == 1);
		bool isCenterWidthOdd = (CenterPos.x == (FixedPoint)MathFixed.FloorToInt(CenterPos.x));
		bool isCenterHeightOdd = (CenterPos.y == (FixedPoint)MathFixed.FloorToInt(CenterPos.y));

		bool bAlignWidthAndHeightAtHalfPixel = (isWidthOdd && isCenterWidthOdd);
		bool bAlignWidthAndHeightAtFullPixel = (!isWidthOdd && !isCenterWidthOdd);
		bool bAlignHeightAndWidthAtHalfPixel = (isHeightOdd && isCenterHeightOdd);
		bool bAlignHeightAndWidthAtFullPixel = (!isHeightOdd && !isCenterHeightOdd);

		if (bAlignWidthAndHeightAtHalfPixel)
		{
			CenterPos = new FixedVector2(CenterPos.x + 0.5f, CenterPos.y);
		}
		else if (bAlignWidthAndHeightAtFullPixel)
		{
			CenterPos = new FixedVector2(MathFixed.FloorToInt(CenterPos.x), CenterPos.y);
		}
		if (bAlignHeightAndWidthAtHalfPixel)
		{
			CenterPos = new FixedVector2(CenterPos.x, CenterPos.y + 0.5f);
		}
		else if (bAlignHeightAndWidthAtFullPixel)
		{
			CenterPos = new FixedVector2(CenterPos.x, MathFixed.FloorToInt(CenterPos.y));
		}
	}

	public UnityEngine.Matrix4x4 GetMatrixObjectToView()
	{
		Quaternion nativeRotation = new Quaternion();		
		// Rotation is in radians, turned into degrees by 180/pi and negated because y is flipped
		// below.
		nativeRotation.eulerAngles = new UnityEngine.Vector3(0, 0, -m_nRotation.ToFloat() * 57.29578f);
		
		// Converts top-down screen y to bottom-up view y as ScreenHeight minus y.
		UnityEngine.Vector3 xyzTranslation = new UnityEngine.Vector3(m_vCenterPos.x.ToFloat(), Stage.ScreenHeight - m_vCenterPos.y.ToFloat(), 0);
		UnityEngine.Vector3 xyzScale = new UnityEngine.Vector3(m_fScale.ToFloat(), m_fScale.ToFloat(), 1);
		
		UnityEngine.Matrix4x4 matObjectToView = UnityEngine.Matrix4x4.TRS(xyzTranslation, nativeRotation, xyzScale);

		return matObjectToView;
	}
	
	public ScreenArea ScreenArea
	{
		get { return m_screenArea; }
		set { m_screenArea = value; }
	}
	
	public LinkedListNode<Entity2D> RenderingNode
	{
		get { return m_renderingNode; }
		set { m_renderingNode = value; }
	}

}
