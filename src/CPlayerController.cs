/*
 * Keeps one lazily created controller that stores per-player progress and drives a timed
 * firefighting raid scene. The stored progress covers map level, turntable spins and countdown,
 * coupons, answer count and cooldown, the login reward and obstacle unlocks, all held in
 * StateStorage under keys built from the player ID. LoadGamePlayerData restores these values,
 * resets the daily counters once a calendar day has passed, and hands a one-second loop to
 * GameMain.SC that counts down obstacle unlocks. A raid needs LoadDuplicateResource first, which
 * builds the scene and collects the hose transforms. ExecutionDuplicateLogic then sets raid HP,
 * spawns the truck and runs DuplicateLogic, whose per-second timer calls RaidTimeCallBack to apply
 * card damage until the fire is out or time runs out. UI code subscribes through the UnityAction
 * properties, and DestroyPlayerData clears the state and the listeners.
 */
using DG.Tweening;
using SWS;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// 玩家主控制脚本
/// </summary>
[XLua.Hotfix(XLua.HotfixFlag.Stateless)]
public class CPlayerController
{
    /// <summary>
    ///地图层级
    /// </summary>
    private int CurMapLevel = 1;

    /// <summary>
    /// 地图层级是否已初始化
    /// </summary>
    private bool bInitMapLevelState;

    /// <summary>
    /// Backing instance for GetInstance, created on its first call.
    /// </summary>
    private static CPlayerController PlayerController;

    /// <summary>
    /// 登录奖励键
    /// </summary>
    private string LoginRewardKey = "__LogineReward__{0}";

    /// <summary>
    /// Template for the map level storage key, where {0} is the player ID; LoginRewardKey follows
    /// the same pattern.
    /// </summary>
    private string MapLevelKey = "__MapLevel__{0}";

    /// <summary>
    /// 登录奖励时间
    /// </summary>
    private System.DateTime LoginRewardTime = System.DateTime.Parse("2021-07-12 0:0:0");

    /// <summary>
    /// 回答时间
    /// </summary>
    private System.DateTime AnswerTime = System.DateTime.Parse("2021-07-12 0:0:0");

    /// <summary>
    /// 灭火操作消防员列表
    /// 目前固定为 5
    /// </summary>
    private List<Transform> CurFireFighterList = new List<Transform>();

    /// <summary>
    /// 当前火灾编码
    /// </summary>
    private int CurRaidID;

    /// <summary>
    /// 当前火灾血量
    /// </summary>
    private long CurRaidHp;

    /// <summary>
    /// 摄像机移动状态
    /// </summary>
    private bool bCameraMoveState;

    /// <summary>
    /// 登录奖励次数
    /// </summary>
    private uint LoginRewardCount;

    /// <summary>
    /// 转盘次数
    /// </summary>
    private int TurntableCount;

    /// <summary>
    /// 转盘倒计时时间点
    /// </summary>
    private long TurntableCountdown;

    /// <summary>
    /// 转盘券次数
    /// </summary>
    private int TurntableCouponsCount;

    /// <summary>
    /// 回答次数
    /// </summary>
    private int AnswerCount;

    /// <summary>
    /// 回答倒计时奖励时间点
    /// </summary>
    private int CurAnswerTime;

    /// <summary>
    /// 障碍物列表数据
    /// </summary>
    private List<int> CurObstacleList = new List<int>();

    /// <summary>
    /// 当前任务数据表(数量跟成员在玩家数据表中不一样，这里数量可能一样多，也可能会更少:服务器会过滤掉一些任务才把数据发给客户端)
    /// ———————— Int 值:0 = 任务进行,1 = 任务完成,2 = 任务完成后并奖励已领取
    /// </summary>
    private Dictionary<ushort, int> CurTaskDataDictionary = new Dictionary<ushort, int>();

    /// <summary>
    /// 障碍物解锁数据表
    /// </summary>
    private Dictionary<int, CObstacleTimeData> CurObstacleUnLockDictionary = new Dictionary<int, CObstacleTimeData>();

    /// <summary>
    /// 火灾副本数据集
    /// </summary>
    private Dictionary<CCardData, Transform> CurDuplicateDataDictionary = new Dictionary<CCardData, Transform>();

    /// <summary>
    /// 当前摄像机
    /// </summary>
    private Camera CurMainCamera;

    /// <summary>
    /// 玩家登陆数据
    /// </summary>
    private CLocalPlayerData LocalPlayerData;

    /// <summary>
    /// 执行任务
    /// </summary>
    private UnityEngine.Events.UnityAction CurTaskAction;

    /// <summary>
    /// 玩家数据
    /// </summary>
    public CLocalPlayerData PlayerData
    {
        get
        {
            return LocalPlayerData;
        }
    }

    /// <summary>
    /// 游戏当前任务数据
    /// </summary>
    public Dictionary<ushort, int> GameTaskDataDictionary
    {
        get
        {
            return CurTaskDataDictionary;
        }
    }

    /// <summary>
    /// 任务计时状态
    /// </summary>
    public UnityAction TaskAction
    {
        get
        {
            return CurTaskAction;
        }
        set
        {
            CurTaskAction = value;
        }
    }

    /// <summary>
    /// 摄像机移动状态
    /// </summary>
    public bool CameraMoveMark
    {
        get
        {
            return bCameraMoveState;
        }
    }

    /// <summary>
    /// 火灾剩余时间事件
    /// </summary>
    private UnityAction<float, bool> CurDuplicateTimeAction;

    /// <summary>
    /// 火灾血量事件
    /// </summary>
    private UnityAction<long> CurRaidHpAction;

    /// <summary>
    /// 初始化血量
    /// </summary>
    private UnityAction<long> CurInitRaidHpAction;

    /// <summary>
    /// 火灾结果事件
    /// </summary>
    private UnityAction<bool, int> CurDuplicateResultAction;

    /// <summary>
    /// 火灾状态
    /// </summary>
    private UnityAction<int, List<byte>> CurDuplicateAction;

    /// <summary>
    /// 火灾状态
    /// </summary>
    private UnityAction<bool> CurDuplicateStateAction;

    /// <summary>
    /// 转盘倒计时时间点
    /// </summary>
    private UnityAction<long> CurTurntableCountdownAction;

    /// <summary>
    /// 转盘标志事件
    /// </summary>
    private UnityAction CurTurntableMarkAction;

    /// <summary>
    /// 回答倒计时
    /// </summary>
    private UnityAction<int> CurAnswerTimeAction;

    /// <summary>
    /// 火灾副本玩家副本对象数据结构
    /// </summary>
    private GameObject DuplicateObject;

