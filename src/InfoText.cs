using System;

using UnityEngine;

/// <summary>
/// Class for showing colour text in world 
/// </summary>
public class InfoText
{
	protected Text[] m_textRows;
	protected int m_nRows;
	protected int m_nRowCount;
    protected World m_world;
    protected AngelFont m_font;
    protected FixedPoint m_fWordHeight;
    protected FixedPoint m_fRotation;
	protected Color m_Colour;
    protected int m_nDepth;
	protected ESide m_side;
	
	/// <summary>
	/// The font scale applies to word-wrapping and to row scale. The overall scale applies only to
	/// display scale, so changing it never re-wraps the text.
	/// </summary>
	protected FixedPoint m_fFontScale       = 1;
    private   FixedPoint m_fOverallScale    = 1;
    protected EAlignment m_eAlignment       = EAlignment.Center;
    protected FixedPoint m_fAlpha           = 1;
    protected FixedPoint m_fRowSpacingMult  = 1;

	protected FixedVector2 m_vTextBoxDimensions;
	protected FixedVector2 m_vCenterPos;

    public enum EAlignment
    {
        Left,
        Right,
        Center
    }
	
    /// <summary>
    /// Ctor
    /// </summary>
    public InfoText(World world, AngelFont font, ESide side, FixedPoint fFontScale)
	{
        m_world = world;
        m_font = font;
        m_side = side;
		m_fFontScale = fFontScale;
		m_fOverallScale = 1f;
    }
	
    #region Get/Set

	public Text[] TextRows
	{
		get{ return m_textRows; }
	}
	
	public int RowsCount
	{
		get{ return m_nRowCount; }
	}
	public FixedPoint FontScale
	{
		get{ return m_fFontScale; }
		set{ m_fFontScale = value; }
	}
	
	public FixedPoint OverallScale
	{
		get{ return m_fOverallScale; }
		set{ 
			// The rows are repositioned only on an actual change. Before SetText there are no rows
			// yet, so the value is only stored and applied when they are created.
			if(m_fOverallScale != value){
				m_fOverallScale = value;
				UpdatePositionAndScale();
			}
		}
	}
	
	public EAlignment Allignment
	{
		get{ return m_eAlignment; }
		set{ m_eAlignment = value; }
	}
	
	public FixedPoint RowSpacingMult
	{
		get{ return m_fRowSpacingMult; }
		set{ m_fRowSpacingMult = value; }
	}
	
	public FixedVector2 TextBoxDimensions
	{
		get{ return m_vTextBoxDimensions; }
		set{ m_vTextBoxDimensions = value; }
	}
	
    public FixedVector2 CenterPos
    {
        get{	return m_vCenterPos;	}
        set{
			// Assigning the position before SetText has created rows only stores it for SetText to
			// use.
			if(m_vCenterPos.x != value.x || m_vCenterPos.y != value.y){
            	m_vCenterPos = value;
				UpdatePositionAndScale();
			}	
		}
    }

    #endregion

    /// <summary>
    /// Sets textwith current fonts and centerpos 
    /// </summary>
    public void SetText(string text)
    {
        SetText(CenterPos, m_vTextBoxDimensions, text);
    }
	
	/// <summary>
    /// Sets textbox
    /// </summary>
    public void SetText(FixedVector2 vPosition, FixedVector2 vTextBoxDimensions, string strText)
    {
		//first create the rows
		m_vTextBoxDimensions = vTextBoxDimensions;
		// DestroyInfo must come after the old rows are no longer needed and before the array is
		// replaced. Otherwise the old Text objects would stay in the world.
		m_vCenterPos = vPosition;
		DestroyInfo();
		// The row count is computed first with the same wrapping rules, so the array can be sized
		// before any words are placed.
		m_nRowCount = GetRowCount(strText, m_font, m_vTextBoxDimensions.x);
		m_nRows = 0;
		m_textRows = new Text[m_nRowCount];
		for(int a = 0; a < m_nRowCount; a++)
		{
			m_textRows[a] = m_world.Texts.Create();
			m_textRows[a].Font           = m_font;
			m_textRows[a].Colour         = m_Colour;
	        m_textRows[a].Depth          = m_nDepth;
	        m_textRows[a].Rotation       = m_fRotation;
			m_textRows[a].Alpha          = m_fAlpha;
			m_textRows[a].Value 		 = string.Empty;
			m_textRows[a].Scale          = m_fOverallScale * m_fFontScale;
		}
		
		FixedPoint fWidth;
		// Measures a sample word so there is a row height even when the text has no words. The
		// loop below then overwrites it with the height of the last word.
		m_font.GetTextSize(out fWidth, out m_fWordHeight, "Test");
		
		// Splitting on a captured space keeps each space as its own entry, so spaces count toward
		// row width. For example, "a b" splits into "a", " ", "b".
		string[] words = System.Text.RegularExpressions.Regex.Split(strText, "( )");
		FixedPoint fRowWidth = 0;
		for(int a = 0; a < words.Length; a++)
		{
			FixedPoint fWordWidth;
			Boolean isNextLine = IsNextLineWord(words[a]);
			
			m_font.GetTextSize(out fWordWidth, out m_fWordHeight, words[a]);
			fWordWidth *= m_fFontScale * Stage.FixNoStretch;
			if(fRowWidth + fWordWidth > m_vTextBoxDimensions.x || isNextLine)
			{	//add word start on next row, if row is not last
				// The last row never advances. Words that would overflow it are dropped by the
				// width check below, so long text is truncated rather than failing.
				if(m_nRows < m_nRowCount-1){
					fRowWidth = 0;
					m_nRows++;
				}
			}
			if(!isNextLine)
			{	// add word on text row
				// A space at the start of a row is skipped so rows do not begin with a gap.
				if(!(fRowWidth == 0 && words[a] == " "))
				{
					// append word
					if(fRowWidth + fWordWidth <= m_vTextBoxDimensions.x)
					{
						m_textRows[m_nRows].Value += words[a];
						fRowWidth += fWordWidth;
					}
				}
			}
		}
		
		foreach(Text text in m_textRows)
		{
			text.Value = text.Value.Trim();
			text.ResizeToFitTextFixNoStretch();
		}
		
		UpdatePositionAndScale();
    }
	
