/*
 * Gives hotfixable objects a virtual per-frame tick that returns true by default.
 */
using UnityEngine;
using XLua;

[Hotfix]
public class CBaseObject
{
	public CBaseObject()
	{
	}

    public virtual bool ProcessTick(float timedelta)
    {
        return true;
    }

}
