/*
 * Builds and tracks the current town map: LoadMapData reads the map config and the saved building
 * list and creates one building object per ID. LoadGameMap, which needs LoadMapData to have set
 * CurMapData first, then places the floor, obstacles, owned buildings, lock icons and shared
 * effects under the scene's BuildingRoot. It also starts the fountain that earns coins.
 * BuildingDictionary is the shared state behind the save, task, revenue and furniture queries, and
 * its keys are the list saved under the "{playerId}**{mapId}" key. DestroyGame clears that state
 * before another map is loaded.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;
using System.Linq;
using DG.Tweening;
using XLua;

[Hotfix(HotfixFlag.Stateless)]
public class CGameMapManager
{
    private UnityAction <long> CurGameRevenueUpdateAction = null;
    private CMapData curMapData = null;

    public CMapData CurMapData
    {
        get { return curMapData; }
    }

    public UnityAction<long> GameRevenueUpdateAction
    {
        set { CurGameRevenueUpdateAction = value; }
        get { return CurGameRevenueUpdateAction; }
    }

    /// <summary>
    /// Coins waiting at the fountain; SpawnFountainMoneyLogic adds one per second up to 200, and
    /// ReceiveFountainMoney pays them out and resets them to zero.
    /// </summary>
    public uint FountainMoney
    {
        set { CurFountainMoney = value; }
        get { return CurFountainMoney; }
    }

    /// <summary>
    /// Starts at 1, so a fountain tapped right after loading still holds a coin.
    /// </summary>
    private uint CurFountainMoney = 1;
    /// <summary>
    /// Time of the last accepted fountain tap, used to ignore taps less than 0.3 seconds apart.
    /// </summary>
    private DateTime CurFountainMoneyTime = DateTime.Now;
    /// <summary>
    /// Building objects keyed by building config ID; the key list is what is saved as the player's
    /// owned buildings for this map.
    /// </summary>
    private Dictionary<int, CBuildingBase> BuildingDictionary = new Dictionary<int, CBuildingBase>();
    /// <summary>
    /// Obstacle models created in LoadGameMap, keyed by obstacle ID, so they can be found or
    /// destroyed later.
    /// </summary>
    private Dictionary<int, GameObject> ObstacleDictionary = new Dictionary<int, GameObject>();

    GameObject BuildingObjectRoot = null;
    /// <summary>
    /// The smoke and upgrade effects are single shared instances that PlayerBuildingEffect moves to
    /// whichever building plays them; the floor and obstacle objects are the current map's
    /// instances.
    /// </summary>
    GameObject CurSmokeObject = null;
    GameObject CurFloorObject = null;
    GameObject CurUpgradeObject = null;
    GameObject CurObstacleObject = null;

    /// <summary>
    /// The fountain's money model on the floor prefab, swung by FountainMoneyAnimation; it stays
    /// null if the floor has no "fountain_jt/money" child.
    /// </summary>
    Transform MoneyTransform = null;

    private static readonly CGameMapManager GameMapManager = new CGameMapManager();

    private CGameMapManager()
    {
    }

    public static CGameMapManager GetInstance()
    {
        return GameMapManager;
    }

    /// <summary>
    /// Gives the BuildingRoot transform as a parent for spawned objects; false until LoadGameMap
    /// has found BuildingRoot.
    /// </summary>
    public bool GetDuplicateParentTransform(out Transform DuplicateTransform)
    {
        DuplicateTransform = null;

        if(BuildingObjectRoot == null)
        {
            return false;
        }

        DuplicateTransform = BuildingObjectRoot.transform;

        return (DuplicateTransform != null);
    }

    /// <summary>
    /// Returns the cached building object for an ID, or creates one whose class depends on the
    /// config's BuildingType and caches it; null only when the ID has no config entry.
    /// </summary>
    private CBuildingBase GetBuildingObject(int BuildingID)
    {
        CBuildingBase BuildingObject = null;

        if (BuildingDictionary.ContainsKey(BuildingID))
        {
            BuildingObject = BuildingDictionary[BuildingID];
        }
        else
        {
            CBuildingData CurBuildingData = null;

            if(!CGameDataMgr.Instance.BuildingDataMgr.GetBuildingData(BuildingID, out CurBuildingData))
            {
                DebugLog.LogError(string.Format("建筑表ID = {0}查找失败!!!", BuildingID));
                return BuildingObject;
            }

            // Both garage types share CGarage, which receives the type; the hotline room gets
            // CHotlineRoom and every other type the plain base class.
            switch ((BuildingType_Enum)CurBuildingData.BuildingType)
            {
                case BuildingType_Enum.AmbulanceGarage:
                case BuildingType_Enum.GarageType:
                {
                    BuildingObject = new CGarage((BuildingType_Enum)CurBuildingData.BuildingType);
                    break;
                }
                case BuildingType_Enum.HotlineRoomType:
                {      
                    BuildingObject = new CHotlineRoom();
                    break;
                }
                default:
                {
                    BuildingObject = new CBuildingBase();
                    break;
                }
            }

            // Caching here means a second call with the same ID returns the same object, so
            // building data loaded in LoadMapData survives into LoadGameMap.
            BuildingDictionary.Add(BuildingID, BuildingObject);     
        }

        return BuildingObject;
    }

    /// <summary>
    /// Puts the config's lock prefab under the building node's "EffectLock" child and tags that
    /// child "BuildLockIcon"; the building node must exist under BuildingRoot, named by its ID.
    /// </summary>
    private bool LoadLockBuildingIcon(int BuildingId)
    {       
        Transform BuildingParentTransform = BuildingObjectRoot.transform.Find(BuildingId.ToString());
        if (BuildingParentTransform == null)
        {
            DebugLog.LogError(string.Format("建筑ID={0}父节点查找不到!!!", BuildingId));
            return false;
        }

        Transform LockParentTransform = BuildingParentTransform.Find("EffectLock");
        LockParentTransform.tag = "BuildLockIcon";

        // An icon already present is kept, so calling this again for the same building adds no
        // second copy.
        if (LockParentTransform.childCount == 0)
        {
            CBuildingData OutBuildingData = null;

            if (CGameDataMgr.Instance.BuildingDataMgr.GetBuildingData(BuildingId, out OutBuildingData))
            {
                AssetBundle lockBundle = AssetBundleManager.GetAssetBundle(GameDefine.BuildingAssetBundle);
                GameObject LockPropObject = GameMain.instantiate(lockBundle.LoadAsset<UnityEngine.Object>(OutBuildingData.LockPrefab)) as GameObject;               
                LockPropObject.gameObject.name = OutBuildingData.LockPrefab;
                LockPropObject.transform.SetParent(LockParentTransform, false);
            }
        }

        return false;
    }

    /// <summary>
    /// Unlocks and shows a building: removes its lock node, loads its model, saves the updated
    /// owned-building list and its data, and turns on any floor object tied to its unlock.
    /// </summary>
    public void LoadGameBuilding(int BuildingID, bool FirstCreateState = false)
    {
        // Destroying the whole "EffectLock" node also makes later GetUnlockBuildingPosition calls
        // for this ID return false.
        Transform LockTransform = BuildingObjectRoot.transform.Find(string.Format("{0}/EffectLock", BuildingID));
        if (LockTransform)
        {
            UnityEngine.Object.Destroy(LockTransform.gameObject);
        }

        CBuildingBase BuildingObject = GetBuildingObject(BuildingID);
        if(BuildingObject == null)
        {
            DebugLog.LogError(string.Format("创建建筑 = {0}失败!!!", BuildingID));
            return;
        }

        //建筑加载
        BuildingObject.LoadBuilding(BuildingID, BuildingObjectRoot.transform, FirstCreateState);
        // GetBuildingObject has already added the ID, so the saved list includes the building just
        // loaded; curMapData must be set by this point.
        StateStorage.SaveData(string.Format("{0}**{1}", CGameController.GetInstance().GetPlayerID(), curMapData.ID), BuildingDictionary.Keys.ToList());
        BuildingObject.SaveBuildingData();

        // UnlockObjectPath is looked up under the floor prefab, so the floor must be created
        // before any building is loaded.
        if(!string.IsNullOrEmpty(BuildingObject.BuildingData.UnlockObjectPath))
        {
            CurFloorObject.transform.Find(BuildingObject.BuildingData.UnlockObjectPath).gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// 加载地图数据
    /// </summary>
    /// <param name="MapID"></param>
    public bool LoadGameMap(int MapID)
    {
        // CurMapData is filled only by LoadMapData, so without a successful LoadMapData nothing is
        // built.
        if (CurMapData == null)
        {
            return false;
        }

        if (BuildingObjectRoot == null)
        {
            BuildingObjectRoot = GameObject.Find("BuildingRoot");
        }

        CBuildingPathManager.GetInstance().RegisterSpawnPointTransformList();

        AssetBundle mapBundle = AssetBundleManager.GetAssetBundle(GameDefine.BuildingAssetBundle);

        //note :创建地板
        CurFloorObject = GameMain.instantiate(mapBundle.LoadAsset<UnityEngine.Object>(CurMapData.FloorPrefab)) as GameObject;
        CurFloorObject.transform.SetParent(BuildingObjectRoot.transform, false);

        // Must be found before FountainMoneyAnimation runs at the end of this method, or the
        // animation exits at once.
        MoneyTransform = CurFloorObject.transform.Find("fountain_jt/money");

        //note :创建障碍
        if(!string.IsNullOrEmpty(CurMapData.ObstaclePrefab))
        {
            CurObstacleObject = GameMain.instantiate(mapBundle.LoadAsset<UnityEngine.Object>(CurMapData.ObstaclePrefab)) as GameObject;
            CurObstacleObject.transform.SetParent(BuildingObjectRoot.transform, false);
        }
        
        //note :创建建筑
        foreach (int BuildingCfgId in CurMapData.DefaultBuildIDList)
        {
            LoadGameBuilding(BuildingCfgId);
        }     

        // A locked building whose ID is already in the dictionary was restored from the save, so
        // it is loaded like a default one; the others only get a lock icon.
        foreach (int BuildingCfgId in CurMapData.LockBuildIDList)
        {
            if (BuildingDictionary.ContainsKey(BuildingCfgId))
            {
                LoadGameBuilding(BuildingCfgId);
            }
            else
            {
                LoadLockBuildingIcon(BuildingCfgId);
            }
        }

        //note 加载特效
        if (CurSmokeObject == null)
        {
            // The effects are made only when missing, so a second map load reuses the existing
            // instances; they start hidden until PlayerBuildingEffect shows one.
            CurSmokeObject = GameMain.instantiate(mapBundle.LoadAsset("Effect_smoke")) as GameObject;
            CurSmokeObject.SetActive(false);
        }

        if (CurUpgradeObject == null)
        {
            CurUpgradeObject = GameMain.instantiate(mapBundle.LoadAsset("EffectLevelUp")) as GameObject;
            CurUpgradeObject.SetActive(false);
        }

        CPlayerController CurPlayerController = CPlayerController.GetInstance();
        // Obstacle models are placed only when the map has an obstacle prefab and a "Restart==="
        // key exists for this player in StateStorage.
        if (CurObstacleObject && StateStorage.HasKey(string.Format("Restart==={0}", CurPlayerController.PlayerData.PlayerID)))
        {
            List<int> obstacleIdList = null;
            CObstacleDataMgr CurObstacleDataMgr = CGameDataMgr.Instance.ObstacleDataMgr;
            CGameDataMgr.Instance.BuildingDataMgr.GetObstacleList(out obstacleIdList);
            foreach (int obstacleid in obstacleIdList)
            {
                Transform ParentTransform = CurObstacleObject.transform.Find(string.Format("{0}", obstacleid));

                if (ParentTransform == null)
                {
                    continue;
                }

                CObstacleData OutObstacleData = null;
                if (!CurObstacleDataMgr.GetObstacleData(obstacleid, out OutObstacleData))
                {
                    continue;
                }

                // 有模型且未解锁
                if (!string.IsNullOrEmpty(OutObstacleData.ObstaclePrefab) && !CurPlayerController.IsBuildingObstacleState(obstacleid))
                {
                    // Only obstacles with a prefab and a false IsBuildingObstacleState get a
                    // model, parented under the node named by the obstacle ID and tagged
                    // "ZoneLock".
                    GameObject ObstacleObject = GameMain.instantiate(mapBundle.LoadAsset<UnityEngine.Object>(OutObstacleData.ObstaclePrefab)) as GameObject;
                    ObstacleObject.transform.SetParent(ParentTransform, false);
                    ObstacleObject.tag = "ZoneLock";
                    ObstacleDictionary.Add(obstacleid, ObstacleObject);
                }
            }
        }

        // Starts the endless fountain swing and the coroutine that adds a coin each second.
        FountainMoneyAnimation();
        GameMain.SC(SpawnFountainMoneyLogic());
        return true;
    }

    public void DestroyObstacle(int ID)
    {
        // Destroys the model but keeps the dictionary entry; once Unity has destroyed the object
        // its null comparison is true, so GetObstacle then reports false.
        if(ObstacleDictionary.ContainsKey(ID))
        {
            GameObject.Destroy(ObstacleDictionary[ID]);
        }
    }

    public bool GetObstacle(int ID, out GameObject OutObstacle)
    {
        OutObstacle = null;

        if(ObstacleDictionary.ContainsKey(ID))
        {
            OutObstacle = ObstacleDictionary[ID];
        }

        return (OutObstacle != null);
    }

    public bool GetFurniture(int BuildingID, int FurnitureID, out CFurniture OutFurniture)
    {
        OutFurniture = null;

        if (!BuildingDictionary.ContainsKey(BuildingID))
        {
            return false;
        }

        // True means only that the building exists; the caller must still check OutFurniture for
        // null.
        BuildingDictionary[BuildingID].GetFurniture(FurnitureID, out OutFurniture);

        return true;
    }

    /// <summary>
    /// 获取建筑
    /// </summary>
    /// <param name="BuildingID">建筑ID</param>
    /// <param name="Building">建筑</param>
    /// <returns></returns>
    public bool GetBuilding(int BuildingID, out CBuildingBase Building)
    {
        Building = null;

        if (BuildingDictionary.ContainsKey(BuildingID))
        {
            Building = BuildingDictionary[BuildingID];
            return true;
        }

        return false;
    }


    /// <summary>
    /// 从已有的建筑中通过建筑类型筛选建筑
    /// </summary>
    /// <param name="Type">建筑类型</param>
    /// <param name="OutBuildingList">建筑列表</param>
    /// <returns></returns>
    public bool GetBuilding(BuildingType_Enum Type, out List<CBuildingBase> OutBuildingList)
    {
        // Buildings without BuildingData are skipped; returns false when no owned building matches
        // the type.
        OutBuildingList = BuildingDictionary.Values.ToList().FindAll(Value => (Value.BuildingData == null)? false : Value.BuildingData.BuildingType == (int)Type);
        return OutBuildingList.Count > 0;
    }

    public bool GetBuilding(int KindType, out List<CBuildingBase> OutBuildingList)
    {
        OutBuildingList = BuildingDictionary.Values.ToList().FindAll(Value => Value.BuildingData.Kind == KindType);
        return OutBuildingList.Count > 0;
    }

    /// <summary>
    /// Position of a locked building's "EffectLock" node; false once the building is unlocked,
    /// because LoadGameBuilding destroys that node.
    /// </summary>
    public bool GetUnlockBuildingPosition(int Id, out Vector3 Position)
    {
        Position = Vector3.zero;
        if (BuildingObjectRoot == null)
        {
            return false;
        }

        Transform BuildingTransform = 
            BuildingObjectRoot.transform.Find(string.Format("{0}/EffectLock", Id));

        if (BuildingTransform == null)
        {
            return false;           
        }

        Position = BuildingTransform.position;  
        return true;
    }

    /// <summary>
    /// 检查游戏任务是否完成
    /// </summary>
    /// <param name="CurTaskData"></param>
    /// <param name="CurTaskNum"></param>
    /// <returns></returns>
    public bool CheckGameTaskState(CTaskData CurTaskData, out int CurTaskNum)
    {
        CurTaskNum = 0;

        if (CurTaskData == null)
        {
            return false;
        }

        // Only owned buildings of the task's BuildType count, so a task for a type the player has
        // not built yet gives 0.
        List<CBuildingBase> CurBuildingList = BuildingDictionary.Values.ToList().FindAll(Value => Value.BuildingData.BuildingType == CurTaskData.BuildType);

        int CurBuildingTaskNum = 0;

        switch (CurTaskData.Type)
        {
            case TaskType_Enum.ObjectUpgrade:
                {
                    foreach (CBuildingBase BuildingValue in CurBuildingList)
                    {
                        BuildingValue.CheckGameTaskState(CurTaskData, out CurBuildingTaskNum);
                        CurTaskNum += CurBuildingTaskNum;
                    }
                    break;
                }

            // Every owned building of the type counts once, so owning 3 buildings of the task's
            // type gives CurTaskNum = 3.
            case TaskType_Enum.UnlockBuildings:
                {          
                    CurTaskNum += CurBuildingList.Count;
                    break;
                }

            // Only buildings that are CGarage instances add attendance counts; other buildings of
            // the type are passed over.
            case TaskType_Enum.AttendanceCount:
                {
                    foreach (CBuildingBase BuildingValue in CurBuildingList)
                    {
                        CGarage garage = BuildingValue as CGarage;
                        if (garage != null)
                        {
                            garage.CheckFireTruckAttendanceTaskState(out CurBuildingTaskNum);
                            CurTaskNum += CurBuildingTaskNum;
                        }
                    }
                    break;
                }
            case TaskType_Enum.UnlockMap:
                {
                    // Counts 1 when the current map's level equals ObjectParam; any other task
                    // type leaves the count at 0.
                    if (CurTaskData.ObjectParam == CurMapData.Level)
                    {
                        CurTaskNum = 1;
                    }
                    break;
                }
        }


        // Any nonzero count is reported as done; how the count compares with a target is left to
        // the caller.
        return CurTaskNum == 0 ? false : true;
    }

    /// <summary>
    /// 计算游戏营收
    /// </summary>
    /// <returns></returns>
    public long CalculationGameRevenue()
    {
        // Sums each owned building's CalculationBuildingTotalMoney; with no buildings it is 0.
        long CurTotalRevenue = 0;

        foreach (KeyValuePair<int, CBuildingBase> BuildingValue in this.BuildingDictionary)
        {
            CurTotalRevenue += BuildingValue.Value.CalculationBuildingTotalMoney();
        }

        // The listener gets every recalculated total; DestroyGame removes it.
        if (GameRevenueUpdateAction != null)
        {
            GameRevenueUpdateAction(CurTotalRevenue);
        }

        return CurTotalRevenue;
    }

    /// <summary>
    /// 加载地图数据
    /// </summary>
    /// <param name="MapID"></param>
    public void LoadMapData(int MapID)
    {
        List<int> AllBuildingInfo = new List<int>();
        CPlayerController CurPlayerController = CPlayerController.GetInstance();
        // Sets curMapData for the map at the player's MapLevel; if the lookup fails nothing is
        // loaded and LoadGameMap will later return early.
        if (!CGameDataMgr.Instance.MapDataMgr.GetMapData(MapID, out curMapData, CurPlayerController.MapLevel))
        {
            return;
        }

        string CurMapKey = string.Format("{0}**{1}", CGameController.GetInstance().GetPlayerID(), MapID);
        // With no saved list for this player and map, the building IDs come from the player data's
        // CstDataMap keys, or from the map's defaults when that map is empty.
        if (!StateStorage.HasKey(CurMapKey))
        {
            // note 若是第一次解锁地图，则清空之前的缓存
            CurPlayerController.PlayerData.ClearListenerPlayerDataAction();

            if(CurPlayerController.PlayerData.CurMapData.CstDataMap.Count > 0)
            {
                // CstDataMap keys are bytes, so building IDs stored there are in the 0–255 range.
                foreach(byte BuildingID in CurPlayerController.PlayerData.CurMapData.CstDataMap.Keys.ToList())
                {
                    AllBuildingInfo.Add(BuildingID);
                }
            }
            else
            {
                AllBuildingInfo.AddRange(curMapData.DefaultBuildIDList);
            }

           
        }
        else
        {
            // The saved list is the one written by LoadGameBuilding and SaveMapData under the same
            // key.
            AllBuildingInfo = StateStorage.LoadData<List<int>>(CurMapKey);
        }

        CBuildingData CurOutBuildData = null;
        CBuildingDataMgr BuildingDataMgr = CGameDataMgr.Instance.BuildingDataMgr;

        // IDs with no building config are dropped, so GetBuildingObject below never returns null
        // for the remaining IDs.
        AllBuildingInfo = AllBuildingInfo.FindAll(Value => BuildingDataMgr.GetBuildingData(Value, out CurOutBuildData));

        foreach (int cstid in AllBuildingInfo)
        {
            // Creates and caches each object before LoadGameMap runs, so LoadGameMap can tell
            // owned locked buildings from the dictionary keys.
            CBuildingBase BuildingObject = GetBuildingObject(cstid);

            //建筑数据
            BuildingObject.LoadBuildingData(cstid);
        }
    }

    /// <summary>
    /// 保存地图数据
    /// </summary>
    public void SaveMapData()
    {
        // Nothing is saved until the player's GuideKey exists in StateStorage.
        if (!StateStorage.HasKey(CPlayerController.GetInstance().PlayerData.GuideKey))
        {
            return;
        }

        // Writes the owned-ID list under the same "{playerId}**{mapId}" key that LoadMapData
        // reads.
        StateStorage.SaveData(string.Format("{0}**{1}", CGameController.GetInstance().GetPlayerID(), curMapData.ID), BuildingDictionary.Keys.ToList());

        foreach (KeyValuePair<int, CBuildingBase> BuildingValue in BuildingDictionary)
        {
            BuildingValue.Value.SaveBuildingData();
        }
    }

    /// <summary>
    /// 获取所有建筑家具
    /// </summary>
    /// <param name="ConstructDataList"></param>
    public void GetAllBuildingFurniture(out List<ConstructData> ConstructDataList)
    {
        ConstructDataList = new List<ConstructData>();
        foreach (KeyValuePair<int, CBuildingBase> Value in BuildingDictionary)
        {
            ConstructData CurConstructData = new ConstructData();

            Value.Value.GetAllDefaultFurniture(ref CurConstructData);

            // The byte cast keeps only the low 8 bits, so only IDs from 0 to 255 come through
            // unchanged.
            CurConstructData.nCstId = (byte)Value.Key;
            ConstructDataList.Add(CurConstructData);
        }
    }

    /// <summary>
    /// 逻辑Tick
    /// </summary>
    public void ProcessTick()
    {
    }

    /// <summary>
    /// 播放特效
    /// </summary>
    /// <param name="ParentTransform"></param>
    public void PlayerBuildingEffect(Transform ParentTransform, bool Upgrade = false)
    {
        // Chooses the upgrade effect when Upgrade is true and the smoke effect otherwise; either
        // one is null until LoadGameMap has created it.
        GameObject CurEffectObject = CurSmokeObject;
        if(Upgrade)
        {
            CurEffectObject = CurUpgradeObject;
        }      

        if (CurEffectObject == null)
        {
            return;
        }

        //1、设置特效的父节点位置
        Transform PointTransform = ParentTransform.Find("EffectPoint");
        if (PointTransform == null)
        {
            PointTransform = ParentTransform;
        }

        // There is one instance of each effect, so playing it on another building moves it away
        // from the previous one.
        CurEffectObject.transform.SetParent(PointTransform, false);

        //2、播放特效
        if (!CurEffectObject.activeSelf)
        {
            CurEffectObject.SetActive(true);
        }

        // Each particle system is restarted, so playing again on an effect already visible starts
        // it over.
        ParticleSystem[] ParticleSystemArray = CurEffectObject.GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem ParticleSystemValue in ParticleSystemArray)
        {
            ParticleSystemValue.Play();
        }
    }

    /// <summary>
    /// 喷泉金钱动画
    /// </summary>
    private void FountainMoneyAnimation()
    {
        if(MoneyTransform == null)
        {
            return;
        }

        // Turns to 30° then -30° on Y, one second each, and calls itself on completion, so the
        // swing repeats for as long as the tweens keep completing.
        MoneyTransform.DORotate(new Vector3(0, 30, 0), 1, RotateMode.Fast).OnComplete(()=>
        {
            MoneyTransform.DORotate(new Vector3(0, -30, 0), 1, RotateMode.Fast).OnComplete(FountainMoneyAnimation);
        });
    }

    private IEnumerator SpawnFountainMoneyLogic()
    {
        while (true)
        {
            yield return new WaitForSeconds(1);
            // The uint sum goes through Mathf.Clamp with a cap of 200, so after 300 seconds the
            // fountain still holds 200.
            FountainMoney = (uint)Mathf.Clamp(FountainMoney + 1, 0, 200);
        }
    }

    public void ReceiveFountainMoney(Vector3 Position)
    {
        // Taps within 0.3 seconds of the last accepted tap are ignored, so a quick double tap pays
        // only once.
        if ((DateTime.Now - CurFountainMoneyTime).TotalSeconds < 0.3f)
        {
            return;
        }

        CurFountainMoneyTime = DateTime.Now;

        // Pays at least 1 coin: an emptied fountain tapped again after 0.3 seconds still gives 1,
        // and a full one gives 200.
        long ReceiveMoney = (long)Mathf.Clamp(FountainMoney, 1f, 200f);
        (CGameUIManager.GetInstance().GetGameUIObject(GameUIEnum.PlayerTopUI) as CPlayerTopUI).AddMoneyInfoUI(ReceiveMoney, Position, "MoneyText", true);
        FountainMoney = 0;

        AssetBundle FountainMoneyBundle = AssetBundleManager.GetAssetBundle(GameDefine.BuildingAssetBundle);
        // A coin model appears 3 units above the tap point, spins a full turn in 0.4 s, rises 0.6
        // in 0.3 s, drops back in 0.1 s and is destroyed.
        GameObject FountainMoneyObject = GameMain.instantiate(FountainMoneyBundle.LoadAsset("money")) as GameObject;
        Vector3 MoneyPosition = Position + new Vector3(0, 3f, 0);
        FountainMoneyObject.transform.SetParent(BuildingObjectRoot.transform, false);
        FountainMoneyObject.transform.position = MoneyPosition;
        FountainMoneyObject.transform.DORotate(new Vector3(0, 360, 0), 0.4f, RotateMode.WorldAxisAdd);
        FountainMoneyObject.transform.DOMoveY(MoneyPosition.y + 0.6f, 0.3f).OnComplete(()=>
        {
            FountainMoneyObject.transform.DOMoveY(MoneyPosition.y, 0.1f).OnComplete(()=>
            {
                GameObject.Destroy(FountainMoneyObject);
            });
        });

        // The coins go to the player's data after the UI has shown the amount at the tap position.
        CPlayerController.GetInstance().PlayerData.ChangePlayerCoin(ReceiveMoney);
    }

    /// <summary>
    /// 清空所有资源
    /// </summary>
    public void DestroyGame()
    {
        // Drops the cached buildings, obstacles, smoke effect, obstacle root and revenue listener
        // so the next LoadMapData and LoadGameMap start fresh; the upgrade effect, floor and
        // BuildingRoot references are kept.
        BuildingDictionary.Clear();
        CurSmokeObject = null;
        CurGameRevenueUpdateAction = null;
        CurObstacleObject = null;
        ObstacleDictionary.Clear();
    }
}
