/*
 * Checks the Texts lookup: key=value lines read from the game's own text asset or from a small
 * TextAsset built in the test, the key itself given back when it is missing, and the [G] and [D]
 * markers turned into their icon characters.
 */
using UnityEngine;
using Xunit;

public class TextsTests
{
	[Fact]
	public void TextsAreReadFromTheDataFileByKey()
	{
		// The asset that Game.SlowlyBuildAllTexts loads.
		Texts texts = new Texts(Global.Helper.GetTextAsset("Texts/Texts"));

		Assert.Equal("Order", texts.GetText("Order"));
		Assert.Equal("Focus fire! Attack one enemy at a time.", texts.GetText("Focus fire"));
		Assert.Equal("Day 3", string.Format(texts.GetText("DayNumber"), 3));
		Assert.Equal(" side", texts.GetText("SideText"));
	}

	[Fact]
	public void AMissingKeyGivesTheKeyBack()
	{
		Texts texts = new Texts(new TextAsset("Known=Here\n"));

		Assert.Equal("Here", texts.GetText("Known"));
		Assert.Equal("NoSuchKey", texts.GetText("NoSuchKey"));
		// A second ask for the same missing key gives the same answer.
		Assert.Equal("NoSuchKey", texts.GetText("NoSuchKey"));
	}

	[Fact]
	public void CurrencyMarkersBecomeIconCharactersAndSpecialTextsKeepLineBreaks()
	{
		Texts texts = new Texts(new TextAsset("Price=[G]10 or [D]1\r\nInfo=First\\nSecond [D]\r\n"));

		Assert.Equal(Texts.GoldCharacter + "10 or " + Texts.DiamondCharacter + "1", texts.GetText("Price"));
		// GetSpecialText turns the written backslash-n into a line break but, unlike GetText,
		// leaves the [D] marker as it stands.
		Assert.Equal("First\nSecond [D]", texts.GetSpecialText("Info"));
		Assert.Equal(Texts.DiamondCharacter + "5 *Play*", Texts.FormatAndReplaceSpecialCharacters("[D]{0} *Play*", (object)5));
		Assert.Equal(Texts.DiamondCharacter + " ", Texts.ReplaceSpecialCharacters("[D] "));
		Assert.True(Texts.IsGoldOrDiamondSpecialCharacter(Texts.GoldCharacter));
		Assert.True(Texts.IsGoldOrDiamondSpecialCharacter(Texts.DiamondCharacter));
		Assert.False(Texts.IsGoldOrDiamondSpecialCharacter('G'));
	}
}
