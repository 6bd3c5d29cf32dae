/*
 * Loads quiz questions and reward rows from two CSV files in the asset bundle. It then draws a
 * random set of distinct questions whose size is capped by the number of reward rows. Reward rows
 * are addressed by the 1-based question number (row n of the file for question n). Both load methods must run before drawing,
 * or RandAnswerQuestionDataList returns an empty list.
 */
using System.Collections.Generic;
using UnityEngine;
using XLua;
using System.Globalization;

[Hotfix]
public class CQuestionData
{
	public uint ID;
	public int Type;
	public string Describe;
	public List<string> OptionsList = new List<string>();
}

[Hotfix]
public class CAnswerRewardData
{
	public int Index;
	public int Type;
	public float MoneyMulrate;
	public float Mulrate;
	public int RewardValue;
}


public class CQuestionDataMgr
{
	private readonly List<CQuestionData> QuestionDataList = new List<CQuestionData>();
	private readonly List<CAnswerRewardData> AnswerRewardDataList = new List<CAnswerRewardData>();


	public void LoadQuestionDataFile()
	{
		List<string[]> readerRet;
		CReadCsvBase.ReaderCsvDataFromAB(GameDefine.CsvAssetBundle, "Question.txt", out readerRet);

		int reaCount = readerRet.Count;
		CQuestionData questionData = null;

		for (int i = 2; i < reaCount; i++)
		{
			questionData = new CQuestionData();

			uint.TryParse(readerRet[i][0], out questionData.ID);
			int.TryParse(readerRet[i][1], out questionData.Type);
			questionData.Describe = readerRet[i][2];

			// Columns 3 to 6 give at most four options, so a question can end up with fewer.
			for (int j = 3; j < 7; j++)
			{
				if (!string.IsNullOrEmpty(readerRet[i][j]))
				{
					//由于表里的 下标2的是问题描述所以才从3开始 后面添加选项是只要不为null都添加
					questionData.OptionsList.Add(readerRet[i][j]);
				}

			}

			QuestionDataList.Add(questionData);
		}
	}

	public void LoadAnswerRewardDataFile()
	{
		List<string[]> readerRet;
		CReadCsvBase.ReaderCsvDataFromAB(GameDefine.CsvAssetBundle, "AnswerCsv.txt", out readerRet);

		int reaCount = readerRet.Count;
		CAnswerRewardData answerRewardData = null;

		for (int i = 2; i < reaCount; i++)
		{
			answerRewardData = new CAnswerRewardData();

			int.TryParse(readerRet[i][0], out answerRewardData.Index);
			int.TryParse(readerRet[i][1], out answerRewardData.Type);
			// Columns are read out of field order: 2 is MoneyMulrate, 3 is RewardValue and 4 is
			// Mulrate.
			int.TryParse(readerRet[i][3], out answerRewardData.RewardValue);

			float.TryParse(readerRet[i][2], NumberStyles.Float, CultureInfo.InvariantCulture, out answerRewardData.MoneyMulrate);
			float.TryParse(readerRet[i][4], NumberStyles.Float, CultureInfo.InvariantCulture, out answerRewardData.Mulrate);

			AnswerRewardDataList.Add(answerRewardData);
		}

	}

	/// <summary>
	/// 随机得到答题的题目
	/// </summary>
	/// <param name="OutQuestionDataList"></param>
	public void RandAnswerQuestionDataList(out List<CQuestionData> OutQuestionDataList)
	{
		OutQuestionDataList = new List<CQuestionData>();

		HashSet<CQuestionData> questionHashSet = new HashSet<CQuestionData>();

		// The target is the smaller of the reward-row count and the question count; for example, 5
		// reward rows and 12 questions ask for 5. The HashSet discards repeated picks, so drawing
		// continues until that many distinct questions are held. An empty list on either side
		// gives a target of 0, and the loop never runs.
		while (questionHashSet.Count < Mathf.Min(GetQuestionMaxCount(), QuestionDataList.Count))
		{
			// Random.Range with int arguments excludes the upper bound, so radIndex is always a
			// valid index.
			int radIndex = Random.Range(0, QuestionDataList.Count);

			questionHashSet.Add(QuestionDataList[radIndex]);

		}

		OutQuestionDataList.AddRange(questionHashSet);
	}

	/// <summary>
	/// 据第几题返回奖励数据
	/// </summary>
	/// <param name="Index"></param>
	/// <param name="OutRewardData"></param>
	public void GetQuestionRewardData(int Index, out CAnswerRewardData OutRewardData)
	{
		OutRewardData = null;

		// Index is the 1-based question number. Anything outside the loaded rows returns null instead of throwing.
		if (Index < 1 || Index > AnswerRewardDataList.Count)
		{
			return;
		}

		OutRewardData = AnswerRewardDataList[Index - 1];
	}

	public int GetQuestionMaxCount()
	{
		return AnswerRewardDataList.Count;
	}
}
