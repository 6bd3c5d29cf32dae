/*
 * Drives the fire-fighting battle screen. InitUI instantiates the FireFightUI prefab and caches
 * its timer, HP text and HP bar. It then assigns five private methods to the player controller,
 * which uses them to feed raid id and fireman list, max HP, remaining time, current HP and the
 * result into this screen. ShowUI stores the raid id and player power, then fades the background
 * out with all children hidden. ShowResultUI builds a win or lose dialog whose buttons destroy the
 * duplicate, this screen and the dialog, then route to the main, raid or shop screens, applying
 * rewards on a win.
 */
using DarkTonic.MasterAudio;
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// 灭火队UI
/// </summary>
[XLua.Hotfix(XLua.HotfixFlag.Stateless)]
public class CRaidOperationUI : CBaseUI
{
    //地图背景图片
    private UnityEngine.UI.Image CurBackGroundImage = null;
    //当前上下火情的ID
    private byte CurRaidId = 0;
    //起火点的最大血量
    private long CurMaxRaidHp = 0;
    /*
     * 血条进度
     */
    //进度血条的最大宽度为
    private float CurMaxHpWidth = 0;
    //火情的时间
    private Text CurRaidTimeText = null;
    //火情的血量
    private Text CurRaidHpText = null;
    //灭火UI对象
    private Transform ExtinguishingTransform = null;
    //进度血条对象
    private RectTransform CurRaidHpRectTransform = null;
    //当前消防队员列表
    List<byte> CurFiremanDataList = new List<byte>();
    //奖励弹出框
    GameObject DialogObject = null;

    /// <summary>
    /// Registers under GameUIEnum.RaidOperationUI, the same key CloseUI and the dialog handlers
    /// pass to DestroyGameUIObject.
    /// </summary>
    public CRaidOperationUI() : base(GameUIEnum.RaidOperationUI)
    {

    }

    protected override void InitUI()
    {
        base.InitUI();
        // Every Find path below is relative to this prefab's root, so renaming a child in
        // FireFightUI breaks these lookups.
        RootMainUI = InstantiateUI("FireFightUI", "UI");

        #region  消防界面

        CurBackGroundImage = RootMainUI.transform.GetComponent<Image>();

        CurRaidTimeText = RootMainUI.transform.Find("Top/Time/Text_Time").GetComponent<Text>();

        CurRaidHpText = RootMainUI.transform.Find("Top/Fire_Hp_BG/Text_Fire_hp").GetComponent<Text>();

        ExtinguishingTransform = RootMainUI.transform.Find("Button_Fire");

        CurRaidHpRectTransform = RootMainUI.transform.Find("Top/Fire_Hp_BG/HpMask").GetComponent<RectTransform>();

        // The bar's full width is read once at init and RefreshRaidHp derives the remaining width
        // from it, so later resizing of HpMask is not picked up.
        CurMaxHpWidth = CurRaidHpRectTransform.rect.width;

        var PlayerController = CPlayerController.GetInstance();

        // These plain assignments are how the controller reaches this screen: time, current HP,
        // max HP, result and raid data each arrive through one of them.
        PlayerController.DuplicateTimeAction = RefreshRaidTimeText;

        PlayerController.RaidHpAction = RefreshRaidHp;

        PlayerController.InitRaidHpAction = InitRaidHpUI;

        PlayerController.DuplicateResultAction = ShowResultUI;

        PlayerController.DuplicateAction = RefreshRaidData;

        // The extinguish button starts hidden and is hidden again after the intro fade and when
        // the result dialog appears.
        SetExtinguishingActive(false);

        // The handler is given every event type the listener reports, not only clicks, because it
        // must tell a press from a release.
        XPointEvent.AutoAddListener(ExtinguishingTransform.gameObject, OnExtinguishingClick);


        #endregion
    }


