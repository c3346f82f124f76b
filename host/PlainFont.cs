// The start program, which does the engine's part of starting the game: a plain font description in the
// AngelCode text format that src/AngelFont.cs reads, standing in for the font files that the scenes assign.
// Every glyph sits in its own cell of one page; the glyphs are the characters that the game's texts use.
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

namespace GameHost
{
	public static class PlainFont
	{
		public const int CellSize = 16;
		public const int GlyphWidth = 10;
		public const int Columns = 16;
		public const int PageWidth = CellSize * Columns;

		private static string ms_strDescription;
		private static int ms_nPageHeight;

		// The height of the font page, in pixels: as many rows of cells as the glyphs need.
		public static int PageHeight
		{
			get
			{
				Build();
				return ms_nPageHeight;
			}
		}

		public static TextAsset CreateAsset()
		{
			Build();
			TextAsset asset = new TextAsset(ms_strDescription);
			asset.name = "PlainFont";
			return asset;
		}

		// The characters: printable ASCII (numbers and names are formatted at run time), the gold and diamond
		// icons, and every character of the texts that the game loads (Texts/Texts, Texts/Currencies).
		private static SortedSet<char> CollectCharacters()
		{
			SortedSet<char> setChars = new SortedSet<char>();
			for (char c = ' '; c <= '~'; c++)
			{
				setChars.Add(c);
			}
			setChars.Add(Texts.GoldCharacter);
			setChars.Add(Texts.DiamondCharacter);
			foreach (string strPath in new string[] { "Texts/Texts", "Texts/Currencies" })
			{
				TextAsset textAsset = Global.Helper.GetTextAsset(strPath);
				if (textAsset == null)
				{
					continue;
				}
				foreach (char c in textAsset.text)
				{
					if (c != '\r' && c != '\n' && c != '\t')
					{
						setChars.Add(c);
					}
				}
			}
			return setChars;
		}

		private static void Build()
		{
			if (ms_strDescription != null)
			{
				return;
			}
			SortedSet<char> setChars = CollectCharacters();
			int nRows = (setChars.Count + Columns - 1) / Columns;
			ms_nPageHeight = nRows * CellSize;

			StringBuilder sb = new StringBuilder();
			sb.AppendLine("info face=Plain size=" + CellSize);
			sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "common lineHeight={0} base={1} scaleW={2} scaleH={3} pages=1", CellSize, CellSize - 3, PageWidth, ms_nPageHeight));
			int nIndex = 0;
			foreach (char c in setChars)
			{
				// The icons take a whole cell; the letters are narrower.
				int nWidth = Texts.IsGoldOrDiamondSpecialCharacter(c) ? CellSize : GlyphWidth;
				int nX = (nIndex % Columns) * CellSize;
				int nY = (nIndex / Columns) * CellSize;
				sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "char id={0} x={1} y={2} width={3} height={4} xoffset=0 yoffset=0 xadvance={3}", (int)c, nX, nY, nWidth, CellSize));
				nIndex++;
			}
			ms_strDescription = sb.ToString();
		}
	}
}
