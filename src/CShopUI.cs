/*
 * Runs a card-box shop panel. It slides the panel in, shows each box's card counts and prices, and
 * opens a box in one of three ways: spending diamonds, cashing in enough rewarded-ad views, or
 * claiming a free box on a cooldown. Per-player ad-view counts and the next free-box time are kept
 * in StateStorage under keys built from the player ID; InitUI loads them and they are written back
 * when they change. Every purchase goes through BuildBuyCardResult, which rolls card qualities by
 * weight, picks card IDs into CardResultDic and closes the shop. The result panel then drains
 * CardResultDic one card at a time: ShowSingleCard reveals a card and then either calls itself
 * again or waits for the level-up popup from ShowCardInfo, whose Continue handler resumes the
 * chain. Once the dictionary is empty, the close button is shown and card data is saved.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using XLua;
using UnityEngine.UI;
using System.Linq;

[Hotfix(HotfixFlag.Stateless)]
public class CShopUI : CBaseUI
{
    /// <summary>
    /// Starting local y of the BG panel, captured in InitUI. CloseUI and onCloseShowCardUI slide
    /// back to it, while ShowUI slides to 0.
    /// </summary>
    private float ShopViewY;
    private Transform ShopTransform;
    /// <summary>
    /// Rewarded-ad views per paid box, indexed by shop data ID minus 101 (101→0, 102→1, 103→2).
    /// InitUI replaces it with the stored array when one exists, and RefreshAdvPrice saves it.
    /// </summary>
    private byte[] WatchAdvCount = new byte[3];
    /// <summary>
    /// Box index chosen on the last ad-button click. OnWatchAdCallBack increments the count at this
    /// index, so it must still point at the clicked box when the ad finishes.
    /// </summary>
    private byte WatchAdvBoxIndex = 0;

    /// <summary>
    /// Static so RefreshFreeBoxReceiveTips can read it without an instance. It holds the time, in
    /// the units of GameCommon.ConvertDataTimeToLong, at which the free box becomes claimable
    /// again.
    /// </summary>
    private static long FreeBoxGetTime = 0;
    CTimerPersecondCall FreeBoxGetTimer = null;

    /// <summary>
    /// Cards rolled by the latest purchase, keyed by card ID, with duplicates merged into one
    /// entry. ShowSingleCard removes entries as it reveals them.
    /// </summary>
    Dictionary<byte, RoleCardData> CardResultDic = new Dictionary<byte, RoleCardData>();
    GameObject ShowCardResultUI = null;
    /// <summary>
    /// Card-reveal prefab, loaded from the UI bundle on the first reveal and reused afterwards.
    /// </summary>
    private Object SingleShowCardobj = null;

    public CShopUI()
        : base(GameUIEnum.ShopUI)
    {
    }

    protected override void InitUI()
    {
        base.InitUI();
        RootMainUI = InstantiateUI("BoxShop", "UI");
        ShopTransform = RootMainUI.transform.Find("BG");
        RootMainUI.transform.SetAsLastSibling();

        this.ShopViewY = ShopTransform.localPosition.y;
        XPointEvent.AutoAddListener(ShopTransform.Find("Button_Close").gameObject, OnCloseUI, null);

        CLocalPlayerData PlayerData = CPlayerController.GetInstance().PlayerData;
        // Both keys are prefixed with the player ID, so each player keeps separate ad counts and a
        // separate cooldown.
        string key = string.Format("{0}BoxAdvNum", PlayerData.PlayerID);
        if (StateStorage.HasKey(key))
        {
            WatchAdvCount = StateStorage.LoadData<byte[]>(key);
        }
        string freekey = string.Format("{0}BoxFreeTime", PlayerData.PlayerID);
        if (StateStorage.HasKey(freekey))
        {
            FreeBoxGetTime = StateStorage.LoadData<long>(freekey);
        }
    }

    /// <summary>
    /// Compares the stored free time with now. If it has passed, hides the countdown and enables
    /// the claim button; otherwise shows the formatted remaining time, disables the button and
    /// starts a per-second timer whose callback keeps the display current. Returns quietly if the
    /// free-box node is absent.
    /// </summary>
    void InitFreeGetBoxTime()
    {
        long RemainTime = FreeBoxGetTime - GameCommon.ConvertDataTimeToLong(System.DateTime.Now);
        Transform obj = ShopTransform.Find("Content/Box_Free");
        if (obj == null)
        {
            return;
        }
        if (RemainTime <= 0)
        {
            obj.Find("Text_Time").GetComponent<Text>().gameObject.SetActive(false);
            obj.Find("Button_Adv/Image").gameObject.SetActive(true);
            obj.Find("Button_Adv").GetComponent<Button>().interactable = true;
        }
        else
        {
            obj.Find("Button_Adv/Image").gameObject.SetActive(false);
            obj.Find("Text_Time").GetComponent<Text>().gameObject.SetActive(true);
            obj.Find("Button_Adv").GetComponent<Button>().interactable = false;
            obj.Find("Text_Time").GetComponent<Text>().text = GameCommon.FormatTime(RemainTime);
            // Kept in FreeBoxGetTimer so closing the shop can flag it for deletion.
            FreeBoxGetTimer = new CTimerPersecondCall(RemainTime, FreeBoxTimerCallBack);
            CTimerManager.Instance.RegisterTimer(FreeBoxGetTimer);
        }
    }

    /// <summary>
    /// Timer callback. The first argument must be a boxed float of remaining time; it is rounded
    /// up, so 0.2 still shows 1 and only a true 0 re-enables the claim button.
    /// </summary>
    void FreeBoxTimerCallBack(params object[] RemainTime)
    {
        Transform obj = ShopTransform.Find("Content/Box_Free");
        if (obj == null)
        {
            return;
        }
        int RemainSeconds = Mathf.CeilToInt((float)RemainTime[0]);
        if (RemainSeconds == 0)
        {
            obj.Find("Text_Time").GetComponent<Text>().gameObject.SetActive(false);
            obj.Find("Button_Adv").GetComponent<Button>().interactable = true;
            obj.Find("Button_Adv/Image").gameObject.SetActive(true);
        }
        else
        {
            obj.Find("Button_Adv/Image").gameObject.SetActive(false);
            obj.Find("Text_Time").GetComponent<Text>().gameObject.SetActive(true);
            obj.Find("Button_Adv").GetComponent<Button>().interactable = false;
            obj.Find("Text_Time").GetComponent<Text>().text = GameCommon.FormatTime(RemainSeconds);
        }
    }

    /// <summary>
    /// Static check used outside the shop. Reloads the current player's stored free time, sets the
    /// main UI's red tip when the cooldown has passed (remaining ≤ 0) and returns that same state.
    /// </summary>
    public static bool RefreshFreeBoxReceiveTips()
    {
        string freekey = string.Format("{0}BoxFreeTime", CPlayerController.GetInstance().PlayerData.PlayerID);
        if (StateStorage.HasKey(freekey))
        {
            FreeBoxGetTime = StateStorage.LoadData<long>(freekey);
        }
        long FreeTime = FreeBoxGetTime - GameCommon.ConvertDataTimeToLong(System.DateTime.Now);
        bool FreeState = FreeTime <= 0 ?true :false;
        (CGameUIManager.GetInstance().GetGameUIObject(GameUIEnum.MainUI) as CMainUI).ShowFreeBoxReceiveRedTips(FreeState);
        return FreeState;
    }

    /// <summary>
    /// Fills one box card from shop data dataId. Every box gets its total and guaranteed
    /// blue/purple counts; the node named Box_Free then gets the countdown and claim handler, and
    /// the others get the diamond price and ad progress. Returns false when the node or the shop
    /// data is absent, leaving that box untouched.
    /// </summary>
    bool InitShopBoxInfo(string uiname, byte dataId)
    {
        Transform obj = ShopTransform.Find("Content/" + uiname);
        if (obj == null)
        {
            return false;
        }

        CShopData ShopData;
        CGameDataMgr.Instance.ShopDataMgr.GetShopData(dataId, out ShopData);
        if (ShopData == null)
        {
            return false;
        }

        obj.Find("CardTotal/Text_CardNum").GetComponent<Text>().text = "X" + ShopData.CardTotalNum.ToString();
        obj.Find("CardSpecial/Image_Blue/Text_CardNum").GetComponent<Text>().text = "X" + ShopData.BlueCardNum.ToString();
        obj.Find("CardSpecial/Image_purple/Text_CardNum").GetComponent<Text>().text = "X" + ShopData.PurpleCardNum.ToString();
        if (uiname.CompareTo("Box_Free") == 0)
        {
            InitFreeGetBoxTime();
            obj.Find("Button_Adv").GetComponent<Button>().onClick.AddListener(()=> { onClickFreeGetBox(dataId); });
        }
        else
        {
            obj.Find("Button_Diamond/Text_Num").GetComponent<Text>().text = ShopData.DiamondPrice.ToString();
            string AdvContent = "";
            // Example: with AdvPrice 3 and 1 view so far, tip 2006 is filled with 1 and 3 and the
            // ad icon shows. Once views reach 3, the icon is hidden, tip 2007 shows, and the next
            // ad click buys the box instead of playing an ad.
            if (WatchAdvCount[dataId - 101] < ShopData.AdvPrice)
            {
                obj.Find("Button_Adv/Image").gameObject.SetActive(true);
                AdvContent = CGameDataMgr.Instance.TipsDataMgr.GetTipsText(2006, WatchAdvCount[dataId - 101], ShopData.AdvPrice);
            }
            else
            {
                obj.Find("Button_Adv/Image").gameObject.SetActive(false);
                AdvContent = CGameDataMgr.Instance.TipsDataMgr.GetTipsText(2007);
            }
            // The tip text stores line breaks as the two characters backslash and n; they are
            // turned into real newlines here.
            obj.Find("Button_Adv/Text_Num").GetComponent<Text>().text = AdvContent.Replace("\\n", "\n");
            XPointEvent.AutoAddListener(obj.Find("Button_Diamond").gameObject, onClickDiamondBuy, dataId);
            XPointEvent.AutoAddListener(obj.Find("Button_Adv").gameObject, onClickAdvBuy, dataId);
        }
        return true;
    }

    /// <summary>
    /// Data IDs 100–103 map to the four box nodes. IDs 101–103 must stay consecutive because ad
    /// counts are indexed by ID minus 101.
    /// </summary>
    public void InitShopUIInfo()
    {
        InitShopBoxInfo("Box_Free", 100);
        InitShopBoxInfo("Box_Common", 101);
        InitShopBoxInfo("Box_Rare", 102);
        InitShopBoxInfo("Box_Legend", 103);
    }

    /// <summary>
    /// Rebuilds box info every time the panel is shown, then slides BG to y 0 over 0.3 seconds.
    /// UIAnimationState stays false until the slide ends.
    /// </summary>
    public override void ShowUI(bool activeState = true)
    {
        base.ShowUI(activeState);

        if (activeState)
        {
            UIAnimationState = false;
            InitShopUIInfo();
            ShopTransform.DOLocalMoveY(0, 0.3f).OnComplete(() =>
            {
                UIAnimationState = true;
            });
            RootMainUI.transform.SetAsLastSibling();

        }
    }

    /// <summary>
    /// Slides BG back to its starting y, then flags the free-box timer for deletion and asks the UI
    /// manager to destroy the shop. Does nothing if InitUI never found the panel.
    /// </summary>
    public override void CloseUI()
    {
        if (ShopTransform == null)
        {
            return;
        }

        ShopTransform.DOLocalMoveY(ShopViewY, 0.3f).OnComplete(() =>
        {
            if(FreeBoxGetTimer!=null)
            {
                FreeBoxGetTimer.SetDeleteFlag(true);
            }
            CGameUIManager.GetInstance().DestroyGameUIObject(GameUIEnum.ShopUI);
        });
    }

    /// <summary>
    /// Like the other XPointEvent handlers, ignores every event type except a pointer click.
    /// </summary>
    void OnCloseUI(GameEventTriggerType  eventtype,object message, PointerEventData eventData)
    {
        if (eventtype != GameEventTriggerType.PointerClick)
        {
            return;
        }

        AudioManager.Instance.PlaySound(1000);
        CloseUI();
    }

    /// <summary>
    /// Buys the box whose data ID arrives as the listener message. If diamonds are below the price,
    /// shows roll text 1010 and stops; otherwise deducts the price before building the card result.
    /// </summary>
    void onClickDiamondBuy(GameEventTriggerType eventtype, object message, PointerEventData eventData)
    {
        if (eventtype != GameEventTriggerType.PointerClick)
        {
            return;
        }
        AudioManager.Instance.PlaySound(1000);
        byte DataId = (byte)message;
        CShopData ShopData;
        CGameDataMgr.Instance.ShopDataMgr.GetShopData(DataId, out ShopData);
        if (ShopData == null)
        {
            return;
        }
        CLocalPlayerData PlayerData = CPlayerController.GetInstance().PlayerData;
        if (PlayerData.PlayerDiamond < ShopData.DiamondPrice)
        {
            CRollTextUI.Instance.AddVerticalRollText(1010);
            return;
        }
        PlayerData.ChangePlayerDiamond(-ShopData.DiamondPrice);
        BuildBuyCardResult(ShopData);
    }

    /// <summary>
    /// Ad button for a paid box. Once the stored view count reaches the box's AdvPrice, the count
    /// resets to 0 and is saved, and the box opens. Below that, a rewarded video starts and an
    /// analytics event for the box tier is reported; the view itself is counted later in
    /// OnWatchAdCallBack.
    /// </summary>
    void onClickAdvBuy(GameEventTriggerType eventtype, object message, PointerEventData eventData)
    {
        if (eventtype != GameEventTriggerType.PointerClick)
        {
            return;
        }
        AudioManager.Instance.PlaySound(1000);
        byte DataId = (byte)message;
        CShopData ShopData;
        CGameDataMgr.Instance.ShopDataMgr.GetShopData(DataId, out ShopData);
        if (ShopData == null)
        {
            return;
        }
        // IDs outside 101–103 leave WatchAdvBoxIndex at its previous value.
        if(DataId==101)
        {
            WatchAdvBoxIndex = 0;
        }
        else if(DataId==102)
        {
            WatchAdvBoxIndex = 1;
        }
        else if(DataId==103)
        {
            WatchAdvBoxIndex = 2;
        }

        if (WatchAdvCount[WatchAdvBoxIndex] >= ShopData.AdvPrice)
        {
            WatchAdvCount[WatchAdvBoxIndex] = 0;
            RefreshAdvPrice();
            BuildBuyCardResult(ShopData);
        }
        else
        {
            CIntergrateADSDK.PlayRewardVideoAd(OnWatchAdCallBack);
            UMengStatisticsEnum AccountEnum;
            if(WatchAdvBoxIndex==0)
            {
                AccountEnum = UMengStatisticsEnum.UMengSE_BoxShopAd_Com;
            }
            else if(WatchAdvBoxIndex==1)
            {
                AccountEnum = UMengStatisticsEnum.UMengSE_BoxShopAd_Rare;
            }
            else
            {
                AccountEnum = UMengStatisticsEnum.UMengSE_BoxShopAd_Legend;
            }
            UMengSDK.EventReport(AccountEnum);
        }
    }
    /// <summary>
    /// Free-box claim, wired through Button.onClick rather than XPointEvent, so there is no
    /// event-type filter. Sets the next claim time to now plus FreeBoxInterval and saves it,
    /// refreshes the main-UI tip and this box's countdown, then opens the box.
    /// </summary>
    void onClickFreeGetBox(byte DataId)
    {
        AudioManager.Instance.PlaySound(1000);
        CShopData ShopData;
        CGameDataMgr.Instance.ShopDataMgr.GetShopData(DataId, out ShopData);
        if (ShopData == null)
        {
            return;
        }
        XPointEvent.ExecuteCallBackState = true;
        FreeBoxGetTime = GameCommon.ConvertDataTimeToLong(System.DateTime.Now) + GameConstant.GetInstance.FreeBoxInterval;
        CLocalPlayerData PlayerData = CPlayerController.GetInstance().PlayerData;
        string freekey = string.Format("{0}BoxFreeTime", PlayerData.PlayerID);
        StateStorage.SaveData<long>(freekey, FreeBoxGetTime);
        RefreshFreeBoxReceiveTips();
        InitFreeGetBoxTime();
        BuildBuyCardResult(ShopData);
    }

    /// <summary>
    /// Redraws ad progress for the box at WatchAdvBoxIndex (data ID = index + 101), then saves the
    /// whole count array. The save is reached only when the box node and shop data are found.
    /// </summary>
    void RefreshAdvPrice()
    {
        string Name;
        if(WatchAdvBoxIndex==0)
        {
            Name = "Box_Common";
        }
        else if(WatchAdvBoxIndex==1)
        {
            Name = "Box_Rare";
        }
        else
        {
            Name = "Box_Legend";
        }

        Transform obj = ShopTransform.Find("Content/" + Name);
        if (obj == null)
        {
            return;
        }
       
        CShopData ShopData;
        CGameDataMgr.Instance.ShopDataMgr.GetShopData((byte)(WatchAdvBoxIndex+101), out ShopData);
        if (ShopData == null)
        {
            return;
        }
        string AdvContent = "";
        if (WatchAdvCount[WatchAdvBoxIndex] < ShopData.AdvPrice)
        {
            obj.Find("Button_Adv/Image").gameObject.SetActive(true);
            AdvContent = CGameDataMgr.Instance.TipsDataMgr.GetTipsText(2006, WatchAdvCount[WatchAdvBoxIndex], ShopData.AdvPrice);
        }
        else
        {
            AdvContent = CGameDataMgr.Instance.TipsDataMgr.GetTipsText(2007);
            obj.Find("Button_Adv/Image").gameObject.SetActive(false);
        }
        obj.Find("Button_Adv/Text_Num").GetComponent<Text>().text = AdvContent.Replace("\\n", "\n");
        CLocalPlayerData PlayerData = CPlayerController.GetInstance().PlayerData;
        string key = string.Format("{0}BoxAdvNum", PlayerData.PlayerID);
        StateStorage.SaveData<byte[]>(key, WatchAdvCount);
    }

    /// <summary>
    /// Called by the ad SDK. A failed view changes nothing; a successful one adds one view to the
    /// box clicked last.
    /// </summary>
    public void OnWatchAdCallBack(bool SuccessState)
    {
        if (!SuccessState)
        {
            return;
        }
        WatchAdvCount[WatchAdvBoxIndex]++;
        RefreshAdvPrice();
    }


    /// <summary>
    /// Rolls the card qualities for one box opening. Guaranteed blue and purple counts are seeded
    /// first; each remaining card draws from [0, total weight) with bands for blue, then purple,
    /// then common. Example: weights blue 20, purple 5 and common 75 give a total of 100, so a draw
    /// of 22 counts as purple and 50 as common. Card IDs are then picked per quality, the result
    /// panel is shown and the shop closes.
    /// </summary>
    public bool BuildBuyCardResult(CShopData shopdata)
    {
        if (shopdata == null)
        {
            return false;
        }
        int randTotalWeight = shopdata.BlueWeight + shopdata.CommonWeight + shopdata.PurpleWeight;
        int randValue = 0;
        // Index 0 counts common cards, 1 blue (rare) and 2 purple (legend), matching the
        // RandomSelectCard calls below.
        byte[] CardLvCountList = new byte[3] { 0, shopdata.BlueCardNum, shopdata.PurpleCardNum };

        int RestCardNum = shopdata.CardTotalNum - shopdata.BlueCardNum - shopdata.PurpleCardNum;
        for (int i = 0; i < RestCardNum; ++i)
        {
            randValue = Random.Range(0, randTotalWeight);
            if (randValue < shopdata.BlueWeight)
            {
                CardLvCountList[1]++;
            }
            else if (randValue < shopdata.BlueWeight + shopdata.PurpleWeight)
            {
                CardLvCountList[2]++;
            }
            else
            {
                CardLvCountList[0]++;
            }
        }

        // Cleared here so cards left over from an earlier opening are not shown again.
        CardResultDic.Clear();
        RandomSelectCard(CardLvCountList[0], CardQulity_Enum.CardQulity_Common);
        RandomSelectCard(CardLvCountList[1], CardQulity_Enum.CardQulity_Rare);
        RandomSelectCard(CardLvCountList[2], CardQulity_Enum.CardQulity_Legend);
        ShowBuyCardResult();
        CloseUI();
        return true;
    }

    /// <summary>
    /// Picks cardNum IDs uniformly from the quality's list, with replacement. The same card can
    /// come up more than once and is then merged by AddCardToResultDic.
    /// </summary>
    void RandomSelectCard(byte cardNum, CardQulity_Enum quality)
    {
        int index = 0;
        byte cardId = 0;
        List<byte> CardIdList = CGameDataMgr.Instance.CardDataMgr.GetCardList(quality);
        for (int i=0;i< cardNum;++i)
        {
            index = Random.Range(0, CardIdList.Count);
            cardId = CardIdList[index];
            AddCardToResultDic(cardId);
        }
    }

    /// <summary>
    /// A repeated ID adds one to the existing entry's count instead of making a second entry.
    /// </summary>
    void AddCardToResultDic(byte CardId)
    {
        if (CardResultDic.ContainsKey(CardId))
        {
            CardResultDic[CardId].addCardNum(1);
        }
        else
        {
            RoleCardData card = new RoleCardData(CardId, 1, 1, 0);
            CardResultDic[CardId] = card;
        }
    }

    /// <summary>
    /// Opens the result panel for the rolled cards, creating it from the BoxOpen prefab on first
    /// use and hooking its close button once. The close button stays hidden until every card is
    /// revealed. The BG slides to y 0 over 0.5 seconds, and then the first reveal starts.
    /// </summary>
    void ShowBuyCardResult()
    {
        if(CardResultDic.Count==0)
        {
            return;
        }
        if (!ShowCardResultUI)
        {
            AssetBundle bundle = AssetBundleManager.GetAssetBundle(GameDefine.UIAssetBundle);
            if (bundle == null)
            {
                return;
            }
            ShowCardResultUI = GameMain.instantiate(bundle.LoadAsset<Object>("BoxOpen")) as GameObject;
            ShowCardResultUI.transform.SetParent(GetUIRootTransform("UI"), false);
            XPointEvent.AutoAddListener(ShowCardResultUI.transform.Find("BG/Button_Close").gameObject, onCloseShowCardUI, null);
        }
        ShowCardResultUI.transform.Find("BG/Button_Close").gameObject.SetActive(false);
        ShowCardResultUI.SetActive(true);
        ShowCardResultUI.transform.SetAsLastSibling();
        UIAnimationState = false;
        ShowCardResultUI.transform.Find("BG").DOLocalMoveY(0, 0.5f).OnComplete(()=> {
            UIAnimationState = true;
            ShowSingleCard();
        });
    }


    /// <summary>
    /// Reveals one card per call. It takes the first dictionary entry, adds it to the player's
    /// cards and removes it, so the next call sees the rest. Dictionary enumeration order is not
    /// defined, so reveal order need not match roll order. After the spin, a level gain opens
    /// ShowCardInfo and waits for Continue; otherwise it recurses, or, with nothing left, shows the
    /// close button, saves card data and refreshes the fire raid tip.
    /// </summary>
    void ShowSingleCard()
    {
        AssetBundle bundle = AssetBundleManager.GetAssetBundle(GameDefine.UIAssetBundle);
        if (bundle == null)
        {
            return;
        }
        if(SingleShowCardobj == null)
        {
            SingleShowCardobj = bundle.LoadAsset<Object>("CardOpenInfo");
        }
        var card = CardResultDic.First();
        CCardData CardData;
        CGameDataMgr.Instance.CardDataMgr.GetCardData(card.Key, out CardData);
        if (CardData == null)
        {
            return;
        }
        CLocalPlayerData PlayerData = CPlayerController.GetInstance().PlayerData;
        // AddLv is the number of levels the card gained from this addition; ShowCardInfo uses it
        // to show before and after values.
        byte AddLv = PlayerData.AddCardData(card.Value);
        CardResultDic.Remove(card.Key);
        GameObject go = GameMain.instantiate(SingleShowCardobj) as GameObject;
        go.transform.SetParent(ShowCardResultUI.transform.Find("BG/Gridlayout/ViewPort/Content"), false);
        go.transform.SetAsLastSibling();

        string cardimgBg = null;
        Transform AnimationTf ;
        // Card data quality is one above the enum value, hence the minus one. Anything not common
        // or rare gets the legend effect and background.
        if (CardData.Quality -1 == (byte)CardQulity_Enum.CardQulity_Common)
        {
            AnimationTf = go.transform.Find("Effect/Common");
            cardimgBg = "Cardbg_Com";
        }
        else if (CardData.Quality - 1 == (byte)CardQulity_Enum.CardQulity_Rare)
        {
            AnimationTf = go.transform.Find("Effect/Rare");
            cardimgBg = "Cardbg_Blue";
        }
        else
        {
            AnimationTf = go.transform.Find("Effect/Lengend");
            cardimgBg = "Cardbg_Epic";
        }
        AnimationTf.gameObject.SetActive(true);
        AnimationTf.DOScale(1.0f, 0.6f);
        // Two full turns over 0.6 seconds. FastBeyond360 lets DOTween rotate past 360 degrees
        // instead of treating 720 as no rotation.
        AnimationTf.DORotate(new Vector3(0, 720, 0), 0.6f, RotateMode.FastBeyond360).OnComplete(()=> {
            AnimationTf.gameObject.SetActive(false);
            go.transform.Find("Cardbord").gameObject.SetActive(true);
            // card is captured by the closure, so its count is still available after the entry was
            // removed from the dictionary.
            go.transform.Find("Cardbord/Image/Text_Num").GetComponent<Text>().text = "X" + card.Value.nCardNum.ToString();
            go.transform.Find("Cardbord/Image_Icon").GetComponent<Image>().sprite = bundle.LoadAsset<Sprite>(CardData.Icon);
            go.transform.Find("Cardbord").GetComponent<Image>().sprite = bundle.LoadAsset<Sprite>(cardimgBg);

            if (AddLv > 0)
            {
                ShowCardInfo(card.Key, AddLv);
            }
            else
            {
                if(CardResultDic.Count == 0)
                {
                    ShowCardResultUI.transform.Find("BG/Button_Close").gameObject.SetActive(true);
                    CPlayerController.GetInstance().PlayerData.SaveRoleCardData();
                    CFireRaidUI.RefreshFireRaidRedDianTips();
                }
                else
                {
                    ShowSingleCard();
                }
            }
        });

    }

    /// <summary>
    /// Builds a level-up popup under the PromptUI root. The card's level after the gain is read
    /// from player data, and the earlier level is that minus addlv; each stat shows the earlier
    /// value plus the increase. Returns false if the card data or the bundle is absent.
    /// </summary>
    public bool ShowCardInfo(byte cardId, byte addlv)
    {
        RoleCardData RoleCard = CPlayerController.GetInstance().PlayerData.GetRoleCardData(cardId);
        byte CurrentLv = RoleCard.nCardLv;
        CCardData CardData;
        CGameDataMgr.Instance.CardDataMgr.GetCardData(cardId, out CardData);
        if (CardData == null)
        {
            return false;
        }
        AssetBundle bundle = AssetBundleManager.GetAssetBundle(GameDefine.UIAssetBundle);
        if (bundle == null)
        {
            return false;
        }
        GameObject go = GameMain.instantiate(bundle.LoadAsset<Object>("CardStatusPop")) as GameObject;
        go.transform.SetParent(GetUIRootTransform("PromptUI"), false);
        go.SetActive(true);
        go.transform.SetAsLastSibling();
        string cardimgBg = null;
        if (CardData.Quality -1 == (byte)CardQulity_Enum.CardQulity_Common)
        {
            cardimgBg = "Cardbg_Com";
        }
        else if (CardData.Quality - 1 == (byte)CardQulity_Enum.CardQulity_Rare)
        {
            cardimgBg = "Cardbg_Blue";
        }
        else
        {
            cardimgBg = "Cardbg_Epic";
        }
        CTipsDataMgr TipsDataMgr = CGameDataMgr.Instance.TipsDataMgr;
        go.transform.Find("AttributeContent/CardInfo/Image_IconBG").GetComponent<Image>().sprite = bundle.LoadAsset<Sprite>(cardimgBg);
        go.transform.Find("AttributeContent/CardInfo/Image_IconBG/Image_Icon").GetComponent<Image>().sprite = bundle.LoadAsset<Sprite>(CardData.Icon);

        go.transform.Find("AttributeContent/CardInfo/Image_Count_Bg/Image").gameObject.SetActive(false);
        go.transform.Find("AttributeContent/CardInfo/Image").gameObject.SetActive(false);
        // A card whose level is 0 shows 0 as its earlier level.
        go.transform.Find("AttributeContent/CardInfo/Image_Count_Bg/Text_Count").GetComponent<Text>().text 
            = "Lv" + TipsDataMgr.GetTipsText(2012, CurrentLv==0 ?0:CurrentLv - addlv, addlv);
        go.transform.Find("AttributeContent/CardInfo/Image_NameBg/Text").GetComponent<Text>().text = CardData.Name;

        // When the whole current level came from this gain, the earlier level is 0, so the earlier
        // power shows as 0.
        int Currentpower = CurrentLv == addlv?0:CFireRaidUI.ComputeCardFightPower(CardData.ID, (byte)(CurrentLv-addlv));
        int NextPower = CFireRaidUI.ComputeCardFightPower(CardData.ID, 0);
        go.transform.Find("AttributeContent/Top/Text_Power").GetComponent<Text>().text = TipsDataMgr.GetTipsText(2012, Currentpower,NextPower-Currentpower);


        // Stat formulas use base plus per-level bonus times (level − 1), so the level is stepped
        // down once here. Example: Damage 10, AddDam 2, level 3 after a gain of 1. CurrentLv
        // becomes 2, earlier damage is 10 + 2×1 = 12 and new damage is 10 + 2×2 = 14, shown as 12
        // and +2. A new card at level 1 gives CurrentLv 0 < 1, so its earlier value is 0.
        CurrentLv--;
        Transform target = go.transform.Find("AttributeContent/Panel");
        int curDamage = CurrentLv < addlv ? 0 : CardData.Damage + CardData.AddDam * (CurrentLv-addlv);
        int NextDamage = CardData.Damage + CardData.AddDam * CurrentLv;
        target.Find("Attribute_Dam/Text_Num").GetComponent<Text>().text = TipsDataMgr.GetTipsText(2012, curDamage,NextDamage-curDamage);

        // The rate is multiplied by 100 for display and uses tip 2013 instead of 2012.
        float curCriRate = CurrentLv < addlv ? 0 : (CardData.CriticalRate + CardData.AddCriticalRate * (CurrentLv-addlv))*100.0f;
        float NextCriRate = (CardData.CriticalRate + CardData.AddCriticalRate * CurrentLv)*100.0f;
        target.Find("Attribute_BaoJiLu/Text_Num").GetComponent<Text>().text = TipsDataMgr.GetTipsText(2013, curCriRate, NextCriRate-curCriRate);

        target.Find("Attribute_GongSu/Text_Num").GetComponent<Text>().text = "1S";

        // No level guard is needed here: when the earlier level is below zero, curDamage is
        // already 0, so the earlier critical damage also comes out 0.
        int curCriDamage = (int)((CardData.CriticalDamMul + CardData.AddCriticalDamMul * (CurrentLv - addlv)) * curDamage);
        int NextCriDamage = (int)((CardData.CriticalDamMul + CardData.AddCriticalDamMul * CurrentLv) * NextDamage);
        target.Find("Attribute_BaoJiShanHai/Text_Num").GetComponent<Text>().text = TipsDataMgr.GetTipsText(2012, curCriDamage, NextCriDamage - curCriDamage);

        ushort curStrength = CurrentLv < addlv ? (ushort)0 : (ushort)(CardData.Strength + CardData.AddStrength * (CurrentLv-addlv));
        target.Find("Attribute_LiLiang/Text_Num").GetComponent<Text>().text = TipsDataMgr.GetTipsText(2012, curStrength, CardData.Strength + CardData.AddStrength * CurrentLv - curStrength);

        float curSpeed = CurrentLv < addlv ? 0 : (CardData.Speed + CardData.AddSpeed * (CurrentLv-addlv));
        target.Find("Attribute_SuDu/Text_Num").GetComponent<Text>().text = TipsDataMgr.GetTipsText(2012, curSpeed, CardData.Speed + CardData.AddSpeed * CurrentLv - curSpeed);

        float CurrentValue = CurrentLv < addlv ? 0 : (CardData.AttributeValue + CardData.AttributeAddValue * (CurrentLv - addlv));
        // AddLvDescription is a format string; {0} receives the earlier value and {1} the new one.
        string Descript = string.Format(CardData.AddLvDescription, CurrentValue, (CardData.AttributeValue + CardData.AttributeAddValue * CurrentLv));
        go.transform.Find("AttributeContent/SkillPanel/Panel/TextSkillInfo").GetComponent<Text>().text = Descript;

        go.transform.Find("Button_Continue").gameObject.SetActive(true);
        // The popup itself is passed as the listener message so onClickContinue can destroy it.
        XPointEvent.AutoAddListener(go.transform.Find("Button_Continue").gameObject, onClickContinue, go);

        return true;
    }

    /// <summary>
    /// Closes the level-up popup and resumes the reveal chain. If no cards remain, it finishes with
    /// the same steps ShowSingleCard uses.
    /// </summary>
    void onClickContinue(GameEventTriggerType eventtype, object message, PointerEventData eventData)
    {
        if (eventtype != GameEventTriggerType.PointerClick)
        {
            return;
        }

        AudioManager.Instance.PlaySound(1000);
        Object.Destroy((GameObject)message);
        if (CardResultDic.Count == 0)
        {
            if (ShowCardResultUI)
                ShowCardResultUI.transform.Find("BG/Button_Close").gameObject.SetActive(true);
            CPlayerController.GetInstance().PlayerData.SaveRoleCardData();
            CFireRaidUI.RefreshFireRaidRedDianTips();
        }
        else
        {
            ShowSingleCard();
        }
    }

    /// <summary>
    /// Slides the result BG to the shop's recorded starting y over 0.3 seconds. It then flags the
    /// free-box timer for deletion and destroys both the shop UI object and the result panel.
    /// </summary>
    void onCloseShowCardUI(GameEventTriggerType  eventtype,object message, PointerEventData eventData)
    {
        if (eventtype != GameEventTriggerType.PointerClick)
        {
            return;
        }
        GuideUIClickState = true;

        AudioManager.Instance.PlaySound(1000);

        if (ShowCardResultUI)
        {
            ShowCardResultUI.transform.Find("BG").DOLocalMoveY(ShopViewY, 0.3f).OnComplete(() =>
            {
                if (FreeBoxGetTimer != null)
                {
                    FreeBoxGetTimer.SetDeleteFlag(true);
                }
                CGameUIManager.GetInstance().DestroyGameUIObject(GameUIEnum.ShopUI);
                Object.Destroy(ShowCardResultUI);
            });
        }
    }
}