    /// <summary>
    /// Called through InitRaidHpAction with the raid's full HP. It relies on CurRaidId having been
    /// set by ShowUI or RefreshRaidData; if no raid data matches, it returns and CurMaxRaidHp keeps
    /// its old value.
    /// </summary>
    private void InitRaidHpUI(long RaidHp)
    {
        CFireRaidData CurFireRaidData = CGameDataMgr.Instance.FireRaidDataMgr.GetFireRaidData(CurRaidId);

        if (CurFireRaidData == null)
        {
            return;
        }
        // Must be stored before RefreshRaidHp runs, which uses it as divisor and as the right side
        // of the HP text; the power shown below is max HP over the time limit, e.g. 1200 HP with a
        // 60 limit shows 20.
        CurMaxRaidHp = RaidHp;
        //火情力量
        RootMainUI.transform.Find("Top/FirePower/Text_Power").GetComponent<Text>().text = (CurMaxRaidHp / CurFireRaidData.LimitTime).ToString();
        //显示火情剩余时间
        RefreshRaidTimeText(CurFireRaidData.LimitTime, false);
        //刷新火情的血条
        RefreshRaidHp(CurMaxRaidHp);
    }

    /// <summary>
    /// 初始化消防界面火情数据
    /// </summary>
    public void InitRaidOperationUI(int power)
    {

        //玩家的力量
        RootMainUI.transform.Find("Top/PlayerPower/Text_PlayerPower").GetComponent<Text>().text = power.ToString();
    }
  

    /// <summary>
    /// 刷新火情时间
    /// </summary>
    /// <param name="Time"></param>
    /// <param name="State"></param>
    private void RefreshRaidTimeText(float Time, bool State)
    {
        if (CurRaidTimeText)
        {
            // Rounds up, so any fraction still counts as a second: 12.1 shows 13s and 0.2 shows
            // 1s; the check skips the update when the Text is missing.
            CurRaidTimeText.text = string.Format("{0}s", Mathf.CeilToInt(Time));
        }
    }

