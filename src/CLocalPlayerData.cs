/*
 * Holds the local player's account state (name, coins, diamonds, tasks, role cards, medals and
 * guide progress) and keeps it in StateStorage under keys built from the player ID. ReadPlayerData
 * fills the fields from a server message in a fixed order and then calls ReadPlayerLocalData,
 * whose stored values override the coin, diamond and offline time. ReadMapData parses the map
 * message into CurMapData. Coin and diamond changes notify registered UnityAction listeners, and
 * below the display cap they animate through a coroutine. Most saves happen only once the
 * guide-state key exists in storage, while the medal count and completed guide IDs are saved
 * unconditionally.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using USocket.Messages;
using UnityEngine;
using UnityEngine.Events;
using XLua;

[Hotfix(HotfixFlag.Stateless)]
public class CLocalPlayerData
{
    public CLocalPlayerData()
    {
        nPlayerID = 18888;
        nPlayerDiamond = 0;
        nCurMaxTaskID = 0;
        nMedalCount = 0;
        nPassFireRaidLv = 0;
        nOfflineTime = 0;
        fMedalIncomeRate = 0;
        nCurMapId = GameDefine.DefaultMapID;
        CardDataDic = new SerializableDictionary<byte, RoleCardData>();
        playerPropertyDictionary = new Dictionary<PropertyType_Enum, float>();
    }
    /// <summary>
    /// 玩家地图数据
    /// </summary>
    public MapData CurMapData = new MapData();
    
    /// <summary>
    /// 任务list
    /// </summary>
    private List<ushort> CurTaskIdList = new List<ushort>();

    private uint nPlayerID;
    private string sPlayerName;
    private int nPlayerIconId;    //头像ID
    private string sPlayerIconUrl;  //微信头像URL
    private byte nPlayerSexSign;
    private long nPlayerCoin;
    private uint nPlayerDiamond;
    private uint nIncomeBuffFlagValue;
        
    private byte nCurMapId;
    byte nWeekSign;
    byte nWeekAdd;
    byte nAddUpWard;
    private long nOfflineTime;
    private bool bInitializationState;

    private string strGuideKey = string.Empty;

    private ushort nCurMaxTaskID;
        
    
    /// <summary>
    /// Listeners that receive new values. Each AddListener method also invokes its delegate at
    /// once, so a new listener starts with the current value.
    /// </summary>
    private UnityAction<long> PlayerCoinAction;
    private UnityAction<long> PlayerDiamondAction;
    private UnityAction<long> PlayerMedalAction;
    Dictionary<PropertyType_Enum, float> playerPropertyDictionary;

    public uint PlayerID { get { return nPlayerID; } set { nPlayerID = value; } }
    public string PlayerName { get { return sPlayerName; } set { sPlayerName = value; } }
    public int PlayerIconId { get { return nPlayerIconId; } set { nPlayerIconId = value; } }
    public string PlayerIconUrl { get { return sPlayerIconUrl; } set { sPlayerIconUrl = value; } }
    public byte PlayerSexSign { get { return nPlayerSexSign; } set { nPlayerSexSign = value; } }
    public long PlayerCoin { get { return nPlayerCoin; } }
    public uint PlayerDiamond { get { return nPlayerDiamond; } }
    public uint PlayerIncomeBuffValue { get { return nIncomeBuffFlagValue; } set { nIncomeBuffFlagValue = value; } }
    public byte PlayerCurMapID { get { return nCurMapId; } set { nCurMapId = value; } }
    public long OfflineTime { get { return nOfflineTime; } set { nOfflineTime = value; } }

   public int PlayerCoinMagnification { get { return nPlayerCoinMagnification; } set { nPlayerCoinMagnification = value; } }
    public List<ushort> TaskIdList { get { return CurTaskIdList; } set { CurTaskIdList = value; } }
    public string GuideKey { get { return strGuideKey; } }

    /// <summary>
    /// A format string that is completed with PlayerID to build the storage key for the list of
    /// completed guide IDs.
    /// </summary>
    private string GuideCompleteKey = "-GuidCompleteKey_{0}";
    private List<int> CurGuideCompleteList = new List<int>();


    private int nPlayerCoinMagnification;

    /// <summary>
    /// Owned role cards keyed by card ID. The whole dictionary is loaded from and saved to storage
    /// as one object.
    /// </summary>
    private SerializableDictionary<byte, RoleCardData> CardDataDic;

    private uint nMedalCount;
    private float fMedalIncomeRate;

    private byte nPassFireRaidLv;

    public uint MedalCount { get { return nMedalCount; } }
    public uint PassFireRaidLv { get { return nPassFireRaidLv; } }

    public float MedalIncomeRate { get { return fMedalIncomeRate; } }


    /// <summary>
    /// 读取玩家数据
    /// </summary>
    /// <param name="playerData"></param>
    public void ReadPlayerData(UMessage playerData)
    {
        // The read order must match the message layout: name, ID, sex, coin, diamond, income buff
        // flags, map ID and offline time.
        PlayerName = playerData.ReadString();
        PlayerID = playerData.ReadUInt();
        PlayerSexSign = playerData.ReadByte();
        nPlayerCoin = playerData.ReadLong();
        nPlayerDiamond = playerData.ReadUInt();
        PlayerIncomeBuffValue = playerData.ReadUInt();
        PlayerCurMapID = playerData.ReadByte();
        OfflineTime = playerData.ReadLong();
        // This runs after the ID and map ID are read, because every storage key below is built
        // from them.
        ReadPlayerLocalData();
    }
    /// <summary>
    /// 读取玩家本地数据
    /// </summary>
    public void ReadPlayerLocalData()
    {
        //金币
        string Key = string.Format("{0}PlayerCoin", PlayerID);
        // If no coin value is stored, the coin is set to 5000, replacing the server value just
        // read. A stored diamond value replaces the server value only when it is present.
        if (StateStorage.HasKey(Key))
        {
            nPlayerCoin = StateStorage.LoadData<long>(Key);
        }
        else
        {
            nPlayerCoin = 5000;
        }
        //钻石
        Key = string.Format("{0}PlayerDiamond", PlayerID);
        if (StateStorage.HasKey(Key))
        {
            nPlayerDiamond = StateStorage.LoadData<uint>(Key);
        }
        //任务Id
        Key = string.Format("{0}Taks{1}", PlayerID, PlayerCurMapID);
        if (StateStorage.HasKey(Key))
        {
            CurTaskIdList = StateStorage.LoadData<List<ushort>>(Key);
            if (CurTaskIdList.Count != 0)
            {
                // The next task ID is one past the highest ID held; for example, a stored {3, 7,
                // 5} gives 8.
                nCurMaxTaskID = (ushort)(CurTaskIdList.Max() + 1);
            }
        }
        //新手引导
        strGuideKey = string.Format("{0}GuideState", PlayerID);
        //角色卡
        Key = string.Format("{0}CardData", PlayerID);
        if (StateStorage.HasKey(Key))
        {
            CardDataDic = StateStorage.LoadData<SerializableDictionary<byte, RoleCardData>>(Key);
        }
        //勋章
        Key = string.Format("{0}MedalCount", PlayerID);
        if (StateStorage.HasKey(Key))
        {
            nMedalCount = StateStorage.LoadData<uint>(Key);
        }
        //最高通过防火赛关卡
        Key = string.Format("{0}PassRaidLv", PlayerID);
        if (StateStorage.HasKey(Key))
        {
            nPassFireRaidLv = StateStorage.LoadData<byte>(Key);
        }
        //防止恢复数据，因为不存网络数据
        Key = string.Format("{0}Taks{1}", PlayerID, PlayerCurMapID);
        // When no task list is saved for this map, the task IDs already parsed into CurMapData are
        // appended instead.
        if (!StateStorage.HasKey(Key))
        {
            CurTaskIdList.AddRange(CurMapData.vCurTaskId);
            if (CurTaskIdList.Count != 0)
            {
                nCurMaxTaskID = (ushort)(CurTaskIdList.Max() + 1);
            }
        }
        //离线时间
        Key = string.Format("{0}OfflineTime", PlayerID);
        if (StateStorage.HasKey(Key))
        {
            // The stored value is a timestamp, so the offline time becomes the time elapsed since
            // then, overriding the server's OfflineTime.
            nOfflineTime = GameCommon.ConvertDataTimeToLong(DateTime.Now) - StateStorage.LoadData<long>(Key);
        }
        Key = string.Format(GuideCompleteKey, PlayerID);
        if (StateStorage.HasKey(Key))
        {
            CurGuideCompleteList = StateStorage.LoadData<List<int>>(Key);
        }

        RefreshAttributeData();
        // Adding zero medals still recomputes fMedalIncomeRate, notifies the medal listeners and
        // saves the count.
        AddMedalCount(0);
        nPlayerCoinMagnification = 0;
    }
    /// <summary>
    /// 读取地图建筑数据
    /// </summary>
    /// <param name="MapDatamsg"></param>
    public void ReadMapData(UMessage MapDatamsg)
    {
        // A map ID of 0 returns before the rest is read, leaving CurMapData unchanged.
        byte MapID = MapDatamsg.ReadByte();
        if(MapID == 0)
        {
            return;
        }

        CurMapData.nMapID = MapID;

        // The layout is a task count byte followed by that many ushort task IDs. Then comes a
        // construct count byte, and each construct is an ID byte, a widget count byte and pairs of
        // a ushort widget ID and a byte value.
        byte TaskLen = MapDatamsg.ReadByte();
        for (int i = 0; i < TaskLen; i++)
        {
            ushort TaskID = MapDatamsg.ReadUShort();
            CurMapData.vCurTaskId.Add(TaskID);
        }
        string Key = string.Format("{0}Taks{1}", PlayerID, PlayerCurMapID);
        if (!StateStorage.HasKey(Key))
        {
            CurTaskIdList.AddRange(CurMapData.vCurTaskId);
            if (CurTaskIdList.Count != 0)
            {
                nCurMaxTaskID = (ushort)(CurTaskIdList.Max() + 1);
            }
        }

        byte CstLen = MapDatamsg.ReadByte();
        for (int i = 0; i < CstLen; i++)
        {
            ConstructData CstData = new ConstructData();
            CstData.nCstId = MapDatamsg.ReadByte();
            byte WdtLen = MapDatamsg.ReadByte();
            for (int j = 0; j < WdtLen; j++)
            {
                ushort wdtId = MapDatamsg.ReadUShort();
                // Indexer assignment lets a repeated widget or construct ID overwrite the earlier
                // entry instead of throwing.
                CstData.WidgetDataMap[wdtId] = MapDatamsg.ReadByte();
            }
            CurMapData.CstDataMap[CstData.nCstId] = CstData;
        }
    }

    /// <summary>
    /// Steps CurTime by 0.02 up to 0.2 seconds. Each step lerps from the value reached so far
    /// toward TotalValue with t = CurTime / 0.2 and reports the result. For example, going from 0
    /// to 100 gives 10 first, then Lerp(10, 100, 0.2) = 28, so the display eases toward the total.
    /// </summary>
    IEnumerator GameValueChangeEffect(UnityAction<long> PlayerValueAction, long CurValue, long TotalValue)
    {
        float CurTime = 0;
        while (CurTime <= 0.2f)
        {
            CurTime += 0.02f;
            CurValue = (long)Mathf.Lerp(CurValue, TotalValue, CurTime / 0.2f);
            if (null != PlayerValueAction)
            {
                PlayerValueAction(CurValue);
            }
            yield return new WaitForSeconds(0.02f);
        }
    }
   
    public bool ChangePlayerCoin(long PlayerCoinValue)
    {
        // A change that would make the balance negative is rejected with false, and nothing is
        // altered or notified.
        if (nPlayerCoin + PlayerCoinValue < 0)
        {
            return false;
        }
        long PreCoinValue  = nPlayerCoin;
        nPlayerCoin += PlayerCoinValue;
        // Values above DefaultMaxVlaue skip the animation and report the final value at once.
        if (nPlayerCoin > GameConstant.GetInstance.DefaultMaxVlaue)
        {
            if (PlayerCoinAction != null)
            {
                PlayerCoinAction(PlayerCoin);
            }
           
        }
        else
        {
            GameMain.SC(GameValueChangeEffect(PlayerCoinAction, PreCoinValue, nPlayerCoin));
        }
        // The coin is persisted only when the guide-state key exists; otherwise the change stays
        // in memory only.
        if (StateStorage.HasKey(GuideKey))
        {
            StateStorage.SaveData<long>(string.Format("{0}PlayerCoin", PlayerID), nPlayerCoin);
        }    
        return true;
    }

    public bool ChangePlayerDiamond(int PlayerDiamondValue)
    {
        // uint plus int is evaluated as long, so a deduction larger than the balance is caught
        // here instead of wrapping around.
        if (nPlayerDiamond + PlayerDiamondValue < 0)
        {
            return false;
        }
        long PreDiamondValue = nPlayerDiamond;
        nPlayerDiamond = (uint)(nPlayerDiamond + PlayerDiamondValue);

        if (nPlayerDiamond > GameConstant.GetInstance.DefaultMaxVlaue)
        {
            if (PlayerDiamondAction != null)
            {
                PlayerDiamondAction(PlayerDiamond);
            }
        }
        else
        {
            GameMain.SC(GameValueChangeEffect(PlayerDiamondAction, PreDiamondValue, nPlayerDiamond));
        }
        if (StateStorage.HasKey(GuideKey))
        {
            StateStorage.SaveData<uint>(string.Format("{0}PlayerDiamond", PlayerID), nPlayerDiamond);
        }     
        return true;
    }
    public bool IsHaveIncomeBuff(byte buffId)
    {
        // Tests bit buffId of the flag value; for example, buffId 3 checks the mask 8.
        return ((PlayerIncomeBuffValue & (1 << buffId)) >0);
    }
    public void AddListenerPlayerCoinAction(UnityAction<long> CoinAction)
    {
        PlayerCoinAction += CoinAction;
        // The whole multicast delegate is invoked, so earlier listeners also receive the current
        // value again.
        PlayerCoinAction(PlayerCoin);
    }
    public void RemoveListenerPlayerCoinAction(UnityAction<long> CoinAction)
    {
        PlayerCoinAction -= CoinAction;
    }

    public void AddListenerPlayerDiamondAction(UnityAction<long> DiamondAction)
    {
        PlayerDiamondAction += DiamondAction;
        PlayerDiamondAction(PlayerDiamond);
    }


    public void AddListenerPlayerMedalAction(UnityAction<long> MedalAction)
    {
        PlayerMedalAction += MedalAction;
        PlayerMedalAction(nMedalCount);
    }

    public void ClearListenerPlayerDataAction()
    {
        // Medal listeners stay registered here; DestroyPlayerData clears all three delegates.
        PlayerCoinAction = null;
        PlayerDiamondAction = null;
    }
    public void GetNewTaskID(ushort TaskID = 0)
    {
        // The first call on a map with no task history seeds the counter from the map
        // configuration's TaskStartID.
        if (nCurMaxTaskID == 0)
        {
            CMapData CurMapData;
            if (CGameDataMgr.Instance.MapDataMgr.GetMapData(nCurMapId, out CurMapData, CPlayerController.GetInstance().MapLevel) == false)
            {
                Debug.LogError(string.Format("当前地图{0}任务初始化失败", nCurMapId));
                return;
            }
            nCurMaxTaskID = (ushort)CurMapData.TaskStartID;
        }
        if(TaskID != 0)
        {
            TaskIdList.Remove(TaskID);
        }

        // Keeps at most three active tasks. With {10, 11, 12} and a counter of 13, completing 11
        // leaves {10, 12}, then 13 is added and the counter moves to 14.
        if (TaskIdList.Count < 3)
        {
            TaskIdList.Add(nCurMaxTaskID++);
        }
        if (StateStorage.HasKey(GuideKey))
        {
            StateStorage.SaveData<List<ushort>>(string.Format("{0}Taks{1}", PlayerID, PlayerCurMapID), TaskIdList);
        }
    }
    public void SavePlayerData()
    {
        // The medal count and raid level are not written here; their own setters save them.
        if (StateStorage.HasKey(GuideKey))
        {
            StateStorage.SaveData<List<ushort>>(string.Format("{0}Taks{1}", PlayerID, PlayerCurMapID), TaskIdList);
            StateStorage.SaveData<uint>(string.Format("{0}PlayerDiamond", PlayerID), nPlayerDiamond);
            StateStorage.SaveData<long>(string.Format("{0}PlayerCoin", PlayerID), nPlayerCoin);
            StateStorage.SaveData<SerializableDictionary<byte, RoleCardData>>(string.Format("{0}CardData", PlayerID), CardDataDic);
        }
    }
    /// <summary>
    /// Existing cards gain the incoming count, and new IDs store the caller's RoleCardData object
    /// itself. Every owned card then recalculates its level.
    /// </summary>
    public void AddCardData(ref Dictionary<byte, RoleCardData> carddic)
    {
        foreach (var card in carddic)
        {
            if (CardDataDic.ContainsKey(card.Key))
            {
                CardDataDic[card.Key].addCardNum(card.Value.nCardNum);
            }
            else
            {
                CardDataDic.Add(card.Key, card.Value);
            }
        }
        foreach (var card in CardDataDic)
        {
            card.Value.UpdateLevel();
        }
    }
    public byte AddCardData(RoleCardData card)
    {
        if (CardDataDic.ContainsKey(card.nCardId))
        {
            CardDataDic[card.nCardId].addCardNum(card.nCardNum);
        }
        else
        {
            // A new card is built from the ID and count with the configured CardFightInitTimes,
            // and the returned byte comes from this card's UpdateLevel.
            CardDataDic.Add(card.nCardId, new RoleCardData(card.nCardId, 0, card.nCardNum, GameConstant.GetInstance.CardFightInitTimes));
        }
        return CardDataDic[card.nCardId].UpdateLevel();
    }

    public void SaveRoleCardData()
    {
        if(StateStorage.HasKey(GuideKey))
        {
            StateStorage.SaveData<SerializableDictionary<byte, RoleCardData>>(string.Format("{0}CardData", PlayerID), CardDataDic);
        }
        // Attributes are recalculated on every call, even when the save is skipped.
        RefreshAttributeData();

    }

    public ref SerializableDictionary<byte, RoleCardData> GetCardDic()
    {
        // Returns a reference to the field itself, so a caller can replace the dictionary this
        // object uses.
        return ref CardDataDic;
    }
    public RoleCardData GetRoleCardData(byte cardId)
    {
        if (CardDataDic.ContainsKey(cardId))
        {
            return CardDataDic[cardId];
        }
        else
        {
            return null;
        }
    }
    /// <summary>
    /// 增加勋章
    /// </summary>
    /// <param name="count"></param>
    /// <returns></returns>
    public void AddMedalCount(uint count = 1)
    {
        nMedalCount += count;
        if(PlayerMedalAction != null)
        {
            PlayerMedalAction(nMedalCount);
        }
        float AdditionRate = 0;
        CGameDataMgr.Instance.MedalDataMgr.GetMedalAddition(nMedalCount, out AdditionRate);
        // For example, 10 medals with a ratio of 0.01 and a table addition of 0.05 give 0.15.
        fMedalIncomeRate = nMedalCount * GameConstant.GetInstance.MedalCountIncomeRatio + AdditionRate;
        // Saved without the guide-key check that the coin, diamond and task saves use.
        StateStorage.SaveData<uint>(string.Format("{0}MedalCount", PlayerID), nMedalCount);
    }

    public  void SetPassRaidLv(byte lv)
    {
        nPassFireRaidLv = lv;
        CFireRaidUI.RefreshFireRaidRedDianTips();

      if(StateStorage.HasKey(GuideKey))
      {
          StateStorage.SaveData<byte>(string.Format("{0}PassRaidLv", PlayerID), nPassFireRaidLv);
      }

    }

    public void ReduceRoleCardFightTimes(List<byte> cardlist)
    {
        foreach (var card in cardlist)
        {
            // Unowned IDs are skipped, and an ID listed twice is decremented twice.
            if (CardDataDic.ContainsKey(card))
            {
                CardDataDic[card].nCanFightTimes -= 1;
            }
        }
        SaveRoleCardData();
    }
    /// <summary>
    /// 重置卡牌对战次数
    /// </summary>
    public void ResetRoleCardFightTimes()
    {
        foreach(var card in CardDataDic)
        {
            card.Value.nCanFightTimes = GameConstant.GetInstance.CardFightInitTimes;
        }
        SaveRoleCardData();
    }
    /// <summary>
    /// 获取属性值
    /// </summary>
    /// <param name="Type"></param>
    /// <returns></returns>
    public float GetAttributeValue(PropertyType_Enum Type)
    {
        // A type that no card contributes to reads as 0.
        if (playerPropertyDictionary.ContainsKey(Type) == false)
        {
            return 0;
        }
        return playerPropertyDictionary[Type];
    }

    public void RefreshAttributeData()
    {
        //全部属性值（基础属性值 + 卡牌强化叠加值）=基础属性值（初始值） + （卡牌当前等级 - 1）* 每级叠加值
        CCardData data;
        RoleCardData roleData = null;
        // The totals are rebuilt from scratch so that removed or changed cards leave no stale
        // values.
        playerPropertyDictionary.Clear();
        CCardDataMgr CardManager = CGameDataMgr.Instance.CardDataMgr;

        foreach (KeyValuePair<byte, RoleCardData> kvp in CardDataDic)
        {
            roleData = GetRoleCardData(kvp.Key);
            if (CardManager.GetCardData(kvp.Key, out data))
            {
                // Cards without configuration, and types outside the exclusive BEGIN..END range,
                // contribute nothing.
                if (roleData != null && (PropertyType_Enum.BEGIN < data.Type && data.Type < PropertyType_Enum.END))
                {
                    if (playerPropertyDictionary.ContainsKey(data.Type) == false)
                    {
                        playerPropertyDictionary.Add(data.Type, 0);
                    }
            
                    // Each card adds base + (level - 1) * increment to its type's total; for
                    // example, a base of 5, an increment of 2 and level 3 add 9.
                    playerPropertyDictionary[data.Type] = playerPropertyDictionary[data.Type] +
                            (data.AttributeValue + (roleData.nCardLv - 1) * data.AttributeAddValue);
                }
            }
            
        }

    }
    /// <summary>
    /// 通过引导了
    /// </summary>
    /// <param name="GuideID"></param>
    /// <returns></returns>
    public bool IsCompleteGuideID(int GuideID)
    {
        return CurGuideCompleteList.Contains(GuideID);
    }
    

    public void AddCompleteGuideID(int GuideID)
    {
        if (CurGuideCompleteList.Contains(GuideID) == false)
        {
            CurGuideCompleteList.Add(GuideID);
            // Saved immediately, without the guide-key check used by most other saves.
            StateStorage.SaveData<List<int>>(string.Format(GuideCompleteKey, PlayerID), CurGuideCompleteList);
        }
    }

    /// <summary>
    /// Clears the listeners and collections, while scalar fields such as the coin and IDs keep
    /// their values.
    /// </summary>
    public void DestroyPlayerData()
    {
        PlayerCoinAction = null;
        PlayerDiamondAction = null;
        PlayerMedalAction = null;
        playerPropertyDictionary.Clear();
        CurTaskIdList.Clear();
        CardDataDic.Clear();
        CurGuideCompleteList.Clear();
    }
}
