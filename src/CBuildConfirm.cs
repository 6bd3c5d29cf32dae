/*
 * Confirmation panel for placing a building; SetBuildingID should be called before ShowUI to
 * choose the building and an optional callback. ShowUI fills in name, description, icon and cost,
 * slides the panel to y 0, and only after the tween wires the background to close and, if coin
 * covers the cost, the build button. Building deducts coin, closes, loads the building on the map,
 * rechecks tasks, runs the callback and recalculates revenue. CloseUI slides back to the y
 * recorded in InitUI, then asks CGameUIManager to destroy the panel.
 */
using UnityEngine;
using XLua;
using DG.Tweening;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;

[Hotfix(HotfixFlag.Stateless)]
public class CBuildConfirm : CBaseUI
{
    private UnityEvent activeStateEvent = new UnityEvent();
    /// <summary>
    /// Stays -1 until SetBuildingID is called.
    /// </summary>
    int CurSelectBuildingID = -1;
    /// <summary>
    /// Start y of ImageBG, read once in InitUI and used as the target when closing.
    /// </summary>
    float MoveFromYValue = 0.0f;
    /// <summary>
    /// Cost after the map's cost rate; -1 while no building data has been found.
    /// </summary>
    long CurBuildMoney = 0;
    private UnityAction CurTaskAction;


    Transform MoveBgTransform;
    GameObject BgImageObject;
    Image BuildButtonImage;

    public CBuildConfirm() : base(GameUIEnum.BuildConfirmUI)
    {
    }
    public void SetBuildingID(int BuildingID, UnityAction TaskAction)
    {
        CurTaskAction = TaskAction;
        CurSelectBuildingID = BuildingID;
    }

    protected override void InitUI()
    {
        base.InitUI();
        RootMainUI = InstantiateUI("BuildConfirm", "UI");
        MoveBgTransform = RootMainUI.transform.Find("ImageBG");
        BgImageObject = RootMainUI.transform.Find("BG").gameObject;
        BuildButtonImage = MoveBgTransform.Find("BtnBuild").GetComponent<Image>();

        // Recorded before any tween moves the panel, so CloseUI can return it to its prefab
        // position.
        MoveFromYValue = MoveBgTransform.localPosition.y;
    }

    public override void ShowUI(bool activeState = true)
    {
        base.ShowUI(activeState);
        if (!activeState)
        {
            return;
        }
        // False during the slide so GameUIAnimationState reports the panel as not yet interactive.
        UIAnimationState = false;
        RefreshBuildConfirmUI();
        // Listeners are attached only when the 0.1 second slide completes, so clicks during the
        // animation do nothing.
        MoveBgTransform.DOLocalMoveY(0.0f, 0.1f).OnComplete(() =>
        {
            XPointEvent.AutoAddListener(BgImageObject, OnCloseUIEvent);
            // Uses CurBuildMoney from the refresh above; with too little coin the button stays
            // tinted and gets no listener.
            if (CPlayerController.GetInstance().PlayerData.PlayerCoin - CurBuildMoney >= 0)
            {
                XPointEvent.AutoAddListener(BuildButtonImage.gameObject, OnBuildBuildingEvent);
            }
            UIAnimationState = true;
        });   
    }

    public override void CloseUI()
    {
        // The panel is destroyed through the manager only after the slide-out tween finishes.
        MoveBgTransform.DOLocalMoveY(MoveFromYValue, 0.1f).OnComplete(() => 
        {
            CGameUIManager.GetInstance().DestroyGameUIObject(GameUIEnum.BuildConfirmUI);
        });
    }

    public override void DestroyUI()
    {
        base.DestroyUI();
    }


    private void RefreshBuildConfirmUI()
    {
        // Reset so a failed data lookup cannot leave the previous building's cost.
        CurBuildMoney = -1;
        CBuildingData BuildingData = null;
        CGameMapManager GameMapManager = CGameMapManager.GetInstance();
        if (CGameDataMgr.Instance.BuildingDataMgr.GetBuildingData(CurSelectBuildingID, out BuildingData))
        {
            Text NeedMoney = MoveBgTransform.Find("BtnBuild/Image/NeedMoney").GetComponent<Text>();
            Text BuildInfo = MoveBgTransform.Find("Text_Info").GetComponent<Text>();
            Text BuildTitle = MoveBgTransform.Find("Text_Title").GetComponent<Text>();

            Image BuildingIconImage = MoveBgTransform.Find("Image/BuildingIcon").GetComponent<Image>();
            BuildInfo.text = BuildingData.DesDescribe;
            BuildTitle.text = BuildingData.Name;

            AssetBundle UIAssetBundle = AssetBundleManager.GetAssetBundle(GameDefine.UIAssetBundle);
            if (!string.IsNullOrEmpty(BuildingData.IconPrefab))
            {
                BuildingIconImage.sprite = UIAssetBundle.LoadAsset<Sprite>(BuildingData.IconPrefab);
            }
            // Example: Money 1000 with CostRate 0.15 gives 1000 × 1.15 = 1150; CeilToInt rounds
            // any fraction up, so 1150.5 would become 1151.
            CurBuildMoney = Mathf.CeilToInt(BuildingData.Money * (1 + GameMapManager.CurMapData.CostRate));
            NeedMoney.text = GameCommon.MoneyConvertUnitToText(CurBuildMoney);

            CPlayerController PlayerController = CPlayerController.GetInstance();
            // Entries 2 and 3 of the shared colour list are the unaffordable and affordable tints.
            Color UnActionColor = GameConstant.GetInstance.ColorDataList[2].color;
            Color ActionColor = GameConstant.GetInstance.ColorDataList[3].color;

            // Example: 1200 coin against cost 1150 leaves 50, which is at least 0, so the button
            // gets ActionColor.
            BuildButtonImage.color = PlayerController.PlayerData.PlayerCoin - CurBuildMoney >= 0 ? ActionColor : UnActionColor;
        }
    }

    private void OnCloseUIEvent(GameEventTriggerType eventtype, object message, PointerEventData eventData)
    {
        // Only a pointer click counts; other event types routed here are ignored.
        if (eventtype != GameEventTriggerType.PointerClick)
            return;
        AudioManager.Instance.PlaySound(1000);

        CloseUI();
    }

    private void OnBuildBuildingEvent(GameEventTriggerType eventtype, object message, PointerEventData eventData)
    {
        if (eventtype != GameEventTriggerType.PointerClick)
            return;
        AudioManager.Instance.PlaySound(1000);
        CPlayerController PlayerController = CPlayerController.GetInstance();
        // When ChangePlayerCoin returns false, the event panel's AdvertisingContribution is called
        // with the coin event type.
        if(!PlayerController.PlayerData.ChangePlayerCoin(-CurBuildMoney))
        {
             (CGameUIManager.GetInstance().GetGameUIObject(GameUIEnum.EventUI) as CEventUI).AdvertisingContribution(EventType_Enum.EventType_Coin);             //这里取消了建造
            return;
        }
        // Closing goes through OnCloseUIEvent with the same click type, which plays sound 1000
        // again before CloseUI starts the slide-out.
        OnCloseUIEvent(eventtype, null,null);
        CGameMapManager.GetInstance().LoadGameBuilding(CurSelectBuildingID, true);

        // Task state is rechecked after the building is loaded, so the new building counts before
        // CurTaskAction runs.
        PlayerController.CheckTaskState();
        if (CurTaskAction != null)
        {
            CurTaskAction();
        }
        CGameMapManager.GetInstance().CalculationGameRevenue();                             //重新计算了下当前的总的收益;
    }
}