    /// <summary>
    /// 火灾动画火警副本结构体
    /// </summary>
    private GameObject DuplicateDynamicObject;

    /// <summary>
    /// 森林和房子火效果
    /// </summary>
    private GameObject DuplicateFireEffectObject;

    /// <summary>
    /// 火灾副本计时回合
    /// </summary>
    private CTimerPersecondCall DuplicateTimerPersecondCall;

    /// <summary>
    /// 当前火灾副本逻辑协程
    /// </summary>
    private IEnumerator CurDuplicateLogicIEnumerator;

    /// <summary>
    /// 登录奖励总计数
    /// </summary>
    public uint LoginRewardTotalCount
    {
        get
        {
            return LoginRewardCount;
        }
    }

    /// <summary>
    /// 设置玩家大厅等级
    /// </summary>
    public int MapLevel
    {
        get
        {
            // The level is read from storage only on the first access after login, and a missing
            // key gives level 1; DestroyPlayerData clears bInitMapLevelState, so the next player's
            // value is loaded fresh.
            if (!bInitMapLevelState)
            {
                if (StateStorage.HasKey(string.Format(MapLevelKey, PlayerData.PlayerID)))
                {
                    CurMapLevel = StateStorage.LoadData<int>(string.Format(MapLevelKey, PlayerData.PlayerID));
                }
                else
                {
                    CurMapLevel = 1;
                }
                bInitMapLevelState = true;
            }
            return CurMapLevel;
        }
        set
        {
            CurMapLevel = value;
            // Every assignment writes through to storage at once, so PlayerData.PlayerID must
            // already be set when this runs.
            StateStorage.SaveData<int>(string.Format(MapLevelKey, PlayerData.PlayerID), CurMapLevel);
        }
    }

    /// <summary>
    /// 转盘抽奖次数
    /// </summary>
    public int PlayerTurntableCount
    {
        get
        {
            return TurntableCount;
        }
        set
        {
            TurntableCount = value;
            // This key spelling must match the read in LoadGamePlayerData, or saved spins would
            // never be found.
            StateStorage.SaveData<int>(string.Format("_Turntalbe{0}_", PlayerData.PlayerID), TurntableCount);
        }
    }

    /// <summary>
    /// 转盘抽奖次倒计时
    /// </summary>
    public long PlayerTurntableCountdown
    {
        get
        {
            return TurntableCountdown;
        }
        set
        {
            TurntableCountdown = value;
            // Persisted on every set, including each tick from TurntableCountdownCallBack, so a
            // restarted game resumes from the last whole second.
            StateStorage.SaveData<long>(string.Format("_TurntableCountdown{0}_", PlayerData.PlayerID), TurntableCountdown);
        }
    }

    /// <summary>
    /// 玩家拥有转盘劵数量
    /// </summary>
    public int PlayerTurntableCouponsCount
    {
        get
        {
            return TurntableCouponsCount;
        }
        set
        {
            TurntableCouponsCount = value;
            // The mark listener runs before the save, so a subscribed badge refreshes as soon as
            // the coupon count changes.
            if (TurntableMarkAction != null)
            {
                TurntableMarkAction();
            }
            StateStorage.SaveData<int>(string.Format("_TurntableCouponsCount{0}_", PlayerData.PlayerID), TurntableCouponsCount);
        }
    }

    /// <summary>
    /// 玩家回答次数
    /// </summary>
    public int PlayerAnswerCount
    {
        get
        {
            return AnswerCount;
        }
        set
        {
            AnswerCount = value;
            // Same key that LoadGamePlayerData reads to restore and reset the daily answer count.
            StateStorage.SaveData<int>(string.Format("= AnswerCount {0} =", PlayerData.PlayerID), AnswerCount);
        }
    }

    /// <summary>
    ///  转盘标志事件
    /// </summary>
    public UnityAction TurntableMarkAction
    {
        get
        {
            return CurTurntableMarkAction;
        }
        set
        {
            // Assigning a listener fires it once straight away, so a new subscriber gets the
            // current mark state without waiting for a change; assigning null, as
            // DestroyPlayerData does, only clears it.
            CurTurntableMarkAction = value;
            if (CurTurntableMarkAction != null)
            {
                CurTurntableMarkAction();
            }
        }
    }

    /// <summary>
    /// 转盘倒计时时间点
    /// </summary>
    public UnityAction<long> TurntableCountdownAction
    {
        get
        {
            return CurTurntableCountdownAction;
        }
        set
        {
            // A new listener is called at once with the current persisted countdown in seconds.
            CurTurntableCountdownAction = value;
            if (CurTurntableCountdownAction != null)
            {
                CurTurntableCountdownAction(PlayerTurntableCountdown);
            }
        }
    }

    /// <summary>
    /// 回答倒计时
    /// </summary>
    public UnityAction<int> AnswerTimeAction
    {
        get
        {
            return CurAnswerTimeAction;
        }
        set
        {
            // A new listener is called at once with CurAnswerTime, the remaining seconds from
            // LoadGamePlayerData or from the last timer tick.
            CurAnswerTimeAction = value;
            if (CurAnswerTimeAction != null)
            {
                CurAnswerTimeAction(CurAnswerTime);
            }
        }
    }

    /// <summary>
    /// 火灾结果事件
    /// </summary>
    public UnityAction<bool, int> DuplicateResultAction
    {
        get
        {
            return CurDuplicateResultAction;
        }
        set
        {
            CurDuplicateResultAction = value;
        }
    }

    /// <summary>
    /// 火灾剩余时间事件
    /// </summary>
    public UnityAction<float, bool> DuplicateTimeAction
    {
        get
        {
            return CurDuplicateTimeAction;
        }
        set
        {
            CurDuplicateTimeAction = value;
        }
    }

    /// <summary>
    /// 火灾血量事件
    /// </summary>
    public UnityAction<long> RaidHpAction
    {
        get
        {
            return CurRaidHpAction;
        }
        set
        {
            CurRaidHpAction = value;
        }
    }

    /// <summary>
    /// 初始化血量
    /// </summary>
    public UnityAction<long> InitRaidHpAction
    {
        get
        {
            return CurInitRaidHpAction;
        }
        set
        {
            CurInitRaidHpAction = value;
        }
    }

    /// <summary>
    /// 火灾状态
    /// </summary>
    public UnityAction<int, List<byte>> DuplicateAction
    {
        get
        {
            return CurDuplicateAction;
        }
        set
        {
            CurDuplicateAction = value;
        }
    }

