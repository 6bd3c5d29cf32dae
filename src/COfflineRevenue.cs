/*
 * Shows the coins earned while the player was offline, capped at a maximum offline time. ShowUI
 * recomputes the offline minutes, the cap, the progress fill and the revenue, and fills the texts,
 * including a doubled amount beside the ad button. The ad callback, whether the ad succeeds or
 * not, adds CurOfflineGameRevenue to the player's coins and then runs CloseUI. CloseUI destroys
 * the panel, plays a gold currency effect on the information UI, and opens the login reward panel
 * if the player controller reports it active.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using XLua;

[Hotfix]
//玩家离线收益界面

public class COfflineRevenue : CBaseUI
{
    /// <summary>
    /// Computed in RefreshOfflineRevenueUI and reused by the ad callback and the currency effect in
    /// CloseUI, so ShowUI must have set it before either runs.
    /// </summary>
    private Int64 CurOfflineGameRevenue;    //当前获得离线收益
    private Image OfflineTimeImage;         //离线时间浏览背景
    private Text OfflineRevenueText;        //离线收益文本
    private Text OfflineDescriptionText;    //离线时间描述文本
    private Text OfflineMaxTimeText;        //离线时间最大值文本
    private Text DoubleText;        //双倍收益文本
    private Transform WatchAdTransform;     //广告按钮




    public COfflineRevenue(): base(GameUIEnum.OffLineRevenueUI)
    {

    }

    //初始化界面
    protected override void InitUI()
    {
        base.InitUI();

        //加载父节点
        RootMainUI = InstantiateUI("OffLineMoney", "PromptUI");

        //初始化离线时间
        OfflineTimeImage = RootMainUI.transform.Find("Time/Image/TimeRate").GetComponent<Image>();

        //获得离线收益
        OfflineRevenueText = RootMainUI.transform.Find("BG_Money/Money/Text").GetComponent<Text>();

        //离线描述文本
        OfflineDescriptionText = RootMainUI.transform.Find("Time/Text").GetComponent<Text>();

        //离线 时间 文本
        OfflineMaxTimeText = RootMainUI.transform.Find("Time/MaxTimeText").GetComponent<Text>();

        //------------------------------------------------------------------
        //绑定关闭按钮事件
        Transform CloseTransform = RootMainUI.transform.Find("Button_continue");

        XPointEvent.AutoAddListener(CloseTransform.GetComponent<Button>().gameObject, OnOfflineContinueEvent);


        //初始化广告按钮
        WatchAdTransform = RootMainUI.transform.Find("BG_Money/Btn_GetAdv");
        DoubleText = RootMainUI.transform.Find("BG_Money/MoneyDouble/BG/Text").GetComponent<Text>();
        XPointEvent.AutoAddListener(WatchAdTransform.gameObject, OnWatchAdEvent);

    }

    //获得离线收益最大时间
    private Int64 GetOfflineMaxTime()
    {
        //获得玩家数据
        CLocalPlayerData PlayerData = CPlayerController.GetInstance().PlayerData;

        //获得离线最大时间
        return (Int64)(GameConstant.GetInstance.OfflineMaxTime + PlayerData.GetAttributeValue(PropertyType_Enum.OfflineTimeType));
    }

    //刷新离线收益
    private void RefreshOfflineRevenueUI()
    {
        //获得玩家数据
        CLocalPlayerData PlayerData = CPlayerController.GetInstance().PlayerData;

        //获得离线分钟
        Int64 OfflineMinuteTime = PlayerData.OfflineTime / 60;

        // OfflineTime is in seconds: for example, 9000 s gives 150 minutes, split into 2 hours and
        // 30 remaining minutes for the message.
        Int64 OfflineHourTime = OfflineMinuteTime / 60;

        Int64 OfflineRestMinuteTime = OfflineMinuteTime % 60;
        //获得离线时间最大值
        Int64 MaxMinuteTime = GetOfflineMaxTime();

        // The cap comes from GetOfflineMaxTime in minutes: the OfflineMaxTime constant plus the
        // player's OfflineTimeType attribute, truncated to an integer.
        CTipsDataMgr TipsDataMgr = CGameDataMgr.Instance.TipsDataMgr;

        //文本默认样式
        String TextInfo = TipsDataMgr.GetTipsText((UInt32)TipsTextType.OfflineRevenueTips, new object[] { OfflineHourTime, OfflineRestMinuteTime});

        //已经达到离线收益最大值
        if (OfflineMinuteTime > MaxMinuteTime)
        {
            //将离线收益调整会最大值
            OfflineMinuteTime = MaxMinuteTime;

            // Over the cap, revenue uses only the capped minutes, while the message still reports
            // the real offline time next to the cap; 150 minutes against a 120-minute cap shows 2
            // h 30 and 2 h 0.
            TextInfo = TipsDataMgr.GetTipsText((UInt32)TipsTextType.OfflineRevenueMetTips,new System.Object[] { OfflineHourTime , OfflineRestMinuteTime , MaxMinuteTime / 60 , MaxMinuteTime % 60});
        }

        //初始化离线时间最大值文本
        if (OfflineMaxTimeText)
        {
            OfflineMaxTimeText.text = TipsDataMgr.GetTipsText((UInt32)TipsTextType.OfflineMaxTimeTips, new System.Object[] { MaxMinuteTime  / 60,MaxMinuteTime %60});
        }

        //初始化离线时间浏览器
        if (OfflineTimeImage)
        {
            // The fill is the share of the cap used: 60 of 120 minutes gives 0.5, and a capped
            // value gives 1.
            OfflineTimeImage.fillAmount = OfflineMinuteTime  / (MaxMinuteTime * 1.0f);
        }

        if (OfflineRevenueText)
        {
            //获得离线总额
            CurOfflineGameRevenue = CGameMapManager.GetInstance().CalculationGameRevenue();


            //通过策划表计算当前单元左右射的总额
            GameConstant GameConstant = GameConstant.GetInstance;
            // Revenue is the base map revenue × (1 + the OfflineRevenueType attribute) × whole
            // OfflineInterval periods × OfflineMultiple, truncated to Int64. For example, a base
            // of 100, attribute 0.2, 120 minutes, interval 30 and multiple 1 give 100 × 1.2 × 4 ×
            // 1 = 480. Time shorter than one interval yields 0.
            CurOfflineGameRevenue = (Int64)(CurOfflineGameRevenue * (1 + PlayerData.GetAttributeValue(PropertyType_Enum.OfflineRevenueType)) * Mathf.FloorToInt(OfflineMinuteTime / GameConstant.OfflineInterval) * GameConstant.OfflineMultiple);

            OfflineRevenueText.text = "+"+ GameCommon.MoneyConvertUnitToText(CurOfflineGameRevenue);

            // The ad button label shows twice the computed revenue.
            DoubleText.text = "+" + GameCommon.MoneyConvertUnitToText(CurOfflineGameRevenue*2);

            // Both texts are rebuilt at once so their layouts fit the new lengths in this frame.
            LayoutRebuilder.ForceRebuildLayoutImmediate(OfflineRevenueText.GetComponent<RectTransform>());
            LayoutRebuilder.ForceRebuildLayoutImmediate(DoubleText.GetComponent<RectTransform>());
        }

        //初始化离线描述文本
        if (OfflineDescriptionText)
        {
            OfflineDescriptionText.text = TextInfo;
        }
    }

    //显示界面
    public override void ShowUI(bool activeState = true)
    {
        base.ShowUI(activeState);
        if(activeState == true)
        {
            //播放动画状态
            UIAnimationState = true;

            //刷新离线收益
            RefreshOfflineRevenueUI();
            // Making the root the last sibling draws it above the other UI under the same parent.
            RootMainUI.transform.SetAsLastSibling();

        }
    }


    //关闭界面
    public override void CloseUI()
    {

        //销毁界面
        CGameUIManager.GetInstance().DestroyGameUIObject(GameUIEnum.OffLineRevenueUI);

        //播放特效
        (CGameUIManager.GetInstance().GetGameUIObject(GameUIEnum.InformationUI) as CInformationUI).PlayCurrencyEffect(30, 50, CurrencyType.Gold, CurOfflineGameRevenue);

        //检测是否要显示登入奖励
        if (CPlayerController.GetInstance().IsLoginRewardUIActive() == true)
        {
            // After this panel is destroyed, control passes to the login reward panel when the
            // player controller reports it active.
            CGameUIManager.GetInstance().GetGameUIObject(GameUIEnum.LoginRewardUI).ShowUI(true);
        }

    }

    //播放广告回调
    public void OnSuccessWatchAdEvent(bool SuccessState)
    {


        //不管成功还是失败，玩家都获得收益
        CPlayerController.GetInstance().PlayerData.ChangePlayerCoin(CurOfflineGameRevenue);

        // The coins are added before CloseUI runs, so the balance has already changed when the
        // currency effect starts.
        AudioManager.Instance.PlaySound(1001);


        CloseUI();
    }
    //销毁界面
    public override void DestroyUI()
    {
        base.DestroyUI();
    }

    //点击离线收益关闭界面
    public void OnOfflineContinueEvent(GameEventTriggerType eventtype, System.Object message, UnityEngine.EventSystems.PointerEventData eventData)
    {
        //判断事件类型
        if (eventtype != GameEventTriggerType.PointerClick)
        {
            return;
        }

        //播放按钮音效
        AudioManager.Instance.PlaySound(1000);

        //关闭界面
        CloseUI();
    }

    //点击观看广告
    private void OnWatchAdEvent(GameEventTriggerType eventtype, System.Object message, UnityEngine.EventSystems.PointerEventData eventData)
    {
        //判断事件类型
        if (eventtype != GameEventTriggerType.PointerClick)
        {
            return;
        }

        //播放按钮音效
        AudioManager.Instance.PlaySound(1000);

        //调用播放广告接口
        CIntergrateADSDK.PlayRewardVideoAd(OnSuccessWatchAdEvent);

        //友盟事件
        UMengSDK.EventReport(UMengStatisticsEnum.UMengSE_OfflineAd);
    }

}
