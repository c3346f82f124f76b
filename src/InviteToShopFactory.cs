
/// <summary>
/// Decides whether the shop button should get a "tap here" hint, and builds it. The hint is made
/// only for the Order side, only after more than one won Order map, only while the first-time shop
/// flag is still set, and only while no upgradable item has any upgrade yet.
/// </summary>
public class InviteToShopFactory
{
    public InviteToShopFactory()
    {
    }

    /// <summary>
    /// Returns false as soon as any item that is an UpgradableItemData reports a nonzero upgrade
    /// total. Items of other types are ignored, and an empty list gives true.
    /// </summary>
    protected static bool NoUpgradesInShop(SharedState shatedState)
    {
        foreach (ItemData itemData in shatedState.ItemManager.ItemsData)
        {
            UpgradableItemData upgradableItemData = itemData as UpgradableItemData;
            if (upgradableItemData != null && upgradableItemData.GetTotalUpgradesCount() != 0)
                return false;
        }
        return true;
    }

    public static TapHereMessage CreateTapHereMessageIfNeeded(Stage stage, SharedState shatedState, FastTexture texTapHere, AngelFont fontSmall, int nDepth)
    {
        // Stays null unless a text was chosen, so callers get null when no hint is needed.
        TapHereMessage tapHereMessage = null;
        string strText = null;

        // 1st priority - way of the warrior:
        if (shatedState.Side == ESide.Order &&
            shatedState.WonOrderMaps > 1 &&
            shatedState.ShowClickOnShopFirstTime &&
            NoUpgradesInShop(shatedState))
        {
            strText = shatedState.Texts.GetText("TapOnShop");
        }

        // Create the click here message:
        if (strText != null)
        {
            tapHereMessage = new TapHereMessage(stage, texTapHere, fontSmall, strText, nDepth);
            tapHereMessage.FlipBubbleVerticaly();
            tapHereMessage.ShowNextTo(new FixedVector2(55 * Stage.FixNoStretch, 175 * Stage.FixNoStretch));
            tapHereMessage.UpdateBasic(0);
        }

        return tapHereMessage;
    }
}
