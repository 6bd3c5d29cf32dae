/*
 * The tutorial mask's highlight: Guide finds the target rectangle on the canvas, puts the
 * highlight's centre on it (at once or moving over the move time) and starts the optional
 * shrink-on-target timer that CircleGuide and RectGuide read. The mask image's material gets the
 * centre as _Center; the shape classes set its size.
 */
using UnityEngine;
using UnityEngine.UI;

public class GuideBase : MonoBehaviour
{
    /// <summary>
    /// The target's corners in canvas space: 0 bottom-left, 1 top-left, 2 top-right, 3 bottom-right.
    /// </summary>
    protected Vector3[] targetCorners = new Vector3[4];

    /// <summary>
    /// The mask image's material, taken when Guide is called.
    /// </summary>
    protected Material material;

    protected bool isScaling;

    /// <summary>
    /// Runs from 0 to 1 over scaleTime while isScaling.
    /// </summary>
    protected float scaleTimer;

    protected float scaleTime;

    private Vector3 CurCenter;
    private Vector3 MoveStartCenter;
    private Vector3 TargetCenter;
    private float MoveTime;
    private float MoveTimer;

    /// <summary>
    /// The highlight's centre in canvas space (the tutorial puts its finger there).
    /// </summary>
    public Vector3 Center
    {
        get { return CurCenter; }
    }

    /// <summary>
    /// True: the mask takes every tap. False: taps go through it to what lies below.
    /// </summary>
    public bool RaycastEnable
    {
        set { GetComponent<Image>().raycastTarget = value; }
    }

    /// <summary>
    /// Highlights _target. With worldBoxCollider the highlight goes where the main camera shows
    /// that collider, sized as _target.
    /// </summary>
    public virtual void Guide(Canvas _canvas, RectTransform _target, TranslateType _translateType = TranslateType.Direct, float _moveTime = 1.0f, float _scale = 0.0f, float _scaleTime = 0.0f, BoxCollider worldBoxCollider = null)
    {
        material = GetComponent<Image>().material;
        Camera CanvasCamera = GameMain.UICamera.GetComponent<Camera>();
        Vector3 Position;
        if (worldBoxCollider != null)
        {
            Position = GameFunction.WorldToLocalPointInRectangle(worldBoxCollider.transform.position, GameMain.MainCamera.GetComponent<Camera>(), _canvas, CanvasCamera);
        }
        else
        {
            Position = GameFunction.WorldToLocalPointInRectangle(_target, CanvasCamera, _canvas, CanvasCamera);
        }
        Rect TargetRect = _target.rect;
        targetCorners[0] = Position + new Vector3(TargetRect.xMin, TargetRect.yMin, 0);
        targetCorners[1] = Position + new Vector3(TargetRect.xMin, TargetRect.yMax, 0);
        targetCorners[2] = Position + new Vector3(TargetRect.xMax, TargetRect.yMax, 0);
        targetCorners[3] = Position + new Vector3(TargetRect.xMax, TargetRect.yMin, 0);
        TargetCenter = (targetCorners[0] + targetCorners[2]) * 0.5f;

        isScaling = false;
        scaleTimer = 0.0f;
        MoveStartCenter = CurCenter;
        MoveTime = _translateType == TranslateType.Direct ? 0.0f : _moveTime;
        MoveTimer = 0.0f;
        SetCenter(MoveTime > 0 ? MoveStartCenter : TargetCenter);
    }

    protected virtual void Update()
    {
        if (MoveTimer < MoveTime)
        {
            MoveTimer = Mathf.Min(MoveTimer + Time.deltaTime, MoveTime);
            SetCenter(Vector3.Lerp(MoveStartCenter, TargetCenter, MoveTimer / MoveTime));
        }
        if (isScaling)
        {
            // The frame that reaches 1 keeps isScaling, so the shape classes draw the end size once.
            if (scaleTimer >= 1.0f)
            {
                isScaling = false;
            }
            else
            {
                scaleTimer = Mathf.Min(scaleTimer + Time.deltaTime / scaleTime, 1.0f);
            }
        }
    }

    private void SetCenter(Vector3 NewCenter)
    {
        CurCenter = NewCenter;
        if (material != null)
        {
            material.SetVector("_Center", new Vector4(NewCenter.x, NewCenter.y, 0, 0));
        }
    }
}
