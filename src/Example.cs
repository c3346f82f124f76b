/*
 * Starts analytics with app key and channel, enables logging, begins a level.
 */
using UnityEngine;

public class Example : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
		Umeng.Analytics.StartWithAppKeyAndChannelId("app key", "App Store");
	    Umeng.Analytics.SetLogEnabled(true);
        Umeng.GA.StartLevel("your level name");
	}
}
