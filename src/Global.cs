using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>
/// Shared helpers of the game: logging, string and save-game encoding (Helper), fixed-point maths
/// (Math) and the random source that multiplayer peers share (NetRandom). The constants are in
/// Global.Consts.
/// </summary>
public static partial class Global
{
	public static void Log(string strMessage)
	{
		Debug.Log(strMessage);
	}

	/// <summary>
	/// Writes the context, then the exception's type, message and stack trace.
	/// </summary>
	public static void LogExceptionInfo(Exception e, string strContext)
	{
		Debug.Log(strContext + ": " + e.GetType().FullName + ": " + e.Message + "\n" + e.StackTrace);
	}

	public static partial class Helper
	{
		/// <summary>
		/// Every character becomes four hex digits of its UTF-16 code, so "12" gives "00310032"; any
		/// text, the save game's field marker included, goes through as plain digits.
		/// </summary>
		public static string ConvertStringToHex(string strText)
		{
			StringBuilder sb = new StringBuilder(strText.Length * 4);
			foreach (char c in strText)
			{
				sb.Append(((int)c).ToString("X4", CultureInfo.InvariantCulture));
			}
			return sb.ToString();
		}

		/// <summary>
		/// The reverse of ConvertStringToHex. Hex that is not in groups of four digits throws a
		/// FormatException, which the save game's loaders catch to fall back to their defaults.
		/// </summary>
		public static string ConvertHexToString(string strHex)
		{
			if (strHex.Length % 4 != 0)
			{
				throw new FormatException("Hex text must hold four digits per character: " + strHex);
			}

			StringBuilder sb = new StringBuilder(strHex.Length / 4);
			for (int i = 0; i < strHex.Length; i += 4)
			{
				sb.Append((char)ushort.Parse(strHex.Substring(i, 4), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture));
			}
			return sb.ToString();
		}

		/// <summary>
		/// Lower-case hex of the MD5 of the text's UTF-8 bytes.
		/// </summary>
		public static string GetMd5Sum(string strText)
		{
			byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(strText));
			StringBuilder sb = new StringBuilder(hash.Length * 2);
			foreach (byte b in hash)
			{
				sb.Append(b.ToString("x2", CultureInfo.InvariantCulture));
			}
			return sb.ToString();
		}

		/// <summary>
		/// Appends "=" and the MD5 of the text, the same form as the save game's lists use.
		/// </summary>
		public static string AddChecksumToString(string strText)
		{
			return strText + "=" + GetMd5Sum(strText);
		}

		/// <summary>
		/// Splits "data=md5" at its last "=". Gives true (failed) and empty data when there is no
		/// checksum or it does not match; otherwise false with the data without its checksum.
		/// </summary>
		public static bool FailedChecksumCheck(string strText, out string strData)
		{
			strData = string.Empty;
			if (strText == null)
			{
				return true;
			}

			int nSeparator = strText.LastIndexOf('=');
			if (nSeparator < 0)
			{
				return true;
			}

			string strBody = strText.Substring(0, nSeparator);
			if (strText.Substring(nSeparator + 1) != GetMd5Sum(strBody))
			{
				return true;
			}

			strData = strBody;
			return false;
		}

		/// <summary>
		/// DateTime.ToBinary as decimal text, so the Kind survives the round trip.
		/// </summary>
		public static string DateTimeToBinaryString(DateTime dateTime)
		{
			return dateTime.ToBinary().ToString(CultureInfo.InvariantCulture);
		}

		public static DateTime BinaryStringToDateTime(string strBinary)
		{
			return DateTime.FromBinary(long.Parse(strBinary, CultureInfo.InvariantCulture));
		}

		public static TextAsset GetTextAsset(string strPath)
		{
			return Resources.Load(strPath, typeof(TextAsset)) as TextAsset;
		}

		/// <summary>
		/// Reads the asset's bytes as UTF-8 and splits them into fields at commas and line ends;
		/// quotes around a field are removed and a comma inside quotes belongs to the field. The line
		/// "\"$\",\"USD\"" gives "$" and "USD", and the text after the last line end gives a last,
		/// empty field.
		/// </summary>
		public static List<string> GetUTF8TextFields(TextAsset file)
		{
			string strText = Encoding.UTF8.GetString(file.bytes).TrimStart('\uFEFF');
			List<string> fields = new List<string>();
			StringBuilder sbField = new StringBuilder();
			bool bInQuotes = false;
			foreach (char c in strText)
			{
				if (c == '"')
				{
					bInQuotes = !bInQuotes;
				}
				else if (bInQuotes)
				{
					sbField.Append(c);
				}
				else if (c == ',' || c == '\n')
				{
					fields.Add(sbField.ToString());
					sbField.Length = 0;
				}
				else if (c != '\r')
				{
					sbField.Append(c);
				}
			}
			fields.Add(sbField.ToString());
			return fields;
		}

