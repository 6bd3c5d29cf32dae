/*
 * Loads tutorial steps and groups them by thousand: every row whose id falls in the same block of
 * 1000 joins one list, in file order. Each row describes one highlighted UI element with its
 * prompt, shape and motion settings. Empty cells keep the class defaults. GetGuideData hands out a
 * copy of one group's list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using XLua;
using System.Globalization;

[Hotfix(HotfixFlag.Stateless)]
public class CGuideData
{
    public string UIPath = string.Empty;
    public string PromptText = string.Empty;
    public Vector3 PromptPosition = Vector3.zero;
    /// <summary>
    /// This is -1 when the cell is empty, but a non-numeric cell gives 0 instead.
    /// </summary>
    public int ShowDirection = -1;
    public bool Transparent = false;
    public int UIEnum;
    public int Shape = 0;
    public bool AutomaticCloseUIEvent = false;

    public float ShapeScale=0;
    public float ScaleTime=0;

    public int MoveType=0;
    public float MoveTime=0;
}
[Hotfix(HotfixFlag.Stateless)]
public class CGuideDataMgr
{
    private Dictionary<int, List<CGuideData>> GuideDataDictionary = new Dictionary<int, List<CGuideData>>();
    public void LoadGuideDataFile()
    {
        List<string[]> rows;
        CReadCsvBase.ReaderCsvDataFromAB(GameDefine.CsvAssetBundle, "Guide.txt", out rows);
        int CurGuideGroupID = 0;
        int LineCount = rows.Count;
        CGuideData NewGuideData = null;
        for (int i = 2; i < LineCount; ++i)
        {
            NewGuideData = new CGuideData();
            // A row with a bad id falls into group 0.
            int.TryParse(rows[i][0], out CurGuideGroupID);
            if (!string.IsNullOrEmpty(rows[i][1]))
            {
                int.TryParse(rows[i][1], out NewGuideData.UIEnum);
            }
            NewGuideData.UIPath = rows[i][2];

            if (!string.IsNullOrEmpty(rows[i][3]))
            {
                // The format is "text|x*y*z". Missing or bad coordinates stay 0, so "Tap|1.5"
                // places the prompt at (1.5, 0, 0).
                string[] PromptStr = rows[i][3].Split('|');
                if(PromptStr.Length >= 1)
                {
                    NewGuideData.PromptText = PromptStr[0];
                }
                if (PromptStr.Length >= 2)
                {
                    float f = 0.0f;
                    Vector3 Pos = Vector3.zero;
                    string[] PosStr = PromptStr[1].Split('*');
                    if (PosStr.Length >= 1 && float.TryParse(PosStr[0], NumberStyles.Float, CultureInfo.InvariantCulture, out f))
                    {
                        Pos.x = f;
                    }
                    if (PosStr.Length >= 2 && float.TryParse(PosStr[1], NumberStyles.Float, CultureInfo.InvariantCulture, out f))
                    {
                        Pos.y = f;
                    }
                    if (PosStr.Length >= 3 && float.TryParse(PosStr[2], NumberStyles.Float, CultureInfo.InvariantCulture, out f))
                    {
                        Pos.z = f;
                    }
                    
                    NewGuideData.PromptPosition = Pos;
                }
            }
            if (!string.IsNullOrEmpty(rows[i][4]))
            {
                // bool.TryParse accepts only "true" or "false" in any letter case, so "1" or "yes"
                // gives false.
                bool.TryParse(rows[i][4], out NewGuideData.Transparent);
            }
            if (!string.IsNullOrEmpty(rows[i][5]))
            {
                int.TryParse(rows[i][5], out NewGuideData.ShowDirection);
            }
            if (!string.IsNullOrEmpty(rows[i][6]))
            {
                int.TryParse(rows[i][6], out NewGuideData.Shape);
            }
            if (!string.IsNullOrEmpty(rows[i][7]))
            {
                float.TryParse(rows[i][7], NumberStyles.Float, CultureInfo.InvariantCulture, out NewGuideData.ShapeScale);
            }
            if (!string.IsNullOrEmpty(rows[i][8]))
            {
                float.TryParse(rows[i][8], NumberStyles.Float, CultureInfo.InvariantCulture, out NewGuideData.ScaleTime);
            }
            if (!string.IsNullOrEmpty(rows[i][9]))
            {
                int.TryParse(rows[i][9], out NewGuideData.MoveType);
            }
            if (!string.IsNullOrEmpty(rows[i][10]))
            {
                float.TryParse(rows[i][10], NumberStyles.Float, CultureInfo.InvariantCulture, out NewGuideData.MoveTime);
            }
            if (!string.IsNullOrEmpty(rows[i][11]))
            {
                bool.TryParse(rows[i][11], out NewGuideData.AutomaticCloseUIEvent);
            }
         
            // Integer division drops the last three digits: 2003 and 2999 both go to 2000, while
            // -5 goes to 0.
            int GroupTempID = (CurGuideGroupID/1000)*1000;

            if (!GuideDataDictionary.ContainsKey(GroupTempID))
            {
                GuideDataDictionary.Add(GroupTempID, new List<CGuideData>());
            }

            GuideDataDictionary[GroupTempID].Add(NewGuideData);

        }
    }
    /// <summary>
    /// The id must be the rounded group id, so 2003 finds nothing and 2000 finds the group. The
    /// list is always new and non-null, and empty when the group is unknown, though the step
    /// objects in it are the stored ones.
    /// </summary>
    public void GetGuideData(int GuideID, out List< CGuideData> OutGuideDataList)
    {
        OutGuideDataList = new List<CGuideData>();
        if (GuideDataDictionary.ContainsKey(GuideID))
        {
            OutGuideDataList.AddRange(GuideDataDictionary[GuideID]);
        }
    }
}
