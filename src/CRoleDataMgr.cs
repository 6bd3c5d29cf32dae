/*
 * Loads role rows from the CSV asset bundle into a public dictionary keyed by role ID, and returns
 * one role per lookup. Each role holds a name, two speeds and a list of prefab IDs parsed from a
 * '|' separated cell.
 */
using System.Collections.Generic;
using XLua;
using System.Globalization;

[Hotfix]
public class CRoleData
{
    public int ID;
    public float Speed;
    public float RunSpeed;
    public string Name;
    /// <summary>
    /// 人物预制体ID
    /// </summary>
    public List<int> PrefabIDList = new List<int>();
}

[Hotfix]
public class CRoleDataMgr
{
    public readonly Dictionary<int, CRoleData> RoleDataDictionary = new Dictionary<int, CRoleData>();

    public void LoadRoleDataFile()
    {
        List<string[]> readerRet;
        CReadCsvBase.ReaderCsvDataFromAB(GameDefine.CsvAssetBundle, "RoleCsv.txt", out readerRet);

        int reaCount = readerRet.Count;
        CRoleData roleData = null;

        for (int i = 2; i < reaCount; i++)
        {
            roleData = new CRoleData();
            int.TryParse(readerRet[i][0], out roleData.ID);
            roleData.Name = readerRet[i][1];

            int value = 0;
            // Non-numeric pieces are skipped, so "3|4|" gives [3, 4].
            string[] prefabArray = readerRet[i][2].Split('|');
            foreach (string item in prefabArray)
            {
                if (int.TryParse(item, out value))
                {
                    roleData.PrefabIDList.Add(value);
                }
            }

            float.TryParse(readerRet[i][3], NumberStyles.Float, CultureInfo.InvariantCulture, out roleData.Speed);
            float.TryParse(readerRet[i][4], NumberStyles.Float, CultureInfo.InvariantCulture, out roleData.RunSpeed);

            // A repeated role ID throws and stops the load. An unparsable ID becomes 0 and counts
            // toward that.
            RoleDataDictionary.Add(roleData.ID, roleData);
        }
    }

    public bool GetRoleData(int ID, out CRoleData OutRoleData)
    {
        OutRoleData = null;

        if (RoleDataDictionary.ContainsKey(ID))
        {
            OutRoleData = RoleDataDictionary[ID];
            return true;
        }

        return false;
    }
}
