/*
 * Turns pointer input on a skill button into joystick events for listeners. Unity's event system
 * calls the pointer and drag handlers, which move the state through Down, BeginDrag and then
 * EndDrag or Up, while Update streams the drag direction every frame and fires a long press once.
 * OnDrag clamps the knob to a circle of the computed radius and stores the direction and the share
 * of the radius it is pushed, and every event carries these two values. Listeners attach through
 * the register methods, where each slot holds one handler, and a cooling fill above 0.01 blocks
 * dragging.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using XLua;

//遥感触发状态
public enum JoySitckEvent
{
    JoySitck_None,    //未知
    JoySitck_Up, //释放
    JoySitck_Down,  //按下
    JoySitck_BeginDrag, //开始拖动并按下
    JoySitck_MoveDrag,  //拖动中
    JoySitck_EndDrag,  //结束并释放(拖动;正常)
    JoySitck_LongPress  //长按
};


//XLua标记，并且状态=0
[Hotfix]
public class JoyStick : MonoBehaviour, IDragHandler, IEventSystemHandler, IBeginDragHandler, IEndDragHandler, IPointerDownHandler, IPointerUpHandler
{

    bool joyStickDragState = true;  //滑动状态
    /// <summary>
    /// Setting this also enables or disables the ScrollRect, so turning it off stops the knob from
    /// following the pointer at all.
    /// </summary>
    public bool JoyStickDragState
    {
        get
        {
            return joyStickDragState;
        }
        set
        {
            joyStickDragState = value;
            JoyStickScrollRect.enabled = joyStickDragState;
        }
    }
    /// <summary>
    /// When true, a press far from the stick moves the whole stick under the pointer, and
    /// RefreshJoyStickUI leaves the visuals alone.
    /// </summary>
    public bool JoyStickMoveState = false;

    bool joyStickEnable = false;
    public bool JoyStickEnable
    {
        get
        {
            return joyStickEnable;
        }
        set
        {
            joyStickEnable = value;
            if (joyStickEnable)
            {
                // The radius is computed only here, so drag clamping and potScale depend on the
                // stick having been enabled first; a viewport 200 wide gives 200 * 0.5 - 2 = 98.
                radius = this.viewPivot.rect.width * 0.5f - 2f;
                offset = Vector3.zero;
                // A gesture still in progress is forced to finish: the end handler gets a null
                // sender, then OnPointerUp resets the position and hides the drag visuals.
                if (EventState != JoySitckEvent.JoySitck_None && EventState != JoySitckEvent.JoySitck_EndDrag && EventState != JoySitckEvent.JoySitck_Up)
                {
                    this.CallEndHandler(null);
                    this.OnPointerUp(null);
                }
            }
        }
    }
    public Image JoyStickRaycastTargetImage;    //射线惭怍文件
    ScrollRect JoyStickScrollRect;  //滑动控件
    RectTransform viewPivot;    //滑动控件得矩形范围
    RectTransform pot;  //滑动控件的指针
    /// <summary>
    /// Knob offset after clamping and the dead zone; its normalized value is the direction sent
    /// with every event.
    /// </summary>
    Vector3 offset = Vector3.zero;  //相对于父节点的本地坐标
    Vector3 JoyStickLocalPosition = Vector3.zero;
    float radius;   //可移动半径
    JoySitckEvent EventState = JoySitckEvent.JoySitck_None;    //当前状态
    Vector3 FormerJoyStickLocalPosition = Vector3.zero; //初始摇杆位置

    Canvas GameCanvasUI;    //屏幕范围
    Transform ViewportTransform;    //容器transform
    Transform BreakButtonTransform; //取消button图标
    Image JoyStickCoolingImage; // 遥感冷却组件ing
    Transform SkilltouchTransform;  //技能触发
    /// <summary>
    /// Knob distance divided by radius, from 0 at the centre to 1 at the edge.
    /// </summary>
    float potScale = 0f;    //可滑动范围得百分比

    /// <summary>
    /// Time.time of the last press, used with the 0.3 second long-press threshold in Update.
    /// </summary>
    float lastIsDownTime = 0;   //前一个触发按键时间
    bool isPointerDownState = false;    //是否在触发中
    /// <summary>
    /// Set once the long press has fired, so it fires once per press until OnPointerDown clears it.
    /// </summary>
    bool longPressTriggerState = false;  //是否长按

    //事件事件
    public event JoyStickHandler moveHandler;   //滑动状态采集事件
    public event JoyStickHandler beginHandler;  //滑动状态开始返回事件
    public event JoyStickHandler endHandler;    //滑动状态结束返回事件
    public event JoyStickHandler upHandler; //触发释放事件
    public event JoyStickHandler downHandler;   //触发按下事件
    public event JoyStickHandler longPressHandler;  //触发长按事件
    public event JoyStickRaycastTargetHandler raycastDownHandler;
    public event JoyStickRaycastTargetHandler raycastUpHandler;


    /// <summary>
    /// All of these child paths must exist except Imagemask; a missing Viewport1 or Joy child makes
    /// GetComponent run on null and throws.
    /// </summary>
    void Awake()
    {
        JoyStickScrollRect = GetComponent<ScrollRect>();
        ViewportTransform = transform.Find("Viewport");
        JoyStickRaycastTargetImage = transform.Find("Viewport1").GetComponent<Image>();
        viewPivot = ViewportTransform.GetComponent<RectTransform>();
        pot = ViewportTransform.Find("Joy").GetComponent<RectTransform>();
        BreakButtonTransform = transform.parent.Find("Button_Skill_1_cancel");
        SkilltouchTransform = ViewportTransform.Find("Button_Skill_1_touch");
        Transform imagemaskTransform = ViewportTransform.Find("Button_Skill_1_touch/Imagemask");
        if (imagemaskTransform != null)
        {
            JoyStickCoolingImage = imagemaskTransform.GetComponent<Image>();
            // The cooling fill starts at 0 so that dragging is allowed until a cooldown is set.
            JoyStickCoolingImage.fillAmount = 0f;
        }
    }
    
	void Start () 
    {
        // The canvas is found by the name "Canvas" and is later used for the screen-to-local
        // conversions and as the area the drag must stay inside.
        GameCanvasUI = GameObject.Find("Canvas").GetComponent<Canvas>();
        // The position captured here is the one that ResetJoyStickPosition restores after every
        // release or cancel.
        FormerJoyStickLocalPosition = this.transform.localPosition;
    }

    // Update is called once per frame
    void Update()
    {
        //开始事件完成以后;上传返回事件
        if (EventState == JoySitckEvent.JoySitck_BeginDrag)
        {
            // Once a drag has begun, the press no longer counts toward a long press.
            isPointerDownState = false;
            if (moveHandler != null)
            {
                // Sent every frame while the state stays BeginDrag, so listeners see continuous
                // direction updates even when the pointer is held still.
                moveHandler(this, new JoyStickArgs(offset.normalized, potScale));
            }
        }
        //长按触发事件
        if (longPressHandler != null && isPointerDownState && !longPressTriggerState)
        {
            // A drag that has moved on or ended cancels the pending long press.
            if (EventState == JoySitckEvent.JoySitck_MoveDrag || EventState == JoySitckEvent.JoySitck_EndDrag)
            {
                isPointerDownState = false;
            }
            // For example, a press at 2.0 s that is still held at 2.31 s fires the long press,
            // since 0.31 is greater than 0.3.
            if (isPointerDownState && Time.time - lastIsDownTime > 0.3f)
            {
                longPressHandler(this, null);
                longPressTriggerState = true;
            }
        }
    }

    //获取容器得位置
    public Vector3 GetViewportPosition()
    {
        Vector3 position = Vector3.zero;
        if (viewPivot)
        {
            // Adds the viewport's local position to its parent's, then shifts left by the viewport
            // width plus 20; with the parent at (500,100), the viewport at (0,0) and a width of
            // 200, the result is (280,100).
            position = viewPivot.localPosition + viewPivot.parent.localPosition;
            position.x -= (viewPivot.sizeDelta.x + 20);
        }
        return (position);
    }
    
	#region 注册摇杆事件
    /// <summary>
    /// Each call replaces the slot's current handler instead of adding to it, so calling without a
    /// handler clears that slot; JoySitck_None is ignored.
    /// </summary>
    public void RegisterJoyStickHandler(JoySitckEvent _eventType, JoyStickHandler _onJoyStickHandler = null)
    {
        switch (_eventType)
        {
            case JoySitckEvent.JoySitck_BeginDrag:  //开始滑动
                {
                    beginHandler = _onJoyStickHandler;
                }
                break;
            case JoySitckEvent.JoySitck_MoveDrag:   //滑动中
                {
                    moveHandler = _onJoyStickHandler;
                }
                break;
            case JoySitckEvent.JoySitck_EndDrag:    //滑动结束
                {
                    endHandler = _onJoyStickHandler;
                }
                break;
            case JoySitckEvent.JoySitck_Up: //触发释放事件
                {
                    upHandler = _onJoyStickHandler;
                }
                break;
            case JoySitckEvent.JoySitck_Down:   //触发按下事件
                {
                    downHandler = _onJoyStickHandler;
                }
                break;
            case JoySitckEvent.JoySitck_LongPress:  //触发长按事件
                {
                    longPressHandler = _onJoyStickHandler;
                }
                break;
            default:
                break;
        }
    }
    //注销对应事件
    public void UnRegisterJoyStickHandler(JoySitckEvent _eventType)
    {
        switch (_eventType)
        {
            case JoySitckEvent.JoySitck_BeginDrag:
                {
                    beginHandler = null;
                }
                break;
            case JoySitckEvent.JoySitck_MoveDrag:
                {
                    moveHandler = null;
                }
                break;
            case JoySitckEvent.JoySitck_EndDrag:
                {
                    endHandler = null;
                }
                break;
            case JoySitckEvent.JoySitck_Up:
                {
                    upHandler = null;
                }
                break;
            case JoySitckEvent.JoySitck_Down:
                {
                    downHandler = null;
                }
                break;
            case JoySitckEvent.JoySitck_LongPress:
                {
                    longPressHandler = null;
                }
                break;
            default:
                break;
        }
    }
    //记载raycasttarget事件
    public void RegisterJoyStickRaycastTargetHandler(JoyStickRaycastTargetHandler _onUpHandler, JoyStickRaycastTargetHandler _onDownHandler)
    {
        this.raycastDownHandler = _onDownHandler;
        this.raycastUpHandler = _onUpHandler;
    }
    //释放
    public void UnRegisterJoyStickRaycastTargetHandler()
    {
        // Clears both raycast callbacks in one assignment.
        this.raycastDownHandler = this.raycastUpHandler = null;
    }
    //重置所有事件
    public void ResetRegisterJoyStickHandler()
    {
        // Drops every joystick listener, but the raycast callbacks are kept.
        this.moveHandler = this.beginHandler = this.endHandler = this.upHandler = this.downHandler = this.longPressHandler = null;
    }
    //重置初始位置
    void ResetJoyStickPosition()
    {
        this.transform.localPosition = this.FormerJoyStickLocalPosition;
    }

    #endregion
    //滑动摇杆中
    public void OnDrag(PointerEventData data)
    {
        // While the cooldown fill is above 0.01, drags are ignored completely.
        if (IsDragEvent() == false)
        {
            return;
        }

        //超出tagter范围内返回
        bool resetPositionState = false;
        Vector2 localPos = Vector2.zero;
        RectTransform targetRectTransform = GameCanvasUI.transform as RectTransform;
        // The pointer is read from Input.mousePosition and converted into the canvas's local space
        // so it can be tested against the canvas rect.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(targetRectTransform, Input.mousePosition, GameCanvasUI.worldCamera, out localPos);
        if (targetRectTransform.rect.Contains(localPos) == false)
        {
            resetPositionState = true;
            // Leaving the canvas ends the drag with this as the sender, just like a normal end.
            CallEndHandler(this);
        }
        if (BreakButtonTransform)
        {
            RectTransform disableRectTransform = BreakButtonTransform as RectTransform;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(disableRectTransform, Input.mousePosition, GameCanvasUI.worldCamera, out localPos);
            if (disableRectTransform.rect.Contains(localPos))
            {
                resetPositionState = true;
                // Releasing over the cancel button is reported with a null sender, which is what
                // lets listeners tell a cancel apart from a normal end; because CallEndHandler
                // ignores a second call, only the first end counts.
                this.CallEndHandler(null);
            }
        }
        if(resetPositionState)
        {
            this.pot.anchoredPosition = Vector2.zero;
            this.ResetJoyStickPosition();
            this.RefreshJoyStickUI(false);
            // Turning off both axes stops the ScrollRect from moving the knob again until the next
            // press turns them back on.
            this.JoyStickScrollRect.horizontal = false;
            this.JoyStickScrollRect.vertical = false;
            return;
        }

        //拖拽得长度是否超出限定范围
        if (this.pot.anchoredPosition.magnitude > this.radius)
        {
            // For example, with a radius of 98, a knob at (120,0) is pulled back to (98,0).
            this.pot.anchoredPosition = this.pot.anchoredPosition.normalized * this.radius;
        }

        offset = this.pot.anchoredPosition3D;
        // Components between -1 and 1 are zeroed as a dead zone, so tiny jitter does not report a
        // direction.
        if((offset.x < 1) && (offset.x > -1))
        {
            offset.x = 0;
        }
        if ((offset.y < 1) && (offset.y > -1))
        {
            offset.y = 0;
        }
        // For example, an offset of (49,0) with a radius of 98 gives 0.5.
        this.potScale = offset.magnitude / this.radius;
    }

    //是否允许滑动事件
    private bool IsDragEvent()
    {
        // Without a cooling image, dragging is always allowed.
        if (JoyStickCoolingImage != null)
        {
            if (JoyStickCoolingImage.fillAmount > 0.01f)
            {
                return false;
            }
        }
        return true;
    }

    //开始滑动摇杆
    public void OnBeginDrag(PointerEventData data)
    {
        if (JoyStickEnable == false)
        {
            return;
        }

        if (IsDragEvent() == false)
        {
            return;
        }
        this.EventState = JoySitckEvent.JoySitck_BeginDrag;
        if (this.beginHandler != null)
        {
            // OnDrag has not yet run for this gesture, so the offset sent here is the zero that the
            // last release left.
            this.beginHandler(this, new JoyStickArgs(offset.normalized, potScale));
        }
    }

    //滑动摇杆结束
    public void OnEndDrag(PointerEventData data)
    {
        CallEndHandler(this);
    }

    void CallEndHandler(object JoyStickObject)
    {
        // This guard makes the end event fire at most once per gesture; a cooldown set during the
        // drag still lets the gesture end.
        if (EventState == JoySitckEvent.JoySitck_EndDrag)
        {
            return;
        }
        EventState = JoySitckEvent.JoySitck_EndDrag;
        if (this.endHandler != null)
        {
            this.endHandler(JoyStickObject, new JoyStickArgs(offset.normalized, potScale));
        }
    }

    //按下按钮
    public void OnPointerDown(PointerEventData eventData)
    {
        if (JoyStickEnable == false)
        {
            return;
        }

        // The press time and the long-press flags are recorded before the cooldown check, so a
        // long press can still fire while cooling.
        this.isPointerDownState = true;
        this.lastIsDownTime = Time.time;
        longPressTriggerState = false;

        if (raycastDownHandler != null)
        {
            // The raycast down callback also runs regardless of cooldown.
            raycastDownHandler(JoyStickRaycastTargetImage);
        }

        if (IsDragEvent() == false)
        {
            return;
        }

        //初始化摇杆
        Vector2 localPos = Vector2.zero;
        // The press is tested against the touch button, or against the parent when that child is
        // missing; only a hit inside it starts a gesture.
        RectTransform targetRectTransform = (SkilltouchTransform == null) ? transform.parent as RectTransform : SkilltouchTransform as RectTransform;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(targetRectTransform, Input.mousePosition, GameCanvasUI.worldCamera, out localPos);
        if (targetRectTransform.rect.Contains(localPos))
        {
            this.EventState = JoySitckEvent.JoySitck_Down;

            this.JoyStickScrollRect.horizontal = true;
            this.JoyStickScrollRect.vertical = true;

            // The pointer is taken into the space of the stick's parent and compared with the
            // stick's localPosition; the clamp keeps the whole circle inside the target rect, so
            // with a radius of 98 and a rect from 0 to 400, x = 30 becomes 98 and x = 380 becomes 302.
            Vector2 parentPos = Vector2.zero;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(this.transform.parent as RectTransform, Input.mousePosition, GameCanvasUI.worldCamera, out parentPos);
            if (this.JoyStickMoveState && Vector3.Distance(parentPos, this.transform.localPosition) > this.radius)
            {
                JoyStickLocalPosition.x = Mathf.Clamp(parentPos.x, targetRectTransform.rect.xMin + this.radius, targetRectTransform.rect.xMax - radius);
                JoyStickLocalPosition.y = Mathf.Clamp(parentPos.y, targetRectTransform.rect.yMin + this.radius, targetRectTransform.rect.yMax - radius);
                this.transform.localPosition = JoyStickLocalPosition;
            }
            this.RefreshJoyStickUI(true);
            if (this.downHandler != null)
            {
                this.downHandler(this, new JoyStickArgs(this.offset.normalized, this.potScale));
            }
        }
    }

    //按键越起
    public void OnPointerUp(PointerEventData eventData)
    {
        if (raycastUpHandler != null)
        {
            raycastUpHandler(JoyStickRaycastTargetImage);
        }

        this.isPointerDownState = false;

        // Only a press that never began a drag reports Up; a drag changes the state to BeginDrag
        // and reports through the end event instead.
        if (this.EventState == JoySitckEvent.JoySitck_Down)
        {
            this.EventState = JoySitckEvent.JoySitck_Up;
            if (this.upHandler != null)
            {
                this.upHandler(this, new JoyStickArgs(this.offset.normalized, this.potScale));
            }
        }
        // The position reset, the hiding of the visuals and the clearing of the direction happen on
        // every release, including the forced one from JoyStickEnable.
        this.ResetJoyStickPosition();
        this.RefreshJoyStickUI(false);
        this.offset = Vector3.zero;
        this.potScale = 0f;
    }

    /// <summary>
    /// True shows the stick background and knob and the cancel button and hides the touch button;
    /// false does the reverse.
    /// </summary>
    void RefreshJoyStickUI(bool activeState)
    {
        if (this.JoyStickMoveState || this.ViewportTransform == null)
        {
            return;
        }
        this.ViewportTransform.GetComponent<Image>().enabled = activeState;
        this.ViewportTransform.Find("Joy").GetComponent<Image>().enabled = activeState;
        this.ViewportTransform.Find("Button_Skill_1_touch").gameObject.SetActive(!activeState);
        if (BreakButtonTransform)
        {
            BreakButtonTransform.gameObject.SetActive(activeState);
        }
    }

    //设置百分比数值
    public void RefreshJoyStickCoolingTime(float CoolingTime)
    {
        if(JoyStickCoolingImage != null)
        {
            JoyStickCoolingImage.fillAmount = CoolingTime;
        }
    }
}
