/*
 * Builds the map selection screen, where the player buys the next map level with coins and medals.
 * ShowUI instantiates one row per map record showing its status, price and icons, then slides the
 * panel into view. A dictionary links each row's GameObject to its CMapData so later refreshes can
 * revisit all rows. A coin-change listener re-checks the buy buttons; CloseUI removes it, slides
 * the panel back and destroys the screen. Buying deducts coins, raises MapLevel by one, refreshes
 * every row's status and reloads the game map.
 */
using DarkTonic.MasterAudio;
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// 场景强化界面
/// </summary>
public class CSceneUpgradeUI : CBaseUI
{
    //动画对象Y位置
    private float SceneUpgradeY;

    /// <summary>
    /// The panel that the open and close tweens move.
    /// </summary>
    private Transform BgTransform;


    //当前地图数据集合
    private Dictionary<GameObject, CMapData> CurMapDataDictionary = new  Dictionary<GameObject, CMapData>();

    public CSceneUpgradeUI() : base(GameUIEnum.SceneUpgradeUI)
    {

    }



    /// <summary>
    /// 初始化地图数据信息
    /// </summary>
    private void InitMapData()
    {
        Transform GridLayoutContent = BgTransform.Find("Gridlayout/ViewPort/Content");

        //获取当前地图数据集合
        List<CMapData> CurMapDataList;

        CTipsDataMgr TipsDataMgr = CGameDataMgr.Instance.TipsDataMgr;
        CPlayerController PlayerController = CPlayerController.GetInstance();
        // Rows are created in the order of this list.
        CGameDataMgr.Instance.MapDataMgr.GetAllMapData(out CurMapDataList);

        
        var UIBundle = AssetBundleManager.GetAssetBundle(GameDefine.UIAssetBundle);

        foreach (var item in CurMapDataList)
        {
            //实例化对象
            var MapLevelObj = InstantiateUI("MapLevel", GridLayoutContent);

            //这里设置解锁所需的勋章个数
            MapLevelObj.transform.Find("Unlock/Text_Num").GetComponent<Text>().text = item.MedalCondition.ToString();

            //强化的名字
            MapLevelObj.transform.Find("Text_Name").GetComponent<Text>().text = item.Name;

            //地图的描述
            MapLevelObj.transform.Find("Text_Info").GetComponent<Text>().text = item.Describe.Replace("\\n", "\n");
            // Status depends only on MapLevel against the row's Level and is refreshed for every
            // row after a purchase.
            RefreshMapText(MapLevelObj, item);

            //设置按钮的文字
            Text CurLockMoneyText = MapLevelObj.transform.Find("Button_lock/GameObject/Text").GetComponent<Text>();
            CurLockMoneyText.text = item.LockCondition.ToString();
            // A LockCondition of -1 marks a map that cannot be bought: the Lock overlay shows and
            // the buy button is hidden below.
            MapLevelObj.transform.Find("Lock").gameObject.SetActive(item.LockCondition == -1);
            // Rebuilt so the button's layout fits the new price text.
            LayoutRebuilder.ForceRebuildLayoutImmediate(CurLockMoneyText.GetComponent<RectTransform>());

            //现金收益倍率
            MapLevelObj.transform.Find("Image/Text").GetComponent<Text>().text = TipsDataMgr.GetTipsText(2021,item.MoneyRate);

            //设置图片
            MapLevelObj.transform.Find("Image_Icon").GetComponent<Image>().sprite = UIBundle.LoadAsset<Sprite>(item.IconPrefab);

            var UnlockButtonObj = MapLevelObj.transform.Find("Button_lock").gameObject;


            if (item.LockCondition != -1)
            {
                // The buy button is visible only for maps above the current level.
                UnlockButtonObj.SetActive(PlayerController.MapLevel < item.Level);

            }
            else
            {
                UnlockButtonObj.SetActive(false);
            }

            if (PlayerController.MapLevel < item.Level)
            {
                // The price is stored as the name of the button's first child so
                // OnSceneUpgradeEvent can parse it back from the clicked button alone.
                UnlockButtonObj.transform.GetChild(0).name = item.LockCondition.ToString();
                // All three must hold: enough coins, exactly the next level, and enough medals.
                // With MapLevel 2, 600 coins and 4 medals, a level-3 map costing 500 and needing 4
                // medals is clickable, while a level-4 map is visible but disabled.
                UnlockButtonObj.GetComponent<Button>().interactable = (PlayerController.PlayerData.PlayerCoin >= item.LockCondition)
                                                                   && (PlayerController.MapLevel + 1 == item.Level)
                                                                   && !(PlayerController.PlayerData.MedalCount < item.MedalCondition);

                // The button itself is the listener argument, so the handler knows which row was
                // clicked.
                XPointEvent.AutoAddListener(UnlockButtonObj, OnSceneUpgradeEvent, UnlockButtonObj);
            }

            var MapIconParentTransform = MapLevelObj.transform.Find("NewBg");

            foreach (var MapIcon in item.MapIconList)
            {
                InstantiateUI("MapNewObj", MapIconParentTransform).GetComponent<Image>().sprite = UIBundle.LoadAsset<Sprite>(MapIcon);

            }

            //添加当前数据到字典中
            CurMapDataDictionary.Add(MapLevelObj, item);
        }
        // Added once all rows exist, so any coin change re-checks the buttons.
        PlayerController.PlayerData.AddListenerPlayerCoinAction(RefreshUpgradeUI);
    }
    //刷新地图文字
    private void RefreshMapText(GameObject CurMapDataObject, CMapData CurMapData)
    {
        bool ActiveState = false;
        var StatusText = CurMapDataObject.transform.Find("Text_Status").GetComponent<Text>();
        var PlayerController = CPlayerController.GetInstance();
        // Status text shows only for unlocked maps, whose Level is at or below MapLevel.
        if (PlayerController.MapLevel >= CurMapData.Level)
        {
            ActiveState = true;
            //显示已解锁
            uint TipsID = 2019;

            if (PlayerController.MapLevel == CurMapData.Level)
            {
                //显示使用中
                TipsID = 2020;
            }
            StatusText.text = CGameDataMgr.Instance.TipsDataMgr.GetTipsData(TipsID).TipsText;
        }

        StatusText.gameObject.SetActive(ActiveState);

    }

