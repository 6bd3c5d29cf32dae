/*
 * Sets this object's Light intensity by evaluating IntensityCurve at the clock's daylight hour,
 * clamped to 0–24, each time the clock reports it.
 */
using UnityEngine;
using XLua;

[Hotfix]
public class LightManager : MonoBehaviour
{
    public AnimationCurve IntensityCurve;

    Light CurLight;

    void Start()
    {
        CurLight = GetComponent<Light>();
        CGameTimeManger.GameTimeManger.RegisteredUpdateLightAction(UpdateLightIntensity);
    }

    void UpdateLightIntensity(float Time)
    {
        if (CurLight == null || IntensityCurve == null)
            return;

        CurLight.intensity = IntensityCurve.Evaluate(Mathf.Clamp(Time, 0f, 24f));
    }
}
