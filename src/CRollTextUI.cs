/*
 * Short messages that appear on the prompt layer, rise, and go away after a few seconds. Each frame
 * CGameController calls ProcessTickRollText to move them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CRollTextUI
{
    public static readonly CRollTextUI Instance = new CRollTextUI();

    /// <summary>
    /// Seconds a message stays up.
    /// </summary>
    private const float RollShowTime = 2.0f;

    /// <summary>
    /// How fast a message rises, in canvas units a second.
    /// </summary>
    private const float RollSpeed = 60.0f;

    private readonly List<GameObject> RollTextList = new List<GameObject>();
    private readonly List<float> RollTimeList = new List<float>();

    /// <summary>
    /// Shows the tip's text as a new rising message.
    /// </summary>
    public void AddVerticalRollText(uint TipsID)
    {
        GameObject RollTextObject = CCustomDialog.InstantiatePromptUI("RollText");
        RollTextObject.transform.Find("Text").GetComponent<Text>().text = CGameDataMgr.Instance.TipsDataMgr.GetTipsText(TipsID);
        RollTextObject.transform.localPosition = Vector3.zero;
        RollTextList.Add(RollTextObject);
        RollTimeList.Add(0.0f);
    }

    public void ProcessTickRollText()
    {
        float DeltaTime = Time.deltaTime;
        for (int i = RollTextList.Count - 1; i >= 0; --i)
        {
            GameObject RollTextObject = RollTextList[i];
            RollTimeList[i] += DeltaTime;
            // A message destroyed by a scene change is dropped too.
            if (RollTextObject == null || RollTimeList[i] >= RollShowTime)
            {
                if (RollTextObject != null)
                {
                    Object.Destroy(RollTextObject);
                }
                RollTextList.RemoveAt(i);
                RollTimeList.RemoveAt(i);
                continue;
            }
            RollTextObject.transform.localPosition += new Vector3(0, RollSpeed * DeltaTime, 0);
        }
    }
}
