/*
 * Holds one placed item: its ID, level, sub-level and max level serialize to XML, while scene
 * objects, callbacks and computed properties are excluded with XmlIgnore. Create rebuilds the
 * item's GameObject and optional shadow under ParentRootTransform from the building asset bundle.
 * When the level is at least 1, it looks up level-1 data keyed by ID / 100 and invokes the
 * registered callbacks by object type. CalculationProperty fills ArticlePropertyDictionary with a
 * full pass over the levels on its first call, then adds a single level's values on each later
 * call. IsUpgradeState compares the level against the lower of the item's own cap and the current
 * map's cap.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Serialization;
using UnityEngine.Events;
[XLua.Hotfix(XLua.HotfixFlag.Stateless)]
[System.Serializable()]
public class CFurniture
{
    /// <summary>物品ID</summary>
    public int ID;
    /// <summary>当前所在等级</summary>
    public int CurLevel;
    /// <summary>子等级</summary>
    public int CurSubLevel;
    /// <summary>最大等级</summary>
    public int MaxLevel;

    /// <summary>属性状态 true表示已经计算</summary>
    [XmlIgnore()]
    private bool bPropertyState;
    /// <summary>属性字典</summary>
    [XmlIgnore()]
    public Dictionary<ArticlePropertyType_Enum, float> ArticlePropertyDictionary = new Dictionary<ArticlePropertyType_Enum, float>();
    /// <summary> 物品NGUI父Panel </summary>
    [XmlIgnore()]
    public Transform ParentRootTransform;
    /// <summary> 物品对象 </summary>
    [XmlIgnore()]
    public GameObject FurnitureObject;
    /// <summary> 影子对象 </summary>
    [XmlIgnore()]
    public GameObject ShadowObject;
    /// <summary> 居住检测回调 </summary>
    [XmlIgnore()]
    public UnityAction<int> RoleCountAction;
    /// <summary> 派车回调 </summary>
    [XmlIgnore()]
    public UnityAction<CFurniture> FireTruckAction;
    /// <summary> 派人回调 </summary>
    [XmlIgnore()]
    public UnityAction<CFurniture> CommanderAction;
    /// <summary> 能进行交互的Player </summary>
    [XmlIgnore()]
    public HashSet<uint> InteractivePlayerIDSet = new HashSet<uint>();

    public CFurniture()
    {
        ID = 0;
        MaxLevel = 0;
        CurLevel = 0;
        CurSubLevel = 0;
        // False makes the next CalculationProperty call run the full accumulation pass instead of
        // the single-level increment.
        bPropertyState = false;
        ParentRootTransform = null;
        FurnitureObject = null;
        InteractivePlayerIDSet.Clear();
        ArticlePropertyDictionary.Clear();
    }

    /// <summary>
    /// 创建物品
    /// </summary>
    /// <param name="PrefabName"></param>
    public void Create(string PrefabName)
    {
        // Without a prefab name or a parent to attach to, the existing object, shadow and
        // callbacks are left untouched.
        if (string.IsNullOrEmpty(PrefabName) || ParentRootTransform == null)
        {
            return;
        }

        bool bRefreshState = false;
        bool bActiveState = true;
        // A rebuild carries the old object's active state over to the new one. bRefreshState is
        // set only when no object existed yet and the level is at least 1, so RoleCountAction
        // fires on first creation and not on later rebuilds.
        if (FurnitureObject != null)
        {
            bActiveState = FurnitureObject.activeSelf;
            GameObject.Destroy(FurnitureObject);
        }
        else
        {
            if (CurLevel >= 1)
            {
                bRefreshState = true;
            }
        }

        if (ShadowObject != null)
        {
            GameObject.Destroy(ShadowObject);
        }

        AssetBundle LoadAssetBundle = AssetBundleManager.GetAssetBundle(GameDefine.BuildingAssetBundle);
        // The prefab is loaded by name from the building asset bundle and attached with
        // worldPositionStays false, so it keeps its local layout under the parent.
        FurnitureObject = GameMain.instantiate(LoadAssetBundle.LoadAsset(PrefabName)) as GameObject;
        FurnitureObject.transform.SetParent(ParentRootTransform, false);
        FurnitureObject.SetActive(bActiveState);

        if (CurLevel >= 1)
        {
            CObjectData CurObjectData = null;
            CObjectDataMgr ObjectDataMgrIns = CGameDataMgr.Instance.ObjectDataMgr;   // 【数据接口-物品属性】
            // 1级时判断
            if (ObjectDataMgrIns.GetObjectData(ID / 100, 1, out CurObjectData))
            {
                // The role callback needs both a related role in the level-1 data and a first-time
                // creation.
                if (CurObjectData.RelatedRoleId != 0 && bRefreshState)
                {
                    RoleCountAction(ID);
                }

                // Object types 119 and 120 report to FireTruckAction, and type 118 reports to
                // CommanderAction, each only if a handler has been assigned.
                if (CurObjectData.ObjectType == 119 || CurObjectData.ObjectType == 120)
                {
                    if (FireTruckAction != null)
                    {
                        FireTruckAction(this);
                    }
                }
                if (CurObjectData.ObjectType == 118)
                {
                    if (CommanderAction != null)
                    {
                        CommanderAction(this);
                    }
                }
            }

            // The shadow prefab comes from the current level's data, not level 1, and uses the
            // same active state as the item.
            if (ObjectDataMgrIns.GetObjectData(ID / 100, CurLevel, out CurObjectData))
            {
                if (!string.IsNullOrEmpty(CurObjectData.ShadowPrefab))
                {
                    ShadowObject = GameMain.instantiate(LoadAssetBundle.LoadAsset(CurObjectData.ShadowPrefab)) as GameObject;
                    ShadowObject.transform.SetParent(ParentRootTransform, false);
                    ShadowObject.SetActive(bActiveState);
                }
            }
        }
    }

    /// <summary>
    /// 是否有升级状态
    /// </summary>
    /// <returns></returns>
    public bool IsUpgradeState()
    {
        int ObjMaxLevel = MaxLevel;
        CMapData CurMapData = CGameMapManager.GetInstance().CurMapData;
        if (CurMapData != null)
        {
            ObjMaxLevel = CurMapData.ObjMaxLevel;
        }
        // Example: MaxLevel 5, map cap 3, CurLevel 3 gives 3 < 3, which is false. Without map
        // data, the item's own MaxLevel is the only limit.
        return CurLevel < Mathf.Min(ObjMaxLevel, MaxLevel);
    }

    /// <summary>
    /// 是否可显示状态
    /// </summary>
    /// <returns></returns>
    public bool IsUnbuiltState()
    {
        // True until Create has instantiated an object.
        return (FurnitureObject == null);
    }

    /// <summary>
    /// 计算属性
    /// </summary>
    public void CalculationProperty()
    {
        CObjectData ObjectData = null;
        ArticlePropertyType_Enum PropertyType = ArticlePropertyType_Enum.MoneyType;
        CObjectDataMgr ObjectDataMgrIns = CGameDataMgr.Instance.ObjectDataMgr;
        if (!bPropertyState)
        {
            // Each pass reads the data for level NowLevel + 1, clamped to 1..MaxLevel. Example
            // with CurLevel 2: NowLevel 0 adds level-1 values once, NowLevel 1 adds level-2 values
            // times that data's SubLevel, and NowLevel 2 adds level-3 values times CurSubLevel. At
            // CurLevel 0, keys are created with 0 and nothing accumulates.
            for (int NowLevel = 0; NowLevel <= CurLevel; ++NowLevel)
            {
                if (ObjectDataMgrIns.GetObjectData(ID / 100, Mathf.Clamp(NowLevel + 1, 1, MaxLevel), out ObjectData))
                {
                    foreach (var pair in ObjectData.AttributeDictionary)
                    {
                        PropertyType = (ArticlePropertyType_Enum)pair.Key;
                        if (!ArticlePropertyDictionary.ContainsKey(PropertyType))
                        {
                            ArticlePropertyDictionary.Add(PropertyType, 0);
                        }

                        if (CurLevel != 0)
                        {
                            if (NowLevel < CurLevel)
                            {
                                if (NowLevel == 0)
                                {
                                    ArticlePropertyDictionary[PropertyType] += pair.Value;
                                }
                                else
                                {
                                    ArticlePropertyDictionary[PropertyType] += (pair.Value * ObjectData.SubLevel);
                                }
                            }
                            else
                            {
                                ArticlePropertyDictionary[PropertyType] += (pair.Value * CurSubLevel);
                            }
                        }
                    }
                }
            }
            bPropertyState = true;
        }
        else
        {
            // Each later call adds the next level's values (CurLevel + 1, clamped) once, with no
            // sub-level multiplier.
            if (ObjectDataMgrIns.GetObjectData(ID / 100, Mathf.Clamp(CurLevel + 1, 1, MaxLevel), out ObjectData))
            {
                foreach (var pair in ObjectData.AttributeDictionary)
                {
                    PropertyType = (ArticlePropertyType_Enum)pair.Key;
                    if (!ArticlePropertyDictionary.ContainsKey(PropertyType))
                    {
                        ArticlePropertyDictionary.Add(PropertyType, 0);
                    }
                    ArticlePropertyDictionary[PropertyType] += pair.Value;
                }
            }
        }

    }
}
