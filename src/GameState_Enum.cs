/// <summary>
/// Top-level game phases, GameState_Luancher then login then play, visible to Lua.
/// </summary>
[XLua.LuaCallCSharp(XLua.GenFlag.No)]
public enum GameState_Enum
{
    GameState_Luancher,
    GameState_Login,
    GameState_Game
}