		/// <summary>
		/// The game's language from the system's user interface language; languages the game has
		/// no locale for give English.
		/// </summary>
		public static EGameLocale GetCurrentGameLocale()
		{
			switch (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName)
			{
				case "ru":
					return EGameLocale.RU;
				case "de":
					return EGameLocale.DE;
				case "fr":
					return EGameLocale.FR;
				case "it":
					return EGameLocale.IT;
				case "es":
					return EGameLocale.ES;
				default:
					return EGameLocale.EN;
			}
		}

		/// <summary>
		/// Puts a comma between each group of three digits in every run of four or more digits:
		/// "12000+1200" gives "12,000+1,200". Other characters are kept.
		/// </summary>
		public static string GetSeparatedNumbers(string strText)
		{
			StringBuilder sb = new StringBuilder(strText.Length + strText.Length / 3);
			int nRunStart = 0;
			while (nRunStart < strText.Length)
			{
				if (!char.IsDigit(strText[nRunStart]))
				{
					sb.Append(strText[nRunStart]);
					nRunStart++;
					continue;
				}

				int nRunEnd = nRunStart;
				while (nRunEnd < strText.Length && char.IsDigit(strText[nRunEnd]))
				{
					nRunEnd++;
				}

				for (int i = nRunStart; i < nRunEnd; i++)
				{
					int nDigitsLeft = nRunEnd - i;
					if (i > nRunStart && nDigitsLeft % 3 == 0)
					{
						sb.Append(',');
					}
					sb.Append(strText[i]);
				}
				nRunStart = nRunEnd;
			}
			return sb.ToString();
		}

		/// <summary>
		/// Minutes and two-digit seconds: 75 gives "1:15".
		/// </summary>
		public static string GetTimeInMinutes(int nSeconds)
		{
			return string.Format(CultureInfo.InvariantCulture, "{0}:{1:00}", nSeconds / 60, nSeconds % 60);
		}

		/// <summary>
		/// The first nMaxLength characters of the text, or the whole text if it is not longer.
		/// </summary>
		public static string Truncate(string strText, int nMaxLength)
		{
			if (strText == null || strText.Length <= nMaxLength)
			{
				return strText;
			}
			return strText.Substring(0, nMaxLength);
		}

		/// <summary>
		/// Exact comparison of the four channels, so even the smallest change counts.
		/// </summary>
		public static bool ColoursAreDifferent(Color colourA, Color colourB)
		{
			return colourA.r != colourB.r || colourA.g != colourB.g || colourA.b != colourB.b || colourA.a != colourB.a;
		}

