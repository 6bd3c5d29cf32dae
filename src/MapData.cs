/*
 * Holds one map's saved state: its id, its task ids, and its buildings keyed by building id, each
 * with part levels keyed by part id. Ids and levels of 0 mean "none" throughout. A missing part
 * reads as level 0, and the setters refuse to store a 0 id or level.
 */
using UnityEngine;
using System.Collections.Generic;
using XLua;

//建筑数据
[Hotfix(HotfixFlag.Stateless)]
public class ConstructData
{
    //建筑id
    public byte nCstId;
    //建筑部件等级信息
    public Dictionary<ushort, byte> WidgetDataMap;

    /// <summary>
    /// 构造函数
    /// </summary>
    public ConstructData()
    {
        nCstId = 0;
        WidgetDataMap = new Dictionary<ushort, byte>();
    }

    /// <summary>
    /// 获取部件等级
    /// </summary>
    /// <param name="wdtId"></param>
    /// <returns></returns>
    public byte GetWidgetLv(ushort wdtId)
    {
        byte wdtLv;
        // A part that was never set reads as level 0, the same as a level nobody stored.
        if (WidgetDataMap.TryGetValue(wdtId, out wdtLv))
        {
            return wdtLv;
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// 设置建筑部件等级
    /// </summary>
    /// <param name="wdtId"></param>
    /// <param name="lv"></param>
    /// <returns></returns>
    public bool UpdateWidgetLv(ushort wdtId, byte lv)
    {
        // Zero for either value returns false and leaves the map unchanged, so a stored level is
        // never 0.
        if (lv == 0 || wdtId == 0)
        {
            return false;
        }
        WidgetDataMap[wdtId] = lv;
        return true;
    }
}

/// <summary>
/// 地图数据
/// </summary>
[Hotfix(HotfixFlag.Stateless)]
public class MapData
{
    public MapData()
    {
        nMapID = 0;
        vCurTaskId = new List<ushort>();
        CstDataMap = new Dictionary<byte, ConstructData>();
    }
    //地图id
    public byte nMapID;
    //当前完成任务列表
    public List<ushort> vCurTaskId;
    //建筑列表
    public Dictionary<byte, ConstructData> CstDataMap;

    /// <summary>
    /// 是否数据为空
    /// </summary>
    /// <returns></returns>
    public bool IsMapEmpty()
    {
        // The map counts as empty only when all three fields are still at their constructor
        // values.
        return (nMapID == 0 &&
                vCurTaskId.Count == 0 &&
                CstDataMap.Count == 0);
    }

    public ConstructData GetConstructData(byte cstId)
    {
        ConstructData CurConstructData;
        if (CstDataMap.TryGetValue(cstId, out CurConstructData) == true)
        {
            return CurConstructData;
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// 建造建筑初始化
    /// </summary>
    /// <param name="cstId"></param>
    /// <returns></returns>
    public bool BuildConstruct(byte cstId)
    {
        if(cstId == 0)
        {
            return false;
        }
        // A fresh entry replaces any building with the same id, and that building's part levels
        // are lost.
        ConstructData constructData = new ConstructData();
        constructData.nCstId = cstId;
        CstDataMap[cstId] = constructData;
        return true;
    }
    public bool BuildConstruct(ConstructData CurConstructData)
    {
        if(CurConstructData == null)
        {
            return false;
        }
        // The entry is keyed by the object's own nCstId. Unlike the byte overload, an id of 0 is
        // accepted here.
        CstDataMap[CurConstructData.nCstId] = CurConstructData;
        return true;
    }
}
