/*
 * Shows the player's coin, diamond, medal and hourly revenue figures, and plays the fly-in effects
 * that deliver coin, diamond and medal rewards. InitUI builds the panel and subscribes the Refresh
 * methods to the local player's currency events and the map manager's revenue event, so the texts
 * follow the data rather than being set directly. The effect coroutines change the player's totals
 * only partway through their animation. That change then reaches the texts through those
 * subscriptions. Both coroutines run through GameMain.SC, and the Medal button opens the medal
 * screen.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using XLua;
[Hotfix]
public class CInformationUI : CBaseUI
{
	/// <summary>
	/// Found under RootMainUI in InitUI; each Refresh method returns early while its text is still
	/// null.
	/// </summary>
	private Text GameTimeText;              //游戏剩余时间文本
	private Text GameMoneyText;             //游戏玩家金币文本
    private Text GameDiamondText;         //游戏玩家钻石文本
	private Text StatisticsText;         //游戏玩家统计文本
	private Text MedalText;                     //游戏勋章文本
	public CInformationUI() : base(GameUIEnum.InformationUI)
	{
	}
	// 初始化UI
	protected override void InitUI()
	{
		base.InitUI();
		//===根界面
		this.RootMainUI = base.InstantiateUI("GameInfoUI", "MiddleUI");
		// These child paths must exist in the GameInfoUI prefab, otherwise GetComponent is called
		// on a null Find result.
		this.GameMoneyText = this.RootMainUI.transform.Find("Panel/Money/Text_Money").GetComponent<Text>();
      	this.GameDiamondText = this.RootMainUI.transform.Find("Panel/Diamond/Text_Diamond").GetComponent<Text>();
      	this.StatisticsText = this.RootMainUI.transform.Find("Panel/Statistics/Text_Statistics").GetComponent<Text>();
		this.MedalText = this.RootMainUI.transform.Find("Medal/Text").GetComponent<Text>();
		//===玩家对象
		CLocalPlayerData LocalPlayer = CPlayerController.GetInstance().PlayerData;
		// From here on, changes to the player's coin, diamond and medal values are pushed into the
		// texts by these callbacks.
		LocalPlayer.AddListenerPlayerCoinAction(RefreshGameMoneyText);
        LocalPlayer.AddListenerPlayerDiamondAction(RefreshGameDiamondText);
		LocalPlayer.AddListenerPlayerMedalAction(RefreshGameMedalText);
		//===统计收入
		CGameMapManager.GetInstance().GameRevenueUpdateAction += RefreshGameStatisticsText;
		//===按键事件
		XPointEvent.AutoAddListener(this.RootMainUI.transform.Find("Medal").gameObject, OnMedalClickEvent, null);
      
	}

	/// <summary>
	/// 刷新游戏内玩家双币
	/// </summary>
	private void RefreshGameMoneyText(long PlayerCoin)
	{
		if (this.GameMoneyText == null)
		{
			return;
		}
		// Formatting goes through the shared unit converter, so all currency labels use the same
		// abbreviated form.
		this.GameMoneyText.text = GameCommon.MoneyConvertUnitToText(PlayerCoin);
	}
    /// <summary>
	/// 刷新游戏内玩家钻石
	/// </summary>
	private void RefreshGameDiamondText(long PlayerDiamond)
	{
		if (this.GameDiamondText == null)
		{
			return;
		}
		this.GameDiamondText.text = GameCommon.MoneyConvertUnitToText(PlayerDiamond);
	}

	/// <summary>
	/// 刷新游戏内玩家统计
	/// </summary>
	public void RefreshGameStatisticsText(long Statistics)
	{
		if (this.StatisticsText == null)
		{
			return;
		}
		// Revenue is shown as a rate, e.g. the converted value followed by " /h".
		this.StatisticsText.text = string.Format("{0} /h", GameCommon.MoneyConvertUnitToText(Statistics));
	}

	/// <summary>
	/// 刷新游戏内玩家勋章
	/// </summary>
	public void RefreshGameMedalText(long MedalCount)
	{
		if (this.MedalText == null)
		{
			return;
		}
		this.MedalText.text = GameCommon.MoneyConvertUnitToText(MedalCount);
	}

	/// <summary>
	/// 开始播放货币特效
	/// </summary>
	public void PlayCurrencyEffect(int MinNum,int MaxNum,CurrencyType Type,long Value,Transform StartTransform = null)
	{
		// Runs the coroutine through GameMain.SC, so the caller returns at once and the reward is
		// applied later.
		GameMain.SC(PlayMoneyEffect(MinNum,MaxNum,StartTransform, Type, Value));
	}
	//播放货币特效
	private System.Collections.IEnumerator PlayMoneyEffect(int MinNum,int MaxNum,Transform StartTransform,CurrencyType Type, long Value)
	{

		string strPrefab = "Money";
		// Coins fly to the coin text unless the type is Diamond; any other type is treated as
		// coins.
		Transform EndTransform = this.GameMoneyText.transform;
		if (Type == CurrencyType.Diamond)
		{
			strPrefab = "Diamond";
			EndTransform = this.GameDiamondText.transform;
		}
		AssetBundle bundle = AssetBundleManager.GetAssetBundle(GameDefine.UIAssetBundle);
		// The integer overload of Random.Range excludes the maximum, so (10, 20) spawns between 10
		// and 19 pieces.
		int num = UnityEngine.Random.Range(MinNum, MaxNum);
		List<GameObject> MoneyObjectList = new List<GameObject>() { };
		// The pieces are parented two levels above the panel, so they are not children of the
		// information panel itself.
		Transform MoneyEffectParent = this.RootMainUI.transform.parent.parent;
		Vector3 ScreenPosition = Vector3.zero;
		// With no start transform, the pieces start at local zero of that parent.
		if (StartTransform != null)
		{
			ScreenPosition = GameFunction.WorldToLocalPointInRectangle(StartTransform,this.UICamera,UICanvas, UICamera);
		}
		Vector3 EndPosition = GameFunction.WorldToLocalPointInRectangle(EndTransform, this.UICamera, UICanvas, UICamera);
		for (int i = 0; i < num; i++)
		{
			GameObject MoneyEffectObject = GameMain.instantiate(bundle.LoadAsset<UnityEngine.Object>(strPrefab)) as GameObject;
			MoneyEffectObject.transform.SetParent(MoneyEffectParent, false);
			MoneyEffectObject.transform.localPosition = ScreenPosition;
			//效果动画
			MoneyEffectObject.transform.DOLocalMove(UnityEngine.Random.insideUnitSphere.normalized * 600, 1, false);
			MoneyEffectObject.transform.DOScale(Vector3.zero, 3).SetDelay(0.5f);
			if (Type == CurrencyType.Diamond)
			{
				MoneyEffectObject.transform.localRotation = UnityEngine.Quaternion.Euler(0, 0, UnityEngine.Random.Range(0, 360));
				MoneyEffectObject.transform.DOLocalRotate(new Vector3(0, 0, 360), 3, RotateMode.WorldAxisAdd);
			}
			else
			{
				MoneyEffectObject.transform.localRotation = UnityEngine.Random.rotationUniform;
				MoneyEffectObject.transform.DOLocalRotate(new Vector3(360, 0, 360), 3, RotateMode.WorldAxisAdd);
			}
			// After the same 0.5s delay, the piece flies to the currency text over 0.5 to 1.5s and
			// hides itself when it arrives.
			MoneyEffectObject.transform.DOLocalMove(EndPosition, UnityEngine.Random.Range(0.5f, 1.5f), false).SetDelay(0.5f).OnComplete(delegate
			{
				MoneyEffectObject.SetActive(false);
			});
			MoneyObjectList.Add(MoneyEffectObject);
		}
		//特效数值改变
		yield return new WaitForSeconds(2);
		CLocalPlayerData LocalPlayer = CPlayerController.GetInstance().PlayerData;
		if (Type == CurrencyType.Diamond)
		{
			// The diamond path narrows the value to int before adding it.
			LocalPlayer.ChangePlayerDiamond((int)Value);
		}
		else
		{
			LocalPlayer.ChangePlayerCoin(Value);
		}
		// The 3s wait outlasts the 0.5s delay plus 3s of shrinking, so pieces are destroyed only
		// after their tweens finish.
		yield return new WaitForSeconds(3);
		foreach (GameObject Object in MoneyObjectList)
		{
			UnityEngine.Object.Destroy(Object);
		}
	}

	/// <summary>
	/// 开始播放勋章特效
	/// </summary>
	public void PlayCurrentMedalEffect(uint Value)
	{
		GameMain.SC(PlayMedalEffect(Value));
	}
	//播放勋章特效
	private System.Collections.IEnumerator PlayMedalEffect(uint Value)
	{
		// The medal fly-in waits first for 0.5s, then until the condition below holds.
		yield return new WaitForSeconds(0.5f);
		//判断是否获得提示的界面
		yield return new WaitUntil(delegate (){
			
			//UI
			PointerEventData eventData = new PointerEventData(EventSystem.current);
			eventData.position = new Vector2(Screen.width / 2, Screen.height / 2);
			List<RaycastResult> results = new List<RaycastResult>();
			EventSystem.current.RaycastAll(eventData, results);
			// If the screen-centre raycast hits more than one UI element, something is covering
			// the main screen, so the medal keeps waiting.
			if (results.Count > 1)
			{
				return false;
			}
			//主界面
			CBaseUI MainUI = CGameUIManager.GetInstance().GetGameUIObject(GameUIEnum.MainUI);
			return MainUI.IsActiveState();
		});
		// The target position is captured before the 1s pause, so the medal heads to where the
		// medal text was at that moment.
		Vector3 TargetPosition = GameFunction.WorldToLocalPointInRectangle(this.MedalText.transform, this.UICamera, UICanvas, UICamera);
		GameObject CurMedalObject = base.InstantiateUI("Medal", "PromptUI");
		yield return new WaitForSeconds(1);
		float CurDelayTime = UnityEngine.Random.Range(0.5f, 1.5f);
		CurMedalObject.transform.DOLocalMove(TargetPosition, CurDelayTime, false);
		CurMedalObject.transform.DOScale(Vector3.zero, CurDelayTime);
		CurMedalObject.transform.DOLocalRotate(new Vector3(0, 0, 800), CurDelayTime, RotateMode.WorldAxisAdd);
		// Waiting exactly the tween duration means the medal count and revenue update only once
		// the medal reaches its text.
		yield return new WaitForSeconds(CurDelayTime);
		CPlayerController.GetInstance().PlayerData.AddMedalCount(Value);
		// Revenue is recalculated after the medal is added, so the hourly figure reflects the new
		// medal count.
		CGameMapManager.GetInstance().CalculationGameRevenue();
		UnityEngine.Object.Destroy(CurMedalObject);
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
	
	private void OnMedalClickEvent(GameEventTriggerType eventtype, object message, PointerEventData eventData)
	{
		// Only a completed click opens the medal screen; other pointer events from the listener
		// are ignored.
		if (eventtype != GameEventTriggerType.PointerClick)
		{
			return;
		}
		AudioManager.Instance.PlaySound(1000, false);
		CGameUIManager.GetInstance().GetGameUIObject(GameUIEnum.MedalUI).ShowUI();
	}
}
