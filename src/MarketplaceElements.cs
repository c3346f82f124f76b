/*
 * Holds inspector-filled textures and sounds for individual menu panels, one MonoBehaviour type
 * per panel. Each is a component type that ElementsManager.GetElements can find by GameObject
 * name, and the matching SetupTextures overload prepares its FastTexture fields.
 */
using UnityEngine;

public class FirstPayElements : MonoBehaviour
{
	/// <summary>
	/// Set up as one array at 0.66667, with the close texture set up separately at the same
	/// multiplier.
	/// </summary>
	public FastTexture[] m_texPanelTextures;
	public FastTexture m_texPanelCloseTexture;
}

public class LoginPanelElements : MonoBehaviour
{
    public FastTexture m_texLoginFacebook;
    public FastTexture m_texLoginTwitter;
    public FastTexture m_texConnectedFacebook;
    public FastTexture m_texConnectedTwitter;
    public FastTexture m_texDiamond;
    public FastTexture m_texShield;
    public FastTexture m_texSmile;
    public FastTexture m_texPic;
}

public class MarketplaceElements : MonoBehaviour
{
    public FastTexture m_texMarketplacePanel;
    public FastTexture m_texMarketplaceItemLocked;
    public FastTexture[] m_texAllMarketplaceItems;
    public FastTexture[] m_texAllMarketplacePriceTags;
}

public class MissionsPanelElements : MonoBehaviour
{
    public FastTexture[] m_texMissionsPanelPics;
    public FastTexture[] m_texMissionProgressPics;
}

public class SharedPanelsElements : MonoBehaviour
{
    public enum ECurrencyBarsPic { ShopButtonHighlight = 3, Tripple = 6, IconStar = 7 }
	/// <summary>
	/// The audio clips are not touched by SetupTextures, which only prepares the texture fields.
	/// </summary>
	public AudioClip m_sndUnlock;
	public AudioClip m_sndUpgrade;
	public AudioClip m_sndGoldReward;
	
    public FastTexture[] m_texCurrencyBarPics;
    
    public FastTexture[] m_texPowerupPics;
    public FastTexture[] m_texPowerupsPanelPics;

    public FastTexture[] m_texBattleResourcesPics;
    
    public FastTexture[] m_texPurchasePanelPics;
    public FastTexture m_texSpecialOfferTimerBox;
    public FastTexture m_texGiftPic;
    public FastTexture[] m_texPurchasePanelItems;
}

public class ShopElements : MonoBehaviour
{
    public enum EShopTexIndex { ButtonSeperator = 17 }
    public FastTexture[] m_texShopTextures;
    public FastTexture[] m_texSmallUpgradeIcons;
    public FastTexture[] m_texBigUpgradeIcons;
    public FastTexture[] m_texShopItemPics;
}

public class TutorialElements : MonoBehaviour
{
    public FastTexture m_texHandFloating;
    public FastTexture m_texHandTouching;
    public FastTexture[] m_texNarrators;
    public FastTexture[] m_texTextBoxes;
    public FastTexture m_texOrderArrow;
    public FastTexture m_texSkip;
    public FastTexture m_texFastFwd;
    
    /// <summary>
    /// Plain Texture2D entries; SetupTextures(TutorialElements) leaves them as they are.
    /// </summary>
    public Texture2D[] m_tex2DTutorialHighlights;
}
