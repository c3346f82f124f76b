/*
 * Types story text onto the screen one Letter at a time. SpawnText starts a new text: letters
 * still fading from the text before last are destroyed, the current letters start fading out and
 * become the old list, and an empty new list fills as Update spends elapsed time on characters. A
 * '#' starts a new row, spaces only move the cursor, and punctuation holds the cursor for its own
 * delay. Once the row limit is passed, the rest of the text is dropped. Only the first text ever
 * spawned waits an extra initial delay.
 */
using System.Collections.Generic;
using UnityEngine;

public class LettersManager
{
    // Letters:
    protected World m_world;
    protected AngelFont m_font;
    protected int m_nDepth;
    // Text spawning:
    protected FixedPoint m_fSpawnTime;
    protected int m_nSpawnLetter;
    protected FixedVector2 m_vSpawnStartPos;
    protected FixedVector2 m_vNextSpawnCornerPos;
    protected int m_nRow;
    protected FixedPoint m_fNextLineOffsetY;
    protected UnityEngine.Color m_fontColour;
    protected string m_strTextToSpawn = string.Empty;
    protected List<Letter> m_allOldLetters = new List<Letter>(0);
    protected List<Letter> m_allNewLetters = new List<Letter>(0);
    protected FixedPoint m_fScale = 1f;
    protected FixedPoint m_fWidthMult = 1;
    protected bool m_bVeryFirstText = true;
    protected FixedPoint m_fDelayBeforeFirstText = Global.Consts.Story.Letters.SpawnDelay.InitialDelay;

    public LettersManager(World world, AngelFont font, FixedPoint fNextLineOffsetY, UnityEngine.Color fontColour, FixedPoint fScale, int nDepth)
    {
        m_world = world;
        m_font = font;
        m_fNextLineOffsetY = fNextLineOffsetY;
        m_fontColour = fontColour;
        m_fScale = fScale;
        m_nDepth = nDepth;
    }

    public World World
    {
        get { return m_world; }
    }

    public FixedPoint DelayBeforeFirstText
    {
        get { return m_fDelayBeforeFirstText; }
        set { m_fDelayBeforeFirstText = value; }
    }

    /// <summary>
    /// Scales the measured text size the same way Update scales letters, then shifts the top-left
    /// corner by half of it, so the box is centred on vCenterPixel.
    /// </summary>
    public void SpawnCenteredText(string strText, FixedVector2 vCenterPixel, FixedPoint fWidthMult)
    {
        FixedPoint fWidth = 0, fHeight = 0;
        m_font.GetTextSize(out fWidth, out fHeight, strText);
        fWidth *= m_fScale * Stage.FixX * fWidthMult;
        fHeight *= m_fScale * Stage.FixY;
        SpawnText(strText, new FixedVector2(vCenterPixel.x - (fWidth / 2), vCenterPixel.y - (fHeight / 2)), fWidthMult);
    }

    public void SpawnText(string strText, FixedVector2 vTopLeftPixel, FixedPoint fWidthMult)
    {
        m_strTextToSpawn = strText;
        m_nSpawnLetter = 0;
        // A negative start time makes the very first text wait DelayBeforeFirstText before its
        // first letter. Later texts start at zero.
        m_fSpawnTime = m_bVeryFirstText ? -m_fDelayBeforeFirstText : 0f;
        m_bVeryFirstText = false;
        m_nRow = 1;
        m_vSpawnStartPos = vTopLeftPixel;
        m_vNextSpawnCornerPos = vTopLeftPixel;
        m_fWidthMult = fWidthMult;

        // Delete old ones:
        foreach (Letter letter in m_allOldLetters)
            World.Texts.Destroy(letter.Sprite);
        m_allOldLetters.Clear();

        // Start to fade out current ones:
        foreach (Letter letter in m_allNewLetters)
            letter.StartToFadeOut();

        // Switch lists:
        m_allOldLetters = m_allNewLetters;
        m_allNewLetters = new List<Letter>(0);
    }

    public bool IsSpawning()
    {
        // False for an empty text, and once every character has been spawned or the row limit has
        // been reached.
        return m_nSpawnLetter < m_strTextToSpawn.Length;
    }

