/*
 * Keeps the shared menu textures and fonts on a scene component and prepares asset containers for
 * use. ElementsManager looks a container up by GameObject name, optionally prefixed by the
 * player's side, and returns null when the object or component is missing. Its SetupTextures
 * overloads then give each texture a size multiplier of 1.0 or 0.66667, and for CommonElements
 * also build the three fonts. A font is created only while its property is null, so repeated setup
 * calls reuse the existing fonts.
 */
using UnityEngine;

public class CommonElements : MonoBehaviour {
    public enum ECurrencyPic { Diamonds, Gold }
	public FastTexture m_texPanelBackground;
	public FastTexture m_texTitleBackground;
	public FastTexture m_texContextHelp;
	public FastTexture m_texBtnX;
    
    public FastTexture[] m_texBtnEmpty;
	public FastTexture[] m_texBtnEmptyDisabled;
    public FastTexture[] m_texCurrency;
    public FastTexture[] m_texTutorials;
    
    public FastTexture m_texBtnGreat;
    public FastTexture m_texBtnDifficulty;
	public FastTexture m_texBtnFight;
    public FastTexture m_texBtnGiveUp;
    public FastTexture m_texBtnNext;
    public FastTexture m_texBtnSurrender;
	public FastTexture m_texBtnFacebookLogin;
	public FastTexture m_texBtnTwitterLogin;
    
    public FastTexture m_texEndInVictory;
    public FastTexture m_texEndInDefeat;
    
	public FastTexture m_texBtnChaos;
	public FastTexture m_texBtnOrder;
    
    public FastTexture m_texNameBg;
    public FastTexture m_texTitleBg;
    
    /// <summary>
    /// Each font pairs a texture with a TextAsset passed to AngelFont.Load. The main and small
    /// fonts also carry RU, EU and currency sets that are merged into one font during setup.
    /// </summary>
    public FastTexture m_texFontResources;
    public TextAsset   m_fontResourcesAsset;
    protected AngelFont m_fontResources;
    
    public FastTexture m_texFontMain;
    public TextAsset m_fontMainAsset;
    public FastTexture m_texFontMainRU;
    public TextAsset m_fontMainAssetRU;
    public FastTexture m_texFontMainEU;
    public TextAsset m_fontMainAssetEU;
    public FastTexture m_texFontMainCurrency;
    public TextAsset m_fontMainAssetCurrency;
    protected AngelFont m_fontMain;
    
    public FastTexture m_texFontSmall;
    public TextAsset m_fontSmallAsset;
    public FastTexture m_texFontSmallRU;
    public TextAsset m_fontSmallAssetRU;
    public FastTexture m_texFontSmallEU;
    public TextAsset m_fontSmallAssetEU;
    public FastTexture m_texFontSmallCurrency;
    public TextAsset m_fontSmallAssetCurrency;
    protected AngelFont m_fontSmall;
    
    /// <summary>
    /// Public setters let ElementsManager store the fonts it builds; a non-null value stops
    /// SetupTextures from building that font again.
    /// </summary>
    public AngelFont FontResources{get{return m_fontResources;} set{m_fontResources=value;}}
    public AngelFont FontMain{get{return m_fontMain;} set{m_fontMain=value;}}
    public AngelFont FontSmall{get{return m_fontSmall;} set{m_fontSmall=value;}}
}


/// <summary>
/// Inspector-filled textures for the daily reward panel, set up at 0.66667 by ElementsManager.
/// </summary>
public class DailyRewardPanelElements : MonoBehaviour
{
	public FastTexture[] m_texDayMarkers;
	public FastTexture m_texRewardGirl;
}


public class ElementsManager
{
    /// <summary>
    /// Returns null when no GameObject has that name or it has no T component. GameObject.Find only
    /// finds active objects.
    /// </summary>
    public static T GetElements<T> ( string strGOname ) where T : Component
    {
        GameObject go = GameObject.Find(strGOname);
        if (go == null)
            return null;
        
        T elements = (T)go.GetComponent<T>();
        if (elements == null)
            return null;
        
        return elements;
    }
    
    public static T GetElements<T> ( string strGOname, ESide side ) where T : Component
    {
        // Empty falls back to Order, so a side prefix is always applied.
        if (side == ESide.Empty)
            side = ESide.Order;
        
        // The side's enum name is prefixed, so side Chaos and name "Panel" look up "ChaosPanel".
        GameObject go = GameObject.Find(side + strGOname);
        if (go == null)
            return null;
        
        T elements = (T)go.GetComponent<T>();
        if (elements == null)
            return null;
        
        return elements;
    }
    