    /// <summary>
    /// 刷新火情血条
    /// </summary>
    /// <param name="CurRaidHP"></param>
    private void RefreshRaidHp(long CurRaidHP)
    {
        // Overshooting damage is clamped to 0 so the text never shows a negative value and the
        // offset below never exceeds the full width.
        if (CurRaidHP < 0)
        {
            CurRaidHP = 0;
        }
        //火情的血量
        CurRaidHpText.text = string.Format("{0}/{1}", GameCommon.MoneyConvertUnitToText(CurRaidHP),GameCommon.MoneyConvertUnitToText(CurMaxRaidHp));

        //移动UI血条
        float OffsetLeft = (CurMaxRaidHp - CurRaidHP) * CurMaxHpWidth / (CurMaxRaidHp);

        // OffsetLeft is the depleted share of the width; the mask is inset by it from the left and
        // keeps the rest. For example, max 1000, current 250 and width 200 give offset 150 and
        // width 50, so the bar shrinks from the left.
        CurRaidHpRectTransform.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Left, OffsetLeft, CurMaxHpWidth - OffsetLeft);
    }


    /// <summary>
    /// 设置灭火器按钮状态
    /// </summary>
    /// <param name="ActiveState"></param>
    public void SetExtinguishingActive(bool ActiveState)
    {
        // Guards calls made before InitUI has found Button_Fire.
        if (ExtinguishingTransform == null)
        {
            return;
        }
        ExtinguishingTransform.gameObject.SetActive(ActiveState);

    }

    /// <summary>
    /// Creates one reward row under ParentTransform with an icon from the UI asset bundle and an
    /// X-prefixed amount; an empty IconName leaves the prefab's own icon.
    /// </summary>
    private void AddRewardUI(string IconName, long RewardValue, Transform ParentTransform) {
        {
            var AssetBundle = AssetBundleManager.GetAssetBundle(GameDefine.UIAssetBundle);

            var RewardObject = InstantiateUI("RewardContent",ParentTransform);
            if (!string.IsNullOrEmpty(IconName))
            {
                RewardObject.transform.Find("ImageRewardIcon").GetComponent<Image>().sprite = AssetBundle.LoadAsset<Sprite>(IconName);
            }
            var TextRewardValue = RewardObject.transform.Find("Text_Num");
            TextRewardValue.GetComponent<Text>().text = string.Format("X{0}", GameCommon.MoneyConvertUnitToText(RewardValue));

            // The text is rebuilt first so its new size is settled before the row's layout is
            // rebuilt in the same frame.
            LayoutRebuilder.ForceRebuildLayoutImmediate(TextRewardValue.GetComponent<RectTransform>());
            LayoutRebuilder.ForceRebuildLayoutImmediate(RewardObject.GetComponent<RectTransform>());

        }
    }
 
    /// <summary>
    /// 显示战斗结算界面
    /// </summary>
    /// <param name="WinState">是否胜利</param>
    private void ShowResultUI(bool WinState,int RaidID)
    {
        // The dialog is created under the PromptUI parent rather than inside RootMainUI, so it is
        // kept in DialogObject and destroyed explicitly by each button handler.
        DialogObject = InstantiateUI(WinState ? "Success_Dialog" : "Failed_Dialog", "PromptUI");
        if (WinState)
        {
            //成功！
            CTipsDataMgr TipsDataMgr = CGameDataMgr.Instance.TipsDataMgr;
            DialogObject.transform.Find("ImageBG/TextTop").GetComponent<Text>().text = TipsDataMgr.GetTipsData(2022).TipsText;
            DialogObject.transform.Find("ImageBG/ImageTalkBG/TextContent").GetComponent<Text>().text = TipsDataMgr.GetTipsData(2023).TipsText;
            //奖励
            CLocalPlayerData PlayerData = CPlayerController.GetInstance().PlayerData;
            // Uses the raid id from the callback, not CurRaidId. If no data matches, no reward
            // rows appear, but fight times are still reduced and the OK button is still bound with
            // RaidID as its parameter.
            CFireRaidData CurFireRaidData = CGameDataMgr.Instance.FireRaidDataMgr.GetFireRaidData((byte)RaidID);
            if (CurFireRaidData != null)
            {
                //当前的商品
                CShopData CurShopData = null;
                //放置奖励的父物体
                var RewardParentTransform = DialogObject.transform.Find("ImageBG/ImageRewardBG");

                // Type 3 is a shop item: RewardValue is used as a shop id and one row shows that
                // item's icon with a count of 1.
                if (CurFireRaidData.RewardType == 3)
                {
                    if (CGameDataMgr.Instance.ShopDataMgr.GetShopData((byte)(CurFireRaidData.RewardValue), out CurShopData))
                    {
                        AddRewardUI(CurShopData.Icon, 1, RewardParentTransform);
                    }
                }
                else
                {
                    // Other types index this list by RewardType; indexes 1, 2 and 4 hold icon
                    // names, and 0 leads to an empty name, which keeps the prefab's icon.
                    List<string> IconNameList = new List<string>() { "", "CashIcon", "zs 1", "", "zpq" };
                    AddRewardUI(IconNameList[CurFireRaidData.RewardType], CurFireRaidData.RewardValue, RewardParentTransform);
                }

                //添加勋章
                if (CurFireRaidData.MedalReward > 0)
                {
                    // Medals get their own row on top of the main reward, so a win can show two
                    // rows.
                    AddRewardUI("Icon_Medal", CurFireRaidData.MedalReward, RewardParentTransform);
                }
            }
            //减少这次出战人物的状态
            PlayerData.ReduceRoleCardFightTimes(CurFiremanDataList);

            //领取奖励按钮
            XPointEvent.AutoAddListener(DialogObject.transform.Find("ImageBG/ButtonOk").gameObject, OnReceiveAwardClick, RaidID);
        }
        else
        {
            //再挑战一次按钮
            XPointEvent.AutoAddListener(DialogObject.transform.Find("ImageBG/ButtonOk").gameObject, OnRaidAgainClick);
       
            //返回主界面按钮
            XPointEvent.AutoAddListener(DialogObject.transform.Find("ImageBG/ButtonOk (1)").gameObject, OnRaidBackToClick);

            //跳转到金币商城按钮
            XPointEvent.AutoAddListener(DialogObject.transform.Find("ImageBG/ImageRewardBG/reward/ImageRewardIcon").gameObject, OnGameShopClick);

            //跳转到钻石商城按钮
            XPointEvent.AutoAddListener(DialogObject.transform.Find("ImageBG/ImageRewardBG/reward2/ImageRewardIcon").gameObject, OnGameShopClick);
        }
        // Runs for both outcomes, so the extinguish button is hidden behind either dialog.
        SetExtinguishingActive(false);
    }


    /// <summary>
    /// 刷新火情UI
    /// </summary>
    /// <param name="RaidID"></param>
    /// <param name="FiremanDataList"></param>
    private void RefreshRaidData(int RaidID, List<byte> FiremanDataList)
    {
        // Callback through DuplicateAction; the copied fireman list is what ShowResultUI passes to
        // ReduceRoleCardFightTimes on a win.
        CurRaidId = (byte)RaidID;

        // Clear then AddRange copies the ids, so later changes to the caller's list do not affect
        // the stored ones.
        CurFiremanDataList.Clear();

        CurFiremanDataList.AddRange(FiremanDataList);
    }


    //设置子界面显示状态
    private void SetChildUIActive(bool ActiveState)
    {
        // Toggles each direct child of the root but not the root itself, whose Image is the
        // background being faded.
        foreach (Transform ChildTransform in RootMainUI.transform)
        {
            ChildTransform.gameObject.SetActive(ActiveState);
        }
    }

    /// <summary>
    /// 显示当前界面
    /// </summary>
    /// <param name="RaidId">火情ID</param>
    /// <param name="activeState">激活状态</param>
    public void ShowUI(byte RaidId,int playerpower, bool activeState = true)
    {
        // The base show runs for both values; the raid setup below only runs when showing.
        base.ShowUI(activeState);
        if (activeState)
        {
            // InitRaidHpUI looks up the raid data by this id.
            CurRaidId = RaidId;

            // Stays false while the intro fade plays and becomes true in the fade's completion
            // callback.
            UIAnimationState = false;
            //初始化消防UI界面      
            InitRaidOperationUI(playerpower);
            //设置当前UI的层级
            RootMainUI.transform.SetAsLastSibling();

            // The tween only starts here, and SetChildUIActive(false) below runs at once in the
            // same call, so children stay hidden through the 1.5-second fade to alpha 0 and
            // reappear when it completes; without a background Image they stay hidden.
            if (CurBackGroundImage!= null)
            {
                CurBackGroundImage.DOFade(0, 1.5f).OnComplete(() =>
                {
                    UIAnimationState = true;
                    SetChildUIActive(true);
                    // Re-hides the extinguish button that the blanket SetChildUIActive(true) just
                    // turned on.
                    SetExtinguishingActive(false);
                });
            }
      
            //设置子界面关闭
            SetChildUIActive(false);

            //设置消防对战的BG音效
            AudioManager.Instance.PlayBGSound(1003, true, true);
        }
    }

  

    /// <summary>
    /// Destroys through the UI manager at once, with no closing animation.
    /// </summary>
    public override void CloseUI()
    {
        //删除对象
        CGameUIManager.GetInstance().DestroyGameUIObject(GameUIEnum.RaidOperationUI);
    }


    #region  按钮事件
    //灭火按钮
    private void OnExtinguishingClick(GameEventTriggerType eventtype, object param, PointerEventData eventData)
    {

        // Pressing or holding runs the game at double speed; any other event, such as the release,
        // restores normal speed.
        if (eventtype == GameEventTriggerType.PointerDown || eventtype == GameEventTriggerType.Press)
        {
            Time.timeScale = 2;
        }
        else
        {
            Time.timeScale = 1;
        }
      
        // The click sound plays for every event received, including the release.
        AudioManager.Instance.PlaySound(1000);
    }

    //领取奖励按钮事件
    private void OnReceiveAwardClick(GameEventTriggerType eventtype, object param, PointerEventData eventData)
    {
        if (eventtype != GameEventTriggerType.PointerClick)
        {
            return;
        }
        //获取当前火情ID
        int RaidID = (int)param;

        // param is the RaidID bound as an int in ShowResultUI. A failed lookup leaves the dialog
        // open and grants nothing.
        CFireRaidData CurFireRaidData = CGameDataMgr.Instance.FireRaidDataMgr.GetFireRaidData((byte)RaidID);

        if (CurFireRaidData == null)
        {
            return;
        }
        //赋值最近的UI点击状态
        GuideUIClickState = true;
        CGameUIManager GameUIManager = CGameUIManager.GetInstance();

        // Destroys the raid duplicate before the main screens are shown again.
        CPlayerController.GetInstance().DestroyDuplicate(true);

        // 显示主界面
        CInformationUI InformationUI = CGameUIManager.GetInstance().GetGameUIObject(GameUIEnum.InformationUI) as CInformationUI;

        InformationUI.ShowUI(true);
        
        GameUIManager.GetGameUIObject(GameUIEnum.MainUI).ShowUI();


        //删除灭火对象
        GameUIManager.DestroyGameUIObject(GameUIEnum.RaidOperationUI);



        // Rewards are applied after this screen is destroyed, only through other UIs and player
        // data. Type 3 shows the shop's card result, 1 and 2 play a gold or diamond effect for the
        // amount, and 4 adds to the coupon count.
        if (CurFireRaidData.RewardType == 3)
        {
            CShopData CurShopData;
            CGameDataMgr.Instance.ShopDataMgr.GetShopData((byte)CurFireRaidData.RewardValue, out CurShopData);

            (GameUIManager.GetGameUIObject(GameUIEnum.ShopUI) as CShopUI).BuildBuyCardResult(CurShopData);
        }
        //金币或钻石
        else if (CurFireRaidData.RewardType == 1 || CurFireRaidData.RewardType == 2)
        {
            //播放货币播放动画 
            CurrencyType CurCurrencyType = CurFireRaidData.RewardType == 1 ? CurrencyType.Gold : CurrencyType.Diamond;

            InformationUI.PlayCurrencyEffect(30, 50, CurCurrencyType, (int)(CurFireRaidData.RewardValue));
        }
        else if (CurFireRaidData.RewardType == 4)
        {
            //抽奖券
            CPlayerController.GetInstance().PlayerTurntableCouponsCount += (int)(CurFireRaidData.RewardValue);

        }

        //添加勋章震动
        if (CurFireRaidData.MedalReward > 0)
        {
            InformationUI.PlayCurrentMedalEffect(CurFireRaidData.MedalReward);
        }

        // The dialog sits outside this screen's root, so it is destroyed separately.
        if (DialogObject != null)
        {
            GameObject.Destroy(DialogObject);
        }
        AudioManager.Instance.PlaySound(1000);
    }

    //再次挑战按钮
    private void OnRaidAgainClick(GameEventTriggerType eventtype, object param, PointerEventData eventData) {
        if (eventtype != GameEventTriggerType.PointerClick)
        {
            return;
        }
        CPlayerController.GetInstance().DestroyDuplicate(true);

        CGameUIManager GameUIManager = CGameUIManager.GetInstance();

        GameUIManager.GetGameUIObject(GameUIEnum.MainUI).ShowUI();

        CFireRaidUI FireRaidUI = GameUIManager.GetGameUIObject(GameUIEnum.FireRaidUI) as CFireRaidUI;

        FireRaidUI.ShowUI(true);

        // Reopens the raid info for the same raid using CurRaidId, since no parameter was bound to
        // this button.
        FireRaidUI.ShowRaidInfo(CurRaidId);
        //再次挑战
        GameUIManager.DestroyGameUIObject(GameUIEnum.RaidOperationUI);

        if (DialogObject != null)
        {
            GameObject.Destroy(DialogObject);
        }

        AudioManager.Instance.PlaySound(1000);
    }

    //返回主界面按钮
    private void OnRaidBackToClick(GameEventTriggerType eventtype, object param, PointerEventData eventData) {
        if (eventtype != GameEventTriggerType.PointerClick)
        {
            return;
        }
        // Same teardown as claiming rewards, but nothing is granted.
        CPlayerController.GetInstance().DestroyDuplicate(true);

        CGameUIManager GameUIManager = CGameUIManager.GetInstance();

        GameUIManager.GetGameUIObject(GameUIEnum.InformationUI).ShowUI(true);

        GameUIManager.GetGameUIObject(GameUIEnum.MainUI).ShowUI();

        GameUIManager.DestroyGameUIObject(GameUIEnum.RaidOperationUI);
        if (DialogObject != null)
        {
            GameObject.Destroy(DialogObject);
        }

        AudioManager.Instance.PlaySound(1000);
    }
    //跳转到商城
    private void OnGameShopClick(GameEventTriggerType eventtype, object message, PointerEventData eventData) {
        if (eventtype != GameEventTriggerType.PointerClick)
        {
            return;
        }
        CGameUIManager GameUIManager = CGameUIManager.GetInstance();
        GameUIManager.GetGameUIObject(GameUIEnum.ShopUI).ShowUI(true);
        // Reuses the back-to-main flow with the same eventtype so its PointerClick guard passes.
        // The shop is shown first; the flow then shows InformationUI and MainUI and destroys this
        // screen and the dialog.
        OnRaidBackToClick(eventtype, message, eventData);
    }

    #endregion
}
