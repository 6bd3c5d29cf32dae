/*
 * Loads obstacle rows from the CSV asset bundle into a dictionary keyed by obstacle ID, and looks
 * them up by that ID. Each entry holds its prefab name, PreID, NeedMoney, NeedTime and a list of
 * unlock icon names. CObstacleTimeData pairs a remaining time with a callback that takes an int.
 */
using System.Collections.Generic;
using UnityEngine.Events;
using XLua;

[Hotfix]
public class CObstacleData
{
    public int ID;
    public int PreID;
    public int NeedMoney;
    public int NeedTime;
    public string ObstaclePrefab;
    public List<string> UnlockIconList = new List<string>();
}

public class CObstacleTimeData
{
    public int RemainingTime;
    public UnityAction<int> RemainingTimeAction;
}

public class CObstacleDataMgr
{
    //所有的障碍物数据
    private readonly Dictionary<int, CObstacleData> ObstacleDataDictionary = new Dictionary<int, CObstacleData>();

    public void LoadObstacleDataFile()
    {
        List<string[]> readerRet;
        CReadCsvBase.ReaderCsvDataFromAB(GameDefine.CsvAssetBundle, "ObstructCsv.txt", out readerRet);

        int reaCount = readerRet.Count;
        CObstacleData obstacleData = null;
        for (int i = 2; i < reaCount; i++)
        {
            obstacleData = new CObstacleData();
            int.TryParse(readerRet[i][0], out obstacleData.ID);

            obstacleData.ObstaclePrefab = readerRet[i][1];

            int.TryParse(readerRet[i][2], out obstacleData.PreID);

            int.TryParse(readerRet[i][3], out obstacleData.NeedMoney);

            int.TryParse(readerRet[i][4], out obstacleData.NeedTime);

            // Split always returns at least one piece, so the length check always passes. An empty
            // cell still adds a single empty string to UnlockIconList.
            string[] arrayString = readerRet[i][5].Split('|');

            if (arrayString.Length != 0)
            {
                obstacleData.UnlockIconList.AddRange(arrayString);
            }

            // A repeated ID, including two unparsable IDs that both become 0, throws here and ends
            // the load.
            ObstacleDataDictionary.Add(obstacleData.ID, obstacleData);
        }
    }

    /// <summary>
    /// 据障碍物的ID得到数据
    /// </summary>
    /// <param name="ID"></param>
    /// <returns></returns>
    public bool GetObstacleData(int ID, out CObstacleData OutObstacleData)
    {
        OutObstacleData = null;

        if (ObstacleDataDictionary.ContainsKey(ID))
        {
            OutObstacleData = ObstacleDataDictionary[ID];
        }

        // Returns true only when the ID was loaded; otherwise OutObstacleData is null.
        return OutObstacleData != null;
    }

}
