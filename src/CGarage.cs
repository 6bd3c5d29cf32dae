/*
 * Runs a garage building, either the fire truck garage or the ambulance garage depending on the
 * constructor type. Furniture whose config ObjectType is 119 or 120 gets FireTruckAction pointed
 * at RegisteredAttendanceEvent. That method registers the vehicle in FireTruckDictionary and
 * starts a single polling coroutine per garage. The coroutine waits for the hotline room and then
 * checks every 0.1 s. While calls are pending for this building type, it assigns four idle firemen
 * to an idle vehicle, starts ExecuteFireTruckAttendanceBehaviourLogic and consumes one call. That
 * run drives a spawned vehicle along a random path, pays coins, raises the stored attendance count
 * and clears the crew so the vehicle is free again.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine.Events;
using XLua;

[Hotfix(HotfixFlag.Stateless)]
public class CGarage : CBuildingBase
{
    /// <summary>
    /// 玩家顶部UI
    /// </summary>
    private CPlayerTopUI PlayerTopUI;
    /// <summary>
    /// 主界面UI
    /// </summary>
    private CMainUI MainUI;
    /// <summary>
    /// 当前建筑类型
    /// </summary>
    private BuildingType_Enum CurBuildingType = BuildingType_Enum.BuildingType_Count;
    /// <summary>
    /// 当前玩家出勤次数Key
    /// </summary>
    private string AttendanceCountKey = string.Empty;
    /// <summary>
    /// 当前玩家出勤次数 == -1 代表第一次登陆本地无数据 == 0 代表本地有数据
    /// </summary>
    private int CurFireTruckAttendanceCount = -1;

    /// <summary>
    /// 记录火车集合对应的调度部人数
    /// </summary>
    private Dictionary<int, List<uint>> FireTruckDictionary = new Dictionary<int, List<uint>>();
    /// <summary>
    /// 记录火车所在点位的消防人
    /// </summary>
    private Dictionary<int, HashSet<uint>> CurPlayerFiremanDictionary = new Dictionary<int, HashSet<uint>>();
    /// <summary>
    /// 消防局行为逻辑
    /// </summary>
    private IEnumerator CurGarageBehavioralLogicIEnumerator = null;
    /// <summary>
    /// 玩家出勤次数
    /// </summary>
    public int GarageAttendanceCount
    {
        get
        {
            return CurFireTruckAttendanceCount;
        }
        set
        {
            CurFireTruckAttendanceCount = value;
        }
    }

    /// <summary>
    /// The attendance key depends on the building type and includes the player ID. Any other type
    /// keeps an empty key.
    /// </summary>
    public CGarage(BuildingType_Enum BuildingType)
    {
        CurBuildingType = BuildingType;
        CurGarageBehavioralLogicIEnumerator = null;
        if (CurBuildingType == BuildingType_Enum.GarageType)
        {
            AttendanceCountKey = string.Format("-AttendanceCount-{0}", CPlayerController.GetInstance().PlayerData.PlayerID);
        }
        else if (CurBuildingType == BuildingType_Enum.AmbulanceGarage)
        {
            AttendanceCountKey = string.Format("-AmbulanceGarageCount-{0}", CPlayerController.GetInstance().PlayerData.PlayerID);
        }
        // The UI objects are cached here for the reward prompts shown after each run.
        PlayerTopUI = CGameUIManager.GetInstance().GetGameUIObject(GameUIEnum.PlayerTopUI) as CPlayerTopUI;
        MainUI = CGameUIManager.GetInstance().GetGameUIObject(GameUIEnum.MainUI) as CMainUI;
    }
    /// <summary>
    /// 获取物件对象
    /// </summary>
    protected override CFurniture GetFurnitureObject(int FurnitureID)
    {
        CObjectData OutObjectData = null;
        CFurniture CurFurniture = base.GetFurnitureObject(FurnitureID);
        if (CGameDataMgr.Instance.ObjectDataMgr.GetObjectData(FurnitureID / 100, 1, out OutObjectData))
        {
            // Only these object types are vehicles; other furniture behaves as in the base class.
            if (OutObjectData.ObjectType == 119 || OutObjectData.ObjectType == 120)
            {
                CurFurniture.FireTruckAction = RegisteredAttendanceEvent;
            }
        }
        return CurFurniture;
    }
    /// <summary>
    /// 添加需要创建角色的物体
    /// </summary>
    protected override void AddPreCreatedFurnitureID(int ID)
    {
        // Unlike the base class, firemen are spawned on the hour at the building rather than at a
        // StaffSlot, so SpawnPlayerCallback needs no furniture lookup for them.
        CurPreCreatedFurnitureIDSet.Add(ID);
        this.SpawnPlayerCallback(true, RoleType_Enum.FiremanType);
    }
    /// <summary>
    /// 添加对应建筑玩家数据
    /// </summary>
    protected override void AddBuildingPlayerData(uint PlayerID, int FurnitureID)
    {
        // Firemen are grouped per furniture in sets and never enter the base role dictionary. Base
        // lookups by player, such as GetBuildingFurnitureByPlayer and RefreshNavMeshAgent,
        // therefore find nothing here.
        if (!CurPlayerFiremanDictionary.ContainsKey(FurnitureID))
        {
            CurPlayerFiremanDictionary.Add(FurnitureID, new HashSet<uint>());
        }
        CurPlayerFiremanDictionary[FurnitureID].Add(PlayerID);
    }
    /// <summary>
    /// 获取消防局的调度部人员
    /// </summary>
    public override void GetBuildingPlayer(int ID, out List<uint> PlayerIDList)
    {

        // A negative ID returns all firemen, a known ID returns that vehicle's crew, and an
        // unknown ID returns an empty list.
        PlayerIDList = new List<uint>();
        if (ID < 0)
        {
            foreach (var item in CurPlayerFiremanDictionary)
            {
                PlayerIDList.AddRange(item.Value);
            }

            return;
        }

        if (CurPlayerFiremanDictionary.ContainsKey(ID))
        {
            PlayerIDList.AddRange(CurPlayerFiremanDictionary[ID]);
            return;
        }

    }
    /// <summary>
    /// 注册消防车出勤对应事件
    /// </summary>
    private void RegisteredAttendanceEvent(CFurniture Furniture)
    {
        if (Furniture == null)
        {
            return;
        }
        // The furniture object must carry a splineMove; its looping is turned off.
        SWS.splineMove CurSplineMove = Furniture.FurnitureObject.GetComponent<SWS.splineMove>();
        if (CurSplineMove == null)
        {
            DebugLog.LogError("消防车上没有挂载 splineMove 脚本");
            return;
        }
        CurSplineMove.loopType = SWS.splineMove.LoopType.none;
        // Registering the same vehicle twice keeps its existing crew list.
        if (!FireTruckDictionary.ContainsKey(Furniture.ID))
        {
            FireTruckDictionary.Add(Furniture.ID, new List<uint>());
        }
        // Only one polling coroutine runs per garage; DestroyBuilding stops it and resets this
        // field.
        if (this.CurGarageBehavioralLogicIEnumerator == null)
        {
            CurGarageBehavioralLogicIEnumerator = RefreshFireTruckAttendanceBehaviourLogic();
            GameMain.SC(CurGarageBehavioralLogicIEnumerator);
        }
    }
    /// <summary>
    /// 刷新消防车出勤行为逻辑
    /// </summary>
    private IEnumerator RefreshFireTruckAttendanceBehaviourLogic()
    {
        CHotlineRoom HotlineRoom = null;
        CGameMapManager GameMapMgr = CGameMapManager.GetInstance();
        // Blocks until a hotline room exists and uses the first one found.
        yield return new WaitUntil(() =>
        {
            List<CBuildingBase> CurBuildingList = null;
            if (GameMapMgr.GetBuilding(BuildingType_Enum.HotlineRoomType, out CurBuildingList))
            {
                HotlineRoom = CurBuildingList[0] as CHotlineRoom;
            }
            return HotlineRoom != null;
        });
        while (true)
        {
            // With no pending calls the loop only sleeps 0.1 s.
            if (HotlineRoom.GetAttendanceNumber(CurBuildingType) == 0)
            {
                yield return new WaitForSeconds(0.1f);
                continue;
            }
            int CurFireTruckID = 0;
            List<uint> CurPlayerList = null;
            // 检测消防车的情况
            foreach (var item in FireTruckDictionary)
            {
                // Checked again for each vehicle, because every dispatch consumes one call.
                if (HotlineRoom.GetAttendanceNumber(CurBuildingType) == 0)
                {
                    break;
                }
                else if (item.Value.Count == 0)
                {
                    CurFireTruckID = item.Key;
                    if (CurFireTruckID == 0)
                    {
                        continue;
                    }
                    List<CBuildingBase> CurBuildingList = null;
                    GameMapMgr.GetBuilding(CurBuildingType, out CurBuildingList);
                    if (CurBuildingList.Count == 0)
                    {
                        continue;
                    }
                    CPlayerManager PlayerMgr = CPlayerManager.GetInstance();
                    List<uint> CurPlayerIDList = null;
                    GetBuildingPlayer(CurFireTruckID, out CurPlayerIDList);
                    // Needs four casual firemen. Example: with 6 assigned and 5 casual, the first
                    // 4 go; with only 3 casual the vehicle waits for a later round.
                    if (CurPlayerIDList.Count >= 4)
                    {
                        CPlayerBase Player = null;
                        CurPlayerList = CurPlayerIDList.FindAll(delegate (uint Id)
                        {
                            return PlayerMgr.GetPlayer(Id, out Player) && Player.PlayerAction == PlayerActionState.Casual;
                        });
                        if (CurPlayerList.Count < 4)
                        {
                            CurPlayerList = null;
                            continue;
                        }
                        else if (CurPlayerList.Count > 4)
                        {
                            CurPlayerList.RemoveRange(4, CurPlayerList.Count - 4);
                        }
                        // The crew is stored before the run starts, so the next poll sees this
                        // vehicle as busy.
                        FireTruckDictionary[CurFireTruckID].AddRange(CurPlayerList);
                        GameMain.SC(ExecuteFireTruckAttendanceBehaviourLogic(CurFireTruckID));
                        HotlineRoom.RefreshAttendanceNumber(-1, CurBuildingType);
                        continue;
                    }
                }
            }
            yield return new WaitForSeconds(0.1f);
        }
    }
    /// <summary>
    /// 执行消防车出勤行为逻辑
    /// </summary>
    private IEnumerator ExecuteFireTruckAttendanceBehaviourLogic(int CurFurnitureID)
    {
        DebugLog.LogWarning("消防车出勤事件!!!");

        CFurniture CurFurniture = null;
        // Every early exit clears the crew list so the vehicle can be dispatched again.
        if (!GetFurniture(CurFurnitureID, out CurFurniture))
        {
            FireTruckDictionary[CurFurnitureID].Clear();
            yield break;
        }
        CObjectData CurFireTruckData = null;
        Transform CurWayPointTransform = CurFurniture.ParentRootTransform.Find("Waypoint");
        CObjectDataMgr ObjectMgr = CGameDataMgr.Instance.ObjectDataMgr;
        // 如果没有配置寻路点的话就直接退出
        if (CurWayPointTransform == null || !ObjectMgr.GetObjectData(CurFurniture.ID / 100, CurFurniture.CurLevel, out CurFireTruckData))
        {
            FireTruckDictionary[CurFurnitureID].Clear();
            yield break;
        }
        int CurWayPointCount = CurWayPointTransform.childCount;
        if (CurWayPointCount == 0)
        {
            FireTruckDictionary[CurFurnitureID].Clear();
            yield break;
        }
        // One child of Waypoint is picked at random as this trip's path.
        SWS.PathManager CurPathMgr = CurWayPointTransform.GetChild(UnityEngine.Random.Range(0, CurWayPointCount)).GetComponent<SWS.PathManager>();
        if (CurPathMgr == null)
        {
            FireTruckDictionary[CurFurnitureID].Clear();
            yield break;
        }
        CPlayerBase Player = null;
        List<CPlayerBase> PlayerList = new List<CPlayerBase>();
        // 玩家状态切换
        foreach (var item in FireTruckDictionary[CurFurnitureID])
        {
            if (CPlayerManager.GetInstance().GetPlayer(item, out Player))
            {
                Player.SetPlayerAction(PlayerActionState.StartAttendance, new object[] { CurFurniture });
                PlayerList.Add(Player);
            }
        }
        // 消防员都上消防车
        yield return new WaitUntil(delegate ()
        {
            return PlayerList.FindAll(delegate (CPlayerBase Value)
            {
                return Value.PlayerAction == PlayerActionState.FireTruckSetOff;
            }).Count == 4;
        });
        // 现场交互时间  =   （静态表格时间表 - 玩家指定功能提升时间） * 玩家功能提升比率
        float time = (BuildingData.InteractiveTime - GetBuildingInteractionTime()) * GetBuildingInteractionTimePercentage();
        AssetBundle CurAssetBundle = AssetBundleManager.GetAssetBundle(GameDefine.BuildingAssetBundle);
        // A separate vehicle instance drives the path while the parked furniture object is hidden.
        GameObject CurFireTruckObject = GameMain.instantiate(CurAssetBundle.LoadAsset(CurFireTruckData.ObjectPrefab)) as GameObject;
        CurFireTruckObject.transform.SetParent(CurFurniture.ParentRootTransform, false);
        CurFurniture.FurnitureObject.SetActive(false);
        SWS.splineMove CurSplineMove = CurFireTruckObject.GetComponent<SWS.splineMove>();
        CurSplineMove.SetPath(CurPathMgr);
        yield return new WaitUntil(delegate ()
        {
            // Waits until the last waypoint is reached, then waits the on-site time, then drives
            // back in reverse to waypoint 0.
            return CurSplineMove.currentPoint == (CurSplineMove.pathContainer.GetWaypointCount() - 1);
        });
        // 现场处理时间
        yield return new WaitForSeconds(time);
        // 执行返回逻辑
        CurSplineMove.reverse = true;
        CurSplineMove.StartMove();
        // 判定是否完全返回
        yield return new WaitUntil(delegate ()
        {
            return CurSplineMove.currentPoint == 0;
        });
        // Stops the moving copy, shows the parked vehicle again and destroys the copy.
        CurSplineMove.Stop();
        CurFurniture.FurnitureObject.SetActive(true);
        UnityEngine.Object.Destroy(CurFireTruckObject);
        // 玩家切换状态
        foreach (var item in PlayerList)
        {
            item.SetPlayerAction(PlayerActionState.EndOfFireTruck);
        }

        // 回收金币
        if (CurFireTruckData.EventType == (int)InteractiveEventType_Enum.IncomeEventType)
        {
            CLocalPlayerData CurLocalPlayerData = CPlayerController.GetInstance().PlayerData;

            // The prompt shows the actual coin difference, so it matches what ChangePlayerCoin
            // applied.
            long CurOldPlayerCoinCount = CurLocalPlayerData.PlayerCoin;
            CurLocalPlayerData.ChangePlayerCoin(CalculationBuildingTotalMoney());
            CurOldPlayerCoinCount = CurLocalPlayerData.PlayerCoin - CurOldPlayerCoinCount;
            MainUI.AddGameIncomePrompt(CurOldPlayerCoinCount, CurrencyType.Gold, CurrencyPromptType.FireTruck);
            PlayerTopUI.AddMoneyIconUI(CurOldPlayerCoinCount, CurFurniture.FurnitureObject.transform.position);
            // 消防局的这里需要判定钻石的获取情况
            if (CurBuildingType == BuildingType_Enum.GarageType)
            {
                // The roll is an integer from 1 to 100 scaled to 0.01..1.00, so an attribute of
                // 0.25 grants diamonds on a roll of 25 or below, a 25% chance.
                if (CurLocalPlayerData.GetAttributeValue(PropertyType_Enum.FireTruckRewardType) >= UnityEngine.Random.Range(1, 100 + 1) * 0.01f)
                {
                    CurLocalPlayerData.ChangePlayerDiamond(GameConstant.GetInstance.FireTruckRewardDiamond);
                    MainUI.AddGameIncomePrompt(GameConstant.GetInstance.FireTruckRewardDiamond, CurrencyType.Diamond, CurrencyPromptType.FireTruck);
                }
            }
        }
        // Counting only happens after CheckFireTruckAttendanceTaskState has set the count to 0 or
        // more and created the key.
        if (CurFireTruckAttendanceCount >= 0 && StateStorage.HasKey(AttendanceCountKey))
        {
            CurFireTruckAttendanceCount++;
            StateStorage.SaveData<int>(AttendanceCountKey, CurFireTruckAttendanceCount);
             CPlayerController.GetInstance().CheckTaskState();
        }

        // Clearing the crew frees the vehicle for the next poll.
        FireTruckDictionary[CurFurnitureID].Clear();
    }
    /// <summary>
    /// 检测消防车出勤任务状态
    /// </summary>
    public void CheckFireTruckAttendanceTaskState(out int OutAttendanceCount)
    {
        // 如果过本地之前取消防车出勤次数
        if (StateStorage.HasKey(AttendanceCountKey))
        {
            CurFireTruckAttendanceCount = StateStorage.LoadData<int>(AttendanceCountKey);
        }
        else
        {
            CurFireTruckAttendanceCount = 0;
        }
        // 刷新本地存储
        StateStorage.SaveData<int>(AttendanceCountKey, CurFireTruckAttendanceCount);
        // 给任务赋值状态
        OutAttendanceCount = CurFireTruckAttendanceCount;
    }
    /// <summary>
    /// 销毁消防车建筑
    /// </summary>
    public override void DestroyBuilding()
    {
        // Besides the base cleanup, this stops the polling coroutine so no new dispatches start.
        base.DestroyBuilding();
        if (this.CurGarageBehavioralLogicIEnumerator != null)
        {
            GameMain.ST(CurGarageBehavioralLogicIEnumerator);
        }
        CurGarageBehavioralLogicIEnumerator = null;
    }
}
