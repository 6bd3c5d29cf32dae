/*
 * Runs one firefighter NPC as an endless coroutine, started from CreatePlayer, that reads the
 * action state on each pass, walks to a building picked for that state, and occupies furniture
 * there. Furniture is claimed through its InteractivePlayerIDSet, capped by its NpcSlot child
 * count (at least 1). Waiting firemen are held in the building's QueuingFurnitureDictionary, where
 * 0 marks a vacated place. SetPlayerAction changes the state from outside; the loop polls for
 * StartAttendance at each wait so it can break off early. While interacting, the fireman is
 * parented under a slot transform and is moved back to its saved position afterwards.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using XLua;
/// <summary>
/// 消防员类
/// </summary>
[Hotfix(HotfixFlag.Stateless)]
public class CFireman : CPlayerBase
{
    /// <summary>
    /// Shared by every fireman. It is pre-incremented before clamping, so the first fireman gets 1
    /// and every fireman from the 99th on gets 99, while the counter itself keeps growing.
    /// </summary>
    private static int CurAvoidancePriority = 0; //寻路避障精度

    /// <summary>
    /// Set when a slot on a furniture is claimed and reset to 0 after the interaction; the check
    /// before claiming skips a furniture whose ID equals this value.
    /// </summary>
    private int CurInteractiveID = 0; //当前交互家具ID 
    private CFurniture CurInteractiveFurniture; //当前交互家具
    /// <summary>
    /// Filled from args[0] by SetPlayerAction on StartAttendance. It is used as the target
    /// furniture in ReadyForAttendance, blocks the income event while set, and is cleared after the
    /// ReturnEquipment pass.
    /// </summary>
    private CFurniture CurAttendanceFurniture; //当前上班时间点交互家具
    private Transform CurPlayerSlotTransform; //当前玩家交互点
    private CBuildingBase CurActionBuilding; //当前交互建筑
    private CBuildingData CurBuildingData; //当前建筑数据
    private CPlayerTopUI PlayerTopUI;

    /// <summary>
    /// Only caches the top UI; spawning and starting the behaviour coroutine happen later in
    /// CreatePlayer.
    /// </summary>
    public CFireman(CPlayerData playerData) : base(playerData)
    {
        //不要去调用CreatePlayer相关逻辑
        PlayerTopUI = CGameUIManager.GetInstance().GetGameUIObject(GameUIEnum.PlayerTopUI) as CPlayerTopUI;
    }
    public override void CreatePlayer(Transform SpawnPointTransform, int BuildingID = -1)
    {
        // The base call runs first, because the avoidance priority below needs the agent it
        // creates.
        base.CreatePlayer(SpawnPointTransform, BuildingID);
        // The enumerator is kept in the base field and handed to GameMain.SC, which is how the
        // main loop gets driven.
        BehaviourLogicIEnumerator = ExecuteBehaviourLogic();
        GameMain.SC(BehaviourLogicIEnumerator);
        if (PlayerNavMeshAgent)
        {
            //可修改寻路避障精度
            PlayerNavMeshAgent.avoidancePriority = Mathf.Clamp(++CurAvoidancePriority, 0, 99);
        }
        // The home building's data is needed later for its BuildingType and InteractiveTime; with
        // the default BuildingID of -1, CurBuildingData is whatever this lookup writes out.
        CGameDataMgr.Instance.BuildingDataMgr.GetBuildingData(BuildingID, out CurBuildingData);
    }

    /// <summary>
    /// 获取触发点Transform
    /// </summary>
    /// <returns></returns>
    private Transform GetTriggerPointTransform()
    {
        // The fireman has already added itself to InteractivePlayerIDSet before this is called, so
        // the first occupant gets child 0 and the second gets child 1. An index past the last
        // child falls back to child 0; for example, 3 occupants and 2 children give index 2, which
        // becomes child 0. With no children, TriggerPoint itself is returned.
        Transform TriggerPointTransform = CurInteractiveFurniture.ParentRootTransform.Find("TriggerPoint");
        if (TriggerPointTransform.childCount > 0)
        {
            int TriggerIndex = CurInteractiveFurniture.InteractivePlayerIDSet.Count - 1;
            Transform TargetPointTransform = null;
            if (TriggerIndex >= 0 && TriggerIndex < TriggerPointTransform.childCount)
            {
                TargetPointTransform = TriggerPointTransform.GetChild(TriggerIndex);
            }
            if (TargetPointTransform == null)
            {
                TargetPointTransform = TriggerPointTransform.GetChild(0);
            }
            return TargetPointTransform;
        }
        return TriggerPointTransform;
    }

    /// <summary>
    /// 等待排队行为逻辑
    /// </summary>
    /// <param name="QueuePointTransform"></param>
    /// <param name="CurFurnitureList"></param>
    /// <param name="ID"></param>
    /// <returns></returns>
    public IEnumerator WaitInLineBehavioralLogic(Transform QueuePointTransform, List<CFurniture> CurFurnitureList, int ID, bool BuildingState = true)
    {
        //添加条件：交互玩家已满就开始排队
        bool bWaitInLine()
        {
            // True when any listed furniture can take one more fireman. Without a QueuePoint, or
            // when BuildingState is false, that means occupants are fewer than its slot count.
            // Otherwise its own queue must be shorter than its number of queue points.
            return CurFurnitureList.Find((Value) =>
            {
                Transform NpcPositionTransform = Value.ParentRootTransform.Find("NpcSlot");
                int playerCount = NpcPositionTransform.childCount;
                if (playerCount == 0)
                {
                    playerCount = 1;
                }

                Transform FurnitureQueuePointTransform = Value.ParentRootTransform.Find("QueuePoint");
                if (FurnitureQueuePointTransform == null || BuildingState == false)
                {
                    return Value.InteractivePlayerIDSet.Count < playerCount;
                }
                int furnitureQueueCount = 0;
                if (CurActionBuilding.QueuingFurnitureDictionary.ContainsKey(Value.ID))
                {
                    furnitureQueueCount = CurActionBuilding.QueuingFurnitureDictionary[Value.ID].Count;
                }
                return furnitureQueueCount < FurnitureQueuePointTransform.childCount;
            }) != null;
        }

        // Without a queue area or a current building there is nothing to walk to, so the caller
        // just continues.
        if (QueuePointTransform == null || CurActionBuilding == null)
        {
            yield break;
        }

        //等待交互家具没有消防员交互
        int index = -1;
        int lastIndex = -1;
        // Each pass finds this fireman's place in the list for ID and walks to the matching queue
        // point. At the front it waits for free furniture and leaves the loop; otherwise it waits
        // for the place ahead to become 0, writes its own ID there, and remembers the old place in
        // lastIndex.
        while (true)
        {
            //索引交互点位置
            index = CurActionBuilding.QueuingFurnitureDictionary[ID].FindIndex((id) =>
            {
                return id == PlayerData.PlayerID;
            });
            if (index == -1)
            {
                yield break;
            }

            // The old place is released only after moving up. A place at the tail is removed so
            // the list shrinks; any other place is set to 0 so the firemen behind keep their
            // indices. Example: player 9 at [7,0,9] writes itself into index 1, giving [7,9,9].
            // FindIndex then returns 1, and tail index 2 is removed, giving [7,9].
            if (lastIndex != -1)
            {
                if (lastIndex == CurActionBuilding.QueuingFurnitureDictionary[ID].Count - 1)
                {
                    CurActionBuilding.QueuingFurnitureDictionary[ID].RemoveAt(lastIndex);
                }
                else
                {
                    CurActionBuilding.QueuingFurnitureDictionary[ID][lastIndex] = 0;
                }
                lastIndex = -1;
            }
            //排队人数多于排队点时站在最后一个排队点（防止越界），队伍位置仍为index
            Transform CurQueuePointTransform = QueuePointTransform.GetChild(Mathf.Min(index, QueuePointTransform.childCount - 1));
            // The flag is true for every state except Casual, the same convention used for each
            // StartPlayerMove call below.
            StartPlayerMove(PlayerAction != PlayerActionState.Casual ? true : false);
            SetNavMeshAgent(CurQueuePointTransform.position);
            // Arrival, or a StartAttendance that interrupts the walk, ends the wait;
            // StopPlayerMove then supplies how many seconds to wait before turning.
            yield return new WaitUntil(() =>
            {
                return !IsMovingState() || PlayerAction == PlayerActionState.StartAttendance;
            });
            yield return new WaitForSeconds(StopPlayerMove(PlayerAction == PlayerActionState.StartAttendance ? true : false));
            ShortcutExtensions.DORotateQuaternion(PlayerObject.transform, CurQueuePointTransform.rotation, 0.1f); //停下转身动画优化
            // Waits out the 0.1 s rotation tween so the turn finishes before the next step.
            yield return new WaitForSeconds(0.1f);
            // How the front of the queue waits depends on Actiontype: below 2, any free furniture;
            // 2, enough free furniture groups; 3, a freshly fetched list with any free furniture.
            // Any other Actiontype leaves without waiting.
            if (index == 0)
            {
                if (CurActionBuilding.BuildingData.Actiontype < 2)
                {
                    yield return new WaitUntil(bWaitInLine);
                }
                else if (CurActionBuilding.BuildingData.Actiontype == 2)
                {
                    yield return new WaitUntil(() =>
                    {
                        HashSet<int> InteractiveIDList = new HashSet<int>();
                        // Groups are counted by ID / 100, so IDs 1201 and 1202 count once, as
                        // group 12. Entry is allowed only when the number of free groups reaches
                        // the length of ActionQueueList.
                        return CurFurnitureList.FindAll((Value) =>
                        {
                            //当交互家具为一个时需要确定是否交互玩家是否已满
                            Transform NpcPositionTransform = Value.ParentRootTransform.Find("NpcSlot");
                            int playerCount = NpcPositionTransform.childCount;

                            if (playerCount == 0)
                            {
                                playerCount = 1;
                            }
                            int MainID = Value.ID / 100;
                            if (Value.InteractivePlayerIDSet.Count < playerCount && !InteractiveIDList.Contains(MainID))
                            {
                                InteractiveIDList.Add(MainID);
                                return true;
                            }
                            return false;
                        }).Count >= CurActionBuilding.BuildingData.ActionQueueList.Count;
                    });
                }
                else if (CurActionBuilding.BuildingData.Actiontype == 3)
                {
                    yield return new WaitUntil(() =>
                    {
                        // The list is fetched again on every frame, so furniture freed or added
                        // while waiting is seen; this reassigns only the parameter's local copy.
                        CurActionBuilding.GetInteractiveFurnitureList(CurActionBuilding.BuildingData.ActionQueueList, out CurFurnitureList);
                        return CurFurnitureList.Find((Furniture) =>
                        {
                            Transform NpcSlotTransform = Furniture.ParentRootTransform.Find("NpcSlot");
                            int playerCount = NpcSlotTransform.childCount;

                            if (playerCount == 0)
                            {
                                playerCount = 1;
                            }
                            return Furniture.InteractivePlayerIDSet.Count < playerCount;
                        }) != null;
                    });
                }
                break;
            }
            else
            {
                // The index is looked up again on every frame because the firemen ahead can shrink
                // the list. StartAttendance ends the wait at once, without moving up.
                yield return new WaitUntil(() =>
                {
                    index = CurActionBuilding.QueuingFurnitureDictionary[ID].FindIndex((id) =>
                    {
                        return id == PlayerData.PlayerID;
                    });
                    if (CurPlayerAction == PlayerActionState.StartAttendance)
                    {
                        return true;
                    }
                    if (CurActionBuilding.QueuingFurnitureDictionary[ID][index - 1] == 0)
                    {
                        CurActionBuilding.QueuingFurnitureDictionary[ID][index - 1] = PlayerData.PlayerID;
                        lastIndex = index;
                        return true;
                    }
                    return false;
                });
            }
            // An attendance call abandons the queue straight away, so the fireman doesn't go on
            // stepping forward.
            if (CurPlayerAction == PlayerActionState.StartAttendance)
            {
                break;
            }
        }

        // Leaving marks this place 0. The key is removed only when the list has exactly one entry,
        // so a list such as [0,5] stays for the fireman behind.
        CurActionBuilding.QueuingFurnitureDictionary[ID][index] = 0; //退出排队区域
        if (CurActionBuilding.QueuingFurnitureDictionary[ID].Count == 1)
        {
            CurActionBuilding.QueuingFurnitureDictionary.Remove(ID); //移除排队区域队伍
        }
    }

    /// <summary>
    /// 随机建筑交互行为逻辑
    /// </summary>
    /// <returns></returns>
    private IEnumerator RandomInteractiveBuildingBehaviourLogic()
    {

        // Polls every frame until a building of the wanted type exists, so the fireman stands
        // still while none is on the map.
        CGameMapManager GameMapManager = CGameMapManager.GetInstance();
        List<CBuildingBase> BuildingList = null;
        yield return new WaitUntil(() =>
        {
            // Casual goes to a CasualRoom and Busy to a DrillRoom.
            if (PlayerAction == PlayerActionState.Casual || PlayerAction == PlayerActionState.Busy)
            {
                if (PlayerAction == PlayerActionState.Casual)
                {
                    GameMapManager.GetBuilding(BuildingType_Enum.CasualRoom, out BuildingList);
                }
                else
                {
                    GameMapManager.GetBuilding(BuildingType_Enum.DrillRoom, out BuildingList);
                }
            }
            else if (
                PlayerAction == PlayerActionState.GetEquipment ||
                PlayerAction == PlayerActionState.FrontOfFireTruck ||
                PlayerAction == PlayerActionState.AlarmToDanger ||
                PlayerAction == PlayerActionState.ReturnEquipment
            )
            {
                // Equipment states use the rescue equipment room when the home building is an
                // ambulance garage, and the normal equipment room otherwise.
                if (CurBuildingData.BuildingType == (int)BuildingType_Enum.AmbulanceGarage)
                {
                    GameMapManager.GetBuilding(BuildingType_Enum.EquipmentRescueRoom, out BuildingList);
                }
                else
                {
                    GameMapManager.GetBuilding(BuildingType_Enum.EquipmentRoom, out BuildingList);
                }
            }
            else if (PlayerAction == PlayerActionState.ReadyForAttendance)
            {
                // ReadyForAttendance heads for a building of the same type as the fireman's home
                // building.
                GameMapManager.GetBuilding((BuildingType_Enum)(CurBuildingData.BuildingType), out BuildingList);
            }
            return BuildingList.Count > 0;
        });
        CurActionBuilding = BuildingList[UnityEngine.Random.Range(0, BuildingList.Count)];

        StartPlayerMove(CurPlayerAction != PlayerActionState.Casual ? true : false);
        // The third argument is 1 only when returning equipment, and 0 otherwise.
        InvokeNavMeshAgent(CurActionBuilding.BuildingData.ID, true, CurPlayerAction == PlayerActionState.ReturnEquipment ? 1 : 0);

        yield return new WaitUntil(() =>
        {
            return !IsMovingState() || PlayerAction == PlayerActionState.StartAttendance;
        });
        yield return new WaitForSeconds(StopPlayerMove(PlayerAction == PlayerActionState.StartAttendance ? true : false));

    }

    /// <summary>
    /// 消防员行为逻辑
    /// </summary>
    /// <returns></returns>
    protected override IEnumerator ExecuteBehaviourLogic()
    {
        // State changes at the top of each pass: StartAttendance becomes GetEquipment,
        // EndOfFireTruck becomes ReturnEquipment, EndOfAttendance becomes Busy, and Busy becomes
        // Casual. Later steps move GetEquipment to ReadyForAttendance, ReadyForAttendance to
        // FireTruckSetOff, and ReturnEquipment to EndOfAttendance.
        while (true)
        {
            if (CurPlayerAction == PlayerActionState.StartAttendance)
            {
                //开始上班,进度条回收
                PlayerTopUI.RemovePlayerTimeIconUI(this);
                CurPlayerAction = PlayerActionState.GetEquipment;
            }
            else if (CurPlayerAction == PlayerActionState.EndOfFireTruck)
            {
                CurPlayerAction = PlayerActionState.ReturnEquipment;
            }
            else if (CurPlayerAction == PlayerActionState.EndOfAttendance)
            {
                CurPlayerAction = PlayerActionState.Busy;
            }
            else if (CurPlayerAction == PlayerActionState.Busy)
            {
                CurPlayerAction = PlayerActionState.Casual;
            }

            yield return RandomInteractiveBuildingBehaviourLogic();
            // If attendance was called during the walk, restarting lets the top of the loop turn
            // it into GetEquipment.
            if (PlayerAction == PlayerActionState.StartAttendance)
            {
                continue;
            }

            int FurnitureIndex = 0;
            int ID = CurActionBuilding.BuildingData.ID;
            // A QueuePoint holding a QueuePonintChild gives the building two queues: child 0 with
            // key ID*100 for most states, and child 1 with key ID*100+1 for returning equipment.
            // For building 5, these keys are 500 and 501.
            Transform QueuePointTransform = CurActionBuilding.GetBuildingObject().transform.Find("QueuePoint");
            if (QueuePointTransform != null && QueuePointTransform.Find("QueuePonintChild") != null)
            {
                if (CurPlayerAction != PlayerActionState.ReturnEquipment)
                {
                    ID = CurActionBuilding.BuildingData.ID * 100;
                    QueuePointTransform = QueuePointTransform.GetChild(0);
                }
                else
                {
                    ID = CurActionBuilding.BuildingData.ID * 100 + 1;
                    QueuePointTransform = QueuePointTransform.GetChild(1);
                }
            }
            List<KeyValuePair<int, int>> ActionQueueList = new List<KeyValuePair<int, int>>();

            // Actiontype 0 picks one random entry; 1 (in order) and 2 (at the same time) use every
            // entry; 3 first queues if needed and then takes the first entry that has a free
            // furniture.
            switch (CurActionBuilding.BuildingData.Actiontype)
            {
                case 0://随机交互
                    int index = UnityEngine.Random.Range(0, CurActionBuilding.BuildingData.ActionQueueList.Count);
                    ActionQueueList.Add(CurActionBuilding.BuildingData.ActionQueueList[index]);
                    break;
                case 1://顺序交互   
                case 2://同时交互
                    ActionQueueList.AddRange(CurActionBuilding.BuildingData.ActionQueueList);
                    break;
                case 3://检查交互
                    if (QueuePointTransform != null)
                    {
                        List<CFurniture> TargetFurnitureList = null;
                        int lineSize = 0;
                        if (CurActionBuilding.QueuingFurnitureDictionary.ContainsKey(ID))
                        {
                            lineSize = CurActionBuilding.QueuingFurnitureDictionary[ID].Count;
                        }

                        //当没有空闲的交互家具或者已有消防员排队时，消防员加入排队队列
                        CurActionBuilding.GetInteractiveFurnitureList(CurActionBuilding.BuildingData.ActionQueueList, out TargetFurnitureList);
                        // A fireman joins the queue when no furniture is free or when anyone is
                        // already queued, so newcomers cannot get ahead of those waiting.
                        if (TargetFurnitureList.Find((Furniture) =>
                        {
                            Transform NpcPositionTransform = Furniture.ParentRootTransform.Find("NpcSlot");
                            int playerCount = NpcPositionTransform.childCount;

                            if (playerCount == 0)
                            {
                                playerCount = 1;
                            }
                            return Furniture.InteractivePlayerIDSet.Count < playerCount;
                        }) == null || lineSize != 0)
                        {
                            CurActionBuilding.AddFurnitureQueuing(ID, PlayerData.PlayerID);
                            yield return WaitInLineBehavioralLogic(QueuePointTransform, TargetFurnitureList, ID);
                        }
                    }
                    //选择第一个有空闲交互家具的交互队列
                    List<CFurniture> OutFurnitureList = null;
                    // List.Find returns the default pair (key 0, value 0) when no entry has a free
                    // furniture.
                    ActionQueueList.Add(CurActionBuilding.BuildingData.ActionQueueList.Find((Value) =>
                    {
                        CurActionBuilding.GetInteractiveFurnitureList(Value.Key, out OutFurnitureList);
                        return OutFurnitureList.Find((Furniture) =>
                        {
                            Transform NpcPositionTransform = Furniture.ParentRootTransform.Find("NpcSlot");
                            int playerCount = NpcPositionTransform.childCount;

                            if (playerCount == 0)
                            {
                                playerCount = 1;
                            }
                            return Furniture.InteractivePlayerIDSet.Count < playerCount;
                        }) != null;
                    }));
                    break;
            }
            //开始进行交互家具选择
            bool bInterrupted = false;
            List<CFurniture> CurFurnitureList = null;
            // Key names the furniture group. Value 0 picks a random usable furniture; any other
            // value walks the list in order through FurnitureIndex.
            foreach (var Value in ActionQueueList)
            {
                CurFurnitureList = null;
                FurnitureIndex = 0;
                CurActionBuilding.GetInteractiveFurnitureList(Value.Key, out CurFurnitureList);
                // An empty group aborts this pass; the outer loop then starts again from picking a
                // building.
                if (CurFurnitureList.Count == 0)
                {
                    bInterrupted = true;
                    break;
                }
                //优化多消防员走到一块的情况
                if (Value.Key == ActionQueueList[0].Key && QueuePointTransform != null)
                {
                    if (CurActionBuilding.BuildingData.Actiontype < 2)
                    {
                        // Here, furniture that has its own QueuePoint counts as usable while its
                        // queue still has room, even when all its slots are taken.
                        if (CurFurnitureList.Find((Furniture) =>
                        {
                            Transform NpcPositionTransform = Furniture.ParentRootTransform.Find("NpcSlot");
                            int playerCount = NpcPositionTransform.childCount;

                            if (playerCount == 0)
                            {
                                playerCount = 1;
                            }
                            Transform FurnitureQueuePointTransform = Furniture.ParentRootTransform.Find("QueuePoint");
                            if (FurnitureQueuePointTransform == null)
                            {
                                return Furniture.InteractivePlayerIDSet.Count < playerCount;
                            }
                            int furnitureQueueCount = 0;
                            if (CurActionBuilding.QueuingFurnitureDictionary.ContainsKey(Furniture.ID))
                            {
                                furnitureQueueCount = CurActionBuilding.QueuingFurnitureDictionary[Furniture.ID].Count;
                            }
                            return furnitureQueueCount < FurnitureQueuePointTransform.childCount;
                        }) == null)
                        {
                            CurActionBuilding.AddFurnitureQueuing(ID, PlayerData.PlayerID);
                            yield return WaitInLineBehavioralLogic(QueuePointTransform, CurFurnitureList, ID);
                        }
                    }
                    else if (CurActionBuilding.BuildingData.Actiontype == 2)
                    {
                        HashSet<int> InteractiveIDList = new HashSet<int>();
                        List<CFurniture> ActionFurnitureList = null;
                        CurActionBuilding.GetInteractiveFurnitureList(ActionQueueList, out ActionFurnitureList);
                        // This uses the same distinct-group count as the front-of-queue wait: too
                        // few free groups send the fireman into the queue.
                        if (ActionFurnitureList.FindAll((Furniture) =>
                        {
                            //当交互家具为一个时需要确定是否交互玩家是否已满
                            Transform NpcPositionTransform = Furniture.ParentRootTransform.Find("NpcSlot");
                            int playerCount = NpcPositionTransform.childCount;

                            if (playerCount == 0)
                            {
                                playerCount = 1;
                            }
                            int MainID = Furniture.ID / 100;
                            if (Furniture.InteractivePlayerIDSet.Count < playerCount && !InteractiveIDList.Contains(MainID))
                            {
                                InteractiveIDList.Add(MainID);
                                return true;
                            }
                            return false;
                        }).Count < CurActionBuilding.BuildingData.ActionQueueList.Count)
                        {
                            CurActionBuilding.AddFurnitureQueuing(ID, PlayerData.PlayerID);
                            yield return WaitInLineBehavioralLogic(QueuePointTransform, ActionFurnitureList, ID);
                        }
                    }
                }
                //进入交互点寻找优先找未排队的队伍

                Transform QueueTransform = null;

                // Repeats until one furniture has been used or the pass is aborted through
                // bInterrupted.
                while (true)
                {
                    QueueTransform = null;
                    if (PlayerAction == PlayerActionState.ReadyForAttendance)
                    {
                        // During ReadyForAttendance the target is the furniture handed over by
                        // SetPlayerAction, not one chosen here.
                        CurInteractiveFurniture = CurAttendanceFurniture;
                    }
                    else
                    {
                        if (Value.Value == 0)
                        {
                            // Furniture with its own QueuePoint counts as vacant even when full,
                            // because the fireman can queue at it below.
                            List<CFurniture> VacatedFurnitureList = CurFurnitureList.FindAll((Furniture) =>
                            {
                                Transform NpcPositionTransform = Furniture.ParentRootTransform.Find("NpcSlot");
                                int playerCount = NpcPositionTransform.childCount;

                                if (playerCount == 0)
                                {
                                    playerCount = 1;
                                }
                                QueueTransform = Furniture.ParentRootTransform.Find("QueuePoint");
                                return Furniture.InteractivePlayerIDSet.Count < playerCount || QueueTransform != null;
                            });
                            // With nothing usable, the fireman aborts at once on attendance.
                            // Otherwise it patrols random PatrolPoint children until attendance
                            // starts, or idles for 1 s when there are none, and then restarts the
                            // pass.
                            if (VacatedFurnitureList.Count == 0)
                            {
                                if (PlayerAction == PlayerActionState.StartAttendance)
                                {
                                    bInterrupted = true;
                                    break;
                                }
                                Transform PatrolPoint = CurActionBuilding.GetBuildingObject().transform.Find("PatrolPoint");
                                if (PatrolPoint != null)
                                {
                                    //巡逻直到开始上班
                                    while (true)
                                    {
                                        yield return new WaitForSeconds(2);
                                        StartPlayerMove(CurPlayerAction != PlayerActionState.Casual ? true : false);
                                        SetNavMeshAgent(PatrolPoint.GetChild(UnityEngine.Random.Range(0, PatrolPoint.childCount)).position);
                                        yield return new WaitUntil(() =>
                                        {
                                            return !IsMovingState() || PlayerAction == PlayerActionState.StartAttendance;
                                        });
                                        yield return new WaitForSeconds(StopPlayerMove(PlayerAction == PlayerActionState.StartAttendance ? true : false));
                                        if (PlayerAction == PlayerActionState.StartAttendance)
                                        {
                                            break;
                                        }
                                    }
                                }
                                else
                                {
                                    yield return new WaitForSeconds(1);
                                }
                                bInterrupted = true;
                                break;
                            }
                            else
                            {
                                CurInteractiveFurniture = VacatedFurnitureList[UnityEngine.Random.Range(0, VacatedFurnitureList.Count)];
                            }
                        }
                        else
                        {
                            if (FurnitureIndex < CurFurnitureList.Count)
                            {
                                // Once FurnitureIndex passes the end, CurInteractiveFurniture
                                // stays null (it is cleared after each use), which leads to the
                                // else branch below.
                                CurInteractiveFurniture = CurFurnitureList[FurnitureIndex++];
                            }
                        }
                    }
                    if (CurInteractiveFurniture != null)
                    {
                        QueueTransform = CurInteractiveFurniture.ParentRootTransform.Find("QueuePoint");
                        //先判断当前家具是否人满。
                        if (QueueTransform)
                        {
                            //当前家具是否人满。
                            int SlotPlayerCount = CurInteractiveFurniture.ParentRootTransform.Find("NpcSlot").childCount;
                            if (SlotPlayerCount == 0)
                            {
                                SlotPlayerCount = 1;
                            }
                            // A full furniture that has a queue is waited on through its own
                            // queue. BuildingState false makes the front check look only at
                            // occupancy, not at the queue length.
                            if (CurInteractiveFurniture.InteractivePlayerIDSet.Count >= SlotPlayerCount)
                            {
                                CurActionBuilding.AddFurnitureQueuing(CurInteractiveFurniture.ID, PlayerData.PlayerID);
                                yield return WaitInLineBehavioralLogic(QueueTransform, new List<CFurniture>()
                                {
                                    CurInteractiveFurniture
                                }, CurInteractiveFurniture.ID, false);
                            }
                        }
                        CurPlayerSlotTransform = CurInteractiveFurniture.ParentRootTransform.Find("NpcSlot");
                        int playerCount = 1;
                        if (CurPlayerSlotTransform.childCount > 0)
                        {
                            playerCount = CurPlayerSlotTransform.childCount;
                        }
                        // Claiming adds the player ID to the set; when the slots are full, or the
                        // ID matches CurInteractiveID, it waits 0.5 s and retries.
                        if (CurInteractiveID != CurInteractiveFurniture.ID && CurInteractiveFurniture.InteractivePlayerIDSet.Count < playerCount)
                        {
                            CurInteractiveFurniture.InteractivePlayerIDSet.Add(PlayerData.PlayerID);
                        }
                        else
                        {
                            yield return new WaitForSeconds(0.5f);
                            CurInteractiveFurniture = null;
                            if (PlayerAction == PlayerActionState.StartAttendance)
                            {
                                bInterrupted = true;
                                break;
                            }
                            continue;
                        }
                        CurInteractiveID = CurInteractiveFurniture.ID;
                        //前往触发点
                        Transform SlotTransform = GetTriggerPointTransform();
                        StartPlayerMove(CurPlayerAction != PlayerActionState.Casual ? true : false);
                        SetNavMeshAgent(SlotTransform.position);

                        yield return new WaitUntil(() =>
                        {
                            return !IsMovingState() || PlayerAction == PlayerActionState.StartAttendance;
                        });
                        yield return new WaitForSeconds(StopPlayerMove(PlayerAction == PlayerActionState.StartAttendance ? true : false));

                        //开始交互
                        CObjectData ObjectData = null;
                        // Object data is keyed by furniture ID / 100 and its level. When
                        // attendance was called or no data is found, the interaction is skipped
                        // and the slot is released below.
                        if (PlayerAction != PlayerActionState.StartAttendance && CGameDataMgr.Instance.ObjectDataMgr.GetObjectData(CurInteractiveFurniture.ID / 100, CurInteractiveFurniture.CurLevel, out ObjectData))
                        {
                            //寻找空闲的交互点
                            Transform PlayerSlotTransform = CurPlayerSlotTransform;
                            // Picks the first slot child with no children, meaning no fireman is
                            // parented there yet; if none is free, the NpcSlot root itself is
                            // used.
                            foreach (Transform ChildSlotTransform in CurPlayerSlotTransform)
                            {
                                if (ChildSlotTransform.childCount == 0)
                                {
                                    PlayerSlotTransform = ChildSlotTransform;
                                    break;
                                }
                            }
                            PlayInteractionAction(ObjectData.StartAction);
                            // The parent and world position are saved so the fireman can be put
                            // back after being snapped onto the slot.
                            Transform PreviousParentTransform = PlayerObject.transform.parent;
                            Vector3 PreviousPosition = PlayerObject.transform.position;
                            PlayerObject.transform.SetParent(PlayerSlotTransform, true);
                            PlayerObject.transform.localPosition = Vector3.zero;
                            PlayerObject.transform.localRotation = Quaternion.identity;
                            CPlayerBase RelatedFireman = null;
                            // A nonzero RelatedRoleId asks the building for the player tied to
                            // this furniture, so that player plays the paired start and end
                            // actions.
                            if (ObjectData.RelatedRoleId != 0)
                            {
                                uint RelatedPlayerID = 0;
                                CurActionBuilding.GetBuildingPlayerByFurniture(CurInteractiveFurniture.ID, out RelatedPlayerID);
                                CPlayerManager.GetInstance().GetPlayer(RelatedPlayerID, out RelatedFireman);
                            }
                            if (RelatedFireman != null)
                            {
                                RelatedFireman.PlayInteractionAction(ObjectData.RelatedRoleStartAction);
                            }
                            // Duration = (home InteractiveTime − building interaction time) ×
                            // percentage; for example, (10 − 2) × 0.5 gives 4 seconds.
                            float _actionTime = (CurBuildingData.InteractiveTime - CurActionBuilding.GetBuildingInteractionTime()) * CurActionBuilding.GetBuildingInteractionTimePercentage();
                            if (ObjectData.bTimeUI)
                            {
                                PlayerTopUI.AddPlayerTimeIconUI(_actionTime, this);
                            }

                            if (ObjectData.EventType == (int)InteractiveEventType_Enum.ShowerEventType)
                            {
                                // The shower texture and water effect are switched back in the
                                // ShowerEventType case after the interaction.
                                SetPlayerMainTexture(RoleData.RolePrefabData.ShowerTexture);
                                CurInteractiveFurniture.ParentRootTransform.Find("EffectWater").gameObject.SetActive(true);
                            }

                            //等待玩家消防逻辑
                            if (PlayerAction == PlayerActionState.ReadyForAttendance)
                            {
                                //提示时间到了，玩家缩进车里面或是直接往车里面走。
                                // 等待Event上面调用，发送回调
                                SetPlayerActiveState(false);
                                CurPlayerAction = PlayerActionState.FireTruckSetOff;
                                yield return new WaitUntil(() =>
                                {
                                    return CurPlayerAction == PlayerActionState.EndOfFireTruck;
                                });
                                SetPlayerActiveState(true);
                            }
                            else
                            {

                                // Counts down in 0.1 s steps so that attendance can break in; 4
                                // seconds take 40 steps.
                                while (_actionTime > 0)
                                {
                                    yield return new WaitForSeconds(0.1f);
                                    _actionTime -= 0.1f;
                                    if (PlayerAction == PlayerActionState.StartAttendance)
                                    {
                                        break;
                                    }
                                }
                            }

                            PlayInteractionAction(ObjectData.EndAction);
                            if (RelatedFireman != null)
                            {
                                RelatedFireman.PlayInteractionAction(ObjectData.RelatedRoleEndAction);
                                // The wait uses this fireman's current animation length so the
                                // partner's end action can play out.
                                yield return new WaitForSeconds(GetAnimationLength()); //相对玩家的结束动作播放时间
                            }

                            //判断位置是否正确，如不正确纠正位置
                            PlayerObject.transform.SetParent(PreviousParentTransform, false);
                            PlayerObject.transform.position = PreviousPosition;
                            PlayerNavMeshAgent.enabled = true;
                            PlayerNavMeshAgent.Warp(PreviousPosition);
                            //事件效果
                            switch ((InteractiveEventType_Enum)ObjectData.EventType)
                            {
                                case InteractiveEventType_Enum.IncomeEventType:
                                    //算账
                                    if (CurActionBuilding != null && CurAttendanceFurniture == null)
                                    {
                                        CLocalPlayerData localPlayerData = CPlayerController.GetInstance().PlayerData;
                                        long CurMoney = localPlayerData.PlayerCoin;
                                        long TotalMoney = CurActionBuilding.CalculationBuildingTotalMoney();
                                        localPlayerData.ChangePlayerCoin(TotalMoney);
                                        PlayerTopUI.AddMoneyIconUI(localPlayerData.PlayerCoin - CurMoney, GetPlayerPosition());
                                    }
                                    break;
                                case InteractiveEventType_Enum.ActionEventType:
                                    // Only GetEquipment puts the hat and duty texture on;
                                    // ReturnEquipment or any other state removes the hat and
                                    // restores the normal texture.
                                    SetPlayerApparel("hat", PlayerAction == PlayerActionState.GetEquipment ? true : false);
                                    SetPlayerMainTexture(PlayerAction == PlayerActionState.GetEquipment ? RoleData.RolePrefabData.AttendanceTexture : RoleData.RolePrefabData.NormalTexture);
                                    break;
                                case InteractiveEventType_Enum.ShowerEventType:
                                    SetPlayerMainTexture(RoleData.RolePrefabData.NormalTexture);
                                    CurInteractiveFurniture.ParentRootTransform.Find("EffectWater").gameObject.SetActive(false);
                                    break;
                            }
                        }
                    }
                    else
                    {
                        if (Value.Value == 0 && PlayerAction == PlayerActionState.StartAttendance)
                        {
                            bInterrupted = true;
                            break;
                        }
                        if (Value.Value == 1)
                        {
                            bInterrupted = true;
                            break;
                        }
                        continue;
                    }
                    // Releasing the slot and clearing the per-interaction fields lets this
                    // furniture be claimed again.
                    CurInteractiveFurniture.InteractivePlayerIDSet.Remove(PlayerData.PlayerID);
                    CurInteractiveID = 0;
                    CurInteractiveFurniture = null;
                    CurPlayerSlotTransform = null;

                    // A single interaction in GetEquipment is enough to move the fireman on to
                    // ReadyForAttendance.
                    if (PlayerAction == PlayerActionState.GetEquipment)
                    {
                        CurPlayerAction = PlayerActionState.ReadyForAttendance;
                    }
                    // Each entry is satisfied by one completed interaction before the next entry
                    // is tried.
                    break;
                }

                if (bInterrupted)
                {
                    break;
                }
            }

            // An aborted pass skips the end-of-pass state change and starts again from the top.
            if (bInterrupted)
            {
                continue;
            }

            // Finishing a ReturnEquipment pass ends the shift and drops the attendance furniture.
            if (CurPlayerAction == PlayerActionState.ReturnEquipment)
            {
                CurPlayerAction = PlayerActionState.EndOfAttendance;

                if (CurAttendanceFurniture != null)
                {
                    CurAttendanceFurniture = null;
                }
            }
        }
    }

    /// <summary>
    /// 设置消防员行为
    /// </summary>
    /// <param name="PlayerAction"></param>
    public override void SetPlayerAction(PlayerActionState PlayerAction, params object[] args)
    {
        // The running coroutine only notices the change at its next poll. StartAttendance requires
        // a CFurniture in args[0]; other states ignore args.
        CurPlayerAction = PlayerAction;
        if (CurPlayerAction == PlayerActionState.StartAttendance)
        {
            CurAttendanceFurniture = (CFurniture)args[0];
        }
    }

    /// <summary>
    /// 销毁玩家
    /// </summary>
    public override void DestroyPlayer()
    {
        // After the base teardown, the building agent callback is cleared.
        base.DestroyPlayer();
        AssignBuildingAgentAction = null;
    }
}
