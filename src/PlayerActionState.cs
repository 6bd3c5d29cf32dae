/// <summary>
/// Duty states for a firefighter, visible to Lua: idle, joystick-driven, then one-click dispatch
/// from start through truck trip to end.
/// </summary>
[XLua.LuaCallCSharp(XLua.GenFlag.No)]
public enum PlayerActionState
{
    Casual,//闲逛中或在家里。
    Busy,//摇杆控制中。

    StartAttendance,//一键出勤。

    GetEquipment,//拿装备状态中

    ReadyForAttendance,//准备出勤。

    FireTruckSetOff,//消防车去灭火。

    EndOfFireTruck,//消防车结束。

    ReturnEquipment,//归还装备状态中

    EndOfAttendance,//一键出勤结束。

    FrontOfFireTruck,//消防车前。

    AlarmToDanger,//警报赶往现场。
}
