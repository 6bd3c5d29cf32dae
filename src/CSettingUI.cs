/*
 * Shows a settings popup with music and sound toggles. It slides in from its stored position and
 * slides back out before the screen is destroyed. Each toggle starts on when the matching
 * AudioManager mute flag is off, and flipping it plays the click sound and writes the inverted
 * value back.
 */
using DarkTonic.MasterAudio;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[XLua.Hotfix(XLua.HotfixFlag.Stateless)]
public class CSettingUI : CBaseUI
{
    private float SettingViewY;

    private Transform SettingTransform;
    public CSettingUI() : base(GameUIEnum.SettingUI)
    {

    }

    protected override void InitUI()
    {
        base.InitUI();

        //实例化对象
        RootMainUI = InstantiateUI("SettingPop", "UI");
        SettingTransform = RootMainUI.transform.Find("Image_BG");
        // The saved start Y is where CloseUI slides the panel back to.
        SettingViewY = SettingTransform.localPosition.y;


        Toggle TogMusic = SettingTransform.Find("musicbg/Toggle_Music").GetComponent<Toggle>();
        TogMusic.isOn = !AudioManager.Instance.MusicMuteState;
        TogMusic.onValueChanged.AddListener((bool IsOnState) =>
        {
            AudioManager.Instance.PlaySound(1000);
            AudioManager.Instance.MusicMuteState = !IsOnState;
            // Both toggles set this flag after changing their mute state.
            XPointEvent.ExecuteCallBackState = true;
        });

        Toggle TogSound = SettingTransform.Find("Soundbg/Toggle_sound").GetComponent<Toggle>();
        TogSound.isOn = !AudioManager.Instance.SoundMuteState;
        TogSound.onValueChanged.AddListener((bool IsOnState) =>
         {
             AudioManager.Instance.PlaySound(1000);
             AudioManager.Instance.SoundMuteState = !IsOnState;
             XPointEvent.ExecuteCallBackState = true;

         });
    }


    public override void ShowUI(bool activeState = true)
    {
        base.ShowUI(activeState);
        if (activeState)
        {

            UIAnimationState = false;
            SettingTransform.DOLocalMoveY(0, 0.5f).SetEase(Ease.InOutBack).OnComplete(() =>
            {
                // The background close listener is bound only once the 0.5-second slide-in has
                // finished.
                XPointEvent.AutoAddListener(RootMainUI.transform.Find("BG").gameObject, OnCloseEvent);
                UIAnimationState = true;
            });
        }
    }

    public override void CloseUI()
    {
        // The screen is destroyed only after the 0.3-second slide-out completes.
        SettingTransform.DOLocalMoveY(SettingViewY, 0.3f).OnComplete(()=>{

            CGameUIManager.GetInstance().DestroyGameUIObject(GameUIEnum.SettingUI);
        });
    }

    private void OnCloseEvent(GameEventTriggerType eventtype, object message, PointerEventData eventData)
    {
        if (eventtype != GameEventTriggerType.PointerClick)
        {
            return;
        }
        //音效
        AudioManager.Instance.PlaySound(1000);
        //关闭
        this.CloseUI();
    }
}
