/*
 * A pop-up that lists the fire raid levels and leads into a hero-selection panel for the chosen
 * level. InitUI builds the list panel, wires the close and medal-help buttons, and starts a
 * per-second countdown to the next daily reset. The static ComputeRaidResetTime stores tomorrow's
 * midnight and clears the raid progress whenever the stored date has gone stale. ShowUI creates
 * one row per level and marks it as passed, current or locked; only the current row is clickable,
 * and on the first level only when the player owns at least two cards. Clicking that row opens the
 * selection panel, which lists the owned cards by fight power and lets the player toggle them into
 * GoToFireRaidCardList, up to MaxMemberNum entries. Each toggle updates the power total, the
 * empty-slot icons and the role models under "CameraRoleShow". The Go button tears the UI down,
 * shows the raid operation UI and hands the selected list to the player controller.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using XLua;

[Hotfix(HotfixFlag.Stateless)]
public class CFireRaidUI : CBaseUI
{
    /// <summary>
    /// Starting local y of the panel, recorded in InitUI so that CloseUI can slide back to it.
    /// </summary>
    float RaidViewY = 0;

    Transform RaidTransform;
    GameObject RaidHeroSelectUI;

    /// <summary>
    /// Time left until the reset, computed as the stored reset stamp minus the current stamp; it
    /// seeds the countdown timer and the first label.
    /// </summary>
    long FireRaidResetTime;

    CTimerPersecondCall FireRaidResetTimer;

    /// <summary>
    /// Raid level currently shown in the selection panel; it is set by ShowRaidInfo and read back
    /// by ShowFightRoleNumIcon and AddCardToGoList.
    /// </summary>
    byte CurFireRaidId;

    /// <summary>
    /// Selected card IDs in the order they were picked; the oldest sits at index 0, which
    /// AddCardToGoList evicts when the team is full.
    /// </summary>
    List<byte> GoToFireRaidCardList = new List<byte>();

    /// <summary>
    /// Cached scene object "CameraRoleShow", looked up lazily on first use; its numbered children
    /// hold one role model each.
    /// </summary>
    GameObject ShowFightRoleObj;

    public CFireRaidUI():base(GameUIEnum.FireRaidUI)
    {

    }

    protected override void InitUI()
    {
        base.InitUI();
        RootMainUI = InstantiateUI("FireRaidPop", "UI");

        RaidTransform = RootMainUI.transform.Find("Bg");
        RaidViewY = RaidTransform.localPosition.y;
        XPointEvent.AutoAddListener(RaidTransform.Find("Bg_Close").gameObject, OnCloseUI, null);
        XPointEvent.AutoAddListener(RaidTransform.Find("BuildingContent/ObjInfo/Image_help").gameObject, OnMedalUIEvent, null);
        InitFireRaidResetTime();
    }

    void InitFireRaidResetTime()
    {
        // ComputeRaidResetTime may also wipe raid progress as a side effect whenever the stored
        // date is stale.
        long ResetStamp = GameCommon.ConvertDataTimeToLong(ComputeRaidResetTime());
        FireRaidResetTime = ResetStamp - GameCommon.ConvertDataTimeToLong(DateTime.Now);

        // The timer is registered with the manager here and is flagged for deletion in
        // DestroyUIObject.
        FireRaidResetTimer = new CTimerPersecondCall(FireRaidResetTime, FireRaidResetTimerCall);
        CTimerManager.Instance.RegisterTimer(FireRaidResetTimer);
        // The appended text reads as "until reset" after the formatted time.
        RaidTransform.Find("BuildingContent/ObjInfo/Image/Text").GetComponent<Text>().text = GameCommon.FormatTime(FireRaidResetTime) + "后重置";
    }

    /// <summary>
    /// 计算明日零点重置时间
    /// </summary>
    /// <returns></returns>
    public static DateTime ComputeRaidResetTime()
    {
        bool IsInitData = true;
        DateTime ResetTime = DateTime.Now;
        String ResetTimeString = string.Format("{0}RaidLvTime", CPlayerController.GetInstance().PlayerData.PlayerID);
        if (StateStorage.HasKey(ResetTimeString))
        {
            // A stored reset time is kept only if its calendar date equals tomorrow's date. A
            // missing key, or a stored date of today or earlier, reinitialises. For example, after
            // midnight passes, the stored date becomes today, no longer matches tomorrow, and
            // triggers a reset.
            ResetTime = StateStorage.LoadData<DateTime>(ResetTimeString);
            DateTime TomorrowTime = DateTime.Now.AddDays(1);
            if (TomorrowTime.Year == ResetTime.Year && TomorrowTime.Month == ResetTime.Month && TomorrowTime.Day == ResetTime.Day)
            {
                IsInitData = false;
            }
        }

        if (IsInitData)
        {
            DateTime tomDateTime = DateTime.Now.AddDays(1);
            // Midnight at the start of tomorrow, built from the date parts so that the time of day
            // is dropped.
            ResetTime = new DateTime(tomDateTime.Year, tomDateTime.Month, tomDateTime.Day);
            StateStorage.SaveData(ResetTimeString, ResetTime);
            // The daily reset sets the passed raid level to 0 and restores each card's fight
            // times.
            CPlayerController.GetInstance().PlayerData.SetPassRaidLv(0);
            CPlayerController.GetInstance().PlayerData.ResetRoleCardFightTimes();
        }
        return ResetTime;
    }

    void FireRaidResetTimerCall(params object[] RemainTime)
    {
        // The timer's first argument is read as a float and rounded up, so 0.4 seconds shows as 1
        // and only an exact zero counts as expired.
        int RemainSeconds = Mathf.CeilToInt((float)RemainTime[0]);
        if (RemainSeconds == 0)
        {
            // At zero the stored date has become stale, so this call resets progress, stores the
            // next midnight and registers a fresh timer.
            InitFireRaidResetTime();
            return;
        }
        RaidTransform.Find("BuildingContent/ObjInfo/Image/Text").GetComponent<Text>().text = GameCommon.FormatTime(RemainSeconds) + "后重置";
    }

    /// <summary>
    /// 刷新关卡情况
    /// </summary>
    public void InitFireRaidInfo()
    {
        AssetBundle bundle = AssetBundleManager.GetAssetBundle(GameDefine.UIAssetBundle);
        // If the UI bundle is not loaded, no rows are built.
        if (bundle == null)
        {
            return;
        }

        CLocalPlayerData PlayerData = CPlayerController.GetInstance().PlayerData;
        RaidTransform.Find("BuildingContent/ObjInfo/Image/Medal/Medal_Text").GetComponent<Text>().text = PlayerData.MedalCount.ToString();

        uint PassFireRaidLv = PlayerData.PassFireRaidLv;
        GameObject RaidObj;
        UnityEngine.Object RaidInfoPrefab = bundle.LoadAsset<UnityEngine.Object>("FireRaidInfo");
        foreach (var iter in CGameDataMgr.Instance.FireRaidDataMgr.GetFireRaidDataDic())
        {
            RaidObj = GameMain.instantiate(RaidInfoPrefab) as GameObject;
            // The level prefix is MedalCount + 1 while levels remain below FireRaidMaxLevel, and
            // MedalCount otherwise. With 2 medals and levels remaining, the row reads
            // "Level:3-<id>".
            RaidObj.transform.Find("Text_Level").GetComponent<Text>().text = string.Format("Level:{0}-{1}", PassFireRaidLv < GameConstant.GetInstance.FireRaidMaxLevel ? PlayerData.MedalCount + 1 : PlayerData.MedalCount, iter.Value.ID);
            RaidObj.transform.Find("FireFight/Text").GetComponent<Text>().text = "X" + iter.Value.MaxMemberNum.ToString();

            //实际火焰血量
            uint RaidHpValue = (uint)(iter.Value.RaidHp * (1f + PlayerData.MedalCount * iter.Value.MedalAddHpRate));
            // Required fire power is HP divided by LimitTime in integer division; 1200 HP over 30
            // seconds shows 40.
            RaidObj.transform.Find("Power/Text_Power").GetComponent<Text>().text = GameCommon.MoneyConvertUnitToText(RaidHpValue / iter.Value.LimitTime);
            // Keys are level numbers, so only the level right after the last passed one can be
            // entered.
            if (PassFireRaidLv + 1 == iter.Key)
            {
                bool CanGoRaid = true;
                // The first level also needs at least two owned card types; without them the row
                // stays locked with an explanatory text and gets no click handler.
                if(PassFireRaidLv == 0 && PlayerData.GetCardDic().Count < 2)
                {
                    RaidObj.transform.Find("Image_lock").gameObject.SetActive(true);
                    RaidObj.transform.Find("Image_lock/Text").GetComponent<Text>().text = "拥有两种卡牌后解锁";
                    CanGoRaid = false;
                }
                if (CanGoRaid)
                {
                    XPointEvent.AutoAddListener(RaidObj.gameObject, onClickRaidInfo, iter.Value.ID);
                }
            }
            else if (PassFireRaidLv + 1 > iter.Key)
            {
                // Passed levels are greyed with ColorDataList entry 8 and show the finish mark.
                RaidObj.transform.GetComponent<Image>().color = GameConstant.GetInstance.ColorDataList[8].color;
                RaidObj.transform.Find("Image_Finish").gameObject.SetActive(true);
            }
            else            
            {
                RaidObj.transform.Find("Image_lock").gameObject.SetActive(true);
            }

            // Rewards are shown only for levels not yet passed, covering both the current and the
            // locked rows.
            if(PassFireRaidLv + 1 <= iter.Key)
            {
                if (iter.Value.RewardType == 1 || iter.Value.RewardType == 2 || iter.Value.RewardType == 4)
                {
                    // Sprite names are indexed by RewardType; only indices 1, 2 and 4 are reached
                    // here, and the empty entries fill the unused slots.
                    List<string> RewardName = new List<string>() { "", "CashIcon", "zs 1", "", "zpq" };
                    RaidObj.transform.Find("DiamondReward").gameObject.SetActive(true);
                    RaidObj.transform.Find("DiamondReward/Image").GetComponent<Image>().sprite = bundle.LoadAsset<Sprite>(RewardName[iter.Value.RewardType]);
                    RaidObj.transform.Find("DiamondReward/Text").GetComponent<Text>().text = "X" + iter.Value.RewardValue.ToString();
                }
                else if (iter.Value.RewardType == 3)
                {
                    CShopData goshopdata;
                    // For type 3, RewardValue is a shop ID. The box image is activated even when
                    // no shop data is found, in which case it keeps its default sprite.
                    CGameDataMgr.Instance.ShopDataMgr.GetShopData((byte)iter.Value.RewardValue, out goshopdata);
                    if(goshopdata != null)
                    {
                        RaidObj.transform.Find("Reward/Image_BoxReward").GetComponent<Image>().sprite = bundle.LoadAsset<Sprite>(goshopdata.Icon);
                    }                    
                    RaidObj.transform.Find("Reward/Image_BoxReward").gameObject.SetActive(true);
                }

                if(iter.Value.MedalReward > 0)
                {
                    RaidObj.transform.Find("Reward/Image_medalReward").gameObject.SetActive(true);
                }
            }
            
            RaidObj.transform.SetParent(RaidTransform.Find("BuildingContent/BuildLayout/Viewport/Content"), false);
        }
    }

    public override void ShowUI(bool activeState = true)
    {
        base.ShowUI(activeState);
        if (activeState)
        {
            UIAnimationState = false;
            //刷新火焰关卡信息
            InitFireRaidInfo();

            RaidTransform.DOLocalMoveY(0, 0.2f).OnComplete(() => {
                UIAnimationState = true;
            });
            // Moves the pop-up to the end of its parent's children so that it draws above its
            // siblings.
            RootMainUI.transform.SetAsLastSibling();
        }
        
    }

    /// <summary>
    /// Besides the manager's object, this destroys the selection panel, which is parented beside
    /// RootMainUI rather than under it, and flags the reset timer for removal.
    /// </summary>
    void DestroyUIObject()
    {
        CGameUIManager.GetInstance().DestroyGameUIObject(GameUIEnum.FireRaidUI);
        if (RaidHeroSelectUI)
        {
            UnityEngine.Object.Destroy(RaidHeroSelectUI);
        }

        if(FireRaidResetTimer != null)
        {
            FireRaidResetTimer.SetDeleteFlag(true);
        }
    }

    public override void CloseUI()
    {
        RaidTransform.DOLocalMoveY(RaidViewY, 0.3f).OnComplete(() =>
        {
            DestroyUIObject();
        });
        
    }

    void OnCloseUI(GameEventTriggerType eventtype, System.Object message, PointerEventData eventData)
    {
        if (eventtype != GameEventTriggerType.PointerClick)
            return;
        AudioManager.Instance.PlaySound(1000);
        CloseUI();
    }

    void onClickRaidInfo(GameEventTriggerType eventtype, System.Object message, PointerEventData eventData)
    {
        if (eventtype != GameEventTriggerType.PointerClick)
            return;
        (CGameUIManager.GetInstance().GetGameUIObject(GameUIEnum.InformationUI) as CInformationUI).ShowUI(false);
        AudioManager.Instance.PlaySound(1000);
        // The message is the raid ID attached to the row's listener when the list was built.
        byte RaidId = (byte)message;

        ShowRaidInfo(RaidId);
    }

    public bool ShowRaidInfo(byte raidId)
    {
        AssetBundle bundle = AssetBundleManager.GetAssetBundle(GameDefine.UIAssetBundle);
        if (bundle == null)
        {
            return false;
        }

        CFireRaidData fireRaidData = CGameDataMgr.Instance.FireRaidDataMgr.GetFireRaidData(raidId);
        if(fireRaidData == null)
        {
            return false;
        }
        CurFireRaidId = raidId;
        // The panel is created once and reused afterwards; only its contents are refreshed on
        // later calls.
        if (RaidHeroSelectUI == null)
        {            
            RaidHeroSelectUI = (GameObject)GameMain.instantiate(bundle.LoadAsset<UnityEngine.Object>("FireUI"));
            // Parented to RootMainUI's parent, so the panel is a sibling of the list pop-up.
            RaidHeroSelectUI.transform.SetParent(RootMainUI.transform.parent, false);
            XPointEvent.AutoAddListener(RaidHeroSelectUI.transform.Find("FireFightContent/BtnClose").gameObject, onCloseRaidHeroSelectUI);
            RaidHeroSelectUI.transform.Find("Button_Go").gameObject.GetComponent<Button>().onClick.AddListener(()=> {onGoToFireRaid(raidId); });
        }

        //进入关卡按钮
        RaidHeroSelectUI.transform.Find("Button_Go").gameObject.GetComponent<Button>().interactable = false;        

        //火焰血量 
        CLocalPlayerData PlayerData = CPlayerController.GetInstance().PlayerData;
        uint RaidHpValue = (uint)(fireRaidData.RaidHp * (1f + PlayerData.MedalCount * fireRaidData.MedalAddHpRate));
        RaidHeroSelectUI.transform.Find("Top/Fire_Hp_BG/Text_Fire_hp").GetComponent<Text>().text = RaidHpValue.ToString();
        //出火限制时间
        RaidHeroSelectUI.transform.Find("Top/Time/Text_Time").GetComponent<Text>().text = fireRaidData.LimitTime.ToString() + "s";
        //所需火力
        RaidHeroSelectUI.transform.Find("Top/FirePower/Text_Power").GetComponent<Text>().text = (RaidHpValue / fireRaidData.LimitTime).ToString();
        //我的火力
        RaidHeroSelectUI.transform.Find("Top/PlayerPower/Text_PlayerPower").GetComponent<Text>().text = "0";

        //最大出阵人数
        for (int i = 0; i < fireRaidData.MaxMemberNum; i++)
        {
            // Enables placeholder slots 1 to MaxMemberNum; slots beyond that count are not
            // switched off here.
            RaidHeroSelectUI.transform.Find(string.Format("TeamSelectEmpty/{0}", i + 1)).gameObject.SetActive(true);
        }
        
        var CardSelectPrefab = bundle.LoadAsset<UnityEngine.Object>("CardFireRaidSelectInfo");
        ref SerializableDictionary<byte, RoleCardData> PlayerCardDic = ref PlayerData.GetCardDic();
        CCardData goData;
        string QualityColorName = null;
        GameObject CardObject;
        // Cards are visited in descending order of computed fight power, so the strongest are
        // listed first.
        foreach (var iter in PlayerCardDic.OrderByDescending(p=> ComputeCardFightPower(p.Key)).ToDictionary(p=>p.Key,o=>o.Value))
        {
            if (CGameDataMgr.Instance.CardDataMgr.GetCardData(iter.Key, out goData))
            {
                CardObject = (GameObject)GameMain.instantiate(CardSelectPrefab);
                // The object is named after the card ID so that onSelectHeroFightFire and
                // AddCardToGoList can find it by path.
                CardObject.name = goData.ID.ToString();

                // Quality 1 maps to the common frame, 2 to blue, and any other value to epic.
                if (goData.Quality - 1 == 0)
                {
                    QualityColorName = "Cardbg_Com";
                }
                else if(goData.Quality-1 == 1)
                {
                    QualityColorName = "Cardbg_Blue";
                }
                else
                {
                    QualityColorName = "Cardbg_Epic";
                }
                //卡牌底框
                CardObject.transform.Find("Image_IconBG").GetComponent<Image>().sprite = bundle.LoadAsset<Sprite>(QualityColorName);
                //卡牌图标
                CardObject.transform.Find("Image_IconBG/Image_Icon").GetComponent<Image>().sprite = bundle.LoadAsset<Sprite>(goData.Icon);
                //刷新等级
                CardObject.transform.Find("Image/Text_Lev").GetComponent<Text>().text = iter.Value.nCardLv.ToString();
                //显示战斗力
                CardObject.transform.Find("Image_Power_Bg/Text_Power").GetComponent<Text>().text = ComputeCardFightPower(iter.Key).ToString();
                //刷新剩余出击次数
                CardObject.transform.Find("Image_power/Text").GetComponent<Text>().text = iter.Value.nCanFightTimes.ToString();
                CardObject.transform.SetParent(RaidHeroSelectUI.transform.Find("FireFightContent/Viewport/Content"), false);
                // Only cards with fight times left get a click handler; the others show the
                // no-power overlay.
                if(iter.Value.nCanFightTimes > 0)
                {
                    XPointEvent.AutoAddListener(CardObject.transform.Find("Image_IconBG").gameObject, onSelectHeroFightFire, goData.ID);
                }
                else
                {
                    CardObject.transform.Find("Image_NoPower").gameObject.SetActive(true);
                }                
            }
        }

        RaidHeroSelectUI.SetActive(true);
        RaidHeroSelectUI.transform.SetAsLastSibling();
        // The selection is cleared on every open, so ShowFightRoleModel places no models at this
        // point.
        GoToFireRaidCardList.Clear();
        ShowFightRoleModel();
        return true;
    }

    void onCloseRaidHeroSelectUI(GameEventTriggerType eventtype, System.Object message, PointerEventData eventData)
    {
        if (eventtype != GameEventTriggerType.PointerClick)
        {
            return;
        }
        UnloadFightRoleModel();
        (CGameUIManager.GetInstance().GetGameUIObject(GameUIEnum.InformationUI) as CInformationUI).ShowUI(true);
        AudioManager.Instance.PlaySound(1000);
        //清空卡牌列表
        if (RaidHeroSelectUI)
        {
            // Children are destroyed from the last index down to the first.
            for(int i = RaidHeroSelectUI.transform.Find("FireFightContent/Viewport/Content").childCount-1;i>=0;i--)
            {
                UnityEngine.Object.Destroy(RaidHeroSelectUI.transform.Find("FireFightContent/Viewport/Content").GetChild(i).gameObject);
            }
            RaidHeroSelectUI.SetActive(false);
        }
    }

    void onSelectHeroFightFire(GameEventTriggerType eventtype, System.Object message, PointerEventData eventData)
    {
        if (eventtype != GameEventTriggerType.PointerClick)
        {
            return;
        }        
        AudioManager.Instance.PlaySound(1000);
        byte CardId = (byte)message;

        // Result codes are 1 for added, 2 for removed and 3 for missing raid data; code 3 changes
        // no highlight.
        byte nResult = AddCardToGoList(CardId);

        Transform SelectTransform = RaidHeroSelectUI.transform.Find(string.Format("FireFightContent/Viewport/Content/{0}",CardId));
        //添加死士出征
        if (nResult == 1)
        {
            SelectTransform.Find("Image_Select").gameObject.SetActive(true);
        }
        else if(nResult == 2)//移除死士
        {
            SelectTransform.Find("Image_Select").gameObject.SetActive(false);
        }

        // The total is recomputed from the whole list on every click rather than adjusted by the
        // change.
        int FirePowerValue = 0;
        foreach(var CardIdIter in GoToFireRaidCardList)
        {
            FirePowerValue += ComputeCardFightPower(CardIdIter);
        }
        RaidHeroSelectUI.transform.Find("Top/PlayerPower/Text_PlayerPower").GetComponent<Text>().text = FirePowerValue.ToString();

        ShowFightRoleNumIcon();

        // Models are cleared and rebuilt so that slot i + 1 always shows the card at list position
        // i.
        UnloadFightRoleModel();
        ShowFightRoleModel();

        Button GoToRaidButton = RaidHeroSelectUI.transform.Find("Button_Go").gameObject.GetComponent<Button>();
        if(GoToFireRaidCardList.Count == 0)
        {
            GoToRaidButton.interactable = false;
        }
        else
        {
            GoToRaidButton.interactable = true;
        }
    }

    void ShowFightRoleNumIcon()
    {
        CFireRaidData fireRaidData = CGameDataMgr.Instance.FireRaidDataMgr.GetFireRaidData(CurFireRaidId);
        if (fireRaidData == null)
        {
            return;
        }

        //最大出阵人数
        for (int i = 0; i < fireRaidData.MaxMemberNum; i++)
        {
            RaidHeroSelectUI.transform.Find(string.Format("TeamSelectEmpty/{0}", i + 1)).gameObject.SetActive(true);
        }

        //在出战名单中隐藏
        for (int n = 0; n < GoToFireRaidCardList.Count; n++)
        {
            // All slots are shown first, then the first N are hidden, where N is the selected
            // count. With a maximum of 3 and 2 picks, only slot 3's placeholder remains.
            RaidHeroSelectUI.transform.Find(string.Format("TeamSelectEmpty/{0}", n + 1)).gameObject.SetActive(false);
        }
    }

    void UnloadFightRoleModel()
    {
        if(ShowFightRoleObj == null)
        {
            ShowFightRoleObj = GameObject.Find("CameraRoleShow");
        }
        int Childcount = ShowFightRoleObj.transform.childCount;
        // The children are expected to be named "1" to Childcount; only the first child of each is
        // destroyed.
        for (int i = 1; i <= Childcount; i++)
        {
            if (ShowFightRoleObj.transform.Find(i.ToString()).childCount > 0)
            {
                UnityEngine.Object.Destroy(ShowFightRoleObj.transform.Find(i.ToString()).GetChild(0).gameObject);
            }
        }
    }

    void ShowFightRoleModel()
    {
        if (ShowFightRoleObj == null)
        {
            ShowFightRoleObj = GameObject.Find("CameraRoleShow");
        }

        AssetBundle bundle = AssetBundleManager.GetAssetBundle(GameDefine.BuildingAssetBundle);

        CCardData goCardData;
        for (int i = 0; i < GoToFireRaidCardList.Count; i++)
        {
            if(CGameDataMgr.Instance.CardDataMgr.GetCardData(GoToFireRaidCardList[i], out goCardData))
            {
                // Role models come from the building bundle, not the UI bundle.
                GameObject RoleObj = GameMain.instantiate(bundle.LoadAsset<UnityEngine.Object>(goCardData.Prefab)) as GameObject;
                RoleObj.transform.SetParent(ShowFightRoleObj.transform.Find(string.Format("{0}",i+1)),false);
            }
        }
    }

    byte AddCardToGoList(byte cardId)
    {
        CFireRaidData CurRaidData = CGameDataMgr.Instance.FireRaidDataMgr.GetFireRaidData(CurFireRaidId);
        if (CurRaidData == null)
        {
            return 3;
        }

        for (int i = 0; i < GoToFireRaidCardList.Count; i++)
        {
            // Clicking an already selected card removes it from the list.
            if (GoToFireRaidCardList[i] == cardId)
            {
                GoToFireRaidCardList.RemoveAt(i);
                return 2;
            }
        }

        // A full team evicts its oldest pick and clears that card's highlight. For example, with a
        // maximum of 2 and the list [5, 7], clicking 9 yields [7, 9].
        if (GoToFireRaidCardList.Count >= CurRaidData.MaxMemberNum)
        {
            if (RaidHeroSelectUI)
            {
                RaidHeroSelectUI.transform.Find("FireFightContent/Viewport/Content/" + GoToFireRaidCardList[0].ToString()).Find("Image_Select").gameObject.SetActive(false);
            }
            GoToFireRaidCardList.RemoveAt(0);
        }
        GoToFireRaidCardList.Add(cardId);
        return 1;
    }

    void onGoToFireRaid(byte RaidId)
    {
        AudioManager.Instance.PlaySound(1000);
        XPointEvent.ExecuteCallBackState = true;
        // GoToFireRaidCardList is still held by this object after the teardown and is used below.
        DestroyUIObject();

        UnloadFightRoleModel();

        CGameUIManager CurGameUIManager = CGameUIManager.GetInstance();
        var OperationUI = CurGameUIManager.GetGameUIObject(GameUIEnum.RaidOperationUI) as CRaidOperationUI;

        int FirePowerValue = 0;
        foreach (var CardIdIter in GoToFireRaidCardList)
        {
            FirePowerValue += ComputeCardFightPower(CardIdIter);
        }
        // The power passed on is the same sum that was shown in the panel.
        OperationUI.ShowUI(RaidId, FirePowerValue, true);
        CurGameUIManager.GetGameUIObject(GameUIEnum.MainUI).ShowUI(false);

        CPlayerController.GetInstance().ExecutionDuplicateLogic(RaidId, GoToFireRaidCardList);

    }

    //计算卡牌战斗力
    public static int ComputeCardFightPower(byte CardId, byte cardLv = 0)
    {
        // If the player does not own the card, or the card has no static data, the power is 0.
        RoleCardData goRoleData = CPlayerController.GetInstance().PlayerData.GetRoleCardData(CardId);
        CCardData goData;
        CGameDataMgr.Instance.CardDataMgr.GetCardData(CardId, out goData);
        if(goRoleData == null || goData == null)
        {
            return 0;
        }
        // A cardLv of 0 means the owned card's current level is used.
        if(cardLv == 0)
        {
            cardLv = goRoleData.nCardLv;
        }
        // Level 1 is the base, so growth is multiplied by level - 1.
        cardLv -= 1;
        float NewCriticalRate = goData.CriticalRate + cardLv * goData.AddCriticalRate;
        float NewCriDam = goData.CriticalDamMul + cardLv * goData.AddCriticalDamMul;
        // The result is expected damage: base damage times (1 - c + c * m), rounded up. For
        // example, damage 100 with AddDam 10 at level 3 gives 120; with c = 0.1 and m = 2 and no
        // growth, this is 120 * 1.1 = 132.
        return (int)Mathf.Ceil((goData.Damage + cardLv * goData.AddDam) * (1 - NewCriticalRate + NewCriticalRate * NewCriDam));
    }

    //计算火焰红点提示
    public static void RefreshFireRaidRedDianTips()
    {
        bool bResult = true;
        CLocalPlayerData LocalPlayerData = CPlayerController.GetInstance().PlayerData;
        // Called first so that any pending daily reset runs before progress is checked.
        CFireRaidUI.ComputeRaidResetTime();
        // The red dot shows unless the maximum raid level is reached or the player owns fewer than
        // two cards.
        if(LocalPlayerData.PassFireRaidLv >= GameConstant.GetInstance.FireRaidMaxLevel)
        {
            bResult = false;
        }
        if(LocalPlayerData.GetCardDic().Count < 2)
        {
            bResult = false;
        }
        (CGameUIManager.GetInstance().GetGameUIObject(GameUIEnum.MainUI) as CMainUI).ShowRaidRedDianTips(bResult);       
    }

    void OnMedalUIEvent(GameEventTriggerType eventtype, System.Object message, PointerEventData eventData)
    {
        if (eventtype != GameEventTriggerType.PointerClick)
            return;
        CGameUIManager.GetInstance().GetGameUIObject(GameUIEnum.MedalUI).ShowUI(true);
    }
}
