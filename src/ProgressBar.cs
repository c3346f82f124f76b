/*
 * Draws a horizontal bar as two screen-space rectangles: a coloured front part whose width follows
 * Progress, and a black back part for the remainder. Show creates both rectangles and Hide
 * destroys them, and the bar is drawn only between the two. Update reads its position and width
 * from the shared ModelGUI and then moves ModelGUI.ScreenPos past itself, so several elements can
 * be laid out one after another. UpdateOverride draws from an explicit position and width and
 * leaves ModelGUI alone.
 */
using UnityEngine;

public class ProgressBar {
	protected ModelGUI m_modelGUI;

	protected bool m_bVisible;

	protected Rectangle2D m_rectBarBack;
	protected Rectangle2D m_rectBar;

	/// <summary>
	/// Back and front opacities are kept apart, and both are multiplied by m_fAlphaMult when drawn.
	/// </summary>
	protected FixedPoint m_fBackAlpha = 1.0f;
	protected FixedPoint m_fFrontAlpha = 1.0f;
	protected FixedPoint m_fAlphaMult = 1.0f;

	protected FixedPoint m_fProgress = 0.0f;

	/// <summary>
	/// Lower bound in pixels for the front part whenever Progress is above zero, so a tiny positive
	/// value still shows.
	/// </summary>
	protected FixedPoint m_fMinimumPixels = 0.0f;

	protected FixedPoint m_fHeight = Global.Consts.UI.GUIBar.Height;

	/// <summary>
	/// Kept here so a colour set while hidden is applied when Show creates the front rectangle.
	/// </summary>
	Color m_color = Color.white;

	public ProgressBar( ModelGUI modelGUI ) {
		m_modelGUI = modelGUI;
	}

	/// <summary>
	/// Setting Alpha writes both back and front opacities, but the getter returns only the front
	/// one.
	/// </summary>
	public FixedPoint Alpha { get { return m_fFrontAlpha; } set { m_fBackAlpha = value; m_fFrontAlpha = value; } }

	public FixedPoint AlphaMult { get { return m_fAlphaMult; } set { m_fAlphaMult = value; } }

	public FixedPoint BackAlpha { get { return m_fBackAlpha; } set { m_fBackAlpha = value; } }
	public FixedPoint FrontAlpha { get { return m_fFrontAlpha; } set { m_fFrontAlpha = value; } }
	public FixedPoint Progress { get { return m_fProgress; } set { m_fProgress = value; } }

	public FixedPoint MinimumPixels { get { return m_fMinimumPixels; } set { m_fMinimumPixels = value; } }

	public FixedPoint Height { get { return m_fHeight; } set { m_fHeight = value; } }

	///////////////////////////////////////////////////

	public bool IsVisible() {
		return m_bVisible;
	}

	///////////////////////////////////////////////////
	
	public Color Colour
	{
		get { return m_color; }
		
		set
		{
			m_color = value;
			// The rectangle exists only while visible; otherwise the stored colour waits for Show.
			if (IsVisible()) {
				m_rectBar.Colour = m_color;
        	}
		}
	}
	
	///////////////////////////////////////////////////

	// Start to show on the next Update
	public void Show() {
		if( IsVisible() ) {
			return;
		}
		
		// Round the height to pixel sizes in advance, to prevent the Rectangle from flickering
		FixedPoint fRoundedHeight = MathFixed.RoundToInt(Global.Consts.UI.GUIBar.Height * Stage.FixNoStretch);

		// The back rectangle is drawn at depth 2 and the front at depth 3, so the front sits over
		// the back; both start fully transparent until an update sets their alpha.
		m_rectBarBack = m_modelGUI.World.Rectangles.Create();
		m_rectBarBack.Depth = 2;
		m_rectBarBack.Colour = Color.black;
		m_rectBarBack.Height = fRoundedHeight;
		m_rectBarBack.Alpha = 0.0f;

		m_rectBar = m_modelGUI.World.Rectangles.Create();
		m_rectBar.Depth = 3;
		m_rectBar.Colour = m_color;
		m_rectBar.Height = fRoundedHeight;
		m_rectBar.Alpha = 0.0f;

		m_bVisible = true;
	}

	// Start to hide on the next Update
	public void Hide() {
		if( ! IsVisible() ) {
			return;
		}
		
		// Both rectangles are destroyed and their references cleared; a later Show builds fresh
		// ones.
		m_modelGUI.World.Rectangles.Destroy( m_rectBar );
		m_modelGUI.World.Rectangles.Destroy( m_rectBarBack );

		m_rectBar = null;
		m_rectBarBack = null;

		m_bVisible = false;
	}

	public FixedPoint GetHeight() {
		// Floors the scaled height; this drives layout in both update methods, while the
		// rectangles' own Height was set in Show from the global constant.
		return MathFixed.FloorToInt( m_fHeight * Stage.FixNoStretch );
	}

