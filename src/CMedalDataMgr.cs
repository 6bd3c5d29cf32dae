/*
 * Loads medal tiers from the CSV asset bundle in file order. It turns a medal count into a bonus
 * by summing the Addition of every tier whose Number the count has reached. Loading must happen
 * first, or the bonus is always 0.
 */
using System.Collections.Generic;
using XLua;
using System.Globalization;

[Hotfix]
public class CMedalData
{
	public int Number;
	public float Addition;
	public string Description = string.Empty;
}

[Hotfix]
public class CMedalDataMgr
{
	private readonly List<CMedalData> MedalDataList = new List<CMedalData>();

	public void LoadMedalDataFile()
	{
		List<string[]> readerRet;
		CReadCsvBase.ReaderCsvDataFromAB(GameDefine.CsvAssetBundle, "MedalCsv.txt", out readerRet);

		int reaCount = readerRet.Count;
		CMedalData medalData = null;

		for (int i = 2; i < reaCount; i++)
		{
			medalData = new CMedalData();
			int.TryParse(readerRet[i][0], out medalData.Number);
			float.TryParse(readerRet[i][1], NumberStyles.Float, CultureInfo.InvariantCulture, out medalData.Addition);
			medalData.Description = readerRet[i][2];

			MedalDataList.Add(medalData);
		}
	}
	/// <summary>
	/// 得到数据
	/// </summary>
	/// <param name="OutMedalDataList"></param>
	/// <returns></returns>
	public bool GetMedalDataList(out List<CMedalData> OutMedalDataList)
	{
		OutMedalDataList = new List<CMedalData>(MedalDataList);
		return true;

	}
	/// <summary>
	/// 据勋章数量获取加成
	/// </summary>
	/// <param name="MedalCount"></param>
	/// <param name="Addition"></param>
	/// <returns></returns>
	public bool GetMedalAddition(uint MedalCount, out float Addition)
	{
		Addition = 0.0f;

		//根据勋章数量累计加成 根据策划的表述
		foreach (CMedalData item in MedalDataList)
		{
			// The loop stops at the first tier above the count, so tiers must be listed in
			// ascending Number order. With tiers 1→0.1, 5→0.2 and 10→0.3, a count of 6 yields 0.1
			// + 0.2 = 0.3.
			if (item.Number > MedalCount)
			{
				break;
			}
			Addition += item.Addition;
		}

		return true;
	}
}
