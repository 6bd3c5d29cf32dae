/*
 * Sizes a circular tutorial highlight to cover a target rectangle and can shrink it onto the
 * target over time. Guide computes the covering radius and writes it to the material's _Slider
 * value; Update then interpolates that value while the inherited scaling flag is set.
 */
using DG.Tweening;
using UnityEngine;
using XLua;

[Hotfix(HotfixFlag.Stateless)]
public class CircleGuide : GuideBase
{
    private float r;
    private float scaleR;

    public override void Guide(Canvas _canvas, RectTransform _target, TranslateType _translateType = TranslateType.Direct, float _moveTime = 1.0f, float _scale = 0.0f, float _scaleTime = 0.0f, BoxCollider worldBoxCollider = null)
    {
        base.Guide(_canvas, _target, _translateType, _moveTime, _scale, _scaleTime, worldBoxCollider);

        float w = (targetCorners[3].x - targetCorners[0].x) * 0.5f;
        float h = (targetCorners[1].y - targetCorners[0].y) * 0.5f;
        if (worldBoxCollider != null)
        {
            w = _target.rect.width * 0.5f;
            h = _target.rect.height * 0.5f;
        }
        // Half-diagonal, so the circle reaches the rectangle's corners: a 100 by 60 target gives w
        // 50, h 30 and r about 58.3.
        r = Mathf.Sqrt(w * w + h * h);
        if (_scale >= 1.0f && _scaleTime > 0.0f)
        {
            // A scale of 1 starts the circle at twice r.
            scaleR = r * (1 + _scale);
            scaleTime = _scaleTime;
            isScaling = true;
            scaleTimer = 0.0f;
        }
        else
        {
            scaleR = r;
        }
        material.SetFloat("_Slider", scaleR);
    }

    protected override void Update()
    {
        base.Update();
        if (isScaling)
        {
            // Lerp clamps scaleTimer to 0..1, moving the radius from scaleR down to r as
            // scaleTimer goes from 0 to 1.
            material.SetFloat("_Slider", Mathf.Lerp(scaleR, r, scaleTimer));
        }
    }
}
