/*
 * Holds static entry points the game calls for platform and service events. Network reachability
 * is the one value with state: it is cached and re-queried at most every three seconds.
 * CallFn_onSetPlayerLevel remembers the last level it received. Most other entry points have empty
 * bodies or return fixed values such as empty strings or false.
 */
using System;
using UnityEngine;


public class Wrappers
{
	private static NetworkReachability gReachability;
	/// <summary>
	/// Starting far below zero makes the first call always query; at startup time 0, 0 − (−100) =
	/// 100 &gt; 3.
	/// </summary>
	private static float gLastCheckedReachability = -100f;

	public Wrappers()
	{
	}

	public static NetworkReachability GetReachability()
	{
		// Re-queries only after more than three seconds of real time: checked at 10.0, a call at
		// 12.5 returns the cached value and a call at 13.1 refreshes it.
		if (Time.realtimeSinceStartup - Wrappers.gLastCheckedReachability > 3f)
		{
			Wrappers.gReachability = Application.internetReachability;
			Wrappers.gLastCheckedReachability = Time.realtimeSinceStartup;
		}
		return Wrappers.gReachability;
	}

	protected static bool m_bPushedWereEnabled;
	protected static int nPreviousLevel = -1;

	public static void CallFn_onShowToast(string strToast)
	{
	}

	public static void CallFn_onShowInsightCenter()
	{
	}

	public static void CallFn_onSetSupportID(string strAccountName)
	{
	}

	public static void CallFn_onSetPlayerLevel(int nNewLevel)
	{
		// Repeating the current level returns early. Because the stored level starts at −1, the
		// first call with any non-negative level is recorded.
		if (nPreviousLevel == nNewLevel)
			return;

		nPreviousLevel = nNewLevel;
	}

	public static void CallFn_onEffectivePlaying()
	{
	}

	public static void CallFn_onNewMapCompleted(int nMapCompleted)
	{
	}

	public static void CallFn_sendOfferWallOffersRequest(int nMapCompleted)
	{
	}

	public static string CallFn_getDefaultLocale()
	{
		return String.Empty;
	}

	public static void CallFn_onNewMapCompleteFacebookPost()
	{
	}

	public static void CallFn_onLogGameEvent(string e)
	{
	}

	public static void CallFn_onNewMapCompleteTwitterPost()
	{
	}

	public static void CallFn_onFacebookConnected()
	{
	}

	public static void CallFn_onTwitterConnected()
	{
	}

	public static void CallFn_onScreenshotPostToFacebook()
	{
	}

	static void ScheduleLocalNotification(int secondsFromNow, string message)
	{
	}

	public static void CallFn_onShowNotification(Game game, int nSecondsTillSpellsRecharge)
	{
		// get texts
		Texts texts = game.SharedState.Texts;
		// Reads the localized strings through game.SharedState.Texts, so game must be non-null or
		// this line throws NullReferenceException.
		string message1 = texts.GetText("BattleTowers");
		string message2 = texts.GetText("AllSpellsAreReady");
		string message3 = texts.GetText("AllSpellsAreReadyLong");
		string message4 = texts.GetText("NewDailyRewardAvailable");
		string message5 = texts.GetText("NewDailyRewardAvailableLong");
		string message6 = texts.GetText("WeNeedYourCommand");
		string message7 = texts.GetText("WeNeedYourCommandLong");
		string message8 = texts.GetText("WeNeedYourHelp");
		string message9 = texts.GetText("WeNeedYourHelpLong");
		string message = "]![";
	}

	public static void CallFn_onSessionStop()
	{
	}

	public static void CallFn_onNotificationsEnabled()
	{
	}

	public static void CallFn_onNotificationsDisabled()
	{
	}

	public static void CallFn_onInsightCenterPushesEnabled(bool bNewEnabledState)
	{
	}

	public static void CallFn_onPageView(string strPageName)
	{
	}

	public static void CallFn_RegisterForRemoteNotifications()
	{
	}

	public static void CallFn_onGameQuit()
	{
	}

	public static void CallFn_onTutorialPassed()
	{
	}

	public static void CallFn_onRealPayment(string strOrderID, FixedPoint fDollars, int nPurchasedCurrencyCount, bool bDiamonds)
	{
	}

	public static void CallFn_onSpendingGameCurrency(int nAmount, bool bDiamonds)
	{
	}

	public static void CallFn_onEarningGameCurrency(int nAmount, bool bDiamonds)
	{
	}

	public static String CallFn_getPendingOfferWallReward()
	{
		return String.Empty;
	}

	public static bool IsSandbox()
	{
		return false;
	}

	public static String GetWifiMacAddress()
	{
		return String.Empty;
	}
}
