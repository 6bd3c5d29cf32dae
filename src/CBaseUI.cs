/*
 * Base for game UI panels: the constructor caches the UI camera and the shared canvas, then
 * registers the instance with CGameUIManager under its enum. A panel's root object is built lazily
 * by the first ShowUI call through the overridable InitUI, where subclasses use InstantiateUI to
 * clone a prefab from the UI asset bundle under a named canvas child and assign RootMainUI. The
 * state queries, path lookup and DestroyUI act on that root. LookOverTask sends a task to the
 * building or panel that can progress it, raising events on the static CurGameEventController
 * shared by all panels.
 */
using System.Collections.Generic;
using UnityEngine;
using XLua;
using DG.Tweening;
using UnityEngine.UI;
using System;
using UnityEngine.EventSystems;
using UnityEngine.Events;

[Hotfix(HotfixFlag.Stateless)]
public class CBaseUI
{
    /// <summary>
    /// Read-only view of UIAnimationState, which subclasses set; CBuildConfirm holds it false until
    /// its slide-in finishes.
    /// </summary>
    public bool GameUIAnimationState { 
        get { return UIAnimationState; } 
    }

    protected static bool GuideUIClickState = false;
    protected bool UIAnimationState = false;

    /// <summary>
    /// Static, so the canvas lookup by name runs only while no panel has stored it yet, and every
    /// later panel reuses it.
    /// </summary>
    protected static Canvas UICanvas = null;
    protected Camera UICamera = null;
    protected GameObject RootMainUI = null;
    
    protected static GameEventController CurGameEventController = null;

    protected  CBaseUI(GameUIEnum UIEnum)
    {
        RootMainUI = null;
        if (UICamera == null)
        {
            UICamera = GameMain.UICamera.GetComponent<Camera>();
        }
        if (UICanvas == null)
        {
            // GameObject.Find only returns active objects, so the canvas with this name must be
            // active when the first panel is built.
            UICanvas = GameObject.Find("Canvas_AlwaysUI").GetComponent<Canvas>();
        }
        // Registration comes after the cached lookups, so a panel is reachable through
        // CGameUIManager even before its root object exists.
        CGameUIManager.GetInstance().AddGameUIObject(UIEnum, this);
    }

    protected virtual void InitUI(){}

    public virtual void ShowUI(bool activeState = true)
    {
        // InitUI runs only while RootMainUI is null, so the prefab is cloned once; if InitUI
        // leaves it null, ShowUI does nothing.
        if(RootMainUI == null)
        {
            InitUI();
        }
        if (RootMainUI)
        {
            RootMainUI.SetActive(activeState);
        }
    }

    public virtual void Update(float timedelta) { }


    /// <summary>
    /// Finds the named child of the canvas, returning null when it is absent.
    /// </summary>
    protected Transform GetUIRootTransform(string RootName = "UI")
    {
        return UICanvas.transform.Find(RootName);
    }

    protected GameObject InstantiateUI(string UIName, string RootPointName = "UI")
    {
        GameObject NewUIObject = GameMain.instantiate(AssetBundleManager.GetAssetBundle(GameDefine.UIAssetBundle).LoadAsset<UnityEngine.Object>(UIName)) as GameObject;
        // Passing false keeps the prefab's local layout instead of its world position, so anchors
        // stay as authored.
        NewUIObject.transform.SetParent(GetUIRootTransform(RootPointName), false);
        return NewUIObject;
    }

    protected GameObject InstantiateUI(string UIName, Transform ParentTransform)
    {
        GameObject NewUIObject = GameMain.instantiate(AssetBundleManager.GetAssetBundle(GameDefine.UIAssetBundle).LoadAsset<UnityEngine.Object>(UIName)) as GameObject;
        NewUIObject.transform.SetParent(ParentTransform, false);
        return NewUIObject;
    }

    public bool IsActiveState()
    {
        // Unity's bool conversion treats a destroyed object as false; activeSelf ignores whether
        // parents are active.
        return  RootMainUI && RootMainUI.activeSelf;
    }

    public bool IsRootMainUI()
    {
        // The overloaded != makes a destroyed root count as missing too.
        return RootMainUI!=null ? true :false;
    }


    /// <summary>
    /// Returns null if the panel has no root yet or the relative path finds nothing under it.
    /// </summary>
    public RectTransform GetUIComponentRectTransform(string Path)
    {
        if(RootMainUI == null)
        {
            return null;
        }
        Transform CurTransform = RootMainUI.transform.Find(Path);
        if(CurTransform == null)
        {
            return null;
        }
        else
        {
            return CurTransform.GetComponent<RectTransform>();
        }
    }

