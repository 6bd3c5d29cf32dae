/*
 * Runs the hotline office's dispatch timers. GetFurnitureObject hooks items whose level-1 object
 * type is 118 to RegisteredCommanderEvent, which keeps one timer entry per furniture ID and starts
 * one shared coroutine. The coroutine waits for the player top UI and shows a timer icon per
 * entry. It then ticks every second, and each entry that reaches its max time adds one fire or
 * ambulance dispatch, restarts its timer and shows an emoji. The two counts are clamped to 0..99
 * and mirrored onto task-board TextMeshes found under the building. DestroyBuilding stops the
 * coroutine.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using System.Collections;

/// <summary>
/// 热线办公室
/// </summary>
[XLua.Hotfix(XLua.HotfixFlag.Stateless)]
public class CHotlineRoom : CBuildingBase
{
    /// <summary> 当前可用消防车数 </summary>
    private int CurFireAttendanceNumber = 0;
    /// <summary> 当前可用救护车数 </summary>
    private int CurRescueAttendanceNumber = 0;

    private TextMesh CurFireTextMesh = null;
    private TextMesh CurRescueTextMesh = null;

    /// <summary>
    /// One timer per commander furniture. CurTime counts whole seconds up to MaxTime, and Player is
    /// cached once resolved.
    /// </summary>
    private class CommanderTimeData
    {
        public float CurTime = 0f;
        public float MaxTime = 0f;

        public CPlayerBase Player = null;
        public CFurniture CurFurniture = null;
        public CObjectData CurObjectData = null;

        public CommanderTimeData(CFurniture Furniture,CObjectData ObjectData)
        {
            CurTime = 0f;
            MaxTime = 0f;
            this.Player = null;
            this.CurFurniture = Furniture;
            this.CurObjectData = ObjectData;
        }

        /// <summary>
        /// An entry without object data keeps its current MaxTime.
        /// </summary>
        public void ResetTime(float Time)
        {
            if (CurObjectData == null)
            {
                return;
            }

            MaxTime = Time;
        }
    }

    private CPlayerTopUI PlayerTopUI = null;
    private IEnumerator CommanderTimeIEnumerator = null;
    private List<CommanderTimeData> CommanderTimeList = new List<CommanderTimeData>();

    protected override CFurniture GetFurnitureObject(int FurnitureID)
    {
        CObjectData ObjectData = null;
        CFurniture Furniture = base.GetFurnitureObject(FurnitureID);
        if (CGameDataMgr.Instance.ObjectDataMgr.GetObjectData(FurnitureID / 100, 1, out ObjectData))
        {
            if (ObjectData.ObjectType == 118)
            {
                Furniture.CommanderAction = RegisteredCommanderEvent;
            }
        }
        return Furniture;
    }

    private void RegisteredCommanderEvent(CFurniture Furniture)
    {
        if (Furniture == null)
        {
            return;
        }

        CObjectData Data = null;
        // The level is clamped into 1..MaxLevel, so an item at level 0 still reads level-1 data.
        if (!CGameDataMgr.Instance.ObjectDataMgr.GetObjectData(Furniture.ID / 100, Mathf.Clamp(Furniture.CurLevel, 1, Furniture.MaxLevel),out Data))
        {
            return;
        }

        // Repeated calls for the same furniture ID, such as from a rebuild, only swap the
        // furniture and data references, so the running timer keeps its progress.
        int TimerIndex = CommanderTimeList.FindIndex((Value)=> 
        {
            return Value.CurFurniture.ID == Furniture.ID; 
        });
        if (TimerIndex == -1)
        {
            CommanderTimeList.Add(new CommanderTimeData(Furniture, Data));
            TimerIndex = CommanderTimeList.Count - 1;
            // MaxTime = (InteractiveTime - interaction time) * percentage. For example, (60 - 10)
            // * 0.8 gives 40 seconds.
            CommanderTimeList[TimerIndex].ResetTime((BuildingData.InteractiveTime - GetBuildingInteractionTime()) * GetBuildingInteractionTimePercentage());
            RefreshPlayerTopUI(CommanderTimeList[TimerIndex]);
        }
        else
        {
            CommanderTimeList[TimerIndex].CurFurniture = Furniture;
            CommanderTimeList[TimerIndex].CurObjectData = Data;
        }

        // Only one coroutine serves all entries. The fire board text is looked up without a null
        // check, while the ambulance board is optional.
        if (CommanderTimeIEnumerator == null)
        {
            CommanderTimeIEnumerator = UpdateCommanderTime();
            GameMain.SC(CommanderTimeIEnumerator);

            if (CurFireTextMesh == null)
            {
                Transform FireTransform = CurBuildingObject.transform.Find("Other/TaskBoard/TextTaskNum");
                CurFireTextMesh = FireTransform.GetComponent<TextMesh>();
                CurFireTextMesh.text = string.Format("{0}", 0);
            }
            if (CurRescueTextMesh == null)
            {
                Transform RescueTransform = CurBuildingObject.transform.Find("Other/TaskBoard/TextTaskNumAM");
                if (RescueTransform != null)
                {
                    CurRescueTextMesh = RescueTransform.GetComponent<TextMesh>();
                    CurRescueTextMesh.text = string.Format("{0}", 0);
                }
            }
        }
    }

    private void RefreshPlayerTopUI(CommanderTimeData CurCommanderData)
    {
        if (PlayerTopUI == null)
        {
            return;
        }

        // The player is resolved from the furniture through the building's player lookup and then
        // cached on the entry. If no player is found, no icon is added.
        if (CurCommanderData.Player == null)
        {
            uint PlayerUId = 0;
            GetBuildingPlayerByFurniture(CurCommanderData.CurFurniture.ID, out PlayerUId);
            CPlayerManager.GetInstance().GetPlayer(PlayerUId, out CurCommanderData.Player);
        }

        if (CurCommanderData.Player == null)
        {
            return;
        }
        PlayerTopUI.AddPlayerTimeIconUI(CurCommanderData.MaxTime, CurCommanderData.Player);
    }

    //获取出勤车辆数
    public int GetAttendanceNumber(BuildingType_Enum BuildingType)
    {
        if (BuildingType == BuildingType_Enum.GarageType)
        {
            return CurFireAttendanceNumber;
        }
        else if (BuildingType == BuildingType_Enum.AmbulanceGarage)
        {
            return CurRescueAttendanceNumber;
        }
        // Building types other than the two garages have no count.
        return 0;
    }

    public void RefreshAttendanceNumber(int ChangeNumber,BuildingType_Enum BuildingType)
    {
        switch (BuildingType)
        {
            case BuildingType_Enum.GarageType:
                // Example: 99 + 1 stays 99, and 0 - 1 stays 0. Both boards are rewritten whatever
                // type changed.
                CurFireAttendanceNumber = Mathf.Clamp(CurFireAttendanceNumber + ChangeNumber, 0, 99);
                break;
            case BuildingType_Enum.AmbulanceGarage:
                CurRescueAttendanceNumber = Mathf.Clamp(CurRescueAttendanceNumber + ChangeNumber, 0, 99);
                break;
        }

        if (CurFireTextMesh)
        {
            CurFireTextMesh.text = CurFireAttendanceNumber.ToString();
        }
        if (CurRescueTextMesh)
        {
            CurRescueTextMesh.text = CurRescueAttendanceNumber.ToString();
        }
    }

    private IEnumerator UpdateCommanderTime()
	{
        // Polls every frame until the top UI is the root main UI and can be fetched. Later code
        // relies on PlayerTopUI being non-null.
        yield return new WaitUntil(() => 
        {
            if (CGameUIManager.GetInstance().IsRootMainUI(GameUIEnum.PlayerTopUI))
            {
                PlayerTopUI = CGameUIManager.GetInstance().GetGameUIObject(GameUIEnum.PlayerTopUI) as CPlayerTopUI;
            }
            return PlayerTopUI != null;
        });

        // Shows icons for entries that were registered before the UI became available.
        foreach (CommanderTimeData CurData in CommanderTimeList)
        {
            RefreshPlayerTopUI(CurData);
        }

        while (true)
		{
            yield return new WaitForSeconds(1f);

            CGameMapManager GameMapManagerInstance = CGameMapManager.GetInstance();
            for (int i = 0; i < CommanderTimeList.Count; i++)
            {
                var CurData = CommanderTimeList[i];

                CurData.CurTime += 1f;
                if (CurData.CurTime >= CurData.MaxTime)
                {
                    CurData.CurTime = 0f;
                    // Range(1, 100) yields 1..99. With an ambulance garage on the map and
                    // FireTruckPercentage 0.7, rolls 1..70 stay fire and 71..99 become ambulance.
                    // Without an ambulance garage, every dispatch is fire.
                    int Number = UnityEngine.Random.Range(1, 100);
                    BuildingType_Enum AttendanceCarType = BuildingType_Enum.GarageType;
                    List<CBuildingBase> Building;
                    if (GameMapManagerInstance.GetBuilding(BuildingType_Enum.AmbulanceGarage, out Building))
                    {
                        if (Number <= (int)(GameConstant.GetInstance.FireTruckPercentage * 100f))
                        {
                        }
                        else
                        {
                            AttendanceCarType = BuildingType_Enum.AmbulanceGarage;
                        }
                    }
                    RefreshAttendanceNumber(1, AttendanceCarType);

                    // The max time is recomputed on every cycle, so changes to interaction time
                    // apply to the next interval.
                    CurData.ResetTime((BuildingData.InteractiveTime - GetBuildingInteractionTime()) * GetBuildingInteractionTimePercentage());

                    RefreshPlayerTopUI(CurData);
                    PlayerTopUI.AddPlayerEmoji(3f);
                }
            }
        }
    }

    public override void DestroyBuilding()
    {
        base.DestroyBuilding();

        if (CommanderTimeIEnumerator != null)
        {
            GameMain.ST(CommanderTimeIEnumerator);
        }
        // Clearing the reference lets a later RegisteredCommanderEvent call start a new coroutine.
        CommanderTimeIEnumerator = null;
    }
}
