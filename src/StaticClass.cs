/*
 * Holds a shared format string that shows a frames-per-second value to two decimals.
 */
using UnityEngine;

public static class StaticClass{

	public static string m_strFPSFormat = "FPS: {0:0.00}";
}
