/*
 * Loads daily login rewards into a dictionary keyed by day number. It answers single-day lookups
 * or returns every entry.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using System.Linq;
using XLua;

[Hotfix(HotfixFlag.Stateless)]
public class CLoginRewardData
{
    public int DayNum;
    public int RewardType;
    public int RewardParam;
    public UInt32 RewardNum;
    public string TipsData;
}


[Hotfix(HotfixFlag.Stateless)]
public class CLoginRewardDataMgr
{
    private Dictionary<int, CLoginRewardData> LoginRewardDataDictionary = new Dictionary<int, CLoginRewardData>();
    public void LoadLoginRewardDataFile()
    {
        List<string[]> rows;
        CReadCsvBase.ReaderCsvDataFromAB(GameDefine.CsvAssetBundle, "LoginRewardCsv.txt", out rows);
        int LineCount = rows.Count;
        CLoginRewardData NewLoginRewardData = null;
        for (int i = 2; i < LineCount; ++i)
        {
            NewLoginRewardData = new CLoginRewardData();
            // A non-numeric day becomes 0, and a repeated day makes Add throw.
            int.TryParse(rows[i][0], out NewLoginRewardData.DayNum);
            int.TryParse(rows[i][1], out NewLoginRewardData.RewardType);
            int.TryParse(rows[i][2], out NewLoginRewardData.RewardParam);
            // RewardNum is unsigned, so a negative or non-numeric cell gives 0.
            uint.TryParse(rows[i][3], out NewLoginRewardData.RewardNum);
            NewLoginRewardData.TipsData = rows[i][4];
            LoginRewardDataDictionary.Add(NewLoginRewardData.DayNum, NewLoginRewardData);
        }
    }


    /// <summary>
    /// Returns false with null for a day that is not in the table.
    /// </summary>
    public bool GetLoginRewardData(int DayNum, out CLoginRewardData OutLoginRewardData)
    {
        OutLoginRewardData = null;
        if (LoginRewardDataDictionary.ContainsKey(DayNum))
        {
            OutLoginRewardData = LoginRewardDataDictionary[DayNum];
            return true;
        }

        return false;
    }
    /// <summary>
    /// Builds a new list on each call, in the dictionary's enumeration order. That order is not
    /// guaranteed to follow day number, so callers that need day order must sort it.
    /// </summary>
    public bool GetAllLoginRewardData(out List<CLoginRewardData> OutLoginRewardDataList)
    {
        OutLoginRewardDataList = LoginRewardDataDictionary.Values.ToList();
        return true;
    }
}
