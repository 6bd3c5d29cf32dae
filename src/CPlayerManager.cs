/*
 * Creates, tracks and ticks firefighters and workers under a singleton. There are two ways to
 * spawn. The first puts player data in a queue that a repeating one-second timer empties one entry
 * per call at a random spawn point. The second spawns at once at a given Transform. Both give out
 * IDs from one static counter. Spawned players live in AliveDictionary and are ticked every frame.
 * Removed players move to DeathDictionary after being deactivated, and the shutdown method
 * destroys and empties both sets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using XLua;

/// <summary>
/// 人物管理类
/// </summary>
[Hotfix]
public class CPlayerManager 
{
    /// <summary>
    /// Static counter shared by both spawn paths. The first ID given out is 1, and the counter is
    /// not reset by DestroyPlayerManager.
    /// </summary>
    private static uint LastPlayerID = 0;

    /// <summary>
    /// Queue of pending spawns, keyed by player data, with the building ID as the value. -1 is the
    /// default.
    /// </summary>
    private Dictionary<CPlayerData, int> SpawnPlayerDictionary = new Dictionary<CPlayerData, int>();
    private Dictionary<uint, CPlayerBase> AliveDictionary = new Dictionary<uint, CPlayerBase>();
    private Dictionary<uint, CPlayerBase> DeathDictionary = new Dictionary<uint, CPlayerBase>();

    CPlayerTopUI PlayerTopUI;
    CTimerCirculateCall SpawnPlayerTimer;

    #region  单例
    static CPlayerManager PlayerMgr;
    public static CPlayerManager GetInstance()
    {
        if (PlayerMgr == null)
        {
            PlayerMgr = new CPlayerManager();
        }
        return PlayerMgr;
    }
    #endregion

    /// <summary> 获取一个唯一ID </summary>
    private uint GetPlayerID()
    {
        return ++LastPlayerID;
    }

    /// <summary> 根据ID获取指定人物    </summary>
    public bool GetPlayer(uint PlayerID, out CPlayerBase OutPlayer)
    {
        OutPlayer = null;
        
        if(AliveDictionary.ContainsKey(PlayerID))
        {
            OutPlayer = AliveDictionary[PlayerID];
            return true;
        }
        return false;
    }

    /// <summary> 生成新玩家 </summary>
    private bool GetPlayer(CPlayerData PlayerData, out CPlayerBase OutPlayer)
    {
        OutPlayer = null;

        if (PlayerData == null)
        {
            return false;
        }

        if (PlayerTopUI == null)
        {
            // Fetched once through the UI manager and cached for later spawns.
            PlayerTopUI = CGameUIManager.GetInstance().GetGameUIObject(GameUIEnum.PlayerTopUI) as CPlayerTopUI;
        }

        // A role type without a case leaves OutPlayer null, yet true is still returned. Callers
        // check OutPlayer for null instead.
        switch (PlayerData.PlayerType)
        {
            case RoleType_Enum.FiremanType:

                OutPlayer = new CFireman(PlayerData);
                break;
            case RoleType_Enum.WorkerType:
                OutPlayer = new CWorker(PlayerData);
                break;
        }

        return true;
    }

    /// <summary> 根据人物类别 获取一种目标人物列表 </summary>
    public bool GetPlayer(RoleType_Enum Type, out List<CPlayerBase> PlayerList)
    {
        // Copies the alive players to a list before filtering, and returns an empty list together
        // with false when none match.
        PlayerList = AliveDictionary.Values.ToList().FindAll(Value => Value.PlayerData.PlayerType == Type);
        return PlayerList.Count != 0;
    }

    /// <summary> 根据人物类别创建玩家 单次创建(玩家点击生成按钮, 则异步创建相应角色)建筑内生成  </summary>
    public uint SpawnPlayer(int RoleID, RoleType_Enum RoleType, int BuildingID = -1)
    {
        CPlayerData NewPlayerData = new CPlayerData(GetPlayerID(), RoleID, RoleType);

        // Creates the timer on first use. If an earlier run flagged the timer for deletion, it is
        // flagged active again and registered again, so that a single timer serves every queued
        // spawn.
        if (SpawnPlayerTimer == null)
        {
            SpawnPlayerTimer = new CTimerCirculateCall(1.0f, SpawnPlayerTimeCallBack);
            CTimerManager.Instance.RegisterTimer(SpawnPlayerTimer);
        }
        else if (SpawnPlayerTimer.bFlagDelete)
        {
            SpawnPlayerTimer.SetDeleteFlag(false);
            CTimerManager.Instance.RegisterTimer(SpawnPlayerTimer);
        }

        //生成人物
        SpawnPlayerDictionary.Add(NewPlayerData, BuildingID);

        // The ID is returned at once, even though the player only enters AliveDictionary when the
        // timer spawns it later.
        return NewPlayerData.PlayerID;
    }

    public uint SpawnPlayer(int RoleID, RoleType_Enum RoleType, Transform SpawnPointTransform)
    {
        CPlayerBase NewAliveCPlayerBase = null;
        CPlayerData NewPlayerData = new CPlayerData(GetPlayerID(), RoleID, RoleType);
        // Builds the player at once. Nothing is queued and the timer is not used.
        GetPlayer(NewPlayerData, out NewAliveCPlayerBase);

        if (NewAliveCPlayerBase != null)
        {
            NewAliveCPlayerBase.CreatePlayer(SpawnPointTransform);
            //放入存活Map中
            AliveDictionary.Add(NewPlayerData.PlayerID, NewAliveCPlayerBase);
        }

        return NewPlayerData.PlayerID;
    }

    /// <summary> 生成回调 </summary>
    private void SpawnPlayerTimeCallBack(params object[] args)
    {
        int PlayerCount = SpawnPlayerDictionary.Count;
        // The timer flags itself for deletion when this call takes the last queued entry, or when
        // none is left. Queuing another spawn starts it again.
        if (PlayerCount <= 1)
            this.SpawnPlayerTimer.SetDeleteFlag(true);

        if (PlayerCount == 0) return;

        CPlayerBase NewAliveCPlayerBase = null;
        // Takes whichever entry the dictionary enumerates first, so exactly one player spawns per
        // one-second call.
        var SpawnPlayerData = SpawnPlayerDictionary.First();
        CPlayerData PlayerData = SpawnPlayerData.Key;
        GetPlayer(PlayerData, out NewAliveCPlayerBase);

        if (NewAliveCPlayerBase != null)
        {
            //生成角色
            NewAliveCPlayerBase.CreatePlayer(CBuildingPathManager.GetInstance().GetRandSpawnPointTransform(false), SpawnPlayerData.Value);
            //放入存活Map中
            AliveDictionary.Add(NewAliveCPlayerBase.PlayerData.PlayerID, NewAliveCPlayerBase);
        }

        // The entry is removed even when no player object was built for it, so a role type that is
        // not handled cannot block the queue.
        SpawnPlayerDictionary.Remove(PlayerData);
    }

    /// <summary> 根据ID移除人物   </summary>
    public bool RemovePlayer(uint PlayerID)
    {
        if (AliveDictionary.ContainsKey(PlayerID))
        {
            // Deactivates the player and keeps it in DeathDictionary, so DestroyPlayerManager can
            // destroy it later. It returns true even for an unknown ID.
            AliveDictionary[PlayerID].SetPlayerActiveState(false);
            DeathDictionary.Add(PlayerID, AliveDictionary[PlayerID]);
            AliveDictionary.Remove(PlayerID);
        }
        return true;
    }

    /// <summary> 摧毁指定玩家    </summary>
    public bool DestroyPlayer(uint PlayerID)
    {
        if (AliveDictionary.ContainsKey(PlayerID))
        {
            // Only alive players are destroyed here. A player already moved by RemovePlayer is not
            // found, and true is still returned.
            AliveDictionary[PlayerID].DestroyPlayer();
            AliveDictionary.Remove(PlayerID);
        }
        return true;
    }

    /// <summary> 生命周期更新 </summary>
    public void Update()
    {
        foreach (var item in AliveDictionary)
        {
            // Only alive players are ticked, and they use Unity's frame delta.
            item.Value.ProcessTick(Time.deltaTime);
        }
    }

    /// <summary> 摧毁玩家管理器 </summary>
    public void DestroyPlayerManager()
    {

        // Flags the timer so it stops firing, then drops the reference, so the next SpawnPlayer
        // builds a new timer.
        if (SpawnPlayerTimer != null)
            SpawnPlayerTimer.SetDeleteFlag(true);
        SpawnPlayerTimer = null;


        foreach (var item in AliveDictionary)
        {
            item.Value.DestroyPlayer();
        }
        foreach (var item in DeathDictionary)
        {
            item.Value.DestroyPlayer();
        }
        AliveDictionary.Clear();
        DeathDictionary.Clear();
        SpawnPlayerDictionary.Clear();
        PlayerTopUI = null;
    }
}
