/*
 * Sizes a rectangular tutorial highlight to the target and can shrink it onto the target over
 * time. Guide writes the half width and half height to the material's _SliderX and _SliderY;
 * Update interpolates them while the inherited scaling flag is set.
 */
using UnityEngine;

public class RectGuide : GuideBase
{
    private float width;
    private float height;
    private float scaleWidth;
    private float scaleHeight;

    public override void Guide(Canvas _canvas, RectTransform _target, TranslateType _translateType = TranslateType.Direct, float _moveTime = 1.0f, float _scale = 0.0f, float _scaleTime = 0.0f, BoxCollider worldBoxCollider = null)
    {
        base.Guide(_canvas, _target, _translateType, _moveTime, _scale, _scaleTime, worldBoxCollider);

        width = (targetCorners[3].x - targetCorners[0].x) * 0.5f;
        height = (targetCorners[1].y - targetCorners[0].y) * 0.5f;
        if (_scale >= 1.0f && _scaleTime > 0.0f)
        {
            // As with the circle, a scale of 1 starts the rectangle at twice its size.
            scaleWidth = width * (1 + _scale);
            scaleHeight = height * (1 + _scale);
            scaleTime = _scaleTime;
            isScaling = true;
            scaleTimer = 0.0f;
        }
        else
        {
            scaleWidth = width;
            scaleHeight = height;
        }
        material.SetFloat("_SliderX", scaleWidth);
        material.SetFloat("_SliderY", scaleHeight);
    }

    protected override void Update()
    {
        base.Update();
        if (isScaling)
        {
            material.SetFloat("_SliderX", Mathf.Lerp(scaleWidth, width, scaleTimer));
            material.SetFloat("_SliderY", Mathf.Lerp(scaleHeight, height, scaleTimer));
        }
    }
}