    /// <summary>
    /// 刷新强化UI
    /// </summary>
    private void RefreshUpgradeUI(long Money)
    {
        Transform ChildTransform = null;

        var PlayerController = CPlayerController.GetInstance();
        foreach (var item in CurMapDataDictionary)
        {
            ChildTransform = item.Key.transform.Find("Button_lock");
            // Uses the coin amount passed in by the listener rather than reading player data, and
            // skips buttons already hidden, such as bought or unbuyable maps.
            if (ChildTransform.gameObject.activeSelf)
            {
                ChildTransform.GetComponent<Button>().interactable = (Money >= item.Value.LockCondition)
                                                                   && (item.Value.Level == PlayerController.MapLevel + 1)
                                                                   && (item.Value.MedalCondition <= PlayerController.PlayerData.MedalCount) ? true : false;
            }
        }

    }

    protected override void InitUI() {
        base.InitUI();
        //实例化对象
        RootMainUI = InstantiateUI("MapSelect", "UI");
        //场景强化背景
        BgTransform = RootMainUI.transform.Find("BG");
        // The starting Y is saved so CloseUI can slide the panel back there after ShowUI moved it
        // to 0.
        SceneUpgradeY = BgTransform.localPosition.y;
    }
    public override void ShowUI(bool activeState = true) {
        base.ShowUI(activeState);
        if (activeState)
        {
            // Rows are built each time the screen is shown, after InitUI has created the root.
            InitMapData();
            UIAnimationState = false;

            // The close button is bound only after the 0.2-second slide-in finishes.
            BgTransform.DOLocalMoveY(0, 0.2f).OnComplete(() =>
            {
                UIAnimationState = true;
                //关闭按钮
                XPointEvent.AutoAddListener(BgTransform.Find("Button_Close").gameObject, OnCloseUIEvent);
            });
        }
    }
    public override void CloseUI()
    {
        base.CloseUI();
        // The listener is removed before the slide-out, so coin changes during the animation no
        // longer reach rows about to be destroyed.
        CPlayerController.GetInstance().PlayerData.RemoveListenerPlayerCoinAction(RefreshUpgradeUI);

        BgTransform.DOLocalMoveY(SceneUpgradeY, 0.2f).OnComplete(()=>{
            CGameUIManager.GetInstance().DestroyGameUIObject(GameUIEnum.SceneUpgradeUI);

        });
    }


    private void OnSceneUpgradeEvent(GameEventTriggerType eventtype, object message, PointerEventData eventData)
    {
        if (eventtype != GameEventTriggerType.PointerClick)
        {
            return;
        }

        GameObject OnClickedObject = (GameObject)(message);

        // Respects the interactable state last computed by InitMapData or RefreshUpgradeUI.
        if (!OnClickedObject.GetComponent<Button>().interactable)
        {
            return;
        }

        int CurMapLockMoney;

        // If the child name does not parse as a price, nothing is charged.
        if (!Int32.TryParse(OnClickedObject.transform.GetChild(0).name, out CurMapLockMoney))
        {
            return;
        }

        CPlayerController PlayerController = CPlayerController.GetInstance();

        // If the coin change is refused, nothing else changes.
        if (!PlayerController.PlayerData.ChangePlayerCoin(-CurMapLockMoney))
        {
            return;
        }

        // The hidden button cannot be bought twice, and RefreshUpgradeUI now skips it.
        OnClickedObject.SetActive(false);

        // After the increment, the following map becomes the MapLevel + 1 candidate.
        PlayerController.MapLevel += 1;

        foreach (var item in CurMapDataDictionary)
        {
            RefreshMapText(item.Key, item.Value);
        }
        CGameController.GetInstance().LoadGameMap();
    }

    //关闭选项
    private void OnCloseUIEvent(GameEventTriggerType eventtype, object message, PointerEventData eventData)
    {
        if (eventtype != GameEventTriggerType.PointerClick)
        {
            return;
        }
        CloseUI();
        AudioManager.Instance.PlaySound(1000);
    }
}
