/*
 * Parses the building table into one CBuildingData per row and keeps each in a dictionary by id.
 * It also builds a table-wide map from obstacle id to the object ids that sit behind each
 * obstacle. Object lists are written as "id#cost#openLevel#obstacle" entries separated by '|'.
 * Each object id is made unique within its building by multiplying it by 100 and adding how many
 * times it has already appeared. Queries by type or kind filter all buildings on every call,
 * GetObstacleID scans the obstacle map, and LoadBuildingDataFile must run before any query.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using XLua;
using System.Globalization;

[Hotfix(HotfixFlag.Stateless)]
public struct CBuildingObjectData
{
    /// <summary>
    /// The loader passes the entry's open level as mapLevel and its integer cost column as power.
    /// </summary>
    public CBuildingObjectData(int id,int mapLevel,int obstacleID,float power)
    {
        ID = id;
        MapLevel = mapLevel;
        UpCostPower = power;
        ObstacleID = obstacleID;
    }
    public int ID;
    public int MapLevel;
    public int ObstacleID;
    public float UpCostPower;
}

/// <summary>
/// 建筑数据结构
/// </summary>
[Hotfix(HotfixFlag.Stateless)]
public class CBuildingData
{
    public int ID;
    public int NeedBuildID;
    public int Money;
    public int Actiontype;
    public int BuildingType;
    public int Kind;
    public float InteractiveTime;
    public string Name;
    public string IconPrefab;
    public string LockPrefab;
    public string UnlockObjectPath;
    public string DesDescribe;
    /// <summary>
    /// Holds one prefab per level, keyed from 1 by position in the '|' list; empty slots still use
    /// up a level number.
    /// </summary>
    public Dictionary<int, string> BuildPrefabDictionary = new Dictionary<int, string>();
    /// <summary>
    /// Holds the objects from column 5, whose ids are already encoded as the raw id times 100 plus
    /// its repeat count.
    /// </summary>
    public List<CBuildingObjectData> DefaultObjectIDList = new List<CBuildingObjectData>();
    public List<CBuildingObjectData> ObjectIDList = new List<CBuildingObjectData>();
    /// <summary>
    /// Holds pairs of action value and key from column 10, in table order; the key is 0 when it is
    /// omitted.
    /// </summary>
    public List<KeyValuePair<int, int>> ActionQueueList = new List<KeyValuePair<int, int>>();
    /// <summary>
    /// Counts repeats of each raw object id across both object columns: it holds 0 after the first
    /// sighting, 1 after the second, and so on.
    /// </summary>
    public Dictionary<int, int> ObjectIDDictionary = new Dictionary<int, int>();
}


[Hotfix(HotfixFlag.Stateless)]
public class CBuildingDataMgr
{
    private readonly Dictionary<int, CBuildingData> GameBuildingDataDictionary = new Dictionary<int, CBuildingData>();
    /// <summary>
    /// Shared by all buildings and maps an obstacle id to encoded object ids. It never has key 0,
    /// because entries with no obstacle are left out.
    /// </summary>
    private readonly Dictionary<int,List<int> > BuildingObstacleDataDictionary = new Dictionary<int, List<int>>();
    public void LoadBuildingDataFile()
    {
        List<string[]> rows;
        CReadCsvBase.ReaderCsvDataFromAB(GameDefine.CsvAssetBundle, "BuidingCsv.txt", out rows);
        int LineCount = rows.Count;
        CBuildingData NewBuildingData = null;

        for (int i = 2; i < LineCount; ++i)
        {
            NewBuildingData = new CBuildingData();
            int.TryParse(rows[i][0], out NewBuildingData.ID);
            NewBuildingData.Name = rows[i][1];
            NewBuildingData.IconPrefab = rows[i][2];
            NewBuildingData.LockPrefab = rows[i][3];
            int levelkey = 0;
            string[] Splits = rows[i][4].Split('|');
            foreach (var Key in Splits)
            {
                // The key is advanced before the empty check, so "a||b" maps level 1 to a and
                // level 3 to b, with no level 2.
                ++levelkey;
                if (string.IsNullOrEmpty(Key))
                {
                    continue;
                }
                NewBuildingData.BuildPrefabDictionary.Add(levelkey, Key);
            }

            Splits = rows[i][5].Split('|');
            if (Splits.Length > 0)
            {
                foreach (var str in Splits)
                {
                    if (string.IsNullOrEmpty(str))
                    {
                        continue;
                    }
                    // Missing fields keep their defaults: cost 1, open level 1 and no obstacle
                    // (0). A field that is present but not numeric is set to 0 by TryParse.
                    var datastr = str.Split('#');
                    int ObstacleID = 0;
                    int OpenLevel = 1;
                    int CostPower = 1;
                    if (datastr.Length > 0)
                    {

                        if (datastr.Length > 1)
                        {
                            int.TryParse(datastr[1], out CostPower);
                        }
                        if (datastr.Length > 2)
                        {
                          int.TryParse(datastr[2], out OpenLevel);
                        }
                        if (datastr.Length > 3)
                        {
                            int.TryParse(datastr[3], out ObstacleID);
                        }
                        // An entry whose id does not parse is dropped entirely, including its
                        // obstacle link.
                        if (int.TryParse(datastr[0], out int Value))
                        {
                            if (!NewBuildingData.ObjectIDDictionary.ContainsKey(Value))
                            {
                                NewBuildingData.ObjectIDDictionary.Add(Value, 0);
                            }
                            else
                            { 
                                NewBuildingData.ObjectIDDictionary[Value]+=1;
                            }
                            // For example, object 7 listed twice gives 700 and then 701. The
                            // counter is shared with column 6, so a third 7 there becomes 702.
                            Value = Value* 100+ NewBuildingData.ObjectIDDictionary[Value];
                            if (ObstacleID!=0)
                            {
                                if (!BuildingObstacleDataDictionary.ContainsKey(ObstacleID))
                                {
                                    BuildingObstacleDataDictionary.Add(ObstacleID, new List<int>());
                                }
                                // A list can gather objects from many buildings, and encoded ids
                                // are unique only within one building, so equal values from
                                // different buildings can share a list.
                                BuildingObstacleDataDictionary[ObstacleID].Add(Value);
                            }
                            NewBuildingData.DefaultObjectIDList.Add(new CBuildingObjectData(Value, OpenLevel, ObstacleID, CostPower));
                        }
                    }
                }
            }

            // Column 6 is parsed exactly like column 5 but fills ObjectIDList, and the repeat
            // counter is not reset between the two columns.
            Splits = rows[i][6].Split('|');
            if (Splits.Length > 0)
            {
                foreach (var str in Splits)
                {
                    if (string.IsNullOrEmpty(str))
                    {
                        continue;
                    }
                   var datastr = str.Split('#');
                    int OpenLevel = 1;
                    int CostPower = 1;
                    int ObstacleID = 0;
                    if (datastr.Length > 0)
                    {

                        if (datastr.Length > 1)
                        {
                            int.TryParse(datastr[1], out CostPower);
                        }
                        if (datastr.Length > 2)
                        {
                            int.TryParse(datastr[2], out OpenLevel);
                        }
                        if (datastr.Length > 3)
                        {
                            int.TryParse(datastr[3], out ObstacleID);
                        }
                        if (int.TryParse(datastr[0], out int Value))
                        {
                            if (!NewBuildingData.ObjectIDDictionary.ContainsKey(Value))
                            {
                                NewBuildingData.ObjectIDDictionary.Add(Value, 0);
                            }
                            else
                            {
                                NewBuildingData.ObjectIDDictionary[Value] += 1;
                            }
                            Value = Value * 100 + NewBuildingData.ObjectIDDictionary[Value];
                            if (ObstacleID != 0)
                            {
                                if (!BuildingObstacleDataDictionary.ContainsKey(ObstacleID))
                                {
                                    BuildingObstacleDataDictionary.Add(ObstacleID, new List<int>());
                                }
                                BuildingObstacleDataDictionary[ObstacleID].Add(Value);
                            }
                            NewBuildingData.ObjectIDList.Add(new CBuildingObjectData(Value, OpenLevel, ObstacleID, CostPower));
                        }
                    }
                }
            }


            int.TryParse(rows[i][7], out NewBuildingData.NeedBuildID);
            int.TryParse(rows[i][8], out NewBuildingData.Money);
            int.TryParse(rows[i][9], out NewBuildingData.Actiontype);
            int actionKey = 0;
            string[] ActionArray;

            // Each '|' entry is "value#key". Entries with a non-numeric value, including an empty
            // cell, are skipped, and a missing or bad key gives 0.
            Splits = rows[i][10].Split('|');
            foreach (var str in Splits)
            {
                actionKey = 0;
                ActionArray = str.Split('#');
                if (ActionArray.Length >= 1 && int.TryParse(ActionArray[0], out int Value))
                {
                    if (ActionArray.Length >= 2)
                    {
                        int.TryParse(ActionArray[1], out actionKey);
                    }

                    NewBuildingData.ActionQueueList.Add(new KeyValuePair<int, int>(Value, actionKey));
                }

            }

            int.TryParse(rows[i][11], out NewBuildingData.BuildingType);
            int.TryParse(rows[i][12], out NewBuildingData.Kind);
            float.TryParse(rows[i][13], NumberStyles.Float, CultureInfo.InvariantCulture, out NewBuildingData.InteractiveTime);
            NewBuildingData.UnlockObjectPath = rows[i][14];
            NewBuildingData.DesDescribe = rows[i][15];
            // A repeated building id makes Add throw after this row's obstacle links were already
            // recorded, while earlier rows stay loaded.
            GameBuildingDataDictionary.Add(NewBuildingData.ID, NewBuildingData);
        }
    }
    public bool GetBuildingData(int ID, out CBuildingData OutBuildingData)
    {
        OutBuildingData = null;
        if (GameBuildingDataDictionary.ContainsKey(ID))
        {
            OutBuildingData = GameBuildingDataDictionary[ID];
            return true;
        }
        return false;
    }

    /// <summary>
    /// Builds a fresh list of every building whose BuildingType equals the argument, and returns
    /// true even when that list is empty.
    /// </summary>
    public bool GetBuildingData(int BuildingType, out List<CBuildingData> BuildingDataList)
    {

        BuildingDataList = GameBuildingDataDictionary.Values.ToList().FindAll(Value => Value.BuildingType== BuildingType);
        return true;
    }
    /// <summary>
    /// Works the same way as the type query but matches Kind.
    /// </summary>
    public bool GetBuildingKindData(int Kind, out List<CBuildingData> BuildingDataList)
    {

        BuildingDataList = GameBuildingDataDictionary.Values.ToList().FindAll(Value => Value.Kind == Kind);
        return true;
    }
    /// <summary>
    /// Gives a copy of every obstacle id that has at least one object, so changing the list leaves
    /// the table alone.
    /// </summary>
    public bool GetObstacleList(out List<int> OutObstacleList)
    {
       OutObstacleList= new List<int>(BuildingObstacleDataDictionary.Keys);
        return true;
    }
    /// <summary>
    /// Returns the first obstacle, in dictionary order, whose list holds the encoded object id.
    /// When none does it returns false with 0, which works because 0 is never a key.
    /// </summary>
    public bool GetObstacleID(int ObjectID,out int ObstacleID)
    {
       
        ObstacleID = 0;
        foreach (var Data in BuildingObstacleDataDictionary)
        {
            if (Data.Value.Contains(ObjectID))
            {
                ObstacleID = Data.Key;
                break;
            }
        }
        return ObstacleID != 0;
    }

}
