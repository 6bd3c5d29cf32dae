/*
 * Drives a step-by-step tutorial overlay: a mask image with a circle or rectangle cut-out, a
 * finger pointer, a dialog box and a prompt box, all taken from the instantiated "Guide" prefab in
 * InitUI. InitGuideID picks the step sequence, and ShowUI(true) then starts GuideLogicEnumerator
 * as a coroutine. For each step the coroutine picks a shape, finds a target (a UI element, a scene
 * object, a building or the dialog box), places the highlight and waits on delays and clicks
 * before moving on. Update keeps the finger on the active shape component's Center. When the last
 * step ends, the guide UI is destroyed and the ID is recorded as complete, and guide 1000 also
 * triggers extra saving.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 引导界面
/// </summary>
[XLua.Hotfix(XLua.HotfixFlag.Stateless)]
public class CGuideUI : CBaseUI
{
    /// <summary>
    /// 默认的遮罩颜色
    /// </summary>
    private Color DefaultColor;


    /// <summary>
    /// 圆形引导组件
    /// </summary>
    private CircleGuide CurCircleGuide;

    /// <summary>
    /// 矩形引导组件
    /// </summary>
    private RectGuide CurRectGuide;

    /// <summary>
    /// 当前引导组件
    /// </summary>
    private GuideBase CurGuide;

    /// <summary>
    /// 矩形材质
    /// </summary>
    private Material RectMaterial;

    /// <summary>
    /// 圆形材质
    /// </summary>
    private Material CircleMaterial;

    /// <summary>
    /// 当前的遮罩图片
    /// </summary>
    private Image CurMaskImage;

    /// <summary>
    /// 当前的手指
    /// </summary>
    private Transform CurFingerTransform;

    /// <summary>
    ///  对话文本
    /// </summary>
    private Text DialogText;

    /// <summary>
    /// 提示文本
    /// </summary>
    private Text PromptText;

    /// <summary>
    /// 当前引导 ID
    /// </summary>
    private int CurGuideID = 1000;
    /// <summary>
    /// Registers this UI with the base class under GameUIEnum.GuideUI.
    /// </summary>
    public CGuideUI() : base(GameUIEnum.GuideUI)
    {
    }

    protected override void InitUI()
    {
        base.InitUI();
        // Each lookup below assumes the child path exists on the prefab; if one is missing, Find
        // returns null and the chained GetComponent call throws.
        RootMainUI = InstantiateUI("Guide");
        CurMaskImage = RootMainUI.GetComponent<Image>();
        CurRectGuide = RootMainUI.GetComponent<RectGuide>();
        CurCircleGuide = RootMainUI.GetComponent<CircleGuide>();
        DialogText = RootMainUI.transform.Find("TextDialog/Text").GetComponent<Text>();
        PromptText = RootMainUI.transform.Find("PromptDialog/Text").GetComponent<Text>();
        CurFingerTransform = RootMainUI.transform.Find("Finger");
        AssetBundle CurAssetBundle = AssetBundleManager.GetAssetBundle(GameDefine.UIAssetBundle);
        RectMaterial = CurAssetBundle.LoadAsset<Material>("UI_RectGuide");
        CircleMaterial = CurAssetBundle.LoadAsset<Material>("UI_CircleGuide");
        // Both shape components start disabled, and the coroutine enables exactly one of them for
        // each step according to Shape.
        CurRectGuide.enabled = CurCircleGuide.enabled = false;
        // The prefab's mask color is kept so that a non-transparent step can restore it after a
        // transparent step has set the alpha to zero.
        DefaultColor = CurMaskImage.color;
        // With no argument FingerIndex is -1, which matches no child index, so every finger
        // direction child is hidden.
        SetFingerDirectionActive();
        DialogText.text = string.Empty;
        PromptText.text = string.Empty;
    }

    /// <summary>
    /// 初始换引导作用
    /// </summary>
    /// <param name="GuideID"></param>
    public void InitGuideID(int GuideID)
    {
        // The coroutine reads this when it starts, to fetch the steps, and again at its end, to
        // mark completion, so it has to be set before ShowUI(true).
        CurGuideID = GuideID;
    }

    public override void ShowUI(bool activeState = true)
    {
        base.ShowUI(activeState);
        if (activeState)
        {
            // Every ShowUI(true) starts a new run of the sequence from its first step.
            GameMain.SC(GuideLogicEnumerator());
        }
    }

    public override void Update(float timedelta)
    {
        // Runs every frame while the finger is shown, so it follows the cut-out whenever the guide
        // component's Center changes.
        if (CurFingerTransform.gameObject.activeSelf &&  CurGuide != null)
        {
            CurFingerTransform.localPosition = CurGuide.Center;
        }
    }

    /// <summary>
    /// 设置手指的方向性
    /// </summary>
    private void SetFingerDirectionActive(int FingerIndex = -1)
    {
        if (CurFingerTransform == null)
        {
            return;
        }
        // Only the child at FingerIndex is shown. For example, index 2 with four children shows
        // child 2 only, and any index outside 0 to childCount-1 hides them all.
        int MaxChild = CurFingerTransform.childCount;
        for (int i = 0; i < MaxChild; i++)
        {
            CurFingerTransform.GetChild(i).gameObject.SetActive(i == FingerIndex);
        }
    }

    /// <summary>
    /// 引导逻辑 执行者
    /// </summary>
    private IEnumerator GuideLogicEnumerator()
    {
        List<CGuideData> GuideDataList = null;
        CGameDataMgr.Instance.GuideDataMgr.GetGuideData(CurGuideID,out GuideDataList);
        int CurGuideIndex = 0;
        int TotalGuideCount = GuideDataList.Count;
        CBaseUI CurGameUI = null;
        int CurUIEnum = -1;
        RectTransform CurTargetRectTransform = null;
        CGameUIManager GameUIMgr = CGameUIManager.GetInstance();
        // Each pass of the loop is one step; the index only advances after every wait in that step
        // has finished.
        while (CurGuideIndex < TotalGuideCount)
        {
            CGuideData CurGuideData = GuideDataList[CurGuideIndex];
            bool SceneClickGuide = false;
            #region 基本参数设置
            DialogText.text = string.Empty;
            // Shape 1 selects the circle and any other value selects the rectangle, and the mask
            // material is switched to match.
            if (CurGuideData.Shape == 1)
            {
                CurGuide = CurCircleGuide;
                CurMaskImage.material = CircleMaterial;
            }
            else 
            {
                CurGuide = CurRectGuide;
                CurMaskImage.material = RectMaterial;
            }
            // Removes the click handler that an earlier dialog step attached, so it does not stay
            // on the root for this step.
            XPointEvent CurXPointEvent = RootMainUI.GetComponent<XPointEvent>();
            if (CurXPointEvent != null)
            {
                UnityEngine.Object.DestroyImmediate(CurXPointEvent);
            }

           
            CurGameUI = null;
            CurTargetRectTransform = null;
            CurGuide.RaycastEnable = true;
            CurCircleGuide.enabled = CurGuideData.Shape == 1;
            CurRectGuide.enabled = CurGuideData.Shape != 1;
            CurMaskImage.color = CurGuideData.Transparent ? new Color(0, 0, 0, 0) : DefaultColor;
            // The step waits for the longer of its two animations; for example, MoveTime 0.5 and
            // ScaleTime 0.8 give a delay of 0.8 seconds.
            float DelayTime = Mathf.Max(CurGuideData.MoveTime, CurGuideData.ScaleTime);
            // The dialog box is shown only for UIEnum -3, and the prompt box only when PromptText
            // is not empty.
            DialogText.transform.parent.gameObject.SetActive(CurGuideData.UIEnum == -3);
            PromptText.text = CurGuideData.PromptText;
            PromptText.transform.parent.gameObject.SetActive(!string.IsNullOrEmpty(CurGuideData.PromptText));
            PromptText.transform.parent.localPosition = CurGuideData.PromptPosition;
            #endregion

            #region  当UIEnum 为正时 处理的操作
            CurUIEnum = CurGuideData.UIEnum;
            // A value above 100 keeps the UI enum in its last two digits, so 112 gives UI 12. The
            // target is then looked up under the canvas by UIPath instead of inside that UI.
            if (CurGuideData.UIEnum > 100)
            {//  处理新增内容 ： 【引导并不是界面的一部分 需要在画布下面新增引导的物体】
                CurUIEnum = CurGuideData.UIEnum % 100;
            }
            if (CurUIEnum >= 0)
            {
                if (GameUIMgr.IsGameUIObject((GameUIEnum)CurUIEnum))
                {
                    CurGameUI = GameUIMgr.GetGameUIObject((GameUIEnum)CurUIEnum);
                }
                // Re-queries the UI manager every frame, because the UI may only be created after
                // the step starts. The wait ends once the UI exists and its GameUIAnimationState
                // is true, and a fixed 0.6 second pause follows.
                yield return new WaitUntil(() =>
                {
                    if (CurGameUI == null && GameUIMgr.IsGameUIObject((GameUIEnum)CurUIEnum))
                    {
                        CurGameUI = GameUIMgr.GetGameUIObject((GameUIEnum)CurUIEnum);
                    }
                    return CurGameUI != null && CurGameUI.GameUIAnimationState;
                });
                yield return new WaitForSeconds(0.6f);
                if (CurGuideData.UIEnum > 100)
                {
                    Transform CurTransform = UICanvas.transform.Find(CurGuideData.UIPath);
                    if (CurTransform != null)
                    {
                        CurTargetRectTransform = CurTransform.GetComponent<RectTransform>();
                    }
                }
                else
                {
                    CurTargetRectTransform = CurGameUI.GetUIComponentRectTransform(CurGuideData.UIPath);
                }
              
                // For values 101 to 199 no cut-out is placed. The mask stops catching raycasts so
                // clicks pass through, and the step waits for CBaseUI.GuideUIClickState.
                // SceneClickGuide then skips the finger, the delay and the click wait in the
                // common section.
                if (CurGuideData.UIEnum > 100 && CurGuideData.UIEnum < 200)
                {
                    CurMaskImage.raycastTarget = false;
                    CBaseUI.GuideUIClickState = false;
                    yield return new WaitUntil(() => { return CBaseUI.GuideUIClickState; });
                    CurMaskImage.raycastTarget = true;
                    SceneClickGuide = true;
                }
                else
                {
                    // If UIPath found nothing, no highlight is moved, but the step still waits for
                    // its click below.
                    if (CurTargetRectTransform != null)
                    {
                        CurGuide.Guide(UICanvas, CurTargetRectTransform, (TranslateType)CurGuideData.MoveType, CurGuideData.MoveTime, CurGuideData.ShapeScale, CurGuideData.ScaleTime);
                    }
                }
            }
            #endregion

            #region 当UIEnum为 -1 -2 时处理的操作
            else if (CurUIEnum == -1 || CurUIEnum == -2)
            {
                GameObject CurGameObject = null;
                // -1 finds a scene object with GameObject.Find on UIPath. -2 parses UIPath as a
                // building ID, which is left at 0 when UIPath is not numeric.
                if (CurUIEnum == -1)
                {
                    CurGameObject = GameObject.Find(CurGuideData.UIPath);
                }
                else
                {
                    int BuildingID = 0;
                    CBuildingBase CurBuilding = null;
                    Int32.TryParse(CurGuideData.UIPath,out BuildingID);
                    if (CGameMapManager.GetInstance().GetBuilding(BuildingID, out CurBuilding))
                    {
                        CurGameObject = CurBuilding.GetBuildingObject();
                    }
                }
               
                // The highlight is anchored to MainUI's "GuideSceneImage" element, and the scene
                // object's BoxCollider is passed to Guide along with it.
                CurTargetRectTransform = GameUIMgr.GetGameUIObject(GameUIEnum.MainUI).GetUIComponentRectTransform("GuideSceneImage");
                if (CurGameObject != null)
                {
                    BoxCollider CurBoxCollider = CurGameObject.GetComponent<BoxCollider>();
                    // The camera is sent to the object's position, and the coroutine waits 0.5
                    // seconds before placing the highlight.
                    CPlayerController.GetInstance().RefreshCameraPosition(CurBoxCollider.transform.position, 0.3f, true);
                    yield return new WaitForSeconds(0.5f);
                    CurGuide.Guide(UICanvas, CurTargetRectTransform, (TranslateType)CurGuideData.MoveType, CurGuideData.MoveTime, CurGuideData.ShapeScale, CurGuideData.ScaleTime, CurBoxCollider);
                }
            }
            #endregion
            #region 当UIEnum为 -3 时处理的操作
            else if(CurUIEnum == -3)
            {
                DialogText.text = CurGuideData.UIPath;
                CurGuide.Guide(UICanvas, GetUIComponentRectTransform("TextDialog"), (TranslateType)CurGuideData.MoveType, CurGuideData.MoveTime, CurGuideData.ShapeScale, CurGuideData.ScaleTime);
                // A click on the guide root sets this step's DelayTime to 0, so the wait loop ends
                // at its next 0.1 second tick.
                XPointEvent.AutoAddListener(RootMainUI, (GameEventTriggerType eventtype, object message,UnityEngine.EventSystems.PointerEventData eventData) => {
                    if (eventtype == GameEventTriggerType.PointerClick)
                    {// 点击操作 加速移动时间
                        DelayTime = 0;
                    }
                });
            }
              
            #endregion

            #region 通用部分
            if (!SceneClickGuide)
            {
                SetFingerDirectionActive(CurGuideData.ShowDirection);
                // Counts down in 0.1 second ticks, so a 0.8 second delay takes eight ticks.
                while (DelayTime > 0)
                {
                    yield return new WaitForSeconds(0.1f);
                    DelayTime -= 0.1f;
                }
                // Target steps wait here, with guide raycasts off, until a handler sets
                // XPointEvent.ExecuteCallBackState to true; GameEventController's building click
                // handlers do this. A dialog step moves on after its delay alone.
                if (CurUIEnum != -3 && CurUIEnum != -4 && CurUIEnum < 100)
                {
                    CurGuide.RaycastEnable = false;
                    XPointEvent.ExecuteCallBackState = false;
                    yield return new WaitUntil(() => { return XPointEvent.ExecuteCallBackState; });
                    CurGuide.RaycastEnable = true;
                }
            }
            CurGuideIndex++;
            // Before the next step starts, the mask material's three slider properties are set to
            // the fixed value 2555 and every finger child is hidden.
            CurMaskImage.material.SetFloat("_Slider", 2555);
            CurMaskImage.material.SetFloat("_SliderX", 2555);
            CurMaskImage.material.SetFloat("_SliderY", 2555);
            SetFingerDirectionActive();
            // A step flagged AutomaticCloseUIEvent closes its target UI once the step is done, if
            // that UI is still active.
            if (CurGuideData.AutomaticCloseUIEvent && CurGameUI != null && CurGameUI.IsActiveState())
            {
                CurGameUI.CloseUI();
            }
            #endregion
        }
        GameUIMgr.DestroyGameUIObject(GameUIEnum.GuideUI);
        CPlayerController CurPlayerController = CPlayerController.GetInstance();
        CurPlayerController.PlayerData.AddCompleteGuideID(CurGuideID);
       
        // Only guide 1000, the default ID, stores true under GuideKey. GameEventController ignores
        // all camera input until that key exists. This branch also saves map and player data and
        // shows the login reward UI when IsLoginRewardUIActive returns true.
        if (CurGuideID == 1000)
        {
            CurPlayerController.PlayerTurntableCount= CurPlayerController.PlayerTurntableCount;
            StateStorage.SaveData<bool>(CurPlayerController.PlayerData.GuideKey, true);
            CGameMapManager.GetInstance().SaveMapData();
            CurPlayerController.PlayerData.SavePlayerData();
            if (CurPlayerController.IsLoginRewardUIActive())
            {
                GameUIMgr.GetGameUIObject(GameUIEnum.LoginRewardUI).ShowUI();
            }
           
        }

    }
}
