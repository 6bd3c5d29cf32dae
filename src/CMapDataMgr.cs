/*
 * Reads the map table from the CSV asset bundle into an in-memory list, one CMapData per row.
 * Lookups go by the pair of ID and level. LoadGameMapDataFile must run before GetMapData or
 * GetAllMapData, which otherwise see an empty list. Calling it twice appends every row again.
 */
using System.Collections.Generic;
using XLua;
using System.Globalization;

[Hotfix]
public class CMapDataMgr
{
    //地图数据集合
    private readonly List<CMapData> GameMapDataList = new List<CMapData>();


    public void LoadGameMapDataFile()
    {
        List<string[]> readerRet;
        CReadCsvBase.ReaderCsvDataFromAB(GameDefine.CsvAssetBundle, "MapCsv.txt", out readerRet);

        int reaCount = readerRet.Count;
        CMapData mapData = null;

        // Rows 0 and 1 are skipped. Every later row needs at least 19 columns, or indexing throws.
        // A cell that fails to parse leaves its numeric field at 0.
        for (int i = 2; i < reaCount; i++)
        {
            mapData = new CMapData();

            int.TryParse(readerRet[i][0], out mapData.ID);
            int.TryParse(readerRet[i][1], out mapData.Level);

            mapData.Name = readerRet[i][2];
            mapData.IconPrefab = readerRet[i][3];
            mapData.ScenePrefab = readerRet[i][4];

            int.TryParse(readerRet[i][5], out mapData.MedalCondition);
            int.TryParse(readerRet[i][6], out mapData.LockCondition);

            mapData.FloorPrefab = readerRet[i][7];

            string[] arrayString;
            int outValue = 0;
            // Column 8 holds IDs joined by '|'. For example, "101|102|x" adds 101 and 102, because
            // empty and non-numeric pieces are dropped.
            arrayString = readerRet[i][8].Split('|');
            if (arrayString.Length != 0)
            {
                foreach (string item in arrayString)
                {
                    if (!string.IsNullOrEmpty(item) && int.TryParse(item, out outValue))
                    {
                        mapData.DefaultBuildIDList.Add(outValue);
                    }
                }
            }

            arrayString = readerRet[i][9].Split('|');
            if (arrayString.Length != 0)
            {
                foreach (string item in arrayString)
                {
                    if (!string.IsNullOrEmpty(item) && int.TryParse(item, out outValue))
                    {
                        mapData.LockBuildIDList.Add(outValue);
                    }
                }
            }

            float.TryParse(readerRet[i][10], NumberStyles.Float, CultureInfo.InvariantCulture, out mapData.CostRate);
            float.TryParse(readerRet[i][11], NumberStyles.Float, CultureInfo.InvariantCulture, out mapData.UpCostRate);
            int.TryParse(readerRet[i][12], out mapData.TaskStartID);

            int.TryParse(readerRet[i][13], out mapData.ObjMaxLevel);
            float.TryParse(readerRet[i][14], NumberStyles.Float, CultureInfo.InvariantCulture, out mapData.MoneyRate);

            mapData.Describe = readerRet[i][15];
            mapData.RaidPrefab = readerRet[i][16];
            mapData.ObstaclePrefab = readerRet[i][17];

            // Icon names are kept as raw '|' pieces, so "a||b" stores three entries including an
            // empty one. An empty cell stores none.
            if (!string.IsNullOrEmpty(readerRet[i][18]))
            {
                mapData.MapIconList.AddRange(readerRet[i][18].Split('|'));
            }

            GameMapDataList.Add(mapData);
        }
    }
    /// <summary>
    /// 据ID和等级得到地图的数据
    /// </summary>
    /// <param name="ID"></param>
    /// <param name="OutMap"></param>
    /// <param name="Level">默认传入的等级为1</param>
    /// <returns></returns>
    public bool GetMapData(int ID, out CMapData OutMap, int Level = 1)
    {
        // This is a linear search. If several rows share an ID and level, the first one loaded is
        // returned. No match gives null and false.
        OutMap = GameMapDataList.Find((CMapData Value) =>
        {
            return Value.ID == ID && Value.Level == Level;
        });

        return OutMap != null;
    }

    /// <summary>
    /// 得到所有的数据
    /// </summary>
    /// <param name="MapDataList"></param>
    public void GetAllMapData(out List<CMapData> MapDataList)
    {
        // The result is a new list holding the same CMapData objects. Callers can reorder or trim
        // it without touching the table, but edits made to an item are seen by everyone.
        MapDataList = new List<CMapData>(GameMapDataList);
    }
}
