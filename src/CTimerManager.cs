/*
 * Steps every registered timer once a second (with the time gathered over the frames), and drops those that have ended or are flagged for
 * deletion. Timers may register, flag or clear others from inside their callbacks.
 */
using System.Collections.Generic;

public class CTimerManager
{
    public static readonly CTimerManager Instance = new CTimerManager();

    private readonly List<SingleTimeBase> TimerList = new List<SingleTimeBase>();

    /// <summary>
    /// Clears the timer's delete flag and adds it, once: a timer already registered is not added twice.
    /// </summary>
    public void RegisterTimer(SingleTimeBase Timer)
    {
        Timer.SetDeleteFlag(false);
        if (!TimerList.Contains(Timer))
        {
            TimerList.Add(Timer);
        }
    }

    /// <summary>
    /// Time gathered since the last step: the timers step once a second, so a CTimerPersecondCall calls back once a second.
    /// </summary>
    private float Elapsed;

    public void Update(float timedelta)
    {
        Elapsed += timedelta;
        if (Elapsed < 1f)
        {
            return;
        }
        timedelta = Elapsed;
        Elapsed = 0;
        // Timers registered during this pass first step at the next step; those removed by Clear are skipped.
        SingleTimeBase[] CurTimers = TimerList.ToArray();
        foreach (SingleTimeBase Timer in CurTimers)
        {
            if (TimerList.Contains(Timer) && Timer.UpdateTimer(timedelta))
            {
                TimerList.Remove(Timer);
            }
        }
    }

    public void Clear()
    {
        TimerList.Clear();
    }
}
