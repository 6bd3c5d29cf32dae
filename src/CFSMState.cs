/*
 * Base of every machine state. It stores the enum key that CFSMStateMachine uses to register and
 * compare states, and provides empty hooks plus a leave condition that allows switching by
 * default.
 */
using UnityEngine;
using XLua;

/// <summary>
/// 这个类是用于状态类的基类
/// </summary>
[Hotfix(HotfixFlag.Stateless)]
public class CFSMState
{
    public PlayerState_Enum CurrentPlayerState = PlayerState_Enum.PlayerState_Count;

    public CFSMState(PlayerState_Enum State)
    {
        CurrentPlayerState = State;
    }

    public virtual bool TranslateStateCondition()
    {
        return true;
    }

    public virtual void OnStateEnter(params object[] args)
    {

    }

    public virtual void OnStateStay()
    {

    }

    public virtual void OnStateExit()
    {

    }
}
