/// <summary>
/// None is zero, followed by four campaign-map panel identifiers.
/// </summary>
public enum ECampaignMapPanels
{
    None,
    BattleDescriptionPanel,
    PowerupPanel,
    PurchasePanel,
    HonoursPanel,
}