	/// <summary>
	/// A lone "|" token forces a line break. It has to be surrounded by spaces to be split out as
	/// its own word.
	/// </summary>
	protected static Boolean IsNextLineWord(String strWord)
	{
		Boolean isNextLineWord = (strWord.Length == 1 && strWord[0] == '|');
		
		return isNextLineWord;
	}

    /// <summary>
    /// Destroys all rows
    /// </summary>
	public void DestroyInfo()
	{
		// Destroys the Text objects but keeps the array reference. Calling SetDepth or similar
		// afterwards would touch destroyed rows.
		if(m_textRows != null)
		{	// Destroy rows of text
			foreach(Text text in m_textRows)
			{
				m_world.Texts.Destroy(text);
			}
		}
	}	

    /// <summary>
    /// Changes depth of all rows
    /// </summary>
    public void SetDepth(int nDepth)
    {
        m_nDepth = nDepth;
        if (m_textRows == null) return;

        foreach (Text text in m_textRows)
        {
            text.Depth = nDepth;
        }
    }

    /// <summary>
    /// Changes rotation of all rows
    /// </summary>
	public void SetRotation(FixedPoint fRotation)
    {
        m_fRotation = fRotation;
        if (m_textRows == null) return;

        foreach (Text text in m_textRows)
        {
            text.Rotation = fRotation;
        }
    }

    /// <summary>
    /// Set center position for all rows
    /// </summary>
	protected void UpdatePositionAndScale()
	{
        // Rows are drawn at 70% of the combined scale. This differs from the scale SetText first
        // assigns, so the position update sets the final scale.
        FixedPoint fSmallScale = m_fOverallScale * m_fFontScale * 0.7f;
        if (m_textRows == null) return;
        for (int a = 0; a < m_textRows.Length; a++)
        {
            Text text = m_textRows[a];
			FixedPoint fXOffset = 0;
			switch(m_eAlignment){
				case EAlignment.Center:
					break;
				case EAlignment.Left:
					// Left and right alignment move a row by half its scaled width, which lines up
					// one edge at CenterPos. The scale used here is the row's current scale,
					// before this loop sets it.
					fXOffset = text.Width * text.Scale / 2;
					break;
				case EAlignment.Right:
					fXOffset = -text.Width * text.Scale / 2;
					break;
			}
            // Rows are spread evenly around the centre. With 3 rows the offsets are -1, 0 and +1
            // row heights.
            FixedVector2 vYOffset = new FixedVector2(fXOffset, m_fWordHeight * (a - ((m_textRows.Length-1) * 0.5f)) *
                fSmallScale * RowSpacingMult * (FixedPoint)Stage.FixNoStretch);
            text.CenterPos = CenterPos + vYOffset;
			text.Scale = fSmallScale;
        }
    }

    /// <summary>
    /// Sets alpha for all rows
    /// </summary>
    public void SetAlpha(FixedPoint fAlpha)
    {
        m_fAlpha = fAlpha;
        if (m_textRows == null) return;

        foreach (Text text in m_textRows)
        {
            text.Alpha = fAlpha;
        }
    }

    /// <summary>
    /// Sets color for all rows
    /// </summary>
	public void SetColour(Color colour)
	{
		m_Colour = colour;
		if(m_textRows == null) return;
		
		foreach(Text text in m_textRows)
		{
			text.Colour = colour;
		}
	}

    /// <summary>
    /// Get width of row with maximum width
    /// </summary>
    public FixedPoint GetWidth()
	{
        FixedPoint fMax = 0;

        foreach(Text text in m_textRows)
        {
            fMax = (text.Width > fMax) ? text.Width : fMax;
        }
		
        return fMax;
    }
	
    /// <summary>
    /// Gets number of rows needed to place text into
    /// </summary>
	public int GetRowCount(String text, AngelFont font, FixedPoint fMaxWidth)
	{
		string[] words = System.Text.RegularExpressions.Regex.Split(text, "( )");
		FixedPoint fRowWidth = 0;
		int nRowCount = 1;
		for(int a = 0; a < words.Length; a++)
		{
			FixedPoint fWordWidth;
			FixedPoint fHeight;
			font.GetTextSize(out fWordWidth, out fHeight, words[a]);
			fWordWidth *= m_fFontScale * Stage.FixNoStretch;
			Boolean isNextLine = IsNextLineWord(words[a]);
			// A word wider than the whole box still starts a new row. SetText then drops it,
			// because it cannot fit.
			if(fRowWidth + fWordWidth > fMaxWidth || isNextLine)
			{	
				fRowWidth = 0;
				nRowCount++;
			}
			if(!isNextLine)
			{	
				if(!(fRowWidth == 0 && words[a] == " "))
				{
					fRowWidth += fWordWidth;
				}
			}
		}
		return nRowCount;
    }
}
