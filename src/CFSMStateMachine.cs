/*
 * Finite state machine that stores states by their enum key, keeps one current state and the last
 * one left, and runs the current state's stay hook on each Update call. Switching first asks the
 * current state whether it may be left, then calls its exit hook, then enters the target with the
 * given arguments.
 */
using System.Collections.Generic;
using UnityEngine;
using XLua;

/// <summary>
/// 这个类是用于角色动画状态的类
/// </summary>
[Hotfix(HotfixFlag.Stateless)]
public class CFSMStateMachine
{
    private CFSMState LastState;

    private CFSMState CurrentState;

    private Dictionary<PlayerState_Enum, CFSMState> PlayerStateDictionary = new Dictionary<PlayerState_Enum, CFSMState>();

    public CFSMStateMachine(CFSMState State)
    {
        // The start state is registered and entered immediately with no arguments.
        this.LastState = null;
        this.CurrentState = State;
        AddState(State);
        CurrentState.OnStateEnter();
    }

    /// <summary>
    /// 添加状态
    /// </summary>
    /// <param name="State"></param>
    public void AddState(CFSMState State)
    {
        // A second state with the same key is ignored, so the first registration wins.
        if (!PlayerStateDictionary.ContainsKey(State.CurrentPlayerState))
        {
            PlayerStateDictionary.Add(State.CurrentPlayerState, State);
        }
    }

    /// <summary>
    /// 切换状态
    /// </summary>
    /// <param name="State"></param>
    public bool TranslateState(PlayerState_Enum State, params object[] args)
    {
        // Switching to the state already active returns false and calls no hooks.
        if (CurrentState.CurrentPlayerState == State)
        {
            return false;
        }

        // Fails when the target was never added or the current state refuses to be left. Otherwise
        // the old state's exit runs before the new state's enter.
        if (PlayerStateDictionary.ContainsKey(State)
            && CurrentState.TranslateStateCondition())
        {
            LastState = CurrentState;
            LastState.OnStateExit();
            CurrentState = PlayerStateDictionary[State];
            CurrentState.OnStateEnter(args);

            return true;
        }

        return false;
    }

    /// <summary>
    /// 状态节点
    /// </summary>
    public void Update()
    {
        if (CurrentState != null)
        {
            CurrentState.OnStateStay();
        }
    }

    /// <summary>
    /// 获取角色的动画状态
    /// </summary>
    /// <param name="State"></param>
    /// <returns></returns>
    public bool IsPlayerState(PlayerState_Enum State)
    {
        if (this.CurrentState == null)
        {
            return false;
        }

        return this.CurrentState.CurrentPlayerState == State;
    }
}
