/// <summary>
/// The states a character's state machine can hold, one per CFSM*State class; PlayerState_Count
/// marks a state that has not been given one.
/// </summary>
public enum PlayerState_Enum
{
    PlayerState_Idle,
    PlayerState_Move,
    PlayerState_Skill,
    PlayerState_Hit,
    PlayerState_Anger,
    PlayerState_Dead,
    PlayerState_Count,
}
