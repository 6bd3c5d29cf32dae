/*
 * Loads the raid table into a dictionary keyed by byte raid id and hands out single entries or the
 * whole table.
 */
using System;
using System.Collections.Generic;
using XLua;
using System.Globalization;

[Hotfix(HotfixFlag.Stateless)]
public class CFireRaidData
{
    public byte ID;
    public byte MaxMemberNum;
    public UInt32 RaidHp;
    public byte  RewardType;
    public UInt32 RewardValue;
    public byte MedalReward;
    public Int16 LimitTime;
    public float MedalAddHpRate;
    public float MedalAddCoinRate;
}
[Hotfix(HotfixFlag.Stateless)]
public class CFireRaidDataMgr
{
    Dictionary<byte,CFireRaidData> RaidDataDictionary = new Dictionary<byte, CFireRaidData>();
    public void LoadFireRaidDataFile()
    {
        List<string[]> rows;
        CReadCsvBase.ReaderCsvDataFromAB(GameDefine.CsvAssetBundle, "FireRaidCsv.txt", out rows);
        int LineCount = rows.Count;
        CFireRaidData NewRaidData = null;

        for (int i = 2; i < LineCount; ++i)
        {
            NewRaidData = new CFireRaidData();
            
            // Unparsable or out-of-range numbers become 0, so an id above 255 maps to 0 and can
            // collide on Add, which throws on a repeated id.
            byte.TryParse(rows[i][0], out NewRaidData.ID);
            byte.TryParse(rows[i][1], out NewRaidData.MaxMemberNum);
            UInt32.TryParse(rows[i][2], out NewRaidData.RaidHp);
            byte.TryParse(rows[i][3], out NewRaidData.RewardType);
            UInt32.TryParse(rows[i][4], out NewRaidData.RewardValue);
            byte.TryParse(rows[i][5], out NewRaidData.MedalReward);
            // LimitTime is a signed 16-bit value, so a number beyond 32767 parses to 0.
            Int16.TryParse(rows[i][6], out NewRaidData.LimitTime);
            float.TryParse(rows[i][7], NumberStyles.Float, CultureInfo.InvariantCulture, out NewRaidData.MedalAddHpRate);
            float.TryParse(rows[i][8], NumberStyles.Float, CultureInfo.InvariantCulture, out NewRaidData.MedalAddCoinRate);
            RaidDataDictionary.Add(NewRaidData.ID, NewRaidData);
        }
    }
    /// <summary>
    /// Returns null rather than throwing for an unknown id.
    /// </summary>
    public CFireRaidData GetFireRaidData(byte ID)
    {
        if (RaidDataDictionary.ContainsKey(ID))
        {
          
           return RaidDataDictionary[ID];
        }

        return null;
    }
    /// <summary>
    /// Hands back a reference to the field, so callers can read or replace the live dictionary.
    /// </summary>
    public ref Dictionary<byte, CFireRaidData> GetFireRaidDataDic()
    {
        return ref RaidDataDictionary;
    }

}
