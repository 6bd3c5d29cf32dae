/*
 * Loads events into a dictionary by id and also groups their ids by event type.
 * GetRandomEventDataByType uses those groups to pick one event of a type at random, and
 * AddEventData keeps both structures in step.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using XLua;
using System.Globalization;

[Hotfix(HotfixFlag.Stateless)]
public class CEventData
{
    public EventType_Enum Type = EventType_Enum.EventType_None;
    public UInt32 ID;
    public string EventTitle;
    public string NpcIcon;
    public string EventText;
    public string AdButtonText;
    public EventReward_Type RewardType = EventReward_Type.EventReward_None;
    public float RewardParam = 0;
    public float ConstMoney;
    public string PopUIIcon;
    public bool DoubleMoneyMark;
    public GameObject EventObject;
}
[Hotfix(HotfixFlag.Stateless)]
public class CEventDataMgr
{
    public void LoadEventDataFile()
    {
        int IntTemp = 0;
        List<string[]> rows;
        CReadCsvBase.ReaderCsvDataFromAB(GameDefine.CsvAssetBundle, "EventCsv.txt", out rows);
        int LineCount = rows.Count;
        CEventData NewEventData = null;

        for (int i = 2; i < LineCount; ++i)
        {
            NewEventData = new CEventData();
            UInt32.TryParse(rows[i][0], out NewEventData.ID);
            // The type stays EventType_None when the cell is not numeric.
            NewEventData.Type = EventType_Enum.EventType_None;
            if (int.TryParse(rows[i][1], out IntTemp))
            {
                NewEventData.Type = (EventType_Enum)IntTemp;
            }
            NewEventData.EventTitle = rows[i][2];
            NewEventData.NpcIcon = rows[i][3];
            NewEventData.EventText = rows[i][4];
            NewEventData.AdButtonText = rows[i][5];
            NewEventData.RewardType = EventReward_Type.EventReward_None;
            if (int.TryParse(rows[i][6],out IntTemp))
            {
                NewEventData.RewardType = (EventReward_Type)IntTemp;
            }
            float.TryParse(rows[i][7], NumberStyles.Float, CultureInfo.InvariantCulture, out NewEventData.RewardParam);
            float.TryParse(rows[i][8], NumberStyles.Float, CultureInfo.InvariantCulture, out NewEventData.ConstMoney);
            NewEventData.PopUIIcon = rows[i][9];
            AddEventData(NewEventData);
        }

    }
    /// <summary>
    /// Type n is filed in slot n-1. A row whose type has no slot (below 1 or past the array) is left
    /// out, so the rest of the file still loads.
    /// </summary>
    private void AddEventData(CEventData evdata)
    {
        if ((int)evdata.Type < 1 || (int)evdata.Type > EventDataTypeList.Length)
        {
            return;
        }
        EventDataDictionary.Add(evdata.ID, evdata);

        if (EventDataTypeList[(int)evdata.Type - 1] == null)
        {
            EventDataTypeList[(int)evdata.Type-1] = new List<UInt32>();

        }
        EventDataTypeList[(int)evdata.Type - 1].Add(evdata.ID);

    }
    public CEventData GetRandomEventDataByType(EventType_Enum etType)
    {
        // Only the upper bound is checked here; lower values go on to the slot-minus-one lookup.
        if (etType >= EventType_Enum.EventType_Count)
        {
            return null;
        }
        List<UInt32> IDList= EventDataTypeList[(int)etType - 1];
        // A slot is null until its first event and is never empty once created, so Range below
        // always has a valid choice.
        if (IDList==null)
        {
            return null;
        }
        // Unity's integer Range excludes the maximum, so each of the Count ids is equally likely;
        // three events give an index from 0 to 2.
        int Index = UnityEngine.Random.Range(0, IDList.Count);

        if (GetEventData(IDList[Index],out CEventData ReturnData))
        {
            return ReturnData;
        }
        return null;
    }
    public bool GetEventData(UInt32 ID, out CEventData OutEventData)
    {
        OutEventData = null;
        if (EventDataDictionary.ContainsKey(ID))
        {
            OutEventData = EventDataDictionary[ID];
            return true;
        }
        return false;

    }

    /// <summary>
    /// Both of these are filled only by AddEventData and are never cleared.
    /// </summary>
    readonly Dictionary<UInt32, CEventData> EventDataDictionary = new Dictionary<UInt32, CEventData>();
    readonly List<UInt32>[] EventDataTypeList = new List<uint>[(int)EventType_Enum.EventType_Count];
}
