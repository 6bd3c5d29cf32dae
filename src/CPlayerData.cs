/*
 * Pairs a character's ID and role type with its role table row and one randomly chosen prefab
 * definition of that role.
 */
using UnityEngine;
using System;
using XLua;

[Hotfix(HotfixFlag.Stateless)]
public class CPlayerData
{
   /// <summary>
   /// 角色ID
   /// </summary>
    private uint nPlayerID;
    /// <summary>
    /// 角色类型
    /// </summary>
    private RoleType_Enum nPlayerType;
    /// <summary>
    /// 角色表格数据
    /// </summary>
    private CRoleData CurRoleData;
    /// <summary>
    /// 角色预制体数据
    /// </summary>
    private CRolePrefabData CurRolePrefabData;

    public uint PlayerID { get { return nPlayerID; } set { nPlayerID = value; } }
    public CRoleData RoleData { get { return CurRoleData; } }
    public RoleType_Enum PlayerType { get { return nPlayerType;} set { nPlayerType = value; } }
    public CRolePrefabData RolePrefabData  { get {return CurRolePrefabData;} }
    public CPlayerData(uint ID, int RoleID, RoleType_Enum RoleType)
    {
        nPlayerID = ID;
        nPlayerType = RoleType;
        CGameDataMgr.Instance.RoleDataMgr.GetRoleData(RoleID, out CurRoleData);
        int PrefabLen = RoleData.PrefabIDList.Count;
        // Random.Range with int bounds excludes the upper bound, so any index from 0 to Count - 1
        // can be chosen. The list needs at least one entry.
        int PrefabID = RoleData.PrefabIDList[UnityEngine.Random.Range(0, PrefabLen)];
        CGameDataMgr.Instance.RolePrefabDataMgr.GetRolePrefabData(PrefabID, out CurRolePrefabData);
    }
      
}
