/// <summary>
/// What a task counts, as numbered in column 2 of TaskCsv.txt: furniture upgrades, unlocked
/// buildings of a type, fire truck call-outs, or reaching a map level.
/// </summary>
public enum TaskType_Enum
{
    ObjectUpgrade = 1,
    UnlockBuildings = 2,
    AttendanceCount = 3,
    UnlockMap = 4,
}
