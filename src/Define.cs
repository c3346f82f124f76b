
/*
 * Lists the purchase back-end choices and reports the active one, which is always EditorStyle.
 */
using UnityEngine;
using AmazonCommon;


public class Define : MonoBehaviour
{
	public enum PURCHASE_STYLE
	{
		EditorStyle = 0,
		KY_PURCHASE = 1,
		I4_PURCHASE = 2,		
		iOS_PURCHASE = 3,
		Test_PURCHASE = 4,
		Purchase_Editor = 5
	}
	
	/// <summary>
	/// Code that switches on this value only ever reaches its EditorStyle case.
	/// </summary>
	public static PURCHASE_STYLE g_purchaseStyle
	{
		get
		{
			return PURCHASE_STYLE.EditorStyle; 
		}
	}
}
