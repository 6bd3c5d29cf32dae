/*
 * Runs the client's top-level lifecycle as a lazily created singleton. It connects to a login
 * server and logs in with a visitor account, moves between login and game states, builds the game
 * scene once a scene load finishes, and sends save data to the server. The constructor registers
 * network message handlers with the dispatcher and reads the stored visitor id from an INI file.
 * On connect, ConnectLoginServer sends message 2008, and the reply handler reconnects to the
 * returned gateway and sends the visitor login. State changes go through AnyWhereBackToHallSceneUI
 * and LoadSceneFinishCallBack, which also serves as the scene manager's completion callback.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

using USocket.Messages;
using DG.Tweening;


[XLua.Hotfix(XLua.HotfixFlag.Stateless)]
public class CGameController
{
    /// <summary>
    /// Set by GetInstance on first use; the first call also runs the constructor's handler
    /// registration and config loading.
    /// </summary>
    public static CGameController GameController;          //游戏控制器对象
    /// <summary>
    /// Code elsewhere compares this with &gt;= GameState_Game, so any state ordered after
    /// GameState_Game also counts as in-game.
    /// </summary>
    private GameState_Enum        GameState;               //游戏状态变量

    /// <summary>
    /// Retries the login-server connection every 3 seconds. It is created once and reused by later
    /// RequestLogin calls.
    /// </summary>
    private CTimerCirculateCall   LoginNetReconnectTimer;
    /// <summary>
    /// Drives the 5-second reconnect loop started by CheckConnectServerState.
    /// </summary>
    private CTimerCirculateCall   ReconnectTimer;

    /// <summary>
    /// Becomes true only after the gateway connection succeeds. RequestLogin sends the visitor
    /// login directly only when it is set.
    /// </summary>
    private bool bHavedGetGateServer;


    //-------------访客账号相关--------------
    private uint nReconnectTimes;
    /// <summary>
    /// Static so the static ConnectLoginServer can set it. While true, heartbeat, back-state and
    /// reconnect-detection calls return early.
    /// </summary>
    private static bool bDisconnectReconnection;

    /// <summary>
    /// Zero means no stored account. It is loaded from the INI file, then replaced by the server's
    /// PlayerID on login success and written back.
    /// </summary>
    private uint nVisitorAccountId;

    //============服务器房间ID======

    private byte   nGameServerID;
    /// <summary>
    /// The server ids are assigned only by StartGame. nGameServerID is later used as the routing
    /// type in SendMsgToGameServer.
    /// </summary>
    private uint   nServerRoomID;
    private ushort nServerLevelID;

    /// <summary>
    /// The fields are reset first, so LoadAccountConfig on the last line overwrites the zero
    /// visitor id with the stored value.
    /// </summary>
    private CGameController()
    {
        bHavedGetGateServer = false;

        bDisconnectReconnection = false;
        nVisitorAccountId = 0;
        nGameServerID = 0;
        nServerRoomID = 0;
        nServerLevelID = 0;

        nReconnectTimes = 0;

        SetGameState(GameState_Enum.GameState_Luancher);
        RegisterMsgHandle();  
        LoadAccountConfig();
    }

    /// <summary>
    /// Lazy creation: the first caller triggers handler registration and the INI read.
    /// </summary>
    public static CGameController GetInstance()
    {
        if (GameController == null)
        {
            GameController = new CGameController();
        }

        return GameController;
    }

    private void RegisterMsgHandle()
    {
        // Each protocol message id maps to one handler with the signature (type, message) -> bool.
        CMsgDispatcher.GetInstance().RegMsgDictionary(159, HandleLoginServerDisconnectMsg);
        CMsgDispatcher.GetInstance().RegMsgDictionary(60, HandleCloseAllConnectMsg);
       
        CMsgDispatcher.GetInstance().RegMsgDictionary(2009, HandleBackPlayerLoginGameMsg);
        CMsgDispatcher.GetInstance().RegMsgDictionary(5, HandleBackLoginSuccessMsg);
        CMsgDispatcher.GetInstance().RegMsgDictionary(3, HandleBackLoginFailedMsg);
        CMsgDispatcher.GetInstance().RegMsgDictionary(104, HandleBackLoginWhyFailedMsg);

        CMsgDispatcher.GetInstance().RegMsgDictionary(17, HandleBackServerCutConnectMsg);
        CMsgDispatcher.GetInstance().RegMsgDictionary(126, HandleBackPlayerDisconnectionMsg);

        CMsgDispatcher.GetInstance().RegMsgDictionary(18, HandleLeaveGameLevelMsg);
        CMsgDispatcher.GetInstance().RegMsgDictionary(216, HandleReceiveMapDataMsg);
    }

    //消息网络相关
    private bool HandleLoginServerDisconnectMsg(uint type, UMessage msg)
    {
        // Any pending wait dialog is closed before confirm dialog 1021 appears.
        CCustomDialog.CloseCustomWaitUI();
        CCustomDialog.OpenCustomConfirmUI(1021u);
       
        return true;
    }
    private bool HandleCloseAllConnectMsg(uint type, UMessage msg)
    {
        // The callback runs only when the user confirms, returning to the login state, which also
        // closes the network.
        CCustomDialog.OpenCustomConfirmUI(1004u, delegate (System.Object param)
        {
            AnyWhereBackToHallSceneUI(GameState_Enum.GameState_Login);
        });

        return true;
    }
    private bool HandleBackPlayerLoginGameMsg(uint type, UMessage msg)
    {
        // Layout is a status byte, followed by the gateway IP string and int port only when the
        // status is nonzero.
        byte nGateStatus = msg.ReadByte();

        // The login-server connection is closed on every path, so on either failure below the
        // client is left unconnected and shows dialog 1005.
        NetWorkClient.GetInstance().CloseNetwork();

        if (nGateStatus > 0)
        {
            string strGateIp = msg.ReadString();
            int nGatePort = msg.ReadInt();

            Debug.Log("Get gateSer Ip:" + strGateIp + ",Port:" + nGatePort);

            //重新连接网关服务器 
            if (NetWorkClient.GetInstance().InitNetWork(strGateIp, nGatePort))
            {
                // The flag is set before the login request so later RequestLogin calls also send
                // the visitor login.
                bHavedGetGateServer = true;
                RequestVisitorAccountLogin();
                
                return true;
            }
            else
            {
                Debug.Log("Can not connect gateser!");
            }         
        }
        else
        {
            Debug.Log("Can not get gateser ip and port!");
        } 

        // Both failure branches reach this point: no gateway address, or the gateway connection
        // failed.
        CCustomDialog.CloseCustomWaitUI();
        CCustomDialog.OpenCustomConfirmUI(1005u);

        return true;
    }
    private bool HandleBackLoginSuccessMsg(uint type, UMessage msg)
    {
        
        CPlayerController player = CPlayerController.GetInstance();
        // ReadPlayerData consumes the message. The resulting PlayerID becomes the stored visitor
        // id, so the next launch logs in as the same account.
        player.PlayerData.ReadPlayerData(msg);

        nVisitorAccountId = player.PlayerData.PlayerID;
        WriteAccountConfig();

        CCustomDialog.CloseCustomWaitUI();

        return true;
    }
    private bool HandleBackLoginFailedMsg(uint type, UMessage msg)
    {
        CCustomDialog.CloseCustomWaitUI();

        // Only flag value 1 shows a dialog; any other value just closes the wait UI.
        byte flag = msg.ReadByte();
        if (flag == 1)          //验证不通过
        {
           CCustomDialog.OpenCustomConfirmUI(1001u);
        }

        return true;
    }
    private bool HandleBackLoginWhyFailedMsg(uint type, UMessage msg)
    {
        // Unlike the handler above, this one leaves any wait dialog open.
        byte flag = msg.ReadByte();
        if (flag == 1)          //验证不通过
        {  
            CCustomDialog.OpenCustomConfirmUI(1003u);
        }

        return true;
    }
    private bool HandleBackServerCutConnectMsg(uint type, UMessage msg)
    {
        // The account id is persisted before the user is offered the return to login.
        WriteAccountConfig();
        CCustomDialog.OpenCustomConfirmUI(1002u, delegate (System.Object p)
        {
            AnyWhereBackToHallSceneUI(GameState_Enum.GameState_Login);
        });

        return false;
    }
    private bool HandleBackPlayerDisconnectionMsg(uint type, UMessage msg)
    {
        // Consumes a byte, byte, uint and byte without using them.
        msg.ReadByte();
        msg.ReadByte();
        msg.ReadUInt();
        msg.ReadByte();

        return true;
    }
    private bool HandleBackMidEnterRoomMsg(uint type, UMessage msg)
    {
        return true;
    }

    private bool HandleLeaveGameLevelMsg(uint type, UMessage msg)
    {
        // Layout is a uint player id followed by a signed result. Messages for another player
        // return false, and a negative result shows dialog 1007.
        uint player_id = msg.ReadUInt();
        sbyte result = msg.ReadSByte();
        if (player_id != GetPlayerID())
        {
            return false;
        }

        if(result < 0)
        {
            CCustomDialog.OpenCustomConfirmUI(1007u);
        }

        return true;
    }

    private bool HandleReceiveMapDataMsg(uint type, UMessage msg)
    {
        // A leading uint is skipped before the map data is read.
        msg.ReadUInt();

        CPlayerController player = CPlayerController.GetInstance();
        player.PlayerData.ReadMapData(msg);

        byte MapID = player.PlayerData.PlayerCurMapID;

        // The state is set before SwitchScene, so map data arriving while already in game only
        // updates player data and does not start another scene load.
        if (GameState != GameState_Enum.GameState_Game)
        {
            SetGameState(GameState_Enum.GameState_Game);
            CGameSceneManger.GetInstance().SwitchScene(MapID, LoadSceneFinishCallBack);
        }
        return true;
    }




    //本地控制
    public void Initialization()
    {
        // A stored id of 0 leaves the player data's current id untouched.
        if (nVisitorAccountId != 0)
        {
            CPlayerController.GetInstance().PlayerData.PlayerID = nVisitorAccountId;
        }
        // Enters the login state and runs the Login branch directly, which reloads local data and
        // switches to the saved map scene.
        SetGameState(GameState_Enum.GameState_Login);
        LoadSceneFinishCallBack(GameState);
    }

    public void SetGameState(GameState_Enum GameState)
    {
        this.GameState = GameState;
    }

    public GameState_Enum GetGameState()
    {
        return GameState;
    }

    public uint GetGameServerRoomID()
    {
        return nServerRoomID;
    }

    public ushort GetGameServerLevelID()
    {
        return nServerLevelID;
    }

    public bool IsReconnectionState()
    {
        return bDisconnectReconnection;
    }


    /// <summary>
    /// Every active game UI is closed first. The Login branch passes this method back to
    /// SwitchScene as its completion callback.
    /// </summary>
    public void LoadSceneFinishCallBack(GameState_Enum GameState, int MapID = -1 )
    {
        CGameUIManager.GetInstance().CloseAllActiveGameUI();

        CPlayerController player_ctrl = CPlayerController.GetInstance();
        switch (GameState)
        {
            case GameState_Enum.GameState_Login:

                player_ctrl.DestroyPlayerData();
                player_ctrl.LoadGamePlayerData();
                player_ctrl.PlayerData.ReadPlayerLocalData();

                CGameSceneManger.GetInstance().SwitchScene(player_ctrl.PlayerData.PlayerCurMapID, LoadSceneFinishCallBack);

                break;

            case GameState_Enum.GameState_Game: 

                SetGameState(GameState_Enum.GameState_Game);

                //重置主镜头
                Transform CamPosition = GameObject.Find("CamPosition").transform;
                GameMain.MainCamera.position = CamPosition.position;
                GameMain.MainCamera.rotation = CamPosition.rotation;

                #region--初始化游戏地图
                CLocalPlayerData localdata = player_ctrl.PlayerData;
                // hasKey is captured once as the first-run test. A missing guide key wipes all
                // PlayerPrefs and saves a restart marker, e.g. PlayerID 42 gives key
                // "Restart===42".
                bool hasKey = StateStorage.HasKey(localdata.GuideKey);
                if (!hasKey)
                {
                    PlayerPrefs.DeleteAll();
                    StateStorage.SaveData<bool>(string.Format("Restart==={0}", localdata.PlayerID), true);
                }
             
                // Map data is loaded before the buildings of the same map.
                CGameMapManager.GetInstance().LoadMapData(localdata.PlayerCurMapID);          //指定地图
                CGameMapManager.GetInstance().LoadGameMap(localdata.PlayerCurMapID);        //指定地图加载建筑
                #endregion

                #region---初始化玩家
                player_ctrl.LoadDuplicateResource();
                #endregion

                #region--初始化游戏时间
                CGameTimeManger.GameTimeManger.LoadGameTime();
                CGameTimeManger.GameTimeManger.InitGameTime(0);
                #endregion

                #region 系统任务
                // The key is checked again here. While it is absent, three new tasks are requested
                // with argument 0.
                if (!StateStorage.HasKey(localdata.GuideKey))
                {
                    for (int i = 0; i < 3; i++)
                    {
                        player_ctrl.PlayerData.GetNewTaskID(0);
                    }
                }
                #endregion

                #region --显示UI
                CGameUIManager.GetInstance().GetGameUIObject(GameUIEnum.InformationUI).ShowUI(true);
                CGameUIManager.GetInstance().GetGameUIObject(GameUIEnum.MainUI).ShowUI(true);
                CGameUIManager.GetInstance().GetGameUIObject(GameUIEnum.PlayerTopUI).ShowUI(true);
                #endregion

                // The game scene is activated only after the map, resources, time and main UIs are
                // ready.
                CGameSceneManger.GetInstance().ActivationGameScene();

                // On a first run with an empty map the guide UI is shown and the guide key is not
                // saved in this branch.
                if (!hasKey && localdata.CurMapData.IsMapEmpty())
                {
                    CGameUIManager.GetInstance().GetGameUIObject(GameUIEnum.GuideUI).ShowUI(true);
                }
                else 
                {
                    if (!hasKey)
                    {
                        // Any other first-run case marks the guide as done here, so later loads
                        // skip the wipe and task grant.
                        StateStorage.SaveData<bool>(localdata.GuideKey, true);
                    }

                    // The offline-revenue popup takes priority over the login reward. LoadGameMap
                    // zeroes OfflineTime, so a map reload never shows it.
                    if (localdata.OfflineTime > 600)
                    {
                        ((COfflineRevenue)CGameUIManager.GetInstance().GetGameUIObject(GameUIEnum.OffLineRevenueUI)).ShowUI(true);
                    }
                    else
                    {
                        //检测是否可以弹出
                        if (player_ctrl.IsLoginRewardUIActive())
                        {
                            CGameUIManager.GetInstance().GetGameUIObject(GameUIEnum.LoginRewardUI).ShowUI(true);
                        }
                    }
                }     
              
                break;
        }
    }

    /// <summary>
    /// Stores the server ids and then enters the game state. The target is not Login, so
    /// AnyWhereBackToHallSceneUI keeps the network open.
    /// </summary>
    private bool StartGame(byte GameServerId, uint ServerRoomId, ushort ServerLevelId)
    {
        nGameServerID = GameServerId;
        nServerRoomID = ServerRoomId;
        nServerLevelID = ServerLevelId;

        GameMain.Instance.StopAllCoroutines();
        //去后台索要角色数据
        AnyWhereBackToHallSceneUI(GameState_Enum.GameState_Game);

        return true;
    }

    /// <summary>
    /// Example going from Game to Login: close the network, destroy game data since Game &gt;=
    /// Game, set Login, then reload local data and switch scenes.
    /// </summary>
    public  void AnyWhereBackToHallSceneUI(GameState_Enum gameState = GameState_Enum.GameState_Login)
    {
        if (gameState == GameState_Enum.GameState_Login)
        {
            NetWorkClient.GetInstance().CloseNetwork();
        }

        if(GameState >= GameState_Enum.GameState_Game)
             DestroyGameData();
      
        SetGameState(gameState);
        LoadSceneFinishCallBack(gameState, -1);
    }

    /// <summary>
    /// Reloads the current map without touching the network. OfflineTime is zeroed so the
    /// offline-revenue popup is skipped.
    /// </summary>
    public  void LoadGameMap()
    {
        CPlayerController player_ctrl = CPlayerController.GetInstance();

        DestroyGameData();
        player_ctrl.LoadGamePlayerData();
        player_ctrl.PlayerData.ReadPlayerLocalData();
        player_ctrl.PlayerData.OfflineTime = 0;
        CGameSceneManger.GetInstance().SwitchScene(player_ctrl.PlayerData.PlayerCurMapID, LoadSceneFinishCallBack);
    }

    public uint GetPlayerID()
    {
        return CPlayerController.GetInstance().PlayerData.PlayerID;
    }



    public void OnApplicationFocus(bool focus)
    {
    }


    /// <summary>
    /// If not connected and the connect fails, a 3-second retry timer is registered. If the connect
    /// succeeds, message 2008's reply drives the login, and the flag check below avoids a duplicate
    /// while the gateway is unknown.
    /// </summary>
    public  void RequestLogin()
    {
        if (!NetWorkClient.GetInstance().IsSocketConnected)
        {
            if (!ConnectLoginServer())
            {
                // The timer is created once but registered on every failed call.
                if (LoginNetReconnectTimer == null)
                    LoginNetReconnectTimer = new CTimerCirculateCall(3.0f, LoginNetReconnectCallBack);

                CTimerManager.Instance.RegisterTimer(LoginNetReconnectTimer);
                return;
            }
        }
        
        if(bHavedGetGateServer)
            RequestVisitorAccountLogin();
    }

    /// <summary>
    /// On success the timer is only marked for deletion; the visitor login then comes from the 2008
    /// reply handler.
    /// </summary>
    private void LoginNetReconnectCallBack(System.Object param)
    {
        if(ConnectLoginServer())
        {
            LoginNetReconnectTimer.SetDeleteFlag(true);
        }
    }

    //---连接GateServer服务器
    public static bool ConnectLoginServer()
    {
        // Default values are used when GameMain returns an empty IP or port 0.
        string str_ip = GameMain.Instance.GetServerIP();
        int n_port = GameMain.Instance.GetServerPort();

        if (str_ip == string.Empty)
        {
            str_ip = "192.168.0.129";
        }

        if (n_port == 0)
        {
            n_port = 19701;
        }

        bool bConnect = NetWorkClient.GetInstance().InitNetWork(str_ip, n_port);
        // A failure sets the static reconnection flag, which suppresses heartbeat and back-state
        // messages; a success clears it.
        bDisconnectReconnection = !bConnect;

        if (bConnect == true)
        {
            USocket.Messages.UMessage signin = new USocket.Messages.UMessage(2008u);
            NetWorkClient.GetInstance().SendMsg(signin);
        }
        else
        {
            Debug.Log("Can not connect gateser! Ip:" + str_ip + ",Port:" + n_port);
        }

        return bConnect;
    }

    //-----------------访客账号---------------------------
    private void RequestVisitorAccountLogin()
    {
        // Layout is account id, device id, app version, platform byte (1 iPhone, 2 Android, 0
        // otherwise), then three empty strings. The id is 0 on a first launch.
        USocket.Messages.UMessage login = new USocket.Messages.UMessage(2u);
        byte nPlatForm = 0;
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            nPlatForm = 1;
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            nPlatForm = 2;
        }

        login.Add(nVisitorAccountId);
        login.Add(SystemInfo.deviceUniqueIdentifier);
        login.Add(GameMain.Instance.GetAppCodeVersion());
        login.Add(nPlatForm);
        login.Add(string.Empty);
        login.Add(string.Empty);
        login.Add(string.Empty);

        NetWorkClient.GetInstance().SendMsg(login);
    }

    private void LoadAccountConfig()
    {
        // Reads key VisitorAccountId in section Account, defaulting to 0 when absent.
        string strPath = GameDefine.AppPersistentDataPath + GameDefine.AccountInfoFile;
        INIParser iniParser = new INIParser();
        iniParser.Open(strPath);
        nVisitorAccountId = iniParser.ReadUIntValue("Account", "VisitorAccountId", 0);
        iniParser.Close();
    }

    private void WriteAccountConfig()
    {
        string strPath = GameDefine.AppPersistentDataPath + GameDefine.AccountInfoFile;
        INIParser iniParser = new INIParser();
        iniParser.Open(strPath);
        // Stored as a decimal string, matching the uint read in LoadAccountConfig.
        iniParser.WriteValue("Account", "VisitorAccountId", nVisitorAccountId.ToString());
        iniParser.Close();
    }

    //------------存档相关-------------

    public void RequestSaveBuildingDataMsg(ConstructData BuildingData)
    {
        if (BuildingData == null)
        {
            return;
        }

        //发送存档服务器 建筑ID；
        USocket.Messages.UMessage msg = new USocket.Messages.UMessage(217u);
        // Layout is player id, map id, sub-type byte 3, building id, a one-byte entry count, then
        // key/value pairs.
        msg.Add(GetPlayerID());
        msg.Add(CPlayerController.GetInstance().PlayerData.PlayerCurMapID);
        msg.Add((byte)3);
        msg.Add(BuildingData.nCstId);

        msg.Add((byte)BuildingData.WidgetDataMap.Count);
        foreach (KeyValuePair<ushort, byte> wpair in BuildingData.WidgetDataMap)
        {
            msg.Add(wpair.Key);
            msg.Add(wpair.Value);
        }

        NetWorkClient.GetInstance().SendMsg(msg);
    }

    public void RequestSaveTaskDataMsg(List<ushort> TaskIDList )
    {
        if(TaskIDList == null)
        {
            return;
        }

        USocket.Messages.UMessage msg = new USocket.Messages.UMessage(217u);
        msg.Add(GetPlayerID());
        msg.Add(CPlayerController.GetInstance().PlayerData.PlayerCurMapID);
        // Same message 217 as the building save, with sub-type 1 and a one-byte count of task ids.
        msg.Add((byte)1);

        msg.Add((byte)TaskIDList.Count);
        foreach (UInt16 tid in TaskIDList)
        {
            msg.Add(tid);
        }

        NetWorkClient.GetInstance().SendMsg(msg);
    }

    public void RequestSaveRoleDataMsg(CLocalPlayerData PlayerData)
    {
        // Message 220 carries the player id followed by coin and diamond values.
        USocket.Messages.UMessage msg = new USocket.Messages.UMessage(220u);
        msg.Add(GetPlayerID());

        //-------------------------------------基本属性
        msg.Add(PlayerData.PlayerCoin);
        msg.Add(PlayerData.PlayerDiamond);

        NetWorkClient.GetInstance().SendMsg(msg);
    }



    private void AutomaticityLogin()
    {
    }

    public void NotifyAppBackStateToGameServer(bool bInBack)
    {
        // Skipped during reconnection. Otherwise it is sent only in Game or later with a live
        // socket, routed through the game server id.
        if (bDisconnectReconnection)
        {
            return;
        }

        if (GameState >= GameState_Enum.GameState_Game && NetWorkClient.GetInstance().IsSocketConnected)
        {
            USocket.Messages.UMessage msg = new UMessage(168u);
            msg.Add(GetPlayerID());
            msg.Add(bInBack);

            SendMsgToGameServer(msg);
        }
    }


    //检测状态
    public void CheckSocketConnectedState()
    {
        if (bDisconnectReconnection)
            return;

        // The heartbeat is message type 0 and uses an exact GameState_Game match rather than >=.
        if (GameState == GameState_Enum.GameState_Game && NetWorkClient.GetInstance().IsSocketConnected)
        {
            //向后台发送合法性检测消息
            USocket.Messages.UMessage msg = new USocket.Messages.UMessage(0);
            msg.Add(GetPlayerID());
            NetWorkClient.GetInstance().SendMsg(msg);
        }
    }

    public void CheckConnectServerState()
    {
        // Because of this early return, the timer below starts only on the call that detects the
        // loss, not on repeated calls.
        if (bDisconnectReconnection)
            return;

        if (GameState >= GameState_Enum.GameState_Game && !NetWorkClient.GetInstance().IsSocketConnected)
        {
            bDisconnectReconnection = true;
            //已经掉线 直接清空游戏并开始重连
            NetWorkClient.GetInstance().CloseNetwork();
            CCustomDialog.OpenCustomWaitUI("网络正在尝试第1次重连...");
            Debug.Log("socket disconnect server");
        }

        if(bDisconnectReconnection)
        {
            // The counter starts at 1 to match the first dialog text. Each tick increments it
            // before display, so the first tick shows attempt 2.
            nReconnectTimes = 1;

            ReconnectTimer = new CTimerCirculateCall(5.0f, ReconnectTimerCallBack);

            //添加到定时器
            CTimerManager.Instance.RegisterTimer(ReconnectTimer);
        }
    }
    private void ReconnectTimerCallBack(System.Object param)
    {
            nReconnectTimes++;

            if (!NetWorkClient.GetInstance().IsSocketConnected)
            {
                CCustomDialog.OpenCustomWaitUI("网络正在尝试第"+ nReconnectTimes.ToString()  + "次重连...");
                Debug.Log(" Reconnecting GateServer ....");
                // On a successful reconnect the client re-requests login, stops the timer, closes
                // the wait dialog and clears the reconnection flag.
                if (NetWorkClient.GetInstance().Reconnect())
                {
                    //重新登录
                    RequestLogin();
                    ReconnectTimer.SetDeleteFlag(true);
                    CCustomDialog.CloseCustomWaitUI();
                    bDisconnectReconnection = false;
                }
            }
    }


    public void SendMsgToGameServer(USocket.Messages.UMessage msg)
    {
        // Ids 0 and 1 are rejected: the message is logged and dropped. A valid id comes only from
        // StartGame.
        if (nGameServerID > 1)
        {
            msg.BaseMsgType = nGameServerID;
            NetWorkClient.GetInstance().SendMsg(msg);
        }
        else
        {
            Debug.Log("GameServerID is not valid" + nGameServerID);
        }
    }

    public void RequestGameServerLogin()
    {
        // Message 100001 carries the player id and the room id stored by StartGame.
        USocket.Messages.UMessage msg = new USocket.Messages.UMessage(100001u);
        msg.Add(GetPlayerID());
        msg.Add(GetGameServerRoomID());
        SendMsgToGameServer(msg);
    }

    
    //退出战斗
    public void RequestGameExitBattle()
    {
        USocket.Messages.UMessage msg = new USocket.Messages.UMessage(124u);
        msg.Add(GetPlayerID());
        SendMsgToGameServer(msg);
    }

    /// <summary>
    /// Coroutines, tweens and timers are stopped before the managers are destroyed. This also drops
    /// registered login or reconnect timers.
    /// </summary>
    public void DestroyGameData()
    {
        //销毁所有正在运行的协程
        GameMain.Instance.StopAllCoroutines();
        //DOTween
        DOTween.Clear();
        //销毁定时器管理器
        CTimerManager.Instance.Clear();
        CGameMapManager.GetInstance().DestroyGame();
        CPlayerManager.GetInstance().DestroyPlayerManager();
        //玩家数据
        CPlayerController.GetInstance().DestroyPlayerData();
        CGameUIManager.GetInstance().DestroyGameUIManager();
        CPlayerManager.GetInstance().DestroyPlayerManager();
        //时间管理器销毁
        CGameTimeManger.GameTimeManger.DestroyGameTimeManager();
        CBuildingPathManager.GetInstance().DestroyBuildingPathManager();

    }




    //-------------------------------------------游戏逻辑
    public void Update(float timedelta)
    {
        //处理地图内部操作流程
        CGameMapManager.GetInstance().ProcessTick();
        //处理时间管理器
        CGameTimeManger.GameTimeManger.Update();
        //定时器管理器
        CTimerManager.Instance.Update(timedelta);
        //玩家心跳包
        CPlayerController.GetInstance().Update();
        //游戏管理器
        CPlayerManager.GetInstance().Update();
        //游戏UI管理器
        CGameUIManager.GetInstance().Update(timedelta);
        //游戏滚动栏
        CRollTextUI.Instance.ProcessTickRollText();
    }

    public void FixedUpdate()
    {
    }

    /// <summary>
    /// Saves only once the guide key exists. It sends the role data, then the tasks, then one 217
    /// message per building.
    /// </summary>
    public void SaveGameData()
    {
        CPlayerController player = CPlayerController.GetInstance();
        if (!StateStorage.HasKey(player.PlayerData.GuideKey))
        {
            return;
        }

        RequestSaveRoleDataMsg(player.PlayerData);
        RequestSaveTaskDataMsg(player.PlayerData.TaskIdList);

        CGameMapManager map_mgr = CGameMapManager.GetInstance();
        List<ConstructData> AllBuilding = new  List<ConstructData>();
        // The out parameter replaces the newly created list with the map manager's list.
        map_mgr.GetAllBuildingFurniture(out AllBuilding);
        foreach (ConstructData constructData in AllBuilding)
        {
            RequestSaveBuildingDataMsg(constructData);
        }
    }
}