    /// <summary>
    /// Returns true only after dispatching a building event; AttendanceCount and UnlockMap act but
    /// still return false, as does a null task or one absent from GameTaskDataDictionary.
    /// </summary>
    protected bool LookOverTask(CTaskData CurTaskData, UnityAction CurTaskAction = null)
    {
        if (CurTaskData == null)
            return false;
        List<CBuildingData> BuildingDatalist = null;

        CPlayerController PlayerController = CPlayerController.GetInstance();
        CGameMapManager GameMapManager = CGameMapManager.GetInstance();

        if (!PlayerController.GameTaskDataDictionary.ContainsKey((ushort)CurTaskData.ID))
        {
            return false;
        }

        // Fills BuildingDatalist with the buildings of the task's BuildType; each case below picks
        // its target from it.
        CGameDataMgr.Instance.BuildingDataMgr.GetBuildingData(CurTaskData.BuildType, out BuildingDatalist);
        switch (CurTaskData.Type)
        {
            case TaskType_Enum.ObjectUpgrade:
                {
                    CBuildingData buildingTask = null;
                    // Picks the first building of the type that is placed on the map and whose
                    // instance reports this task's state as true.
                    buildingTask = BuildingDatalist.Find((CBuildingData Value) =>
                    {
                        CBuildingBase CurBuildingBase = null;
                        return GameMapManager.GetBuilding(Value.ID, out CurBuildingBase) ? CurBuildingBase.CheckGameTaskState(CurTaskData) : false;                  //查看场景里任务的状态
                    });
                    if (buildingTask != null)
                    {
                        CurGameEventController.OnBuildingClickEvent(buildingTask.ID, CurTaskData.ID, CurTaskAction);
                        return true;
                    }
                }
                break;
            case TaskType_Enum.UnlockBuildings:
                {
                    CBuildingData buildingTask = null;
                    // Here the target is the first building not yet on the map, since only such a
                    // building can be unlocked.
                    buildingTask = BuildingDatalist.Find((CBuildingData Value) =>
                    {
                        CBuildingBase CurBuildingBase = null;
                        return !GameMapManager.GetBuilding(Value.ID, out CurBuildingBase);
                    });
                    if (buildingTask != null)
                    {
                        Vector3 OutPosition = new Vector3(0, 0, 0);
                        // Only when the map gives an unlock position does it move the camera over
                        // 0.3 seconds and open the build confirmation; otherwise it falls through
                        // to false.
                        if(GameMapManager.GetUnlockBuildingPosition(buildingTask.ID, out OutPosition))                                            
                        {
                            PlayerController.RefreshCameraPosition(OutPosition, 0.3f, true);
                            CurGameEventController.OnBuildConfirmClickEvent(buildingTask.ID, CurTaskAction);
                            return true;
                        }
                    }
                }
                break;
            case TaskType_Enum.AttendanceCount:
                {
                    // Centres the camera on the first building of the type if it is placed; no
                    // event is raised.
                    if(BuildingDatalist.Count>0)
                    {
                        CBuildingBase CurBuildingBase = null;
                        if (GameMapManager.GetBuilding(BuildingDatalist[0].ID, out CurBuildingBase))
                        {
                            PlayerController.RefreshCameraPosition(CurBuildingBase.GetBuildingObject().transform.position, 0.3f, true);
                        }
                    }
                }
                break;
            case TaskType_Enum.UnlockMap:
                {
                    CGameUIManager GameUIManager = CGameUIManager.GetInstance();
                    // Closes the task panel if one is registered, then shows the scene upgrade
                    // panel.
                    if(GameUIManager.IsGameUIObject(GameUIEnum.TaskUI))
                    {
                        CGameUIManager.GetInstance().GetGameUIObject(GameUIEnum.TaskUI).CloseUI();
                    }
                    GameUIManager.GetGameUIObject(GameUIEnum.SceneUpgradeUI).ShowUI(true);
                }
                break;
        }
        return false;
    }


    public virtual void CloseUI()
    {
    }

    /// <summary>
    /// Unity destroys the object at the end of the frame; RootMainUI is not cleared here.
    /// </summary>
    public virtual void DestroyUI()
    {
        if (RootMainUI)
        {
            GameObject.Destroy(RootMainUI);
        }
    }
}
