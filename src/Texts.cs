using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's texts, read from the Texts/Texts asset: one "Key=Text" entry a line. In a text,
/// "[G]" and "[D]" mark the gold and diamond icons, which GetText turns into the characters that
/// the currency font draws as those icons; "\n" marks a line break for the texts that the system
/// font shows through GetSpecialText.
/// </summary>
public class Texts
{
	/// <summary>
	/// Character codes of the gold and diamond glyphs in the currency font.
	/// </summary>
	public const char GoldCharacter = '\u0001';
	public const char DiamondCharacter = '\u0002';

	protected const string m_strGoldMarker = "[G]";
	protected const string m_strDiamondMarker = "[D]";
	protected const string m_strLineBreakMarker = "\\n";

	protected Dictionary<string, string> m_dictTexts = new Dictionary<string, string>();
	protected HashSet<string> m_setReportedMissingKeys = new HashSet<string>();

	/// <summary>
	/// A line splits at its first '='; blank lines are skipped, and a key given twice keeps its
	/// last text.
	/// </summary>
	public Texts(TextAsset textAsset)
	{
		string[] strLines = textAsset.text.Split('\n');
		foreach (string strRawLine in strLines)
		{
			string strLine = strRawLine.TrimEnd('\r');
			int nSeparator = strLine.IndexOf('=');
			if (nSeparator <= 0)
			{
				continue;
			}

			string strKey = strLine.Substring(0, nSeparator).Trim();
			m_dictTexts[strKey] = strLine.Substring(nSeparator + 1);
		}
	}

	/// <summary>
	/// The text for the game's own font, with the currency markers turned into icon characters. A
	/// missing key gives the key itself and is logged the first time it is asked for.
	/// </summary>
	public string GetText(string strKey)
	{
		return ReplaceSpecialCharacters(GetRawText(strKey));
	}

	/// <summary>
	/// The text for the system font (the privacy and terms windows): "\n" becomes a line break,
	/// and the currency markers stay as they are, since that font has no icon glyphs.
	/// </summary>
	public string GetSpecialText(string strKey)
	{
		return GetRawText(strKey).Replace(m_strLineBreakMarker, "\n");
	}

	public static string ReplaceSpecialCharacters(string strText)
	{
		return strText.Replace(m_strGoldMarker, GoldCharacter.ToString()).Replace(m_strDiamondMarker, DiamondCharacter.ToString());
	}

	public static string FormatAndReplaceSpecialCharacters(string strFormat, params object[] args)
	{
		return ReplaceSpecialCharacters(string.Format(strFormat, args));
	}

	/// <summary>
	/// True for the icon characters, which the renderer draws in their own colours.
	/// </summary>
	public static bool IsGoldOrDiamondSpecialCharacter(char c)
	{
		return c == GoldCharacter || c == DiamondCharacter;
	}

	protected string GetRawText(string strKey)
	{
		string strText;
		if (m_dictTexts.TryGetValue(strKey, out strText))
		{
			return strText;
		}

		if (m_setReportedMissingKeys.Add(strKey))
		{
			Debug.LogWarning("Texts: no text for key \"" + strKey + "\"");
		}
		return strKey;
	}
}
