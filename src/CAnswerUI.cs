/*
 * Runs a timed quiz screen. A confirm prompt lets the player in only while their run count allows
 * it and the cooldown has ended. Questions are then shown one at a time with shuffled options and
 * a countdown per question. RefreshAnswerUI draws the question at CurAnswerNumber and starts its
 * timer, while OnAnswerEvent checks the pick, adds that question's reward into
 * CurQuestionRewardDictionary and stops the timer. A wrong pick or a timeout opens the failed
 * dialog, where a rewarded video restarts the timer on the same question. Stopping early or
 * finishing all questions opens the settlement dialog, which pays the summed rewards scaled by
 * CurMulrate and destroys the screen.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Security.Cryptography;
using UnityEngine.AI;
using DG.Tweening;
using System;
using XLua;

[Hotfix(HotfixFlag.Stateless)]
public class CAnswerUI : CBaseUI
{
    /// <summary>
    /// Number of questions in a run. The constructor replaces the default of 15 with the question
    /// data count, and InitUI divides the progress bar width by it.
    /// </summary>
    private int CurMaxCount = 15;

    //答题时间
    private int CurMaxAnswerTime = 20;

    //当前奖励倍率
    private float CurMulrate = 1f;

    //首页默认的UI界面坐标
    private float CurAnswerUIY;

    //当前的答题数量
    private int CurAnswerNumber;

    //当前的进度条宽度
    private float CurScheduleWidth;

    //当前答题数
    private int CurAnswerCount;

    //当前背景
    private Transform CurBackgroundTransform;

    //确认返回
    private GameObject CurAnswerConfirmObject;
    
    //答题时间
    private Text CurAnswerTimeText;

    //答题进度条
    private Image CurAnswerTimeImage;

    //倒计时文本
    private Text CurRemainingAnswerTimeText;

    //剩余参与次数
    private Text CurRemainingAnswerCountText;

     //确认按钮
    private Button CurAnswerConfirmButton;

    //下一张
    private GameObject CurNextAnswerObject;
    
    //奖励对话框
    private GameObject RewardDialogObject;
    
    //回答失败
    private GameObject AnswerFailedObject;

    //倒计时计时器
    private CTimerPersecondCall CurTimePersecond;

    //当前离线游戏收益
    private long CurOfflineGameRevenue = 1;

    //题目数据列表
    private List<CQuestionData> CurQuestionDataList;

    //存储收益贴图列表
    private List<string> IconNameList = new List<string>()
    {
        string.Empty,
        "CashIcon",
        "zs 1",
        string.Empty,
        "zpq",
    };

    //题目奖励字典
    private Dictionary<int, long> CurQuestionRewardDictionary = new Dictionary<int, long>();
    
    /// <summary>
    /// Offline revenue, used to scale type 1 rewards, and the question count are each read once
    /// here, so later changes to either are not seen by this screen.
    /// </summary>
    public CAnswerUI() : base(GameUIEnum.AnswerUI)
    {
        CurOfflineGameRevenue = CGameMapManager.GetInstance().CalculationGameRevenue();
        CurMaxCount = CGameDataMgr.Instance.QuestionDataMgr.GetQuestionMaxCount();
    }

    protected override void InitUI()
    {
        base.InitUI();

        RootMainUI = InstantiateUI("GameAnswer", "UI");
        RootMainUI.SetActive(false);
        CurBackgroundTransform = RootMainUI.transform.Find("BG");
        CurAnswerUIY = CurBackgroundTransform.localPosition.y;

        // Width of one progress step is the bar width over the question count. For example, a 600
        // wide bar with 15 questions gives 40, so question index 2 fills (2+1)*40 = 120.
        CurScheduleWidth = CurBackgroundTransform.Find("LevelContent/LevelBG").GetComponent<RectTransform>().rect.width / (CurMaxCount * 1.0f);

        // The confirm prompt is created under the PromptUI parent, not under RootMainUI, so
        // DestroyUI destroys it explicitly.
        CurAnswerConfirmObject = InstantiateUI("GameAnswerConfirm", "PromptUI");
        CurAnswerConfirmButton = CurAnswerConfirmObject.transform.Find("ImageBG/ButtonOk").GetComponent<Button>();
        CurRemainingAnswerCountText = CurAnswerConfirmObject.transform.Find("ImageBG/Text_CurNum").GetComponent<Text>();
        CurRemainingAnswerCountText.text = string.Empty;
        CurRemainingAnswerTimeText = CurAnswerConfirmObject.transform.Find("ImageBG/Text_CD").GetComponent<Text>();
        CurRemainingAnswerTimeText.text = string.Empty;

        // Subscribes to the player's answer cooldown ticks; OnParticipateEvent and DestroyUI
        // remove this handler again.
        CPlayerController.GetInstance().AnswerTimeAction += RefreshAnswerTime;
        XPointEvent.AutoAddListener(CurAnswerConfirmObject.transform.Find("UiRootBG").gameObject, OnCloseAnswerConfirmUIEvent, null);
        XPointEvent.AutoAddListener(CurAnswerConfirmButton.gameObject, OnParticipateEvent, null);
    }

    //刷新答题时间
    private void RefreshAnswerTime(int RemainingTime)
    {
        CTipsDataMgr TipsDataMgr = CGameDataMgr.Instance.TipsDataMgr;

        //处理下时间格式
        bool IsCanParticipate = false;
        // Joining is allowed while the number of runs already played is below the number of
        // configured intervals. With 3 intervals, counts 0 to 2 can join and 3 cannot.
        if (CPlayerController.GetInstance().PlayerAnswerCount < GameConstant.GetInstance.AnswerIntervalDataList.Count)
        {
            IsCanParticipate = true;
            CurRemainingAnswerTimeText.text = TipsDataMgr.GetTipsText(2027, GameCommon.FormatTime(RemainingTime));
        }
        else
        {
            CurRemainingAnswerTimeText.text = TipsDataMgr.GetTipsData(2026).TipsText;
        }
        // The start button works only when joining is allowed and the countdown has reached 0. In
        // every other case the countdown text stays visible, showing either the remaining time or
        // the tip for no runs left.
        CurAnswerConfirmButton.interactable = IsCanParticipate && (RemainingTime == 0);
        CurRemainingAnswerTimeText.gameObject.SetActive(!IsCanParticipate || RemainingTime != 0);
    }

    //回调自定义的时间
    private void AnswerTimeCallBack(params object[] args)
    {
        //格式化处理下
        float Time = (float)args[0];
        // args[0] must be a boxed float of seconds left. Rounding up shows 14.2 as 15, so the
        // label reads 0 only when the time is fully used, and at or below 0 the failed dialog
        // opens, the same as for a wrong answer.
        RefreshAnswerTimeUI(Mathf.CeilToInt(Time));
        if (Time <= 0)
        {
            InitAnswerFailedUI();
        }
    }

    //刷新答题时间UI
    private void RefreshAnswerTimeUI(int Time)
    {
        CurAnswerTimeText.text = Time.ToString();
        // The fill grows as time runs out: with 20 seconds max and 15 left, (20 - 15) / 20 = 0.25.
        CurAnswerTimeImage.fillAmount = (CurMaxAnswerTime - Time) / (CurMaxAnswerTime * 1.0f);
    }

    //刷新UI
    private void RefreshAnswerUI()
    {
        //刷新进度条
        CurBackgroundTransform.Find("LevelContent/LevelBG/Image_Level").GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, (CurAnswerNumber+1) * CurScheduleWidth);

        //刷新时间
        CurAnswerTimeText = CurBackgroundTransform.Find("LevelContent/LevelBG/Image/Text_Cur").GetComponent<Text>();
        // Each refresh starts a new full-length timer for the current question; OnAnswerEvent
        // flags it for deletion once an option is picked.
        CurAnswerTimeImage = CurBackgroundTransform.Find("LevelContent/LevelBG/Image/Image (1)/Image").GetComponent<Image>();
        if (CurTimePersecond != null)
            CurTimePersecond = null;
        CurTimePersecond = new CTimerPersecondCall(CurMaxAnswerTime, AnswerTimeCallBack);
        CTimerManager.Instance.RegisterTimer(CurTimePersecond);
        RefreshAnswerTimeUI(CurMaxAnswerTime);

        //刷新题目
        if (CurAnswerNumber+1 > CurMaxCount)
        {
            // Past the last question only the bar and timer are updated; the question text,
            // options and reward labels keep their previous content.
            return;
        }
        CTipsDataMgr TipsDataMgr = CGameDataMgr.Instance.TipsDataMgr;
        CurBackgroundTransform.Find("Question/Text_Num").GetComponent<Text>().text = TipsDataMgr.GetTipsText(2030, CurAnswerNumber+1);
        CurBackgroundTransform.Find("Question/Text").GetComponent<Text>().text = CurQuestionDataList[CurAnswerNumber].Describe;

        // Options are shuffled from a copy, so the data list keeps its order and OnAnswerEvent can
        // still treat OptionsList[0] as the right answer.
        List<string> OptionsList = new List<string>(CurQuestionDataList[CurAnswerNumber].OptionsList);
        int OptionCount = OptionsList.Count;
        Transform AnswerTransform = CurBackgroundTransform.Find("AnswerContent");
        // There are four option slots. Slots past the option count are hidden, and options beyond
        // four are never shown. Each shown slot gets a random remaining option and a click
        // listener carrying its own Transform.
        for (int i = 0; i < 4; i++)
        {
            Transform TextTransform = AnswerTransform.GetChild(i);
            TextTransform.gameObject.SetActive(i < OptionCount);
            TextTransform.Find("ImageRight").gameObject.SetActive(false);
            TextTransform.Find("ImageWrong").gameObject.SetActive(false);
            if (OptionsList.Count > 0)
            {
                int RandomIndex = UnityEngine.Random.Range(0, OptionsList.Count);
                TextTransform.Find("Text").GetComponent<Text>().text = OptionsList[RandomIndex];
                OptionsList.RemoveAt(RandomIndex);
                XPointEvent.AutoAddListener(TextTransform.gameObject, OnAnswerEvent, TextTransform);
            }
        }
        //刷新下一关奖励额度
        CAnswerRewardData AnswerData = null;
        // Looks up the reward for the current question by its 1-based number; this is the amount a
        // correct answer to it adds.
        CGameDataMgr.Instance.QuestionDataMgr.GetQuestionRewardData(CurAnswerNumber + 1, out AnswerData);

        if (AnswerData != null)
        {
            AssetBundle UIAssetBundle =  AssetBundleManager.GetAssetBundle(GameDefine.UIAssetBundle);
            long Value = AnswerData.RewardValue;
            if (AnswerData.Type == 1)
            {
                // Type 1 rewards scale with offline revenue. Revenue 1000, MoneyMulrate 2.5 and
                // RewardValue 100 give 1000 * 2.5 + 100 = 2600; OnAnswerEvent uses the same
                // formula when it stores the reward.
                Value = (long)(CurOfflineGameRevenue * AnswerData.MoneyMulrate + Value);
            }
            CurBackgroundTransform.Find("Question/Reward_Num").GetComponent<Text>().text = string.Format("X{0}",GameCommon.MoneyConvertUnitToText(Value));
            // The reward type is used directly as an index into IconNameList.
            CurBackgroundTransform.Find("Question/RewardIcon").GetComponent<Image>().sprite = UIAssetBundle.LoadAsset<Sprite>(IconNameList[AnswerData.Type]);
            CurBackgroundTransform.Find("RewardContent/Image_Bg/Text_Mul").GetComponent<Text>().text = TipsDataMgr.GetTipsText(2029, AnswerData.Mulrate);
            int count = 0;
            Transform RewardBGTransform = CurBackgroundTransform.Find("RewardContent/Image_Bg/RewardContentBG");
            // Draws the rewards collected so far, one row per type. Existing child rows are
            // reused, and new rows are created only when the dictionary has more types than rows.
            foreach (var RewardData in CurQuestionRewardDictionary)
            {
                string IconName = IconNameList[RewardData.Key];

                GameObject RewardObject = null;
                if (count < RewardBGTransform.childCount)
                {
                    RewardObject = RewardBGTransform.GetChild(count).gameObject;
                }
                else
                {
                    RewardObject = InstantiateUI("RewardContent", RewardBGTransform);
                }
                RewardObject.transform.Find("ImageRewardIcon").GetComponent<Image>().sprite = UIAssetBundle.LoadAsset<Sprite>(IconName);
                RewardObject.transform.Find("Text_Num").GetComponent<Text>().text = string.Format("X{0}",GameCommon.MoneyConvertUnitToText(RewardData.Value));
                LayoutRebuilder.ForceRebuildLayoutImmediate(RewardObject.transform.Find("Text_Num").GetComponent<RectTransform>());
                LayoutRebuilder.ForceRebuildLayoutImmediate(RewardObject.GetComponent<RectTransform>());
                count++;
            }
            // CurMulrate follows the question now shown; the settlement and failed dialogs
            // multiply every collected amount by it.
            this.CurMulrate = AnswerData.Mulrate;
            LayoutRebuilder.ForceRebuildLayoutImmediate(RewardBGTransform.GetComponent<RectTransform>());
        }

        //刷新下一关奖励
        CGameDataMgr.Instance.QuestionDataMgr.GetQuestionRewardData(CurAnswerNumber + 2, out AnswerData );
        // Preview for the question after this one, shown on the next button. When no data comes
        // back, the preview keeps its previous content.
        if (AnswerData != null)
        {
            long Value = AnswerData.RewardValue;
            if (AnswerData.Type == 1)
            {
                Value = (long)(CurOfflineGameRevenue * AnswerData.MoneyMulrate + Value);
            }

            AssetBundle UIAssetBundle = AssetBundleManager.GetAssetBundle(GameDefine.UIAssetBundle);
            string IconName = IconNameList[AnswerData.Type];

            CurBackgroundTransform.Find("Button/Next/Image/Image").GetComponent<Image>().sprite = UIAssetBundle.LoadAsset<Sprite>(IconName);
            CurBackgroundTransform.Find("Button/Next/Image/Text").GetComponent<Text>().text = string.Format("X{0}", GameCommon.MoneyConvertUnitToText(Value));
            LayoutRebuilder.ForceRebuildLayoutImmediate(CurBackgroundTransform.Find("Button/Next/Image/Text").GetComponent<RectTransform>());
        }

        //下一题按钮
        CurNextAnswerObject = CurBackgroundTransform.Find("Button").gameObject;
        // The continue/back panel stays hidden until a correct answer. While it is visible,
        // OnAnswerEvent ignores further option clicks.
        CurNextAnswerObject.SetActive(false);
        XPointEvent.AutoAddListener(CurBackgroundTransform.Find("Button/Button_Continue").gameObject, OnNextAnswerEvent, null);
        XPointEvent.AutoAddListener(CurBackgroundTransform.Find("Button/Button_Back").gameObject, OnBackAnswerEvent, null);
    }

    //初始化答题奖励结算界面
    private void InitAnswerRewardUI()
    {
        CTipsDataMgr TipsDataMgr = CGameDataMgr.Instance.TipsDataMgr;
        RewardDialogObject = InstantiateUI("Success_Dialog", "PromptUI");
        RewardDialogObject.transform.Find("ImageBG/TextTop").GetComponent<Text>().text = TipsDataMgr.GetTipsData(2024).TipsText;
        // Clamped so the shown count never exceeds the question count.
        int CurNum = Mathf.Clamp(CurAnswerNumber + 1, 0, CurMaxCount);
        // The second value is 0.5, plus 0.03 per question, plus 0.01 per full five questions from
        // integer division, plus a random 0.001 to 0.01. Ten questions give 0.5 + 0.3 + 0.02 plus
        // that random part.
        RewardDialogObject.transform.Find("ImageBG/ImageTalkBG/TextContent").GetComponent<Text>().text =
            TipsDataMgr.GetTipsText(2025, CurNum, 0.5f + CurNum * 0.03f + CurNum / 5 * 0.01f + UnityEngine.Random.Range(0.001f, 0.01f));

        Transform RewardBGTransform = RewardDialogObject.transform.Find("ImageBG/ImageRewardBG");
        AssetBundle UIAssetBundle = AssetBundleManager.GetAssetBundle(GameDefine.UIAssetBundle);
        foreach (var RewardData in CurQuestionRewardDictionary)
        {
            string IconName = IconNameList[RewardData.Key];

            GameObject RewardObject = InstantiateUI("RewardContent", RewardBGTransform);
            RewardObject.transform.Find("ImageRewardIcon").GetComponent<Image>().sprite = UIAssetBundle.LoadAsset<Sprite>(IconName);
            // Amounts are shown already multiplied by CurMulrate, matching what OnRewardEventClick
            // pays out.
            RewardObject.transform.Find("Text_Num").GetComponent<Text>().text = string.Format("X{0}", GameCommon.MoneyConvertUnitToText((long)(RewardData.Value * CurMulrate)));
            LayoutRebuilder.ForceRebuildLayoutImmediate(RewardObject.transform.Find("Text_Num").GetComponent<RectTransform>());
            LayoutRebuilder.ForceRebuildLayoutImmediate(RewardObject.GetComponent<RectTransform>());
        }
        XPointEvent.AutoAddListener(RewardDialogObject.transform.Find("ImageBG/ButtonOk").gameObject, OnRewardEventClick, null);
    }

    //初始化答题失败界面
    private void InitAnswerFailedUI()
    {
        AnswerFailedObject = InstantiateUI("GameAnswerfailed", "PromptUI");

        // Lists the collected rewards scaled by CurMulrate, like the settlement dialog but without
        // the X prefix.
        Transform RewardBGTransform = AnswerFailedObject.transform.Find("ImageBG/ImageRewardBG");
        AssetBundle UIAssetBundle = AssetBundleManager.GetAssetBundle(GameDefine.UIAssetBundle);
        foreach (var RewardData in CurQuestionRewardDictionary)
        {
            string IconName = IconNameList[RewardData.Key];

            GameObject RewardObject = InstantiateUI("RewardContent", RewardBGTransform);
            RewardObject.transform.Find("ImageRewardIcon").GetComponent<Image>().sprite = UIAssetBundle.LoadAsset<Sprite>(IconName);
            RewardObject.transform.Find("Text_Num").GetComponent<Text>().text = GameCommon.MoneyConvertUnitToText((long)(RewardData.Value * CurMulrate));
            LayoutRebuilder.ForceRebuildLayoutImmediate(RewardObject.transform.Find("Text_Num").GetComponent<RectTransform>());
            LayoutRebuilder.ForceRebuildLayoutImmediate(RewardObject.GetComponent<RectTransform>());
        }

        XPointEvent.AutoAddListener(AnswerFailedObject.transform.Find("ImageBG/ButtonBack").gameObject, OnFailedEvent, null);
        XPointEvent.AutoAddListener(AnswerFailedObject.transform.Find("ImageBG/Button_Continue").gameObject, OnContinueEvent, null);
    }

    /// <summary>
    /// Callback from the rewarded video. On success the failed dialog is removed and a full timer
    /// restarts on the same question, so it can be answered again. On failure the whole quiz screen
    /// is destroyed without paying collected rewards.
    /// </summary>
    public void OnSuccessWatchAdEvent(bool SuccessState)
    {
        if (SuccessState)
        {
            if (AnswerFailedObject)
                UnityEngine.Object.Destroy(AnswerFailedObject);

            CurTimePersecond = new CTimerPersecondCall(CurMaxAnswerTime, AnswerTimeCallBack);
            CTimerManager.Instance.RegisterTimer(CurTimePersecond);
            RefreshAnswerTimeUI(CurMaxAnswerTime);
        }
        else
        {
            CGameUIManager.GetInstance().DestroyGameUIObject(GameUIEnum.AnswerUI);
        }
    }
    
    public override void ShowUI(bool activeState = true)
    {
        base.ShowUI(activeState);

    }

    public override void CloseUI()
    {
        base.CloseUI();
        // Slides the background back to the Y saved in InitUI; OnParticipateEvent slid it to 0.
        CurBackgroundTransform.DOLocalMoveY(CurAnswerUIY, 0.3f);
    }

    public override void DestroyUI()
    {
        // The prompt dialogs live outside RootMainUI, so they are destroyed here before the base
        // teardown.
        if (CurAnswerConfirmObject)
            UnityEngine.Object.Destroy(CurAnswerConfirmObject);

        if (RewardDialogObject)
            UnityEngine.Object.Destroy(RewardDialogObject);

        if (AnswerFailedObject)
            UnityEngine.Object.Destroy(AnswerFailedObject);

        // Unhooked so cooldown ticks no longer reach this screen once it is destroyed.
        CPlayerController.GetInstance().AnswerTimeAction -= RefreshAnswerTime;

        if (CurTimePersecond != null)
            CurTimePersecond = null;

        base.DestroyUI();
    }

    private void OnBackAnswerEvent(GameEventTriggerType eventtype, System.Object message, PointerEventData eventData)
    {
        if (eventtype != GameEventTriggerType.PointerClick)
            return;

        AudioManager.Instance.PlaySound(1000);


        // Stopping after a correct answer goes straight to settlement with what has been
        // collected.
        InitAnswerRewardUI();
    }
    //下一题按钮回调
    private void OnNextAnswerEvent(GameEventTriggerType eventtype, System.Object message, PointerEventData eventData)
    {
        if (eventtype != GameEventTriggerType.PointerClick)
            return;

        AudioManager.Instance.PlaySound(1000);

        // Advancing the index before refreshing is what moves the screen to the next question.
        CurAnswerNumber++;
        RefreshAnswerUI();
    }

    //点击答题
    private void OnAnswerEvent(GameEventTriggerType eventtype, System.Object message, PointerEventData eventData)
    {
        if (eventtype != GameEventTriggerType.PointerClick)
            return;

        Transform EventTransform = message as Transform;
        // Clicks are ignored while the continue panel is shown, so one question cannot be scored
        // twice.
        if (EventTransform == null || CurNextAnswerObject.activeSelf)
            return;

        AudioManager.Instance.PlaySound(1000);

        string OptionsText = EventTransform.Find("Text").GetComponent<Text>().text;
        string MarkName = "ImageWrong";
        // The correct option is the first entry in the question data. The check compares displayed
        // text, so any option with the same text also counts as right.
        if (OptionsText == CurQuestionDataList[CurAnswerNumber].OptionsList[0])
        {
            MarkName = "ImageRight";
            CurNextAnswerObject.SetActive(true);


            //存储数据结算
            CAnswerRewardData AnswerData = null;
            CGameDataMgr.Instance.QuestionDataMgr.GetQuestionRewardData(CurAnswerNumber + 1, out AnswerData);
            if (AnswerData != null)
            {
                long Value = AnswerData.RewardValue;
                if (AnswerData.Type == 1)
                {
                    Value = (long)(CurOfflineGameRevenue * AnswerData.MoneyMulrate + AnswerData.RewardValue);
                }

                // Rewards are summed per type across correct answers.
                if (CurQuestionRewardDictionary.ContainsKey(AnswerData.Type))
                {
                    CurQuestionRewardDictionary[AnswerData.Type] += Value;
                }
                else
                {
                    CurQuestionRewardDictionary.Add(AnswerData.Type, Value);
                }
            }

            //回答完了题目
            if (CurAnswerNumber + 1 == CurMaxCount)
            {
                // After the last question the settlement opens right away instead of waiting for
                // the continue button.
                InitAnswerRewardUI();
            }
        }
        else
        {
            // A wrong pick opens the failed dialog with the rewards collected so far.
            InitAnswerFailedUI();
        }

        if (CurTimePersecond != null)
        {
            // Flags the countdown for deletion on either outcome and drops this screen's reference
            // to it.
            CurTimePersecond.SetDeleteFlag(true);
            CurTimePersecond = null;
        }

        // Marks the clicked option right or wrong; RefreshAnswerUI clears both marks when it draws
        // the next question.
        EventTransform.Find(MarkName).gameObject.SetActive(true);
    }

    //关闭答题界面确认
    private void OnCloseAnswerConfirmUIEvent(GameEventTriggerType eventtype, System.Object message, PointerEventData eventData)
    {
        if (eventtype != GameEventTriggerType.PointerClick)
            return;

        AudioManager.Instance.PlaySound(1000);

        CGameUIManager.GetInstance().DestroyGameUIObject(GameUIEnum.AnswerUI);
    }

    //开始答题事件
    private void OnParticipateEvent(GameEventTriggerType eventtype, System.Object message, PointerEventData eventData)
    {
        if (eventtype != GameEventTriggerType.PointerClick)
            return;

        // The interactable flag set by RefreshAnswerTime also gates the click itself.
        if (!CurAnswerConfirmButton.interactable)
        {
            return;
        }
        AudioManager.Instance.PlaySound(1000);

        // Once the run starts, the confirm prompt is destroyed and the background slides into
        // view.
        UnityEngine.Object.Destroy(CurAnswerConfirmObject);
        CurBackgroundTransform.DOLocalMoveY(0, 0.3f);

        //打乱题目顺序
        CGameDataMgr.Instance.QuestionDataMgr.RandAnswerQuestionDataList(out CurQuestionDataList);
        // CurQuestionDataList must be filled by the shuffle above before RefreshAnswerUI indexes
        // it.
        RefreshAnswerUI();

        //刷新玩家答题次数
        CPlayerController.GetInstance().AnswerTimeAction -= RefreshAnswerTime;
        // The cooldown handler was unhooked because the prompt it updates was just destroyed. The
        // start time is then stored under a key built from the player ID.
        uint playerID = CPlayerController.GetInstance().PlayerData.PlayerID;
        StateStorage.SaveData(string.Format("= AnswerTime {0} =", playerID), System.DateTime.Now.ToString());

        // After this run is counted, the next cooldown uses the interval at the new count; count 1
        // registers AnswerIntervalDataList[1]. Once the count reaches the list size, no timer is
        // registered.
        CPlayerController.GetInstance().PlayerAnswerCount += 1;

        //第3次开始需要倒计时了
        if (CPlayerController.GetInstance().PlayerAnswerCount < GameConstant.GetInstance.AnswerIntervalDataList.Count)
        {
            CPlayerController.GetInstance().RegisterAnswerTimer(GameConstant.GetInstance.AnswerIntervalDataList[CPlayerController.GetInstance().PlayerAnswerCount]);
        }
    }

    //发放奖励
    private void OnRewardEventClick(GameEventTriggerType eventtype, System.Object message, PointerEventData eventData)
    {
        if (eventtype != GameEventTriggerType.PointerClick)
            return;

        AudioManager.Instance.PlaySound(1000);

        CInformationUI InformationUI = CGameUIManager.GetInstance().GetGameUIObject(GameUIEnum.InformationUI) as CInformationUI;
        CPlayerController PlayerController = CPlayerController.GetInstance();
        foreach (var RewardData in CurQuestionRewardDictionary)
        {
            // Type 4 is added to the turntable coupon count as an int. Other types play a currency
            // effect with CurrencyType(type - 1), so type 1 maps to currency value 0.
            if (RewardData.Key != 4)
                InformationUI.PlayCurrencyEffect(10, 20, (CurrencyType)(RewardData.Key - 1), (long)(RewardData.Value * CurMulrate), null);
            else
                PlayerController.PlayerTurntableCouponsCount += (int)(RewardData.Value * CurMulrate) ;
        }
        // The screen is destroyed after paying, which also removes the settlement dialog.
        CGameUIManager.GetInstance().DestroyGameUIObject(GameUIEnum.AnswerUI);
    }

    //继续
    private void OnContinueEvent(GameEventTriggerType eventtype, System.Object message, PointerEventData eventData)
    {
        if (eventtype != GameEventTriggerType.PointerClick)
            return;

        AudioManager.Instance.PlaySound(1000);

        // The ad result arrives later through OnSuccessWatchAdEvent, and the failed dialog stays
        // up until then. An analytics event is reported for the ad request.
        CIntergrateADSDK.PlayRewardVideoAd(OnSuccessWatchAdEvent);

        UMengSDK.EventReport(UMengStatisticsEnum.UMengSE_AnswerAd);
    }

    //返回
    private void OnFailedEvent(GameEventTriggerType eventtype, System.Object message, PointerEventData eventData)
    {
        if (eventtype != GameEventTriggerType.PointerClick)
            return;

        AudioManager.Instance.PlaySound(1000);

        // Leaving from the failed dialog closes the quiz without paying any collected reward.
        CGameUIManager.GetInstance().DestroyGameUIObject(GameUIEnum.AnswerUI);
    }
}
