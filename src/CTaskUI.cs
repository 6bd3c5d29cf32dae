/*
 * Shows a slide-in panel of the player's current tasks, one pre-built row per task, and handles
 * the row buttons. InitTaskData stores a callback, InitUI finds the view and records its resting
 * height, and ShowUI fills the rows through RefreshTaskUI before sliding the view in. Each row's
 * Go and Reward buttons carry that row's task data as the event message, so the handlers know
 * which task was tapped. Collecting a reward pays it out, asks the player data for the next task,
 * re-runs RefreshTaskUI and then invokes the stored callback.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using XLua;

[Hotfix(HotfixFlag.Stateless)]
public  class CTaskUI : CBaseUI
{
    /// <summary>
    /// Starting Y of the view, captured in InitUI; CloseUI slides the view back to it before
    /// destroying the panel.
    /// </summary>
    private float TaskViewStartY;
    private Transform TaskViewTransform;
    private Transform TaskViewContentTransform;
    /// <summary>
    /// Callback from InitTaskData; it is passed to LookOverTask and invoked after each collected
    /// reward so the caller can refresh its own screen.
    /// </summary>
    private UnityAction CurTaskAction;

    public CTaskUI() : base(GameUIEnum.TaskUI)
    {
        
    }

    public void InitTaskData(UnityAction TaskAction)
    {
        CurTaskAction = TaskAction;
    }

    protected override void InitUI()
    {
        RootMainUI = InstantiateUI("TaskPop", "PromptUI");

        TaskViewTransform = RootMainUI.transform.Find("View");
        
        TaskViewContentTransform = TaskViewTransform.Find("TaskView/Viewport/Content");

        // Must be read before ShowUI tweens the view to 0, otherwise CloseUI would slide back to
        // the shown position.
        TaskViewStartY = TaskViewTransform.localPosition.y;
    }

    /// <summary>
    /// Fills the Content children in order from the player's task dictionary (task ID to progress).
    /// Tasks with no config entry are skipped without using a row, and the loop stops when rows run
    /// out, so extra tasks are not shown.
    /// </summary>
    private void RefreshTaskUI()
    {
        int index = 0;
        CTaskData csdata = null;
        Transform Child = null;
        int ChildCount = TaskViewContentTransform.childCount;
        CPlayerController PlayerController = CPlayerController.GetInstance();
        CTaskDataMgr Mgr = CGameDataMgr.Instance.TaskDataMgr;
        AssetBundle AB = AssetBundleManager.GetAssetBundle(GameDefine.UIAssetBundle);

        foreach (var data in PlayerController.GameTaskDataDictionary)
        {
            if(index >= ChildCount)
            {
                break;
            }
            if(!Mgr.GetTaskData(data.Key, out csdata))
            {
                continue;
            }
            Child = TaskViewContentTransform.GetChild(index);
            Child.Find("Text_Target").GetComponent<Text>().text = csdata.Description;
            // Money wins when positive; diamonds are shown only for tasks with no money reward,
            // the same rule OnTaskRewardEvent pays by.
            int reward = csdata.Money > 0 ? csdata.Money : csdata.Diamond;
            Child.Find("Image_Reward").GetComponent<Image>().sprite = AB.LoadAsset<Sprite>(csdata.Money > 0 ? "Money_2" : "Diamond");
            Child.Find("Image_Reward/Text_Num").GetComponent<Text>().text = CGameDataMgr.Instance.TipsDataMgr.GetTipsText(2002, GameCommon.MoneyConvertUnitToText(reward));
            // Shown progress is capped at the target: progress 7 against target 5 reads "5/5".
            Child.Find("Image_FinishRateBG/Text_FinsihNum").GetComponent<Text>().text = string.Format("{0}/{1}", data.Value > csdata.TargetNum ? csdata.TargetNum : data.Value, csdata.TargetNum);
            // A target of 0 is treated as 1 to avoid dividing by zero. Progress 3 of 4 gives 0.75,
            // so Go stays shown and Reward hidden; at 4 of 4 the rate is 1 and the two buttons
            // swap.
            float FinishRate = data.Value / ((csdata.TargetNum == 0 ? 1 : csdata.TargetNum) * 1.0f);
            Child.Find("Image_FinishRateBG/Image_FinishRate").GetComponent<Image>().fillAmount = FinishRate;
            Transform GoButton = Child.Find("Button_Go");
            Component RewardButton = Child.Find("Button_Reward");
            GoButton.gameObject.SetActive(FinishRate < 1.0f);
            RewardButton.gameObject.SetActive(FinishRate >= 1.0f);
            // The task data is bound as the message, which the handlers cast back to CTaskData.
            XPointEvent.AutoAddListener(GoButton.gameObject, OnLookOverTaskEvent, csdata);
            XPointEvent.AutoAddListener(RewardButton.gameObject, OnTaskRewardEvent, csdata);

            ++index;
        }

        // The empty prompt appears only when no row was filled.
        TaskViewTransform.Find("Prompt").gameObject.SetActive(0 == index);
        TaskViewTransform.Find("TaskView").gameObject.SetActive(0 != index);

        // Leftover rows are hidden only when something was shown; with zero rows the whole
        // TaskView is already hidden.
        if(index > 0)
        {
            for (;index < ChildCount;++index)
            {
                TaskViewContentTransform.GetChild(index).gameObject.SetActive(false);
            }
        }
    }

    public override void ShowUI(bool activeState = true)
    {
        base.ShowUI(activeState);
        if (activeState)
        {
            RefreshTaskUI();

            // Cleared for the slide-in and set again on completion; the background close listener
            // is also added only then, so taps during the slide do not close the panel.
            UIAnimationState = false;
            // Moves the panel to the end of its parent so it draws over its siblings.
            RootMainUI.transform.SetAsLastSibling();
            TaskViewTransform.DOLocalMoveY(0f, 0.5f).SetEase(Ease.InOutBack).OnComplete(() =>
            {
                UIAnimationState = true;             

                XPointEvent.AutoAddListener(RootMainUI.transform.Find("TaskBG").gameObject, OnCloseEvent);
            }
            );
        }

    }

    public override void CloseUI()
    {        
        // Does not call base.CloseUI; the panel slides back to TaskViewStartY and is destroyed
        // only when the tween finishes.
        TaskViewTransform.DOLocalMoveY(TaskViewStartY, 0.3f).OnComplete(() =>
            {
                CGameUIManager.GetInstance().DestroyGameUIObject(GameUIEnum.TaskUI);
            }
                );
    }

    public override void DestroyUI()
    {
        base.DestroyUI();
    }

    private void OnCloseEvent(GameEventTriggerType eventtype, object message, PointerEventData eventData)
    {
        if (GameEventTriggerType.PointerClick != eventtype)
        {
            return;
        }

        AudioManager.Instance.PlaySound(1000u, false);

        CloseUI();
    }

    private void OnLookOverTaskEvent(GameEventTriggerType eventtype, object message, PointerEventData eventData)
    {
        if (GameEventTriggerType.PointerClick != eventtype)
        {
            return;
        }
        CTaskData csdata = (CTaskData)message;
        if(null == csdata)
        {
            return;
        }
        AudioManager.Instance.PlaySound(1000u, false);

        // LookOverTask decides the navigation; the panel closes only when it returns true.
        if (LookOverTask(csdata, CurTaskAction))
        {
            OnCloseEvent(eventtype, null, eventData);
        }
        
    }

    private void OnTaskRewardEvent(GameEventTriggerType eventtype, object message, PointerEventData eventData)
    {
        if (GameEventTriggerType.PointerClick != eventtype)
        {
            return;
        }
        CTaskData csdata = (CTaskData)message;
        if (null == csdata)
        {
            return;
        }
        AudioManager.Instance.PlaySound(1000u, false);

        CPlayerController PlayerController = CPlayerController.GetInstance();
        // The reward is paid only while the task ID is still a key in the player's task
        // dictionary.
        if (!PlayerController.GameTaskDataDictionary.ContainsKey((ushort)csdata.ID))
        {
            return;
        }
        int reward = 0;
        CurrencyType currencyType = CurrencyType.Gold;
        CLocalPlayerData LocalPlayerData = PlayerController.PlayerData;
        if (csdata.Money > 0)
        {
            reward = csdata.Money;
        }
        else
        {
            currencyType = CurrencyType.Diamond;
            reward = csdata.Diamond;
        }
        (CGameUIManager.GetInstance().GetGameUIObject(GameUIEnum.InformationUI) as CInformationUI).PlayCurrencyEffect(10, 20, currencyType,
                reward);
        // Called after the payout effect starts; CheckTaskState and RefreshTaskUI below then see
        // the updated task list.
        LocalPlayerData.GetNewTaskID((ushort)csdata.ID);
        //刷新车库附带属性
        List<CBuildingBase> listbuilding;
        // For attendance-count tasks, every garage of the task's building type has its
        // GarageAttendanceCount set to -1.
        if(csdata.Type == TaskType_Enum.AttendanceCount && CGameMapManager.GetInstance().GetBuilding((BuildingType_Enum)csdata.BuildType, out listbuilding))
        {
            CGarage Garage = null;
            foreach (var item in listbuilding)
            {
                Garage = item as CGarage;
                if(null != Garage)
                {
                    Garage.GarageAttendanceCount = -1;
                }
            }
        }

        // Task state is rechecked before the rows are rebuilt, and the caller's callback runs
        // last.
        PlayerController.CheckTaskState();
        RefreshTaskUI();
        if(null != CurTaskAction)
        {
            //刷新界面
            CurTaskAction();
        }
    }

}