    /// <summary>
    /// Null input returns at once. All textures, including the font textures, are set up before the
    /// fonts are loaded from them.
    /// </summary>
    public static void SetupTextures ( CommonElements elements )
	{
		if ( elements == null )
			return;

        elements.m_texPanelBackground.Setup ( 1.0f );
        elements.m_texTitleBackground.Setup ( 1.0f );
        elements.m_texContextHelp.Setup ( 1.0f );
		
		elements.m_texBtnX.Setup ( 0.66667f );
		
		FastTexture.SetupFastTextures ( elements.m_texBtnEmpty, 0.66667f );
		FastTexture.SetupFastTextures ( elements.m_texTutorials, 0.66667f );
		
		FastTexture.SetupFastTextures ( elements.m_texBtnEmptyDisabled, 0.66667f );
        FastTexture.SetupFastTextures ( elements.m_texCurrency, 1.0f );
		
        elements.m_texBtnGreat.Setup ( 0.66667f );
        elements.m_texBtnDifficulty.Setup ( 0.66667f );
        elements.m_texBtnFight.Setup ( 0.66667f );
        elements.m_texBtnGiveUp.Setup ( 0.66667f );
        elements.m_texBtnNext.Setup ( 0.66667f );
        elements.m_texBtnSurrender.Setup ( 0.66667f );
		elements.m_texBtnFacebookLogin.Setup ( 0.66667f );
		elements.m_texBtnTwitterLogin.Setup ( 0.66667f );
        
        elements.m_texNameBg.Setup ( 0.66667f );
        elements.m_texTitleBg.Setup ( 0.66667f );
        
        elements.m_texEndInVictory.Setup ( 1.0f );
        elements.m_texEndInDefeat.Setup ( 1.0f );
        
        elements.m_texBtnOrder.Setup ( 1.0f );
        elements.m_texBtnChaos.Setup ( 1.0f );
        
        elements.m_texFontResources.Setup ( 1.0f );
        
        elements.m_texFontMain.Setup ( 1.0f );
        elements.m_texFontMainRU.Setup ( 1.0f );
        elements.m_texFontMainEU.Setup ( 1.0f );
        elements.m_texFontMainCurrency.Setup ( 1.0f );
        
        elements.m_texFontSmall.Setup ( 1.0f );
        elements.m_texFontSmallRU.Setup ( 1.0f );
        elements.m_texFontSmallEU.Setup ( 1.0f );
        elements.m_texFontSmallCurrency.Setup ( 1.0f );
        
        // Each font is built only once; later calls keep the existing AngelFont instances.
        if ( elements.FontResources == null )
        {
            elements.FontResources = new AngelFont();
            elements.FontResources.Load ( elements.m_fontResourcesAsset, elements.m_texFontResources );
        }
        
        if ( elements.FontMain == null )
        {
            elements.FontMain = new AngelFont();
            // The base set is loaded first. Each LoadWithOffset then adds a further glyph set into
            // the same font, passing the base texture along with the set's own texture.
            elements.FontMain.Load ( elements.m_fontMainAsset, elements.m_texFontMain );
            elements.FontMain.LoadWithOffset ( elements.m_fontMainAssetRU, elements.m_texFontMain, elements.m_texFontMainRU );
            elements.FontMain.LoadWithOffset ( elements.m_fontMainAssetEU, elements.m_texFontMain, elements.m_texFontMainEU );
            elements.FontMain.LoadWithOffset ( elements.m_fontMainAssetCurrency, elements.m_texFontMain, elements.m_texFontMainCurrency );
        }
        
        if ( elements.FontSmall == null )
        {
            elements.FontSmall = new AngelFont();
            elements.FontSmall.Load ( elements.m_fontSmallAsset, elements.m_texFontSmall );
            elements.FontSmall.LoadWithOffset ( elements.m_fontSmallAssetRU, elements.m_texFontSmall, elements.m_texFontSmallRU );
            elements.FontSmall.LoadWithOffset ( elements.m_fontSmallAssetEU, elements.m_texFontSmall, elements.m_texFontSmallEU );
            elements.FontSmall.LoadWithOffset ( elements.m_fontSmallAssetCurrency, elements.m_texFontSmall, elements.m_texFontSmallCurrency );
        }
	}
    
    public static void SetupTextures ( LoginPanelElements elements )
    {
		if ( elements == null )
			return;
		
        elements.m_texConnectedFacebook.Setup ( 0.66667f );
        elements.m_texConnectedTwitter.Setup ( 0.66667f );
        elements.m_texDiamond.Setup ( 0.66667f );
        elements.m_texLoginFacebook.Setup ( 0.66667f );
        elements.m_texLoginTwitter.Setup ( 0.66667f );
        elements.m_texPic.Setup ( 0.66667f );
        elements.m_texShield.Setup ( 0.66667f );
        elements.m_texSmile.Setup ( 0.66667f );
    }
	
