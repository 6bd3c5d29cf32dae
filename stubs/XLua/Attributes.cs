// Stand-in for XLua's code-generation attributes: markers only, nothing reads them here.
using System;

namespace XLua
{
    public enum HotfixFlag
    {
        Stateless,
    }

    public enum GenFlag
    {
        No,
    }

    public class HotfixAttribute : Attribute
    {
        public HotfixAttribute(HotfixFlag flag = HotfixFlag.Stateless)
        {
        }
    }

    public class LuaCallCSharpAttribute : Attribute
    {
        public LuaCallCSharpAttribute(GenFlag flag = GenFlag.No)
        {
        }
    }
}
