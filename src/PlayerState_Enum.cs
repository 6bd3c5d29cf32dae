/// <summary>
/// The states the game puts a character's state machine in; PlayerState_Count
/// marks a state that has not been given one.
/// </summary>
public enum PlayerState_Enum
{
    PlayerState_Idle,
    PlayerState_Move,
    PlayerState_Skill,
    PlayerState_Dead,
    PlayerState_Count,
}
