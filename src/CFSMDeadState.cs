/*
 * Dead state for a CPlayerBase owner in the state machine. Its enter, stay and exit hooks all
 * forward to the base class, which does nothing, and it also declares an IEnumerator field.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using XLua;

/// <summary>
/// 这个类是用于PlayerController状态的信息
/// </summary>
[Hotfix(HotfixFlag.Stateless)]
public class CFSMDeadState : CFSMStateTemplate<CPlayerBase>
{
    private IEnumerator DelayDestroyEnumerator;

    public CFSMDeadState(PlayerState_Enum State, CPlayerBase Player) : base(State, Player)
    {

    }

    public override void OnStateEnter(params object[] args)
    {
        base.OnStateEnter(args);
    }

    public override void OnStateStay()
    {
        base.OnStateStay();
    }

    public override void OnStateExit()
    {
        base.OnStateExit();
    }
}
