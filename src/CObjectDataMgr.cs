/*
 * Loads the buildable-object table from the CSV asset bundle into a two-level dictionary, keyed
 * first by object ID and then by level, so each row is one level of one object. GetObjectData
 * resolves a single (ID, Level) pair, and GetObjectMaxLevel reports how many levels an ID has.
 * Loading must happen before either lookup. A repeated (ID, Level) pair makes Dictionary.Add throw
 * and stops the load.
 */
using System.Collections.Generic;
using XLua;
using System.Globalization;

[Hotfix]
public class CObjectData
{
    public bool bTimeUI;//是否开启计时器
    public int ID;
    public int RelatedRoleNumber;
    public int Level;
    public int SubLevel;
    public long Diamond;
    public long Money;
    public int EventType;
    /// <summary>
    /// 关联者ID
    /// </summary>
    public int RelatedRoleId;
    public int ObjectType;
    public string Name;
    public string StartAction;
    public string EndAction;
    public string RelatedRoleStartAction;
    public string RelatedRoleEndAction;
    public string ObjectPrefab;
    public string IconPrefab;
    public string ShadowPrefab;
    public string Describe;

    /// <summary>
    /// 属性字典 key为属性ID
    /// </summary>
    public Dictionary<int, float> AttributeDictionary = new Dictionary<int, float>();
}

[Hotfix]
public class CObjectDataMgr
{
    /// <summary>
    /// The outer key is object ID and the inner key is level. An inner dictionary is created on the
    /// first row seen for each ID.
    /// </summary>
    private readonly Dictionary<int, Dictionary<int, CObjectData>> GameObjectDataDictionary = new Dictionary<int, Dictionary<int, CObjectData>>();

    /// <summary>
    /// 加载物体数据文件
    /// </summary>
    public void LoadObjectDataFile()
    {
        List<string[]> readerRet;
        CReadCsvBase.ReaderCsvDataFromAB(GameDefine.CsvAssetBundle, "ObjCsv.txt", out readerRet);

        int reaCount = readerRet.Count;
        CObjectData objData = null;

        for (int i = 2; i < reaCount; i++)
        {
            objData = new CObjectData();
            int.TryParse(readerRet[i][0], out objData.ID);
            objData.Name = readerRet[i][1];

            int.TryParse(readerRet[i][2], out objData.Level);

            int.TryParse(readerRet[i][3], out objData.SubLevel);

            long.TryParse(readerRet[i][4], out objData.Diamond);

            long.TryParse(readerRet[i][5], out objData.Money);

            objData.ObjectPrefab = readerRet[i][6];
            objData.IconPrefab = readerRet[i][7];

            string[] str = null;
            // Column 8 uses the form "attrID#value|attrID#value". For example, "1#0.5|3#2" gives
            // {1: 0.5, 3: 2}. Pieces without '#' are ignored, a non-numeric part becomes 0, and an
            // attribute ID repeated within one row throws. Column 9 is never read.
            string[] attArray = readerRet[i][8].Split('|');
            int attID;
            float attValue;
            foreach (var item in attArray)
            {
                str = item.Split('#');
                if (str.Length >= 2)
                {
                    int.TryParse(str[0], out attID);
                    float.TryParse(str[1], NumberStyles.Float, CultureInfo.InvariantCulture, out attValue);

                    objData.AttributeDictionary.Add(attID, attValue);
                }
            }

            objData.StartAction = readerRet[i][10];
            objData.EndAction = readerRet[i][11];
            objData.RelatedRoleId = 0;
            // Column 12 is "roleID|count". With fewer than two pieces, both RelatedRoleId and
            // RelatedRoleNumber stay 0.
            if (!string.IsNullOrEmpty(readerRet[i][12]))
            {
                var array = readerRet[i][12].Split('|');
                if (array.Length >= 2)
                {
                    int.TryParse(array[0], out objData.RelatedRoleId);
                    int.TryParse(array[1], out objData.RelatedRoleNumber);
                }
            }

            objData.RelatedRoleStartAction = readerRet[i][13];
            objData.RelatedRoleEndAction = readerRet[i][14];
            int.TryParse(readerRet[i][15], out objData.EventType);
            int.TryParse(readerRet[i][16], out objData.ObjectType);
            objData.bTimeUI = false;
            // bool.TryParse accepts only "true" or "false" in any letter case. Values such as "1"
            // or an empty cell leave bTimeUI false.
            bool.TryParse(readerRet[i][17], out objData.bTimeUI);
            objData.ShadowPrefab = readerRet[i][18];
            objData.Describe = readerRet[i][19];
            if (!GameObjectDataDictionary.ContainsKey(objData.ID))
            {
                GameObjectDataDictionary.Add(objData.ID, new Dictionary<int, CObjectData>());
            }

            GameObjectDataDictionary[objData.ID].Add(objData.Level, objData);
        }
    }

    /// <summary>
    /// 据物体的ID得到物体的最大等级
    /// </summary>
    /// <param name="ID"></param>
    /// <returns></returns>
    public int GetObjectMaxLevel(int ID)
    {
        if (GameObjectDataDictionary.ContainsKey(ID))
        {
            // This counts the levels stored for the ID. That equals the highest level only when
            // levels run from 1 with no gaps: levels 1, 2, 3 give 3, but so do levels 1, 2, 5. An
            // unknown ID gives 0.
            return GameObjectDataDictionary[ID].Count;
        }

        return 0;
    }

    /// <summary>
    /// 据物体的ID和等级得到数据
    /// </summary>
    /// <param name="ID"></param>
    /// <param name="Level"></param>
    /// <param name="OutObjectData"></param>
    /// <returns></returns>
    public bool GetObjectData(int ID, int Level, out CObjectData OutObjectData)
    {
        OutObjectData = null;

        // Both keys must exist; otherwise the result is null and false.
        if (GameObjectDataDictionary.ContainsKey(ID) && GameObjectDataDictionary[ID].ContainsKey(Level))
        {
            OutObjectData = GameObjectDataDictionary[ID][Level];
            return true;
        }

        return false;
    }
}
