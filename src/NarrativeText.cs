/*
 * Lays out a block of text word by word into up to four rows of Text entities created from the
 * world. SetText counts rows with GetRowCount and creates one Text per row. It then places words
 * left to right, moving to the next row when a word would pass the box's right edge, and records
 * each row's cumulative height. SetDepth, SetRotation, SetScale and SetAlpha apply to every row,
 * so SetText must run before them. DestroyNarrative returns the rows to the world.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

public class NarrativeText
{
    // Attributes
    protected Text[] m_textRows;
    protected int m_nRows;
    protected int m_nRowCount;

    // references to the world that this entity exists in
    protected World m_world;

    protected FixedVector2 m_vSpawnPos;
    protected FixedVector2 m_vOffset = FixedVector2.zero;
    protected FixedVector2 m_vTextBoxMaxPos;

    protected AngelFont m_font;

    /// <summary>
    /// Cumulative vertical offset of each row from the first. Entry 0 is 0, and each wrap appends
    /// the previous total plus the wrapped word's height.
    /// </summary>
    protected List<FixedPoint>  m_WordHeights;
    protected FixedPoint m_fWordHeight;

    // Accessors

    public NarrativeText(World world, AngelFont font)
    {
        m_world = world;
        this.m_font = font;
    }

    public int Rows { get { return m_nRows; } set { m_nRows = value; } }

    // Operations
    public void SetText(Vector2 vPosition, Vector2 vTextBoxDimensions, string text, ESide side)
    {
        // This count and the wrapping below both scale word widths by 0.85×FixNoStretch against
        // the same box width, so they agree on where lines break.
        m_nRowCount = GetRowCount(text, m_font, (FixedPoint)vTextBoxDimensions.x);
        m_nRows = 0;

        m_textRows = new Text[m_nRowCount];
        for (int i = 0; i < m_nRowCount; ++i)
        {
            m_textRows[i] = m_world.Texts.Create();
            m_textRows[i].Font = m_font;
            m_textRows[i].Value = string.Empty;
        }

        m_WordHeights = new List<FixedPoint>();
        m_WordHeights.Add(new FixedPoint(0));

        FixedPoint yOffset;
        // Order-side text starts one unit lower per row, other sides two units. For example, three
        // rows give 12 or 9 before scaling by FixNoStretch.
        if (side == ESide.Order)
        {
            yOffset = new FixedPoint(15-m_nRowCount) * Stage.FixNoStretch;
        }
        else
        {
            yOffset = new FixedPoint(15 - 2 * m_nRowCount) * Stage.FixNoStretch;
        }

        m_vOffset = new FixedVector2(new FixedPoint(105) * Stage.FixNoStretch - (FixedPoint)(vTextBoxDimensions.x / 2f), yOffset - (FixedPoint)(vTextBoxDimensions.y / 2f));

        // Splitting on a captured space keeps each space as its own element. Spaces are therefore
        // measured and appended like words, and the rebuilt rows keep their spacing.
        string[] words = Regex.Split(text, "( )");

        m_vSpawnPos = (FixedVector2)vPosition + m_vOffset;
        m_vTextBoxMaxPos = (FixedVector2)(vPosition + vTextBoxDimensions) + m_vOffset;

        for (int i = 0; i < words.Length; i++)
        {
            m_fWordHeight = new FixedPoint(0);
            FixedPoint fWordWidth;
            m_font.GetTextSize(out fWordWidth, out m_fWordHeight, words[i]);

            //Apply extra scaling factor
            fWordWidth *= (FixedPoint)0.85f * Stage.FixNoStretch;
            m_fWordHeight *= (FixedPoint)0.85f * Stage.FixNoStretch;

            //Iterate to next line
            if (m_vSpawnPos.x + fWordWidth > m_vTextBoxMaxPos.x && m_nRows < (m_nRowCount-1))
            {
                m_vSpawnPos.x = (FixedPoint)vPosition.x + m_vOffset.x;
                m_nRows++;
                m_vSpawnPos.y += m_fWordHeight;
                m_WordHeights.Add(m_fWordHeight + m_WordHeights[m_WordHeights.Count - 1]);
            }

            //Skip the word if the text is too long for the text box
            if (m_vSpawnPos.x + fWordWidth > m_vTextBoxMaxPos.x)
            {
                continue;
            }

            // Each time a word is added, the row is re-anchored at the box's left x and the
            // current row y, then resized to its longer text.
            m_textRows[m_nRows].CenterPos = new FixedVector2((FixedPoint)vPosition.x + m_vOffset.x, m_vSpawnPos.y);      
            m_textRows[m_nRows].Value += words[i];
            m_textRows[m_nRows].ResizeToFitTextFixNoStretch();
            m_textRows[m_nRows].AllignPositionToPixels();
            m_textRows[m_nRows].Colour = Color.black;
            m_vSpawnPos.x += fWordWidth;
        }
    }

    // Methods
    public void DestroyNarrative()
    {
        // Does nothing if SetText has never run.
        if (m_textRows != null)
        {
            foreach (Text txt in m_textRows)
            {
                m_world.Texts.Destroy(txt);
            }
        }
    }

    public void SetDepth(int nDepth)
    {
        foreach (Text txt in m_textRows)
        {
            txt.Depth = nDepth;
        }
    }

    public void SetRotation(FixedPoint fRotation)
    {
        foreach (Text txt in m_textRows)
        {
            txt.Rotation = fRotation;
        }
    }

    public void SetScale(FixedPoint fScale)
    {
        for (int i = 0; i < m_textRows.Length; i++)
        {
            // The first two steps undo the offset scaled by the row's current scale and reapply it
            // at the new scale. The next two do the same for row i's cumulative height. Together
            // they stop repeated calls from adding up shifts.
            m_textRows[i].CenterPos -= m_vOffset * m_textRows[i].Scale;
            m_textRows[i].CenterPos += m_vOffset * fScale;
            m_textRows[i].CenterPos = new FixedVector2(m_textRows[i].CenterPos.x, m_textRows[i].CenterPos.y - m_WordHeights[i] * m_textRows[i].Scale);
            m_textRows[i].CenterPos = new FixedVector2(m_textRows[i].CenterPos.x, m_textRows[i].CenterPos.y + m_WordHeights[i] * fScale);
            m_fWordHeight *= fScale;
            m_textRows[i].Scale = fScale;
        }
    }

    public void SetAlpha(FixedPoint fAlpha)
    {
        foreach (Text txt in m_textRows)
        {
            txt.Alpha = fAlpha;
        }
    }

    /// <summary>
    /// Counts wraps using the same scaled word widths and caps the result. Zero, one or two wraps
    /// give 1 to 3 rows, and three or more give 4.
    /// </summary>
    public static int GetRowCount(string text, AngelFont font, FixedPoint fMaxWidth)
    {
        string[] words = Regex.Split(text, "( )");
        FixedPoint fSpawnPos = 0;
        int nRows = 0;

        for (int i = 0; i < words.Length; i++)
        {
            FixedPoint fWordWidth, fWordHeight;
            font.GetTextSize(out fWordWidth, out fWordHeight, words[i]);

            fWordWidth *= (FixedPoint)0.85f * Stage.FixNoStretch;

            if (fSpawnPos + fWordWidth > fMaxWidth)
            {
                fSpawnPos = 0;
                nRows++;
            }

            fSpawnPos += fWordWidth;
        }

        return (nRows > 2) ? 4 : nRows + 1;
    }
}
