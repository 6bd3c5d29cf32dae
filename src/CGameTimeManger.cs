/*
 * Runs a singleton in-game clock that moves one game minute forward each time CurTimeInterval real
 * seconds have passed. InitGameTime must run before Update does anything: it sets the interval,
 * adds the offline time to the current hour and minute, and sets the daylight value. Each minute
 * raises CurLightTime, which is the time of day in hours. One light callback gets that value about
 * every ten game minutes. One income callback fires on every game hour, and the time event's
 * listeners get the new time each minute. The time is kept as hour*100+minute through StateStorage.
 */
using System;
using UnityEngine;
using XLua;
using UnityEngine.Events;

/// <summary> 游戏时间管理 </summary>
[Hotfix]
public class CGameTimeManger
{
    #region 成员变量
    private bool bStartUpdateState;
    private int CurHour;
    private int CurMinute;
    private double CurGameStartTime;
    private float CurTimeInterval;
    /// <summary>
    /// One game minute as a fraction of an hour (1/60), so CurLightTime equals the time of day in
    /// hours. For example, 8:30 gives 510 * 1/60 = 8.5.
    /// </summary>
    private float CurLightTimeInterval = 60.0f / 3600.0f;
    private float CurLightTime;
    /// <summary>
    /// Fires the light callback on the first tick whose minute reaches CurLightUpdateCount*10. It
    /// is set past the start minute by InitGameTime and reset to 1 on each new hour.
    /// </summary>
    private int CurLightUpdateCount;
    private UnityAction<float> CurLightUpdateAction;
    private UnityAction CurFixedIncomeUpdateAction;
    #endregion

    #region 单列变量
    private static readonly CGameTimeManger gameTimeManger = new CGameTimeManger();

    public static CGameTimeManger GameTimeManger
    {
        get { return gameTimeManger; }
    }
    #endregion

    #region Action接口
    public UnityAction FixedIncomeUpdateAction { set => CurFixedIncomeUpdateAction = value; }
    #endregion

    #region Event
    private MyGameTimeEvent GameTimeUpdateEvent = new MyGameTimeEvent();
    #endregion
    #region 成员函数
    private CGameTimeManger()
    {
        CurHour = 8;
        CurMinute = 0;
        bStartUpdateState = false;
        CurGameStartTime = 0;
    }

    /// <summary> 初始化游戏时间 </summary>
    public void InitGameTime(UInt64 OfflineTime)
    {
        bStartUpdateState = true;
        CurTimeInterval = GameConstant.GetInstance.TimeInterval;
        // Offsets from whatever CurHour and CurMinute hold now, so a LoadGameTime called earlier
        // makes the offline time count from the saved time.
        ConvertSecondsToLocalGameTime(OfflineTime, out CurHour, out CurMinute);
        CurGameStartTime = Time.realtimeSinceStartup;
        CurLightTime = (CurHour * 60 + CurMinute) *CurLightTimeInterval;
        CurLightUpdateCount = CurMinute / 10 + 1;
    }

    /// <summary> 秒转换为游戏本地区域时间 </summary>
    public void ConvertSecondsToLocalGameTime(UInt64 Seconds, out int Hour, out int Minute)
    {
        // Seconds are turned into game minutes and added to the current time. For example, 8:50
        // plus 20 minutes gives hour (8 + 70/60) % 24 = 9 and minute 70 % 60 = 10.
        UInt64 Minutes = (UInt64)(Seconds / CurTimeInterval);
        Hour   = (int)(CurHour + (Int64)(((UInt64)CurMinute + Minutes) / 60)) % 24;
        Minute = (int)(CurMinute +(Int64)Minutes) % 60;
    }

    /// <summary> 秒转游戏时间 </summary>
    public void ConvertSecondsToGameTime(UInt64 Seconds, out int Hour, out int Minute)
    {
        // Uses the seconds alone as a duration. With a 1-second interval, 3700 seconds gives 3700
        // minutes, which is 61 % 24 = 13 hours and 40 minutes.
        UInt64 Minutes = (UInt64)(Seconds / CurTimeInterval);
        Hour   = (int)(Minutes / 60) % 24;
        Minute = (int)Minutes % 60;
    }

    /// <summary> 游戏区域时间转秒 </summary>
    public void ConvertGameTimeToSeconds(int Hour, int Minute, out float Seconds)
    {
        Seconds = (Hour * 60 + Minute) * CurTimeInterval;
    }

    //注册全局事件
    public void AddListenerUpdateTimeEvent(UnityAction<int, int> TimeEvent)
    {
        GameTimeUpdateEvent.AddListener(TimeEvent);
        // Invokes the whole event, so every registered listener, not only the new one, receives
        // the current time right away.
        GameTimeUpdateEvent.Invoke(CurHour, CurMinute);
    }

    //消除全局事件
    public void RemoveListenerUpdateTimeEvent(UnityAction<int, int> TimeEvent)
    {
        GameTimeUpdateEvent.RemoveListener(TimeEvent);
    }

    public void Update()
    {
        if (!bStartUpdateState) return;

        // Nothing happens until one full interval of real time has passed since the last game
        // minute.
        if (Time.realtimeSinceStartup - CurGameStartTime< CurTimeInterval) return;

        // Timing restarts from this tick, so each call moves the clock forward by at most one
        // minute.
        CurGameStartTime = Time.realtimeSinceStartup;

        ++CurMinute;

        CurLightTime += CurLightTimeInterval;
        
        if (CurLightUpdateAction != null && CurMinute >= CurLightUpdateCount * 10)
        {
            CurLightUpdateAction(CurLightTime);
            ++CurLightUpdateCount;
        }

        if (CurMinute >= 60)
        {
            CurMinute = 0;
            ++CurHour;
            if (CurHour >= 24)
            {
                CurHour = 0;
                // At midnight the daylight value goes back to 0 to match hour 0.
                CurLightTime = 0;
            }
            CurLightUpdateCount = 1;

            if (CurFixedIncomeUpdateAction != null)
                CurFixedIncomeUpdateAction();
        }

        GameTimeUpdateEvent.Invoke(CurHour, CurMinute);

    }

    /// <summary> 光照强度反馈 </summary>
    public void RegisteredUpdateLightAction(UnityAction<float> LightAction)
    {
        // Only one light callback is kept. Registering a new one replaces the old one and sends it
        // the current daylight value at once.
        CurLightUpdateAction = LightAction;

        if (CurLightUpdateAction != null) CurLightUpdateAction(CurLightTime);
    }

    /// <summary> 存储游戏时间 </summary>
    public void SaveGameTime()
    {
        // Packs the time as hour*100+minute. For example, 14:05 is stored as 1405.
        StateStorage.SaveData<int>("_GameTime_", CurHour * 100 + CurMinute);
    }

    /// <summary> 读取游戏时间 </summary>
    public void LoadGameTime()
    {
        if (!StateStorage.HasKey("_GameTime_"))
            return;

        int HourAndMinuteLocal = StateStorage.LoadData<int>("_GameTime_");
        // Unpacks 1405 back into 14 and 5.
        CurHour = HourAndMinuteLocal / 100;
        CurMinute = HourAndMinuteLocal % 100;
    }
    /// <summary> 摧毁游戏时间管理器 </summary>
    public void DestroyGameTimeManager()
    {
        // Saves before the callbacks are dropped, so the time at shutdown is kept for the next
        // LoadGameTime.
        SaveGameTime();

        CurLightUpdateAction = null;
        CurFixedIncomeUpdateAction = null;
    }
    #endregion
}
