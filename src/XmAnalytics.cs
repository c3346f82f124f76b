/*
 * Starts Umeng analytics when its object wakes and exposes static helpers that each send one named
 * event. Awake configures the SDK with an app key and channel and turns on logging, and Start
 * keeps the object across scene loads. Helpers send a fixed event name, some with the value "1",
 * some with a caller-supplied id, and several join two values with '#' into one label before
 * sending.
 */
using UnityEngine;
using Umeng;

public class xmAnalytics : MonoBehaviour
{
    public xmAnalytics()
    {

    }

    #region 脚本生命周期

    void Awake()
    {

        // Init runs in Awake, ahead of the Start callbacks of objects loaded with it, so helpers
        // called from those Start methods find the SDK already started.
        Init();

    }

    void Start()
    {

        // Keeps this analytics object alive when scenes change.
        DontDestroyOnLoad(gameObject);
    }

    #endregion

    #region 初始化 -- Init()

    protected void Init()
    {
        Analytics.StartWithAppKeyAndChannelId("YOUR_UMENG_APP_KEY", "App Store UGC-test");
        // Enables the SDK's own logging of sent events.
        Analytics.SetLogEnabled(true);
    }

    #endregion // 初始化 -- Init()


    #region 日志分析函数
    /// <summary>
    /// 打开秩序法术资料页
    /// </summary>
    public static void OpenOrderSpellMenu()
    {
      Analytics.Event("ui_ospell_23", "1");
    }

    /// <summary>
    /// 打开法术资料页
    /// </summary>
    public static void OpenChaosSpellMenu()
    {
        Analytics.Event("ui_cspell_24", "1");
    }
    /// <summary>
    /// 打开优惠页
    /// </summary>
    public static void OpenPromoMenu()
    {
        Analytics.Event("ui_promo_25", "1");
    }
    /// <summary>
    /// 打开多人模式选择页
    /// </summary>
    public static void OpenMultiMenu()
    {
        Analytics.Event("ui_choose_34", "1");
    }
    /// <summary>
    /// 点击升级士兵按钮
    /// </summary>
    public static void ClickUpgradeBtn()
    {
        Analytics.Event("btn_map_levelup_5", "1");
    }
    /// <summary>
    /// 点击充钻石按钮
    /// </summary>
    public static void ClickCrystalBtn()
    {
        Analytics.Event("btn_map_dia_6", "1");
    }
    /// <summary>
    /// 点击充金币语言
    /// </summary>
    public static void ClickCoinsBtn()
    {
        Analytics.Event("btn_map_gold_7", "1");
    }
    /// <summary>
    /// 点击使用钻石购买英雄士兵按钮
    /// </summary>
    public static void ClickUseCrystalBtn()
    {
        Analytics.Event("btn_levelup_dia_10", "1");
    }
    /// <summary>
    /// 点击使用金币购买英雄士兵按钮
    /// </summary>
    public static void ClickUseCoinsBtn()
    {
        Analytics.Event("btn_levelup_gold_9", "1");
    }
    /// <summary>
    /// 点击少量花费购买优惠按钮
    /// </summary>
    public static void ClickPromotionBuyBtn()
    {
        // Sent without a value, unlike most helpers here that pass "1".
        Analytics.Event("btn_buy_promotion_8");
    }

    /// <summary>
    /// 点击战斗投降按钮
    /// </summary>
    public static void ClickSurrenderBtn()
    {
        Analytics.Event("btn_surrender_1045", "1");
    }
    /// <summary>
    /// 点击放弃战斗按钮
    /// </summary>
    public static void ClickGiveupBtn()
    {
        Analytics.Event("btn_giveup_1046", "1");
    }
    /// <summary>
    /// 点击重试战斗按钮
    /// </summary>
    public static void ClickRetryBtn()
    {
        Analytics.Event("btn_retry_1047", "1");
    }
    /// <summary>
    /// 点击PVP双人模式按钮
    /// </summary>
    public static void ClickPVPBtn()
    {
        // Uses a different event name from at_PVP_VS, so the two are counted separately.
        Analytics.Event("btn_pvp_vs_1066", "1");
    }
    /// <summary>
    /// 点击PVP双人模式-电脑AI按钮
    /// </summary>
    public static void ClickAUTOBtn()
    {
        Analytics.Event("btn_pvp_auto_1067", "1");
    }
    /// <summary>
    /// 点击加速游戏按钮
    /// </summary>
    public static void ClickSpeedUpBtn()
    {
        // Sent without a value, like ClickPromotionBuyBtn.
        Analytics.Event("btn_speed2_28");
    }
    /// <summary>
    /// 打开充值栏购买金币id:1充值
    /// </summary>
    public static void ClickBuyCoinsBtn(string id)
    {
        // The id is passed through unchanged as the event value.
        Analytics.Event("btn_buy_gold_rmb_4",id);
    }

    /// <summary>
    /// 打开充值栏购买钻石id:1充值
    /// </summary>
    public static void ClickBuyDiaBtn(string id)
    {
        Analytics.Event("btn_buy_dia_rmb_3", id);
    }

