/*
 * Wraps game events and platform queries (sessions, notifications, offer walls, payments, social
 * posts, currency data, locale) in one method each. Every body here is empty or returns a default:
 * void calls do nothing, int queries return 0 and string queries return string.Empty. The Java
 * class handles start at IntPtr.Zero and the method ID fields at 0, and nothing in this class
 * assigns them, so no state changes between calls and call order does not matter.
 */
using System;

using UnityEngine;
using AmazonCommon;

public class AndroidWrappers
{
	/// <summary>
	/// Java class handles; they remain IntPtr.Zero because nothing in this class assigns them.
	/// </summary>
	IntPtr WrappersJavaClass = IntPtr.Zero;
	IntPtr ActivityJavaClass = IntPtr.Zero;
	
	/// <summary>
	/// Method ID slots, one per wrapper; all keep their initial 0.
	/// </summary>
	int fn_onGameStart = 0;
	int fn_onGameQuit = 0;
	int fn_onSessionStart = 0;
	int fn_onSessionStop = 0;
	int fn_onShowNotifications = 0;
	int fn_onNotificationsEnabled = 0;
	int fn_onNotificationsDisabled = 0;
	int fn_sendOfferWallOffersRequest = 0;
	int fn_getOfferWallOffersCount = 0;
	int fn_getOfferWallOfferData = 0;
	int fn_onLogGameEvent = 0;
	int fn_onPageView = 0;
	int fn_getDefaultLocale = 0;
	int fn_getGoogleAccountName = 0;
	int fn_getCurrencyCode = 0;
	int fn_onTutorialPassed = 0;
	int fn_onEffectivePlaying = 0;
	int fn_onNewMapCompleted = 0;
	int fn_getPendingOfferWallReward = 0;
	int fn_onOfferWallRewardReceived = 0;
	int fn_onDebugLog = 0;
	int fn_onFixFacebookState = 0;
	int fn_getWifiMacAddress = 0;
	int fn_getGaleryPictureFileFullPath = 0;
	int fn_onForceScanGaleryPicture = 0;
	int fn_onFacebookConnected = 0;
	int fn_onTwitterConnected = 0;
	int fn_onNewMapCompleteFacebookPost = 0;
	int fn_onNewMapCompleteTwitterPost = 0;
	int fn_onScreenshotPostToFacebook = 0;
	int fn_onTutorialProgress = 0;
	int fn_onRealPayment = 0;
	int fn_onEarningGameCurrency = 0;
	int fn_onSpendingGameCurrency = 0;
	int fn_onShowToast = 0;
	int fn_onShowInsightCenter = 0;
	int fn_onSetPlayerLevel = 0;
	int fn_onSetSupportID = 0;
	int fn_onInsightCenterPushesEnabled = 0;
	int fn_getCurrencyData_Code = 0;
	int fn_getCurrencyData_Symbol = 0;
	
	// Last Player Level - Compare against this variable, before sending a new level to the java side - and update the variable with new values...		
	protected int m_nLastPlayerLevel = -1;
	/// <summary>
	/// Starts empty; no method in this class reads or writes it.
	/// </summary>
	protected string m_strLastPlayerID = string.Empty;

	/// <summary>
	/// Ignores all three arguments and returns 0, the same value the method ID fields already hold.
	/// </summary>
	protected int JNI_GetMethodIDVerified(IntPtr cls_JavaClass, string strFunctionName, string strFunctionType)
    {
		return 0;
    }
	
	public void CallFn_onGameStart()
	{
	}

	public void CallFn_onGameQuit()
	{	
	}
	
	
	/// <summary>
	/// Activity Start / Stop functions
	/// </summary>
	public void CallFn_onSessionStart()
	{
	}
	
	public void CallFn_onSessionStop()
	{
	}

	/// <summary>
	/// Notifications
	/// </summary>
	public void CallFn_onShowNotification(int nSecondsTillSpellsRecharge, string strNotificationTexts)
	{
	}

