/*
 * Loads the lucky wheel entries from the CSV asset bundle into a public list kept in file order,
 * with no lookup method. TipsData is a separate plain record of a tip ID, title and text.
 */
using System.Collections.Generic;
using XLua;
using System.Globalization;

[Hotfix]
public class CTurntableData
{
	public int ID;
	public int Type;
	public float MoneyMul;
	public int Reward;
	public string IconName;
	public int Probability;
}

[Hotfix]
public class TipsData
{
	public uint TipsID;
	public string TipsTitle;
	public string TipsText;
}

[Hotfix]
//幸运转盘相关数据
public class CTurntableDataMgr
{
	public readonly List<CTurntableData> TurntableDataList = new List<CTurntableData>();


	public void LoadTurntableDataFile()
	{
		List<string[]> readerRet;
		CReadCsvBase.ReaderCsvDataFromAB(GameDefine.CsvAssetBundle, "LuckyTurntableCsv.txt", out readerRet);

		int reaCount = readerRet.Count;
		CTurntableData turntableData = null;

		for (int i = 2; i < reaCount; i++)
		{
			turntableData = new CTurntableData();
			// Column 5 is never read. Probability comes from column 6, and any unparsable number
			// becomes 0.
			turntableData.IconName = readerRet[i][4];

			int.TryParse(readerRet[i][0], out turntableData.ID);
			int.TryParse(readerRet[i][1], out turntableData.Type);
			float.TryParse(readerRet[i][2], NumberStyles.Float, CultureInfo.InvariantCulture, out turntableData.MoneyMul);
			int.TryParse(readerRet[i][3], out turntableData.Reward);
			int.TryParse(readerRet[i][6], out turntableData.Probability);


			TurntableDataList.Add(turntableData);
		}
	}
}
