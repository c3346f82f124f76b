using UnityEngine;
using System;
using System.IO;

/**
 * @brief fnt file font loading and related data
 */
public class AngelFont
{

	/**
   * @brief used by bitmapFont
   */
	public struct CharsetInfo
	{
		public int m_nLineHeight;
		public int m_nBaseLine;
		public int m_nRenderSize;
		public int m_nTextureWidth;
		public int m_nTextureHeight;
		public int m_nChars;
	}

	public class Character
	{
		public float x;
		public float y;
		public int width;
		public int height;
		public int xoffset;
		public int yoffset;
		public int xadvance;
	}

	protected int m_nLineHeight;	//m_nLineHeight Has to be grabbed from AngelCodesFont file!

	/**
   * @brief AngelCode .FNT File information
   */
	protected CharsetInfo m_charsetInfo;
	public CharsetInfo Charset
	{
		get { return m_charsetInfo; }
		set { m_charsetInfo = value; }
	}

	protected Character[] m_Chars;
	public Character[] Chars
	{
		get { return m_Chars; }
	}

	/**
   * @brief engine related data access
   */
	/// @brief fontTexture information
	protected FastTexture m_tex;
	public FastTexture Texture
	{
		get { return m_tex; }
		set { m_tex = value; }
	}

	/**
   * @brief load AngelCode Bitmap-Font - .fnt file
   */
	public bool Load( TextAsset textAsset, FastTexture texToLoad )
	{
		Texture = texToLoad;
		return LoadWithOffset( textAsset, null, texToLoad );
	}

	/// <summary>
	/// Parses an AngelCode text .fnt file in two passes. The first pass finds the highest char id
	/// so the array can be sized; the second fills in the metrics.
	/// </summary>
	public bool LoadWithOffset( TextAsset textAsset, FastTexture texMain, FastTexture texToLoad )
	{
		//reset member variables
		CharsetInfo charsetInfo = new CharsetInfo();
		const char cSpace = ' ';
		const char cEqual = '=';
		char[] splitArray = new char[2] { cSpace, cEqual };

		//for calculating offset
		float fDiffX = 0.0f;
		float fDiffY = 0.0f;
		float fCustomOffsetX = 0.0f;
		float fCustomOffsetY = 0.0f;
		// The offset applies only when both textures sit in the same atlas. It then moves glyph
		// coordinates from the font's own region to where texToLoad sits relative to texMain.
		if ( texMain != null && texToLoad != null && texMain.InAtlas && texToLoad.InAtlas && ( texMain.MainTextureUniqueID == texToLoad.MainTextureUniqueID ) ) {
			fDiffX = ( texToLoad.UVRect.xMin - texMain.UVRect.xMin ) * texMain.Texture.width;
			// AlphaShift textures use half the atlas height per region, so the vertical UV
			// difference is halved.
			float fYMultFactor = ( texToLoad.Shader == EShader.AlphaShift ) ? 0.5f : 1.0f;
			fDiffY = ( texToLoad.UVRect.yMax - texMain.UVRect.yMax ) * texMain.Texture.height * fYMultFactor + texMain.Height - texToLoad.Height;
		}

		//get file string
		MemoryStream stream = new MemoryStream( textAsset.bytes );
		StreamReader fileReader = new StreamReader( stream );//file location.
		string strLine;
		
		//initializing charset.
		int chars = 0;
		while ( ( strLine = fileReader.ReadLine() ) != null ) {
			string[] aStrings = strLine.Split( splitArray );
			if ( aStrings[0] == "char" ) {
				for ( int i = 1; i < aStrings.Length; i++ ) {
					if ( aStrings[i] == "id" ) {
						int cid = int.Parse( aStrings[i + 1] );
						// The array is sized as max id + 1. A font whose highest id is 255 gives
						// 256 entries, with gaps left as blank Characters.
						if ( cid >= chars ) {
							chars = cid + 1;
						}
					}
				}
			}
		}

		int lastChars = ( m_Chars != null ? m_Chars.Length : 0 );
		// The array never shrinks. Existing Character objects are kept, so a second font can layer
		// onto the first without breaking references held by other code.
		int maxChars = Math.Max( chars, lastChars );
		Character[] newChars = new Character[maxChars];
		for ( int i = 0; i < maxChars; i++ ) {
			newChars[i] = ( i < lastChars ) ? m_Chars[i] : new Character(); //need to use "new" because external references access it
		}
		m_Chars = newChars;

		//build info from chars
		fileReader.DiscardBufferedData();
		fileReader.BaseStream.Seek( 0, SeekOrigin.Begin );
		fileReader.BaseStream.Position = 0;
		while ( ( strLine = fileReader.ReadLine() ) != null ) {
			string[] aStrings = strLine.Split( splitArray );

			// This splits on both space and '=', so the value always sits in the token right after
			// its key.
			if ( aStrings[0] == "info" ) {
				for ( int i = 1; i < aStrings.Length; i++ ) {
					if ( aStrings[i] == "size" ) {
						charsetInfo.m_nRenderSize = int.Parse( aStrings[i + 1] );
					}
					if ( aStrings[i] == "customoffsetx" ) {
						fCustomOffsetX = float.Parse( aStrings[i + 1] );
					}
					if ( aStrings[i] == "customoffsety" ) {
						fCustomOffsetY = float.Parse( aStrings[i + 1] );
					}
				}
			}
			else if ( aStrings[0] == "common" ) {
				for ( int i = 1; i < aStrings.Length; i++ ) {
					switch ( aStrings[i] ) {
					case "lineHeight":
						charsetInfo.m_nLineHeight = int.Parse( aStrings[i + 1] );
						m_nLineHeight = charsetInfo.m_nLineHeight; //Always reading and storing this is ok, since there's only one lineHeight for all characters.
						break;
					case "base":
						charsetInfo.m_nBaseLine = int.Parse( aStrings[i + 1] );
						break;
					case "scaleW":
						charsetInfo.m_nTextureWidth = int.Parse( aStrings[i + 1] );
						break;
					case "scaleH":
						charsetInfo.m_nTextureHeight = int.Parse( aStrings[i + 1] );
						break;
					default:
						break;
					}
				}
			}
			else if ( aStrings[0] == "char" ) {
				// This relies on "id" coming first on each char line. Any key read before it would
				// write into entry 0.
				int cID = 0;
				for ( int i = 1; i < aStrings.Length; i++ ) {
					switch ( aStrings[i] ) {
					case "id":
						cID = int.Parse( aStrings[i + 1] );
						break;
					case "x":
						m_Chars[cID].x = int.Parse( aStrings[i + 1] ) + fDiffX + fCustomOffsetX; //add diffX
						break;
					case "y":
						// The y value is flipped into bottom-up texture space using scaleH. The
						// "common" line must therefore come before the char lines, or the height
						// is still 0.
						m_Chars[cID].y = charsetInfo.m_nTextureHeight - int.Parse( aStrings[i + 1] ) + fDiffY + fCustomOffsetY; //add diffY
						break;
					case "width":
						m_Chars[cID].width = int.Parse( aStrings[i + 1] );
						break;
					case "height":
						m_Chars[cID].height = int.Parse( aStrings[i + 1] );
						break;
					case "xoffset":
						m_Chars[cID].xoffset = int.Parse( aStrings[i + 1] );
						break;
					case "yoffset":
						// yoffset is re-based from the top of the line to the baseline using base
						// - lineHeight.
						m_Chars[cID].yoffset = int.Parse( aStrings[i + 1] ) + charsetInfo.m_nBaseLine - m_nLineHeight;
						break;
					case "xadvance":
						m_Chars[cID].xadvance = int.Parse( aStrings[i + 1] );
						break;
					}
				}
			}
		}
		// clean up
		fileReader.Close();fileReader.Dispose();
		stream.Close();stream.Dispose();
		
		// Charset info is stored only on the first load, so later calls through LoadWithOffset
		// keep the first font's metrics.
		if ( m_charsetInfo.m_nChars == 0 ) {
			m_charsetInfo = charsetInfo;
		}
		return true;
	}