    /// <summary>
    /// Returns the run that starts at nStartingPos and ends at the next space, or just the single
    /// space if the run starts on one. Letters, digits and - . , ! continue the run until any other
    /// character has appeared; after that, the next of them ends it. For example, "go now" from 0
    /// gives "go", and from 2 gives " ".
    /// </summary>
    protected string FindWordInString(string strText, int nStartingPos)
    {
        int nLength = 0;
        bool bWasChar = false;
        for (; nStartingPos + nLength < strText.Length; nLength++)
        {
            char c = strText[nStartingPos + nLength];
            if (c == ' ')
            {
                if (nLength == 0)
                    nLength++;
                break;
            }
            if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || (c == '-') || (c == '.') || (c == ',') || (c == '!'))
            {
                if (bWasChar)
                    break;
            }
            else
                bWasChar = true;
        }
        return strText.Substring(nStartingPos, nLength);
    }

    /// <summary>
    /// Gives the total time a character holds the cursor. Spaces, commas and sentence marks
    /// (including the '#' line break) have their own delays; every other character gets the
    /// default.
    /// </summary>
    protected FixedPoint GetSpawnTime(string strLetter)
    {
        if (strLetter == " ")
            return Global.Consts.Story.Letters.SpawnDelay.Space;
        else if (strLetter == ",")
            return Global.Consts.Story.Letters.SpawnDelay.Comma;
        else if (".!:;?#".Contains(strLetter))
            return Global.Consts.Story.Letters.SpawnDelay.Sentence;
        return Global.Consts.Story.Letters.SpawnDelay.Default;
    }

    public void ForceSpawnAllText()
    {
        // Feeds a large time step, so the spawn loop emits the remaining letters in one call as
        // long as their delays add up to no more than 60. Every letter's phases also advance by
        // the same step.
        Update(60f);
    }

    protected bool NewLine()
    {
        // Each new row starts at the x of the text's top-left corner and is offset in y by
        // m_fNextLineOffsetY.
        m_vNextSpawnCornerPos = new FixedVector2(m_vSpawnStartPos.x, m_vNextSpawnCornerPos.y + m_fNextLineOffsetY);
        m_nRow++;
        if (m_nRow > Global.Consts.Story.TextWindow.RowsMax.Default)
        {
            // Past the row limit, the index jumps to the end, which stops spawning and drops the
            // rest of the text.
            m_nSpawnLetter = m_strTextToSpawn.Length;
            return false;
        }
        return true;
    }

    public void Update(FixedPoint fDeltaTime)
    {
        // Update all letters:
        foreach (Letter letter in m_allOldLetters)
            letter.Update(fDeltaTime);
        foreach (Letter letter in m_allNewLetters)
            letter.Update(fDeltaTime);

        // Send timing to spawn new letters:
        if (IsSpawning())
            m_fSpawnTime += fDeltaTime;
        // Each pass subtracts the default delay, then adds back the default minus this character's
        // delay, so the net cost is GetSpawnTime. For example, with Default 0.05 and Sentence 0.4,
        // a '.' lowers the accumulated time by 0.4 in all, so the next letter comes eight default
        // steps later instead of one.
        while (IsSpawning() && m_fSpawnTime >= Global.Consts.Story.Letters.SpawnDelay.Default)
        {
            string strLetter = m_strTextToSpawn[m_nSpawnLetter].ToString();
            m_fSpawnTime -= Global.Consts.Story.Letters.SpawnDelay.Default;
            // Spaces:
            if (strLetter == " ")
            {
                // A space only advances the cursor by the font's advance for ' ', scaled like the
                // letters, and creates no Letter.
                m_vNextSpawnCornerPos = new FixedVector2(m_vNextSpawnCornerPos.x + (FixedPoint)m_font.Chars[(int)' '].xadvance * m_fWidthMult * m_fScale * Stage.FixX, m_vNextSpawnCornerPos.y);
            }
            // New Line:
            else if (strLetter == "#")
            {
                // The break skips the index increment, but NewLine has already moved the index to
                // the end.
                if (!NewLine())
                    break;
            }
            // Other letters:
            else
            {
                string strWord = FindWordInString(m_strTextToSpawn, m_nSpawnLetter);
                FixedPoint fWordX = 0, fWordY;
                m_font.GetTextSize(out fWordX, out fWordY, strWord);
                fWordX *= m_fScale * Stage.FixX;
                FixedPoint fLetterX = 0, fLetterY;
                m_font.GetTextSize(out fLetterX, out fLetterY, strLetter);
                fLetterX *= m_fScale * m_fWidthMult * Stage.FixX;
                // The target is the letter's centre: half its scaled width and half its height
                // from the cursor corner.
                FixedVector2 vTargetPos = m_vNextSpawnCornerPos + new FixedVector2(fLetterX, fLetterY) * 0.5f;
                Letter letter = new Letter(World, vTargetPos, strLetter, m_font, m_fontColour, m_fScale, m_fWidthMult, m_nDepth);
                m_allNewLetters.Add(letter);
                // Characters beyond the font's table do not advance the cursor.
                int nAdvanceX = strLetter[0] < m_font.Chars.Length ? m_font.Chars[(int)strLetter[0]].xadvance : 0;
                m_vNextSpawnCornerPos = new FixedVector2(m_vNextSpawnCornerPos.x + (FixedPoint)(nAdvanceX) * m_fWidthMult * m_fScale * Stage.FixX, m_vNextSpawnCornerPos.y);
                // The time left over after this letter's slot starts its animation part-way, so
                // letters emitted together in one frame stay staggered.
                letter.Update(m_fSpawnTime);
            }
            m_nSpawnLetter++;
            m_fSpawnTime += Global.Consts.Story.Letters.SpawnDelay.Default - GetSpawnTime(strLetter);
        }
    }
}