    /// <summary>
    /// 点击使用钻石购买英雄士兵按钮id:1英雄
    /// </summary>
    public static void ClickUseCrystalBtn(string id)
    {
        // Overload of ClickUseCrystalBtn that sends the same event name with the caller's id
        // instead of "1".
        Analytics.Event("btn_levelup_dia_10", id);
    }
    /// <summary>
    /// 点击使用金币购买英雄士兵按钮id:1英雄
    /// </summary>
    public static void ClickUseCoinsBtn(string id)
    {
        // Same event name as the parameterless ClickUseCoinsBtn, with the caller's id as value.
        Analytics.Event("btn_levelup_gold_9", id);
    }
    
    /// <summary>
    /// 点击UI页面按钮id:"1主页2英雄3商店4文录",
    /// </summary>
    public static void at_ClicUIBtn(string id)
    {

        Analytics.Event("btn_ui_click_1", id);
    }

    /// <summary>
    /// 打开lvlid关卡id：1001-1010战斗result: 0 Lose ,1Win
    /// </summary>
    public static void at_OnLevelComplete(string levelid, string result)
    {
        // Joins level and result with '#', e.g. levelid "1003" and result "1" send "1003#1".
        string ID = levelid + "#" + result;
        Analytics.Event("btn_level_2", ID);
    }
    /// <summary>
    /// 战斗前－选择自己法术id:
    /// {
    ///"1治疗","2地震","3寒冰","4噩梦","5荆棘","6天雷","7制裁","8致死",
    ///"9屠杀","10瘟疫","11酒怒","12战意","13火球"}
    /// </summary>
    public static void at_SelectSkillOnStart(string id)
    {
        // The id is sent unchanged; the same ids go to a separate PVP event in
        // at_SelectSkillOnPVPStart.
        Analytics.Event("btn_skill_choose_11", id);
    }
    /// <summary>
    /// 战斗前－选择自己法术PVPid:
    /// 
    /// {
    ///"1治疗","2地震","3寒冰","4噩梦","5荆棘","6天雷","7制裁","8致死",
    ///"9屠杀","10瘟疫","11酒怒","12战意","13火球"}
    /// </summary>
    public static void at_SelectSkillOnPVPStart(string id)
    {
        Analytics.Event("btn_pvp_skill_choose_12", id);
    }
    /// <summary>
    /// 开始任务－开始
    /// </summary>
    public static void at_StartCampaign(string side, string type)
    {
        // Side and type share one label, e.g. "order" and "2" become "order#2".
        string ID = side+"#"+type;
        Analytics.Event("btn_start_choose_13", ID);
    }
    /// <summary>
    /// 游戏中消耗金币购买
    /// </summary>
    public static void at_InGamePurchaseWithCoins(string side, string type)
    {
        string ID = side+"#"+type;
        // Same side#type label as at_StartCampaign, sent under the coin-purchase event.
        Analytics.Event("btn_buy_playing_gold_15", ID);
    }
    /// <summary>
    /// 游戏中消耗钻石购买
    /// </summary>
    public static void at_InGamePurchaseWithDia(string side, string type)
    {
        string ID = side+"#"+type;
        // Same side#type label as at_StartCampaign, sent under the diamond-purchase event.
        Analytics.Event("btn_buy_playing_dia_1", ID);
    }
    /// <summary>
    /// PVP选择阵营
    /// </summary>

    public static void at_SelectSide(string side)
    {
        string ID = string.Empty;
        // Only the exact lowercase "order" picks the order event; any other value, including null
        // or "Order", is reported as chaos.
        if (side == "order")
        {
            ID = "btn_pvp_choose_order_24";
        }
        else
        {
            ID = "btn_pvp_choose_chaos_25";
        }
        // Sent without a value; the side is carried by the event name itself.
        Analytics.Event(ID);
    }
    /// <summary>
    /// PVP双人对战模式
    /// </summary>
    public static void at_PVP_VS()
    {
        Analytics.Event("btn_pvp_vs_26");
    }

    /// <summary>
    /// PVP双人-AI模式
    /// </summary>
    public static void at_PVP_AUTO()
    {
        Analytics.Event("btn_pvp_auto_27");
    }
   
    /// <summary>
    /// 解锁成功 
    /// </summary>
    public static void at_GameAbusoluteUnlock(string itemID)
    {
        Analytics.Event("btn_deblocking_35", itemID);
    }
    /// <summary>
    /// 格式"关卡id#兵种id"单次解锁,
    /// </summary>
    public static void at_GameOnetimeUnlock(string levelid,string itemid)
    {
        // Label is levelid#itemid, e.g. "1005" and "3" send "1005#3".
        string id = levelid + "#" + itemid;
        Analytics.Event("btn_try_onetime_36",id);
    }

    //关卡中放弃重来按键
    /// <summary>
    /// 关卡中放弃重来按键   格式:"关卡id#0放弃1确认"  
    /// </summary>
    public static void at_LevelRestart(string levelid,string action)
    {
        // The action is appended after '#', so "1002" with "1" becomes "1002#1".
        string id = levelid + "#" + action;
        Analytics.Event("btn_restart_37",id);
    }
    #endregion
}
