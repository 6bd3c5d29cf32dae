/*
 * A pop-up that offers a rewarded video ad in exchange for diamond income. InitUI builds it from
 * the "SupplementSPD" prefab, fills the prefab's template texts and caches the progress text and
 * fill image that RefreshWatchAdCount later updates. InitData must be called to supply the
 * callback, because the ad button passes it to the ad SDK. ShowUI slides the view to y 0 and
 * attaches the click handlers only when that tween ends. Closing slides the view back to its saved
 * y and then asks the UI manager to destroy the pop-up.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using XLua;

[Hotfix(HotfixFlag.Stateless)]
public class CFastChargeUI : CBaseUI
{
    /// <summary>
    /// The view's starting local y, captured in InitUI, so that CloseUI can slide the view back to
    /// where it began.
    /// </summary>
    float fViewY = 0;

    /// <summary>
    /// Multicast callback that is handed unchanged to the rewarded-ad call in OnWatchAdEvent.
    /// </summary>
    Action<bool> CurSuccessAction;
    Image CurIncomeWatchAdImage;
    Text CurIncomeWatchAdText;

    Transform BgTransform;
    Transform ViewTransform;
    public CFastChargeUI():base(GameUIEnum.FastChargeUI)
    {

    }

    protected override void InitUI()
    {
        base.InitUI();

        RootMainUI = InstantiateUI("SupplementSPD", "UI");
        this.BgTransform = RootMainUI.transform.Find("Bg");
        this.ViewTransform = RootMainUI.transform.Find("View");
        fViewY = ViewTransform.GetComponent<RectTransform>().localPosition.y;
        Text IncomeTitleText = ViewTransform.Find("BGmID/Bgbottom/Text").GetComponent<Text>();
        // The prefab's text is itself a format template: its {0} receives the maximum watch count
        // and its {1} the diamond income.
        IncomeTitleText.text = string.Format(IncomeTitleText.text, GameConstant.GetInstance.WatchAdMaxCount, GameConstant.GetInstance.DiamondIncome);

        Text IncomeNumText = ViewTransform.Find("BGmID/Bgbottom/Image/Text (1)").GetComponent<Text>();
        IncomeNumText.text = string.Format(IncomeNumText.text, GameCommon.MoneyConvertUnitToText(GameConstant.GetInstance.DiamondIncome));

        CurIncomeWatchAdText = ViewTransform.Find("BGmID/Bgbottom/AdvRateBg /Text_TimeLast").GetComponent<Text>();
        CurIncomeWatchAdImage = ViewTransform.Find("BGmID/Bgbottom/AdvRateBg /Imagerate").GetComponent<Image>();
    }

    public void InitData(Action<bool> SuccessAction)
    {
        // Uses += so each call adds one more handler instead of replacing the last; one ad result
        // then invokes every handler added so far.
        CurSuccessAction += SuccessAction;
    }

    public void RefreshWatchAdCount(int WatchAdCount)
    {
        CurIncomeWatchAdText.text = string.Format("{0}/{1}", WatchAdCount, GameConstant.GetInstance.WatchAdMaxCount);
        // The multiplication by 1f forces float division, so 3 of 5 watches gives a fill of 0.6
        // instead of an integer 0.
        CurIncomeWatchAdImage.fillAmount = WatchAdCount / (GameConstant.GetInstance.WatchAdMaxCount * 1f);
    }

    public override void ShowUI(bool activeState = true)
    {
        base.ShowUI(activeState);
        if (activeState)
        {
            // The flag stays false while the slide-in runs; handlers are attached only in
            // OnComplete, so taps during the tween are not handled.
            UIAnimationState = false;
            this.ViewTransform.DOLocalMoveY(0, 0.3f).SetEase(Ease.InOutBack).OnComplete(() =>
            {
                XPointEvent.AutoAddListener(BgTransform.gameObject, OnCloseEvent);
                XPointEvent.AutoAddListener(ViewTransform.Find("Button").gameObject, OnWatchAdEvent);
                UIAnimationState = true;
            });
        }
        
    }

    public override void CloseUI()
    {
        // Destruction waits for the 0.3 second slide-out, so the object stays alive until this
        // tween finishes.
        this.ViewTransform.DOLocalMoveY(fViewY, 0.3f).OnComplete(() =>
        {
            CGameUIManager.GetInstance().DestroyGameUIObject(GameUIEnum.FastChargeUI);
        });
        
    }

    void OnWatchAdEvent(GameEventTriggerType eventtype, System.Object message, PointerEventData eventData)
    {
        if (eventtype != GameEventTriggerType.PointerClick)
            return;
        AudioManager.Instance.PlaySound(1000);
        // CloseUI only starts the slide-out tween, so CurSuccessAction can still be read on the
        // next line.
        CloseUI();
        CIntergrateADSDK.PlayRewardVideoAd(CurSuccessAction);
        UMengSDK.EventReport(UMengStatisticsEnum.UMengSE_FastChargePowerAd);
    }

    void OnCloseEvent(GameEventTriggerType eventtype, System.Object message, PointerEventData eventData)
    {
        if (eventtype != GameEventTriggerType.PointerClick)
            return;
        AudioManager.Instance.PlaySound(1000);
        CloseUI();
    }

}
