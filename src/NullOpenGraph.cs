/// <summary>
/// Implements IOpenGraph with members that ignore their arguments and return at once, so code
/// holding an IOpenGraph can call it with no posting taking place.
/// </summary>
public class NullOpenGraph : IOpenGraph
{
    public NullOpenGraph() {}

    public void SendMessage(OpenGraphMessage message)
    {}

    public void PostFavouriteSpell(EMarketplaceItem eItem, int nUseCount, SharedState sharedState)
    {}

    public void PostRecruitedWarriors(EMarketplaceItem eItem, int nRecruitCount, SharedState sharedState)
    {}

    public void PostConstructedBuildings(EMarketplaceItem eItem, int nBuildCount, SharedState sharedState)
    {}

    public void PostUnlockedItem(EMarketplaceItem eItem, SharedState sharedState)
    {}

    public void PostUpgradedItems(OpenGraphItemUpgrade itemUpgrade, SharedState sharedState)
    {}

    public void PostCollectedStars(int nCollectedStars, SharedState sharedState)
    {}
}
