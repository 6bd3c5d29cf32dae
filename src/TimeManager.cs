/*
 * Countdown timers stepped by UpdateTimer with the elapsed time: one reports the remaining time
 * every tick until it runs out, and the other fires each time its interval elapses and then
 * restarts.
 */
using UnityEngine;


public class CTimerPersecondCall : SingleTimeBase {
    public CTimerPersecondCall( float t , SingleTimeBase.TimeCallBack callb ) : base( t , callb ) {

    }

    public override bool UpdateTimer( float timedelta ) {
        if (bFlagDelete) {
            return true;
        }

        //时间  
        TimeCount -= timedelta;

        CallBack( TimeCount );



        if (TimeCount <= 0) {
            return true;
        }

        return false;
    }
}
public class CTimerCirculateCall : SingleTimeBase {
    private float circulatetime;//循环时间  
    public CTimerCirculateCall( float t , SingleTimeBase.TimeCallBack callb ) : base( t , callb ) {
        circulatetime = t;
    }
    public override bool UpdateTimer( float timedelta ) {
        if (bFlagDelete) {
            return true;
        }

        //时间  
        TimeCount -= timedelta;

        if (TimeCount <= 0) {//时间到  
            CallBack( TimeCount );
            // Any overshoot is dropped: with an interval of 1 and ticks of 0.3, it fires at -0.2
            // and restarts at 1.
            TimeCount = circulatetime;
        }

        return false;
    }
}
