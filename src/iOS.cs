/*
 * Reports iPad detection as always false, whatever the device.
 */
using UnityEngine;

public class iOS
{
	public static bool IsiPad()
	{
		return false;
	}
}
