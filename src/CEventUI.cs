/*
 * Presents a random event popup offering a reward for watching an ad. AdvertisingContribution
 * picks a random event of a given type, rolls doubling for coin events and passes the event to
 * ShowUI. ShowUI stores it in CurEventData and fills the title, text, icon and reward through
 * InitEventUIInfo. The computed reward stays in CurValue until OnWatchAdCallBack pays it out as
 * currency or as extra double-income time on the main UI. Declining and the ad callback both rearm
 * the main UI's event timer for Random and Double events through ResetEventTimer.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;
using XLua;

[Hotfix(HotfixFlag.Stateless)]  
public class CEventUI : CBaseUI
{
    private float EventViewY = 0;
    /// <summary>
    /// Reward amount computed by InitEventUIInfo and paid out by OnWatchAdCallBack, so it has to be
    /// filled before the ad callback runs.
    /// </summary>
    private long CurValue=0;
    private Transform EventTransform;

    private CEventData CurEventData;
    public CEventUI() : base(GameUIEnum.EventUI)
    {
        CurEventData = null;
    }

    protected override void InitUI()
    {
        base.InitUI();
        RootMainUI = InstantiateUI("EventPop");

        EventTransform = RootMainUI.transform.Find("View");
        EventViewY = EventTransform.localPosition.y;

        // The message bound here is CurEventData as it is when InitUI runs. OnClickEventAdv reads
        // the field, not the message.
        XPointEvent.AutoAddListener(EventTransform.Find("Button_Adv").gameObject, OnClickEventAdv, CurEventData);
        XPointEvent.AutoAddListener(EventTransform.Find("Button_No").gameObject, OnCloseEvent);
    }
    
    /// <summary>
    /// Fills the popup for CurEventData and computes CurValue. It does nothing if no event is set
    /// or the UI bundle isn't loaded.
    /// </summary>
    public void InitEventUIInfo()
    {
        if (CurEventData == null)
        {
            return;
        }
        AssetBundle UIAssetBundle = AssetBundleManager.GetAssetBundle(GameDefine.UIAssetBundle);
        if (UIAssetBundle == null)
        {
            return ;
        }

        CLocalPlayerData CurPlayData = CPlayerController.GetInstance().PlayerData;
        // n秒增益类型，需要重新找一次当前的收益
        long CurGameRevenue = CGameMapManager.GetInstance().CalculationGameRevenue();
        EventTransform.Find("Title/TitleName").GetComponent<Text>().text = CurEventData.EventTitle;
        EventTransform.Find("TextInfo").GetComponent<Text>().text = CurEventData.EventText;

        EventTransform.Find("Image").GetComponent<Image>().sprite = UIAssetBundle.LoadAsset<Sprite>(CurEventData.NpcIcon);
        // 展示奖励

        CurValue = (long)(CurEventData.RewardParam);

        // The estimate label appears only for Double reward events, whose value below is a
        // projection from current revenue.
        EventTransform.Find("Text_estimate").gameObject.SetActive(CurEventData.RewardType == EventReward_Type.EventRewatr_Double);
        // 收益类型 
        Image RewardImage = EventTransform.Find("Money/ImageIcon").GetComponent<Image>();
        if (CurEventData.RewardType == EventReward_Type.EventReward_Coin || CurEventData.RewardType == EventReward_Type.EventRewatr_Double)
        {
            RewardImage.sprite = UIAssetBundle.LoadAsset<Sprite>("Money_2");
            if (CurEventData.RewardType == EventReward_Type.EventReward_Coin)
            {
                // Coin reward: RewardParam multiplies current revenue and ConstMoney is added, so
                // 3 * 100 + 50 = 350.
                CurValue = (long)(CurEventData.RewardParam * CurGameRevenue + CurEventData.ConstMoney);
            }
            else
            {
                // Double reward: revenue times RewardParam * 60 / TimeInterval / 60, which reduces
                // to RewardParam / TimeInterval, then doubled. With revenue 100, RewardParam 5 and
                // TimeInterval 10, this gives 100 * 0.5 * 2 = 100.
                CurValue = (long)(CurGameRevenue * (CurEventData.RewardParam * 60f / GameConstant.GetInstance.TimeInterval / 60f) * 2f);
            }
        }
        else
        {
            // Other reward types keep CurValue as RewardParam truncated to a whole number and show
            // the diamond icon.
            RewardImage.sprite = UIAssetBundle.LoadAsset<Sprite>("Diamond");
        }

        EventTransform.Find("Image_Double").gameObject.SetActive(CurEventData.DoubleMoneyMark);

        // 结算收益
        if (CurEventData.Type == EventType_Enum.EventType_Random ||
            CurEventData.Type == EventType_Enum.EventType_Coin)
        {
            // Random and Coin events apply the player's MoneyGainsType bonus, then the doubling
            // mark. So 350 with a 0.2 bonus becomes 420, or 840 if doubled. The long cast drops
            // fractions.
            CurValue = (long)(CurValue * (1 + CurPlayData.GetAttributeValue(
                PropertyType_Enum.MoneyGainsType)));

            if (CurEventData.DoubleMoneyMark)
            {
                CurValue *= 2;
            }
        }

        Transform textmoney = EventTransform.Find("Money");
        textmoney.Find("Text_Money").GetComponent<Text>().text ="+"+ GameCommon.MoneyConvertUnitToText(CurValue);

        // Forces the Money layout to resize now, so the icon and new text fit this frame instead
        // of waiting for the next layout pass.
        LayoutRebuilder.ForceRebuildLayoutImmediate(textmoney.GetComponent<RectTransform>());
        //按钮刷新
        EventTransform.Find("Button_Adv/Text").GetComponent<Text>().text = CurEventData.AdButtonText;
    }

    /// <summary>
    /// Overload taking the event. If evdata is null, base.ShowUI still runs but nothing is filled
    /// or animated.
    /// </summary>
    public void ShowUI(CEventData evdata, bool activeState = true)
    {
        base.ShowUI(activeState);
        if (activeState == true)
        {
            CurEventData = evdata;
            UIAnimationState = false;
            if (CurEventData != null)
            {
                InitEventUIInfo();
               
                EventTransform.DOLocalMoveY(0, 0.5f).SetEase(Ease.InOutBack).OnComplete(() =>
                {
                    UIAnimationState = true;
                });
                RootMainUI.transform.SetAsLastSibling();
            }
        }
    }

    public void AdvertisingContribution(EventType_Enum evtp)
    {
        CEventData EventData = CGameDataMgr.Instance.EventDataMgr.GetRandomEventDataByType(evtp);
        if (EventData == null)
        {
            return;
        }

        // The mark is written onto the object returned by the data manager, and it can only turn
        // on for Coin events. Random.Range(0, 101) yields 0 to 100, so the roll spans 0.00 to
        // 1.00. An attribute of 0.3 doubles on rolls up to about 30.
        EventData.DoubleMoneyMark = false;
        if (EventData.Type == EventType_Enum.EventType_Coin)
        {
            EventData.DoubleMoneyMark = CPlayerController.GetInstance().PlayerData.GetAttributeValue(
                PropertyType_Enum.DoubleMoneyType) >= UnityEngine.Random.Range(0, 101) * 0.01f;
        }

        ShowUI(EventData);
        
    }

    // 从事件中获得计时器 ，每次事件开始前会获得事件计时器
    void ResetEventTimer()
    {
        if (CurEventData==null)
        {
            return;
        }
        // Only Random and Double events restart the main UI's event timer; Coin and Diamond events
        // don't.
        if (CurEventData.Type == EventType_Enum.EventType_Random 
            || CurEventData.Type == EventType_Enum.EventType_Double)
        {
            (CGameUIManager.GetInstance().GetGameUIObject(GameUIEnum.MainUI) as CMainUI).InitEventTimer(CurEventData.Type);
        }
    }

    public override void CloseUI()
    {
        // The timer is rearmed before the slide-out, so declining still schedules the next event.
        ResetEventTimer();
        EventTransform.DOLocalMoveY(EventViewY, 0.3f).OnComplete(() =>
        {
            CGameUIManager.GetInstance().DestroyGameUIObject(GameUIEnum.EventUI);
        });
    }

    void OnCloseEvent(GameEventTriggerType eventtype, object message, PointerEventData eventData)
    {
        if (eventtype != GameEventTriggerType.PointerClick)
            return;

        AudioManager.Instance.PlaySound(1000);
        CloseUI();
    }

    /// <summary>
    /// Starts the ad, reports analytics, then slides out and calls ShowUI(false) instead of
    /// CloseUI. CurEventData therefore remains set for OnWatchAdCallBack, which also does the timer
    /// reset.
    /// </summary>
    void OnClickEventAdv(GameEventTriggerType eventtype, object message, PointerEventData eventData)
    {
        if (eventtype != GameEventTriggerType.PointerClick)
            return;

        // 接入sdk
        CIntergrateADSDK.PlayRewardVideoAd(OnWatchAdCallBack);
        //友盟事件统计
        UMengStatisticsEnum uMengStatisticsEnum;
        // Random and any unlisted type fall to the default analytics key.
        switch (CurEventData.Type)
        {
            case EventType_Enum.EventType_Coin:
                uMengStatisticsEnum = UMengStatisticsEnum.UMengSE_EventCoinAd;
                break;
            case EventType_Enum.EventType_Diamond:
                uMengStatisticsEnum = UMengStatisticsEnum.UMengSE_EventDiamondAd;
                break;
            case EventType_Enum.EventType_Double:
                uMengStatisticsEnum = UMengStatisticsEnum.UMengSE_DoubleIncomeAd;
                break;
            default:
                uMengStatisticsEnum = UMengStatisticsEnum.UMengSE_EventRandomAd;
                break;

        }
        UMengSDK.EventReport(uMengStatisticsEnum);
        AudioManager.Instance.PlaySound(1000);

        // 播放动画效果，关闭ui界面
        EventTransform.DOLocalMoveY(EventViewY, 0.3f).OnComplete(() =>
        {
            ShowUI(false);
        });

    }

    // 广告播放完成回调
    public void OnWatchAdCallBack(bool SuccessState)
    {
        // 重置事件
        ResetEventTimer();
        // The timer reset above runs even when the ad fails, but no reward is paid then. On
        // success a Double reward adds RewardParam * 60 as an int to the main UI's double income
        // time, so 5 becomes 300.
        if (SuccessState == false)
        {
            return;
        }
        // 发放奖励
        if (CurEventData.RewardType == EventReward_Type.EventRewatr_Double)
        {
    
            (CGameUIManager.GetInstance().GetGameUIObject(GameUIEnum.MainUI) as CMainUI).AddDoubleEventIncomeTime((int)(CurEventData.RewardParam*60));
        }
        else
        {
            // Diamond rewards pay diamonds and all other non-Double rewards pay gold. Either way
            // the amount is the CurValue computed by InitEventUIInfo.
            CurrencyType CurCurrencyType = CurrencyType.Gold;
            if (CurEventData.RewardType == EventReward_Type.EventReward_Diamond)
            {
                CurCurrencyType = CurrencyType.Diamond;
            }
            (CGameUIManager.GetInstance().GetGameUIObject(GameUIEnum.InformationUI) as CInformationUI).PlayCurrencyEffect(
                30, 50, CurCurrencyType, CurValue);
        }
        AudioManager.Instance.PlaySound(1001);

    }
}
