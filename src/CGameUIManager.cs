/*
 * Keeps a lazily created singleton cache of screen objects, keyed by GameUIEnum, so that each
 * screen exists at most once. GetGameUIObject returns the cached screen. For a known enum value
 * with no cached screen, it first constructs the matching class. The cache itself is filled only
 * through AddGameUIObject, so a newly built screen must be registered there before the lookup that
 * follows. The manager also hides, updates and destroys all cached screens together.
 */
using System.Collections.Generic;
using UnityEngine;
using XLua;

/// <summary>
/// 界面管理类
/// </summary>
[Hotfix]
public class CGameUIManager
{
    private static CGameUIManager GameUIManager;

    /// <summary>
    /// Holds one screen object per enum value. Duplicates are refused in AddGameUIObject.
    /// </summary>
    private Dictionary<GameUIEnum, CBaseUI> GameUIObjectDictionary = new Dictionary<GameUIEnum, CBaseUI>();
    private CGameUIManager()
    {

    }

    /// <summary> 获取界面管理器 </summary>
    public static CGameUIManager GetInstance()
    {
        if (GameUIManager == null)
        {
            GameUIManager = new CGameUIManager();
        }
        return GameUIManager;
    }

    /// <summary> 创建游戏界面对象 </summary>
    void CreateGameUIObject(GameUIEnum UIEnum)
    {
        // The constructed object is not stored here. Whether it can be found afterwards depends on
        // it being added through AddGameUIObject.
        switch (UIEnum)
        {
            case GameUIEnum.MainUI:
                new CMainUI();
                break;
            case GameUIEnum.BuildingUI:
                new CBuildingUI();
                break;
            case GameUIEnum.BuildConfirmUI:
                new CBuildConfirm();
                break;
            case GameUIEnum.OffLineRevenueUI:
                new COfflineRevenue();
                break;
            case GameUIEnum.TaskUI:
                new CTaskUI();
                break;
            case GameUIEnum.DoubleIncomeUI:
                new CDoubleIncomeUI();
                break;
            case GameUIEnum.SettingUI:
                new CSettingUI();
                break;
            case GameUIEnum.PlayerTopUI:
                new CPlayerTopUI();
                break;
            case GameUIEnum.EventUI:
                new CEventUI();
                break;
            case GameUIEnum.GuideUI:
                new CGuideUI();
                break;
            case GameUIEnum.CardUI:
                new CCardUI();
                break;
            case GameUIEnum.ShopUI:
                new CShopUI();
                break;
            case GameUIEnum.FireRaidUI:
                new CFireRaidUI();
                break;
            case GameUIEnum.RaidOperationUI:
                new CRaidOperationUI();
                break;
            case GameUIEnum.InformationUI:
                new CInformationUI();
                break;
            case GameUIEnum.MedalUI:
                new CMedalUI();
                break;
            case GameUIEnum.LoginRewardUI:
                new CLoginRewardUI();
                break;
            case GameUIEnum.SceneUpgradeUI:
                new CSceneUpgradeUI();
                break;
            case GameUIEnum.TurntableUI:
                new CTurntableUI();
                break;
            case GameUIEnum.FastChargeUI:
                new CFastChargeUI();
                break;
            case GameUIEnum.AnswerUI:
                new CAnswerUI();
                break;
            case GameUIEnum.ObstacleUI:
                new CObstacleUI();
                break;
            // An enum value without a case here creates nothing, so no screen is cached for it.
            default: {
                    break;
                }
        }
    }

    /// <summary> 添加游戏界面对象 </summary>
    public void AddGameUIObject(GameUIEnum UIEnum, CBaseUI UIObject)
    {
        // A second add for the same enum value logs an error and keeps the first object.
        if (IsGameUIObject(UIEnum))
        {
            DebugLog.LogError("游戏界面对象重复添加!" + UIEnum);
            return;
        }
        GameUIObjectDictionary.Add(UIEnum, UIObject);
    }

    /// <summary> 删除指定游戏界面对象 </summary>
    public bool DestroyGameUIObject(GameUIEnum UIEnum)
    {
        if (IsGameUIObject(UIEnum))
        {
            // DestroyUI runs only for a cached screen. For an enum value that is not cached, the
            // Remove below returns false.
            GameUIObjectDictionary[UIEnum].DestroyUI(); 
        }
        return GameUIObjectDictionary.Remove(UIEnum);
    }

    /// <summary> 获取指定游戏界面对象 </summary>
    public CBaseUI GetGameUIObject(GameUIEnum UIEnum)
    {
        // Rejects GameUI_Max_Enum and any value after it, so the creation switch never sees an
        // out-of-range value.
        if(UIEnum >= GameUIEnum.GameUI_Max_Enum)
        {
            DebugLog.LogError("界面枚举类型无效");
            return null;
        }

        if (!IsGameUIObject(UIEnum))
        {
            CreateGameUIObject(UIEnum);
        }
        // Reads the dictionary directly. This works only if the screen was already cached or was
        // added while it was being constructed.
        return GameUIObjectDictionary[UIEnum];
    }

    /// <summary> 关闭当前显示的所有界面 </summary>
    public void CloseAllActiveGameUI()
    {
        foreach (var item in GameUIObjectDictionary)
        {
            // Only screens that are currently active get ShowUI(false). Hidden screens are left
            // alone and stay cached.
            if (item.Value.IsActiveState())
                item.Value.ShowUI(false);
        }
    }

    /// <summary> 摧毁界面管理器 </summary>
    public void DestroyGameUIManager()
    {
        foreach (var item in GameUIObjectDictionary)
        {
            item.Value.DestroyUI();
        }
        // Destroys every screen and then empties the cache. The singleton instance itself remains,
        // so later lookups build screens again.
        GameUIObjectDictionary.Clear();
    }

    /// <summary> 界面生命周期更新 </summary>
    public void Update(float timedelta)
    {
        foreach (var item in GameUIObjectDictionary)
        {
            // Passes the frame delta to every cached screen, whether it is shown or hidden.
            item.Value.Update(timedelta);
        }
    }

    /// <summary> 是否缓存了界面 </summary>
    public bool IsGameUIObject(GameUIEnum GameUIEnum)
    {
        return GameUIObjectDictionary.ContainsKey(GameUIEnum);
    }

    public bool IsRootMainUI(GameUIEnum GameUIEnum)
    {
        // Returns false for a screen that is not cached, without creating it.
        return GameUIObjectDictionary.ContainsKey(GameUIEnum) && GameUIObjectDictionary[GameUIEnum].IsRootMainUI();
    }


}