    /// <summary>
    /// 火灾状态
    /// </summary>
    public UnityAction<bool> DuplicateStateAction
    {
        get
        {
            return CurDuplicateStateAction;
        }
        set
        {
            CurDuplicateStateAction = value;
        }
    }

    /// <summary>
    /// Each instance owns its own login data holder; GetInstance creates the shared one.
    /// </summary>
    public CPlayerController()
    {
        //登录数据管理器
        LocalPlayerData = new CLocalPlayerData();
    }

    public static CPlayerController GetInstance()
    {
        if (PlayerController == null)
        {
            PlayerController = new CPlayerController();
        }
        return PlayerController;
    }

    /// <summary>
    /// Cached on first use. ExecutionDuplicateLogic points the cache at the truck's camera during a
    /// raid, and DestroyDuplicate(true) clears it, so the next call goes back to
    /// GameMain.MainCamera.
    /// </summary>
    public Camera GetMainCamera()
    {
        if (CurMainCamera == null)
        {
            CurMainCamera = GameMain.MainCamera.GetComponent<Camera>();
        }
        return CurMainCamera;
    }

    /// <summary>
    /// 检查任务状态
    /// </summary>
    public void CheckTaskState()
    {
        // Rebuilt from scratch, so tasks that have left TaskIdList also drop out of the
        // dictionary.
        CurTaskDataDictionary.Clear();

        int TempTaskState = 0;
        CTaskData TempTaskData = null;
        CTaskDataMgr TaskDataMgr = CGameDataMgr.Instance.TaskDataMgr;
        //逐个检查玩家任务状态
        foreach (ushort TaskID in PlayerData.TaskIdList)
        {
            // IDs without task configuration are skipped, which is one reason the dictionary can
            // hold fewer entries than TaskIdList.
            if (TaskDataMgr.GetTaskData(TaskID, out TempTaskData))
            {
                CGameMapManager.GetInstance().CheckGameTaskState(TempTaskData, out TempTaskState);
                // TaskIdList must hold each ID only once, because Dictionary.Add throws on a
                // repeated key.
                CurTaskDataDictionary.Add(TaskID, TempTaskState);
            }
        }
        // The listener runs only after the whole dictionary is rebuilt, so it always sees a
        // complete state.
        if (CurTaskAction != null)
        {
            CurTaskAction();
        }
    }

    /// <summary>
    /// 刷新摄像机位置
    /// </summary>
    /// <param name="TargetPosition">目标位置</param>
    public void RefreshCameraPosition(Vector3 TargetPosition, float Time = 0.3f, bool MoveState = true)
    {
        //计算出摄像机的新位置
        float TempNumber = GameMain.MainCamera.position.y;
        // Backs the camera off along its view direction by height / cos(height in degrees), then
        // adds the target and the constant offset; for example, a height of 10 gives 10 / cos(10°)
        // ≈ 10.15 units behind the target.
        TargetPosition = TempNumber / Mathf.Cos(TempNumber * Mathf.Deg2Rad) * -GameMain.MainCamera.forward + TargetPosition + GameConstant.GetInstance.CameraOffset;
        // Restores the original height, so only the horizontal position changes.
        TargetPosition.y = TempNumber;
        CGameUIManager.GetInstance().GetGameUIObject(GameUIEnum.PlayerTopUI);
        if (MoveState)
        {
            // CameraMoveMark reads this flag; it stays true while the tween runs and is cleared in
            // OnComplete.
            bCameraMoveState = true;
            GameMain.MainCamera.DOMove(TargetPosition, Time, false).OnComplete(() =>
            {
                bCameraMoveState = false;
            });
        }
        else
        {
            // An instant move leaves bCameraMoveState untouched.
            GameMain.MainCamera.position = TargetPosition;
        }
    }

    /// <summary>
    /// 销毁玩家数据表
    /// </summary>
    public void DestroyPlayerData()
    {
        CurFireFighterList.Clear();
        CurDuplicateDataDictionary.Clear();
        CurTaskAction = null;
        DuplicateObject = null;
        DuplicateDynamicObject = null;
        DuplicateFireEffectObject = null;
        //销毁计时器
        if (DuplicateTimerPersecondCall != null)
        {
            // Flags the running raid timer before the reference is dropped; callbacks into
            // RaidTimeCallBack come from that timer.
            DuplicateTimerPersecondCall.SetDeleteFlag(true);
        }
        DuplicateTimerPersecondCall = null;
        CurDuplicateTimeAction = null;
        CurRaidHpAction = null;
        CurInitRaidHpAction = null;
        CurDuplicateResultAction = null;
        CurDuplicateAction = null;
        CurDuplicateStateAction = null;

        // These go through the property setters, and null values trigger no immediate call.
        TurntableCountdownAction = null;
        TurntableMarkAction = null;
        AnswerTimeAction = null;
        LocalPlayerData.DestroyPlayerData();
        // Forces MapLevel to reload from storage for the next player who logs in.
        bInitMapLevelState = false;
        CurObstacleUnLockDictionary.Clear();
        CurObstacleList.Clear();
    }

    public void Update()
    {
    }

    /// <summary>
    /// 销毁火灾副本
    /// </summary>
    public void DestroyDuplicate(bool ResetState = true)
    {
        // True when leaving a raid: the camera cache is reset, state listeners get false and the
        // fire is hidden. ExecutionDuplicateLogic passes false so that only the truck object is
        // replaced. DuplicateFireEffectObject is used without a check, so LoadDuplicateResource
        // must have run first.
        if (ResetState)
        {
            CurMainCamera = null;
            if (DuplicateStateAction != null)
            {
                DuplicateStateAction(false);
            }
            DuplicateFireEffectObject.SetActive(false);
        }
        if (DuplicateDynamicObject != null)
        {
            // Object.Destroy takes effect at the end of the frame, so the old truck can still be
            // found during the current frame.
            GameObject.Destroy(DuplicateDynamicObject);
        }
    }

