/*
 * Runs the main in-game HUD. InitUI looks up every widget under the instantiated root, attaches
 * pointer listeners and hooks controller callbacks. It also restores timed state saved per player
 * in StateStorage. Energy for the speed-up gauge lives in a lazily loaded property that saves on
 * every write. An endless coroutine refills that energy, or drains it while the hasten button is
 * held, and the hold sets Time.timeScale to 3. Ad-bought double income and the double-money event
 * both set PlayerCoinMagnification to 2 and recompute revenue; when either ends, the rate becomes
 * 2 or 0 depending on whether the other still has seconds left. Timers slide random-event buttons
 * in, and a click on one slides it back out and opens the event window.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;
using XLua;
[Hotfix(HotfixFlag.Stateless)]
public class CMainUI : CBaseUI {
  ///////下面是新增的变量////////
  private long CurOnlineEarnings;     //当前营收;
  /// <summary>
  /// Seconds of ad-bought double income left. InitUI restores it from the saved end time,
  /// InitDoubleIncomeData caps it at IncomeMaxTime minutes, and DoubleIncomeTimerCallback
  /// overwrites it on every tick.
  /// </summary>
  private int nDoubleIncomeTime;      //双倍收入剩余时间
  /// <summary>
  /// Counts ads watched toward WatchAdMaxCount. On reaching that count it wraps to 0 and a diamond
  /// reward plays. It is saved under the _WatchAdCount_ key.
  /// </summary>
  private int nWatchAdCount;          //看广告次数
  /// <summary>
  /// Uses the same wrap-and-reward counting as nWatchAdCount, but for energy refills bought with an
  /// ad.
  /// </summary>
  private int nFastChargeWatchAdCount;//快速充能看广告次数
  //双倍收入
  private Text DoubleIncomeText;        //双倍收入的倒计时；
  private Text DoubleIncomeTextInfo;    //获取双倍收入;
  private Text DoubleEventText;         //双倍收入事件倒计时;
  //侧边栏按键时间显示
  private Image EnergyImage;            //仪表的填充;
  private Button HastenButton;          //右下角加速按钮;
  private Button HastenAdvButton;       //左下角加速；
  private Text TurntableTimeText;       //转盘剩余时间显示;
  private Text AnswerTimeText;          //问答剩余时间显示;
  private GameObject TurntableMark;     //转盘标记;
  private GameObject AnswerMark;        //问答标记;
  //物体显隐效果参数
  private Transform TaskTransform;         //任务位显隐控制参数
  private Transform EventTransform;        //随机事件按钮;
  private Transform DoubleEventTransform;  //双倍金钱效果;
  private Transform HastenNeedleTransform; //仪表盘的指针;
  //粒子;
  private Transform TurntableRotatorTransform;    //转盘旋转;
  private ParticleSystem CurEnergyParticleSystem; //加速的时候粒子效果;
  //介绍动效;
  private RectTransform IncomePromptRectTransform;//动效的挂载点;

  private CDoubleIncomeUI CurDoubleIncomeUI;  //双倍收入的界面;
  /// <summary>
  /// Per-second countdown for double income. InitDoubleIncomeData flags the old instance for
  /// deletion and registers a new one whenever it restarts the countdown.
  /// </summary>
  private CTimerPersecondCall CurPersecondCall;//计时器;
  /// <summary>
  /// Fires at an interval picked once between 1 and 3 seconds and flips bTurntableCirculateState,
  /// so Update alternates between spinning and holding the turntable icon.
  /// </summary>
  private CTimerCirculateCall CurTurntableCirculateTimer;//转盘计时器;
  /// <summary>
  /// Called when either double-income source runs out. It stays null until a random event button is
  /// clicked, which points it at the event window's refresh method.
  /// </summary>
  private System.Action CurDoubleIncomeAction;//双倍收入的回调；
  private bool bTurntableCirculateState = true;//转盘灯光的变化状态;

  /// <summary>
  /// X position of the first event button, read in InitUI before the buttons are hidden;
  /// onClickRandomEventBtn tweens a clicked button back to this value.
  /// </summary>
  private float RandomEventBtnPosX;     //随机事件按键的初始坐标;
  /// <summary>
  /// Event types whose button is on screen now. RandomEventTimerCallBack skips a type already in
  /// the list, so each type shows at most one button; the type is removed when its slide-out tween
  /// completes.
  /// </summary>
  private List<EventType_Enum> CurEventTypeList = new List<EventType_Enum>();//保存加速列表;

  //仪表的参数
  private float nCurEnergyValue = 0;//能量条的值;
  /// <summary>
  /// True while the hasten button is held; it switches the coroutine from refilling to draining.
  /// </summary>
  private bool CurEnergyState = false;

  /// <summary>
  /// Getter: a 0 cache starts at MaxEnergy and is then replaced by the saved value if the key
  /// exists, so a stored 0 is re-read on each access and stays 0. Setter: caches the value, tweens
  /// the dashboard fill and saves under the same player key. Every coroutine tick therefore writes
  /// to storage.
  /// </summary>
  private float CurEnergyValue {
    get {
      if (this.nCurEnergyValue == 0) {
        this.nCurEnergyValue = GameConstant.GetInstance.MaxEnergy;
        if (StateStorage.HasKey(string.Format("=={0}Energy===", CPlayerController.GetInstance().PlayerData.PlayerID))) {
          this.nCurEnergyValue = StateStorage.LoadData<float>(string.Format("=={0}Energy===", CPlayerController.GetInstance().PlayerData.PlayerID));
        }
      }
      return this.nCurEnergyValue;
    }
    set {
      this.nCurEnergyValue = value;
      if (this.EnergyImage) {
        // Killing the running fill tween first keeps quick successive writes from stacking tweens
        // that head for stale targets.
        this.EnergyImage.DOKill();
        // With MaxEnergy 100 and a new value of 40, for example, the bar tweens to 0.4 over 0.1
        // seconds.
        this.EnergyImage.DOFillAmount(this.nCurEnergyValue / GameConstant.GetInstance.MaxEnergy, 0.1f);
      }
      StateStorage.SaveData<float>(string.Format("=={0}Energy===", CPlayerController.GetInstance().PlayerData.PlayerID), value);
    }
  }


  //计时器;
  private int nDoubleEventIncomeTime = 0;//双倍收入的事件的剩余时间;
  /// <summary>
  /// Non-null only while the event countdown coroutine is running; AddDoubleEventIncomeTime uses it
  /// to avoid starting a second copy.
  /// </summary>
  private IEnumerator CurDoubleEventIncomeIEnumerator;//计时器的实例;
  public CMainUI() : base(GameUIEnum.MainUI) {
    this.CurDoubleIncomeAction = null;
  }
  protected override void InitUI() {
    base.InitUI();
    this.RootMainUI = this.InstantiateUI("MainUI", "UI");
    CPlayerController mPlayerController = CPlayerController.GetInstance();
    Transform OrdersButton = RootMainUI.transform.Find("Right/Btn_Task");
    this.TaskTransform = RootMainUI.transform.Find("Bottom/Left/Task_Shortcut");
    XPointEvent.AutoAddListener(OrdersButton.gameObject, this.OnTaskEvent, null);
    // The callback is set before CheckTaskState so that the first task check can already refresh
    // the task bar.
    mPlayerController.TaskAction = this.RefreshGameTaskUI;
    mPlayerController.CheckTaskState();

    //引导模块;
    CBaseUI.CurGameEventController = this.RootMainUI.AddComponent<GameEventController>();

    Transform PeopleButton = RootMainUI.transform.Find("Bottom/Right/Btn_people");
    Transform CurBottomRight = RootMainUI.transform.Find("Bottom/Right");
    // The bottom-right double-income panel appears only when DoubleIncomeState is set. The hasten
    // buttons and the energy coroutine further down run only when it is not, so the screen shows
    // one feature or the other.
    CurBottomRight.gameObject.SetActive(GameConstant.GetInstance.DoubleIncomeState);
    DoubleIncomeText = RootMainUI.transform.Find("Bottom/Right/Image/Text").GetComponent<Text>();
    DoubleIncomeTextInfo = RootMainUI.transform.Find("Bottom/Right/Image/Text_info").GetComponent<Text>();
    XPointEvent.AutoAddListener(PeopleButton.gameObject, this.OnDoubleIncomeEvent, null);
    XPointEvent.AutoAddListener(CurBottomRight.Find("Image").gameObject, this.OnDoubleIncomeEvent, null);
    this.IncomePromptRectTransform = RootMainUI.transform.Find("IncomePrompt").GetComponent<RectTransform>();
    // Every fixed-income tick from the time manager now credits revenue and shows a floating
    // prompt.
    CGameTimeManger.GameTimeManger.FixedIncomeUpdateAction = this.AddMoneyPrompt;

    Transform SettingButton = RootMainUI.transform.Find("Top/Right/Setting/Button");
    XPointEvent.AutoAddListener(SettingButton.gameObject, this.OnSettingEvent, null);
    Transform MapButton = RootMainUI.transform.Find("Top/Right/Map/Button");
    XPointEvent.AutoAddListener(MapButton.gameObject, this.OnSceneUpgradeEvent, null);

    CGameMapManager GameMapManager = CGameMapManager.GetInstance();
    // The handler subscribes before the calculation is requested, so any update that request
    // triggers reaches CurOnlineEarnings.
    GameMapManager.GameRevenueUpdateAction += this.RefreshGameStatisticsText;
    CGameMapManager.GetInstance().CalculationGameRevenue();

    //计时器;
    InitEventTimer(EventType_Enum.EventType_Random);
    InitEventTimer(EventType_Enum.EventType_Double);
    EventTransform = RootMainUI.transform.Find("EventRight");
    // Read before the loop below hides the children.
    RandomEventBtnPosX = EventTransform.Find("EventBtn").position.x;
    int ChildCount = EventTransform.childCount;
    // All event buttons start hidden; GetRandEventTransform later hands out hidden ones as free
    // slots.
    for (int i = 0; i < ChildCount; i++) {
      EventTransform.GetChild(i).gameObject.SetActive(false);
    }
    uint PlayerID = CGameController.GetInstance().GetPlayerID();
    // Keys take the form "_WatchAdCount_=" followed by the player ID; the other saved values use
    // the same pattern with their own prefix.
    string StorageKey = string.Format("{0}={1}", "_WatchAdCount_", PlayerID);
    if (StateStorage.HasKey(StorageKey)) {
      this.nWatchAdCount = StateStorage.LoadData<int>(StorageKey);
    }
    StorageKey = string.Format("{0}={1}", "_FastChargeWatchAdCount_", PlayerID);
    if (StateStorage.HasKey(StorageKey)) {
      this.nFastChargeWatchAdCount = StateStorage.LoadData<int>(StorageKey);
    }
    StorageKey = string.Format("{0}={1}", "_DoubleIncomeTime_", PlayerID);
    if (StateStorage.HasKey(StorageKey)) {
      // The value is an end time written with DateTime.ToString and parsed back here; converting
      // it to remaining seconds means time spent with the game closed still counts.
      DateTime TargetTime = Convert.ToDateTime(StateStorage.LoadData<string>(StorageKey));
      // A saved end time already in the past leaves nDoubleIncomeTime at 0. An end time 90.7
      // seconds away gives 90, because the cast truncates.
      if (DateTime.Now <= TargetTime) {
        TimeSpan CurTimeSpan = TargetTime - DateTime.Now;
        nDoubleIncomeTime = (int)CurTimeSpan.TotalSeconds;
      }
    }
    // The clamp inside uses the field as its own lower bound, so this call effectively applies
    // only the IncomeMaxTime cap.
    InitDoubleIncomeData(nDoubleIncomeTime, nWatchAdCount);

    //在右侧栏初始化卡包和大火红点;
    Transform CurCardTransform = RootMainUI.transform.Find("Right/Btn_Card");
    Transform CurRaidTransform = RootMainUI.transform.Find("Right/Btn_Raid");
    XPointEvent.AutoAddListener(CurCardTransform.gameObject, this.OnCardEvent, null);
    XPointEvent.AutoAddListener(CurRaidTransform.gameObject, this.OnRaidEvent, null);
    CFireRaidUI.RefreshFireRaidRedDianTips();
    CShopUI.RefreshFreeBoxReceiveTips();

    //转盘
    Transform TurntableTransform = RootMainUI.transform.Find("Button_turntable");
    TurntableTransform.gameObject.SetActive(true);
    this.TurntableRotatorTransform = TurntableTransform.Find("Btn_Image");
    this.TurntableMark = TurntableTransform.Find("Image_tanhao").gameObject;
    this.TurntableTimeText = TurntableTransform.Find("Text_Time").GetComponent<Text>();
    XPointEvent.AutoAddListener(TurntableTransform.gameObject, this.OnTurntableEvent, null);

    //加速;
    Transform HastenTransform = RootMainUI.transform.Find("Bottom/Hasten");
    Transform HastenAdvTransform = RootMainUI.transform.Find("Bottom/HastenAdv");
    this.HastenButton = HastenTransform.GetComponent<Button>();
    this.HastenAdvButton = HastenAdvTransform.GetComponent<Button>();
    this.HastenAdvButton.gameObject.SetActive(false);
    this.HastenButton.gameObject.SetActive(false);
    if (!GameConstant.GetInstance.DoubleIncomeState) {
      // Energy 5 is the threshold: below it the ad refill button shows in place of the hasten
      // button.
      this.HastenAdvButton.gameObject.SetActive(this.CurEnergyValue < 5);
      this.HastenButton.gameObject.SetActive(this.CurEnergyValue >= 5);
    }
    if (!GameConstant.GetInstance.DoubleIncomeState) {
      // Starts the endless energy coroutine; it runs only when the double-income feature is off.
      GameMain.SC(this.UpdateHastenDataIEnumerator());
    }
    XPointEvent.AutoAddListener(this.HastenButton.gameObject, this.OnHastenButtonEvent, null);
    XPointEvent.AutoAddListener(this.HastenAdvButton.gameObject, this.OnHastenAdvButtonEvent, null);
    this.CurEnergyParticleSystem = GameMain.MainCamera.parent.Find("Camera_Effect/ScreenGlow").GetComponent<ParticleSystem>();

    //双倍金钱;
    this.DoubleEventTransform = RootMainUI.transform.Find("Image_DoubleBuff");
    this.DoubleEventText = this.DoubleEventTransform.Find("Text_Time").GetComponent<Text>();
    this.DoubleEventTransform.gameObject.SetActive(false);
    StorageKey = string.Format("{0}={1}", "_DoubleEventTime_", PlayerID);
    if (StateStorage.HasKey(StorageKey)) {
      DateTime TargetTime = Convert.ToDateTime(StateStorage.LoadData<string>(StorageKey));
      if (DateTime.Now <= TargetTime) {
        TimeSpan CurTimeSpan = TargetTime - DateTime.Now;
        // Resumes a saved double-money event with the seconds left. This restarts the countdown,
        // sets the 2x rate and saves the end time again.
        AddDoubleEventIncomeTime((int)CurTimeSpan.TotalSeconds);
      }
    }
    //控制UI显示和按键光圈显示;
    this.EnergyImage = RootMainUI.transform.Find("Bottom/Dashboard/Image_Rate").GetComponent<Image>();
    this.HastenNeedleTransform = RootMainUI.transform.Find("Bottom/Dashboard/needle");
    // The fill is set directly so the bar is correct at once. Assigning the property to itself on
    // the next line then runs the setter's tween and save with the loaded value.
    this.EnergyImage.fillAmount = CurEnergyValue / GameConstant.GetInstance.MaxEnergy;
    this.CurEnergyValue = this.CurEnergyValue;//刷线指针;
    // 85 degrees is the idle needle angle; holding the hasten button rotates it toward -85.
    this.HastenNeedleTransform.rotation = Quaternion.Euler(0, 0, 85);

    //转盘动效计时器;
    this.CurTurntableCirculateTimer = new CTimerCirculateCall(UnityEngine.Random.Range(1.0f, 3.0f), this.OnTurntableCirculateEvent);
    CTimerManager.Instance.RegisterTimer(this.CurTurntableCirculateTimer);
    // The countdown and answer-time hooks use +=, which keeps other subscribers. TaskAction and
    // TurntableMarkAction are plain assignments that replace any earlier handler.
    mPlayerController.TurntableCountdownAction += this.RefreshTurntableCountText;
    CPlayerController.GetInstance().TurntableMarkAction = this.RefreshTurntableMark;

    //问答;
    XPointEvent.AutoAddListener(RootMainUI.transform.Find("Button_Answer/Btn_Image").gameObject, this.OnAnswerButtonEvent, null);
    this.AnswerTimeText = RootMainUI.transform.Find("Button_Answer/Text_Time").GetComponent<Text>();
    this.AnswerMark = RootMainUI.transform.Find("Button_Answer/Image_tanhao").gameObject;
    mPlayerController.AnswerTimeAction += this.RefreshAnswerTime;
  }
  /// <summary>
  /// 刷新问答时间;
  /// </summary>
  private void RefreshAnswerTime(int RemainingTime) {
    CTipsDataMgr CurTipsDataMgr = CGameDataMgr.Instance.TipsDataMgr;
    bool AnswerState = CPlayerController.GetInstance().PlayerAnswerCount < GameConstant.GetInstance.AnswerIntervalDataList.Count;
    this.AnswerTimeText.gameObject.SetActive(RemainingTime != 0);
    this.AnswerMark.SetActive(AnswerState && (RemainingTime == 0));
    this.AnswerTimeText.text = CurTipsDataMgr.GetTipsText(2034, GameCommon.FormatTime(RemainingTime));
  }
  /// <summary>
  /// 刷新转盘标记;
  /// </summary>
  private void RefreshTurntableMark() {
    CPlayerController mPlayerController = CPlayerController.GetInstance();
    // && binds tighter than ||, so the mark shows when coupons reach TurntableItems, or when the
    // countdown is 0 and spins remain.
    bool ExpendUnreadState = mPlayerController.PlayerTurntableCouponsCount >= GameConstant.GetInstance.TurntableItems || mPlayerController.PlayerTurntableCountdown == 0 && mPlayerController.PlayerTurntableCount > 0;
    this.TurntableMark.SetActive(ExpendUnreadState);
  }
  /// <summary>
  /// 刷新转盘的时间;
  /// </summary>
  void RefreshTurntableCountText(long Time) {
    CPlayerController mPlayerController = CPlayerController.GetInstance();
    string TurntableInfo = string.Empty;
    CTipsDataMgr CurTipsDataMgr = CGameDataMgr.Instance.TipsDataMgr;
    if (mPlayerController.PlayerTurntableCount > 0) {
      if (Time > 0) {
        TurntableInfo = CurTipsDataMgr.GetTipsText(2031, GameCommon.FormatTime(Time));
      }
      if (Time == 0) {
        this.TurntableMark.SetActive(true);
      }
    }
    if (this.TurntableTimeText) {
      this.TurntableTimeText.text = TurntableInfo;
    }
  }
  //刷新营收统计;
  void RefreshGameStatisticsText(long Statistics) {
    this.CurOnlineEarnings = Statistics;
  }
  public override void Update(float timedelta) {
    base.Update(timedelta);
    if (this.bTurntableCirculateState) {
      // Spins at 30 degrees per second of timedelta, clockwise, only during the "on" half of the
      // circulate toggle.
      this.TurntableRotatorTransform.Rotate(Vector3.forward, -30f * timedelta);
    }
  }
  /// <summary>
  /// 更新加速的仪表数据,按键自动失效的时间设定和加速后的变化;
  /// </summary>
  IEnumerator UpdateHastenDataIEnumerator() {
    while (true) {
      if (!this.CurEnergyState) {
        this.CurEnergyValue += GameConstant.GetInstance.EnergyAddValue;
        if (this.HastenAdvButton != null && this.HastenButton != null) {
          this.HastenButton.interactable = true;
          if (!this.HastenButton.gameObject.activeSelf && this.CurEnergyValue >= 5) {
            this.HastenButton.gameObject.SetActive(true);
            this.HastenAdvButton.gameObject.SetActive(false);
          }
        }

        if (this.CurEnergyValue >= GameConstant.GetInstance.MaxEnergy) {
          // The clamp comes after the add, so the setter first saves the overshoot and then saves
          // the capped value.
          this.CurEnergyValue = GameConstant.GetInstance.MaxEnergy;
        }
        // WaitForSecondsRealtime ignores Time.timeScale, so refill and drain keep the same pace
        // while the game runs at 3x.
        yield return new WaitForSecondsRealtime(GameConstant.GetInstance.EnergyAddValueTime);
      }
      else {
        this.CurEnergyValue -= GameConstant.GetInstance.EnergyDropValue;
        if (this.CurEnergyValue <= 0) {
          this.CurEnergyValue = 0;
          // The scale is reset only when boosted (2 or more); other values such as a pause at 0
          // are left alone.
          if (Time.timeScale >= 2) {
            Time.timeScale = 1;
          }
          if (this.HastenButton != null) {
            this.HastenButton.interactable = false;
          }
          if (!CGameUIManager.GetInstance().IsGameUIObject(GameUIEnum.FastChargeUI)) {
            CFastChargeUI CurFastChargeUI = (CGameUIManager.GetInstance().GetGameUIObject(GameUIEnum.FastChargeUI) as CFastChargeUI);
            // The success callback refills energy to full and advances the fast-charge ad count.
            CurFastChargeUI.InitData(this.OnSuccessFastChargeWatchAdEvent);
            CurFastChargeUI.ShowUI(true);
            CurFastChargeUI.RefreshWatchAdCount(nFastChargeWatchAdCount);
          }
        }
        yield return new WaitForSecondsRealtime(GameConstant.GetInstance.EnergyDropValueTime);
      }
    }
  }

  // 双倍收入事件的计时器;
  IEnumerator RefreshDoubleEventIncomeTime() {
    this.DoubleEventTransform.gameObject.SetActive(true);
    while (nDoubleEventIncomeTime > 0) {
      yield return new WaitForSeconds(1);
      nDoubleEventIncomeTime--;
      if (nDoubleEventIncomeTime < 0) {
        nDoubleEventIncomeTime = 0;
      }
      this.DoubleEventText.text = GameCommon.FormatTime(nDoubleEventIncomeTime);
    }
    this.CurDoubleEventIncomeIEnumerator = null;
    this.DoubleEventTransform.gameObject.SetActive(false);
    // After the event ends, the rate stays 2 if ad double income still has seconds, and otherwise
    // becomes 0.
    CPlayerController.GetInstance().PlayerData.PlayerCoinMagnification = this.nDoubleIncomeTime > 0 ? 2 : 0;
    CGameMapManager.GetInstance().CalculationGameRevenue();
    if (this.CurDoubleIncomeAction != null) {
      this.CurDoubleIncomeAction();
    }
  }
  /// <summary>
  /// For example, with 60 seconds left, adding 120 gives 180. The running coroutine keeps going,
  /// and the saved end time becomes now plus 180 seconds.
  /// </summary>
  public void AddDoubleEventIncomeTime(int Time) {
    this.nDoubleEventIncomeTime += Time;
    if (this.CurDoubleEventIncomeIEnumerator == null) {
      this.CurDoubleEventIncomeIEnumerator = this.RefreshDoubleEventIncomeTime();
      GameMain.SC(this.CurDoubleEventIncomeIEnumerator);
    }
    this.DoubleEventText.text = GameCommon.FormatTime(this.nDoubleEventIncomeTime);
    uint PlayerID = CGameController.GetInstance().GetPlayerID();
    CPlayerController.GetInstance().PlayerData.PlayerCoinMagnification = 2;//倍率已经增加，后面的计算不在叠加;
    CGameMapManager.GetInstance().CalculationGameRevenue();
    string StorageKey = string.Format("{0}={1}", "_DoubleEventTime_", PlayerID);
    DateTime DT = System.DateTime.Now;
    DT = DT.AddSeconds(this.nDoubleEventIncomeTime);
    // Saved as an end time so that InitUI can recompute the seconds left after a restart.
    StateStorage.SaveData<string>(StorageKey, DT.ToString());
  }

  /// <summary>
  /// 刷新游戏内的信息;
  /// </summary>
  void RefreshGameTaskUI() {
    CPlayerController mPlayerController = CPlayerController.GetInstance();
    bool EmptyData = mPlayerController.GameTaskDataDictionary.Count == 0;
    this.TaskTransform.Find("Prompt").gameObject.SetActive(EmptyData);
    Transform RewardTransform = this.TaskTransform.Find("TaskReward");//任务完成状态;
    Transform TargetTransform = this.TaskTransform.Find("TaskTarget");//目标进度状态;
    if (EmptyData) {
      TargetTransform.gameObject.SetActive(!EmptyData);
      RewardTransform.gameObject.SetActive(!EmptyData);
      return;
    }
    ushort TaskID = 0;
    bool IsComplete = false;
    CTaskData CurTaskData = null;
    CTaskData CurTask = null;
    CTaskDataMgr CurTaskDataMgr = CGameDataMgr.Instance.TaskDataMgr;
    foreach (KeyValuePair<ushort, int> item in mPlayerController.GameTaskDataDictionary) {
      // The && short-circuit means TargetNum is read only when GetTaskData found the task.
      if (CurTaskDataMgr.GetTaskData(item.Key, out CurTask) && CurTask.TargetNum <= item.Value) {
        TaskID = item.Key;
        CurTaskData = CurTask;
        IsComplete = true;
        break;
      }
      if (TaskID == 0) {
        TaskID = item.Key;
        CurTaskData = CurTask;
      }
    }
    if (CurTaskData == null) {
      return;
    }
    AssetBundle IconAB = AssetBundleManager.GetAssetBundle(GameDefine.UIAssetBundle);
    if (IsComplete) {
      // Money takes priority. With Money 0 and Diamond 50, for example, the diamond icon shows
      // with 50.
      int Value = CurTaskData.Money > 0 ? CurTaskData.Money : CurTaskData.Diamond;
      RewardTransform.GetComponent<Image>().sprite = IconAB.LoadAsset<Sprite>(CurTaskData.Money > 0 ? "Money_2" : "Diamond");
      RewardTransform.Find("Text_Reward").GetComponent<Text>().text = CGameDataMgr.Instance.TipsDataMgr.GetTipsText(2005, GameCommon.MoneyConvertUnitToText(Value));
      XPointEvent.AutoAddListener(this.TaskTransform.gameObject, this.OnTaskRewardEvent, CurTaskData);
      XPointEvent.AutoAddListener(this.TaskTransform.parent.Find("Image").gameObject, this.OnTaskRewardEvent, CurTaskData);
    }
    else {
      XPointEvent.AutoAddListener(this.TaskTransform.gameObject, this.OnLookOverTaskEvent, CurTaskData);
      XPointEvent.AutoAddListener(this.TaskTransform.parent.Find("Image").gameObject, this.OnLookOverTaskEvent, CurTaskData);
      // Briefing is used as a format string: {0} receives current progress and {1} the target, as
      // in 3 and 10.
      TargetTransform.GetComponent<Text>().text = string.Format(CurTaskData.Briefing, mPlayerController.GameTaskDataDictionary[TaskID], CurTaskData.TargetNum);
    }
    TargetTransform.gameObject.SetActive(!IsComplete);
    RewardTransform.gameObject.SetActive(IsComplete);
  }

  /// <summary>
  /// 由于修改数据可能会导致UI显示改变，这部分单独拿出来;
  /// </summary>
  public override void ShowUI(bool activeState = true) {
    // Each show also restarts background track 1002 and re-enables UI animation.
    base.ShowUI(activeState);
    if (activeState) {
      AudioManager.Instance.PlayBGSound(1002, true, false);
      this.UIAnimationState = true;
      this.RefreshGameTaskUI();
    }
  }
  /// <summary>
  /// Math.Clamp's lower bound is the current field, so the result never drops below the seconds
  /// already left, and it is capped at IncomeMaxTime*60. With 300 left, passing 200 keeps 300; with
  /// a 60-minute cap, passing 5000 gives 3600. With time left, it sets the 2x rate and restarts the
  /// countdown.
  /// </summary>
  void InitDoubleIncomeData(int DoubleIncomeTime, int WatchAdCount) {
    this.nWatchAdCount = WatchAdCount;
    this.nDoubleIncomeTime = Mathf.Clamp(DoubleIncomeTime, this.nDoubleIncomeTime, GameConstant.GetInstance.IncomeMaxTime * 60);
    if (this.nDoubleIncomeTime > 0) {
      CPlayerController.GetInstance().PlayerData.PlayerCoinMagnification = 2;
      if (this.CurPersecondCall != null) {
        this.CurPersecondCall.SetDeleteFlag(true);
      }
      this.CurPersecondCall = new CTimerPersecondCall(this.nDoubleIncomeTime, this.DoubleIncomeTimerCallback);
      CTimerManager.Instance.RegisterTimer(this.CurPersecondCall);
      // Called once right away so the label updates without waiting a second. The value is boxed
      // as a float because the callback unboxes (float), and unboxing a boxed int that way throws
      // InvalidCastException.
      this.DoubleIncomeTimerCallback(new object[] { (float)this.nDoubleIncomeTime });
      CGameMapManager.GetInstance().CalculationGameRevenue();
    }
    if (this.CurDoubleIncomeUI != null) {
      this.CurDoubleIncomeUI.RefreshIncomeTime(this.nDoubleIncomeTime);
      this.CurDoubleIncomeUI.RefreshWatchAdCount(this.nWatchAdCount);
    }
  }
  //广告的回调事件函数;
  public void OnSuccessWatchAdEvent(bool SuccessState) {
    if (!SuccessState) {
      return;
    }
    this.nWatchAdCount++;
    // At the limit the counter wraps to 0 before it is saved, and a diamond effect pays
    // DiamondIncome.
    if (this.nWatchAdCount >= GameConstant.GetInstance.WatchAdMaxCount) {
      nWatchAdCount = 0;
      (CGameUIManager.GetInstance().GetGameUIObject(GameUIEnum.InformationUI) as CInformationUI).PlayCurrencyEffect(30, 50, CurrencyType.Diamond, GameConstant.GetInstance.DiamondIncome, null);
    }
    this.nDoubleIncomeTime = Mathf.Clamp(this.nDoubleIncomeTime + GameConstant.GetInstance.IncomeTime * 60, this.nDoubleIncomeTime, GameConstant.GetInstance.IncomeMaxTime * 60);
    this.InitDoubleIncomeData(this.nDoubleIncomeTime, this.nWatchAdCount);
    uint playerID = CGameController.GetInstance().GetPlayerID();
    string StorageKey = string.Format("{0}={1}", "_DoubleIncomeTime_", playerID);
    DateTime DT = System.DateTime.Now;
    DT = DT.AddSeconds(this.nDoubleIncomeTime);
    StateStorage.SaveData<string>(StorageKey, DT.ToString());
    StateStorage.SaveData<int>(string.Format("{0}={1}", "_WatchAdCount_", playerID), this.nWatchAdCount);
  }

  /// <summary>
  /// Ignores failed ads; a success sets energy straight to MaxEnergy, then counts and saves the ad
  /// as for double income.
  /// </summary>
  public void OnSuccessFastChargeWatchAdEvent(bool SuccessState) {
    if (!SuccessState) {
      return;
    }
    this.nFastChargeWatchAdCount++;
    this.CurEnergyValue = GameConstant.GetInstance.MaxEnergy;
    if (this.nFastChargeWatchAdCount >= GameConstant.GetInstance.WatchAdMaxCount) {
      nFastChargeWatchAdCount = 0;
      (CGameUIManager.GetInstance().GetGameUIObject(GameUIEnum.InformationUI) as CInformationUI).PlayCurrencyEffect(30, 50, CurrencyType.Diamond, GameConstant.GetInstance.DiamondIncome, null);
    }
    uint playerID = CGameController.GetInstance().GetPlayerID();
    StateStorage.SaveData<int>(string.Format("{0}={1}", "_FastChargeWatchAdCount_", playerID), this.nFastChargeWatchAdCount);
  }
  void DoubleIncomeTimerCallback(params object[] RemainTime) {
    // The timer reports the seconds left as a float. Rounding up shows 0.2 seconds as 1, so 0
    // appears only once the time has fully run out.
    this.nDoubleIncomeTime = Mathf.CeilToInt((float)RemainTime[0]);
    if (this.nDoubleIncomeTime == 0) {
      this.DoubleIncomeText.gameObject.SetActive(false);
      this.DoubleIncomeTextInfo.gameObject.SetActive(true);
      // The rate stays 2 if the double-money event still has seconds, and otherwise becomes 0;
      // this mirrors the event coroutine's ending.
      CPlayerController.GetInstance().PlayerData.PlayerCoinMagnification = this.nDoubleEventIncomeTime > 0 ? 2 : 0;
      CGameMapManager.GetInstance().CalculationGameRevenue();
      if (this.CurDoubleIncomeAction != null) {
        this.CurDoubleIncomeAction();
      }
    }
    else {
      this.DoubleIncomeTextInfo.gameObject.SetActive(false);
      this.DoubleIncomeText.gameObject.SetActive(true);
      this.DoubleIncomeText.text = GameCommon.FormatTime(this.nDoubleIncomeTime);
      if (this.CurDoubleIncomeUI != null) {
        // The open popup's countdown is refreshed only when IsGameUIObject reports it.
        if (CGameUIManager.GetInstance().IsGameUIObject(GameUIEnum.DoubleIncomeUI)) {
          this.CurDoubleIncomeUI.RefreshIncomeTime(this.nDoubleIncomeTime);
        }
      }
    }
  }

  //动效;
  public void AddGameIncomePrompt(long MoneyValue, CurrencyType Type, CurrencyPromptType PromptType) {
    AssetBundle IconAB = AssetBundleManager.GetAssetBundle(GameDefine.UIAssetBundle);
    GameObject PromptObject = GameMain.instantiate(IconAB.LoadAsset("MoneyPerHours")) as GameObject;
    PromptObject.transform.SetParent(this.IncomePromptRectTransform.transform, false);
    string Icon = Type == CurrencyType.Diamond ? "zs 1" : "CashIcon";
    PromptObject.transform.Find("Image").GetComponent<Image>().sprite = IconAB.LoadAsset<Sprite>(Icon);
    Icon = PromptType == CurrencyPromptType.FireTruck ? "165_firetruck" : "perhour";
    PromptObject.transform.Find("Image (1)").GetComponent<Image>().sprite = IconAB.LoadAsset<Sprite>(Icon);
    // Abs makes a negative change display as a positive amount after the "+".
    string ValueInfo = GameCommon.MoneyConvertUnitToText(System.Math.Abs(MoneyValue));
    PromptObject.transform.Find("Image/Text").GetComponent<Text>().text = string.Format("+ {0}", ValueInfo);

    RectTransform CurRectTransform = PromptObject.transform.GetComponent<RectTransform>();
    Rect Rect = CurRectTransform.rect;
    int Count = this.IncomePromptRectTransform.childCount;
    // The prompt starts at the container's bottom edge.
    PromptObject.transform.localPosition = new Vector3(CurRectTransform.localPosition.x, -this.IncomePromptRectTransform.rect.height);
    // The nth prompt settles at -(height+5)*n. With height 40 and two children, that is -90. After
    // 1 second it slides left by its width plus rect x and is destroyed.
    PromptObject.transform.DOLocalMoveY(-(Rect.height + 5) * Count, 0.5f).OnComplete(() => {
      PromptObject.transform.DOLocalMoveX(-(Rect.width + Rect.x), 0.3f).SetDelay(1).OnComplete(() => {
        GameObject.Destroy(PromptObject);
      });
    });
  }



  /// <summary>
  /// The amount shown is the coin balance after ChangePlayerCoin minus the balance before, so the
  /// prompt reports the change that actually landed rather than CurOnlineEarnings itself.
  /// </summary>
  public void AddMoneyPrompt() {
    CPlayerController mPlayerController = CPlayerController.GetInstance();
    long CurAmount = mPlayerController.PlayerData.PlayerCoin;
    mPlayerController.PlayerData.ChangePlayerCoin(this.CurOnlineEarnings);
    CurAmount = mPlayerController.PlayerData.PlayerCoin - CurAmount;
    AddGameIncomePrompt(CurAmount, CurrencyType.Gold, CurrencyPromptType.PerHour);
  }



  public override void DestroyUI() {
    base.DestroyUI();
  }
  /// <summary>
  /// 任务栏的点击;
  /// </summary>
  public void OnTaskEvent(GameEventTriggerType eventtype, System.Object message, UnityEngine.EventSystems.PointerEventData eventData) {
    switch (eventtype) {
      case GameEventTriggerType.PointerClick:
        AudioManager.Instance.PlaySound(1000, false);
        CTaskUI CurTaskUI = (CGameUIManager.GetInstance().GetGameUIObject(GameUIEnum.TaskUI) as CTaskUI);
        // The task window receives RefreshGameTaskUI so that it can update the task bar when tasks
        // change there.
        CurTaskUI.InitTaskData(this.RefreshGameTaskUI);
        CurTaskUI.ShowUI(true);
        break;
    }
  }
  /// <summary>
  /// 点击卡包的点击;
  /// </summary>
  public void OnCardEvent(GameEventTriggerType eventtype, System.Object message, UnityEngine.EventSystems.PointerEventData eventData) {
    switch (eventtype) {
      case GameEventTriggerType.PointerClick:
        AudioManager.Instance.PlaySound(1000, false);
        (CGameUIManager.GetInstance().GetGameUIObject(GameUIEnum.CardUI) as CCardUI).ShowUI(true);
        break;
    }
  }

  public void OnRaidEvent(GameEventTriggerType eventtype, System.Object message, UnityEngine.EventSystems.PointerEventData eventData) {
    switch (eventtype) {
      case GameEventTriggerType.PointerClick:
        AudioManager.Instance.PlaySound(1000, false);
        (CGameUIManager.GetInstance().GetGameUIObject(GameUIEnum.FireRaidUI) as CFireRaidUI).ShowUI(true);
        break;
    }
  }
  //显示和隐藏大火的红点
  public void ShowRaidRedDianTips(bool showRedDian) {
    RootMainUI.transform.Find("Right/Btn_Raid/Image_tanhao").gameObject.SetActive(showRedDian);
  }
  //卡包里有未领取的免费宝箱吧;
  public void ShowFreeBoxReceiveRedTips(bool showRedDian) {
    RootMainUI.transform.Find("Right/Btn_Card/Image_tanhao").gameObject.SetActive(showRedDian);
  }

  //获取未激活的随机事件
  Transform GetRandEventTransform() {
    if (this.EventTransform == null) {
      return null;
    }
    Transform OutTransform = null;
    int ChildCount = this.EventTransform.childCount;
    for (int i = 0; i < ChildCount; i++) {
      OutTransform = this.EventTransform.GetChild(i);
      if (!OutTransform.gameObject.activeSelf) {
        break;
      }
    }
    return OutTransform;
  }
  private void OnTurntableCirculateEvent(System.Object[] args) {
    this.bTurntableCirculateState = !this.bTurntableCirculateState;
  }
  /// <summary>
  /// The message is the CTaskData bound in RefreshGameTaskUI; the task bar is refreshed once
  /// viewing is done.
  /// </summary>
  private void OnLookOverTaskEvent(GameEventTriggerType eventtype, System.Object message, UnityEngine.EventSystems.PointerEventData eventData) {
    if (eventtype != GameEventTriggerType.PointerClick) {
      return;
    }
    CTaskData CurTask = (CTaskData)message;
    if (CurTask == null) {
      return;
    }
    AudioManager.Instance.PlaySound(1000, false);
    this.LookOverTask(CurTask, this.RefreshGameTaskUI);
  }
  /// <summary>
  /// Pays nothing unless the task ID is still a key in GameTaskDataDictionary. Money is paid if
  /// positive, and otherwise diamonds; the effect starts from the task bar.
  /// </summary>
  private void OnTaskRewardEvent(GameEventTriggerType eventtype, System.Object message, UnityEngine.EventSystems.PointerEventData eventData) {
    if (eventtype != GameEventTriggerType.PointerClick) {
      return;
    }
    CTaskData CurTask = (CTaskData)message;
    if (CurTask == null) {
      return;
    }
    AudioManager.Instance.PlaySound(1000, false);
    CPlayerController mPlayerController = CPlayerController.GetInstance();
    if (!mPlayerController.GameTaskDataDictionary.ContainsKey((ushort)CurTask.ID)) {
      return;
    }
    int Value = 0;
    CurrencyType Type = CurrencyType.Gold;
    CLocalPlayerData PlayerData = mPlayerController.PlayerData;
    if (CurTask.Money > 0) {
      Value = CurTask.Money;
    }
    else {
      Type = CurrencyType.Diamond;
      Value = CurTask.Diamond;
    }
    (CGameUIManager.GetInstance().GetGameUIObject(GameUIEnum.InformationUI) as CInformationUI).PlayCurrencyEffect(10, 20, Type, Value, this.TaskTransform);
    PlayerData.GetNewTaskID((ushort)CurTask.ID);
    // Attendance tasks set GarageAttendanceCount to -1 on every garage of the task's building
    // type.
    if (CurTask.Type == TaskType_Enum.AttendanceCount) {
      List<CBuildingBase> CurBuildingList;
      if (CGameMapManager.GetInstance().GetBuilding((BuildingType_Enum)CurTask.BuildType, out CurBuildingList)) {
        foreach (CBuildingBase item in CurBuildingList) {
          CGarage CurGarage = item as CGarage;
          if (CurGarage != null) {
            CurGarage.GarageAttendanceCount = -1;
          }
        }
      }
    }

    // Re-checks task state before redrawing, so the bar shows the task that follows the one just
    // claimed.
    mPlayerController.CheckTaskState();
    this.RefreshGameTaskUI();
  }
  private void OnDoubleIncomeEvent(GameEventTriggerType eventtype, System.Object message, UnityEngine.EventSystems.PointerEventData eventData) {
    switch (eventtype) {
      case GameEventTriggerType.PointerClick:
        AudioManager.Instance.PlaySound(1000, false);
        // The reference is kept so that DoubleIncomeTimerCallback and InitDoubleIncomeData can
        // update this popup later.
        this.CurDoubleIncomeUI = (CGameUIManager.GetInstance().GetGameUIObject(GameUIEnum.DoubleIncomeUI) as CDoubleIncomeUI);
        this.CurDoubleIncomeUI.InitData(this.OnSuccessWatchAdEvent);
        this.CurDoubleIncomeUI.ShowUI(true);
        this.CurDoubleIncomeUI.RefreshIncomeTime(nDoubleIncomeTime);
        this.CurDoubleIncomeUI.RefreshWatchAdCount(nWatchAdCount);
        break;
    }
  }
  private void OnSettingEvent(GameEventTriggerType eventtype, System.Object message, UnityEngine.EventSystems.PointerEventData eventData) {
    switch (eventtype) {
      case GameEventTriggerType.PointerClick:
        AudioManager.Instance.PlaySound(1000, false);
        CGameUIManager.GetInstance().GetGameUIObject(GameUIEnum.SettingUI).ShowUI(true);
        break;
    }
  }
  /// <summary>
  /// args[0] is the type boxed in InitEventTimer. The do/while(false) lets each break act as an
  /// early exit. Nothing spawns when the type is already shown, no event data comes back, that
  /// data's EventObject still exists, or no slot is returned.
  /// </summary>
  private void RandomEventTimerCallBack(System.Object[] args) {
    AssetBundle IconAB = AssetBundleManager.GetAssetBundle(GameDefine.BuildingAssetBundle);
    if (IconAB == null || EventTransform == null) {
      return;
    }
    EventType_Enum TimeType = (EventType_Enum)args[0];
    if (TimeType != EventType_Enum.EventType_Double && TimeType != EventType_Enum.EventType_Random) {
      return;
    }
    CEventDataMgr EventDataMgr = CGameDataMgr.Instance.EventDataMgr;
    List<EventType_Enum> EventTypeList = new List<EventType_Enum>();
    EventTypeList.Add(TimeType);
    foreach (EventType_Enum EventType in EventTypeList) {
      do {
        if (this.CurEventTypeList.Contains(EventType)) {
          break;
        }
        CEventData CurEventData = EventDataMgr.GetRandomEventDataByType(EventType);
        if (CurEventData == null) {
          break;
        }
        Transform CurTransform = this.GetRandEventTransform();
        if (CurEventData.EventObject != null || CurTransform == null) {
          break;
        }
        CurEventTypeList.Add(EventType);
        CurEventData.EventObject = GameMain.instantiate(IconAB.LoadAsset<GameObject>(CurEventData.PopUIIcon)) as GameObject;
        CurEventData.EventObject.transform.SetParent(CurTransform.Find("Effect"), false);
        CurTransform.gameObject.SetActive(true);
        // The button slides to local x 0. The DoubleMoneyMark roll and the click listener are set
        // up only after the slide finishes.
        CurTransform.DOLocalMoveX(0, 0.5f).SetEase(Ease.InOutBack).OnComplete(() => {
          CurEventData.DoubleMoneyMark = false;
          if (EventType == EventType_Enum.EventType_Random) {
            // Random.Range with int bounds excludes the maximum, so the roll is 0.01 to 1.00 in
            // steps of 0.01. An attribute of 0.25 gives a 25% chance to show the double-money
            // child.
            CurEventData.DoubleMoneyMark = (CPlayerController.GetInstance().PlayerData.GetAttributeValue(PropertyType_Enum.DoubleMoneyType) >= UnityEngine.Random.Range(1, 101) * 0.01f);
            if (CurEventData.DoubleMoneyMark) {
              CurEventData.EventObject.transform.GetChild(0).gameObject.SetActive(true);
            }
          }
          XPointEvent.AutoAddListener(CurTransform.gameObject, this.onClickRandomEventBtn, CurEventData);
        });
      } while (false);
    }
  }
  private void onClickRandomEventBtn(GameEventTriggerType eventtype, System.Object message, UnityEngine.EventSystems.PointerEventData eventData) {
    if (eventtype != GameEventTriggerType.PointerClick) {
      return;
    }
    CEventData evdata = (CEventData)message;
    AudioManager.Instance.PlaySound(1000, false);
    // The button is the grandparent of the effect object, since the effect sits under the button's
    // Effect child.
    Transform CurTransform = evdata.EventObject.transform.parent.parent;
    CurTransform.DOLocalMoveX(this.RandomEventBtnPosX, 0.5f).OnComplete(() => {
      // The type leaves the active list only after the slide-back completes, so it cannot spawn
      // again mid-tween.
      this.CurEventTypeList.Remove(evdata.Type);
      CurTransform.gameObject.SetActive(false);
    });
    CEventUI EventUI = (CGameUIManager.GetInstance().GetGameUIObject(GameUIEnum.EventUI) as CEventUI);
    // From this point, expiry of either double-income source refreshes the event window.
    CurDoubleIncomeAction = EventUI.InitEventUIInfo;
    EventUI.ShowUI(evdata, true);
    // Unity treats a destroyed object as equal to null, so the EventObject check in
    // RandomEventTimerCallBack lets this event data spawn again.
    GameObject.Destroy(evdata.EventObject);
  }
  /// <summary>
  /// 事件定时器的初始化;
  /// </summary>
  public void InitEventTimer(EventType_Enum Type) {
    // Double-money events use DoubleEventInterval; every other type uses EventInterval. The type
    // travels to the callback as args[0].
    float CurIntervalTime = GameConstant.GetInstance.EventInterval;
    if (Type == EventType_Enum.EventType_Double) {
      CurIntervalTime = GameConstant.GetInstance.DoubleEventInterval;
    }
    SingleTimeBase CurTimeBase = new SingleTimeBase(CurIntervalTime, this.RandomEventTimerCallBack, new object[] { Type });
    CTimerManager.Instance.RegisterTimer(CurTimeBase);
  }
  private void OnSceneUpgradeEvent(GameEventTriggerType eventtype, System.Object message, UnityEngine.EventSystems.PointerEventData eventData) {
    switch (eventtype) {
      case GameEventTriggerType.PointerClick:
        AudioManager.Instance.PlaySound(1000, false);
        (CGameUIManager.GetInstance().GetGameUIObject(GameUIEnum.SceneUpgradeUI)).ShowUI(true);
        break;
    }
  }
  private void OnTurntableEvent(GameEventTriggerType eventtype, System.Object message, UnityEngine.EventSystems.PointerEventData eventData) {
    switch (eventtype) {
      case GameEventTriggerType.PointerClick:
        CTurntableUI CurTurntableUI = (CGameUIManager.GetInstance().GetGameUIObject(GameUIEnum.TurntableUI) as CTurntableUI);
        CurTurntableUI.InitTurntableData(this.CurOnlineEarnings);
        CurTurntableUI.ShowUI(true);
        AudioManager.Instance.PlaySound(1000, false);
        break;
    }
  }
  private void OnHastenButtonEvent(GameEventTriggerType eventtype, System.Object message, UnityEngine.EventSystems.PointerEventData eventData) {
    // PointerDown and Press count as held; any other event type releases. A non-interactable
    // button is always treated as released.
    bool EnergyState = eventtype == GameEventTriggerType.PointerDown || eventtype == GameEventTriggerType.Press;
    if (!this.HastenButton.interactable) {
      EnergyState = false;
    }
    // Effects run only on a change of state: the time scale switches between 3 and 1, and the
    // needle tween restarts. DOTween's default update follows Time.timeScale, so the 3-second
    // rotation takes about 1 real second once boosted.
    if (this.CurEnergyState != EnergyState) {
      AudioManager.Instance.PlaySound(1000, false);
      Time.timeScale = (EnergyState ? 3 : 1);
      this.CurEnergyState = EnergyState;
      if (this.HastenNeedleTransform) {
        this.HastenNeedleTransform.DOKill();
        this.HastenNeedleTransform.DORotate(new Vector3(0, 0, this.CurEnergyState ? -85 : 85), 3).SetEase(Ease.InOutCubic);
      }
    }
    this.CurEnergyParticleSystem.gameObject.SetActive(EnergyState);
    if (EnergyState) {
      this.CurEnergyParticleSystem.Play();
    }
    else {
      this.CurEnergyParticleSystem.Stop();
      // On release the hasten button stays only at energy 5 or more; below that the ad refill
      // button replaces it.
      this.HastenButton.gameObject.SetActive(this.CurEnergyValue >= 5);
      this.HastenAdvButton.gameObject.SetActive(this.CurEnergyValue < 5);
    }
  }
  private void OnHastenAdvButtonEvent(GameEventTriggerType eventtype, System.Object message, UnityEngine.EventSystems.PointerEventData eventData) {
    if (eventtype != GameEventTriggerType.PointerClick) {
      return;
    }
    // Ignores clicks when the ad button is hidden or when IsGameUIObject already reports the
    // fast-charge window.
    if (!this.HastenAdvButton.gameObject.activeSelf) {
      return;
    }
    if (CGameUIManager.GetInstance().IsGameUIObject(GameUIEnum.FastChargeUI)) {
      return;
    }
    CFastChargeUI CurFastChargeUI = (CGameUIManager.GetInstance().GetGameUIObject(GameUIEnum.FastChargeUI) as CFastChargeUI);
    CurFastChargeUI.InitData(this.OnSuccessFastChargeWatchAdEvent);
    CurFastChargeUI.ShowUI(true);
    CurFastChargeUI.RefreshWatchAdCount(nFastChargeWatchAdCount);
  }
  private void OnAnswerButtonEvent(GameEventTriggerType eventtype, System.Object message, UnityEngine.EventSystems.PointerEventData eventData) {
    switch (eventtype) {
      case GameEventTriggerType.PointerClick:
        AudioManager.Instance.PlaySound(1000, false);
        CGameUIManager.GetInstance().GetGameUIObject(GameUIEnum.AnswerUI).ShowUI(true);
        break;
    }
  }
}
