/*
 * The boot scene's component. It builds what the boot scene holds (cameras, the always-on canvas,
 * the designer's GameConstant values), loads the tables, starts the controller, and each frame
 * drives the controller, the scene loader and the network dispatcher. On pause and quit it saves
 * the game and its clock and stamps the offline time that CLocalPlayerData reads at the next start.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using XLua;

/// <summary>
/// 游戏入口
/// </summary>
[Hotfix(HotfixFlag.Stateless)]
public class GameMain : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; SC, ST and WaitForCall start and stop coroutines on this object, so they need
    /// Awake to have run.
    /// </summary>
    public static GameMain Instance;

    /// <summary>
    /// 主相机
    /// </summary>
    public static Transform MainCamera;

    /// <summary>
    /// UI相机
    /// </summary>
    public static Transform UICamera;

    /// <summary>
    /// 提示UI挂点
    /// </summary>
    public static Transform PromptUIPointTransform;

    /// <summary>
    /// 地图范围，由相机盒子设定
    /// </summary>
    public Rect MapSizeRect;

    /// <summary>
    /// 服务器地址 "ip:port"，为空时单机运行
    /// </summary>
    public static string ServerAddress = "";

    /// <summary>
    /// 双倍收益开关（场景设定）
    /// </summary>
    public static bool DoubleIncomeState;

    /// <summary>
    /// DontDestroyOnLoad keeps this object, and with it GameConstant, through later scene loads;
    /// DoubleIncomeState is copied from the static that the host sets from --double-income.
    /// </summary>
    void Awake()
    {
        Instance = this;
        DontDestroyOnLoad(gameObject);

        GameConstant Constant = gameObject.AddComponent<GameConstant>();
        Constant.DoubleIncomeState = DoubleIncomeState;
        Constant.TurntableIntervalDataList = new List<int> { 0, 300, 600, 1200, 1800 };
        Constant.AnswerIntervalDataList = new List<int> { 300, 600, 1200 };
        // Each color's description is its Color.ToString text.
        Color[] Colors = { Color.white, Color.green, Color.red, Color.yellow, Color.gray, Color.black, Color.cyan, Color.blue, Color.gray };
        foreach (Color CurColor in Colors)
        {
            Constant.ColorDataList.Add(new GameConstant.ColorData { color = CurColor, description = CurColor.ToString() });
        }
        Constant.EmojiDataList.Add(new GameConstant.EmojiDataData { Type = 0, IconName = "Emoji_Happy" });
        Constant.EmojiDataList.Add(new GameConstant.EmojiDataData { Type = 1, IconName = "Emoji_Busy" });

        GameObject CameraRoot = CreateSceneObject("CameraRoot", null);
        MainCamera = CreateSceneObject("Main Camera", CameraRoot.transform).transform;
        MainCamera.gameObject.AddComponent<Camera>().orthographicSize = Constant.FovMaxValue;
        CreateSceneObject("ScreenGlow", CreateSceneObject("Camera_Effect", CameraRoot.transform).transform).AddComponent<ParticleSystem>();
        UICamera = CreateSceneObject("UICamera", null).transform;
        UICamera.gameObject.AddComponent<Camera>();
        CreateSceneObject("EventSystem", null).AddComponent<EventSystem>();

        // CCustomDialog.InstantiatePromptUI finds this canvas by the name Canvas_AlwaysUI and its
        // PromptUI child by name, so both names must stay as they are for prompts to land on the
        // prompt layer.
        GameObject Canvas = CreateSceneObject("Canvas_AlwaysUI", null);
        Canvas.AddComponent<Canvas>().worldCamera = UICamera.GetComponent<Camera>();
        CreateSceneObject("UI", Canvas.transform);
        CreateSceneObject("MiddleUI", Canvas.transform);
        PromptUIPointTransform = CreateSceneObject("PromptUI", Canvas.transform).transform;
    }

    /// <summary>
    /// Only root objects get DontDestroyOnLoad; a child is kept through scene loads by its root,
    /// and SetParent with false keeps the child's local transform values.
    /// </summary>
    GameObject CreateSceneObject(string Name, Transform Parent)
    {
        GameObject NewObject = new GameObject(Name);
        if (Parent == null)
        {
            DontDestroyOnLoad(NewObject);
        }
        else
        {
            NewObject.transform.SetParent(Parent, false);
        }
        return NewObject;
    }

    /// <summary>
    /// Tables are loaded before the controller initializes; without a server address no login is
    /// requested and the game runs alone.
    /// </summary>
    void Start()
    {
        CGameDataMgr.Instance.LoadAllCsv();
        CGameController.GetInstance().Initialization();
        if (!string.IsNullOrEmpty(ServerAddress))
        {
            CGameController.GetInstance().RequestLogin();
        }
    }

    void Update()
    {
        // Messages queued by the socket thread are handled before the controller's update, so
        // their effects reach this frame's update.
        CMsgDispatcher.GetInstance().DispatchMessages();
        CGameController.GetInstance().Update(Time.deltaTime);
        CGameSceneManger.GetInstance().Update(Time.deltaTime);
        if (!string.IsNullOrEmpty(ServerAddress))
        {
            CGameController.GetInstance().CheckConnectServerState();
        }
    }

    void OnApplicationPause(bool PauseState)
    {
        // Saves only when the app goes into pause, not when it comes back.
        if (PauseState)
        {
            SaveGame();
        }
    }

    void OnApplicationQuit()
    {
        SaveGame();
    }

    /// <summary>
    /// 保存游戏并记录离线时间
    /// </summary>
    void SaveGame()
    {
        CGameController.GetInstance().SaveGameData();
        CGameTimeManger.GameTimeManger.SaveGameTime();
        // The key joins the player id with OfflineTime, for id 42 "42OfflineTime", and the value
        // is whole seconds from 1970 on the local clock, since DateTime.Now is local time.
        StateStorage.SaveData(string.Format("{0}OfflineTime", CGameController.GetInstance().GetPlayerID()), GameCommon.ConvertDataTimeToLong(DateTime.Now));
    }

    public string GetServerIP()
    {
        // For "HOST:7000" the IP is "HOST" and the port 7000; with no address they give null and
        // 0.
        return string.IsNullOrEmpty(ServerAddress) ? null : ServerAddress.Split(':')[0];
    }

    public int GetServerPort()
    {
        return string.IsNullOrEmpty(ServerAddress) ? 0 : int.Parse(ServerAddress.Split(':')[1]);
    }

    public string GetAppCodeVersion()
    {
        return Application.version;
    }

    public static Coroutine SC(IEnumerator Routine)
    {
        return Instance.StartCoroutine(Routine);
    }

    /// <summary>
    /// StopCoroutine with an IEnumerator stops only a coroutine started with that same enumerator
    /// object, so callers must keep the one they passed to SC.
    /// </summary>
    public static void ST(IEnumerator Routine)
    {
        Instance.StopCoroutine(Routine);
    }

    public static UnityEngine.Object instantiate(UnityEngine.Object Original)
    {
        // Object.Instantiate is reachable here as an inherited static; this wrapper lets static
        // classes such as CCustomDialog copy prefabs.
        return Instantiate(Original);
    }

    /// <summary>
    /// 延时回调，时间小于0时下一帧回调
    /// </summary>
    public static void WaitForCall(float DelayTime, Action CallBack)
    {
        Instance.StartCoroutine(WaitForCallIEnumerator(DelayTime, CallBack));
    }

    static IEnumerator WaitForCallIEnumerator(float DelayTime, Action CallBack)
    {
        // A negative delay waits one frame while zero goes through WaitForSeconds; for
        // WaitForCall(-1, f), f runs on the next frame.
        if (DelayTime < 0)
        {
            yield return null;
        }
        else
        {
            yield return new WaitForSeconds(DelayTime);
        }
        CallBack();
    }
}
