/*
 * Sends one page-view event in Start, chosen by the Inspector-set selectPage; None sends nothing.
 */
using UnityEngine;

public class xmAnalyticsOpenPage : MonoBehaviour
{
    //申明选择页面
    public enum ESelectPage
    {
        None,
        ChaosChampainPage,
        OrderChampainPage,

    };
    /// <summary>
    /// Set in the Inspector; defaults to None.
    /// </summary>
    public ESelectPage selectPage;

    void Start()
    {
        if(selectPage == ESelectPage.ChaosChampainPage)
        {
            Umeng.Analytics.Event("ui_chaos_13");
        }
        else if(selectPage == ESelectPage.OrderChampainPage)
        {
            Umeng.Analytics.Event("ui_order_3");
        }
    }
}
