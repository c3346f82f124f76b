/*
 * Describes a drawable image as a texture plus a UV rectangle, display size and shader. It either
 * wraps a standalone texture, which the constructor sets directly with the full 0 to 1 UV rect, or
 * is filled from an Atlas. Unity serializes only the public Atlas and Name fields, so a
 * deserialized instance has no texture until Setup or SetupFastTextures asks its Atlas to fill it
 * in.
 */
using System;
using UnityEngine;

[Serializable]
public class FastTexture
{
	public Atlas Atlas;
	
	protected bool		m_bInAtlas;
	protected Texture2D m_texture;
	protected Rect		m_uvRect;
	protected int		m_nWidth;
	protected int		m_nHeight;
	protected int		m_nRealWidth;
	protected int		m_nRealHeight;
	protected EShader	m_eShader;
	/// <summary>
	/// Stays -1 until the constructor or the atlas path assigns a native texture ID.
	/// </summary>
	protected int       m_nMainTextureUniqueID = -1;

	public FastTexture(Texture2D texture, float fSizeMult = 1f)
	{
		m_nMainTextureUniqueID = texture.GetNativeTextureID();
		m_bInAtlas = false;
		m_texture = texture;
		m_uvRect = new Rect(0, 0, 1, 1);
		Name = texture.name;
		m_nRealWidth = texture.width;
		m_nRealHeight = texture.height;
		SetSizeMult(fSizeMult);
		m_eShader = EShader.Default;
	}

	public int MainTextureUniqueID {
		get { return m_nMainTextureUniqueID; }
		set { m_nMainTextureUniqueID = value; }
	}

	public bool InAtlas {
		get {
			return m_bInAtlas;
		}
		set {
			m_bInAtlas = value;
		}
	}
	
	public Texture2D Texture {
		get {
			return m_texture;
		}
		set {
			m_texture = value;
		}
	}
	
	public Rect UVRect {
		get {
			return m_uvRect;
		}
		set {
			m_uvRect = value;
		}
	}
	
	public int Width {
		get {
			return m_nWidth;
		}
		set {
			m_nWidth = value;
		}
	}
	
	public int Height {
		get {
			return m_nHeight;
		}
		set {
			m_nHeight = value;
		}
	}
	
	public int RealWidth {
		get {
			return m_nRealWidth;
		}
		set {
			m_nRealWidth = value;
		}
	}
	
	public int RealHeight {
		get {
			return m_nRealHeight;
		}
		set {
			m_nRealHeight = value;
		}
	}
	
	public EShader Shader {
		get {
			return m_eShader;
		}
		set {
			m_eShader = value;
		}
	}
	
	public string Name;
	
	public void Setup(float fSizeMult = 1f)
	{
		if ((m_texture == null) && (Atlas != null))
		{
			Atlas.SetupFastTexture(this, fSizeMult);
		}
	}
	
	public static void SetupFastTextures(FastTexture[] fastTextures, float fSizeMult = 1f)
	{
		foreach (FastTexture fastTexture in fastTextures)
		{
			if (fastTexture.Texture == null)
			{
				fastTexture.Setup(fSizeMult);
			}
		}
	}

	/// <summary>
	/// Scales the real size only, so 100x50 with a multiplier of 1.5 gives 150x75. The atlas path
	/// also divides by the atlas scale.
	/// </summary>
	public void SetSizeMult(float fSizeMult)
	{
		m_nWidth  = Mathf.RoundToInt(m_nRealWidth  * fSizeMult);
		m_nHeight = Mathf.RoundToInt(m_nRealHeight * fSizeMult);
	}
}
