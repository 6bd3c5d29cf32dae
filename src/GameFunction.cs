/*
 * Places a point seen by one camera onto the UI canvas: the point's screen position, as the
 * canvas's local coordinates.
 */
using UnityEngine;

public static class GameFunction
{
    /// <summary>
    /// WorldPosition seen through WorldCamera, in CurCanvas's local space (CanvasCamera renders the canvas).
    /// </summary>
    public static Vector3 WorldToLocalPointInRectangle(Vector3 WorldPosition, Camera WorldCamera, Canvas CurCanvas, Camera CanvasCamera)
    {
        Vector3 ScreenPoint = WorldCamera.WorldToScreenPoint(WorldPosition);
        Vector2 LocalPoint;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(CurCanvas.GetComponent<RectTransform>(), new Vector2(ScreenPoint.x, ScreenPoint.y), CanvasCamera, out LocalPoint);
        return new Vector3(LocalPoint.x, LocalPoint.y, 0);
    }

    public static Vector3 WorldToLocalPointInRectangle(Transform WorldTransform, Camera WorldCamera, Canvas CurCanvas, Camera CanvasCamera)
    {
        return WorldToLocalPointInRectangle(WorldTransform.position, WorldCamera, CurCanvas, CanvasCamera);
    }
}
