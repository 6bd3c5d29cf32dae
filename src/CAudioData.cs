/*
 * Reads the audio table from the bundled data package into a dictionary keyed by audio id. Once
 * LoadAudioDataFile has run, callers can look up a sound's name by id.
 */
using System;
using System.Collections.Generic;
using XLua;

[Hotfix(HotfixFlag.Stateless)]
public class CAudioData
{
    public UInt32 AudioID;
    public string AudioName;
}

[Hotfix(HotfixFlag.Stateless)]
public class CAudioDataMgr
{
    private readonly Dictionary<UInt32, CAudioData> AudioDataDictionary = new Dictionary<UInt32, CAudioData>();
    public void LoadAudioDataFile()
    {
        List<string[]> rows;
        CReadCsvBase.ReaderCsvDataFromAB(GameDefine.CsvAssetBundle, "AudioCsv.txt", out rows);
        int LineCount = rows.Count;
        CAudioData NewAudioData = null;
        // Rows 0 and 1 are not read as data. An id that fails to parse becomes 0, and a repeated
        // id makes Dictionary.Add throw, which stops the load.
        for (int i = 2; i < LineCount; ++i)
        {
            NewAudioData = new CAudioData();
            UInt32.TryParse(rows[i][0], out NewAudioData.AudioID);
            NewAudioData.AudioName = rows[i][1];

            AudioDataDictionary.Add(NewAudioData.AudioID, NewAudioData);
        }

    }
    public bool GetAudioData(UInt32 ID, out CAudioData OutAudioData)
    {
        OutAudioData = null;
        if (AudioDataDictionary.ContainsKey(ID))
        {
            OutAudioData = AudioDataDictionary[ID];
            return true;
        }
        return false;
    }
}
