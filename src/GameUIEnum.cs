/// <summary>
/// Each game screen has one identifier, numbered implicitly from zero and visible to Lua.
/// </summary>
[XLua.LuaCallCSharp(XLua.GenFlag.No)]
public enum GameUIEnum
{
    MainUI = 0,
    BuildingUI,
    BuildConfirmUI,
    OffLineRevenueUI,
    TaskUI,
    DoubleIncomeUI,
    SettingUI,
    PlayerTopUI,
    EventUI,
    GuideUI,
    CardUI,
    ShopUI,
    FireRaidUI,
    RaidOperationUI,
    InformationUI,
    MedalUI,
    LoginRewardUI,
    SceneUpgradeUI,
    TurntableUI,
    FastChargeUI,
    AnswerUI,
    ObstacleUI,
    /// <summary>
    /// Sentinel after the last screen; its value, 22, equals the number of screens.
    /// </summary>
    GameUI_Max_Enum,
}
