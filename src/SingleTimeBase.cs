/*
 * A countdown that CTimerManager steps once a second: once its time has run out it calls back with
 * the arguments it was given and ends. CTimerPersecondCall and CTimerCirculateCall (TimeManager.cs)
 * build on it. A timer flagged for deletion ends at its next step without calling back.
 */
public class SingleTimeBase
{
    public delegate void TimeCallBack(params object[] args);

    /// <summary>
    /// Set by SetDeleteFlag; the manager drops the timer at its next step. Registering it again
    /// clears the flag.
    /// </summary>
    public bool bFlagDelete { get; private set; }

    /// <summary>
    /// Time left, in seconds.
    /// </summary>
    protected float TimeCount;

    protected TimeCallBack CallBack;

    private readonly object[] CallBackArgs;

    public SingleTimeBase(float t, TimeCallBack callb, object[] args = null)
    {
        TimeCount = t;
        CallBack = callb;
        CallBackArgs = args ?? new object[0];
    }

    public void SetDeleteFlag(bool bDelete)
    {
        bFlagDelete = bDelete;
    }

    /// <summary>
    /// Steps the countdown by timedelta; true when the timer has ended and is to be dropped.
    /// </summary>
    public virtual bool UpdateTimer(float timedelta)
    {
        if (bFlagDelete)
        {
            return true;
        }
        TimeCount -= timedelta;
        if (TimeCount <= 0)
        {
            CallBack(CallBackArgs);
            return true;
        }
        return false;
    }
}
