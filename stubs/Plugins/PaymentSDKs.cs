// Stand-in for the KuaiYong (KYPurchase) and iS (iSPurchase) payment SDKs: there is no store here, so no
// payment is made and nothing is reported back as paid.
using UnityEngine;

public class KYPurchase
{
	public static void InitKYSDK()
	{
	}

	public static void SingleGameIn()
	{
	}

	public static void PayKYSDKInfo(string money, string uid, string dealseq, string info)
	{
		Debug.Log("KYPurchase: no store here, " + dealseq + " is not paid");
	}

	public static void CheckResult(string dealseq, string game, string md5Key)
	{
	}
}

public class iSPurchase
{
	public static void iSInit()
	{
	}

	public static void iSPay(int money, string key, string title, string s, int n)
	{
		Debug.Log("iSPurchase: no store here, " + title + " is not paid");
	}
}