	//just returns width of line w/o considering "typewriter effect"
	//this has nothing to do with actual text rendering...
	public LineInfo ProcessSingleLineInfo( string text, float sizeScale )
	{
		LineInfo lineInfo = new LineInfo();
		for ( int i = 0; i < text.Length; i++ ) {
			char c = text[i];
			//                       Note that \r and \t are not actually supported in final implementation, but are probably going to be nice to have at some point.
			if ( text[i] == '\n' || text[i] == '\r' || text[i] == '\t' ) {
				continue;
			}
			if ( c < Chars.Length ) {
				Character charInfo = Chars[c];
				float charWidth = charInfo.xadvance * sizeScale;
				lineInfo.lineWidth += charWidth;
			}
		}
		lineInfo.lineHeight = m_nLineHeight * sizeScale;
		return lineInfo;
	}

	//Constant length is 9, and always contains all 9 digits.
	public LineInfo ProcessNumbersLineInfo( float sizeScale )
	{
		const string Digits = "123456789";
		LineInfo lineInfo = new LineInfo();
		for ( int i = 0; i < Digits.Length; i++ ) {
			char cCurrent = Digits[i];
			if ( cCurrent < Chars.Length ) {
				Character charInfo = Chars[cCurrent];
				float charWidth = charInfo.xadvance * sizeScale;
				lineInfo.lineWidth += charWidth;
			}
		}
		lineInfo.lineHeight = m_nLineHeight * sizeScale;
		return lineInfo;
	}

	public void GetTextNumbersSize( out FixedPoint w, out FixedPoint h )
	{
		LineInfo lineInfo = ProcessNumbersLineInfo( 1f );
		w = (FixedPoint) lineInfo.lineWidth;
		h = (FixedPoint) lineInfo.lineHeight;
	}

	public void GetTextSize( out FixedPoint w, out FixedPoint h, string text )
	{
		LineInfo lineInfo = ProcessSingleLineInfo( text, 1f );
		w = (FixedPoint) lineInfo.lineWidth;
		h = (FixedPoint) lineInfo.lineHeight;
	}

	public struct LineInfo
	{
		public int lineNumber;
		public float lineWidth;
		public float lineHeight;
	}

}
