/// <summary>
/// Each value names one UI input callback, and Lua can use these names through XLua's
/// LuaCallCSharp. The first seventeen entries follow Unity's EventTriggerType in the same order, so
/// they share its numbers. Press, at 17, has no counterpart there. Values are implicit, so
/// inserting an entry renumbers every later one.
/// </summary>
[XLua.LuaCallCSharp(XLua.GenFlag.No)]
public enum GameEventTriggerType
{
    // 获得焦点时/指针选中（鼠标进入UI区域/手指按下时（确认是某个UI区域））
    PointerEnter,

    // 失去焦点时/指针取消选中（UI区域中鼠标移开/正在选中某个区域的手指离开屏幕时）
    PointerExit,

    // 指针按下（鼠标左键/手指接触屏幕时）
    PointerDown,

    // 指针抬起（鼠标左键/手指离开屏幕时）
    PointerUp,

    // 单击（鼠标左键/短时触屏）
    PointerClick,

    // 拖动（鼠标左键/手指拖住某块UI滑动时）
    Drag,

    // 放置（鼠标左键/手指结束拖动时）
    Drop,

    // 滚动（鼠标中键/滑轮滚动时）
    Scroll,

    // 更新被选中（仅选中时）
    UpdateSelected,

    // 选中
    Select,

    // 取消选中
    Deselect,

    // 模拟移动（摇杆（普通按键也可以））
    Move,

    // 初始化潜在拖动
    InitializePotentialDrag,

    // 开始拖动
    BeginDrag,

    // 结束拖动
    EndDrag,

    // 提交（enter按下时）
    Submit,

    // 取消（esc按下时）
    Cancel,

    // 持续按键中
    Press,
}