		/// <summary>
		/// The number behind an enum value (or any integral value), whatever the enum's underlying
		/// type.
		/// </summary>
		public static long GetEnumIntegralValue(object value)
		{
			return Convert.ToInt64(value, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Swaps y and z, between the battle's Z-up space and Unity's Y-up space.
		/// </summary>
		public static void SwapYZ(ref FixedVector3 v)
		{
			FixedPoint fY = v.y;
			v.y = v.z;
			v.z = fY;
		}

		public static void SwapYZ(ref Vector3 v)
		{
			float fY = v.y;
			v.y = v.z;
			v.z = fY;
		}
	}

	/// <summary>
	/// Angles: headings are in radians as MathFixed's, rotations that go to a model are in degrees.
	/// The battle's (x, y) ground maps to Unity's (x, z), so a Unity rotation of A degrees about the
	/// up axis turns the model's forward axis (Unity +z, battle +y) to the ground direction
	/// (sin A, cos A).
	/// </summary>
	public static class Math
	{
		/// <summary>
		/// The clockwise heading of a ground direction in radians, -atan2(y, x): (1, 0) gives 0 and
		/// (0, 1) gives -PI/2. A model turned by (heading + PI/2) in degrees faces the direction.
		/// </summary>
		public static FixedPoint CalcHeading(FixedVector2 vDirection)
		{
			return -MathFixed.Atan2(vDirection.y, vDirection.x);
		}

		public static int ClampI(int nValue, int nMin, int nMax)
		{
			return System.Math.Min(System.Math.Max(nValue, nMin), nMax);
		}

		/// <summary>
		/// Darkens the colour: red, green and blue are scaled by fAlpha (clamped to 0..1), the
		/// colour's own alpha is kept.
		/// </summary>
		public static Color32 Dim(Color32 colour, FixedPoint fAlpha)
		{
			int nMult = MathFixed.Clamp01(fAlpha).m_nRawValue;
			return new Color32(
				(byte)((colour.r * nMult) >> FixedPoint.SHIFT_AMOUNT),
				(byte)((colour.g * nMult) >> FixedPoint.SHIFT_AMOUNT),
				(byte)((colour.b * nMult) >> FixedPoint.SHIFT_AMOUNT),
				colour.a);
		}

		/// <summary>
		/// The rotation in degrees about the up axis that turns a model at vFrom to face vTo, the
		/// same angle as (CalcHeading + PI/2) in degrees: a target straight along +y gives 0, along
		/// +x gives 90.
		/// </summary>
		public static FixedPoint FindRotationAroundZ(FixedVector3 vFrom, FixedVector3 vTo)
		{
			FixedVector3 vDelta = vTo - vFrom;
			return MathFixed.Atan2(vDelta.x, vDelta.y) * MathFixed.Rad2Deg;
		}

		/// <summary>
		/// The rotation in degrees about Unity's z axis that tips a model lying along Unity -x (the
		/// axis that a turn of FindRotationAroundZ + 90 brings onto the direction to vTo) up onto
		/// the climb from vFrom to vTo; a climbing path gives a negative angle.
		/// </summary>
		public static FixedPoint FindRotationVertical(FixedVector3 vFrom, FixedVector3 vTo)
		{
			FixedVector3 vDelta = vTo - vFrom;
			FixedPoint fHorizontal = new FixedVector2(vDelta.x, vDelta.y).Magnitude();
			return -MathFixed.Atan2(vDelta.z, fHorizontal) * MathFixed.Rad2Deg;
		}

		/// <summary>
		/// A hash that orders positions the same on every device: x and y to 1/16 of a unit, x
		/// first. Positions within 1000 units of the origin give values below 2^30, so the
		/// difference of two hashes does not overflow.
		/// </summary>
		public static int GetPositionXYHashCode(FixedVector3 vPosition)
		{
			int nX = vPosition.x.m_nRawValue >> (FixedPoint.SHIFT_AMOUNT - 4);
			int nY = vPosition.y.m_nRawValue >> (FixedPoint.SHIFT_AMOUNT - 4);
			return nX * 32768 + nY;
		}

		/// <summary>
		/// A cubic Bezier curve from a (t = 0) to d (t = 1) with b and c as its handles.
		/// </summary>
		public static FixedPoint GetSpline(FixedPoint a, FixedPoint b, FixedPoint c, FixedPoint d, FixedPoint t)
		{
			FixedPoint u = FixedPoint.One - t;
			return a * u * u * u + 3 * b * u * u * t + 3 * c * u * t * t + d * t * t * t;
		}

		public static float GetSpline(float a, float b, float c, float d, float t)
		{
			float u = 1f - t;
			return a * u * u * u + 3f * b * u * u * t + 3f * c * u * t * t + d * t * t * t;
		}

		/// <summary>
		/// Whole seconds since 1 January 1970 UTC.
		/// </summary>
		public static long GetUnixTimestamp()
		{
			return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		}

		/// <summary>
		/// True when vPos1 is strictly nearer to vTarget than vPos2 is. Squared distances are
		/// compared on the raw values, exactly and without overflow.
		/// </summary>
		public static bool IsPos1CloserToTargetPos(FixedVector3 vPos1, FixedVector3 vPos2, FixedVector3 vTarget)
		{
			return SqrDistanceRaw(vPos1.x, vTarget.x) + SqrDistanceRaw(vPos1.y, vTarget.y) + SqrDistanceRaw(vPos1.z, vTarget.z)
				< SqrDistanceRaw(vPos2.x, vTarget.x) + SqrDistanceRaw(vPos2.y, vTarget.y) + SqrDistanceRaw(vPos2.z, vTarget.z);
		}

		public static bool IsPos1CloserToTargetPos(FixedVector2 vPos1, FixedVector2 vPos2, FixedVector2 vTarget)
		{
			return SqrDistanceRaw(vPos1.x, vTarget.x) + SqrDistanceRaw(vPos1.y, vTarget.y)
				< SqrDistanceRaw(vPos2.x, vTarget.x) + SqrDistanceRaw(vPos2.y, vTarget.y);
		}

		private static long SqrDistanceRaw(FixedPoint fA, FixedPoint fB)
		{
			long lDelta = (long)fA.m_nRawValue - fB.m_nRawValue;
			return lDelta * lDelta;
		}

		/// <summary>
		/// Color.Lerp with a fixed-point amount, clamped to 0..1.
		/// </summary>
		public static Color Lerp(Color colourFrom, Color colourTo, FixedPoint fAmount)
		{
			return Color.Lerp(colourFrom, colourTo, MathFixed.Clamp01(fAmount).ToFloat());
		}

		/// <summary>
		/// Rounds x and y to whole units, the grid that level objects stand on; z is kept.
		/// </summary>
		public static FixedVector3 SnapGroundPos(FixedVector3 vPosition)
		{
			return new FixedVector3(RoundToWholeUnit(vPosition.x), RoundToWholeUnit(vPosition.y), vPosition.z);
		}

		private static FixedPoint RoundToWholeUnit(FixedPoint fValue)
		{
			int nWhole = (fValue.m_nRawValue + FixedPoint.ONE / 2) >> FixedPoint.SHIFT_AMOUNT;
			return new FixedPoint(nWhole);
		}
	}

	/// <summary>
	/// The random source of the battle's simulation. Both multiplayer peers draw from it in the same
	/// order, so it uses integer arithmetic only (a 32-bit xorshift) and gives the same sequence on
	/// every machine. It starts from a fixed seed when the program starts and Reset returns it
	/// there. The caller string only names the draw in the trace written when Consts.DetailedLogs
	/// is on.
	/// </summary>
	public static class NetRandom
	{
		private const uint START_SEED = 2463534242u;

		private static uint ms_nState = START_SEED;

		public static void Reset()
		{
			ms_nState = START_SEED;
		}

		/// <summary>
		/// A value from 0 (included) to 1 (excluded), in steps of 1/4096.
		/// </summary>
		public static FixedPoint GetValue(string strCaller)
		{
			FixedPoint fValue = NextValue();
			Trace(strCaller, "GetValue", fValue.ToString());
			return fValue;
		}

		/// <summary>
		/// An integer from nMin (included) to nMax (excluded); nMin when the range is empty.
		/// </summary>
		public static int Range(int nMin, int nMax, string strCaller)
		{
			int nValue = nMin;
			if (nMax > nMin)
			{
				uint nSpan = (uint)((long)nMax - nMin);
				nValue = (int)(nMin + (long)(((ulong)NextUInt() * nSpan) >> 32));
			}
			Trace(strCaller, "Range", nValue.ToString(CultureInfo.InvariantCulture));
			return nValue;
		}

		/// <summary>
		/// A value from fMin (included) towards fMax, in 4096 steps.
		/// </summary>
		public static FixedPoint Range(FixedPoint fMin, FixedPoint fMax, string strCaller)
		{
			FixedPoint fValue = fMin + (fMax - fMin) * NextValue();
			Trace(strCaller, "Range", fValue.ToString());
			return fValue;
		}

		/// <summary>
		/// A direction of length 1, evenly spread over the sphere: points are drawn in the cube
		/// around the origin until one falls inside the unit ball (and not too near its centre),
		/// then it is scaled to length 1.
		/// </summary>
		public static FixedVector3 GetVector3OnUnitSphere(string strCaller)
		{
			long lOne = FixedPoint.ONE;
			long lMinLength = FixedPoint.ONE / 16;
			while (true)
			{
				long lX = (int)(NextUInt() >> 19) - FixedPoint.ONE;
				long lY = (int)(NextUInt() >> 19) - FixedPoint.ONE;
				long lZ = (int)(NextUInt() >> 19) - FixedPoint.ONE;
				long lSqrLength = lX * lX + lY * lY + lZ * lZ;
				if (lSqrLength > lOne * lOne || lSqrLength < lMinLength * lMinLength)
				{
					continue;
				}

				long lLength = IntegerSqrt(lSqrLength);
				FixedVector3 vDirection = new FixedVector3(
					new FixedPoint((int)((lX << FixedPoint.SHIFT_AMOUNT) / lLength), true),
					new FixedPoint((int)((lY << FixedPoint.SHIFT_AMOUNT) / lLength), true),
					new FixedPoint((int)((lZ << FixedPoint.SHIFT_AMOUNT) / lLength), true));
				Trace(strCaller, "GetVector3OnUnitSphere", vDirection.ToString());
				return vDirection;
			}
		}

		private static uint NextUInt()
		{
			uint n = ms_nState;
			n ^= n << 13;
			n ^= n >> 17;
			n ^= n << 5;
			ms_nState = n;
			return n;
		}

		private static FixedPoint NextValue()
		{
			return new FixedPoint((int)(NextUInt() >> (32 - FixedPoint.SHIFT_AMOUNT)), true);
		}

		/// <summary>
		/// The largest integer whose square does not exceed lValue (lValue at least 0).
		/// </summary>
		private static long IntegerSqrt(long lValue)
		{
			long lResult = 0;
			long lBit = 1L << 62;
			while (lBit > lValue)
			{
				lBit >>= 2;
			}
			while (lBit != 0)
			{
				if (lValue >= lResult + lBit)
				{
					lValue -= lResult + lBit;
					lResult = (lResult >> 1) + lBit;
				}
				else
				{
					lResult >>= 1;
				}
				lBit >>= 2;
			}
			return lResult;
		}

		private static void Trace(string strCaller, string strDraw, string strValue)
		{
			if (Consts.DetailedLogs)
			{
				Log("NetRandom." + strDraw + " = " + strValue + " for " + strCaller);
			}
		}
	}
}
