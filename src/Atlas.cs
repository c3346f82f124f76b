/*
 * Picks the atlas texture and data file for the current game locale and fills FastTexture entries
 * from them through one AtlasManager built on first use. A locale without its own pair, or with a
 * missing texture or data file, falls back to the default m_texAtlas and m_texData pair.
 */
using UnityEngine;

public class Atlas : MonoBehaviour
{
	/// <summary>
	/// Passed on to AtlasManager: true gives each FastTexture it sets up
	/// EShader.TransparentColored, and false gives EShader.Default.
	/// </summary>
	public bool			m_bDualTexture = true;
	
	public Texture2D	m_texAtlas;
	public TextAsset	m_texData;

	
	public Texture2D	m_texAtlasRU;
	public TextAsset	m_texDataRU;

	public Texture2D	m_texAtlasFR;
	public TextAsset	m_texDataFR;

	public Texture2D	m_texAtlasDE;
	public TextAsset	m_texDataDE;

	public Texture2D	m_texAtlasIT;
	public TextAsset	m_texDataIT;

	public Texture2D	m_texAtlasES;
	public TextAsset	m_texDataES;

	// Manager to use with FastTexture struct
	protected AtlasManager m_manager;

	protected void SetupManagerForLocate(Texture2D atlas, TextAsset data)
	{
		if (m_manager == null)
		{
			if (atlas != null && data != null)
			{
				m_manager = new AtlasManager(atlas, data);
			}
		}
	}
		
	protected void SetupManager()
	{
		// The manager is built only once, so if the locale changes after the first call, the atlas
		// chosen then is kept.
		if (m_manager != null)
		{
			return;
		}

		switch (Global.Helper.GetCurrentGameLocale())
		{
			case EGameLocale.RU:
				SetupManagerForLocate(m_texAtlasRU, m_texDataRU);
				break;
			case EGameLocale.FR:
				SetupManagerForLocate(m_texAtlasFR, m_texDataFR);
				break;
			case EGameLocale.DE:
				SetupManagerForLocate(m_texAtlasDE, m_texDataDE);
				break;
			case EGameLocale.IT:
				SetupManagerForLocate(m_texAtlasIT, m_texDataIT);
				break;
			case EGameLocale.ES:
				SetupManagerForLocate(m_texAtlasES, m_texDataES);
				break;
		}

		if (m_manager == null)
		{
			m_manager = new AtlasManager(m_texAtlas, m_texData);
		}
	}
		
	public void SetupFastTexture(FastTexture fastTexture, float fSizeMult)
	{
		this.SetupManager();
		m_manager.SetupFastTexture(fastTexture, m_bDualTexture, fSizeMult);
	}
}
