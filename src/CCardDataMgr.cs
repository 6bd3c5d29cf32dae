/*
 * Loads card stats into a dictionary by byte id and files each id under its quality. It then reads
 * a second table of how many cards each level-up needs. LoadCardDataFile must finish before any
 * getter, because GetCardList and GetCardUpLvNeedNum index arrays and lists directly.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using XLua;
using System.Globalization;

[Hotfix(HotfixFlag.Stateless)]
public class CCardData
{
    public byte ID = 0;
    public string Name;
    public byte Quality = 0;
    public string Prefab;
    public string Icon;
    public UInt16 Damage = 0;		 
	public UInt16 AddDam = 0;
    public float CriticalRate;
    public float AddCriticalRate;
    public float CriticalDamMul;
    public float AddCriticalDamMul;
    public UInt16 Strength = 0;
    public UInt16 AddStrength = 0;
    public float Speed;
    public float AddSpeed;
    public PropertyType_Enum Type = PropertyType_Enum.PropertyType_None;
    public float AttributeValue;
    public float AttributeAddValue;

    public string Description;
    public string AddLvDescription;
}
[Hotfix(HotfixFlag.Stateless)]
public class CCardDataMgr
{
    private Dictionary<byte, CCardData> CardDataDictionary = new Dictionary<byte, CCardData>();
    /// <summary>
    /// Keeps one list per quality, created on first use; a slot stays null if no card has that
    /// quality.
    /// </summary>
    private readonly List<byte> [] CardQualityList = new List<byte>[(int)CardQulity_Enum.CardQulity_Num];
    /// <summary>
    /// Entry n comes from column 1 of data row n+2 of CardLevelCsv.
    /// </summary>
    private readonly List<UInt16> LvUpNeedCardNumList = new List<UInt16>();

    public void LoadCardDataFile()
    {
        List<string[]> rows;
        CReadCsvBase.ReaderCsvDataFromAB(GameDefine.CsvAssetBundle, "CardCsv.txt", out rows);
        int LineCount = rows.Count;
        CCardData NewCardData = null;
      
        for (int i = 2; i < LineCount; ++i)
        {
            NewCardData = new CCardData();
            
            // Id and quality are bytes, so a value above 255 or non-numeric text parses to 0.
            byte.TryParse(rows[i][0], out NewCardData.ID);
            NewCardData.Name = rows[i][1];
            byte.TryParse(rows[i][2], out NewCardData.Quality);
            NewCardData.Prefab = rows[i][3];
            NewCardData.Icon = rows[i][4];

            UInt16.TryParse(rows[i][5], out NewCardData.Damage);           
            UInt16.TryParse(rows[i][6], out NewCardData.AddDam);

            float.TryParse(rows[i][7], NumberStyles.Float, CultureInfo.InvariantCulture, out NewCardData.CriticalRate);
            float.TryParse(rows[i][8], NumberStyles.Float, CultureInfo.InvariantCulture, out NewCardData.AddCriticalRate);

            float.TryParse(rows[i][9], NumberStyles.Float, CultureInfo.InvariantCulture, out NewCardData.CriticalDamMul);
            float.TryParse(rows[i][10], NumberStyles.Float, CultureInfo.InvariantCulture, out NewCardData.AddCriticalDamMul);

            UInt16.TryParse(rows[i][11], out NewCardData.Strength);
            UInt16.TryParse(rows[i][12], out NewCardData.AddStrength);

            float.TryParse(rows[i][13], NumberStyles.Float, CultureInfo.InvariantCulture, out NewCardData.Speed);
            float.TryParse(rows[i][14], NumberStyles.Float, CultureInfo.InvariantCulture, out NewCardData.AddSpeed);

            int Type = 0;
            // An unparsable type leaves PropertyType_None, and a number is cast to the enum
            // without a range check.
            if (int.TryParse(rows[i][15], out Type))
            { NewCardData.Type = (PropertyType_Enum)Type;}

            float.TryParse(rows[i][16], NumberStyles.Float, CultureInfo.InvariantCulture, out NewCardData.AttributeValue);
            float.TryParse(rows[i][17], NumberStyles.Float, CultureInfo.InvariantCulture, out NewCardData.AttributeAddValue);

            NewCardData.Description = rows[i][18];
            // Column 19 is not read.
            NewCardData.AddLvDescription = rows[i][20];

            CardDataDictionary.Add(NewCardData.ID, NewCardData);

            // Quality 1 goes to slot 0, so quality must run from 1 up to the number of slots; any
            // other value throws here.
            if (CardQualityList[NewCardData.Quality-1] == null)
            {
                CardQualityList[NewCardData.Quality - 1] = new List<byte>();
            }
            CardQualityList[NewCardData.Quality - 1].Add(NewCardData.ID);
        }


        CReadCsvBase.ReaderCsvDataFromAB(GameDefine.CsvAssetBundle, "CardLevelCsv.txt", out rows);
        LineCount = rows.Count;
        for (int i = 2; i < LineCount; ++i)
        {
            // Parse throws on a non-numeric cell, unlike the TryParse calls used elsewhere.
            LvUpNeedCardNumList.Add(UInt16.Parse(rows[i][1]));
        }
    }
    public bool GetCardData(byte ID,out CCardData OutcardData)
    {
        OutcardData = null;

         if (CardDataDictionary.ContainsKey(ID))
         {
            OutcardData = CardDataDictionary[ID];

           return true;
         }

         return false;
    }
    /// <summary>
    /// Returns a reference to the field itself, so the caller sees the live table and can even
    /// replace it.
    /// </summary>
    public ref Dictionary<byte, CCardData> GetCardDataDic()
    {
        return ref CardDataDictionary;
    }
    /// <summary>
    /// Returns the stored list itself, or null for an out-of-range quality or one with no cards.
    /// The slot read is the enum's integer value.
    /// </summary>
    public List<byte> GetCardList(CardQulity_Enum quality)
    {
        if (quality<CardQulity_Enum.CardQulity_First || quality>=CardQulity_Enum.CardQulity_Num)
        {
            return null;
        }
        return CardQualityList[(int)quality];
    }
    /// <summary>
    /// Throws when curlv is past the last loaded row; for example, curlv 0 returns the count from
    /// the first data row.
    /// </summary>
    public UInt16 GetCardUpLvNeedNum(byte curlv)
    {

        return LvUpNeedCardNumList[curlv];
    }
}
