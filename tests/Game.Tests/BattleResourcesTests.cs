using Xunit;

/// <summary>
/// A battle's resources as Battle keeps them: start values from the map's settings, then every
/// production cycle of a building (LevelObjSoul.ProduceResource) adds its amount up to the cap.
/// </summary>
public class BattleResourcesTests
{
	[Fact]
	public void ProductionAddsEachCycleUntilTheCapThenNothing()
	{
		BattleResources resources = new BattleResources();
		resources.SetResource(EBattleResource.OrderFood, 100);
		int nMax = BattleResources.GetMaxLimit(EBattleResource.OrderFood);
		const int nPerCycle = 37;

		int nCycles = 0;
		int nAdded;
		while ((nAdded = resources.IncrementTowardsMax(EBattleResource.OrderFood, nPerCycle)) == nPerCycle)
		{
			nCycles++;
			Assert.Equal(100 + nCycles * nPerCycle, resources.GetResource(EBattleResource.OrderFood));
		}
		// The last cycle adds only what fits; from then on nothing.
		Assert.Equal(nMax - 100 - nCycles * nPerCycle, nAdded);
		Assert.InRange(nAdded, 0, nPerCycle - 1);
		Assert.Equal(nMax, resources.GetResource(EBattleResource.OrderFood));
		Assert.Equal(0, resources.IncrementTowardsMax(EBattleResource.OrderFood, nPerCycle));
		Assert.Equal(nMax, resources.GetResource(EBattleResource.OrderFood));

		// Only what was produced counts as acquired, not the start value, and not the food of the other side.
		Assert.Equal(nMax - 100, resources.GetTotalAcquiredFood(ESide.Order));
		Assert.Equal(0, resources.GetTotalAcquiredFood(ESide.Chaos));
		Assert.Equal(0, resources.GetResource(EBattleResource.ChaosFood));

		// Spending makes room under the cap again; a price above what is there is not paid at all.
		Assert.True(resources.Pay(EBattleResource.OrderFood, 50));
		Assert.False(resources.Pay(EBattleResource.OrderFood, nMax));
		Assert.Equal(nMax - 50, resources.GetResource(EBattleResource.OrderFood));
		Assert.Equal(nPerCycle, resources.IncrementTowardsMax(EBattleResource.OrderFood, nPerCycle));
		Assert.Equal(nMax - 50 + nPerCycle, resources.GetResource(EBattleResource.OrderFood));
	}

	[Fact]
	public void FaithAndRageGrowToTheDivineCapFoodToTheProductionCap()
	{
		BattleResources resources = new BattleResources();
		int nDivineMax = BattleResources.GetMaxLimit(EBattleResource.Faith);
		int nProductionMax = BattleResources.GetMaxLimit(EBattleResource.ChaosFood);
		Assert.Equal(nDivineMax, BattleResources.GetMaxLimit(EBattleResource.Rage));
		Assert.Equal(nProductionMax, BattleResources.GetMaxLimit(EBattleResource.OrderFood));

		foreach (EBattleResource eResource in new[] { EBattleResource.Faith, EBattleResource.Rage, EBattleResource.ChaosFood })
		{
			int nMax = BattleResources.GetMaxLimit(eResource);
			int nTotal = 0;
			for (int nCycle = 0; nCycle < nMax; nCycle++)
			{
				nTotal += resources.IncrementTowardsMax(eResource, 5);
			}
			Assert.Equal(nMax, resources.GetResource(eResource));
			Assert.Equal(nMax, nTotal);
		}
		Assert.Equal(nDivineMax, resources.GetTotalAcquiredMana(ESide.Order));
		Assert.Equal(nDivineMax, resources.GetTotalAcquiredMana(ESide.Chaos));
		Assert.Equal(nProductionMax, resources.GetTotalAcquiredFood(ESide.Chaos));
		Assert.Equal(0, resources.GetResource(EBattleResource.OrderFood));
	}
}
