/*
 * Pairs an asset bundle name with an unsigned version number.
 */
using System;
using XLua;

[Hotfix(HotfixFlag.Stateless)]
public class LocalABVersion
{
    public string abname;
    public UInt32 version;

    public LocalABVersion(string abnameIn, UInt32 intVersionIn)
    {
        abname = abnameIn;
        version = intVersionIn;
    }
}
