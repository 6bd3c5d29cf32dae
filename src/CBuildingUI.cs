/*
 * Drives a building's upgrade panel. InitBuildingData stores the building, its layout data and an
 * optional task, and ShowUI then rebuilds one toggle row per furniture item through
 * RefreshBuilding and zooms the camera in. Selecting a row runs OnBuildingIconClickEvent, which
 * uses RefreshFurniture to fill the detail area, swap the item's materials for a preview and store
 * its price in CurBuildMoney. The build button then spends that stored price in
 * OnBuildingClickEvent, so the price must be refreshed for the selected item before it is charged.
 * Coin and diamond listeners re-run RefreshAllFurnitureUI to recolour affordability on every row.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using XLua;

//建筑界面
[Hotfix(HotfixFlag.Stateless)]
public class CBuildingUI : CBaseUI {
    // 建筑升级等级(|累计| / |最大等级|)
    private float CurBuildingLevel = 0f;
    // 建筑最大等级(累计最大等级)
    private float MaxBuildingLevel = 0f;
    /// <summary>
    /// Show slides the panel's local Y to MoveFromYValue (panel height plus its starting Y), and
    /// close slides it to minus the height; both are set once in InitUI.
    /// </summary>
    private float MoveFromYValue;
    private float MoveToYValue;
    // 升级建筑需要消耗的金币
    private long CurBuildMoney = 0L;

    // mainCamera的FOV值
    private float CurCameraFov = 0f;
    private bool CurObjectClickState = false;

    private Image CurSubLevelImage = null;
    private Text CurSubLevelText = null;
    private Camera MainCamera = null;

    /// <summary>
    /// Original materials of the previewed object, stored in renderer traversal order so
    /// RefreshBuildMaterial can put them back slice by slice.
    /// </summary>
    private List<Material> CurPreCreatedMaterialList = new List<Material>();
    /// <summary>
    /// Maps furniture ID to its row object; its keys always match CurObjectUpCostPowerDictionary
    /// because both are filled together in RefreshBuilding.
    /// </summary>
    private Dictionary<int, GameObject> CurBuildingDictionary = new Dictionary<int, GameObject>();
    // 当前建筑物物品对象升级需要消耗的次数影响的数值
    private Dictionary<int, float> CurObjectUpCostPowerDictionary = new Dictionary<int, float>();
    // 选中对象
    private CFurniture CurOldFurniture = null;
    /// <summary>
    /// Set by InitBuildingData and cleared by CloseUI; RefreshAllFurnitureUI returns early while it
    /// is null, so balance changes are ignored after closing.
    /// </summary>
    private CBuildingData CurBuildingData = null;
    /// <summary>
    /// When non-null, RefreshBuilding selects the row that the task targets instead of the first
    /// row.
    /// </summary>
    private CTaskData CurTaskData = null;
    private UnityEngine.Events.UnityAction CurTaskAction = null;
    /// <summary>
    /// Live building on the map; supplies furniture lookups by building ID, property totals and
    /// saving.
    /// </summary>
    private CBuildingBase CurBuilding = null;

    private Transform BuildingViewTransform;
    private Transform WorkerViewTransform;
    private Transform BuildingObjectParentPoint;
    private Transform ObjectTransform;
    private Transform BuildingTransform;
    private Transform BgTransform;
    private Transform BgCloseEventTransform;
    //当前选中的Object
    private GameObject CurSelectObject = null;
    /// <summary>
    /// Either a freshly instantiated ghost prefab (for unbuilt furniture) or the furniture's live
    /// object; RefreshBuildMaterial destroys or restores it.
    /// </summary>
    private GameObject CurPreCreatedObject = null;
    private ToggleGroup BuildToggleGroup = null;

    public CBuildingUI () : base (GameUIEnum.BuildingUI) {

    }

    /// <summary>
    /// Must run before ShowUI, because RefreshBuilding does nothing unless both the building data
    /// and the map building were found here. With TaskID left at 0, the task lookup decides whether
    /// CurTaskData is null, and null means plain upgrade mode.
    /// </summary>
    public void InitBuildingData (int BuildingID, int TaskID = 0, UnityEngine.Events.UnityAction TaskAction = null) {
        CurTaskAction = TaskAction;
        CGameDataMgr.Instance.BuildingDataMgr.GetBuildingData (BuildingID, out CurBuildingData);
        CGameMapManager.GetInstance ().GetBuilding (BuildingID, out CurBuilding);
        CGameDataMgr.Instance.TaskDataMgr.GetTaskData (TaskID, out CurTaskData);
    }
    //-------------------------------------------------------------------------
    /// <summary>
    /// 刷新Building 
    /// </summary>
    private void RefreshBuilding () {
        // With no data the old rows stay as they were and nothing is selected.
        if (CurBuildingData == null || CurBuilding == null) {
            return;
        }

        CurBuildingDictionary.Clear ();
        CurObjectUpCostPowerDictionary.Clear ();

        // Default objects come first, so they get the first rows and are the first candidates for
        // selection.
        List<CBuildingObjectData> RefreshList = new List<CBuildingObjectData> (CurBuildingData.DefaultObjectIDList);
        RefreshList.AddRange (CurBuildingData.ObjectIDList);
        // Both totals are rebuilt from scratch here; RefreshBuildingLevel later divides them.
        MaxBuildingLevel = CurBuildingLevel = 0;

        int SelectObjectid = -1;
        int CachePos = 0;
        Toggle _BuildingToggle = null;
        GameObject _CurBuildingObject = null;
        CPlayerController PlayerController = CPlayerController.GetInstance ();

        CObjectDataMgr _ObjectDataMgr = CGameDataMgr.Instance.ObjectDataMgr;

        AssetBundle _AssetBundle = AssetBundleManager.GetAssetBundle (GameDefine.UIAssetBundle);
        
        foreach (CBuildingObjectData Data in RefreshList) {
            // Items unlocked on a map level above the player's are left out of the list and out of
            // the level totals.
            if (Data.MapLevel > PlayerController.MapLevel) {
                continue;
            }
            // When an ID appears twice, the first entry keeps the row and later ones are only
            // logged.
            if (CurBuildingDictionary.ContainsKey (Data.ID)) {
                DebugLog.LogError (string.Format ("物品对象ID ={0}在数据表中重复!!!", Data.ID));
                continue;
            }
            CFurniture _Furniture = null;
            if (!CGameMapManager.GetInstance ().GetFurniture (CurBuildingData.ID, Data.ID, out _Furniture)) {
                continue;
            }
            // Picks the data level the next action targets: 0 becomes 1 (build), otherwise current
            // plus one capped at MaxLevel. For example, level 4 of 5 gives 5, and level 5 gives
            // Clamp(6,5,5)=5.
            int Level = _Furniture.CurLevel;
            if (Level == 0) {
                Level = 1;
            } else {
                Level = Mathf.Clamp (Level + 1, Level, _Furniture.MaxLevel);
            }
            CObjectData _OutObjectData = null;
            // Object data is keyed by ID / 100 (integer division), e.g. ID 30102 looks up 301 at
            // the chosen level.
            if (!_ObjectDataMgr.GetObjectData (Data.ID / 100, Level, out _OutObjectData)) {
                DebugLog.LogError (string.Format ("物品对象ID ={0}数据表查找不到!!!", Data.ID));
                continue;
            }
            // Rows are pooled: existing children are reused by position and get their old
            // listeners removed, and new ones are created only when the pool runs out.
            if (CachePos < BuildingObjectParentPoint.childCount) {
                _CurBuildingObject = BuildingObjectParentPoint.GetChild (CachePos).gameObject;
                _CurBuildingObject.SetActive (true);
                _BuildingToggle = _CurBuildingObject.GetComponent<Toggle> ();
                _BuildingToggle.onValueChanged.RemoveAllListeners ();
            } else {
                _CurBuildingObject = GameMain.instantiate (_AssetBundle.LoadAsset ("ObjInfo")) as GameObject;
                _CurBuildingObject.transform.SetParent (BuildingObjectParentPoint, false);
                _BuildingToggle = _CurBuildingObject.GetComponent<Toggle> ();
                // Only new rows need the group; reused rows already belong to it.
                _BuildingToggle.group = BuildToggleGroup;
            }
            // Row price: ceil(Money × UpCostPower), then scaled by (1 + map CostRate) × (1 −
            // building discount attribute) and truncated by the long cast. For example, 100 × 1.5
            // = 150, then 150 × 1.2 × 0.9 = 162. CurBuildMoney is overwritten per row here and
            // reset for the selected item by RefreshFurniture.
            CurBuildMoney = Mathf.CeilToInt (_OutObjectData.Money * Data.UpCostPower);
            CurBuildMoney = (long) (CurBuildMoney * (1 + CGameMapManager.GetInstance ().CurMapData.CostRate) * (1 - PlayerController.PlayerData.GetAttributeValue (PropertyType_Enum.BuildingConsumptionType)));
            // Sums use the real current level, not the targeted one, so a building with rows at
            // levels 2, 0, 4 and max 5 each reads 6/15.
            MaxBuildingLevel += _Furniture.MaxLevel;
            CurBuildingLevel += _Furniture.CurLevel;

            CurrencyType _CurrencyType = CurrencyType.Gold;
            // Gold affordability is computed first and replaced when the item costs diamonds,
            // because a diamond price takes over from the coin price.
            bool CurrencyState = (PlayerController.PlayerData.PlayerCoin - CurBuildMoney) >= 0;
            if (_OutObjectData.Diamond > 0) {
                _CurrencyType = CurrencyType.Diamond;
                CurrencyState = (PlayerController.PlayerData.PlayerDiamond - _OutObjectData.Diamond) >= 0;
            }
            // The lock must be set before RefreshFurnitureUI, which reads Image_Lock's active
            // state to decide whether to show the add marker.
            _CurBuildingObject.transform.Find ("Image_Lock").gameObject.SetActive (Data.ObstacleID > 0 && !PlayerController.IsBuildingObstacleState (Data.ObstacleID));
            RefreshFurnitureUI (_CurBuildingObject, _Furniture, CurrencyState, _CurrencyType);
            Image LockImage = _CurBuildingObject.transform.Find ("Image_Lock").GetComponent<Image> ();
            Image IconImage = _CurBuildingObject.transform.Find ("ObjIcon").GetComponent<Image> ();
            IconImage.sprite = _AssetBundle.LoadAsset<Sprite> (_OutObjectData.IconPrefab);
            // Local copy so each listener closure keeps its own row's ID.
            int BuildingID = Data.ID;
            LockImage.color = GameConstant.GetInstance.ColorDataList[1].color;
            // On select it loads the item into the detail area; on deselect it recolours the icon
            // by built state. Diamond items always take palette entry 7, and the lock tint follows
            // the toggle state.
            _BuildingToggle.onValueChanged.AddListener ((bool ActiveState) => {
                Color CurColor = GameConstant.GetInstance.ColorDataList[0].color;
                if (ActiveState) {
                    OnBuildingIconClickEvent (BuildingID);
                } else {
                    CurColor = _Furniture.IsUnbuiltState () ? GameConstant.GetInstance.ColorDataList[6].color : GameConstant.GetInstance.ColorDataList[1].color;
                }
                if (_OutObjectData.Diamond > 0) {
                    CurColor = GameConstant.GetInstance.ColorDataList[7].color;
                }
                IconImage.color = CurColor;
                LockImage.color = ActiveState ? GameConstant.GetInstance.ColorDataList[4].color : GameConstant.GetInstance.ColorDataList[1].color;
                XPointEvent.ExecuteCallBackState = true;
            });

            // Both dictionaries are added in the same step; RefreshAllFurnitureUI indexes the cost
            // dictionary by row key and relies on this pairing.
            CurBuildingDictionary.Add (Data.ID, _CurBuildingObject);
            CurObjectUpCostPowerDictionary.Add (Data.ID, Data.UpCostPower);
            //如果是普通升级建筑系统
            if (CurTaskData == null) {
                // In plain mode only the first accepted row is switched on.
                _BuildingToggle.isOn = SelectObjectid < 0;
                if (SelectObjectid < 0) {
                    SelectObjectid = Data.ID;
                }
            }
            //如果是需要处理任务系统
            else {
                _BuildingToggle.isOn = false;
                // In task mode the first row whose object data ID equals the task's object and
                // whose level is still below the task's target is selected, and every other row
                // stays off.
                if (SelectObjectid < 0 && CurTaskData.ObjectID == _OutObjectData.ID && _Furniture.CurLevel < CurTaskData.ObjectParam) {
                    SelectObjectid = Data.ID;
                    _BuildingToggle.isOn = true;
                }
            }
            // Keeps sibling order equal to list order, so pooled rows line up with the data.
            _CurBuildingObject.transform.SetSiblingIndex (CachePos);
            CachePos++;
        }
        // Pool rows beyond the current count are hidden rather than destroyed.
        while (CachePos < BuildingObjectParentPoint.childCount) {
            BuildingObjectParentPoint.GetChild (CachePos++).gameObject.SetActive (false);
        }
        // Guards the division in RefreshBuildingLevel when no item passed the filters.
        if (MaxBuildingLevel == 0) {
            MaxBuildingLevel = 1;
        }
        RefreshBuildingLevel ();
        // Fills the detail area for the chosen row; -1 is passed when no row was selected.
        OnBuildingIconClickEvent (SelectObjectid);
        //刷新通用信息
        BuildingTransform.Find ("Text_Name").GetComponent<Text> ().text = CurBuildingData.Name;
    }
    /// <summary>
    /// 刷新等级相关信息
    /// </summary>
    private void RefreshBuildingLevel () {
        // For example, 6 of 15 gives 0.4, shown as "40%" (ceil of 40) and as a 0.4 fill.
        float Rate = CurBuildingLevel / MaxBuildingLevel;
        BuildingTransform.Find ("Text_LV").GetComponent<Text> ().text = string.Format ("{0}%", Mathf.CeilToInt (Rate * 100));
        BuildingTransform.Find ("ImageLvBG/ImageLvRate").GetComponent<Image> ().fillAmount = Rate;
    }
    /// <summary>
    /// Ends the current preview and, if a furniture item is given, starts a new one. Calling it
    /// with no arguments, as CloseUI and a level-up do, only restores.
    /// </summary>
    private void RefreshBuildMaterial (CFurniture CurFurniture = null, string PrefabName = null) {
        AssetBundle _AssetBundle = AssetBundleManager.GetAssetBundle (GameDefine.BuildingAssetBundle);
        // The restore runs only when an earlier RefreshFurniture recorded CurOldFurniture; an
        // unbuilt preview was a temporary instance, so it is destroyed instead of restored.
        if (CurPreCreatedObject != null && CurOldFurniture != null) {
            if (CurOldFurniture.CurLevel == 0) {
                GameObject.Destroy (CurPreCreatedObject);
            } else {
                int MaterialIndex = 0;
                foreach (MeshRenderer _MeshRenderer in CurPreCreatedObject.GetComponentsInChildren<MeshRenderer>()) {
                    if (_MeshRenderer.name.Equals ("shadow.002")) {
                        _MeshRenderer.gameObject.SetActive (true);
                    } else {
                        // Hands each renderer back its slice of the saved list. This depends on
                        // the same GetComponentsInChildren order and the same material counts as
                        // when the list was saved.
                        _MeshRenderer.materials = CurPreCreatedMaterialList.GetRange (MaterialIndex, _MeshRenderer.materials.Length).ToArray ();
                        MaterialIndex += _MeshRenderer.materials.Length;
                    }
                }
            }
            CurPreCreatedMaterialList.Clear ();

            CurOldFurniture = null;
        }

        if (CurFurniture == null) {
            return;
        }

        // Unbuilt items get a ghost copy of the level prefab under the furniture's root, and built
        // items preview their real object.
        if (CurFurniture.CurLevel == 0) {
            CurPreCreatedObject = GameMain.instantiate (_AssetBundle.LoadAsset (PrefabName)) as GameObject;
            CurPreCreatedObject.transform.SetParent (CurFurniture.ParentRootTransform, false);
        } else {
            CurPreCreatedObject = CurFurniture.FurnitureObject;
        }
        bool LockState = false;

        if (CurBuildingDictionary.ContainsKey (CurFurniture.ID)) {
            LockState = CurBuildingDictionary[CurFurniture.ID].transform.Find ("Image_Lock").gameObject.activeSelf;
        }

        // A locked row's preview is hidden, reading the same Image_Lock state that RefreshBuilding
        // set.
        CurPreCreatedObject.SetActive (!LockState);
        CurPreCreatedMaterialList.Clear ();
        foreach (MeshRenderer _MeshRenderer in CurPreCreatedObject.GetComponentsInChildren<MeshRenderer>()) {
            if (_MeshRenderer.name.Equals ("shadow.002")) {
                // The shadow renderer is hidden only for unbuilt ghosts and is switched back on at
                // restore; it is never recoloured.
                _MeshRenderer.gameObject.SetActive (CurFurniture.CurLevel != 0);
            } else {
                // Originals are saved before replacement; every slot gets "Blending" when unbuilt
                // or "Objflicker" when built.
                CurPreCreatedMaterialList.AddRange (_MeshRenderer.materials);
                Material[] _Material = new Material[_MeshRenderer.materials.Length];
                for (int i = 0; i < _MeshRenderer.materials.Length; i++) {
                    _Material[i] = _AssetBundle.LoadAsset<Material>(CurFurniture.CurLevel == 0 ? "Blending" : "Objflicker");
                }
                _MeshRenderer.materials = _Material;
            }
        }
    }
    private void RefreshSubLevelFillAmount(float CurSubLevel, float MaxSubLevel) {
        // A zero or negative maximum is shown as 1 so the division stays finite.
        if (MaxSubLevel <= 0) {
            MaxSubLevel = 1;
        }
        // DOKill(true) completes any running fill tween before a new one starts, so rapid clicks
        // do not stack tweens. For example, 2 of 5 tweens to 0.4 after 0.1 s and shows "2/5".
        CurSubLevelImage.DOKill(true);
        CurSubLevelImage.DOFillAmount(CurSubLevel / MaxSubLevel, 0.3f).SetDelay(0.1f);
        CurSubLevelText.text = string.Format("{0}/{1}", CurSubLevel, MaxSubLevel);
    }

    /// <summary>
    /// Fills the detail area for one item, sets CurBuildMoney to its next price, and restarts the
    /// preview. The name, icon and description come from the current level (at least 1).
    /// </summary>
    private void RefreshFurniture (CFurniture Furniture) {
        CObjectData _OutObjectData = null;
        int Level = Furniture.CurLevel;
        if (Level <= 0) {
            Level = 1;
        }
        if (!CGameDataMgr.Instance.ObjectDataMgr.GetObjectData (Furniture.ID / 100, Level, out _OutObjectData)) {
            return;
        }
        bool UpgradeState = Furniture.IsUpgradeState ();
        bool UnbuiltState = Furniture.IsUnbuiltState ();
        AssetBundle _AssetBundle = AssetBundleManager.GetAssetBundle (GameDefine.UIAssetBundle);
        // The preview must be replaced before CurOldFurniture is updated, so the restore step acts
        // on the previously selected item.
        RefreshBuildMaterial (Furniture, _OutObjectData.ObjectPrefab);
        CurOldFurniture = Furniture;
        //第一区域
        ObjectTransform.Find ("ObjName").GetComponent<Text> ().text = _OutObjectData.Name; //物品名称
        ObjectTransform.Find ("ObjInfo").GetComponent<Text> ().text = _OutObjectData.Describe; //物品描述
        ObjectTransform.Find ("ObjImage").GetComponent<Image> ().sprite = _AssetBundle.LoadAsset<Sprite> (_OutObjectData.IconPrefab);

        Component _BuildButton = ObjectTransform.Find ("btn_build/Button_build");
        _BuildButton.gameObject.SetActive (UpgradeState);
        ObjectTransform.Find ("btn_build/GameObject").gameObject.SetActive (!UpgradeState); //最大等级星星
        // Button caption is the game's build or upgrade wording, chosen by the unbuilt state.
        ObjectTransform.Find ("btn_build/Button_build/Text").GetComponent<Text> ().text = UnbuiltState ? "建造" : "升级";

        //第二区域
        bool LockState = false;

        if (CurBuildingDictionary.ContainsKey (Furniture.ID)) {
            LockState = CurBuildingDictionary[Furniture.ID].transform.Find ("Image_Lock").gameObject.activeSelf;
        }
        // Locked items show the lock panel and the clean button, which leads to
        // OnBuildingCleanClickEvent.
        ObjectTransform.Find ("ObjAttributeLock").gameObject.SetActive (LockState);
        ObjectTransform.Find ("btn_Clean").gameObject.SetActive (LockState);

        //第三区域
        CurBuildMoney = _OutObjectData.Money;
        // Built items are priced from the next level's data when it exists; at the top level the
        // current data is kept, so price and sub-level bar use it.
        if (!UnbuiltState) {
            CObjectData NewObjectData = null;
            if (CGameDataMgr.Instance.ObjectDataMgr.GetObjectData (Furniture.ID / 100, Level + 1, out NewObjectData)) {
                _OutObjectData = NewObjectData;
                CurBuildMoney = _OutObjectData.Money;
            }
        }

        RefreshSubLevelFillAmount(Furniture.CurSubLevel, _OutObjectData.SubLevel);

        if (CurObjectUpCostPowerDictionary.ContainsKey(Furniture.ID)) {
            // Same formula as the row price, but the final step rounds up instead of truncating.
            // For example, 100 × 1.5 = 150, then 150 × 1.2 × 0.9 = 162.
            CurBuildMoney = Mathf.CeilToInt (CurBuildMoney * CurObjectUpCostPowerDictionary[Furniture.ID]);
        }
        CurBuildMoney = Mathf.CeilToInt (CurBuildMoney * (1 + CGameMapManager.GetInstance ().CurMapData.CostRate) * (1 - CPlayerController.GetInstance ().PlayerData.GetAttributeValue (PropertyType_Enum.BuildingConsumptionType)));
        CPlayerController _PlayerController = CPlayerController.GetInstance ();
        string MoneyPrefabName = "CashIcon";
        bool MoneyState = (_PlayerController.PlayerData.PlayerCoin - CurBuildMoney) >= 0;
        // A diamond price replaces the coin price outright, with no multipliers, and later drives
        // which balance OnBuildingClickEvent charges.
        if (_OutObjectData.Diamond > 0) {
            MoneyPrefabName = "zs 1";
            CurBuildMoney = _OutObjectData.Diamond;
            MoneyState = (_PlayerController.PlayerData.PlayerDiamond - CurBuildMoney) >= 0;
        }
        ObjectTransform.Find ("btn_build/Button_build/Image/Image").GetComponent<Image> ().sprite = _AssetBundle.LoadAsset<Sprite> (MoneyPrefabName);
        Text _NeedMoneyText = ObjectTransform.Find ("btn_build/Button_build/Image/NeedMoney").GetComponent<Text> ();
        _NeedMoneyText.text = GameCommon.MoneyConvertUnitToText (CurBuildMoney);
        // The price text changes width, so the layout is rebuilt at once to keep the icon and text
        // aligned.
        LayoutRebuilder.ForceRebuildLayoutImmediate (_NeedMoneyText.GetComponent<RectTransform> ());
        Color ErrorColor = GameConstant.GetInstance.ColorDataList[2].color;
        Color SuccColor = GameConstant.GetInstance.ColorDataList[3].color;
        _BuildButton.GetComponent<Image> ().color = MoneyState ? SuccColor : ErrorColor;

        //第四个区域
        //刷新等级相关信息 
        RefreshBuildingLevel ();

        Transform RootTransform = ObjectTransform.Find ("ObjAttribute");
        // The item's own properties and the building's totals are both shown with next-level
        // deltas from the same object data.
        RefreshFurnitureProperty (Furniture.ArticlePropertyDictionary, _OutObjectData, UpgradeState, RootTransform);
        RootTransform = BuildingTransform.Find ("BuildingAttribute");
        RefreshFurnitureProperty (CurBuilding.PropertyDictionary, _OutObjectData, UpgradeState, RootTransform);
    }

    /// <summary>
    /// Fills one property panel: one row per dictionary entry, in dictionary order, reusing
    /// children by index, creating "Attribute" rows when short and hiding the rest.
    /// </summary>
    private void RefreshFurnitureProperty (Dictionary<ArticlePropertyType_Enum, float> PropertyDictionary, CObjectData ObjectData, bool UpgradeState, Transform PropertyTransform) {
        int Pos = 0;
        int Index = 0;
        Sprite _Sprite;
        GameObject _PropertyDemo;
        // Indexed by the property enum's integer value; index 0 has no icon, and values from 3 up
        // get a null sprite.
        string[] PropertyNamePrefab = { "", "Money_2", "Clock_room" };

        string Tips = string.Empty;
        CLocalPlayerData PlayerData = CPlayerController.GetInstance().PlayerData;
        CTipsDataMgr _TipsDataMgr = CGameDataMgr.Instance.TipsDataMgr;
        CMapData MapData = CGameMapManager.GetInstance().CurMapData;
        AssetBundle _AssetBundle = AssetBundleManager.GetAssetBundle (GameDefine.UIAssetBundle);

        foreach (KeyValuePair<ArticlePropertyType_Enum, float> ArticlePropertyPair in PropertyDictionary) {
            Pos = (int) ArticlePropertyPair.Key;
            if (Index < PropertyTransform.childCount) {
                _PropertyDemo = PropertyTransform.GetChild (Index).gameObject;
                _PropertyDemo.SetActive (true);
            } else {
                _PropertyDemo = GameMain.instantiate (_AssetBundle.LoadAsset ("Attribute")) as GameObject;
                _PropertyDemo.transform.SetParent (PropertyTransform, false);
            }
            _Sprite = null;
            if (Pos < PropertyNamePrefab.Length) {
                _Sprite = _AssetBundle.LoadAsset<Sprite> (PropertyNamePrefab[Pos]);
            }
            _PropertyDemo.transform.Find ("Image").GetComponent<Image> ().sprite = _Sprite;

            float GoldBase = 0.0f;
            float ObjRateBase = 1.0f;
            float TotalMultipleSection = 0;
            string _Operation = string.Empty;
            if (Pos == (int) ArticlePropertyType_Enum.MoneyType) {
                // Money rows show value × (1 + building revenue attribute + medal income rate +
                // map money rate), e.g. 10 × (1 + 0.1 + 0.05 + 0.15) = 13.
                ObjRateBase = 1 + PlayerData.GetAttributeValue (PropertyType_Enum.ConstructionRevenueType) + PlayerData.MedalIncomeRate + MapData.MoneyRate;
                GoldBase = ArticlePropertyPair.Value * ObjRateBase;
            } else if (Pos == (int) ArticlePropertyType_Enum.InteractionTime) {
                ObjRateBase = CurBuilding.GetBuildingInteractionTimePercentage ();
                // Interaction rows show (base interaction time + building bonus time) × the
                // building's time percentage. Other property types show 0 with rate 1.
                GoldBase = (CurBuildingData.InteractiveTime + CurBuilding.GetBuildingInteractionTime ()) * ObjRateBase;
            }

            // When an upgrade is possible and the next data changes this property, tip 2003 shows
            // the base, a sign and the scaled size of the change; otherwise tip 2000 shows the
            // base alone.
            if (UpgradeState) {
                if (ObjectData.AttributeDictionary.ContainsKey (Pos)) {
                    TotalMultipleSection = ObjectData.AttributeDictionary[Pos] * ObjRateBase;
                }

                if (TotalMultipleSection != 0) {
                    _Operation = (TotalMultipleSection >= 0) ? "+" : "-";
                    Tips = _TipsDataMgr.GetTipsText (2003, GoldBase, _Operation, Mathf.Abs(TotalMultipleSection));
                    
                } else {
                    Tips = _TipsDataMgr.GetTipsText (2000, GoldBase);
                }
            } else {
                Tips = _TipsDataMgr.GetTipsText (2000, GoldBase);
            }
            
            Transform TextBgTransform = _PropertyDemo.transform.Find ("TextBg");
            TextBgTransform.Find ("Text").GetComponent<Text> ().text = Tips;
            Index++;
            // The inner text box is rebuilt before its row so the row is sized from the new text
            // size.
            LayoutRebuilder.ForceRebuildLayoutImmediate (TextBgTransform.GetComponent<RectTransform> ());
            //重新更新布局
            LayoutRebuilder.ForceRebuildLayoutImmediate (_PropertyDemo.GetComponent<RectTransform> ());
        }
        while(Index < PropertyTransform.childCount) {
            PropertyTransform.GetChild (Index).gameObject.SetActive (false);
            Index++;
        }
    }

    /// <summary>
    /// 刷新家具UI信息
    /// </summary>
    /// <param name="BuildingObject"></param>
    /// <param name="Furniture"></param>
    /// <param name="CurrencyState"></param>
    /// <param name="CurrencyType"></param>
    private void RefreshFurnitureUI (GameObject BuildingObject, CFurniture Furniture, bool CurrencyState, CurrencyType CurrencyType) {
        if (BuildingObject == null || Furniture == null) {
            return;
        }
        //refresh 图片 刷新家具等级
        BuildingObject.transform.Find ("Image_up/Text_Lev").GetComponent<Text> ().text = Furniture.CurLevel > 0 ? Furniture.CurLevel.ToString () : string.Empty;
        //refresh 是否可建造
        Transform ArrowImageTransform = BuildingObject.transform.Find ("Image_up/Image_arrow");
        bool UnbuiltState = Furniture.IsUnbuiltState ();
        bool UpgradeState = Furniture.IsUpgradeState ();
        ArrowImageTransform.gameObject.SetActive (UpgradeState);
        Transform BackImageTransform = BuildingObject.transform.Find ("Image_up");
        BackImageTransform.gameObject.SetActive (!UnbuiltState);
        // The back plate uses palette entry 3 only when the item is both affordable and
        // upgradeable, otherwise entry 4.
        BackImageTransform.GetComponent<Image> ().color = CurrencyState && UpgradeState ? GameConstant.GetInstance.ColorDataList[3].color : GameConstant.GetInstance.ColorDataList[4].color;
        //refresh 刷新家具锁状态
        Image AddImage = BuildingObject.transform.Find ("Image_Add").GetComponent<Image> ();
        Image LockImage = BuildingObject.transform.Find ("Image_Lock").GetComponent<Image> ();
        AddImage.gameObject.SetActive (!LockImage.gameObject.activeSelf && UnbuiltState);
        Image IconImage = BuildingObject.transform.Find ("ObjIcon").GetComponent<Image> ();
        AddImage.color = CurrencyState ? GameConstant.GetInstance.ColorDataList[3].color : GameConstant.GetInstance.ColorDataList[2].color;
        BuildingObject.GetComponent<Image> ().color = UnbuiltState ? GameConstant.GetInstance.ColorDataList[4].color : GameConstant.GetInstance.ColorDataList[5].color;

        // The selected row keeps entry 0; a diamond price overrides any of these icon colours.
        if(CurSelectObject == BuildingObject) {
            IconImage.color = GameConstant.GetInstance.ColorDataList[0].color;
        } else if (UnbuiltState) {
            IconImage.color = GameConstant.GetInstance.ColorDataList[6].color;
        } else {
            IconImage.color = GameConstant.GetInstance.ColorDataList[1].color;
        }

        if(CurrencyType == CurrencyType.Diamond) {
            IconImage.color = GameConstant.GetInstance.ColorDataList[7].color;
        }
    }
    /// <summary>
    /// Registered in InitUI for coin and diamond changes, so every visible row is re-evaluated
    /// against the live balance. The passed amount is replaced by balances read here.
    /// </summary>
    private void RefreshAllFurnitureUI(long Money) {
        if (CurBuildingData == null) {
            return;
        }

        long UpgradeCost = 0;
        int _Level = 0;
        Money = CPlayerController.GetInstance().PlayerData.PlayerCoin;
        CFurniture _Furniture = null;
        CObjectData _ObjectData = null;
        CObjectDataMgr _ObjectDataMgr = CGameDataMgr.Instance.ObjectDataMgr;

        foreach (KeyValuePair<int, GameObject> Pair in CurBuildingDictionary) {
            if (!CGameMapManager.GetInstance().GetFurniture(CurBuildingData.ID, Pair.Key, out _Furniture)) {
                continue;
            }
            //如果当前等级为0则为等级1
            if (_Furniture.CurLevel == 0) {
                _Level = 1;
            } else {
                // Same target level as in RefreshBuilding: 0 becomes 1, otherwise the next level
                // capped at MaxLevel.
                _Level = Mathf.Clamp(_Furniture.CurLevel + 1, 1, _Furniture.MaxLevel); 
            }
            if (!_ObjectDataMgr.GetObjectData(Pair.Key / 100, _Level, out _ObjectData)) {
                continue;
            }
            CurrencyType _CurrencyType = CurrencyType.Gold;
            if (_ObjectData.Diamond > 0) {
                _CurrencyType = CurrencyType.Diamond;
                Money = CPlayerController.GetInstance().PlayerData.PlayerDiamond;
            } else {
                Money = CPlayerController.GetInstance().PlayerData.PlayerCoin;
            }
            // The selected row reuses the price RefreshFurniture computed and also recolours the
            // build button, keeping the button and the row consistent.
            if (CurSelectObject == Pair.Value) {
                UpgradeCost = CurBuildMoney;
                Color ErrorColor = GameConstant.GetInstance.ColorDataList[2].color;
                Color SuccColor = GameConstant.GetInstance.ColorDataList[3].color;
                ObjectTransform.Find("btn_build/Button_build").GetComponent<Image>().color = (Money - UpgradeCost) >= 0 ? SuccColor : ErrorColor;
            } else if (_CurrencyType == CurrencyType.Diamond) {
                UpgradeCost = _ObjectData.Diamond;
            } else {
                // Other rows recompute the gold price; this formula also adds the building's
                // upgrade cost percentage to the map rate.
                UpgradeCost = Mathf.CeilToInt(_ObjectData.Money * CurObjectUpCostPowerDictionary[Pair.Key]);
                UpgradeCost = Mathf.CeilToInt(UpgradeCost * (1 + CGameMapManager.GetInstance().CurMapData.CostRate + CurBuilding.GetBuildingUpgradeCostPercentage()) * (1 - CPlayerController.GetInstance().PlayerData.GetAttributeValue(PropertyType_Enum.BuildingConsumptionType)));
            }
            bool CurrencyState = (Money - UpgradeCost) >= 0;
            RefreshFurnitureUI(Pair.Value, _Furniture, CurrencyState, _CurrencyType);
        }
    }
    //-------------------------------------------------------------------------
    protected override void InitUI () {
        base.InitUI ();
        // The camera is fetched once and kept across re-inits.
        if (MainCamera == null) {
            MainCamera = GameMain.MainCamera.GetComponent<Camera> ();
        }
        RootMainUI = InstantiateUI ("BuildingPop", "UI");
        BgTransform = RootMainUI.transform.Find ("Bg");
        BgCloseEventTransform = RootMainUI.transform.Find ("Bg_Close");
        // MoveToYValue is the panel height, and MoveFromYValue is that height plus the panel's
        // starting Y.
        MoveToYValue = BgTransform.GetComponent<RectTransform> ().rect.height;
        MoveFromYValue = MoveToYValue + BgTransform.localPosition.y;
        BuildingViewTransform = RootMainUI.transform.Find ("Bg/BuildingContent");
        WorkerViewTransform = RootMainUI.transform.Find ("Bg/Stafff");
        // Only the building view is used; the staff tab and view are hidden.
        WorkerViewTransform.gameObject.SetActive (false);
        BuildingViewTransform.gameObject.SetActive (true);
        RootMainUI.transform.Find ("Bg/ToggleTag/Toggle_Staff").gameObject.SetActive (false);
        BuildingObjectParentPoint = BuildingViewTransform.Find ("BuildLayout/Viewport/Content");
        ObjectTransform = BuildingViewTransform.Find ("ObjInfo");
        BuildingTransform = BuildingViewTransform.Find ("BuildInfo");
        BuildToggleGroup = BuildingObjectParentPoint.GetComponent<ToggleGroup> ();

        CLocalPlayerData _LocalPlayerData = CPlayerController.GetInstance().PlayerData;
        // Listeners are added on every InitUI call.
        _LocalPlayerData.AddListenerPlayerCoinAction(RefreshAllFurnitureUI);
        _LocalPlayerData.AddListenerPlayerDiamondAction(RefreshAllFurnitureUI);

        CurSubLevelImage = ObjectTransform.Find("Image/sub_Lv").GetComponent<Image>();
        CurSubLevelText = ObjectTransform.Find("Image/sub_Lv/ImageBg/Text").GetComponent<Text>();
    }

    /// <summary>
    /// Only the open path is handled here; closing goes through CloseUI, which hides the base after
    /// the slide-out.
    /// </summary>
    public override void ShowUI (bool activeState = true) {
        if (activeState) {
            base.ShowUI (activeState);
            RefreshBuilding ();
            // Saves the orthographic size before zooming, so CloseUI can return to it.
            CurCameraFov = MainCamera.orthographicSize;
            UIAnimationState = false;
            // Counter shared by both tween callbacks: whichever callback runs when it already
            // reads 1 sets UIAnimationState. Each camera update frame counts, so this can happen
            // on the second zoom frame or when the slide finishes.
            int TimeState = 0;
            CGameUIManager.GetInstance ().GetGameUIObject (GameUIEnum.PlayerTopUI);
            MainCamera.DOOrthoSize (GameConstant.GetInstance.FovMinValue, GameConstant.GetInstance.FovTime).OnUpdate (() => {
                if (TimeState == 1) {
                    UIAnimationState = true;
                }
                TimeState++;
            });
            BgTransform.DOLocalMoveY (MoveFromYValue, 0.3f).OnComplete (() => {
                // The close-background listener is attached only after the slide-in completes, so
                // the panel cannot be closed mid-animation.
                XPointEvent.AutoAddListener (BgCloseEventTransform.gameObject, OnCloseClickEvent, null);
                if (TimeState == 1) {
                    UIAnimationState = true;
                }
                TimeState++;
            });
        }
    }

    public override void Update (float timedelta) {
        base.Update (timedelta);
    }

    public override void CloseUI () {
        // Cleared first so balance listeners stop touching rows; InitBuildingData must run again
        // before the next ShowUI.
        CurBuildingData = null;
        // Restores the previewed object's materials, or destroys an unbuilt ghost.
        RefreshBuildMaterial ();
        BgTransform.DOLocalMoveY (-MoveToYValue, 0.3f).OnComplete (() => {
            // The base UI is hidden only after the slide-out finishes.
            base.ShowUI (false);
        });
        CGameUIManager.GetInstance ().GetGameUIObject (GameUIEnum.PlayerTopUI);
        MainCamera.DOOrthoSize (CurCameraFov, GameConstant.GetInstance.FovTime);
    }

    public override void DestroyUI () {
        base.DestroyUI ();
    }
    /// <summary>
    /// 建筑物选择事件
    /// </summary>
    /// <param name="ID"></param>
    public void OnBuildingIconClickEvent (int ID) {
        // Needs CurBuildingData to be set; unknown IDs, including -1, end without changes.
        CFurniture Furniture = null;
        if (!CGameMapManager.GetInstance ().GetFurniture (CurBuildingData.ID, ID, out Furniture)) {
            return;
        }
        AudioManager.Instance.PlaySound(1000);

        //自动移动到物品位置
        CPlayerController.GetInstance ().RefreshCameraPosition (Furniture.ParentRootTransform.position, 0.3f, true);
        // RefreshFurniture runs before CurSelectObject changes, so its preview restore acts on the
        // previous item and the new price is ready for the build button.
        RefreshFurniture (Furniture);
        CurSelectObject = CurBuildingDictionary.ContainsKey (ID) ? CurBuildingDictionary[ID] : null;
        // The buttons are rebound with the furniture as the message, which the click handlers cast
        // back.
        XPointEvent.AutoAddListener (ObjectTransform.Find ("btn_build/Button_build").gameObject, OnBuildingClickEvent, Furniture);
        XPointEvent.AutoAddListener (ObjectTransform.Find ("btn_Clean/Button_Clean").gameObject, OnBuildingCleanClickEvent, Furniture);
    }
    /// <summary>
    /// 建筑物升级
    /// </summary>
    /// <param name="eventtype"></param>
    /// <param name="message"></param>
    /// <param name="eventData"></param>
    public void OnBuildingClickEvent (GameEventTriggerType eventtype, object message, UnityEngine.EventSystems.PointerEventData eventData) {
        if (eventtype != GameEventTriggerType.PointerClick || message == null) {
            return;
        }
        CFurniture Furniture = (CFurniture)message;
        CMapData MapData = CGameMapManager.GetInstance().CurMapData;
        // The map caps furniture level independently of the item's own MaxLevel.
        if(Furniture.CurLevel + 1 > MapData.ObjMaxLevel) {
            return;
        }
        // Unlike the row code, level 0 targets level 1 here too, because Clamp(1,0,max) is 1.
        int _Level = Mathf.Clamp(Furniture.CurLevel + 1, Furniture.CurLevel, Furniture.MaxLevel);
        CObjectData _ObjectData = null;
        if (!CGameDataMgr.Instance.ObjectDataMgr.GetObjectData(Furniture.ID / 100, _Level, out _ObjectData)) {
            AudioManager.Instance.PlaySound(1000);
            return;
        }

        CPlayerController _PlayerController = CPlayerController.GetInstance ();
        CEventUI _EventUI = CGameUIManager.GetInstance ().GetGameUIObject (GameUIEnum.EventUI) as CEventUI;
        if (_ObjectData.Diamond > 0) {
            // Charges the price stored by RefreshFurniture, in diamonds when this data has a
            // diamond cost. When the payment fails, the event UI is asked to offer more of that
            // currency and nothing else changes.
            if (!_PlayerController.PlayerData.ChangePlayerDiamond (-(int) CurBuildMoney)) {
                AudioManager.Instance.PlaySound(1000);
                _EventUI.AdvertisingContribution (EventType_Enum.EventType_Diamond);
                return;
            }
        } else if (!_PlayerController.PlayerData.ChangePlayerCoin (-CurBuildMoney)) {
            AudioManager.Instance.PlaySound(1000);
            _EventUI.AdvertisingContribution (EventType_Enum.EventType_Coin);
            return;
        }
        CurObjectClickState = true;
        //更新物品数据
        Furniture.CurSubLevel++;

        uint _SoundID = 1005;
        //刷新物品属性信息
        CurBuilding.CalculationProperty(Furniture);

        bool RefreshState = Furniture.CurSubLevel >= _ObjectData.SubLevel;
        if (RefreshState) {
            _SoundID = 1006;
            // The preview is restored while CurOldFurniture still has its old level, so an unbuilt
            // ghost is destroyed before the real object is created.
            RefreshBuildMaterial ();
            // Shows the bar full for the finished level before the sub-level resets.
            RefreshSubLevelFillAmount(Furniture.CurSubLevel, _ObjectData.SubLevel);
            Furniture.CurLevel = _Level;
            CurBuildingLevel++;
            Furniture.CurSubLevel = 0;

            // Creates the furniture's object from the new level's prefab.
            Furniture.Create(_ObjectData.ObjectPrefab);
        }

        CGameMapManager.GetInstance ().PlayerBuildingEffect(Furniture.ParentRootTransform, !RefreshState);
        AudioManager.Instance.PlaySound(_SoundID);
        //刷新界面UI信息 更新等级进度
        RefreshFurniture (Furniture);
        CurrencyType _CurrencyType = CurrencyType.Gold;
        bool CurrencyState = (CPlayerController.GetInstance ().PlayerData.PlayerCoin - CurBuildMoney) >= 0;
        if (_ObjectData.Diamond > 0) {
            _CurrencyType = CurrencyType.Diamond;
            CurrencyState = (CPlayerController.GetInstance ().PlayerData.PlayerDiamond - _ObjectData.Diamond) >= 0;
        }
        RefreshFurnitureUI (CurSelectObject, Furniture, CurrencyState, _CurrencyType);
        // Task checks, the task callback, revenue and saving all run after the furniture state is
        // final.
        _PlayerController.CheckTaskState ();
        if (CurTaskAction != null) {
            CurTaskAction ();
        }
        CGameMapManager.GetInstance().CalculationGameRevenue();
        //存储本地化数据
        CurBuilding.SaveBuildingData ();
        CurObjectClickState = false;

        // On map level 1, the first item to reach the map cap closes this panel and starts guide
        // 2000 if it is not completed.
        if (_PlayerController.MapLevel == 1 && Furniture.CurLevel >= MapData.ObjMaxLevel && !_PlayerController.PlayerData.IsCompleteGuideID(2000)) {
            CloseUI();
            CGuideUI _GuideUI = CGameUIManager.GetInstance().GetGameUIObject(GameUIEnum.GuideUI) as CGuideUI;
            _GuideUI.InitGuideID(2000);
            _GuideUI.ShowUI(true);
        }
    }
    /// <summary>
    /// 建筑物处理障碍物拆除
    /// </summary>
    /// <param name="eventtype"></param>
    /// <param name="message"></param>
    /// <param name="eventData"></param>
    public void OnBuildingCleanClickEvent(GameEventTriggerType eventtype, object message, UnityEngine.EventSystems.PointerEventData eventData) {
        if (eventtype != GameEventTriggerType.PointerClick || message == null) {
            return;
        }
        // Closes this panel first, then opens the obstacle panel. The obstacle panel is shown even
        // when no obstacle ID is found for this item.
        CFurniture Furniture = (CFurniture)message;
        CloseUI();
        AudioManager.Instance.PlaySound(1000);
        CObstacleUI _ObstacleUI = CGameUIManager.GetInstance().GetGameUIObject(GameUIEnum.ObstacleUI) as CObstacleUI;
        int ObstacleID = 0;
        if (CGameDataMgr.Instance.BuildingDataMgr.GetObstacleID(Furniture.ID, out ObstacleID)) {
            _ObstacleUI.InitObstacleData(ObstacleID);
        }
        _ObstacleUI.ShowUI(true);
    }

    private void OnCloseClickEvent (GameEventTriggerType eventtype, object message, UnityEngine.EventSystems.PointerEventData eventData) {
        // Only pointer clicks close the panel.
        if (eventtype != GameEventTriggerType.PointerClick) {
            return;
        }
        AudioManager.Instance.PlaySound (1000);
        CloseUI ();
    }
}
