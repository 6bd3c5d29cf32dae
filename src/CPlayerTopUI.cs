/*
 * Draws floating world-anchored markers over the game view: countdown rings, emoji and talk
 * bubbles above firemen, rising money and damage numbers, and obstacle timers. Each marker is
 * instantiated from an asset bundle and parented under one of two root containers, so a single
 * toggle can swap the normal markers for the raid markers. Per-player markers live in a list of
 * CPlayerIconInfo that Update ticks, re-projects onto the canvas and prunes each frame. Money and
 * damage numbers instead animate themselves with DOTween and destroy themselves when done.
 * Obstacle timers are kept by ID in a dictionary and removed when their fill tween completes.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using XLua;

[Hotfix(HotfixFlag.Stateless)]
public class CPlayerTopUI : CBaseUI
{
    /// <summary>
    /// Container for all non-raid markers, including the money particle effect; it is shown while
    /// the duplicate state is off.
    /// </summary>
    private GameObject PromptRootPoint;
    /// <summary>
    /// Container for damage numbers; it is shown only while the duplicate state is on, the opposite
    /// of PromptRootPoint.
    /// </summary>
    private GameObject PromptRaidRootPoint;
    /// <summary>
    /// Markers that follow a player. Update ticks each entry and removes and destroys it once
    /// IsOver reports true.
    /// </summary>
    private List<CPlayerIconInfo> PlayerIconList = new List<CPlayerIconInfo>();
    /// <summary>
    /// Obstacle ID to its timer object. An entry is added on the first AddObstacleUI for an ID and
    /// removed by that timer's fill-tween completion.
    /// </summary>
    private Dictionary<int, GameObject> ObstacleDictionary = new Dictionary<int, GameObject>();
    private ParticleSystem CurMoneyParticleSystem;

    /// <summary>
    /// Countdown state for one marker that follows a player. The countdown is shared by every type,
    /// the fill ring is used only by TimeType, and the pulse only by IconType; TalkType just counts
    /// down and hides.
    /// </summary>
    private class CPlayerIconInfo
    {
        public CPlayerIconInfo(float Time, PlayerIconType Type, CPlayerBase Player, GameObject IconObject)
        {
            CurType = Type;
            CurTime = Time;
            MaxTime = Time;
            CurPlayer = Player;
            CurIconObject = IconObject;

            if (CurType == PlayerIconType.TimeType)
            {
                CurIconImage = IconObject.transform.Find("TimeIndicator_fill").GetComponent<Image>();
                CurIconImage.fillAmount = 0f;
            }
            else if (CurType == PlayerIconType.IconType)
            {
                CurScaleTime = 0f;
                MaxScaleTime = 0.2f;
                EndScaleValue = Vector3.one * 0.5f;
            }
        }
        /// <summary>
        /// Advances the marker by Time seconds. For example, with MaxTime 5, after 2 seconds
        /// CurTime is 3 and the ring fill is (5-3)/5 = 0.4. Passing float.MaxValue clamps CurTime
        /// straight to 0, which hides the object and ends the marker at once.
        /// </summary>
        public void UpdateTime(float Time)
        {
            CurTime = Mathf.Clamp(CurTime - Time, 0, MaxTime);
            if (CurTime <= 0f)
            {
                CurTime = 0;
                CurIconObject.SetActive(false);
            }
            if (CurType == PlayerIconType.TimeType)
            {
                if (CurIconImage != null)
                {
                    CurIconImage.fillAmount = Mathf.Clamp(MaxTime - CurTime, 0f, MaxTime) / MaxTime;
                }
            }
            else if (CurType == PlayerIconType.IconType)
            {
                // The scale pulses between 0.5 and 1, flipping target every 0.2 seconds. The lerp
                // factor reaches 1 at the end of each half-cycle, so the scale lands exactly on
                // the target before it flips.
                CurScaleTime = Mathf.Clamp(CurScaleTime + Time, 0f, MaxScaleTime);
                CurIconObject.transform.localScale = Vector3.Lerp(CurIconObject.transform.localScale, EndScaleValue, CurScaleTime / MaxScaleTime);
                if (CurScaleTime == MaxScaleTime)
                {
                    if (EndScaleValue == Vector3.one * 0.5f)
                    {
                        EndScaleValue = Vector3.one;
                    }
                    else
                    {
                        EndScaleValue = Vector3.one * 0.5f;
                    }
                    CurScaleTime = 0f;
                }
            }
        }

        /// <summary>
        /// This compares against exactly 0, which works because UpdateTime clamps CurTime to 0 and
        /// also sets it to 0 explicitly.
        /// </summary>
        public bool IsOver()
        {
            return CurTime == 0f;
        }
        private float CurTime;
        private float MaxTime;

        private float CurScaleTime;
        private float MaxScaleTime;
        private Vector3 EndScaleValue;

        private Image CurIconImage;
        private PlayerIconType CurType;

        public CPlayerBase CurPlayer;
        public GameObject CurIconObject;
    };


    public CPlayerTopUI() : base(GameUIEnum.PlayerTopUI) { }
    protected override void InitUI()
    {
        base.InitUI();
        RootMainUI = InstantiateUI("PlayerTopUI", "UI");
        PromptRootPoint = new GameObject("PromptRootPoint");
        PromptRaidRootPoint = new GameObject("PromptRaidRootPoint");
        PromptRootPoint.transform.SetParent(RootMainUI.transform, false);
        PromptRaidRootPoint.transform.SetParent(RootMainUI.transform, false);
        // The repeating timer calls TalkTimeCallBack every TalkTimeInterval to spawn a speech
        // bubble.
        CTimerCirculateCall CTimer = new CTimerCirculateCall(GameConstant.GetInstance.TalkTimeInterval, this.TalkTimeCallBack);
        CTimerManager.Instance.RegisterTimer(CTimer);
        var particleObject = GameMain.instantiate(AssetBundleManager.GetAssetBundle(GameDefine.BuildingAssetBundle).LoadAsset("EffectGetMoneysmall")) as GameObject;
        particleObject.transform.SetParent(PromptRootPoint.transform, false);

        // There is one shared money particle system; AddMoneyIconUI moves it to each payout
        // position and replays it.
        CurMoneyParticleSystem = particleObject.GetComponent<ParticleSystem>();
        CurMoneyParticleSystem.Stop();

        CPlayerController MainController = CPlayerController.GetInstance();
        // The controller invokes this callback when the duplicate state changes, so exactly one of
        // the two roots stays visible.
        MainController.DuplicateStateAction = new UnityEngine.Events.UnityAction<bool>(RefreshPromptUIActive);
        MainController.RefreshObstacleTimeUI();
    }

    private void RefreshPromptUIActive(bool Active)
    {
        if (PromptRootPoint)
        {
            // 防止物体隐藏时，像素特效会报错
            PromptRootPoint.SetActive(!Active);
        }
        if (PromptRaidRootPoint)
        {
            PromptRaidRootPoint.SetActive(Active);
        }
    }

    /// <summary>
    /// Any existing markers for this player are ended first, so the player shows only the new ring.
    /// The ring's position is set right away so it does not appear at the origin for a frame.
    /// </summary>
    public void AddPlayerTimeIconUI(float Time, CPlayerBase Player)
    {
        RemovePlayerTimeIconUI(Player);
        var IconObject = GameMain.instantiate(AssetBundleManager.GetAssetBundle(GameDefine.UIAssetBundle).LoadAsset("TimeIndicator")) as GameObject;
        IconObject.transform.SetParent(PromptRootPoint.transform, false);
        PlayerIconList.Add(new CPlayerIconInfo(Time, PlayerIconType.TimeType, Player, IconObject));
        RefreshPlayerUIPosition(Player.GetPlayerPosition(), IconObject.transform);
    }

    public void RemovePlayerTimeIconUI(CPlayerBase Player)
    {
        // This matches markers of every type for the player, including emoji and talk bubbles.
        // Each match is ended through UpdateTime, and Update destroys it on the next tick.
        var InfoList = PlayerIconList.FindAll(Value => Value.CurPlayer == Player);
        foreach (var IconInfo in InfoList)
        {
            IconInfo.UpdateTime(float.MaxValue);
        }
    }

    public void AddPlayerEmoji(float Time)
    {
        List<CPlayerBase> CurList;
        if (!CPlayerManager.GetInstance().GetPlayer(RoleType_Enum.FiremanType, out CurList))
            return;
        // 排除非忙碌非正常状态和 已经在播放的小人
        CurList.RemoveAll(Value => PlayerIconList.Find(IconValue => IconValue.CurPlayer == Value) != null ||
                                   (Value.PlayerAction != PlayerActionState.Busy &&
                                    Value.PlayerAction != PlayerActionState.Casual));
        if (CurList.Count == 0)
            return;

        CPlayerBase CurPlayer = CurList[Random.Range(0, CurList.Count)];
        // The emoji category follows the chosen player's state: 1 for Busy, 0 for Casual. If the
        // constants have no emoji of that category, nothing is spawned.
        int Type = 0;
        if (CurPlayer.PlayerAction == PlayerActionState.Busy)
        {
            Type = 1;     // if 小人是工作状态
        }

        var CurEmojiType = GameConstant.GetInstance.EmojiDataList.FindAll(
            (GameConstant.EmojiDataData Value) => { return Value.Type == Type; });
        if (CurEmojiType.Count == 0)
            return;

        AssetBundle EmojiBundle = AssetBundleManager.GetAssetBundle(GameDefine.UIAssetBundle);
        var EmojiInfo = GameMain.instantiate(EmojiBundle.LoadAsset("Emoji_head")) as GameObject;
        EmojiInfo.transform.SetParent(PromptRootPoint.transform, false);
        EmojiInfo.transform.Find("BG/Happy").GetComponent<Image>().sprite = 
               EmojiBundle.LoadAsset<Sprite>(CurEmojiType[Random.Range(0, CurEmojiType.Count)].IconName);
        PlayerIconList.Add(new CPlayerIconInfo(Time, PlayerIconType.IconType, CurPlayer, EmojiInfo));
        RefreshPlayerUIPosition(CurPlayer.GetPlayerPosition(), EmojiInfo.transform);
    }

    public void AddMoneyIconUI(long Money, Vector3 Position)
    {
        AddMoneyInfoUI(Money, Position, "Attribute_money");
        CurMoneyParticleSystem.transform.position = Position;
        CurMoneyParticleSystem.Play();
    }

    /// <summary>
    /// The text reads "+ " followed by the amount after unit conversion. The child "MoneyIcon"
    /// rises 100 local units over one second, then the whole object is destroyed. With RefreshState
    /// set, the root is re-projected on every tween frame, so the number stays pinned to its world
    /// position while the camera moves.
    /// </summary>
    public void AddMoneyInfoUI(long Money, Vector3 Position ,string PrefabName, bool RefreshState = false)
    {
        AssetBundle AnimationBundle = AssetBundleManager.GetAssetBundle(GameDefine.UIAssetBundle);
        var MoneyIconObject = GameMain.instantiate(AnimationBundle.LoadAsset(PrefabName)) as GameObject;
        MoneyIconObject.transform.SetParent(PromptRootPoint.transform, false);
        var IconTransform = MoneyIconObject.transform.Find("MoneyIcon");
        IconTransform.Find("Text").GetComponent<Text>().text = string.Format("+ {0}", GameCommon.MoneyConvertUnitToText(Money));
        RefreshPlayerUIPosition(Position, MoneyIconObject.transform);

        float EndValue = IconTransform.GetComponent<RectTransform>().localPosition.y + 100f;
        if (RefreshState)
        {
            IconTransform.DOLocalMoveY(EndValue, 1).OnUpdate(() =>
            {
                RefreshPlayerUIPosition(Position, MoneyIconObject.transform);
            })
             .OnComplete(() => UnityEngine.Object.Destroy(MoneyIconObject));
        }
        else
        {
            IconTransform.DOLocalMoveY(EndValue, 1).OnComplete(() => UnityEngine.Object.Destroy(MoneyIconObject));
        }
    }

    /// <summary>
    /// Damage numbers go under the raid root. A critical hit shows the crit image and turns the
    /// text red, and the object rises 100 units over one second before it is destroyed.
    /// </summary>
    public void AddDamageUI(long Damage, Vector3 Position ,bool Critical = false)
    {
        AssetBundle AnimationBundle = AssetBundleManager.GetAssetBundle(GameDefine.UIAssetBundle);
        var DamageObject = GameMain.instantiate(AnimationBundle.LoadAsset("Damge")) as GameObject;
        DamageObject.transform.SetParent(PromptRaidRootPoint.transform, false);
        DamageObject.transform.Find("Panel/ImageIsCrit").gameObject.SetActive(Critical);
        Text CurDamageText = DamageObject.transform.Find("Panel/Text_Damge").GetComponent<Text>();
        if (Critical)
        {
            CurDamageText.color = Color.red;
        }
        CurDamageText.text = GameCommon.MoneyConvertUnitToText(Damage);
        RefreshPlayerUIPosition(Position, DamageObject.transform);
        
        DamageObject.transform.DOLocalMoveY(DamageObject.transform.localPosition.y + 100f, 1).OnComplete(()=>UnityEngine.Object.Destroy(DamageObject));
    }

    public void AddObstacleUI(int ID, float Time)
    {
        Image CurIconImage = null;
        GameObject ObstacleObject = null;
        // On first sight of an ID, the object's name is set to NeedTime*60 and is read back below
        // as the full duration. Later calls reuse the same object and its stored duration.
        if (!ObstacleDictionary.ContainsKey(ID))
        {
            AssetBundle AnimationBundle = AssetBundleManager.GetAssetBundle (GameDefine.UIAssetBundle);
            ObstacleObject = GameMain.instantiate (AnimationBundle.LoadAsset ("TimeIndicator")) as GameObject;
            ObstacleObject.transform.SetParent (PromptRootPoint.transform, false);
            ObstacleDictionary.Add (ID, ObstacleObject);

            CurIconImage = ObstacleObject.transform.Find ("TimeIndicator_fill").GetComponent<Image> ();
            CurIconImage.fillAmount = 1f;
            CObstacleData CurObstacleData;
            if (CGameDataMgr.Instance.ObstacleDataMgr.GetObstacleData (ID, out CurObstacleData))
            {
                ObstacleObject.name = (CurObstacleData.NeedTime * 60).ToString ();
            }
        }
        else
        {
            ObstacleObject = ObstacleDictionary[ID];
            CurIconImage = ObstacleObject.transform.Find ("TimeIndicator_fill").GetComponent<Image> ();
        }
        float MaxTime = 1;
        int ObstacleID = ID;
        // Killing without completing stops the previous fill tween without running its OnComplete,
        // so restarting a timer does not delete the object.
        CurIconImage.DOKill(false);
        float.TryParse(ObstacleObject.name, out MaxTime);
        // The ring starts at the fraction of time still left. For example, a name of "120" and
        // Time 90 gives 0.75, which then drains to 0 over 90 seconds.
        CurIconImage.fillAmount = Time / MaxTime;
        CurIconImage.DOFillAmount(0, Time).OnComplete(() =>
        {
            ObstacleDictionary.Remove(ObstacleID);
            UnityEngine.Object.Destroy(ObstacleObject);
        });
    }

    public override void ShowUI(bool activeState = true)
    {
        base.ShowUI(activeState);
        // Being the first sibling makes this layer render beneath the other UI under the same
        // parent.
        RootMainUI.transform.SetAsFirstSibling();
    }

    private void RefreshPlayerUIPosition(Vector3 Position, Transform IconTransform)
    {
        Camera MainCamera = CPlayerController.GetInstance().GetMainCamera();
        IconTransform.localPosition = GameFunction.WorldToLocalPointInRectangle(Position, MainCamera, UICanvas, UICamera);
        // The marker is scaled to the camera zoom as canvas height divided by (orthographic size *
        // 2 * 100). For example, height 1080 with orthographic size 5.4 gives a scale of 1, and
        // zooming out to 10.8 halves it.
        IconTransform.localScale = Vector3.one * (UICanvas.GetComponent<RectTransform>().rect.height / (MainCamera.orthographicSize * 2 * 100));
    }
    public override void Update(float timedelta)
    {
        base.Update(timedelta);

        // Each marker is ticked and then re-projected onto its player. Finished entries are
        // removed only after the loop, because removing inside the foreach would invalidate the
        // enumerator.
        foreach (var IconInfo in PlayerIconList)
        {
            IconInfo.UpdateTime(timedelta);
            RefreshPlayerUIPosition(IconInfo.CurPlayer.GetPlayerPosition(), IconInfo.CurIconObject.transform);
        }

        PlayerIconList.RemoveAll(Value =>
        {
            if (Value.IsOver())
            {
                UnityEngine.Object.Destroy(Value.CurIconObject);
                return true;
            }
            return false;
        });

        // Obstacle timers follow their map obstacle only while the map manager can still find it;
        // otherwise they keep their last position.
        foreach (var IconInfo in ObstacleDictionary)
        {
            GameObject Obstacle;
            if (CGameMapManager.GetInstance ().GetObstacle (IconInfo.Key, out Obstacle))
            {
                RefreshPlayerUIPosition (Obstacle.transform.position, IconInfo.Value.transform);
            }
        }
    }
    public override void DestroyUI()
    {
        base.DestroyUI();
    }

    public void TalkTimeCallBack(params object[] args)
    {
        AssetBundle EmojiBundle = AssetBundleManager.GetAssetBundle(GameDefine.UIAssetBundle);
        List<CPlayerBase> CurList;
        if (!CPlayerManager.GetInstance().GetPlayer(RoleType_Enum.FiremanType, out CurList))
            return;
        CurList = CurList.FindAll(Value => Value.IsPlayerActiveState());
        if (CurList.Count == 0)
            return;
        TipsData CurTipData = null;
        CPlayerBase CurPlayer = CurList[Random.Range(0, CurList.Count)];
        var TipsDataMgr = CGameDataMgr.Instance.TipsDataMgr;
        var TalkInfo = GameMain.instantiate(EmojiBundle.LoadAsset("Talk_head")) as GameObject;
        TalkInfo.transform.SetParent(PromptRootPoint.transform, false);
        // Random.Range on ints excludes its upper bound, so the +1 makes TalkMaxID a possible
        // pick. When no tip is found, a fixed fallback line is shown instead.
        CurTipData = TipsDataMgr.GetTipsData((uint)Random.Range(GameConstant.GetInstance.TalkMinID, GameConstant.GetInstance.TalkMaxID + 1));
        TalkInfo.transform.Find("Text").GetComponent<Text>().text =
            CurTipData == null ? "我要变得强大!" : CurTipData.TipsText;
        // The talk bubble is not positioned here; the next Update places it over the player.
        PlayerIconList.Add(new CPlayerIconInfo(GameConstant.GetInstance.TalkShowTime,
            PlayerIconType.TalkType, CurPlayer, TalkInfo));
    }
}