    /// <summary>
    /// 加载火灾副本资源
    /// </summary>
    public void LoadDuplicateResource()
    {
        Transform TempDuplicateParentTransform = null;
        // Gets the map's raid parent, and 641 gets the bundle holding both the raid prefab for the
        // current map and the truck.
        CGameMapManager.GetInstance().GetDuplicateParentTransform(out TempDuplicateParentTransform);
        AssetBundle TempAssetBundle = AssetBundleManager.GetAssetBundle(GameDefine.BuildingAssetBundle);
        //加载火灾副本配置表
        DuplicateObject = GameMain.instantiate(TempAssetBundle.LoadAsset(CGameMapManager.GetInstance().CurMapData.RaidPrefab)) as GameObject;
        // worldPositionStays false makes the prefab keep its local pose relative to the raid
        // parent.
        DuplicateObject.transform.SetParent(TempDuplicateParentTransform, false);
        DuplicateFireEffectObject = DuplicateObject.transform.Find("House/FireEffect").gameObject;
        // The fire effect starts hidden; DuplicateLogic shows it once the truck is on its way.
        DuplicateFireEffectObject.SetActive(false);
        Transform FireTruckRoot = DuplicateObject.transform.Find("FireFighterPoint");
        // Collects the hoses under children named "1" to "5" in order, so list index j matches
        // fireman slot j+1. The list grows on each call and is cleared only in DestroyPlayerData.
        for (int i = 1; i < 6; i++)
        {
            CurFireFighterList.Add(FireTruckRoot.Find(string.Format("{0}/firehose_mesh", i)));
        }
    }

    /// <summary>
    /// 执行火灾副本逻辑
    /// </summary>
    public void ExecutionDuplicateLogic(int RaidID, List<byte> FiremanDataList, bool ResetState = false)
    {
        // The ID is stored before the configuration lookup, so it stays set even when no
        // configuration is found.
        CurRaidID = RaidID;
        CFireRaidData TempFireRaidConfigData = CGameDataMgr.Instance.FireRaidDataMgr.GetFireRaidData((byte)CurRaidID);
        if (TempFireRaidConfigData == null)
        {
            //未找到配置
            return;
        }
        // ResetState true restarts the current raid: the state and roster listeners are not
        // notified again, and DuplicateLogic skips its 1.5-second opening wait.
        if (!ResetState)
        {
            if (DuplicateStateAction != null)
            {
                DuplicateStateAction(true);
            }
            if (DuplicateAction != null)
            {
                DuplicateAction(RaidID, FiremanDataList);
            }
        }
        // HP is RaidHp × (1 + MedalCount × MedalAddHpRate), rounded up; for example, 1000 HP with
        // 4 medals and a rate of 0.05 gives 1200. Mathf.CeilToInt returns an int, so the value is
        // held to int range before it becomes a long.
        CurRaidHp = Mathf.CeilToInt(TempFireRaidConfigData.RaidHp * (1 + PlayerData.MedalCount * TempFireRaidConfigData.MedalAddHpRate));
        if (InitRaidHpAction != null)
        {
            InitRaidHpAction(CurRaidHp);
        }
        AssetBundle TempAssetBundle = AssetBundleManager.GetAssetBundle(GameDefine.BuildingAssetBundle);

        //加载动态火警副本
        DestroyDuplicate(false);
        DuplicateDynamicObject = GameMain.instantiate(TempAssetBundle.LoadAsset("firetruck")) as GameObject;
        // From here GetMainCamera returns the truck's own camera until DestroyDuplicate(true)
        // runs.
        CurMainCamera = DuplicateDynamicObject.transform.Find("Camera").GetComponent<Camera>();

        DuplicateDynamicObject.transform.SetParent(DuplicateObject.transform, false);
        // The initial full time is sent with false; ticks from RaidTimeCallBack send true.
        if (DuplicateTimeAction != null)
        {
            DuplicateTimeAction(TempFireRaidConfigData.LimitTime, false);
        }
        // When an earlier raid enumerator is still recorded, it goes to GameMain.ST and its timer
        // is flagged, before the new enumerator replaces it.
        if (CurDuplicateLogicIEnumerator != null)
        {
            GameMain.ST(CurDuplicateLogicIEnumerator);
            if (DuplicateTimerPersecondCall != null)
            {
                DuplicateTimerPersecondCall.SetDeleteFlag(true);
            }
        }
        //执行火灾的逻辑处理
        CurDuplicateLogicIEnumerator = DuplicateLogic(TempFireRaidConfigData.LimitTime, FiremanDataList, ResetState);
        GameMain.SC(CurDuplicateLogicIEnumerator);
    }

    /// <summary>
    /// 火灾时间回调
    /// </summary>
    /// <param name="args"></param>
    private void RaidTimeCallBack(params object[] args)
    {
        // The timer must pass a boxed float, because unboxing any other numeric type throws
        // InvalidCastException.
        float TempCalculagraphNumber = (float)args[0];
        // At zero, clearing the enumerator field is the signal that the final wait in
        // DuplicateLogic watches; each positive tick applies one round of damage.
        if (TempCalculagraphNumber <= 0)
        {
            //火灾时间到
            CurDuplicateLogicIEnumerator = null;
        }
        else
        {
            //火灾执行倒计时 - 计算灭火伤害
            RefreshDuplicateRoleDamage();
        }
        // Listeners get every tick, including the final zero, flagged true.
        if (DuplicateTimeAction != null)
        {
            DuplicateTimeAction(TempCalculagraphNumber, true);
        }
    }

    /// <summary>
    /// 刷新火灾角色伤害
    /// </summary>
    private void RefreshDuplicateRoleDamage()
    {
        // For each card: bonus = max(level − 1, 0). With Damage 100, AddDam 10 and level 4: 100 +
        // 3×10 = 130. A crit rate of 0.1 + 3×0.05 = 0.25 and a multiplier of 1.5 + 3×0.1 = 1.8
        // give 234 on a crit, then a random 0.9–1.1 factor, truncated.
        long TempTotalDamageNumber = 0;
        float TempCriticalNumber = 0;
        long TempLevelResonanceNumber = 0;
        bool TempCriticalState = false;
        RoleCardData TempRoleCardData = null;
        // The top UI is used without a null check, so it must exist whenever raid ticks arrive.
        CPlayerTopUI TempCPlayerTopUI = CGameUIManager.GetInstance().GetGameUIObject(GameUIEnum.PlayerTopUI) as CPlayerTopUI;
        //计算火灾卡牌属性伤害
        foreach (KeyValuePair<CCardData, Transform> Temp in CurDuplicateDataDictionary)
        {
            // Only cards the player owns deal damage; an unowned card deals none in this tick.
            TempRoleCardData = PlayerData.GetRoleCardData(Temp.Key.ID);
            if (TempRoleCardData != null)
            {
                TempLevelResonanceNumber = TempRoleCardData.nCardLv - 1;
                if (TempLevelResonanceNumber < 0)
                {
                    TempLevelResonanceNumber = 0;
                }
                TempTotalDamageNumber = Temp.Key.Damage + TempLevelResonanceNumber * Temp.Key.AddDam;
                TempCriticalNumber = Temp.Key.CriticalRate + TempLevelResonanceNumber * Temp.Key.AddCriticalRate;
                // Random.Range with floats includes both ends, so a rate of 1 or more always
                // crits.
                TempCriticalState = Random.Range(0, 1f) <= TempCriticalNumber;
                if (TempCriticalState)//是否暴击
                {
                    TempTotalDamageNumber = (long)(TempTotalDamageNumber * (Temp.Key.CriticalDamMul + TempLevelResonanceNumber * Temp.Key.AddCriticalDamMul));
                }
                //伤害增加干扰值
                TempTotalDamageNumber = (long)(TempTotalDamageNumber * Random.Range(0.9f, 1.1f));
                CurRaidHp -= TempTotalDamageNumber;
                // HP is clamped at zero, so listeners never see a negative value.
                if (CurRaidHp <= 0)
                {
                    CurRaidHp = 0;
                    //火灾灭火完成
                }

                if (RaidHpAction != null)
                {
                    RaidHpAction(CurRaidHp);
                }

                // The damage number appears at the fireman's world position and is marked when it
                // was a crit.
                TempCPlayerTopUI.AddDamageUI(TempTotalDamageNumber, Temp.Value.position, TempCriticalState);

                // Once the fire is out, the remaining cards deal no damage in this tick.
                if (CurRaidHp == 0)
                {
                    return;
                }
            }
        }
    }

