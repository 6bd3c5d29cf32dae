/*
 * Loads task rows from the CSV asset bundle into a dictionary keyed by task ID, and returns one
 * task per lookup. Each task carries a type, build type, object ID and parameter, target number,
 * money and diamond values, and display texts.
 */
using System.Collections.Generic;
using XLua;

[Hotfix]
public class CTaskData
{
    public TaskType_Enum Type;
    public int ID;
    public int BuildType;
    public int ObjectID;
    public int ObjectParam;
    public int TargetNum;
    public int Money;
    public int Diamond;
    public string Name;
    public string Description;
    public string Briefing;
}

[Hotfix]
public class CTaskDataMgr
{
    private readonly Dictionary<int, CTaskData> TaskDataDictionary = new Dictionary<int, CTaskData>();

    public void LoadTaskDataFile()
    {
        // Scratch value for the type column, reused across rows.
        int s32DefValue = 0;

        List<string[]> readerRet;
        CReadCsvBase.ReaderCsvDataFromAB(GameDefine.CsvAssetBundle, "TaskCsv.txt", out readerRet);

        int reaCount = readerRet.Count;
        CTaskData TaskData = null;
        for (int i = 2; i < reaCount; i++)
        {
            TaskData = new CTaskData();

            int.TryParse(readerRet[i][0], out TaskData.ID);
            TaskData.Name = readerRet[i][1];

            // When column 2 is not an integer, the type stays at the enum's default. Any integer
            // is cast as it stands, including one not defined in TaskType_Enum.
            TaskData.Type = default(TaskType_Enum);
            if (int.TryParse(readerRet[i][2], out s32DefValue))
            {
                TaskData.Type = (TaskType_Enum)s32DefValue;
            }

            int.TryParse(readerRet[i][3], out TaskData.BuildType);

            int.TryParse(readerRet[i][4], out TaskData.ObjectID);
            int.TryParse(readerRet[i][5], out TaskData.ObjectParam);

            int.TryParse(readerRet[i][6], out TaskData.TargetNum);

            int.TryParse(readerRet[i][7], out TaskData.Money);
            int.TryParse(readerRet[i][8], out TaskData.Diamond);

            TaskData.Description = readerRet[i][9];
            TaskData.Briefing = readerRet[i][10];

            // A repeated task ID throws and stops the load.
            TaskDataDictionary.Add(TaskData.ID, TaskData);
        }
    }

    public bool GetTaskData(int ID, out CTaskData OutTaskData)
    {
        OutTaskData = null;

        if (TaskDataDictionary.ContainsKey(ID))
        {
            OutTaskData = TaskDataDictionary[ID];
            return true;
        }

        return false;
    }
}
