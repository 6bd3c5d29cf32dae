/*
 * Holds one map's settings: unlock and medal conditions, cost and money rates, prefab names, and
 * lists of default and locked building ids.
 */
using System.Collections.Generic;
using XLua;

[Hotfix(HotfixFlag.Stateless)]
public class CMapData
{
    public int ID;
    public int Level;
    public int LockCondition;
    public int MedalCondition;

    public int TaskStartID;
    public int ObjMaxLevel;

    public float CostRate;
    public float UpCostRate;
    public float MoneyRate;

    public string Name;
    public string IconPrefab;
    public string ScenePrefab;
    public string FloorPrefab;
    public string RaidPrefab;
    public string Describe;
    public string ObstaclePrefab;
    /// <summary>
    /// The three lists are created empty with each instance, so they are never null unless a caller
    /// replaces them.
    /// </summary>
    public List<int> DefaultBuildIDList = new List<int>();
    public List<int> LockBuildIDList = new List<int>();
    public List<string> MapIconList = new List<string>();
}
