using Xunit;

public class HelperTests
{
	[Fact]
	public void ASpellDroppedWhereItFindsNoWarriorsShowsItsTip()
	{
		Texts texts = new Texts(Global.Helper.GetTextAsset("Texts/Texts"));

		// The tips that BattleInput shows for a spell without targets, Reanimate's and the others'.
		Assert.Equal(texts.GetText("UseOnDeadWarriors"), new Helper.HelperStrings(texts, ESide.Order, EHelper.TipReanimateSpellOnUnits).StrDescription);
		Assert.Equal(texts.GetText("UseOnLiveWarriors"), new Helper.HelperStrings(texts, ESide.Chaos, EHelper.TipDefensiveSpellOnUnits).StrDescription);
	}
}
