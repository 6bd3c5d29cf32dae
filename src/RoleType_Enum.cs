/// <summary>
/// The kinds of character the player manager spawns: firemen, who answer calls, and workers, who
/// stay at their furniture.
/// </summary>
public enum RoleType_Enum
{
    FiremanType,
    WorkerType,
}
