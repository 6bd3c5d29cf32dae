/*
 * Builds the login reward popup and grants one day's reward, either as-is or doubled after a
 * rewarded video ad. The player's total login count chooses the layout. Below 8, an eight-slot
 * grid marks claimed days and previews the first unclaimed one. From 8 onward, a single daily card
 * is shown. Both buttons end in OnLoginRewardEvent, with the message bool saying whether to
 * double. That method disables both buttons, grants gold, diamonds or a card for day count + 1
 * clamped to 1..9, saves, and closes the popup.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using XLua;
/// <summary>
/// 登入UI
/// </summary>
[Hotfix]
public class CLoginRewardUI : CBaseUI
{
	/// <summary>
	/// True once the player has 8 or more logins; it picks the per-day prefab instead of the
	/// eight-day grid.
	/// </summary>
	private bool DailyRewardState;
	/// <summary>
	/// The grid's "claimed" marker for the first unclaimed slot, which is switched on once the
	/// reward is granted.
	/// </summary>
	private GameObject CurSelectObject;
	private Button CurNoAdvButton, CurDoubleButton;
	/// <summary>
	/// Kept as a field so the same delegate instance is handed to the ad SDK.
	/// </summary>
	private System.Action<bool> RewardAdCallback;

	public CLoginRewardUI() : base(GameUIEnum.LoginRewardUI)
	{
	}
	// 初始化UI
	protected override void InitUI()
	{
		base.InitUI();
		DailyRewardState = CPlayerController.GetInstance().LoginRewardTotalCount >= 8;
		string PrefabRes = DailyRewardState ? "LoginRewardPerDay" : "LoginReward8day";
		this.RootMainUI = InstantiateUI(PrefabRes, "PromptUI");
		//双倍奖励
		Transform RewardBG = this.RootMainUI.transform.Find("ImageBG/DoublePanel/Bg");
		
		//初始化每日奖励
		if (!DailyRewardState)
		{
			int index = 0;
			Transform MainTransform = null;
			GameObject SelectObject = null;
			List<CLoginRewardData> RewardDataList;
			CGameDataMgr.Instance.LoginRewardDataMgr.GetAllLoginRewardData(out RewardDataList);
			foreach (CLoginRewardData RewardData in RewardDataList)
			{
				// Grid slots are named from 1, so list entry 0 maps to "ImageBG/RewardGrid/1"; a
				// missing slot is skipped but index still advances.
				MainTransform = this.RootMainUI.transform.Find(string.Format("ImageBG/RewardGrid/{0}", index + 1));
				if (MainTransform != null)
				{
					Transform CurRewardObject = MainTransform.Find("RewardNumBG/Text_Num");
					Text CurRewardText = CurRewardObject.GetComponent<Text>();
					CurRewardText.text = string.Format("X{0}", GameCommon.MoneyConvertUnitToText(RewardData.RewardNum));
					SelectObject = MainTransform.Find("Image_IsGet").gameObject;
					// A slot counts as claimed when the login count exceeds its index, e.g. a
					// count of 3 marks slots 1 to 3 and leaves slot 4 unmarked.
					SelectObject.SetActive(CPlayerController.GetInstance().LoginRewardTotalCount > index);
					Transform TipsObject = MainTransform.Find("Text_Card");
					if (TipsObject != null)
					{
						// The tip text holds a literal backslash-n, which is turned into a real
						// line break here.
						TipsObject.GetComponent<Text>().text = RewardData.TipsData.Replace("\\n", "\n");
					}
					LayoutRebuilder.ForceRebuildLayoutImmediate(CurRewardObject.GetComponent<RectTransform>());
					// Only the first unclaimed slot is chosen, e.g. slot 4 for a count of 3, and
					// the double panel previews its icon and twice its amount.
					if (CurSelectObject == null && !SelectObject.activeSelf)
					{
						CurSelectObject = SelectObject;
						RewardBG.Find("ImageiCON").GetComponent<Image>().sprite = MainTransform.Find("RewardNumBG/Image_icon").GetComponent<Image>().sprite;
                        Transform DoubleTransform = RewardBG.Find("Text");
                        DoubleTransform.GetComponent<Text>().text = string.Format("X{0}", GameCommon.MoneyConvertUnitToText(RewardData.RewardNum * 2));
						LayoutRebuilder.ForceRebuildLayoutImmediate(DoubleTransform.GetComponent<RectTransform>());

					}
				}
				index++;
			}
		}
		else
		{
			CLoginRewardData CurRewardData;
			// With 8 or more logins, count + 1 is at least 9, so the clamp always reads reward 9
			// here.
			CGameDataMgr.Instance.LoginRewardDataMgr.GetLoginRewardData((int)Mathf.Clamp(CPlayerController.GetInstance().LoginRewardTotalCount + 1, 1, 9), out CurRewardData);
			if (CurRewardData != null)
			{
				// This label shows the raw number, while the doubled label below goes through the
				// unit converter.
				this.RootMainUI.transform.Find("ImageBG/ImageRewardBG/Text_Num").GetComponent<Text>().text = string.Format("X{0}", CurRewardData.RewardNum);
                Transform DoubleTransform = RewardBG.Find("Text_Num");
                DoubleTransform.GetComponent<Text>().text = string.Format("X{0}", GameCommon.MoneyConvertUnitToText(CurRewardData.RewardNum * 2));
				LayoutRebuilder.ForceRebuildLayoutImmediate(DoubleTransform.GetComponent<RectTransform>());
			}
		}
		LayoutRebuilder.ForceRebuildLayoutImmediate(RewardBG.GetComponent<RectTransform>());
		//注册广告延时回调函数
		RewardAdCallback = OnWatchAdEvent;
        this.CurNoAdvButton = this.RootMainUI.transform.Find("ImageBG/Button_NoAdv").GetComponent<Button>();
        this.CurDoubleButton = this.RootMainUI.transform.Find("ImageBG/Button_Double").GetComponent<Button>();
		// The last argument becomes the handler's message: false for the plain button and true for
		// the double button.
		XPointEvent.AutoAddListener(this.CurNoAdvButton.gameObject, OnLoginRewardEvent, false);
		XPointEvent.AutoAddListener(this.CurDoubleButton.gameObject, OnLoginDoubleRewardEvent, true);
	}
	//显示界面
	public override void ShowUI(bool activeState = true)
	{
		base.ShowUI(activeState);

	}
	//销毁界面
	public override void DestroyUI()
	{
		base.DestroyUI();
	}
	
	//广告
	private void OnWatchAdEvent(bool SuccessState)
	{
		// Feeds the ad result in as the doubling flag, so a failed ad still grants the single
		// reward.
		OnLoginRewardEvent(GameEventTriggerType.PointerClick, SuccessState, null);
	}
    private void OnLoginDoubleRewardEvent(GameEventTriggerType eventtype, object message, PointerEventData eventData)
	{
		if (eventtype == GameEventTriggerType.PointerClick)
		{
			// Nothing is granted here; the reward comes later, when the ad SDK calls
			// RewardAdCallback.
			CIntergrateADSDK.PlayRewardVideoAd(RewardAdCallback);

			//上报
			UMengSDK.EventReport(UMengStatisticsEnum.UMengSE_SigninRewardAd);
		}
	}
	//业务逻辑
	private void OnLoginRewardEvent(GameEventTriggerType eventtype, object message, PointerEventData eventData)
	{
		// Requiring both buttons to be interactable, then disabling them, makes the grant happen
		// once, even if an ad callback arrives after a plain click.
		if (eventtype != GameEventTriggerType.PointerClick || !this.CurNoAdvButton.interactable || !this.CurDoubleButton.interactable)
		{
			return;
		}
		this.CurNoAdvButton.interactable = false;
		this.CurDoubleButton.interactable = false;
		uint delayTime = 0;
		CGameUIManager CurGameUIManager = CGameUIManager.GetInstance();
		bool bHasDouble = (bool)message;
		//获取奖励数据
		CLoginRewardData hRewardData = null;
		CPlayerController hPlayerController = CPlayerController.GetInstance();
		// This uses the same clamp as the daily layout, e.g. a count of 2 grants reward 3 and any
		// count of 8 or more grants reward 9.
		int index = (int)Mathf.Clamp(hPlayerController.LoginRewardTotalCount + 1, 1, 9);
		CGameDataMgr.Instance.LoginRewardDataMgr.GetLoginRewardData(index, out hRewardData);
		if (hRewardData != null)
		{
			int nRewardNum = (int)hRewardData.RewardNum;
			if (bHasDouble)
			{
				nRewardNum *= 2;
			}
			//发放奖励
			CInformationUI InformationUI = CurGameUIManager.GetGameUIObject(GameUIEnum.InformationUI) as CInformationUI;
			switch (hRewardData.RewardType)
			{
				// Type 1 pays gold and type 2 pays diamonds, each via a 10 to 19 piece fly-in; the
				// total is applied later by that effect.
				case 1:
					{
						InformationUI.PlayCurrencyEffect(10,20,CurrencyType.Gold, nRewardNum);
						break;
					}
				case 2:
					{
						InformationUI.PlayCurrencyEffect(10, 20,CurrencyType.Diamond, nRewardNum);
						break;
					}
				case 3:
					{
						RoleCardData cardData = new RoleCardData();
						cardData.nCardId = (byte)hRewardData.RewardParam;
						cardData.nCardNum = (short)nRewardNum;
						// A positive return leads to the shop's card info with that code; zero
						// saves the cards and refreshes the fire raid red-dot tip.
						byte tips = hPlayerController.PlayerData.AddCardData(cardData);
						if (tips > 0)
						{
							CShopUI shopUI = CurGameUIManager.GetGameUIObject(GameUIEnum.ShopUI) as CShopUI;
							shopUI.ShowCardInfo(cardData.nCardId, tips);
						}
						else
						{
							//保存卡片
							hPlayerController.PlayerData.SaveRoleCardData();
							//更新卡片开火车红点状态
							CFireRaidUI.RefreshFireRaidRedDianTips();
						}
						break;
					}
			}
			// The one-second close delay applies only when a reward was found; otherwise the popup
			// closes at once with nothing saved.
			delayTime = 1;
			hPlayerController.SaveLoginRewardData();
			if (CurSelectObject)
			{
				CurSelectObject.SetActive(true);
			}
		}
		// The close is delayed through GameMain.WaitForCall rather than done at once, so the
		// currency effects started above play on after the popup goes away.
		GameMain.WaitForCall(delayTime, () => { CurGameUIManager.DestroyGameUIObject(GameUIEnum.LoginRewardUI); });
	}
}
