/*
 * Builds the card collection popup. InitUI finds the panel and wires the close and shop buttons.
 * Each ShowUI(true) fills the scroll grid through InitCardUIInfo, slides the panel in and scrolls
 * it to the top. Each card tile gets a click listener carrying its card ID, which leads through
 * onClickCardInfo to ShowCardInfo. ShowCardInfo creates a separate detail popup under the PromptUI
 * canvas node on demand and reuses it until its own close handler destroys it. Closing slides the
 * panel back to the Y recorded in InitUI and then asks CGameUIManager to destroy the UI.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;
using XLua;

[Hotfix(HotfixFlag.Stateless)]  
public class CCardUI : CBaseUI
{
    /// <summary>
    /// Resting Y of the BG panel, read in InitUI. ShowUI animates to Y 0, and CloseUI animates back
    /// to this value before the UI is destroyed.
    /// </summary>
    private float CardViewY = 0;
    
    private ScrollRect CurCardScrollRect;
    
    private Transform CardTransform;
    /// <summary>
    /// Detail popup instance. It is null until ShowCardInfo first creates it, and it compares equal
    /// to null again after onCloseCardInfoUI destroys it.
    /// </summary>
    private GameObject CardInfoUI;
    public CCardUI() : base(GameUIEnum.CardUI)
    { 
    }

    protected override void InitUI()
    {
        base.InitUI();
        RootMainUI = InstantiateUI("StaffCardPop");

        CardTransform = RootMainUI.transform.Find("BG");
        CardViewY = CardTransform.localPosition.y;
        CurCardScrollRect = CardTransform.Find("CardGridLayout").GetComponent<ScrollRect>();
        XPointEvent.AutoAddListener(CardTransform.Find("Button_Close").gameObject, OnCloseUI);
        // The badge under Button_GetCard is shown only when CShopUI.RefreshFreeBoxReceiveTips
        // returns true. It is read once when the UI is built, not on each ShowUI.
        bool BoxState =CShopUI.RefreshFreeBoxReceiveTips();
        CardTransform.Find("Button_GetCard/Image_tanhao").gameObject.SetActive(BoxState);
        XPointEvent.AutoAddListener(CardTransform.Find("Button_GetCard").gameObject, ShowCardShopUI);
    }

    /// <summary>
    /// Creates one tile from the CardInfo prefab for each entry in the card config dictionary and
    /// places it in the Common, Rare or Legend grid by quality. Returns without building anything
    /// if the UI asset bundle isn't loaded.
    /// </summary>
    public void InitCardUIInfo()
    {
        AssetBundle UIAssetBundle = AssetBundleManager.GetAssetBundle(GameDefine.UIAssetBundle);
        if (UIAssetBundle == null)
        {
            return;
        }
        CLocalPlayerData CurPlayData = CPlayerController.GetInstance().PlayerData;
        GameObject cardGo ;
        UnityEngine.Object CardInfoPrefab = UIAssetBundle.LoadAsset("CardInfo");
        // 定义遍历的Item；
        var cardDataDic = CGameDataMgr.Instance.CardDataMgr.GetCardDataDic();
        byte Lev = 0;
        short Num = 0;
        
        RoleCardData CurCardData = null;
        foreach (var item in cardDataDic)
        {
            
            cardGo = GameMain.instantiate(CardInfoPrefab) as GameObject;
            CurCardData = CurPlayData.GetRoleCardData(item.Key);
                
            // No RoleCardData means the player doesn't own this card, so the tile shows level 1
            // with count 0, turns the lock images on and hides the level text.
            if (CurCardData == null)
            {
                Lev = 1;
                 Num = 0;
                cardGo.transform.Find("Image_Lockbg").gameObject.SetActive(true);
                cardGo.transform.Find("Image/Image_lock").gameObject.SetActive(true);
                cardGo.transform.Find("Image/Text_Lev").gameObject.SetActive(false);
            }
            else
            {
                Lev = CurCardData.nCardLv;
                Num = CurCardData.nCardNum;
            }
            cardGo.transform.Find("Image_IconBG/Image_Icon").GetComponent<Image>().sprite = UIAssetBundle.LoadAsset<Sprite>(item.Value.Icon);

            // 更新进度条
            float CurProgress = (Num) / (float)CGameDataMgr.Instance.CardDataMgr.GetCardUpLvNeedNum(Lev) * cardGo.transform.Find("Image_Count_Bg").GetComponent<RectTransform>().rect.width;
            // The fill width computed above is count divided by the upgrade requirement for the
            // current level, times the background width. The float cast keeps integer division
            // from zeroing the ratio: with 5 of 10 cards and a 200-wide background the fill
            // becomes 100. Only the width of sizeDelta changes; the height is kept.
            Vector2 v2size = cardGo.transform.Find("Image_Count_Bg/Image").GetComponent<RectTransform>().sizeDelta;
            cardGo.transform.Find("Image_Count_Bg/Image").GetComponent<RectTransform>().sizeDelta = new Vector2(CurProgress, v2size.y);
            
            // 更新百分数
            cardGo.transform.Find("Image_Count_Bg/Text_Count").GetComponent<Text>().text = Num.ToString() + "/" + CGameDataMgr.Instance.CardDataMgr.GetCardUpLvNeedNum(Lev).ToString();
            // 等级

            cardGo.transform.Find("Image/Text_Lev").GetComponent<Text>().text = Lev.ToString();
            // 职业名称
            cardGo.transform.Find("Image_NameBg/Text").GetComponent<Text>().text = item.Value.Name;

            // Quality in the config is 1-based while the enum is 0-based, so Quality 1 maps to
            // Common and 2 to Rare. Every other value falls into the Epic/Legend branch.
            CardQulity_Enum quality = (CardQulity_Enum)(item.Value.Quality-1);
            string bgname = null;
            if (quality == CardQulity_Enum.CardQulity_Common)
            {
                bgname = "Cardbg_Com";
                // Passing false for worldPositionStays makes the tile take the grid's local space
                // instead of keeping its world placement.
                cardGo.transform.SetParent(CardTransform.Find("CardGridLayout/Viewport/Content/CardType_Common/CardGridContent"),false);
            }

            else if (quality == CardQulity_Enum.CardQulity_Rare)
            {
                bgname = "Cardbg_Blue";
                cardGo.transform.SetParent(CardTransform.Find("CardGridLayout/Viewport/Content/CardType_Rare/CardGridContent"),false);
            }
            else
            {
                bgname = "Cardbg_Epic";
                cardGo.transform.SetParent(CardTransform.Find("CardGridLayout/Viewport/Content/CardType_Legend/CardGridContent"),false);
            }
            

            cardGo.transform.Find("Image_IconBG").GetComponent<Image>().sprite = UIAssetBundle.LoadAsset<Sprite>(bgname);
               
                // The card ID travels as the listener message. onClickCardInfo unboxes it as byte,
                // so the boxed value must be a byte at runtime or the cast throws.
                XPointEvent.AutoAddListener(cardGo.transform.Find("Image_IconBG").gameObject, onClickCardInfo, item.Value.ID);
            

          
           
        }
       
    }

    /// <summary>
    /// On every open the grid content is rebuilt through InitCardUIInfo. UIAnimationState stays
    /// false during the 0.2 s slide to Y 0 and becomes true when the tween completes.
    /// </summary>
    public override void ShowUI(bool activeState = true)
    {
        base.ShowUI(activeState);
        if (activeState == true)
        {
            UIAnimationState = false;
            InitCardUIInfo();
            CardTransform.DOLocalMoveY(0, 0.2f).OnComplete(() =>
            {
                UIAnimationState = true;
            });
            // Last sibling draws on top of the other UI under the same parent.
            RootMainUI.transform.SetAsLastSibling();
            // The scroll reset is deferred through GameMain.WaitForCall rather than set directly.
            // A ScrollRect verticalNormalizedPosition of 1 is the top of the list.
            GameMain.WaitForCall(-1, () =>
            {
                CurCardScrollRect.verticalNormalizedPosition = 1;
            });
        }
    }

    /// <summary>
    /// The UI is destroyed through CGameUIManager only when the 0.3 s slide back to CardViewY
    /// completes.
    /// </summary>
    public override void CloseUI()
    {
        CardTransform.DOLocalMoveY(CardViewY, 0.3f).OnComplete(() =>
        {
            CGameUIManager.GetInstance().DestroyGameUIObject(GameUIEnum.CardUI);
          
        });
    }

    private void OnCloseUI(GameEventTriggerType eventtype, object message, PointerEventData eventData)
    {
        if (eventtype != GameEventTriggerType.PointerClick)
            return;

        AudioManager.Instance.PlaySound(1000);

        CloseUI();
    }

    /// <summary>
    /// Closes this panel with its slide-out animation, then opens the shop UI fetched from
    /// CGameUIManager.
    /// </summary>
    private void ShowCardShopUI(GameEventTriggerType eventtype, object message, PointerEventData eventData)
    {
        if (eventtype != GameEventTriggerType.PointerClick)
            return;

        AudioManager.Instance.PlaySound(1000);
        CloseUI();
        (CGameUIManager.GetInstance().GetGameUIObject(GameUIEnum.ShopUI) as CShopUI).ShowUI(true);
    }


    // 显示卡牌详情
    void onClickCardInfo(GameEventTriggerType eventtype, object message, PointerEventData eventData)
    {
        if (eventtype != GameEventTriggerType.PointerClick)
            return;

        AudioManager.Instance.PlaySound(1000);
        byte cardId = (byte)(message);
        ShowCardInfo(cardId);
    }
        

    /// <summary>
    /// Fills the detail popup for one card and returns true. It returns false without showing
    /// anything when the card has no config entry or the UI bundle isn't loaded. As in the grid, an
    /// unowned card is shown at level 1 with count 0.
    /// </summary>
    public bool ShowCardInfo(byte cardId)
    {
        
        RoleCardData tempRoleCard = CPlayerController.GetInstance().PlayerData.GetRoleCardData(cardId);

        byte Lev = 1;
        short Num = 0;
        if (tempRoleCard != null)
        {
            
            Lev = tempRoleCard.nCardLv;
             Num = tempRoleCard.nCardNum;
        }
        CCardData curCardData;
        CGameDataMgr.Instance.CardDataMgr.GetCardData(cardId, out curCardData);
        if (curCardData == null)
        {
       return false;
        }
     
        AssetBundle UIAssetBundle = AssetBundleManager.GetAssetBundle(GameDefine.UIAssetBundle);
        if (UIAssetBundle == null)
        {
            return false;
        }
        // Unity's overloaded equality treats a destroyed object as null. So after
        // onCloseCardInfoUI destroys the popup, the next call builds a new one and wires its close
        // listener again.
        if (CardInfoUI == null)
        {
            CardInfoUI = GameMain.instantiate(UIAssetBundle.LoadAsset("CardStatusPop")) as GameObject;
            
                CardInfoUI.transform.SetParent(CBaseUI.UICanvas.transform.Find("PromptUI"), false);
            
            // The listener sits on the popup root, so a click anywhere on the popup closes it.
            XPointEvent.AutoAddListener(CardInfoUI, onCloseCardInfoUI);
        }

        CardInfoUI.SetActive(true);
        CardInfoUI.transform.SetAsLastSibling();

       string Quality = null;
        // Same 1-based quality-to-background mapping as the grid: 1 is Common, 2 is Blue, anything
        // else is Epic.
        if (curCardData.Quality - 1 == 0)
        {
            Quality = "Cardbg_Com";
        }

        else if (curCardData.Quality - 1 == 1)
        {
            Quality ="Cardbg_Blue";
        }
        else
        {
            Quality ="Cardbg_Epic";
        }
        CardInfoUI.transform.Find("AttributeContent/CardInfo/Image_IconBG").GetComponent<Image>().sprite = UIAssetBundle.LoadAsset<Sprite>(Quality);
        CardInfoUI.transform.Find("AttributeContent/CardInfo/Image_IconBG/Image_Icon").GetComponent<Image>().sprite = UIAssetBundle.LoadAsset<Sprite>(curCardData.Icon);

        // 更新进度条
        float CurProgress = (Num) / (float)CGameDataMgr.Instance.CardDataMgr.GetCardUpLvNeedNum(Lev) * CardInfoUI.transform.Find("AttributeContent/CardInfo/Image_Count_Bg").GetComponent<RectTransform>().rect.width;
        Vector2 v2size = CardInfoUI.transform.Find("AttributeContent/CardInfo/Image_Count_Bg/Image").GetComponent<RectTransform>().sizeDelta;
        CardInfoUI.transform.Find("AttributeContent/CardInfo/Image_Count_Bg/Image").GetComponent<RectTransform>().sizeDelta = new Vector2(CurProgress, v2size.y);

        // 更新百分数
        CardInfoUI.transform.Find("AttributeContent/CardInfo/Image_Count_Bg/Text_Count").GetComponent<Text>().text = Num.ToString() + "/" + CGameDataMgr.Instance.CardDataMgr.GetCardUpLvNeedNum(Lev).ToString();
        // 等级
        CardInfoUI.transform.Find("AttributeContent/CardInfo/Image/Text_Lev").GetComponent<Text>().text = Lev.ToString();
        // 职业名称
        CardInfoUI.transform.Find("AttributeContent/CardInfo/Image_NameBg/Text").GetComponent<Text>().text = curCardData.Name;

      // Power comes from CFireRaidUI.ComputeCardFightPower using the card ID, not from the
      // level-scaled stats below.
      int CardTotalPower=  CFireRaidUI.ComputeCardFightPower(curCardData.ID, 0);
        CardInfoUI.transform.Find("AttributeContent/Top/Text_Power").GetComponent<Text>().text = CardTotalPower.ToString();
        // 属性
        Lev -= 1;
        // Lev was lowered by one just above, so each stat is its base value plus the per-level
        // increment times the upgrades beyond level 1. A level 3 card with Damage 100 and AddDam
        // 20 shows 100 + 20 * 2 = 140.
        Transform des = CardInfoUI.transform.Find("AttributeContent/Panel");
        // Crit rate is shown times 100 with a percent sign, so 0.05 + 0.01 * 2 shows as 7%. Crit
        // damage is the scaled multiplier times this damage, so 1.5 with 140 shows 210. Attack
        // speed is a fixed 1S text.
        int curDamage = curCardData.Damage + curCardData.AddDam * Lev;
        // 伤害
        des.Find("Attribute_Dam/Text_Num").GetComponent<Text>().text = curDamage.ToString();
        // 暴击率
        des.Find("Attribute_BaoJiLu/Text_Num").GetComponent<Text>().text = ((curCardData.CriticalRate + curCardData.AddCriticalRate * Lev) *100) + "%";
        // 攻速
        des.Find("Attribute_GongSu/Text_Num").GetComponent<Text>().text = "1S";
        // 暴击伤害
        des.Find("Attribute_BaoJiShanHai/Text_Num").GetComponent<Text>().text = ((curCardData.CriticalDamMul + curCardData.AddCriticalDamMul * Lev)*curDamage).ToString();
        // 力量
        des.Find("Attribute_LiLiang/Text_Num").GetComponent<Text>().text = (curCardData.Strength + curCardData.AddStrength * Lev).ToString();
        // 速度
        des.Find("Attribute_SuDu/Text_Num").GetComponent<Text>().text = (curCardData.Speed + curCardData.AddSpeed * Lev).ToString();

        // Description is a format string whose {0} receives the scaled skill value. With
        // AttributeValue 10, AttributeAddValue 5 and level 3, the text gets 20.
        string desInfo = string.Format(curCardData.Description, curCardData.AttributeValue + curCardData.AttributeAddValue * Lev);
        CardInfoUI.transform.Find("AttributeContent/SkillPanel/Panel/TextSkillInfo").GetComponent<Text>().text = desInfo;
        
        return true;
    }

        

    void onCloseCardInfoUI(GameEventTriggerType eventtype, object message, PointerEventData eventData)
        {
        if (eventtype != GameEventTriggerType.PointerClick)
            return;

        AudioManager.Instance.PlaySound(1000);
        // Unity object truthiness skips the destroy when the popup was never created or is already
        // destroyed.
        if (CardInfoUI)
        {
           GameObject.Destroy(CardInfoUI);
        }
        
       }



}
