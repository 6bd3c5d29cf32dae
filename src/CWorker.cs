/*
 * Worker character that reuses CPlayerBase creation and teardown. The one difference is that,
 * after the base has created it, its NavMeshAgent is turned off when one exists.
 */
using UnityEngine;
using XLua;

/// <summary>
/// 工人类
/// </summary>
[Hotfix(HotfixFlag.Stateless)]
public class CWorker : CPlayerBase
{
    /// <summary>
    /// 创建工人对象
    /// </summary>
    public CWorker(CPlayerData playerData) : base(playerData)
    {

    }

    /// <summary>
    /// 创建玩家对象
    /// </summary>
    public override void CreatePlayer(Transform SpawnPointTransform,int BuildingID)
    {
        base.CreatePlayer(SpawnPointTransform,BuildingID);

        // Checked first so a worker created without an agent is left as it is.
        if (PlayerNavMeshAgent)
            PlayerNavMeshAgent.enabled = false;
    }

    /// <summary>
    /// 销毁玩家对象
    /// </summary>
    public override void DestroyPlayer()
    {
        base.DestroyPlayer();
    }
}
