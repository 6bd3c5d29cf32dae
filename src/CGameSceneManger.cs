/*
 * Switches Unity scenes behind a loading screen. A SwitchScene overload starts a coroutine that
 * loads the scene bundle and begins an async scene load with activation held back. Update, called
 * each frame while loading, advances the progress bar and allows activation once the bar passes 1.
 * When the load completes, the coroutine calls its completion callback, and ActivationGameScene
 * can then remove the loading UI.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using System;
using XLua;

/// <summary>
/// Pairs an asset bundle name with the game ID it belongs to.
/// </summary>
public struct DownloadEndGameAssetbundleInfo
{
    public string bundlename;
    public byte BelongGameId;

    public DownloadEndGameAssetbundleInfo(byte gameid, string name)
    {
        bundlename = name;
        BelongGameId = gameid;
    }
}

[Hotfix(HotfixFlag.Stateless)]
public class CGameSceneManger
{
    private GameObject LoadingProgressUI;
    private AsyncOperation AsyncLoadSceneOperation;
    private bool bAsyncLoadingScene;
    private float fAsyncLoadProgress;

    /// <summary>
    /// Created on the first GetInstance call.
    /// </summary>
    public static CGameSceneManger GameSceneManger;

    private CGameSceneManger()
    {
        this.bAsyncLoadingScene = false;
        this.fAsyncLoadProgress = 0;
        this.LoadingProgressUI = null;
    }

    public static CGameSceneManger GetInstance()
    {
        if (GameSceneManger == null)
        {
            GameSceneManger = new CGameSceneManger();
        }
        return GameSceneManger;
    }

    public void ActivationGameScene()
    {
        // Leaves the loading UI in place while a load is still running or before any load has
        // started.
        if (bAsyncLoadingScene || AsyncLoadSceneOperation == null || LoadingProgressUI == null)
        {
            return;
        }

        if (!AsyncLoadSceneOperation.allowSceneActivation ||
            !LoadingProgressUI.activeSelf)
        {
            return;
        }

        LoadingProgressUI.SetActive(false);
        // After DestroyImmediate, Unity's null comparison treats the field as null, so the next
        // load makes a new loading UI.
        UnityEngine.Object.DestroyImmediate(LoadingProgressUI); 
    }

    public void Update(float timedelta)
    {
        if (bAsyncLoadingScene)
        {
            UpdateAsyncLoadProgress();
        }
    }

    /// <summary>
    /// The string, index and map-ID versions differ only in how the scene is named and which
    /// completion callback runs.
    /// </summary>
    private IEnumerator LoadGameScene(string scenename, GameState_Enum eGameState)
    {
        AssetBundleManager.LoadAssetBundleFromLocal(GameDefine.AssetBundleSavePath, GameDefine.SceneAssetBundle);
        bAsyncLoadingScene = true;
        AsyncLoadSceneOperation = SceneManager.LoadSceneAsync(scenename);
        // With activation held back, Unity stops the load at 0.9 progress until
        // UpdateAsyncLoadProgress sets it to true.
        AsyncLoadSceneOperation.allowSceneActivation = false;
        ShowLoadingProgressUI();
        // Resumes only after the scene is activated, so the completion callback runs in the new
        // scene.
        yield return AsyncLoadSceneOperation;

        CGameController.GetInstance().LoadSceneFinishCallBack(eGameState, -1);
    }

    private IEnumerator LoadGameScene(int sceneindex, GameState_Enum eGameState)
    {
        AssetBundleManager.LoadAssetBundleFromLocal(GameDefine.AssetBundleSavePath, GameDefine.SceneAssetBundle);
        bAsyncLoadingScene = true;
        AsyncLoadSceneOperation = SceneManager.LoadSceneAsync(sceneindex);
        AsyncLoadSceneOperation.allowSceneActivation = false;
        ShowLoadingProgressUI();
        yield return AsyncLoadSceneOperation;

        CGameController.GetInstance().LoadSceneFinishCallBack(eGameState, -1);
    }

    private IEnumerator LoadGameScene(string scenename, int mapID,Action<GameState_Enum, int> finishAction)
    {
        AssetBundleManager.LoadAssetBundleFromLocal(GameDefine.AssetBundleSavePath, GameDefine.SceneAssetBundle);
        bAsyncLoadingScene = true;
        AsyncLoadSceneOperation = SceneManager.LoadSceneAsync(scenename);
        AsyncLoadSceneOperation.allowSceneActivation = false;

        ShowLoadingProgressUI();
        
        yield return AsyncLoadSceneOperation;

        finishAction(GameState_Enum.GameState_Game, mapID);
    }

    public void SwitchScene(string scenename, GameState_Enum eGameState)
    {
        GameMain.SC(LoadGameScene(scenename, eGameState));
    }

    public void SwitchScene(int sceneindex, GameState_Enum eGameState)
    {
        GameMain.SC(LoadGameScene(sceneindex, eGameState));
    }

    public void SwitchScene(int mapID, Action<GameState_Enum,int> finishAction)
    {
        CMapData OutMapData = null;
        // A failed lookup is logged, and the scene load starts only when map data came back.
        if (!CGameDataMgr.Instance.MapDataMgr.GetMapData(mapID, out OutMapData, CPlayerController.GetInstance().MapLevel))
        {
            DebugLog.LogError(string.Format("加载场景 ID={0}失败!!!", mapID));
        }

        if (OutMapData != null)
        {
            GameMain.SC(LoadGameScene(OutMapData.ScenePrefab, mapID, finishAction));
        }
    }

    private void ShowLoadingProgressUI()
    {
        if (LoadingProgressUI == null)
        {
            AssetBundle bundle = AssetBundleManager.GetAssetBundle(GameDefine.UIAssetBundle);
            LoadingProgressUI = GameMain.instantiate(bundle.LoadAsset<UnityEngine.Object>("Loading")) as GameObject;
            LoadingProgressUI.transform.SetParent(GameMain.PromptUIPointTransform,false);
        }

        // Each load fills the bar from the start.
        fAsyncLoadProgress = 0;
        // Shows the app version on the loading screen each time it opens.
        LoadingProgressUI.transform.Find("ImageBG/Text_Level").GetComponent<Text>().text = "v" + Application.version;
        LoadingProgressUI.SetActive(true);
    }

    private void UpdateAsyncLoadProgress()
    {
        if (!bAsyncLoadingScene)
        {
            return;
        }
        // Below 0.9 the bar follows Unity's progress; after that it grows 0.05 per call, so from
        // 0.9 it passes 1 after about three frames.
        if (AsyncLoadSceneOperation.progress < 0.9f)
        {
            //未加载到90%之前，进度跟着下载的进展走，  
            fAsyncLoadProgress = AsyncLoadSceneOperation.progress;
        }
        else
        {
            fAsyncLoadProgress += 0.05f;
        }

        if (LoadingProgressUI != null)
        {
            LoadingProgressUI.transform.Find("ImageBG/Img_ProcessBar").GetComponent<Image>().fillAmount = fAsyncLoadProgress;
        }

        //进度>100 显示场景  
        if (fAsyncLoadProgress > 1)
        {
            // Clearing the flag stops further progress updates and lets ActivationGameScene act
            // once activation is allowed.
            bAsyncLoadingScene = false;
            AsyncLoadSceneOperation.allowSceneActivation = true;
        }
    }
}