	public static void SetupTextures ( FirstPayElements elements )
    {
        if ( elements == null )
			return;
		
		FastTexture.SetupFastTextures ( elements.m_texPanelTextures, 0.66667f );
		elements.m_texPanelCloseTexture.Setup ( 0.66667f );
    }
    
    public static void SetupTextures ( DailyRewardPanelElements elements )
    {
        if ( elements == null )
            return;
        
        FastTexture.SetupFastTextures ( elements.m_texDayMarkers, 0.66667f );
        elements.m_texRewardGirl.Setup ( 0.66667f );
    }
	
	/// <summary>
	/// Unlike the other overloads this one has no null check, so the caller must pass an existing
	/// component.
	/// </summary>
	public static void SetupTextures ( AchievementsElements elements )
	{
		FastTexture.SetupFastTextures ( elements.m_texGroups, 0.66667f );

		elements.m_texEmpty.Setup( 0.66667f );
		elements.m_texProgress.Setup( 0.66667f );
		elements.m_texFlag.Setup( 0.66667f );
	}
    
    public static void SetupTextures ( ShopElements elements )
    {
        if ( elements == null )
            return;

        FastTexture.SetupFastTextures ( elements.m_texBigUpgradeIcons, 1.0f );
        FastTexture.SetupFastTextures ( elements.m_texShopItemPics, 1.0f );
        FastTexture.SetupFastTextures ( elements.m_texShopTextures, 0.66667f );
        // Entry 9 gets its own multiplier after the whole array was set up at 0.66667, so that
        // value is the last one applied; the array needs at least ten entries.
        elements.m_texShopTextures[9].SetSizeMult(0.8f);
        FastTexture.SetupFastTextures ( elements.m_texSmallUpgradeIcons, 0.66667f );
    }
    
    public static void SetupTextures ( MissionsPanelElements elements )
    {
        if ( elements == null )
            return;

        FastTexture.SetupFastTextures ( elements.m_texMissionsPanelPics, 0.66667f );
        FastTexture.SetupFastTextures ( elements.m_texMissionProgressPics, 0.66667f );
    }
    
    public static void SetupTextures ( SharedPanelsElements elements )
    {
        if ( elements == null )
            return;

        FastTexture.SetupFastTextures ( elements.m_texBattleResourcesPics, 0.66667f );
        FastTexture.SetupFastTextures ( elements.m_texCurrencyBarPics, 0.66667f );
        FastTexture.SetupFastTextures ( elements.m_texPowerupPics, 0.66667f );
        FastTexture.SetupFastTextures ( elements.m_texPowerupsPanelPics, 0.66667f );
		FastTexture.SetupFastTextures ( elements.m_texPurchasePanelPics, 1.0f );
		// Entry 3 is given 0.66667 after the array-wide 1.0 setup, so the array needs at least
		// four entries.
		elements.m_texPurchasePanelPics[3].SetSizeMult(0.66667f);
        FastTexture.SetupFastTextures ( elements.m_texPurchasePanelItems, 0.66667f );
		elements.m_texGiftPic.Setup(0.66667f);
        FastTexture.SetupFastTextures ( elements.m_texPurchasePanelItems, 0.66667f );
		elements.m_texSpecialOfferTimerBox.Setup(1.0f);
    }
    
    public static void SetupTextures ( MarketplaceElements elements )
    {
        if ( elements == null )
            return;

		FastTexture.SetupFastTextures ( elements.m_texAllMarketplaceItems, 0.66667f );
		FastTexture.SetupFastTextures ( elements.m_texAllMarketplacePriceTags, 0.66667f );

		elements.m_texMarketplaceItemLocked.Setup(0.66667f);
		elements.m_texMarketplacePanel.Setup ( 1.0f );
    }
    
    /// <summary>
    /// m_tex2DTutorialHighlights are plain Texture2D and are not touched here.
    /// </summary>
    public static void SetupTextures ( TutorialElements elements )
    {
        if ( elements == null )
            return;
        
        FastTexture.SetupFastTextures ( elements.m_texNarrators, 0.66667f );
        FastTexture.SetupFastTextures ( elements.m_texTextBoxes, 1.0f );

        elements.m_texHandFloating.Setup ( 0.66667f );
        elements.m_texHandTouching.Setup ( 0.66667f );
        elements.m_texOrderArrow.Setup ( 0.66667f );
        elements.m_texSkip.Setup ( 0.66667f );
        elements.m_texFastFwd.Setup ( 0.66667f );
    }
}
