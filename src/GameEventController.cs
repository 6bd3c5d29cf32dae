/*
 * Pans and zooms the map camera from touch input, and turns taps on map objects into UI actions.
 * Start copies the "CamBox" collider's bounds into the map rect that limits panning. LateUpdate
 * handles touches each frame: one finger drags and sets a ground-plane speed, and two fingers
 * pinch the orthographic size toward a fixed minimum or maximum. After the drag ends, the speed
 * decays and the camera glides, kept within the map rect. A tap is a pointer-up at exactly the
 * pointer-down position; it raycasts into the scene and opens the building, build-confirm,
 * obstacle or money action that matches the hit object's tag.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using XLua;

/// <summary>
/// 游戏交互控制器
/// </summary>
[Hotfix(HotfixFlag.Stateless)]
public class GameEventController : MonoBehaviour, IPointerUpHandler,IScrollHandler ,IPointerDownHandler{

   

    /// <summary>
    /// 主摄像机
    /// </summary>
    private Camera MainCamera;
    /// <summary>
    /// 按下时的坐标
    /// </summary>
    Vector2 PointerDownPosition = Vector2.zero;

   


    /// <summary>
    /// 当前捏屏手指的坐标
    /// </summary>
    private Touch CurTouchOne;


    /// <summary>
    /// Previous touch snapshots; the pinch compares their distance with the current pair's
    /// distance.
    /// </summary>
    private Touch OldTouchOne;
    /// <summary>
    /// 当前捏屏手指的坐标
    /// </summary>
    private Touch CurTouchTwo;
    /// <summary>
    /// 上次捏屏手指的坐标
    /// </summary>
    private Touch OldTouchTwo;

    /// <summary>
    /// Last screen position of the drag. Zero means there is no earlier sample, so the next sample
    /// only records its position.
    /// </summary>
    private Vector2 prevMousePos =Vector2.zero;

    /// <summary>
    /// Camera glide velocity in world units per second, on the x/z plane.
    /// </summary>
    private Vector3 Speed = Vector3.zero;

    private Vector3 offSet = Vector3.zero;
    /// <summary>
    /// 开始拖动的点
    /// </summary>
    private Vector3 startMousePosition = Vector3.zero;

    /// <summary>
    /// True only in frames where a single touch is in the Moved phase, because each LateUpdate
    /// starts by clearing it.
    /// </summary>
    bool DragMoveState = true;

    /// <summary>
    /// Fraction of speed left after one second of gliding; for example, speed 100 after 0.5 seconds
    /// becomes 100 × 0.01^0.5 = 10.
    /// </summary>
    public float decelerationRate = 0.01f;

    private GameConstant CurGameConstant;
    /// <summary>
    /// Holds the change in pinch distance first, then is reused as the target orthographic size.
    /// </summary>
    private float TouchOffsetDistance;
    void Start ()
    {
        if (MainCamera == null)
        {
            MainCamera = GameMain.MainCamera.GetComponent<Camera>();
        }
        CurGameConstant = GameConstant.GetInstance;
        // Needs an object named "CamBox". Its x and z extents become the map rect, with world z
        // stored in the rect's y fields.
        Bounds CamBoxSize = GameObject.Find("CamBox").GetComponent<BoxCollider>().bounds;

        GameMain.Instance.MapSizeRect.xMin = CamBoxSize.min.x;
        GameMain.Instance.MapSizeRect.xMax = CamBoxSize.max.x;
        GameMain.Instance.MapSizeRect.yMin = CamBoxSize.min.z;
        GameMain.Instance.MapSizeRect.yMax = CamBoxSize.max.z;
    }

   

    /// <summary>
    /// 鼠标是否在UI上 
    /// </summary>
    public bool CheckMouseOnUI(Vector2 Position)
    {
        PointerEventData PointerData = new PointerEventData(EventSystem.current);
        PointerData.position = Position;
        List<RaycastResult> raycastResults = new List<RaycastResult>();
        EventSystem.current.RaycastAll(PointerData, raycastResults);
        // Exactly one UI raycast hit counts as not on UI; no hits or several count as on UI.
        // OnPointerUp also goes on only when there is exactly one hit.
        if (raycastResults.Count > 1 || raycastResults.Count == 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 当点击到建筑操作时
    /// </summary>
    public void OnBuildingClickEvent(int BuildID,int TaskID =0  , UnityEngine.Events.UnityAction TaskAction =null)
    {
        CBuildingUI UIData = CGameUIManager.GetInstance().GetGameUIObject(GameUIEnum.BuildingUI) as CBuildingUI;
        UIData.InitBuildingData(BuildID, TaskID, TaskAction);
        UIData.ShowUI(true);
        // Sets the flag the guide coroutine waits on, so tapping a building completes a guide step
        // that is waiting for a click.
        XPointEvent.ExecuteCallBackState =true;
    }


    /// <summary>
    /// 当点击到建筑操作时,马上就要建造状态
    /// </summary>
    public void OnBuildConfirmClickEvent(int BuildID,UnityEngine.Events.UnityAction TaskAction =null)
    {
        CBuildConfirm UIData = CGameUIManager.GetInstance().GetGameUIObject(GameUIEnum.BuildConfirmUI) as CBuildConfirm;
        UIData.SetBuildingID(BuildID, TaskAction);
        UIData.ShowUI(true);
        XPointEvent.ExecuteCallBackState = true;
    }


  

   /// <summary>
   /// 鼠标移动操作,更新数据
   /// </summary>
   /// <param name="Position"></param>
    private void RefreshCameraMoveData(Vector3 Position)
    {

        if (DragMoveState && Vector3.Magnitude(prevMousePos) != 0)// 移动状态下
        {
            // Takes the world-space difference between the current and previous screen positions.
            // Screen vertical maps to world y, so that value is moved to z and y is zeroed to keep
            // movement on the ground. For example, 0.2 units in a 0.02 second frame gives a speed
            // of 10.
            offSet =  (MainCamera.ScreenToWorldPoint(Position)  - MainCamera.ScreenToWorldPoint(prevMousePos));
            prevMousePos = Position;
            offSet.z = offSet.y;
            offSet.y = 0;
            Speed = offSet / Time.deltaTime;
        }
        else
        {
            prevMousePos = Position;
        }
    }

    void LateUpdate()
    {
        DragMoveState = false;
        CPlayerController CurGameData = CPlayerController.GetInstance();
        CGameController GameControllerInstance = CGameController.GetInstance();
        // While this returns, no drag, pinch or glide runs at all.
        if (CurGameData.CameraMoveMark  || !StateStorage.HasKey(CurGameData.PlayerData.GuideKey))
        {
            return;
        }
        if (Input.touchCount >= 1 )
        {
            if (Input.touchCount == 1 )
            {
                CurTouchOne = Input.GetTouch(0);// 获取 其中一个 两根开始触摸的手指 
                if (!CheckMouseOnUI(CurTouchOne.position))
                {
                    DragMoveState = CurTouchOne.phase == TouchPhase.Moved;
                    RefreshCameraMoveData(CurTouchOne.position);
                }
            }
            else if (Input.touchCount == 2)
            {
                // Pinching cancels the glide and clears the drag sample, so the next one-finger
                // drag starts fresh.
                Speed = Vector3.zero;
                prevMousePos = Vector3.zero;
                CurTouchOne = Input.GetTouch(0);// 获取 其中一个 两根开始触摸的手指 
                CurTouchTwo = Input.GetTouch(1); // 获取 其中一个 两根开始触摸的手指 
                // The pinch is skipped only when both fingers are over UI.
                if (CheckMouseOnUI(CurTouchTwo.position) && CheckMouseOnUI(CurTouchOne.position))
                {
                    return;
                }
                // The first frame of the second finger only stores the baseline pair, with no
                // zoom.
                if (CurTouchTwo.phase == TouchPhase.Began)// 如果有一根手指刚开始触摸屏幕
                {
                    OldTouchOne = CurTouchOne;
                    OldTouchTwo = CurTouchTwo;
                    return;
                }
                float oldDistance = Vector2.Distance(OldTouchOne.position, OldTouchTwo.position);// 计算 之前两根手指的距离
                float currentDistance = Vector2.Distance(CurTouchOne.position, CurTouchTwo.position);
                TouchOffsetDistance = currentDistance - oldDistance;
                // Only the direction of the change matters. Fingers moving closer drive the size
                // toward FovMaxValue, and fingers moving apart toward FovMinValue, at FovSpeed per
                // second. The baseline updates only when the distance changed.
                if (TouchOffsetDistance != 0)
                {
                    if (TouchOffsetDistance < 0)
                    {
                        TouchOffsetDistance = CurGameConstant.FovMaxValue;
                    }
                    else
                    {
                        TouchOffsetDistance = CurGameConstant.FovMinValue;
                    }
                    if (MainCamera)
                    {
                        MainCamera.orthographicSize =  Mathf.MoveTowards(MainCamera.orthographicSize, TouchOffsetDistance ,CurGameConstant.FovSpeed * Time.deltaTime);
                    }
                    OldTouchOne = CurTouchOne;
                    OldTouchTwo = CurTouchTwo;
                }
            }
        }
        // Taken before the decay, so the camera still applies this frame's speed even when the
        // decay then zeroes it.
        bool state = Vector3.Magnitude(Speed) != 0;
        if (!DragMoveState && state)
        {
            // Decays only when not dragging, and snaps to zero once the magnitude falls below 1.
            Speed *= Mathf.Pow(decelerationRate, Time.deltaTime);
            if (Mathf.Abs(Vector3.Magnitude(Speed)) < 1)
            {
                Speed = Vector3.zero;
            }
        }
        if (state)
        {
            // Distance along the camera's forward axis to the ground plane y = 0: height divided
            // by the cosine of the angle from straight down. For example, height 10 at 60° gives
            // 20.
            float distance = MainCamera.transform.position.y / Mathf.Cos(Mathf.Deg2Rad *  Vector3.Angle(-Vector3.up, MainCamera.transform.forward));
            Vector3 GroundPoint = MainCamera.transform.position + MainCamera.transform.forward * distance;

            // Moves the ground point against the speed and clamps it into the map rect. The camera
            // is then placed back at the same distance behind it, keeping its height and angle.
            GroundPoint -= Speed * Time.deltaTime;
            GroundPoint.x = Mathf.Clamp(GroundPoint.x, GameMain.Instance.MapSizeRect.xMin, GameMain.Instance.MapSizeRect.xMax);
            GroundPoint.z = Mathf.Clamp(GroundPoint.z, GameMain.Instance.MapSizeRect.yMin, GameMain.Instance.MapSizeRect.yMax);

            GroundPoint -= (MainCamera.transform.forward * distance);
            //摄像机跟着移动

            MainCamera.transform.position = GroundPoint;
        }
    }


    /// <summary>
    /// 鼠标滚轮移动 
    /// </summary>
    /// <param name="eventData"></param>
    public void OnScroll(PointerEventData eventData)
    {
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        PointerDownPosition = eventData.position;
    }


    /// <summary>
    /// 鼠标点击松开时候触发
    /// </summary>
    /// <param name="eventData"></param>
    public void OnPointerUp(PointerEventData eventData)
    {
        // Any movement between down and up, even one pixel, counts as a drag rather than a tap.
        if (Vector2.SqrMagnitude(eventData.position - PointerDownPosition) > 0)
        {
            return;
        }
        float LayerDistance = 600f;
        List<RaycastResult> raycastResults = new List<RaycastResult>();
        EventSystem.current.RaycastAll(eventData, raycastResults);
        if (raycastResults.Count == 1)
        {
            List<RaycastHit> hitList = new List<RaycastHit>(Physics.RaycastAll(GameMain.MainCamera.GetComponent<Camera>().ScreenPointToRay(eventData.position), LayerDistance));
            // ZoneLock hits are searched first, so a zone lock wins over other tagged objects
            // under the same ray; otherwise the first hit with any of the four tags is used.
            RaycastHit hit = hitList.Find((RaycastHit Value) => { return Value.collider.gameObject.CompareTag("ZoneLock"); });
            // RaycastHit is a struct, so a failed Find returns the default value, whose transform
            // is null.
            if (hit.transform == null)
            {
                hit = hitList.Find((RaycastHit Value) => { return Value.collider.gameObject.CompareTag("Building") || Value.collider.gameObject.CompareTag("BuildLockIcon") || Value.collider.gameObject.CompareTag("Money") || Value.collider.gameObject.CompareTag("ZoneLock"); });
            }
            // A parent is required, because the Building, BuildLockIcon and ZoneLock cases read
            // their IDs from the parent's name.
            if (hit.transform == null || hit.transform.parent == null)
            {
                return;
            }
            string Tag = hit.collider.gameObject.tag;
            switch (Tag)
            {
                case "Building":
                    {
                        int BuildID;
                        // The parent's name is parsed as the building ID; a non-numeric name is
                        // ignored.
                        if (int.TryParse(hit.transform.parent.name, out BuildID))
                        {

                            OnBuildingClickEvent(BuildID);
                        }
                    }
                    break;
                case "BuildLockIcon":
                    {
                        int BuildID;
                        if (int.TryParse(hit.transform.parent.name, out BuildID))
                        {
                            OnBuildConfirmClickEvent(BuildID);
                        }
                    }
                    break;
                case "Money":
                    {
                        // 获得金钱 点击
                        CGameMapManager.GetInstance().ReceiveFountainMoney(hit.transform.gameObject.transform.position);
                    }
                    break;
                case "ZoneLock":
                    {
                        // 点击地块锁 
                        CObstacleUI ObstacleUIData = CGameUIManager.GetInstance().GetGameUIObject(GameUIEnum.ObstacleUI) as CObstacleUI;
                        int ObstacleID;
                        // If the parent's name does not parse, the obstacle UI is still shown, but
                        // without InitObstacleData.
                        if (int.TryParse(hit.transform.parent.name, out ObstacleID))
                        {
                           
                           ObstacleUIData.InitObstacleData(ObstacleID);
                        }
                        ObstacleUIData.ShowUI(true);
                      }
                    break;
            }
        }
    }
}
