/*
 * Loads role prefab rows from the CSV asset bundle into a dictionary keyed by ID, each holding a
 * prefab name and three texture names. Each lookup by ID returns one entry, or null and false.
 */
using System.Collections.Generic;
using UnityEngine;
using XLua;

[Hotfix]
public class CRolePrefabData
{
    //ID
    public int ID;
    //名称
    public string PrefabName;
    //平时
    public string NormalTexture;
    //上班
    public string AttendanceTexture;
    //下班
    public string ShowerTexture;
}

[Hotfix]
public class CRolePrefabDataMgr
{
    private readonly Dictionary<int, CRolePrefabData> RolePrefabDataDictionary = new Dictionary<int, CRolePrefabData>();

    public void LoadRolePrefabDataFile()
    {
        List<string[]> readerRet;
        CReadCsvBase.ReaderCsvDataFromAB(GameDefine.CsvAssetBundle, "RolePrefabCsv.txt", out readerRet);

        int reaCount = readerRet.Count;
        CRolePrefabData rolePrefabData = null;

        for (int i = 2; i < reaCount; i++)
        {
            rolePrefabData = new CRolePrefabData();
            int.TryParse(readerRet[i][0], out rolePrefabData.ID);
            // Column 1 is never read. The prefab name comes from column 2 and the textures from
            // columns 3 to 5.
            rolePrefabData.PrefabName = readerRet[i][2];
            rolePrefabData.NormalTexture = readerRet[i][3];
            rolePrefabData.AttendanceTexture = readerRet[i][4];
            rolePrefabData.ShowerTexture = readerRet[i][5];

            // A repeated ID throws and stops the load. An unparsable ID becomes 0, so two such
            // rows collide.
            RolePrefabDataDictionary.Add(rolePrefabData.ID, rolePrefabData);
        }


    }

    public bool GetRolePrefabData(int ID, out CRolePrefabData OutRolePrefabData)
    {
        OutRolePrefabData = null;

        if (RolePrefabDataDictionary.ContainsKey(ID))
        {
            OutRolePrefabData = RolePrefabDataDictionary[ID];
            return true;
        }

        return false;
    }
}
