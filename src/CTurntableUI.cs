/*
 * Runs a six-slot prize wheel popup. InitTurntableData should store the online earnings before
 * InitUI runs, because the slot labels scale coin rewards by them. InitUI labels the slots, picks
 * which spin button is shown and subscribes to the player's turntable countdown; CloseUI
 * unsubscribes before destroying the panel. A spin picks a random slot, rotates the wheel onto it,
 * then spends a free spin or coupons, restarts the free-spin timer and pays out that slot's
 * reward.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using XLua;

[Hotfix(HotfixFlag.Stateless)]
public  class CTurntableUI : CBaseUI
{
    #region 数据
    private float TurntableViewY;
    /// <summary>
    /// Online earnings from InitTurntableData; type-1 slots pay these earnings times MoneyMul plus
    /// Reward.
    /// </summary>
    private long CurOnlineEarnings;
    /// <summary>
    /// Number of free-spin intervals; it caps PlayerTurntableCount and indexes the interval list
    /// when a free spin completes.
    /// </summary>
    private int MaxTurntableIntervalCount;
    /// <summary>
    /// True while the wheel is spinning, so countdown ticks do not re-enable the spin buttons
    /// mid-spin.
    /// </summary>
    private bool RotateState = false;
    #endregion

    #region 预设体
    private Transform TurntableViewTransform;
    private Transform TurntableTransform;
    private Transform TurntableLightTransform;
    private Button FreeTurntableButton;
    private Button TurntableButton;
    private Button CurTurntableButton;
    private Text TurntableTotalCountText;
    #endregion

    public CTurntableUI() : base(GameUIEnum.TurntableUI)
    {
        MaxTurntableIntervalCount = GameConstant.GetInstance.TurntableIntervalDataList.Count;
    }

    public void InitTurntableData(long OnlineEarnings)
    {
        CurOnlineEarnings = OnlineEarnings;
    }

    /// <summary>
    /// Labels wheel child i with config entry i, stopping at whichever of the two counts is
    /// smaller.
    /// </summary>
    private void InitTurntableUI()
    {
        CTurntableDataMgr TurntableDataMgr = CGameDataMgr.Instance.TurntableDataMgr;
        AssetBundle AB = AssetBundleManager.GetAssetBundle(GameDefine.UIAssetBundle);
        Transform ItemTransform = null;
        long Reward = 1;
        int ChildCount = TurntableTransform.childCount;
        int TurntableCount = TurntableDataMgr.TurntableDataList.Count;
        for (int i = 0; i < ChildCount; i++)
        {
            if(i >= TurntableCount)
            {
                break;
            }
            Reward = 1;
            ItemTransform = TurntableTransform.GetChild(i);
            switch(TurntableDataMgr.TurntableDataList[i].Type)
            {
                case 1:
                    // Example: earnings 1000, MoneyMul 2.5 and Reward 100 give 2600, truncated to
                    // long. Types other than 1 and 2 keep Reward at 1, so their label reads "X1".
                    Reward = (long)(CurOnlineEarnings * TurntableDataMgr.TurntableDataList[i].MoneyMul + TurntableDataMgr.TurntableDataList[i].Reward);
                    break;
                case 2:
                    Reward = TurntableDataMgr.TurntableDataList[i].Reward;
                    break;
            }
            ItemTransform.GetComponent<Image>().sprite = AB.LoadAsset<Sprite>(TurntableDataMgr.TurntableDataList[i].IconName);
            ItemTransform.Find("Text").GetComponent<Text>().text = string.Format("X{0}", GameCommon.MoneyConvertUnitToText(Reward));
        }
    }

    private void RefreshTurntableButtonInteractable()
    {
        // Returns early before InitUI has found the view, since countdown ticks can call this.
        if(null == TurntableViewTransform)
        {
            return;
        }
        CPlayerController PlayerController = CPlayerController.GetInstance();
        // Also assigns the two button fields; InitUI relies on this before adding their listeners.
        FreeTurntableButton = TurntableViewTransform.Find("Button_Free").GetComponent<Button>();
        TurntableButton = TurntableViewTransform.Find("Button_Adv").GetComponent<Button>();
        // A free spin needs both a finished countdown and a remaining free count; the coupon spin
        // needs at least TurntableItems coupons.
        FreeTurntableButton.interactable = PlayerController.PlayerTurntableCountdown == 0 && PlayerController.PlayerTurntableCount > 0;
        TurntableButton.interactable = PlayerController.PlayerTurntableCouponsCount >= GameConstant.GetInstance.TurntableItems;
        FreeTurntableButton.gameObject.SetActive(FreeTurntableButton.interactable);
        // Exactly one button is visible: the free one when usable, otherwise the coupon one even
        // if it cannot be pressed.
        TurntableButton.gameObject.SetActive(!FreeTurntableButton.gameObject.activeSelf);
        // Reads for example "3/5" for 3 coupons against 5 required.
        TurntableButton.transform.Find("ImageBG/Text_Num").GetComponent<Text>().text = string.Format("{0}/{1}", CPlayerController.GetInstance().PlayerTurntableCouponsCount, GameConstant.GetInstance.TurntableItems);
        // Forces layout now so the resized label and icon are placed this frame.
        LayoutRebuilder.ForceRebuildLayoutImmediate(TurntableButton.transform.Find("ImageBG/Text_Num").GetComponent<RectTransform>());
        LayoutRebuilder.ForceRebuildLayoutImmediate(TurntableButton.transform.Find("ImageBG/Image").GetComponent<RectTransform>());
    }

    /// <summary>
    /// Receives the remaining time on each countdown tick, and is also called once after a spin.
    /// </summary>
    private void RefreshTurntableCountText(long Time)
    {
        CPlayerController PlayerController = CPlayerController.GetInstance();
        string Text = string.Empty;
        CTipsDataMgr TipsDataMgr = CGameDataMgr.Instance.TipsDataMgr;
        if (PlayerController.PlayerTurntableCount > 0)
        {
            // With free spins left and time 0 the text stays empty; with none left the fixed tip
            // shows regardless of time.
            if (Time > 0)
            {
                Text = TipsDataMgr.GetTipsText(2032, GameCommon.FormatTime(Time));
            }
        }
        else
        {
            Text = TipsDataMgr.GetTipsData(2033).TipsText;
        }
        if (TurntableTotalCountText)
        {
            TurntableTotalCountText.text = Text;
        }

        // When the countdown reaches 0 the buttons are rechecked so the free button reappears,
        // except during a spin, whose completion refreshes them itself.
        if(Time == 0 && !RotateState)
        {
            RefreshTurntableButtonInteractable();
        }
    }

    protected override void InitUI()
    {
        base.InitUI();

        RootMainUI = InstantiateUI("TurntablePop", "UI");

        TurntableViewTransform = RootMainUI.transform.Find("View");
        TurntableTransform = TurntableViewTransform.Find("ViewBG/BG2");
        TurntableLightTransform = TurntableViewTransform.Find("ViewBG/BG_Light");
        TurntableViewY = TurntableViewTransform.localPosition.y;
        TurntableTotalCountText = TurntableViewTransform.Find("Text_LastNum").GetComponent<Text>();

        // Slots need CurOnlineEarnings, and the button refresh must run before the listeners below
        // use FreeTurntableButton and TurntableButton.
        InitTurntableUI();
        RefreshTurntableButtonInteractable();
        CPlayerController PlayerController = CPlayerController.GetInstance();
        PlayerController.TurntableCountdownAction += RefreshTurntableCountText;

        XPointEvent.AutoAddListener(RootMainUI.transform.Find("BG/Button_Close").gameObject, OnCloseEvent);
        XPointEvent.AutoAddListener(FreeTurntableButton.gameObject, OnTurntableEvent, FreeTurntableButton);
        XPointEvent.AutoAddListener(TurntableButton.gameObject, OnTurntableEvent, TurntableButton);
    }

    public override void Update(float timedelta)
    {
        // Turns the light ring 60 degrees per second in the negative direction about z,
        // independent of the wheel.
        TurntableLightTransform.Rotate(Vector3.forward, -60f * timedelta);        
    }

    public override void ShowUI(bool activeState = true)
    {
        base.ShowUI(activeState);

    }

    public override void CloseUI()
    {
        base.CloseUI();
        CPlayerController PlayerController = CPlayerController.GetInstance();
        // Unsubscribes so the destroyed panel no longer receives countdown ticks.
        PlayerController.TurntableCountdownAction -= RefreshTurntableCountText;
        CGameUIManager.GetInstance().DestroyGameUIObject(GameUIEnum.TurntableUI);
    }
    private void OnCloseEvent(GameEventTriggerType eventtype, object message, PointerEventData eventData)
    {
        if (GameEventTriggerType.PointerClick != eventtype)
        {
            return;
        }
        AudioManager.Instance.PlaySound(1000u, false);
        CloseUI();
    }

    private void OnTurntableEvent(GameEventTriggerType eventtype, object message, PointerEventData eventData)
    {
        if (GameEventTriggerType.PointerClick != eventtype)
        {
            return;
        }
        // The message is the button bound in InitUI, which tells the completion which kind of spin
        // was used.
        CurTurntableButton = message as Button;
        if(null == CurTurntableButton)
        {
            return;
        }
        if (!CurTurntableButton.interactable)
        {
            return;
        }
        // Disabled at once to block a second spin; RefreshTurntableButtonInteractable re-enables
        // it after the spin if it is still eligible.
        CurTurntableButton.interactable = false;
        AudioManager.Instance.PlaySound(1000u, false);

        CShopData csdata = null;
        CPlayerController PlayerController = CPlayerController.GetInstance();
        // Integer Range excludes the maximum, so the slot is 0 to 5.
        int RandIndex = UnityEngine.Random.Range(0, 6);
        RotateState = true;
        // Each slot is 60 degrees, the jitter is -20 to 19, and 1800 adds five full turns, so slot
        // 2 with jitter 5 gives -1925. Because the target is an absolute angle, the landing slot
        // does not depend on where the previous spin stopped.
        float endZ = -(RandIndex * 60 + UnityEngine.Random.Range(-20, 20) + 1800);
        // FastBeyond360 makes the wheel spin through the full turns instead of taking the shortest
        // path.
        TurntableTransform.DOLocalRotate(new Vector3(0, 0, endZ), 3.0f, RotateMode.FastBeyond360)
            .SetEase(Ease.OutCirc).SetDelay(0.4f).OnComplete(() => {
                if (CurTurntableButton == FreeTurntableButton)
                {
                    if (PlayerController.PlayerTurntableCount > 0)
                    {
                        // The count is clamped first so the index stays in range, then drops by
                        // one. With 5 intervals, a count of 5 uses interval 0 and a count of 1
                        // uses interval 4.
                        if (PlayerController.PlayerTurntableCount > MaxTurntableIntervalCount)
                        {
                            PlayerController.PlayerTurntableCount = MaxTurntableIntervalCount;
                        }
                        PlayerController.PlayerTurntableCountdown = GameConstant.GetInstance.TurntableIntervalDataList[MaxTurntableIntervalCount - PlayerController.PlayerTurntableCount];
                        PlayerController.PlayerTurntableCount = Mathf.Clamp(PlayerController.PlayerTurntableCount - 1, 0, MaxTurntableIntervalCount);
                    }
                    else
                    {
                        PlayerController.PlayerTurntableCount = 0;
                    }
                    // Restarts the free-spin timer with the new countdown.
                    PlayerController.RegisterTurntableTimer();
                }
                else
                {
                    // Coupon spins leave the free count and the timer untouched.
                    PlayerController.PlayerTurntableCouponsCount -= GameConstant.GetInstance.TurntableItems;
                }
                RefreshTurntableButtonInteractable();
                PlayerController.TurntableMarkAction();
                RefreshTurntableCountText(PlayerController.PlayerTurntableCountdown);
                //判断转盘数据
                CTurntableDataMgr _TurntableDataMgr = CGameDataMgr.Instance.TurntableDataMgr;
                CInformationUI InformationUI = CGameUIManager.GetInstance().GetGameUIObject(GameUIEnum.InformationUI) as CInformationUI;
                // Payout uses the same formula as the slot labels, so the paid amount matches the
                // label; slots without a config entry pay nothing.
                if (RandIndex < _TurntableDataMgr.TurntableDataList.Count)
                {
                    long reward = 1;
                    switch (_TurntableDataMgr.TurntableDataList[RandIndex].Type)
                    {
                        case 1:
                            reward = (long)(CurOnlineEarnings * _TurntableDataMgr.TurntableDataList[RandIndex].MoneyMul + _TurntableDataMgr.TurntableDataList[RandIndex].Reward);
                            InformationUI.PlayCurrencyEffect(30, 50, CurrencyType.Gold, reward);
                            break;
                        case 2:
                            reward = _TurntableDataMgr.TurntableDataList[RandIndex].Reward;
                            InformationUI.PlayCurrencyEffect(30, 50, CurrencyType.Diamond, (int)reward);
                            break;
                        case 3:
                            // For card slots Reward is a shop ID, narrowed to byte, whose data is
                            // handed to the shop screen.
                            CGameDataMgr.Instance.ShopDataMgr.GetShopData((byte)_TurntableDataMgr.TurntableDataList[RandIndex].Reward, out csdata);
                            (CGameUIManager.GetInstance().GetGameUIObject(GameUIEnum.ShopUI) as CShopUI).BuildBuyCardResult(csdata);
                            break;
                    }
                }

                // Cleared only after the payout, so countdown ticks resume refreshing the buttons.
                RotateState = false;
            }); 
    }

}
