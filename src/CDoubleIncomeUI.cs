/*
 * Shows the double-income popup. InitUI fills placeholder texts with GameConstant values and
 * caches the two progress bars. RefreshIncomeTime and RefreshWatchAdCount update those bars from
 * values the caller passes in, and the watch-ad button hands the callback collected by InitData to
 * CIntergrateADSDK. The close and ad listeners are attached only after the slide-in tween
 * completes. Closing slides the view back to the Y saved in InitUI before CGameUIManager destroys
 * the UI.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;
using XLua;

[Hotfix(HotfixFlag.Stateless)]  
public class CDoubleIncomeUI : CBaseUI
{
    private float fViewY = 0;
    /// <summary>
    /// Callback handed to the rewarded-video SDK. InitData adds to it with +=, so each call adds
    /// another handler rather than replacing the previous one.
    /// </summary>
    private System.Action<bool> CurSuccessAction;

    private Image CurIncomeTimeImage;
    // 进入待机时间
    private Text CurIncomeTimeText;
    // 广告次数
    private Image CurIncomeWatchAdImage;
    private Text CurIncomeWatchAdText;

    private Transform BgTransform;
    private Transform ViewTransform;

    public CDoubleIncomeUI() : base(GameUIEnum.DoubleIncomeUI)
    { }

    protected override void InitUI()
    {
        base.InitUI();
        RootMainUI = InstantiateUI("Double_Income");

        BgTransform = RootMainUI.transform.Find("Bg");
        ViewTransform = RootMainUI.transform.Find("View");
        fViewY = ViewTransform.GetComponent<RectTransform>().localPosition.y;

        //刷新待机时间ui
        CurIncomeTimeImage = ViewTransform.Find("BGmID/BGtop/TimeRateBg/Imagerate").GetComponent<Image>();
        CurIncomeTimeText = ViewTransform.Find("BGmID/BGtop/TimeRateBg/Text_TimeLast").GetComponent<Text>();
        Text IncomeTimeDesText = ViewTransform.Find("BGmID/BGtop/Text_Des").GetComponent<Text>();
        // The prefab label texts act as format templates. Formatting overwrites the template, so
        // each placeholder is filled once per build of the UI.
        IncomeTimeDesText.text = string.Format(IncomeTimeDesText.text, GameConstant.GetInstance.IncomeTime);
        Text IncomeMaxTimeText = ViewTransform.Find("BGmID/BGtop/Text").GetComponent<Text>();
        IncomeMaxTimeText.text = string.Format(IncomeMaxTimeText.text, GameConstant.GetInstance.IncomeMaxTime);
        
        Text IncomeTitleText = ViewTransform.Find("BGmID/Bgbottom/Text").GetComponent<Text>();
        IncomeTitleText.text = string.Format(IncomeTitleText.text, GameConstant.GetInstance.WatchAdMaxCount,GameConstant.GetInstance.DiamondIncome);
        Text IncomeNumText = ViewTransform.Find("BGmID/Bgbottom/Image/Text (1)").GetComponent<Text>();
        IncomeNumText.text = string.Format(IncomeNumText.text, GameCommon.MoneyConvertUnitToText(GameConstant.GetInstance.DiamondIncome));

        // 次数刷新
        CurIncomeWatchAdText = ViewTransform.Find("BGmID/Bgbottom/AdvRateBg /Text_TimeLast").GetComponent<Text>();
        CurIncomeWatchAdImage = ViewTransform.Find("BGmID/Bgbottom/AdvRateBg /Imagerate").GetComponent<Image>();
    }

    public void InitData(System.Action<bool> SuccessAction)
    {
        CurSuccessAction += SuccessAction;
    }

    public void RefreshIncomeTime(int IncomeTime)
    {
        // The fill divides IncomeTime by IncomeMaxTime * 60, treating the cap as minutes and the
        // time as seconds. With a 120 minute cap, 3600 fills the bar to 0.5. The 1.0f factor
        // forces float division.
        CurIncomeTimeImage.fillAmount = IncomeTime / (GameConstant.GetInstance.IncomeMaxTime * 60 * 1.0f) ;
        CurIncomeTimeText.text = GameCommon.FormatTime(IncomeTime);
    }
    
    public void RefreshWatchAdCount(int WatchAdCount)
    {
        // With 2 ads watched and a maximum of 5, the text reads 2/5 and the bar fills to 0.4.
        // Multiplying by 1.0f keeps integer division from rounding the fill to 0.
        CurIncomeWatchAdText.text = WatchAdCount + "/" + GameConstant.GetInstance.WatchAdMaxCount;
        CurIncomeWatchAdImage.fillAmount = WatchAdCount / (GameConstant.GetInstance.WatchAdMaxCount *1.0f);
    }

    public override void ShowUI(bool activeState = true)
    {
        base.ShowUI(activeState);
        if (activeState == true)
        {
            UIAnimationState = false;
            // Listeners are added in the tween's completion, so clicks during the 0.3 s InOutBack
            // slide-in do nothing. UIAnimationState becomes true at that same moment.
            ViewTransform.DOLocalMoveY(0, 0.3f).SetEase(Ease.InOutBack).OnComplete(() =>
            {
                XPointEvent.AutoAddListener(BgTransform.gameObject,OnCloseEvent);
                XPointEvent.AutoAddListener(ViewTransform.Find("Button").gameObject, OnWatchAdEvent);
                UIAnimationState = true;
            });
        }
    }

    public override void Update(float timedelta)
    { 
        base.Update(timedelta);
    }
    public override void CloseUI()
    {
        ViewTransform.DOLocalMoveY(fViewY, 0.3f).OnComplete(() =>
        {
            CGameUIManager.GetInstance().DestroyGameUIObject(GameUIEnum.DoubleIncomeUI);
        });
    }

    public override void DestroyUI()
    {
        base.DestroyUI();
    }

    void OnWatchAdEvent(GameEventTriggerType eventtype, object message, PointerEventData eventData)
    {
        if (eventtype != GameEventTriggerType.PointerClick)
            return;

        AudioManager.Instance.PlaySound(1000);
        // The ad SDK receives CurSuccessAction, so the ad result reaches whatever handlers
        // InitData registered. The analytics event is reported right after the ad is started,
        // whatever its outcome.
        CIntergrateADSDK.PlayRewardVideoAd(CurSuccessAction);
        //友盟事件统计
        UMengSDK.EventReport(UMengStatisticsEnum.UMengSE_DoubleIncomeAd);
    }
    void OnCloseEvent(GameEventTriggerType eventtype, object message, PointerEventData eventData)
    {
        if (eventtype != GameEventTriggerType.PointerClick)
            return;

        AudioManager.Instance.PlaySound(1000);
        CloseUI();
    }
}
