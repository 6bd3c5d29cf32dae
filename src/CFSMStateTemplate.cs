/*
 * Base for states that need a reference to their owning object, such as a CPlayerBase.
 */
using UnityEngine;
using XLua;

[Hotfix(HotfixFlag.Stateless)]
public class CFSMStateTemplate<T> : CFSMState
{
    public T OwnerPlayer;

    public CFSMStateTemplate(PlayerState_Enum State, T Player) : base(State)
    {
        this.OwnerPlayer = Player;
    }
}