	// Subclasses will want to override this method
	public virtual void UpdateOverride( FixedPoint fDeltaTime, FixedVector3 vScreenPos, FixedPoint fTotalBarWidth ) {
		if( ! IsVisible() ) {
			return;
		}

		if( m_modelGUI.IsVisible() ) {
		
			// screen X bounds of the bar's current value component
			FixedPoint fRoundedCurrentBarWidth = MathFixed.FloorToInt( fTotalBarWidth * m_fProgress + (FixedPoint)0.5f );
			if( m_fProgress > 0.0f ) {
				fRoundedCurrentBarWidth = MathFixed.Max( m_fMinimumPixels, fRoundedCurrentBarWidth );
			}

			FixedPoint fRoundedEmptyBarWidth = fTotalBarWidth - fRoundedCurrentBarWidth;

			FixedPoint fHeight = GetHeight();

			// Pixel bounds are centred horizontally on vScreenPos.x, and the bar's bottom edge
			// lies at vScreenPos.y.
			FixedPoint fLeft = MathFixed.FloorToInt( vScreenPos.x - fTotalBarWidth / 2 );
			FixedPoint fTop = MathFixed.FloorToInt( vScreenPos.y - fHeight );
			FixedPoint fRight = fLeft + fTotalBarWidth;
			FixedPoint fBottom = fTop + fHeight;

			// Update the value part only if it has a width > 0
			if( fRoundedCurrentBarWidth > 0.0f ) {
				m_rectBar.ResizeToScreenPixelArea( fLeft, fTop, fLeft + fRoundedCurrentBarWidth, fBottom );
				m_rectBar.Alpha = m_fFrontAlpha * m_fAlphaMult;
			} else {
				m_rectBar.Alpha = 0.0f;
			}

			if( fRoundedEmptyBarWidth > 0.0f ) {
				// Starts one pixel past the front part's right edge, leaving a one-pixel gap
				// between the two parts.
				m_rectBarBack.ResizeToScreenPixelArea( fLeft + fRoundedCurrentBarWidth + 1, fTop, fRight, fBottom );
				m_rectBarBack.Alpha = m_fBackAlpha * m_fAlphaMult;
			} else {
				m_rectBarBack.Alpha = 0.0f;
			}
		} else {
			m_rectBar.Alpha = 0.0f;
			m_rectBarBack.Alpha = 0.0f;
		}
	}

	public virtual void Update( FixedPoint fDeltaTime ) {
		if( ! IsVisible() ) {
			return;
		}

		if( m_modelGUI.IsVisible() ) {
		
			// screen X bounds of the bar's current value component
			FixedPoint fRoundedCurrentBarWidth = MathFixed.RoundToInt( m_modelGUI.TotalBarWidth * m_fProgress );
			if( m_fProgress > 0.0f ) {
				fRoundedCurrentBarWidth = MathFixed.Max( m_fMinimumPixels, fRoundedCurrentBarWidth );
			}

			// With Progress above 1 the front width exceeds the total, this goes negative, and the
			// back part is hidden.
			FixedPoint fRoundedEmptyBarWidth = m_modelGUI.TotalBarWidth - fRoundedCurrentBarWidth;

			FixedPoint fHeight = GetHeight();

			FixedPoint fLeft = MathFixed.FloorToInt( m_modelGUI.ScreenPos.x - m_modelGUI.TotalBarWidth / 2 );
			FixedPoint fTop = MathFixed.FloorToInt( m_modelGUI.ScreenPos.y - fHeight );
			FixedPoint fRight = fLeft + m_modelGUI.TotalBarWidth;
			FixedPoint fBottom = fTop + fHeight;

			// Update the value part only if it has a width > 0
			if( fRoundedCurrentBarWidth > 0.0f ) {
				m_rectBar.ResizeToScreenPixelArea( fLeft, fTop, fLeft + fRoundedCurrentBarWidth, fBottom );
				m_rectBar.Alpha = m_fFrontAlpha * m_fAlphaMult;
			} else {
				m_rectBar.Alpha = 0.0f;
			}

			if( fRoundedEmptyBarWidth > 0.0f ) {
				m_rectBarBack.ResizeToScreenPixelArea( fLeft + fRoundedCurrentBarWidth + 1, fTop, fRight, fBottom );
				m_rectBarBack.Alpha = m_fBackAlpha * m_fAlphaMult;
			} else {
				m_rectBarBack.Alpha = 0.0f;
			}

			// Moves the shared position by this bar's height plus the scaled element spacing, so
			// the next element that reads ModelGUI.ScreenPos starts past this bar.
			m_modelGUI.ScreenPos -= new FixedVector3( 0, GetHeight() + m_modelGUI.GetScaledPixelsBetweenElements(), 0 );
		} else {
			// When the model GUI is hidden, both parts are made transparent but kept alive, and
			// ScreenPos is left unchanged.
			m_rectBar.Alpha = 0.0f;
			m_rectBarBack.Alpha = 0.0f;
		}
	}
}
