/*
 * Keeps designer-tunable numbers as public serialized fields on one scene component. Unity loads
 * Inspector values over the field initializers. Awake stores the component in a static field, and
 * GetInstance hands that field back to other scripts, so they must not read settings before this
 * Awake has run.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 游戏参数
/// </summary>
[XLua.Hotfix(XLua.HotfixFlag.Stateless)]
public class GameConstant : MonoBehaviour
{    
    #region 相机缩放

    /// <summary>
    /// Static reference shared by every reader; if several of these components wake, the last Awake
    /// overwrites it.
    /// </summary>
    static GameConstant Instance;
    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Expression-bodied, so each read returns whatever Instance holds at that moment, which is
    /// null before Awake.
    /// </summary>
    public static GameConstant GetInstance => Instance;

    #endregion


    /// <summary>
    /// 游戏时间间隔
    /// </summary>
    [Header("游戏时间间隔")]
    public float TimeInterval = 1;

    #region 相机属性
    [Header("相机Fov最小值")]
    public float FovMinValue = 30;

    [Header("相机Fov最大值")]
    public float FovMaxValue = 60;

    [Header("相机Fvo移动速度")]
    public float FovSpeed = 10;

    [Header("点击界面相机Fvo移动速度")]
    public float FovTime = 0.1f;

    [Header("相机偏移值")]
    public Vector3 CameraOffset = Vector3.zero;

    #endregion

    #region 收益监控
    [Header("双倍收益时间(单位分钟)")]
    public int IncomeTime = 15;

    /// <summary>
    /// With the default 15-minute grant, this 240-minute cap holds sixteen stacked grants.
    /// </summary>
    [Header("双倍收益最大累加时间(单位分钟)")]
    public int IncomeMaxTime = 4 * 60;

    [Header("钻石收益")]
    public int DiamondIncome = 40;

    [Header("观看广告的累计最大次数")]
    public int WatchAdMaxCount = 5;
    #endregion

    #region 对话系统

    [Header("角色说话时间间隔(s)")]
    public float TalkTimeInterval = 10;


    /// <summary>
    /// TalkMinID and TalkMaxID bound a range of talk content IDs; the defaults span 2100 to 2104,
    /// which is five IDs if both ends are included.
    /// </summary>
    [Header("角色说话内容")]
    public int TalkMinID = 2100;
    [Header("角色说话内容")]
    public int TalkMaxID = 2104;


    [Header("角色说话内容显示时间(s)")]
    public float TalkShowTime = 2f;

    #endregion

    [Header("双倍离线时间功能--游戏时间加速功能")]
    public bool DoubleIncomeState;

    #region 随机事件
    [Header("随机事件弹出时间间隔(s)")]
    public int EventInterval = 30;

    [Header("双倍事件弹出时间间隔(s)")]
    public int DoubleEventInterval = 10;

    #endregion

    #region 宝箱命中器
    [Header("免费宝箱时间间隔(s)")]
    public int FreeBoxInterval = 10;
    #endregion

    #region 时间管理器

    /// <summary>
    /// At the defaults, 120 / 10 gives at most twelve offline intervals.
    /// </summary>
    [Header("最大离线收益时间(m)")]
    public int OfflineMaxTime = 120;

    /// <summary>
    /// 离线收益时间间隔
    /// </summary>
    [Header("离线收益时间间隔(m)")]
    public int OfflineInterval = 10;

    /// <summary>
    /// 离线收益倍率
    /// </summary>
    [Header("离线收益倍率")]
    public float OfflineMultiple = 1;

    #endregion

    #region 勋章系统
    /// <summary>
    /// 勋章数量收益比例
    /// </summary>
    [Header("勋章数量收益比例")]
    public float MedalCountIncomeRatio = 0.01f;
    #endregion

    #region 卡牌系统
    /// <summary>
    /// The byte type limits this count to 0 through 255.
    /// </summary>
    [Header("卡牌每日初始出战次数")]
    public byte CardFightInitTimes = 5;
    #endregion
    #region 火警管理器
    [Header("最大副本等级")]
    public int FireRaidMaxLevel = 9;
    #endregion

    #region 数字解析器

    [Header("科学显示标记")]
    public int DefaultMaxVlaue = 100000;
    #endregion

    #region 能量管理系统

    /// <summary>
    /// At the defaults, energy drops by 1 each second and rises by 0.1 every 0.5 s, which is 0.2
    /// per second. A full 30 drains in 30 s and refills from empty in 150 s.
    /// </summary>
    [Header("最大能量")]
    public float MaxEnergy = 30;

    [Header("每次减少的能量")]
    public float EnergyDropValue = 1;

    [Header("每次减少的能量的时间(s)")]
    public float EnergyDropValueTime = 1;

    [Header("每次增加的能量")]
    public float EnergyAddValue = 0.1f;


    [Header("每次增加的能量的时间(s)")]
    public float EnergyAddValueTime = 0.5f;
    #endregion

    #region 消防车系统

    [Header("消防车热线任务百分比")]
    public float FireTruckPercentage = 0.5f;

    #endregion

    #region 能量弹窗
    [Header("转盘道具开启数量")]
    public int TurntableItems = 4;
    #endregion

    #region 障碍物
    [Header("障碍物--观看广告减少时间(m)")]
    public int ObstacleDropTime = 30;
    #endregion

    #region 消防车出勤

    [Header("消防车出勤有几率奖励的钻石数量")]
    public int FireTruckRewardDiamond = 5;
    #endregion

    #region 免费转盘参数
    /// <summary>
    /// Starts empty, so readers see entries only when they are set in the Inspector; the same holds
    /// for the other lists.
    /// </summary>
    [Header("免费转盘时间间隔(s)")]
    public List<int> TurntableIntervalDataList = new List<int>();
    #endregion
    #region 答题系统

    [Header("答题重置时间间隔(s)")]
    public List<int> AnswerIntervalDataList = new List<int>();
    #endregion

    #region 贴纸公告板

    [Header("常用颜色队列")]
    public List<ColorData> ColorDataList = new List<ColorData>();

    /// <summary>
    /// Serializable lets Unity show and save these struct entries inside the list fields.
    /// </summary>
    [System.Serializable]
    public struct ColorData
    {
        public Color color;
        public string description;
    }

    [Header("表情数据队列")]
    public List<EmojiDataData> EmojiDataList = new List<EmojiDataData>();

    [System.Serializable]
    public struct EmojiDataData
    {
        public int Type;
        public string IconName;
    }
    #endregion
}