    /// <summary>
    /// 火灾逻辑
    /// </summary>
    /// <param name="RaidTime">火灾时间</param>
    /// <returns></returns>
    private IEnumerator DuplicateLogic(float RaidTime, List<byte> FiremanDataList, bool ResetState = false)
    {
        // Declared outside the branches so the cleanup at the end can stop the truck on every
        // path.
        SWS.splineMove FiretruckSplineMove = null;
        //移除旧消防员角色对象
        foreach (KeyValuePair<CCardData, Transform> Temp in CurDuplicateDataDictionary)
        {
            GameObject.Destroy(Temp.Value.gameObject);
        }
        CurDuplicateDataDictionary.Clear();

        // If the list or the scene objects are missing, the whole sequence is skipped and only
        // cleanup runs, so DuplicateResultAction is never called.
        if (FiremanDataList != null && DuplicateObject != null && DuplicateDynamicObject != null && FiremanDataList.Count != 0)
        {
            Transform DuplicateFiretruck = DuplicateDynamicObject.transform.Find("165_firetruck09");
            Transform DuplicateCamera = DuplicateDynamicObject.transform.Find("Camera");
            if (DuplicateFiretruck != null && DuplicateCamera != null)
            {
                //等待动画加载功能
                if (!ResetState)
                {
                    // Only a fresh start waits; a restart goes straight to the drive.
                    yield return new WaitForSeconds(1.5f);
                }

                DuplicateFireEffectObject.SetActive(true);
                List<GameObject> SmokeObjectList = new List<GameObject>();
                SmokeObjectList.Add(DuplicateFiretruck.Find("Effect_smoke1").gameObject);
                SmokeObjectList.Add(DuplicateFiretruck.Find("Effect_smoke2").gameObject);
                foreach (GameObject Temp in SmokeObjectList)
                {
                    Temp.SetActive(true);
                }

                FiretruckSplineMove = DuplicateFiretruck.GetComponent<SWS.splineMove>();

                // The truck follows the "WayPoint/fire" path, and sound 1004 plays from here until
                // the truck arrives.
                FiretruckSplineMove.SetPath(DuplicateObject.transform.Find("WayPoint/fire").GetComponent<SWS.PathManager>());
                AudioManager.Instance.PlaySound(1004, true);
                // The camera-to-truck offset is captured once, so the camera keeps the same
                // framing while it follows.
                Vector3 OffsetPosition = DuplicateCamera.position - FiretruckSplineMove.transform.position;
                // WaitUntil runs its predicate every frame, so the camera is moved each frame. The
                // wait ends when the truck's current point is the last waypoint index, count − 1.
                yield return new WaitUntil(() =>
                {
                    DuplicateCamera.position = OffsetPosition + FiretruckSplineMove.transform.position;
                    return FiretruckSplineMove.currentPoint == FiretruckSplineMove.pathContainer.GetWaypointCount() - 1;
                });

                foreach (GameObject Temp in SmokeObjectList)
                {
                    Temp.SetActive(false);
                }

                AudioManager.Instance.StopSound(1004);

                CCardData TempCardData = null;
                GameObject TempFiremanCardObject = null;
                splineMove TempFiremanSplineMove = null;
                Transform TempFireTruckRoleRoot = null;

                List<Animator> PlayerAnimatorList = new List<Animator>();
                (CGameUIManager.GetInstance().GetGameUIObject(GameUIEnum.RaidOperationUI) as CRaidOperationUI).SetExtinguishingActive(true);

                //消防员角色对象结构
                Transform FiretruckRoot = DuplicateObject.transform.Find("FireFighterPoint/RolePoint");
                List<splineMove> CurSplineMoveList = new List<splineMove>();
                CCardDataMgr TempCCardDataMgr = CGameDataMgr.Instance.CardDataMgr;
                AssetBundle TempAssetBundle = AssetBundleManager.GetAssetBundle(GameDefine.BuildingAssetBundle);
                // Loops over the requested list, so a fireman with no card configuration or an
                // empty prefab name leaves its slot empty while the index keeps advancing.
                int TotalFiremanCount = FiremanDataList.Count;
                for (int i = 0; i < TotalFiremanCount; i++)
                {
                    if (TempCCardDataMgr.GetCardData(FiremanDataList[i], out TempCardData) && !string.IsNullOrEmpty(TempCardData.Prefab))
                    {
                        TempFiremanCardObject = GameMain.instantiate(TempAssetBundle.LoadAsset(TempCardData.Prefab)) as GameObject;
                        // Slot folders are numbered from 1, so entry i uses
                        // "FireFighterPoint/i+1".
                        TempFireTruckRoleRoot = DuplicateObject.transform.Find(string.Format("FireFighterPoint/{0}", i + 1));
                        if (TempFireTruckRoleRoot == null)
                        {
                            // Without a slot, the new instance is destroyed so that no idle
                            // fireman stays in the scene.
                            GameObject.Destroy(TempFiremanCardObject);
                            continue;
                        }
                        var TempAnimator = TempFiremanCardObject.GetComponent<Animator>();
                        TempFiremanCardObject.transform.SetParent(FiretruckRoot, false);
                        TempFiremanSplineMove = TempFiremanCardObject.GetComponent<splineMove>();
                        // Each fireman walks the path found on the first child of its slot.
                        TempFiremanSplineMove.SetPath(TempFireTruckRoleRoot.GetChild(0).GetComponent<SWS.PathManager>());
                        // The walk animation speed matches the spline speed, and 888 sets it back
                        // to 0 on arrival.
                        TempAnimator.SetFloat("Spd", TempFiremanSplineMove.speed);

                        PlayerAnimatorList.Add(TempAnimator);
                        CurSplineMoveList.Add(TempFiremanSplineMove);
                        // The card data to transform pairs feed both the damage loop and the
                        // placement of damage numbers.
                        CurDuplicateDataDictionary.Add(TempCardData, TempFiremanCardObject.transform);
                    }
                }
                // Waits until every spawned fireman has reached its last waypoint; with none
                // spawned, 0 == 0 passes at once.
                yield return new WaitUntil(() =>
                {
                    return CurSplineMoveList.FindAll((Value) =>
                    {
                        return Value.currentPoint == Value.pathContainer.GetWaypointCount() - 1;
                    }).Count == CurSplineMoveList.Count;
                });

                // Hoses are switched on for every requested entry, spawned or not, so
                // FiremanDataList must hold no more entries than CurFireFighterList (five after
                // one load).
                for (int j = 0; j < TotalFiremanCount; j++)
                {
                    CurFireFighterList[j].gameObject.SetActive(true);
                }

                foreach (Animator Temp in PlayerAnimatorList)
                {
                    Temp.SetFloat("Spd", 0);
                    Temp.SetBool("Fire", true);
                }
                // Staged effects: the hose first, the water column 0.5 s later, then the splash
                // 0.2 s after that.
                yield return new WaitForSeconds(0.5f);
                for (int j = 0; j < TotalFiremanCount; j++)
                {
                    CurFireFighterList[j].Find("water column").gameObject.SetActive(true);
                }
                yield return new WaitForSeconds(0.2f);
                for (int j = 0; j < TotalFiremanCount; j++)
                {
                    CurFireFighterList[j].Find("LiquidExplosionWater").gameObject.SetActive(true);
                }
                //火灾执行时间
                DuplicateTimerPersecondCall = new CTimerPersecondCall(RaidTime, RaidTimeCallBack);
                CTimerManager.Instance.RegisterTimer(DuplicateTimerPersecondCall);

                // Ends on timeout, when RaidTimeCallBack clears the enumerator field, or when HP
                // reaches zero; in the second case the timer is flagged at the end of this method.
                yield return new WaitUntil(() =>
                {
                    return CurDuplicateLogicIEnumerator == null || CurRaidHp <= 0;
                });
                for (int j = 0; j < TotalFiremanCount; j++)
                {
                    CurFireFighterList[j].gameObject.SetActive(false);
                    CurFireFighterList[j].Find("water column").gameObject.SetActive(false);
                    CurFireFighterList[j].Find("LiquidExplosionWater").gameObject.SetActive(false);
                }
                // A win records the raid as passed and removes the fire, while a loss leaves the
                // fire visible.
                if (CurRaidHp <= 0)
                {
                    PlayerData.SetPassRaidLv((byte)CurRaidID);
                    //移除火的效果
                    DuplicateFireEffectObject.SetActive(false);
                }
                //火灾灭火完成
                yield return new WaitForSeconds(1);
                // After a one-second pause, listeners get (won, raid ID).
                if (DuplicateResultAction != null)
                {
                    DuplicateResultAction((CurRaidHp <= 0), CurRaidID);
                }
            }
        }

        if (FiretruckSplineMove != null)
        {
            FiretruckSplineMove.Stop();
        }

        // Runs on every exit path, including the skipped branch.
        Time.timeScale = 1.0f;
        CurDuplicateLogicIEnumerator = null;

        //火灾时间定时器
        if (DuplicateTimerPersecondCall != null)
        {
            DuplicateTimerPersecondCall.SetDeleteFlag(true);
        }
    }

