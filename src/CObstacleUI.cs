/*
 * Runs the confirmation pop-up for clearing one obstacle. It shows the cost, clearing time and
 * unlock icons, lets the player pay to start a countdown, and offers a rewarded ad that shortens a
 * running countdown. InitObstacleData must run before InitUI, which reads the loaded data to
 * decide button states. While the panel is open, the obstacle's CObstacleTimeData calls
 * ObstacleTimeCallBack with the remaining seconds, and a negative value closes the panel and
 * records the obstacle. CloseUI detaches that callback, slides the panel back, then destroys it;
 * ObstacleUIState stops it from running twice.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;
using System;
using XLua;

[Hotfix]
//障碍物清理界面
public class CObstacleUI : CBaseUI
{
    private float ObstacleY;   //Obstacle界面 Y 坐标
    private Text CurObstacleTimeText;   //障碍物倒计时text
    private Button CurObstacleButton;    //障碍物按钮
    private Button CurObstacleAdvButton;    //障碍物按钮
    private Transform ObstacleTransform;   //障碍物界面
    /// <summary>
    /// Stays true until CloseUI first runs; after that, further closes and background clicks are
    /// ignored, so the close tween and destroy request are not repeated.
    /// </summary>
    private bool ObstacleUIState = true;    //Obstacle是否已经运行特效
    private CObstacleData CurObstacleData;  //当前指向障碍物数据

    public CObstacleUI() : base(GameUIEnum.ObstacleUI)
    {
    }

    //初始化障碍物的数据
    public void InitObstacleData(int ObstacleID)
    {  
        // Fills CurObstacleData through the data manager; InitUI treats a null result as no
        // obstacle and leaves the build button disabled.
        CGameDataMgr.Instance.ObstacleDataMgr.GetObstacleData(ObstacleID,out CurObstacleData);
    }

    protected override void InitUI()
    {
        base.InitUI();
                 
        //加载父节点
        RootMainUI = InstantiateUI("ObstacleCleanConfirm", "PromptUI");
        ObstacleTransform = RootMainUI.transform.Find("ImageBG");
        ObstacleY = ObstacleTransform.localPosition.y;

        CurObstacleButton = RootMainUI.transform.Find("ImageBG/BtnBuild").GetComponent<Button>();
        CurObstacleAdvButton= RootMainUI.transform.Find("ImageBG/BtnSkipAdv").GetComponent<Button>();


        // Disabled before the null check, so a panel without obstacle data never lets the player
        // pay.
        CurObstacleButton.interactable = false;

        //数据为空 直接返回
        if (CurObstacleData == null)
        {
            return;
        }

        //校验前置障碍物是否已经完成
        Boolean PreObstacleCheck = true;
        if (CurObstacleData.PreID > 0)
        {
            // A PreID of 0 or less means no prerequisite; otherwise IsBuildingObstacleState must
            // return true for the prerequisite obstacle.
            PreObstacleCheck = CPlayerController.GetInstance().IsBuildingObstacleState(CurObstacleData.PreID);
        }

        // Interactable only when the prerequisite check passes and coins are at least NeedMoney.
        // For example, 900 coins against a cost of 1000 leaves it disabled, and exactly 1000
        // enables it.
        CurObstacleButton.interactable = PreObstacleCheck &&(!(CPlayerController.GetInstance().PlayerData.PlayerCoin < CurObstacleData.NeedMoney));

        //更新需要金额
        Transform NeedMoneyTransform = RootMainUI.transform.Find("ImageBG/BtnBuild/Image/NeedMoney");
        NeedMoneyTransform.GetComponent<Text>().text = GameCommon.MoneyConvertUnitToText(CurObstacleData.NeedMoney);
        // Forces an immediate layout pass so the resized cost text is positioned in the same
        // frame.
        LayoutRebuilder.ForceRebuildLayoutImmediate(NeedMoneyTransform.GetComponent<RectTransform>());

        //初始化倒计时文本
        CurObstacleTimeText = RootMainUI.transform.Find("ImageBG/CleanTime/Text_Time").GetComponent<Text>();
        // NeedTime is multiplied by 60 to give the seconds FormatTime receives (5 becomes 300);
        // this full duration is shown until a running countdown replaces it below.
        CurObstacleTimeText.text = GameCommon.FormatTime(CurObstacleData.NeedTime * 60);

        UnityEngine.AssetBundle ObjectAssetBundle = AssetBundleManager.GetAssetBundle(GameDefine.UIAssetBundle);

        //实例化解锁banner的list
        Transform UnlockTransform = RootMainUI.transform.Find("ImageBG/UnlockBG/UnlockObject");
        foreach (string ObjIconName in CurObstacleData.UnlockIconList)
        {
            //加载父节点
            GameObject ObjectCell = InstantiateUI("ObstacleObjlock", UnlockTransform);
            //设置object coin Icon
            ObjectCell.transform.Find("ObjIcon").GetComponent<Image>().sprite = ObjectAssetBundle.LoadAsset<Sprite>(ObjIconName);

        }

        //刷新倒计时按钮显示状态
        Boolean IsCleanState = true;
        CObstacleTimeData TimeData;
        // An existing time record means clearing has already started: the live callback is hooked,
        // the remaining seconds are shown, and the build button is swapped for the ad button.
        if (CPlayerController.GetInstance().GetObstacleTimeData(CurObstacleData.ID,out TimeData))
        {
            TimeData.RemainingTimeAction = ObstacleTimeCallBack;
            CurObstacleTimeText.text = GameCommon.FormatTime(TimeData.RemainingTime);
            IsCleanState = false;
        }

        CurObstacleButton.gameObject.SetActive(IsCleanState);
        CurObstacleAdvButton.gameObject.SetActive(!IsCleanState);

        XPointEvent.AutoAddListener(CurObstacleButton.gameObject, OnObstacleOkClickEvent);
        XPointEvent.AutoAddListener(CurObstacleAdvButton.gameObject, OnObstacleOkAdvClickEvent);
    }


    //倒计时回调
    private void ObstacleTimeCallBack(int Time)
    {
        // A negative remaining time marks the countdown as finished: the panel closes, the
        // obstacle is recorded through AddObstacleData, and zero is displayed.
        if (Time < 0)
        {
            Time = 0;
            CloseUI();
            CPlayerController.GetInstance().AddObstacleData(CurObstacleData.ID);

        }

        int ShowTime = Mathf.CeilToInt(Time);
        if (CurObstacleTimeText)
        {
            CurObstacleTimeText.text = GameCommon.FormatTime(ShowTime);
        }
 
    }


    //显示界面
    public override void ShowUI(bool activeState = true)
    {
        base.ShowUI(activeState);
        if (activeState == false)
        {
            return;
        }

        //移入到屏幕内
        ObstacleTransform.DOLocalMoveY(0.0f, 0.3f).OnComplete(() =>
        {
            //绑定关闭点击事件
            XPointEvent.AutoAddListener(RootMainUI.transform.Find("BG").gameObject, OnCloseObstacleUIEvent);
        });


    }

    //播放广告回调
    public void OnSuccessWatchAdEvent(bool SuccessState)
    {
        //观看失败
        if (SuccessState == false)
        {
            return;
        }


        CObstacleTimeData TimeData;

        if (CPlayerController.GetInstance().GetObstacleTimeData(CurObstacleData.ID, out TimeData))
        {

            // Each watched ad removes ObstacleDropTime minutes as seconds; for example, 400 s
            // remaining with a drop time of 5 leaves 100 s.
            TimeData.RemainingTime -= GameConstant.GetInstance.ObstacleDropTime * 60;

            // The shortened time is saved first. Calling ObstacleTimeCallBack directly then
            // updates the text at once, and closes and completes the obstacle if the time fell
            // below zero. Finally the top bar receives the new remaining time.
            CPlayerController.GetInstance().SaveObstacleTimeData();

            //马上更新倒计时
            ObstacleTimeCallBack(TimeData.RemainingTime);
            ((CGameUIManager.GetInstance().GetGameUIObject(GameUIEnum.PlayerTopUI)) as CPlayerTopUI).AddObstacleUI(CurObstacleData.ID,TimeData.RemainingTime);
        }

     }

    //关闭界面
    public override void CloseUI()
    {
        if (ObstacleUIState == false)
        {
            return;
        }

        base.CloseUI();

        CObstacleTimeData TimeData;

        if (CurObstacleData != null && CPlayerController.GetInstance().GetObstacleTimeData(CurObstacleData.ID, out TimeData))
        {
            // Detaching the callback stops the countdown from writing to a panel that is about to
            // be destroyed.
            TimeData.RemainingTimeAction = null;
        }

        //将界面向上移出屏幕
        ObstacleTransform.DOLocalMoveY(ObstacleY, 0.3f).OnComplete(() =>
        {
            CGameUIManager.GetInstance().DestroyGameUIObject(GameUIEnum.ObstacleUI);
        });

        ObstacleUIState = false;
    }

    //点击背景关闭界面
    private void OnCloseObstacleUIEvent(GameEventTriggerType eventtype, System.Object message, UnityEngine.EventSystems.PointerEventData eventData)
    {
        //判断事件类型
        if (eventtype != GameEventTriggerType.PointerClick || ObstacleUIState == false)
        {
            return;
        }

        //播放按钮音效
        AudioManager.Instance.PlaySound(1000);

        //关闭界面
        CloseUI();
    }


    //点击确定按钮
    private void OnObstacleOkClickEvent(GameEventTriggerType eventtype, System.Object message, UnityEngine.EventSystems.PointerEventData eventData)
    {
        //判断事件类型
        if (eventtype != GameEventTriggerType.PointerClick || CurObstacleButton == null)
        {
            return;
        }

        if (CurObstacleButton.interactable == false)
        {
            return;
        }

        //支付清理费用
        if (!CPlayerController.GetInstance().PlayerData.ChangePlayerCoin(-CurObstacleData.NeedMoney))
        {
            // If ChangePlayerCoin refuses the deduction, no countdown starts and both buttons stay
            // as they are.
            return;
        }

        //开始障碍物倒计时
        CPlayerController.GetInstance().AddObstacleTimeData(CurObstacleData.ID, CurObstacleData.NeedTime * 60);
        CObstacleTimeData TimeData;
        if (CPlayerController.GetInstance().GetObstacleTimeData(CurObstacleData.ID, out TimeData))
        {
            // The new record is hooked so this open panel shows its countdown, then the build
            // button gives way to the ad button because the cost is already paid.
            TimeData.RemainingTimeAction = ObstacleTimeCallBack;
        }

        CurObstacleAdvButton.gameObject.SetActive(true);

        CurObstacleButton.gameObject.SetActive(false);
    }

    //点击广告按钮
    private void OnObstacleOkAdvClickEvent(GameEventTriggerType eventtype, System.Object message, UnityEngine.EventSystems.PointerEventData eventData)
    {
        //判断事件类型
        if (eventtype != GameEventTriggerType.PointerClick || CurObstacleAdvButton  == null)
        {
            return;
        }

        if (CurObstacleAdvButton.interactable == false)
        {
            return;
        }


        //播放按钮音效
        AudioManager.Instance.PlaySound(1000);

        //调用播放广告接口
        CIntergrateADSDK.PlayRewardVideoAd(OnSuccessWatchAdEvent);
    }
}
