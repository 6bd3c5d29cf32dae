/*
 * Keeps the runtime state of one building: its config record, its instantiated scene object, its
 * furniture pieces keyed by furniture ID, the summed article properties of those pieces, and the
 * roles bound to each piece. A furniture ID encodes the config object ID as ID / 100 and the copy
 * index as ID % 100. LoadBuildingData fills the furniture dictionary from local storage or server
 * map data. LoadBuilding then instantiates the prefab and calls CreateFurniture for each
 * configured item, which reuses any furniture already in the dictionary and so keeps its loaded
 * level. A piece's RoleCountAction goes to AddPreCreatedFurnitureID, then to SpawnPlayerCallback,
 * and then to AddBuildingPlayerData; subclasses override these hooks to change how roles are
 * spawned and recorded.
 */
using SWS;
using System;
using System.IO;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine.Events;
using XLua;

/// <summary>
/// Base class for every building kind; subclasses override the percentage getters, the furniture
/// factory and the role spawning hooks.
/// </summary>
[Hotfix(HotfixFlag.Stateless)]
public class CBuildingBase
{
    /// <summary>
    /// 建筑数据
    /// </summary>
    private CBuildingData CurBuildingData = null;
    /// <summary>
    /// 当前建筑数据
    /// </summary>
    public CBuildingData BuildingData
    {
        get
        {
            return CurBuildingData;
        }
    }
    /// <summary>
    /// 当前建筑物体
    /// </summary>
    protected GameObject CurBuildingObject = null;
    /// <summary>
    /// 当前建筑预创建人物集合，SET的原因是方便过滤重复ID
    /// </summary>
    protected HashSet<int> CurPreCreatedFurnitureIDSet = new HashSet<int>();
    /// <summary>
    /// 当前建筑人物角色集合
    /// </summary>
    protected Dictionary<uint, int> CurBuildingPlayerDictionary = new Dictionary<uint, int>();
    /// <summary>
    /// 物件集合
    /// </summary>
    protected Dictionary<int, CFurniture> FurnitureDictionary = new Dictionary<int, CFurniture>();
    /// <summary>
    /// 原料行动队列集合
    /// </summary>
    public Dictionary<int, List<uint>> QueuingFurnitureDictionary = new Dictionary<int, List<uint>>();
    /// <summary>
    /// 当前建筑属性集合体
    /// </summary>
    private Dictionary<ArticlePropertyType_Enum,float> CurPropertyDictionary = new Dictionary<ArticlePropertyType_Enum, float>();
    /// <summary>
    /// 属性管理集合
    /// </summary>
    public Dictionary<ArticlePropertyType_Enum, float> PropertyDictionary
    {
        get
        {
            return CurPropertyDictionary;
        }
    }
    /// <summary>
    /// 获取建筑物收益比例
    /// </summary>
    public virtual float GetBuildingIncomePercentage()
    {
        // The base building earns no extra income share; subclasses that have one override this.
        return 0.0f;
    }
    /// <summary>
    /// 获取建筑物升级折扣
    /// </summary>
    public virtual float GetBuildingUpgradeCostPercentage()
    {
        return 0.0f;
    }
    /// <summary>
    /// 获取建筑物毛利率
    /// </summary>
    public virtual float GetBuildingGrossEarningsPercentage()
    {
        return 0.0f;
    }
    /// <summary>
    /// 获取建筑物交互时间
    /// </summary>
    public float GetBuildingInteractionTimePercentage()
    {
        // Returns a time multiplier of 1 minus the player's reduction attribute for this building
        // type, e.g. an attribute of 0.2 gives 0.8. Other building types get 1.0, meaning no
        // reduction.
        CLocalPlayerData CurPlayerData = CPlayerController.GetInstance().PlayerData;
        switch ((BuildingType_Enum)CurBuildingData.BuildingType)
        {
            case BuildingType_Enum.ShowerRoomType:
                return 1.0f - CurPlayerData.GetAttributeValue(PropertyType_Enum.ShowerITType);
            case BuildingType_Enum.RestaurantType:
                return 1.0f - CurPlayerData.GetAttributeValue(PropertyType_Enum.RestaurantITType);
            case BuildingType_Enum.HotlineRoomType:
                return 1.0f - CurPlayerData.GetAttributeValue(PropertyType_Enum.HotlineTimeType);
            case BuildingType_Enum.GarageType:
                return 1.0f - CurPlayerData.GetAttributeValue(PropertyType_Enum.FireTruckATType);
        }

        return 1.0f;
    }
    /// <summary>
    /// 获取建筑物交互时间
    /// </summary>
    public float GetBuildingInteractionTime()
    {
        // This is the InteractionTime total summed from all furniture by CalculationProperty, or 0
        // when no piece contributed one.
        if (CurPropertyDictionary.ContainsKey(ArticlePropertyType_Enum.InteractionTime))
        {
            return CurPropertyDictionary[ArticlePropertyType_Enum.InteractionTime];
        }

        return 0.0f;
    }
    /// <summary>
    /// 计算真正的金钱
    /// </summary>
    public virtual long CalculationBuildingTotalMoney()
    {
        // Example: MoneyType 100, construction revenue 0.1, medal rate 0.05 and map rate 0.05 give
        // 100 * 1.2 = 120, then times the coin magnification. Math.Max treats a magnification
        // below 1 as 1, and the cast to long drops the fraction.
        float CurMoney = 0.0f;
        CLocalPlayerData CurPlayerData = CPlayerController.GetInstance().PlayerData;
        if (PropertyDictionary.ContainsKey(ArticlePropertyType_Enum.MoneyType))
        {
            CurMoney = PropertyDictionary[ArticlePropertyType_Enum.MoneyType];
        }
        CMapData CurMapData = CGameMapManager.GetInstance().CurMapData;
        return (long)(CurMoney * (1.0f + CurPlayerData.GetAttributeValue(PropertyType_Enum.ConstructionRevenueType) + CurPlayerData.MedalIncomeRate + CurMapData.MoneyRate) * Math.Max(1, CurPlayerData.PlayerCoinMagnification));
    }
    /// <summary>
    /// 获取物件对象
    /// </summary>
    protected virtual CFurniture GetFurnitureObject(int FurnitureID)
    {
        // Creates the furniture lazily and caches it, so later calls, and furniture already loaded
        // by LoadBuildingData, return the same instance with its level intact.
        if (!FurnitureDictionary.ContainsKey(FurnitureID))
        {
            FurnitureDictionary.Add(FurnitureID, new CFurniture());
        }

        return FurnitureDictionary[FurnitureID];
    }
    /// <summary>
    /// 获取当前建筑物体
    /// </summary>
    public GameObject GetBuildingObject()
    {
        if (CurBuildingObject == null)
        {
            return null;
        }
        return CurBuildingObject;
    }
    /// <summary>
    /// 创建物件
    /// </summary>
    /// <param name="FurnitureID">物件ID</param>
    protected void CreateFurniture(int FurnitureID, bool DefaultState = true)
    {
        int RealRootPoint = 0;
        string CurParentRootPath = string.Empty;
        CFurniture CurFurniture = null;
        CObjectData OutObjectData = null;
        CObjectDataMgr ObjectDataMgr = CGameDataMgr.Instance.ObjectDataMgr;

        CurFurniture = GetFurnitureObject(FurnitureID);
        // 默认创建状态，并且物体没有被创建出来，创建默认值次数为1
        if (CurFurniture.CurLevel == 0 && DefaultState)
        {
            CurFurniture.CurLevel = 1;
        }
        CurFurniture.ID = FurnitureID;
        // Bound to the virtual AddPreCreatedFurnitureID, so a subclass override decides how roles
        // for this piece are spawned.
        CurFurniture.RoleCountAction = new UnityAction<int>(AddPreCreatedFurnitureID);
        // Example: FurnitureID 1203 gives root point 12 and path "ObjPointRoot/12". When the
        // config marks root point 12 as having several copies, the path becomes
        // "ObjPointRoot/12/4", because the copy index is 3 + 1.
        RealRootPoint = FurnitureID / 100;
        CurParentRootPath = $"ObjPointRoot/{RealRootPoint}";
        // 如果当前物件被配置了多个的话
        if (CurBuildingData.ObjectIDDictionary.ContainsKey(RealRootPoint) && CurBuildingData.ObjectIDDictionary[RealRootPoint] > 0)
        {
            CurParentRootPath = string.Format("ObjPointRoot/{0}/{1}", RealRootPoint, (FurnitureID % 100) + 1);
        }
        // 根据建筑物id对应id，找到相应的精灵创建位置
        CurFurniture.ParentRootTransform = CurBuildingObject.transform.Find(CurParentRootPath);
        // When the scene node is missing the method returns before creating the prefab,
        // recalculating properties or saving. The furniture then stays in the dictionary with its
        // level but has no object.
        if (CurFurniture.ParentRootTransform == null)
        {
            DebugLog.LogError(string.Format("建筑id = {0}物品ID={1}父节点查找不到!!!(路径={2})", CurBuildingData.ID, FurnitureID / 100, CurParentRootPath));
            return;
        }
        // 获取最大等级
        CurFurniture.MaxLevel = ObjectDataMgr.GetObjectMaxLevel(RealRootPoint);
        // 创建预设，如果这里出错，需要检查对应的配置csv
        if (ObjectDataMgr.GetObjectData(RealRootPoint, CurFurniture.CurLevel, out OutObjectData))
        {
            CurFurniture.Create(OutObjectData.ObjectPrefab);
        }
        // 属性随着物件更新
        CalculationProperty(CurFurniture);
        // 存储建筑数据
        SaveBuildingData();
    }
    /// <summary>
    /// 物件创建后，更新属性
    /// </summary>
    public void CalculationProperty(CFurniture Furniture)
    {
        if (Furniture == null)
        {
            return;
        }
        // Snapshots the piece's previous properties before Furniture.CalculationProperty
        // recomputes them, so the old contribution can be removed from the building total.
        // Example: the total is 5 and this piece gave 2; after an upgrade it gives 3, so the total
        // becomes 5 - 2 + 3 = 6.
        Dictionary<ArticlePropertyType_Enum, float> TmpArticlePropertyDictionary = new Dictionary<ArticlePropertyType_Enum, float>(Furniture.ArticlePropertyDictionary);
        CLocalPlayerData CurPlayerData = CPlayerController.GetInstance().PlayerData;
        Furniture.CalculationProperty();
        // 拿到物件属性后需要添加到建筑总属性值中
        foreach (KeyValuePair<ArticlePropertyType_Enum, float> item in Furniture.ArticlePropertyDictionary)
        {

            // A key the building has not seen before starts at 0 and receives the full new value,
            // with nothing subtracted.
            if (!CurPropertyDictionary.ContainsKey(item.Key))
            {
                CurPropertyDictionary.Add(item.Key, 0.0f);
            }
            else if (TmpArticlePropertyDictionary.ContainsKey((item.Key)))
            {
                CurPropertyDictionary[item.Key] -= TmpArticlePropertyDictionary[item.Key];
            }
            CurPropertyDictionary[item.Key] += item.Value;
        }
    }
    /// <summary>
    /// 创建当前建筑
    /// </summary>
    /// <param name="BuildingId">建筑ID</param>
    /// <param name="BuildingRootTransform">父节点transform</param>
    /// <param name="FirstCreateState">是否需要出生</param>
    public bool LoadBuilding(int BuildingId, Transform BuildingRootTransform, bool FirstCreateState = false)
    {
        CBuildingPathManager BuildingPathMgr = null;

        // The out parameter assigns CurBuildingData directly; on failure the method returns false
        // before any scene work.
        if (!CGameDataMgr.Instance.BuildingDataMgr.GetBuildingData(BuildingId, out CurBuildingData))
        {
            DebugLog.LogError(string.Format("建筑ID={0}数据配置错误!!!", BuildingId));
            return false;
        }
        // The building's slot is the child of the root named by the decimal building ID.
        Transform ParentTransform = BuildingRootTransform.Find(BuildingId.ToString());
        if (ParentTransform == null)
        {
            DebugLog.LogError(string.Format("建筑ID={0}父节点查找不到!!!", BuildingId));
            return false;
        }
        CPlayerController PlayerCtrl = CPlayerController.GetInstance();
        // The prefab is chosen by the player's current map level, so each map level needs its own
        // entry.
        if (!CurBuildingData.BuildPrefabDictionary.ContainsKey(PlayerCtrl.MapLevel))
        {
            DebugLog.LogError(string.Format("当前地图等级{0}的建筑prefab资源丢失！！！", PlayerCtrl.MapLevel));
            return false;
        }
        AssetBundle CurAssetBundle = AssetBundleManager.GetAssetBundle(GameDefine.BuildingAssetBundle);
        // Passing false to SetParent means the building takes the slot's local position, rotation
        // and scale.
        CurBuildingObject = GameMain.instantiate(CurAssetBundle.LoadAsset<UnityEngine.Object>(CurBuildingData.BuildPrefabDictionary[PlayerCtrl.MapLevel])) as GameObject;
        CurBuildingObject.tag = "Building";
        CurBuildingObject.transform.SetParent(ParentTransform.transform, false);

        // 拿到门口注册路径脚本位置
        BuildingPathMgr = CBuildingPathManager.GetInstance();
        // Registers the door trigger point so role paths can find this building by its ID.
        BuildingPathMgr.RegisterBuildingPath(CurBuildingData.ID, CurBuildingObject.transform.Find("EnterTriggerPoint"));
        // Default items are created with DefaultState true, which puts them at least at level 1.
        // Items above the current map level are skipped entirely.
        foreach (var item in CurBuildingData.DefaultObjectIDList)
        {
            // 这里需要判定一下建筑里面对应物件的创建地图等级条件
            if (PlayerCtrl.MapLevel >= item.MapLevel)
            {
                CreateFurniture(item.ID);
            }
        }

        // Optional items use DefaultState false, so they stay at level 0 unless a saved level was
        // loaded earlier.
        foreach (var item in CurBuildingData.ObjectIDList)
        {
            // 这里需要判定一下建筑里面对应物件的创建地图等级条件
            if (PlayerCtrl.MapLevel >= item.MapLevel)
            {
                CreateFurniture(item.ID,false);
            }          
        }

        return true;
    }
    /// <summary>
    /// 获取当前物件
    /// </summary>
    public bool GetFurniture(int ID, out CFurniture OutFurniture)
    {
        OutFurniture = null;
        if (FurnitureDictionary.ContainsKey(ID))
        {
            OutFurniture = FurnitureDictionary[ID];
            return true;
        }

        return false;
    }
    /// <summary>
    /// 获取当前物体ID通过出去的玩家
    /// </summary>
    public bool GetBuildingFurnitureByPlayer(uint PlayerID, out CFurniture Furniture)
    {
        Furniture = null;
        // This is a two-step lookup: first player to furniture ID through the role dictionary,
        // then furniture ID to piece.
        if (CurBuildingPlayerDictionary.ContainsKey(PlayerID))
        {
            return GetFurniture(CurBuildingPlayerDictionary[PlayerID], out Furniture);
        }
        return false;
    }
    /// <summary>
    /// 获取当前物件通过出去的玩家ID
    /// </summary>
    public bool GetBuildingPlayerByFurniture(int FurnitureID, out uint PlayerID)
    {
        PlayerID = 0;
        // A linear scan returns the first player bound to this furniture. With several bound
        // players, dictionary order decides which one is returned.
        foreach (var item in CurBuildingPlayerDictionary)
        {
            if (item.Value != FurnitureID)
            {
                continue;
            }
            PlayerID = item.Key;
            return true;
        }

        return false;
    }
    /// <summary>
    /// 获取建筑物上玩家
    /// </summary>
    public virtual void GetBuildingPlayer(int ID, out List<uint> PlayerIDList)
    {
        // The base version ignores ID and returns every role in the building; CGarage overrides it
        // to filter by furniture.
        PlayerIDList = CurBuildingPlayerDictionary.Keys.ToList<uint>();
    }
    /// <summary>
    /// 添加排队原料员工
    /// </summary>
    public void AddFurnitureQueuing(int FurnitureID, uint PlayerID)
    {
        // Each furniture piece has its own queue list, created on first use; the same player can
        // be added more than once.
        if (!QueuingFurnitureDictionary.ContainsKey(FurnitureID))
        {
            QueuingFurnitureDictionary.Add(FurnitureID, new List<uint>());
        }
        QueuingFurnitureDictionary[FurnitureID].Add(PlayerID);
    }
    /// <summary>
    /// 等待角色行为排队
    /// </summary>
    public IEnumerator WaitInLineByFurniture()
    {
        yield break;
    }
    /// <summary>
    /// 添加需要创建角色的物体
    /// </summary>
    protected virtual void AddPreCreatedFurnitureID(int ID)
    {
        // The set drops duplicate IDs. Spawning runs at once as workers, which SpawnPlayerCallback
        // places at the furniture's StaffSlot.
        CurPreCreatedFurnitureIDSet.Add(ID);
        this.SpawnPlayerCallback(false, RoleType_Enum.WorkerType);
    }
    /// <summary>
    /// 回调角色创建，类不同处理不同
    /// </summary>
    protected void SpawnPlayerCallback(bool OnTheHourState = true, RoleType_Enum RoleType = RoleType_Enum.WorkerType)
    {
        // Does nothing when no furniture is pending, so repeated calls are cheap.
        if (CurPreCreatedFurnitureIDSet.Count == 0)
        {
            return;
        }
        uint PlayerID = 0;
        int RoleCount = 0;
        CFurniture Furniture = null;
        Transform WayPointTransform = null;
        CObjectData OutObjectData = null;
        CBuildingPathManager BuildingPathMgr = CBuildingPathManager.GetInstance();
        CPlayerManager PlayerMgr = CPlayerManager.GetInstance();
        CObjectDataMgr ObjectDataMgr = CGameDataMgr.Instance.ObjectDataMgr;

        foreach (var item in CurPreCreatedFurnitureIDSet)
        {
            // Role count and role ID come from the level-1 config row of the object (ID / 100),
            // whatever the piece's current level.
            if (!ObjectDataMgr.GetObjectData(item / 100, 1, out OutObjectData))
            {
                DebugLog.LogError(string.Format("ObjCsv表格数据ID ={0}查找不到!!!", item));
                continue;
            }
            // Only workers need the furniture itself, because they spawn at its StaffSlot node.
            if (RoleType == RoleType_Enum.WorkerType && !GetFurniture(item, out Furniture))
            {
                DebugLog.LogError(string.Format("当前建筑里面物件ID ={0}查找不到!!!", item));
                continue;
            }
            RoleCount = OutObjectData.RelatedRoleNumber;

            while (RoleCount > 0)
            {
                // On-the-hour spawns place the role at the building by its ID. Other spawns use a
                // random spawn point, which workers replace with their StaffSlot.
                if (OnTheHourState)
                {
                    PlayerID = PlayerMgr.SpawnPlayer(OutObjectData.RelatedRoleId, RoleType, BuildingData.ID);
                }
                else
                {
                    WayPointTransform = BuildingPathMgr.GetRandSpawnPointTransform(true);
                    if (RoleType == RoleType_Enum.WorkerType)
                    {
                        WayPointTransform = Furniture.ParentRootTransform.Find("StaffSlot");
                    }

                    PlayerID = PlayerMgr.SpawnPlayer(OutObjectData.RelatedRoleId, RoleType, WayPointTransform);
                }
                RoleCount--;
                // Each spawned player is recorded through the virtual AddBuildingPlayerData, so
                // subclasses can group roles differently.
                AddBuildingPlayerData(PlayerID, item);
            }
        }

        // Cleared after the loop, including entries skipped for missing config, so those are not
        // retried on a later call.
        CurPreCreatedFurnitureIDSet.Clear();
    }
    /// <summary>
    /// 添加对应建筑玩家数据
    /// </summary>
    protected virtual void AddBuildingPlayerData(uint PlayerID, int FurnitureID)
    {
        // Dictionary.Add throws if the same player ID is already recorded.
        CurBuildingPlayerDictionary.Add(PlayerID, FurnitureID);
    }
    /// <summary>
    /// 刷新NavMeshAgent
    /// </summary>
    /// <param name="WorkState">开启/关闭</param>
    protected void RefreshNavMeshAgent(bool WorkState = true)
    {
        CPlayerBase Player = null;
        CPlayerManager PlayerMgr = CPlayerManager.GetInstance();

        // Only players still known to the player manager are toggled; the others are skipped.
        foreach (var item in CurBuildingPlayerDictionary)
        {
            if (PlayerMgr.GetPlayer(item.Key, out Player))
            {
                Player.InvokeNavMeshAgent(BuildingData.ID, WorkState, 0);
            }
        }
    }
    /// <summary>
    /// 获取可交互物体集合
    /// </summary>
    public bool GetInteractiveFurnitureList(int ID, out List<CFurniture> OutFurnitureList)
    {
        OutFurnitureList = FurnitureDictionary.Values.ToList<CFurniture>().FindAll(delegate (CFurniture ObjectValue)
        {
            // Keeps owned pieces (level not 0) whose config object ID equals ID. The method
            // returns true even when the list is empty.
            if (ObjectValue.CurLevel == 0 || ObjectValue.ID / 100 != ID)
            {
                return false;
            }

            return true;
        });
        return true;
    }
    /// <summary>
    /// 获取可交互物体集合
    /// </summary>
    public bool GetInteractiveFurnitureList(List<KeyValuePair<int,int>> IDList, out List<CFurniture> OutFurnitureList)
    {
        OutFurnitureList = FurnitureDictionary.Values.ToList<CFurniture>().FindAll(delegate (CFurniture ObjectValue)
        {
            // Only the Key of each pair is compared with the piece's object ID.
            if (ObjectValue.CurLevel == 0 || IDList.FindAll(delegate(KeyValuePair<int,int> Value) { return Value.Key == (ObjectValue.ID / 100); }).Count == 0)
            {
                return false;
            }

            return true;
        });
        return true;
    }
    /// <summary>
    /// 加载建筑存储数据
    /// </summary>
    public void LoadBuildingData(int ID)
    {
        CObjectData OutObjectData = null;
        CObjectDataMgr ObjectDataMgr = CGameDataMgr.Instance.ObjectDataMgr;

        // The save key has the form "playerID=buildingID", the same format SaveBuildingData
        // writes.
        string CurSaveStateID = string.Format("{0}={1}", CGameController.GetInstance().GetPlayerID(), ID);
        if (StateStorage.HasKey(CurSaveStateID))
        {
            // Drops saved entries whose object has no level-1 config row, then clamps each level
            // into 0..MaxLevel.
            List<CFurniture> CurFurnitureList = StateStorage.LoadData<List<CFurniture>>(CurSaveStateID).FindAll(delegate (CFurniture Value)
            {
                return ObjectDataMgr.GetObjectData(Value.ID / 100, 1, out OutObjectData);
            });

            foreach (var item in CurFurnitureList)
            {
                item.MaxLevel = ObjectDataMgr.GetObjectMaxLevel(item.ID / 100);
                item.CurLevel = Mathf.Clamp(item.CurLevel, 0, item.MaxLevel);
                // Dictionary.Add throws on an ID that is already present, so this must run while
                // FurnitureDictionary is still empty, before CreateFurniture.
                FurnitureDictionary.Add(item.ID, item);
            }
        }
        else
        {
            // Without a local save, levels come from the server map data of this building, if it
            // has an entry.
            CPlayerController CurPlayerCtrl = CPlayerController.GetInstance();
            if (CurPlayerCtrl.PlayerData.CurMapData.CstDataMap.ContainsKey((byte)ID))
            {
                CFurniture CurFurniture = null;
                Dictionary<ushort, byte> CurWidgetState = CurPlayerCtrl.PlayerData.CurMapData.CstDataMap[(byte)ID].WidgetDataMap;
                // WidgetDataMap 有一个不在此类表格中的物件ID，需要先进行过滤
                List<ushort> KeyList = CurWidgetState.Keys.ToList<ushort>().FindAll(delegate (ushort Value)
                {
                    return ObjectDataMgr.GetObjectData(Value / 100, 1, out OutObjectData);
                }
                );
                foreach (var item in KeyList)
                {
                    CurFurniture = new CFurniture();
                    CurFurniture.ID = item;
                    // Levels are clamped to the config maximum. MaxLevel itself is set later by
                    // CreateFurniture.
                    CurFurniture.CurLevel = Mathf.Clamp(CurWidgetState[item], 0, ObjectDataMgr.GetObjectMaxLevel(item / 100));
                    FurnitureDictionary.Add(item, CurFurniture);
                }
            }
        }
    }
    /// <summary>
    /// 存储建筑数据
    /// </summary>
    public void SaveBuildingData()
    {
        // 当前的玩家数据没有引导数据就不往服务器存储数据
        if (!StateStorage.HasKey(CPlayerController.GetInstance().PlayerData.GuideKey))
        {
            return;
        }

        // Writes every piece, including level-0 ones, under the same key LoadBuildingData reads.
        string CurSaveStateID = string.Format("{0}={1}", CGameController.GetInstance().GetPlayerID(), BuildingData.ID);
        StateStorage.SaveData<List<CFurniture>>(CurSaveStateID, FurnitureDictionary.Values.ToList<CFurniture>());
    }
    /// <summary>
    /// 获取建筑所有默认物件
    /// </summary>
    public void GetAllDefaultFurniture(ref ConstructData CurConstructData)
    {
        // Only owned pieces (level above 0) are exported; the ID is cast to ushort and the level
        // to byte. Add throws if the map already holds one of these IDs.
        foreach (var item in FurnitureDictionary.Values.ToList<CFurniture>().FindAll(delegate (CFurniture Value)
        {
            return Value.CurLevel > 0;
        }))
        {
            CurConstructData.WidgetDataMap.Add((ushort)item.ID, (byte)item.CurLevel);
        }

    }
    /// <summary>
    /// 检查游戏探针开启特殊任务完成的状态
    /// </summary>
    public bool CheckGameTaskState(CTaskData CurTaskData, out int CurTaskNum)
    {
        // Counts pieces of the task's object type at or above ObjectParam. Example: ObjectID 12
        // and ObjectParam 3, with 1200 at level 3 and 1201 at level 2, give 1. The method always
        // returns true.
        CurTaskNum = FurnitureDictionary.Values.ToList<CFurniture>().FindAll(delegate (CFurniture Value)
        {
            if (Value.ID / 100 != CurTaskData.ObjectID)
            {
                return false;
            }

            if (Value.CurLevel < CurTaskData.ObjectParam)
            {
                return false;
            }

            return true;
        }).Count;

        return true;
    }
    /// <summary>
    /// 检查游戏探针开启特殊任务完成的状态
    /// </summary>
    public bool CheckGameTaskState(CTaskData CurTaskData)
    {
        // This overload has the opposite sense: it is true when at least one piece of that type is
        // still below ObjectParam. With the same example it is true, because 1201 is at level 2.
        return FurnitureDictionary.Values.ToList<CFurniture>().FindAll(delegate (CFurniture Value)
        {
            if (Value.ID / 100 != CurTaskData.ObjectID)
            {
                return false;
            }

            if (Value.CurLevel >= CurTaskData.ObjectParam)
            {
                return false;
            }

            return true;
        }).Count>0;
    }
    /// <summary>
    /// 销毁建筑
    /// </summary>
    public virtual void DestroyBuilding()
    {
        // Resets the furniture, pending spawns and role bindings; subclasses extend this to stop
        // their own work.
        FurnitureDictionary.Clear();
        CurPreCreatedFurnitureIDSet.Clear();
        CurBuildingPlayerDictionary.Clear();
    }
}