	public void CallFn_onNotificationsEnabled()
	{
	}
	public void CallFn_onNotificationsDisabled()
	{
	}
	public void CallFn_onTutorialPassed()
	{
	}
	public void CallFn_onEffectivePlaying()
	{
	}
	public void CallFn_onNewMapCompleted(int nMapCompleted)
	{

	}
		
	public void CallFn_sendOfferWallOffersRequest(int nMapCompleted)
	{

	}

	/// <summary>
	/// Callers always get 0, so a loop from 0 to this count runs no iterations.
	/// </summary>
	public int CallFn_getOfferWallOffersCount()
	{
		return 0;
	}
	
	public void CallFn_onLogGameEvent(string strEvent)
	{
	}
	
	public void CallFn_onPageView(string strPageName)
	{

	}
	
	/// <summary>
	/// Callers receive an empty string and need their own fallback locale.
	/// </summary>
	public string CallFn_getDefaultLocale()
	{
		return string.Empty;
	}
	
	public string CallFn_getGoogleAccountName()
	{
		return string.Empty;
	}
	
	/// <summary>
	/// The currency symbol argument is not read; every symbol maps to string.Empty.
	/// </summary>
	public string CallFn_getCurrencyCode(string strCurrencySymbol)
	{
		return string.Empty;
	}
	
	/// <summary>
	/// The index is neither range-checked nor used; any value, even a negative one, returns
	/// string.Empty.
	/// </summary>
	public string CallFn_getCurrencyData_Code(int nIndex)
	{
		return string.Empty;
	}
	
	public string CallFn_getCurrencyData_Symbol(int nIndex)
	{
		return string.Empty;
	}
	
	/// <summary>
	/// The result does not depend on any reward having been received through
	/// CallFn_onOfferWallRewardReceived.
	/// </summary>
	public string CallFn_getPendingOfferWallReward()
	{
		return string.Empty;
	}
	
	public void CallFn_onOfferWallRewardReceived()
	{
	}
		
	public void CallFn_onDebugLog( string strMessage )
	{
	}
	
	public void CallFn_onFixFacebookState()
	{
	}
	
	public string CallFn_getWifiMacAddress()
	{
		return string.Empty;
	}
	
	public string CallFn_getGaleryPictureFileFullPath( string strGaleryName, string strFileName )
	{
		return string.Empty;
	}
	
	public void CallFn_onForceScanGaleryPicture( string strPictureFileFullPath )
	{

	}
	
	public void CallFn_onFacebookConnected()
	{
	}
	
	public void CallFn_onTwitterConnected()
	{
	}
	
	public void CallFn_onNewMapCompleteTwitterPost()
	{
	}

	public void CallFn_onNewMapCompleteFacebookPost()
	{
	}

	public void CallFn_onScreenshotPostToFacebook()
	{
	}

	public void CallFn_onTutorialProgress( int nStep, int nTotalSteps, bool bDone, bool bSkip )
	{

	}
	
	/// <summary>
	/// None of the order, amount or currency arguments are read, so passing null for strOrderID has
	/// no effect here.
	/// </summary>
	public void CallFn_onRealPayment( string strOrderID, FixedPoint fDollars, int nPurchasedCurrencyCount, bool bDiamonds )
	{
	}
	
	public void CallFn_onEarningGameCurrency( int nAmount, bool bDiamonds )
	{
	}
	
	public void CallFn_onSpendingGameCurrency( int nAmount, bool bDiamonds )
	{
	}

	public void CallFn_onShowToast( string strToast )
	{

	}

	public void CallFn_onShowInsightCenter()
	{
	}

	/// <summary>
	/// The level is not read and m_nLastPlayerLevel stays at -1.
	/// </summary>
	public void CallFn_onSetPlayerLevel( int nNewLevel )
	{
	}

	public void CallFn_onSetSupportID( string strPlayerID )
	{
	}

	public void CallFn_onInsightCenterPushesEnabled( bool bNewEnabledState )
	{

	}

	/// <summary>
	/// Returns the same value as CallFn_getWifiMacAddress, string.Empty.
	/// </summary>
	public string GetWifiMacAddress()
	{
		return string.Empty;
	}
}
