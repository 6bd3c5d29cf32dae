/// <summary>
/// Icon display modes, numbered from zero and visible to Lua: time, icon and talk.
/// </summary>
[XLua.LuaCallCSharp(XLua.GenFlag.No)]
public enum PlayerIconType
{
    TimeType = 0,
    IconType,
    TalkType,
}