    /// <summary>
    /// 加载游戏数据
    /// </summary>
    public void LoadGamePlayerData()
    {
        string TempKeyString = "";
        if (StateStorage.HasKey(string.Format(LoginRewardKey, PlayerData.PlayerID)))
        {
            // The stored value has the form "date at midnight|count", as written by
            // SaveLoginRewardData; a value not in exactly two parts is ignored.
            string[] TimeStrArr = StateStorage.LoadData<string>(string.Format(LoginRewardKey, PlayerData.PlayerID)).Split('|');
            if (TimeStrArr.Length == 2)
            {
                LoginRewardTime = System.DateTime.Parse(TimeStrArr[0]);
                // A count that fails to parse becomes 0, and IsLoginRewardUIActive then treats the
                // player as never rewarded.
                uint.TryParse(TimeStrArr[1], out LoginRewardCount);
            }
        }
        //转盘
        TurntableCountdown = 0;
        if (StateStorage.HasKey(string.Format("_TurntableCountdown{0}_", PlayerData.PlayerID)))
        {
            TurntableCountdown = StateStorage.LoadData<long>(string.Format("_TurntableCountdown{0}_", PlayerData.PlayerID));
        }
        System.DateTime TempDateTime = System.DateTime.Now;
        // On a first login the spins start full, one for each entry in TurntableIntervalDataList.
        if (!StateStorage.HasKey(string.Format("_TurntalbeTime{0}_", PlayerData.PlayerID)))
        {
            PlayerTurntableCount = GameConstant.GetInstance.TurntableIntervalDataList.Count;
        }
        else
        {
            System.DateTime TempTurntableDateTime = System.DateTime.Parse(StateStorage.LoadData<string>(string.Format("_TurntalbeTime{0}_", PlayerData.PlayerID)));
            // The stored time is midnight of the last login day, so any later calendar day passes;
            // for example, a stored midnight and a login at 08:00 the next day give 1.33 days.
            if ((TempDateTime - TempTurntableDateTime).TotalDays >= 1)
            {
                // A new day clears the countdown and refills the spins, and both setters persist
                // the values.
                PlayerTurntableCountdown = 0;
                PlayerTurntableCount = GameConstant.GetInstance.TurntableIntervalDataList.Count; ;
            }
            else
            {
                // On the same day the stored spin count is restored without the setter, so no
                // write-back happens.
                TurntableCount = StateStorage.LoadData<int>(string.Format("_Turntalbe{0}_", PlayerData.PlayerID));
            }
        }
        // Always rewritten with today's midnight, so the next comparison counts from the most
        // recent login day.
        StateStorage.SaveData<string>(string.Format("_TurntalbeTime{0}_", PlayerData.PlayerID),
            string.Format("{0}-{1}-{2} {3}:{4}:{5}", TempDateTime.Year, TempDateTime.Month, TempDateTime.Day, 0, 0, 0));

        if (TurntableCountdown > 0)
        {
            // Resumes the spin countdown from the saved seconds.
            RegisterTurntableTimer();
        }

        // Assigned to the field directly, so no mark event fires and nothing is saved here.
        TurntableCouponsCount = 0;
        if (StateStorage.HasKey(string.Format("_TurntableCouponsCount{0}_", PlayerData.PlayerID)))
        {
            TurntableCouponsCount = StateStorage.LoadData<int>(string.Format("_TurntableCouponsCount{0}_", PlayerData.PlayerID));
        }

        bool TempHasKeyBoolean = StateStorage.HasKey(string.Format("= AnswerCount {0} =", PlayerData.PlayerID));
        if (TempHasKeyBoolean)
        {
            AnswerCount = StateStorage.LoadData<int>(string.Format("= AnswerCount {0} =", PlayerData.PlayerID));
        }
        // A missing count, or one above the number of intervals, is reset to 0 through the setter,
        // which saves it; a count equal to the interval count is kept.
        if (!TempHasKeyBoolean || AnswerCount > GameConstant.GetInstance.AnswerIntervalDataList.Count)
        {
            PlayerAnswerCount = 0;
        }
        TempKeyString = string.Format("= AnswerResetTime {0} =", PlayerData.PlayerID);
        if (StateStorage.HasKey(TempKeyString))
        {
            System.DateTime TempCacheDateTime = System.DateTime.Parse(StateStorage.LoadData<string>(TempKeyString));
            // Same daily rule as the turntable: a stored midnight a day or more ago resets a
            // non-zero answer count.
            if ((System.DateTime.Now - TempCacheDateTime).TotalDays >= 1 && PlayerAnswerCount != 0)
            {
                PlayerAnswerCount = 0;
            }
        }
        StateStorage.SaveData<string>(TempKeyString,
            string.Format("{0}-{1}-{2} {3}:{4}:{5}", System.DateTime.Now.Year, System.DateTime.Now.Month, System.DateTime.Now.Day, 0, 0, 0));

        TempKeyString = string.Format("= AnswerTime {0} =", PlayerData.PlayerID);
        bool TempHasKeyResultBoolean = StateStorage.HasKey(TempKeyString);
        if (TempHasKeyResultBoolean)
        {
            AnswerTime = System.DateTime.Parse(StateStorage.LoadData<string>(TempKeyString));
        }
        else
        {
            // With no stored answer time, now is used, but 1029 then starts no timer.
            AnswerTime = System.DateTime.Now;
        }
        // A cooldown resumes only while intervals remain; for example, with interval[2] = 300 and
        // 120 s elapsed, CurAnswerTime becomes 180 and a timer is registered. If 300 s or more
        // have elapsed, no timer is registered.
        if (TempHasKeyResultBoolean && PlayerAnswerCount < GameConstant.GetInstance.AnswerIntervalDataList.Count)
        {
            double TempAnswerTimeNumber = (System.DateTime.Now - AnswerTime).TotalSeconds;
            if (TempAnswerTimeNumber > 0 && TempAnswerTimeNumber < GameConstant.GetInstance.AnswerIntervalDataList[PlayerAnswerCount])
            {
                CurAnswerTime = (int)(GameConstant.GetInstance.AnswerIntervalDataList[PlayerAnswerCount] - TempAnswerTimeNumber);
                RegisterAnswerTimer(CurAnswerTime);
            }
        }
        CurObstacleList.Clear();
        TempKeyString = string.Format("===Obstacle{0}==", PlayerData.PlayerID);
        if (StateStorage.HasKey(TempKeyString))
        {
            // Completed obstacle unlocks are replaced wholesale from storage.
            CurObstacleList = StateStorage.LoadData<List<int>>(TempKeyString);
        }

        //执行游戏时间刷新
        GameMain.SC(ExecuteGameTimeIEnumerator());

        CurObstacleUnLockDictionary.Clear();
        // Pending unlocks are stored as "id|seconds" strings, as written by SaveObstacleTimeData.
        TempKeyString = string.Format("===Obstacle==Time{0}==", PlayerData.PlayerID);
        if (StateStorage.HasKey(TempKeyString))
        {
            List<int> TempObstacleIDList = null;
            CGameDataMgr.Instance.BuildingDataMgr.GetObstacleList(out TempObstacleIDList);
            CObstacleDataMgr TempObstacleDataMgr = CGameDataMgr.Instance.ObstacleDataMgr;
            CObstacleTimeData TempData = null;
            int TempObstacleIDNumber = 0;
            string[] TempStrArr = null;

            List<string> TempObstacleTimeList = StateStorage.LoadData<List<string>>(TempKeyString);
            CObstacleData TempObstacleDataValue = null;
            foreach (string KeyStr in TempObstacleTimeList)
            {
                TempStrArr = KeyStr.Split('|');
                // An entry is kept only if its ID parses, is in the building data's obstacle list
                // and has obstacle configuration.
                if (TempStrArr.Length >= 2 && int.TryParse(TempStrArr[0], out TempObstacleIDNumber))
                {
                    if (TempObstacleIDList.Contains(TempObstacleIDNumber))
                    {
                        TempData = new CObstacleTimeData();
                        // An unparsable time stays 0, so the next pass drops it to −1 and
                        // completes the unlock.
                        int.TryParse(TempStrArr[1], out TempData.RemainingTime);
                        if (TempObstacleDataMgr.GetObstacleData(TempObstacleIDNumber, out TempObstacleDataValue))
                        {
                            CurObstacleUnLockDictionary.Add(TempObstacleIDNumber, TempData);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Each pass, once a second: every pending unlock loses one second and its listener is told the
    /// new value. Entries at or below zero are completed through AddObstacleData, and the remaining
    /// state is saved every second.
    /// </summary>
    private IEnumerator ExecuteGameTimeIEnumerator()
    {
        while (true)
        {
            yield return new WaitForSeconds(1);
            List<int> DeleteIDList = new List<int>();
            foreach (var KV in CurObstacleUnLockDictionary)
            {
                KV.Value.RemainingTime--;
                if (KV.Value.RemainingTimeAction != null)
                {
                    KV.Value.RemainingTimeAction(KV.Value.RemainingTime);
                }

                if (KV.Value.RemainingTime <= 0)
                {
                    // Removal waits until after the foreach, because changing a Dictionary while
                    // enumerating it throws.
                    DeleteIDList.Add(KV.Key);
                    AddObstacleData(KV.Key);
                }
            }
            if (DeleteIDList.Count > 0)
            {
                foreach (int KeyObstacleID in DeleteIDList)
                {
                    CurObstacleUnLockDictionary.Remove(KeyObstacleID);
                }
            }
            SaveObstacleTimeData();
        }
    }

    /// <summary>
    /// 注册转盘计时器
    /// </summary>
    public void RegisterTurntableTimer()
    {
        // The current TurntableCountdown is the duration, and each tick goes to
        // TurntableCountdownCallBack.
        CTimerManager.Instance.RegisterTimer(new CTimerPersecondCall(TurntableCountdown, TurntableCountdownCallBack));
    }

    /// <summary>
    /// 注册回答计时器
    /// </summary>
    public void RegisterAnswerTimer(float AnswerTime)
    {
        // The parameter hides the AnswerTime field; the value passed is the cooldown length in
        // seconds.
        CTimerManager.Instance.RegisterTimer(new CTimerPersecondCall(AnswerTime, AnswerTimeCallBack));
    }

    //转盘倒计时回调
    private void TurntableCountdownCallBack(params object[] args)
    {
        float TempCalculagraphNumber = (float)args[0];
        // Rounded up, so 0.2 s remaining shows and persists as 1; the setter saves on every tick.
        PlayerTurntableCountdown = Mathf.CeilToInt(TempCalculagraphNumber);
        if (CurTurntableCountdownAction != null)
        {
            CurTurntableCountdownAction(PlayerTurntableCountdown);
        }
    }

    //回答倒计时回调
    private void AnswerTimeCallBack(params object[] args)
    {
        float TempCalculagraphNumber = (float)args[0];
        // Not persisted, because LoadGamePlayerData recomputes it from the stored answer time.
        CurAnswerTime = Mathf.CeilToInt(TempCalculagraphNumber);
        if (CurAnswerTimeAction != null)
        {
            CurAnswerTimeAction(CurAnswerTime);
        }
    }

    /// <summary>
    /// 是否激活登录奖励界面
    /// </summary>
    /// <returns></returns>
    public bool IsLoginRewardUIActive()
    {
        // A player never rewarded is always offered one. Otherwise a whole day must have passed
        // since the stored midnight: 00:05 the next day gives Days = 1, and 23:59 the same day
        // gives 0.
        if (LoginRewardCount > 0)
        {
            return (System.DateTime.Now - LoginRewardTime).Days > 0;
        }
        return true;
    }

    /// <summary>
    /// 保存登录奖励数据
    /// </summary>
    public void SaveLoginRewardData()
    {
        System.DateTime TempDateTime = System.DateTime.Now;
        // Only the date part is kept, matching the midnight string saved below.
        LoginRewardTime = TempDateTime.Date;
        ++LoginRewardCount;
        StateStorage.SaveData<string>(string.Format(LoginRewardKey, PlayerData.PlayerID),
                string.Format("{0}-{1}-{2} {3}:{4}:{5}|{6}", TempDateTime.Year, TempDateTime.Month, TempDateTime.Day,
                0, 0, 0, LoginRewardCount));
    }

    /// <summary>
    /// 保存障碍物数据数据
    /// </summary>
    /// <param name="ObstacleID"></param>
    public void AddObstacleData(int ObstacleID)
    {
        // Duplicates are ignored, so the map removal and the save happen once for each obstacle.
        if (CurObstacleList.Contains(ObstacleID))
        {
            return;
        }
        CurObstacleList.Add(ObstacleID);
        CGameMapManager.GetInstance().DestroyObstacle(ObstacleID);
        // This key uses CGameController's player ID while the load reads PlayerData.PlayerID, so
        // the two must agree.
        StateStorage.SaveData<List<int>>(string.Format("===Obstacle{0}==", CGameController.GetInstance().GetPlayerID()), CurObstacleList);
    }

    /// <summary>
    /// 添加障碍物解锁时间数据
    /// </summary>
    /// <param name="ObstacleID"></param>
    /// <param name="Time"></param>
    public void AddObstacleTimeData(int ObstacleID, int Time)
    {
        // An existing countdown is kept as it is, not restarted.
        if (CurObstacleUnLockDictionary.ContainsKey(ObstacleID))
        {
            return;
        }
        CObstacleTimeData TempData = new CObstacleTimeData();
        TempData.RemainingTime = Time;
        CurObstacleUnLockDictionary.Add(ObstacleID, TempData);
        CPlayerTopUI TempPlayerTopUI = CGameUIManager.GetInstance().GetGameUIObject(GameUIEnum.PlayerTopUI) as CPlayerTopUI;
        TempPlayerTopUI.AddObstacleUI(ObstacleID, TempData.RemainingTime);
        // Saved immediately, so a newly started unlock survives a restart before the next
        // one-second pass.
        SaveObstacleTimeData();
    }

    public void SaveObstacleTimeData()
    {
        // The list is rebuilt from the dictionary on every call, so a finished unlock disappears
        // from storage once it is removed.
        string SaveKey = string.Format("===Obstacle==Time{0}==", PlayerData.PlayerID);
        List<string> SaveList = new List<string>();
        foreach (var KV in CurObstacleUnLockDictionary)
        {
            SaveList.Add(string.Format("{0}|{1}", KV.Key, KV.Value.RemainingTime));
        }
        StateStorage.SaveData<List<string>>(SaveKey, SaveList);
    }

    public bool GetObstacleTimeData(int ObstacleID, out CObstacleTimeData OutObstacleTimeData)
    {
        OutObstacleTimeData = null;
        if (CurObstacleUnLockDictionary.ContainsKey(ObstacleID))
        {
            // Returns the live object, so changes made by the caller affect the running countdown.
            OutObstacleTimeData = CurObstacleUnLockDictionary[ObstacleID];
        }
        return OutObstacleTimeData != null;
    }

    /// <summary>
    /// 获取是否拥有此障碍物解锁数据
    /// </summary>
    /// <param name="ObstacleID"></param>
    /// <returns></returns>
    public bool IsBuildingObstacleState(int ObstacleID)
    {
        // True only once an unlock has finished, not while its countdown is still pending.
        return CurObstacleList.Contains(ObstacleID);
    }

    public void RefreshObstacleTimeUI()
    {
        // Sends every pending unlock with its current remaining seconds to the top UI, which must
        // exist.
        CPlayerTopUI TempPlayerTopUI = CGameUIManager.GetInstance().GetGameUIObject(GameUIEnum.PlayerTopUI) as CPlayerTopUI;
        foreach (var KV in CurObstacleUnLockDictionary)
        {
            TempPlayerTopUI.AddObstacleUI(KV.Key, KV.Value.RemainingTime);
        }
    }
}
