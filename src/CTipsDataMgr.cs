/*
 * Loads the tips table (TipsCsv.txt: id, title, text) into a dictionary keyed by tip id. A tip's
 * text may hold string.Format places that GetTipsText fills.
 */
using System;
using System.Collections.Generic;
using XLua;

[Hotfix]
public class CTipsDataMgr
{
    private readonly Dictionary<uint, TipsData> TipsDataDictionary = new Dictionary<uint, TipsData>();

    public void LoadTipsCsvFile()
    {
        List<string[]> rows;
        CReadCsvBase.ReaderCsvDataFromAB(GameDefine.CsvAssetBundle, "TipsCsv.txt", out rows);
        // Rows 0 and 1 are headers; a later row with the same id replaces the earlier one.
        for (int i = 2; i < rows.Count; ++i)
        {
            TipsData NewTipsData = new TipsData();
            UInt32.TryParse(rows[i][0], out NewTipsData.TipsID);
            NewTipsData.TipsTitle = rows[i].Length > 1 ? rows[i][1] : string.Empty;
            NewTipsData.TipsText = rows[i].Length > 2 ? rows[i][2] : string.Empty;
            TipsDataDictionary[NewTipsData.TipsID] = NewTipsData;
        }
    }

    /// <summary>
    /// Null for an unknown id.
    /// </summary>
    public TipsData GetTipsData(uint TipsID)
    {
        TipsData CurTipsData;
        TipsDataDictionary.TryGetValue(TipsID, out CurTipsData);
        return CurTipsData;
    }

    /// <summary>
    /// The tip's text with args put in its {0}, {1}... places; empty for an unknown id.
    /// </summary>
    public string GetTipsText(uint TipsID, params object[] args)
    {
        TipsData CurTipsData = GetTipsData(TipsID);
        if (CurTipsData == null)
        {
            DebugLog.LogWarning(string.Format("tip {0} not found", TipsID));
            return string.Empty;
        }
        if (args == null || args.Length == 0)
        {
            return CurTipsData.TipsText;
        }
        return string.Format(CurTipsData.TipsText, args);
    }
}
