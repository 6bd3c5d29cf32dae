/// <summary>
/// Interactive event kinds with explicit numbers 1, 3 and 4, visible to Lua.
/// </summary>
[XLua.LuaCallCSharp(XLua.GenFlag.No)]
public enum InteractiveEventType_Enum
{
    IncomeEventType = 1,
    ActionEventType = 3,
    ShowerEventType = 4,
}
