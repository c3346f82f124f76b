/*
 * Starts a purchase by looking up a price for an ItemType and requesting an order key from the
 * billing server over HTTP. Start records the device identifier; ToPay indexes m_itemPrice by the
 * enum value and launches the request coroutine, which stops without a request when there is no
 * network. GetResult splits a '#'-separated result into order id, pay flag and hash.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class xmPayManager : MonoBehaviour
{

    #region ItemType定义部分
     /// <summary>
    /// 物品类型
    /// </summary>
    public enum ItemType
    {
        //空
        NONE,
        //Coins
        COIN1,
        COIN2,
        COIN3,
        COIN4,
        COIN5,
        COIN6,
        //Crystal
        CRYSTAL1,
        CRYSTAL2,
        CRYSTAL3,
        CRYSTAL4,
        CRYSTAL5,
        CRYSTAL6,
        //首冲
        FRISTPAY,
    }
    #endregion

    #region ItemType属性和构造函数部分
    public ItemType m_purchageItem;
    #endregion

    #region 字段申明
    //设备id
    protected string m_deviceCode;

    //等待网络回调的处理集合
    protected List<string> m_waitingToCheckList = new List<string>();
    /// <summary>
    /// Indexed by (int)ItemType, so its order must track the enum: NONE is 0, COIN1 to COIN6 and
    /// CRYSTAL1 to CRYSTAL6 run from 6 to 100, FRISTPAY is 18.
    /// </summary>
    protected int[] m_itemPrice = new int[] 
    {
            0,
            6,12,18,25,50,100,
			6,12,18,25,50,100,
            18,
	};
    #endregion

    #region 脚本生命周期

    /// <summary>
    /// 脚本初始化
    /// </summary>
    void Start()
    {
        m_deviceCode = SystemInfo.deviceUniqueIdentifier;
    }
    #endregion

    #region 公开方法
    /// <summary>
    /// 发起购买请求
    /// </summary>
    /// <param name="item">选择的购物物品</param>
    public void ToPay(ItemType item)
    {
        // E.g. ItemType.CRYSTAL3 is 9, giving price 18; an enum value with no matching price entry
        // throws here.
        int price = m_itemPrice[(int)item];

     // http请求 获取随机订单号和 md5加密的订单号和跳转url
         StartCoroutine(GetOrderIdToPay(price));
    }

    public void GetResult(string result)
    {
        string[] m_result = result.Split( '#');
        string orderId = m_result[0];
        string isPaySucess = m_result[1];
        string md5Str = m_result[2];

    }
    #endregion

    #region 私有方法
    /// <summary>
    /// 通信获取随机订单号和 md5加密的订单号和跳转url
    /// </summary>
    /// <param name="price"></param>
    /// <returns></returns>
    IEnumerator GetOrderIdToPay(int price)
    {
        //检测网络情况等等
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            Debug.Log("No network");
            yield break;
        }
        string url = "http://" + Global.Consts.Billing.KeyServerAddress + "/alipay/randomkey.php"; 
        WWW www;

            //发起http请求
        www = new WWW(url);
        yield return www;
    }
    #endregion
}
