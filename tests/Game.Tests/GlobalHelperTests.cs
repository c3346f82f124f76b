/*
 * Tests of Global.Helper's hex encoding and checksum and of Global.NetRandom. Hex encoding must
 * round-trip any text, including the "]![" separator and non-Latin letters, and must reject
 * malformed input. The checksum appends "=" and an MD5 of the data, and the check refuses altered
 * or unsigned text. NetRandom must repeat its sequence after Reset and keep each kind of draw
 * within its range.
 */
using System;
using System.Collections.Generic;
using Xunit;

public class GlobalHelperTests
{
	[Fact]
	public void HexEncodingRoundTripsAnyText()
	{
		// Each character becomes four hex digits of its UTF-16 code: "1" gives 0031 and "2" gives
		// 0032.
		Assert.Equal("00310032", Global.Helper.ConvertStringToHex("12"));
		Assert.Equal(-1234567, Int32.Parse(Global.Helper.ConvertHexToString(Global.Helper.ConvertStringToHex("-1234567"))));
		Assert.Equal(long.MaxValue, Convert.ToInt64(Global.Helper.ConvertHexToString(Global.Helper.ConvertStringToHex(long.MaxValue.ToString()))));

		string strText = "Tag]![Zürich, Москва";
		Assert.Equal(strText, Global.Helper.ConvertHexToString(Global.Helper.ConvertStringToHex(strText)));
		// The encoded text never contains "]![", so encoded values can sit between separators, as
		// the checksum test below builds them.
		Assert.DoesNotContain("]![", Global.Helper.ConvertStringToHex(strText));

		// A length that is not a multiple of four, or a character that is not a hex digit, throws
		// FormatException.
		Assert.Throws<FormatException>(() => Global.Helper.ConvertHexToString("003"));
		Assert.Throws<FormatException>(() => Global.Helper.ConvertHexToString("00zz"));
	}

	[Fact]
	public void ChecksumAcceptsItsOwnDataAndRefusesChanges()
	{
		string strData = "Gold]![" + Global.Helper.ConvertStringToHex("500") + "]![Side]![" + Global.Helper.ConvertStringToHex("1");
		// The saved form is the data, then "=", then the MD5 sum of the data.
		string strSaved = Global.Helper.AddChecksumToString(strData);
		Assert.Equal(strData + "=" + Global.Helper.GetMd5Sum(strData), strSaved);

		string strRead;
		// A matching sum returns false and gives back the data that stands before "=".
		Assert.False(Global.Helper.FailedChecksumCheck(strSaved, out strRead));
		Assert.Equal(strData, strRead);

		string strChanged = strSaved.Replace(Global.Helper.ConvertStringToHex("500"), Global.Helper.ConvertStringToHex("900"));
		// Changing the encoded 500 to 900 breaks the sum. Data with no sum at all, and an empty
		// string, fail the check too.
		Assert.True(Global.Helper.FailedChecksumCheck(strChanged, out strRead));
		Assert.True(Global.Helper.FailedChecksumCheck(strData, out strRead));
		Assert.True(Global.Helper.FailedChecksumCheck(string.Empty, out strRead));
	}

	[Fact]
	public void NetRandomRepeatsItsSequenceFromTheSameSeed()
	{
		// Reset restarts the sequence, so two runs of the same mixed draws must match value for
		// value.
		Global.NetRandom.Reset();
		List<string> first = DrawMixedSequence();
		Global.NetRandom.Reset();
		List<string> second = DrawMixedSequence();

		Assert.Equal(first, second);
		// More than half of the 200 recorded strings must differ, so a sequence that repeats only
		// because it is constant does not pass.
		Assert.True(new HashSet<string>(first).Count > first.Count / 2);
	}

	[Fact]
	public void NetRandomValuesStayInTheirRanges()
	{
		for (int i = 0; i < 1000; i++)
		{
			FixedPoint fValue = Global.NetRandom.GetValue("test");
			Assert.True(fValue >= FixedPoint.Zero && fValue < FixedPoint.One);

			// The upper bound is exclusive, so (-3, 4) yields -3 through 3. With equal bounds, as
			// below, the bound itself comes back.
			int nValue = Global.NetRandom.Range(-3, 4, "test");
			Assert.InRange(nValue, -3, 3);

			FixedPoint fLength = Global.NetRandom.GetVector3OnUnitSphere("test").Magnitude();
			// A length within 0.01 of one allows for fixed-point rounding.
			Assert.InRange(fLength.ToFloat(), 0.99f, 1.01f);
		}
		Assert.Equal(5, Global.NetRandom.Range(5, 5, "test"));
	}

	/// <summary>
	/// Fixed-point draws are recorded by their raw value, so the two sequences are compared
	/// exactly, with no float formatting in between.
	/// </summary>
	private static List<string> DrawMixedSequence()
	{
		List<string> values = new List<string>();
		for (int i = 0; i < 50; i++)
		{
			values.Add(Global.NetRandom.GetValue("test").m_nRawValue.ToString());
			values.Add(Global.NetRandom.Range(0, 1000, "test").ToString());
			values.Add(Global.NetRandom.Range(FixedPoint.Half, (FixedPoint)3, "test").m_nRawValue.ToString());
			FixedVector3 vDirection = Global.NetRandom.GetVector3OnUnitSphere("test");
			values.Add(vDirection.x.m_nRawValue + " " + vDirection.y.m_nRawValue + " " + vDirection.z.m_nRawValue);
		}
		return values;
	}
}
