/*
 * Shows a pop-up that lists medal tiers, marks each tier locked or unlocked against the player's
 * medal count, and shows the player's current medal income rate. InitUI loads the prefab and
 * records the panel's starting Y. ShowUI rebuilds the list, slides the panel to Y 0, and binds the
 * background click once that slide ends. The click slides the panel back to the recorded Y and
 * then asks the UI manager to destroy it.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using DG.Tweening;
using XLua;

[Hotfix]
//勋章界面
public class CMedalUI : CBaseUI
{
    /// <summary>
    /// Starting local Y of the View panel, read once in InitUI; the close tween returns the panel
    /// here before it is destroyed.
    /// </summary>
    private float MedalYValue;  //medal界面y值
    private Transform MedalTransform;   //勋章界面
    private Transform MaskBGTransform;  //BG

    
    public CMedalUI() : base(GameUIEnum.MedalUI)
    {
    }

    protected override void InitUI()
    {
        base.InitUI();
        //加载父节点
        RootMainUI = InstantiateUI("MedalPop", "PromptUI");

        MedalTransform = RootMainUI.transform.Find("View");
        MaskBGTransform = RootMainUI.transform.Find("BG");
        MedalYValue = MedalTransform.GetComponent<RectTransform>().localPosition.y;
    }

    private void RefreshMedalUI()
    {
        
        //记录每个medal是否解锁
        Boolean MedalUnlockState = true;
        CTipsDataMgr TipsDataMgr = CGameDataMgr.Instance.TipsDataMgr;

        //初始化介绍文本
        MedalTransform.Find("Image/TextInfo").GetComponent<Text>().text = TipsDataMgr.GetTipsText((UInt32)TipsTextType.MedalCoinEarnTips, new object[] {GameConstant.GetInstance.MedalCountIncomeRatio });

        //获得的勋章信息
        CLocalPlayerData PlayerData = CPlayerController.GetInstance().PlayerData;
     
        //初始化medal列表属性
        Transform MedalContent = MedalTransform.Find("Content");

        //获得metal条目列表
        List<CMedalData> MedalDataList;
        CGameDataMgr.Instance.MedalDataMgr.GetMedalDataList(out MedalDataList);

        foreach (CMedalData MedalData in MedalDataList)
        {
            // A tier is unlocked when its threshold is at or below the player's medal count. For
            // example, Number 5 with MedalCount 5 unlocks it and hides Image_Lock, while
            // MedalCount 4 keeps the lock visible.
            MedalUnlockState = MedalData .Number <= PlayerData .MedalCount;

            //加载条目
            GameObject MedalObject = InstantiateUI("MedalInfo", MedalContent);

            //初始化条目个数
            MedalObject.transform.Find("Text").GetComponent<Text>().text = String.Format(">={0}", MedalData.Number);

            //初始化介绍文本
            MedalObject.transform.Find("Text_Info").GetComponent<Text>().text = String.Format(MedalData.Description , MedalData.Addition);

            //更新是否解锁
            MedalObject.transform.Find("Image_Lock").gameObject.SetActive(!MedalUnlockState);
        }

        //初始化总属性
        MedalTransform.Find("Image/TextInfo (1)").GetComponent<Text>().text = TipsDataMgr.GetTipsText((UInt32)TipsTextType.CurGetMedalCoinRate, new object[] {PlayerData .MedalIncomeRate });

    }

    //显示界面
    public override void ShowUI(bool activeState = true)
    {
        base.ShowUI(activeState);
        // When hiding, only the base logic runs. When showing, the list is refreshed, View tweens
        // to Y 0 over 0.3 s, and the background close listener is bound in OnComplete, so a click
        // during the slide-in cannot start the close tween.
        if (activeState == false)
        {
            return;
        }

        //打开界面
        RefreshMedalUI();


        //将界面向下移动
        MedalTransform.DOLocalMoveY(0.0f, 0.3f).SetEase(Ease.InOutBack).OnComplete(() =>
        {
            //绑定关闭点击事件
            XPointEvent.AutoAddListener(MaskBGTransform.gameObject, OnCloseMedalUIEvent);
        });
    }

    //销毁界面
    public override void DestroyUI()
    {
        base.DestroyUI();
    }

    //点击关闭界面事件
    private void OnCloseMedalUIEvent(GameEventTriggerType eventtype, System.Object message, UnityEngine.EventSystems.PointerEventData eventData)
    {
        //判断事件类型
        if (eventtype != GameEventTriggerType.PointerClick)
        {
            // Only a pointer click closes the panel; other trigger types reported by XPointEvent
            // are ignored.
            return;
        }

        //播放按钮音效
        AudioManager.Instance.PlaySound(1000);
        //关闭界面特效
        MedalTransform.DOLocalMoveY(MedalYValue, 0.1f).OnComplete(() =>
        {
            // Destruction waits for the 0.1 s tween back to MedalYValue to finish, so the panel is
            // removed only after it returns to its starting Y.
            CGameUIManager.GetInstance().DestroyGameUIObject(GameUIEnum.MedalUI);
        });
    }

}
