/*
 * Parses an atlas data text into a flat word list and copies a named sprite's UV rectangle, sizes
 * and shader into a FastTexture. The constructor strips whitespace, braces, colons and commas and
 * splits the rest on double quotes, so each value sits at a fixed offset after its key.
 */
using System;
using UnityEngine;

// --------------------------------------------------------------------------------------------------------------------
// Class AtlasManager
//  --> Manager for specific atlas
// --------------------------------------------------------------------------------------------------------------------
public class AtlasManager
{
	protected static int ms_nTextureUniqueID = 1;
	
	// Words in atlas data
	protected string[] m_strWords;
	
	// Atlas texture
	protected Texture2D m_texAtlas;

	// Atlas params
	protected int m_nAtlasSerializedHeight;
	protected int m_nAtlasSerializedWidth;
	protected float m_fAtlasScale = 1f;

	// Constructor
	public AtlasManager(Texture2D atlas, TextAsset data)
	{
		m_texAtlas = atlas;
		
		// Setting up words in atlas data
		string strAtlasSettings = data.text;
		if ((atlas == null) || (data == null))
		{
			Application.Quit();
		}
		strAtlasSettings = strAtlasSettings.Replace("\r",	string.Empty);
		strAtlasSettings = strAtlasSettings.Replace("\n",	string.Empty);
		strAtlasSettings = strAtlasSettings.Replace("\t",	string.Empty);
		strAtlasSettings = strAtlasSettings.Replace("{",		string.Empty);
		strAtlasSettings = strAtlasSettings.Replace("}",		string.Empty);
		strAtlasSettings = strAtlasSettings.Replace(":",		string.Empty);
		strAtlasSettings = strAtlasSettings.Replace(",",		string.Empty);
		strAtlasSettings = strAtlasSettings.Replace(" ",		string.Empty);
		m_strWords = strAtlasSettings.Split('\"');

		// Atlas size
		for (int j = m_strWords.Length - 1; j >= 0; j--)
		{
			if (m_strWords[j] == "scale")
			{
				float.TryParse(m_strWords[j + 2], out m_fAtlasScale);
			}
			else if (m_strWords[j] == "h")
			{
				m_nAtlasSerializedHeight = Int32.Parse(m_strWords[j + 1]);
			}
			else if (m_strWords[j] == "w")
			{
				m_nAtlasSerializedWidth = Int32.Parse(m_strWords[j + 1]);
				break;
			}
		}
	}

	public void SetupFastTexture(FastTexture texture, bool bDualTexture, float fSizeMult)
	{
		// Find texture in current atlas
		for (int i = 0; i < m_strWords.Length; ++i)
		{
			// Names in the data lost their spaces, commas and colons in the constructor, so a Name
			// holding any of them never matches; when nothing matches, the FastTexture is left
			// unchanged.
			if (string.Equals(m_strWords[i], texture.Name))
			{
				float fSX = Convert.ToSingle(m_strWords[i + 5]) / (float)m_nAtlasSerializedWidth;
				// Pixel y counts from the top of the atlas while UV y counts from the bottom,
				// hence the 1 minus. With a 512-high atlas, y 0 and height 64, fSY is 1 and the
				// rect spans 0.875 to 1.
				float fSY = 1.0f - Convert.ToSingle(m_strWords[i + 7]) / (float)m_nAtlasSerializedHeight;
				float fSW = Convert.ToSingle(m_strWords[i + 9]) / (float)m_nAtlasSerializedWidth;
				float fSH = Convert.ToSingle(m_strWords[i + 11]) / (float)m_nAtlasSerializedHeight;

				texture.MainTextureUniqueID = m_texAtlas.GetNativeTextureID();
				texture.InAtlas = true;
				texture.Texture = m_texAtlas;
				texture.UVRect = new Rect(fSX, fSY - fSH, fSW, fSH);
				texture.RealWidth  = Int32.Parse(m_strWords[i + 23]);
				texture.RealHeight = Int32.Parse(m_strWords[i + 25]);
				texture.Width = Mathf.RoundToInt(texture.RealWidth * fSizeMult / m_fAtlasScale);
				texture.Height = Mathf.RoundToInt(texture.RealHeight * fSizeMult / m_fAtlasScale);
				texture.Shader = bDualTexture ? EShader.TransparentColored : EShader.Default;
				break;
			}
		}
	}
}
