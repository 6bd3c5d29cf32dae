// Through the host: one finger pans the camera (with inertia, inside the CamBox), two pinch between the zoom
// limits, and a tap with no movement routes to a building, a lock icon or a zone.
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using Xunit;

public class CameraTests
{
    const string Camera = "CameraRoot/Main Camera";

    /// <summary>The main camera's x, z and zoom as `show` prints them.</summary>
    static float[] CameraState(GameHost host)
    {
        Match m = Regex.Match(host.Run("show " + Camera), @"pos=\((\S+), (\S+), (\S+)\) size=(\S+)");
        Assert.True(m.Success, "no camera line");
        Func<int, float> at = i => float.Parse(m.Groups[i].Value, CultureInfo.InvariantCulture);
        return new[] { at(1), at(3), at(4) };
    }

    [Fact]
    public void PanPinchAndTapsRouteAfterTheTutorial()
    {
        using (var host = new GameHost())
        {
            host.FinishTutorial();
            Assert.Equal(new[] { 0f, 0f, 60f }, CameraState(host));

            // A slow 4 px drag moves the ground 0.25 units under the finger; inertia carries the camera on.
            host.Run("drag 4 0");
            float[] cam = CameraState(host);
            Assert.InRange(cam[0], -0.45f, -0.35f);
            // A long drag stops at the CamBox edge, both ways and on both axes.
            host.Run("drag 100 0");
            Assert.Equal(new[] { -0.5f, 0f, 60f }, CameraState(host));
            host.Run("drag -300 -300");
            Assert.Equal(new[] { 0.5f, 0.5f, 60f }, CameraState(host));
            // Pinching in is held at the far limit (60); pinching out zooms in towards 30.
            host.Run("pinch -100");
            Assert.Equal(60f, CameraState(host)[2]);
            host.Run("pinch 100");
            host.Run("pinch 100");
            Assert.Equal(57.33f, CameraState(host)[2]);

            host.Run("click BuildingRoot/Obstacle_01(Clone)/1/Rubble_01(Clone)");
            host.Run("wait 1");
            Assert.Contains("ObstacleCleanConfirm(Clone)/ImageBG/CleanTime/Text_Time", host.Run("show Canvas_AlwaysUI/PromptUI"));
            host.Run("click Canvas_AlwaysUI/PromptUI/ObstacleCleanConfirm(Clone)/BG");
            host.Run("wait 1");

            host.Run("click BuildingRoot/4/EffectLock");
            host.Run("wait 1");
            Assert.Contains("BuildConfirm(Clone)/ImageBG/Text_Title", host.Run("show Canvas_AlwaysUI/UI"));
            host.Run("click Canvas_AlwaysUI/UI/BuildConfirm(Clone)/BG");
            host.Run("wait 1");

            host.Run("click BuildingRoot/7/Equipment_1(Clone)");
            host.Run("wait 1");
            string panel = host.Run("show Canvas_AlwaysUI/UI/BuildingPop(Clone)");
            Assert.Contains("ObjInfo/ObjName \"", panel);
            Assert.Contains("Text_Name \"", panel);
        }
    }

    [Fact]
    public void NoPanBeforeTheTutorialOrWhileTheCameraGlidesAndABareTapOpensNothing()
    {
        using (var host = new GameHost())
        {
            host.Run("wait 8");
            host.Run("drag 100 0");
            Assert.Equal(new[] { 0f, 0f, 60f }, CameraState(host));
            host.FinishTutorial();

            // Opening a building glides the camera to its furniture and zooms in: a drag at once is ignored.
            host.Run("drag 100 0");
            host.Run("wait 1");
            host.Run("click BuildingRoot/6/Drill_1(Clone)");
            host.Run("drag 100 0");
            Assert.Equal(new[] { 0f, 0f, 30f }, CameraState(host));
            host.Run("wait 1");
            host.Run("drag 100 0");
            Assert.Equal(-0.5f, CameraState(host)[0]);
            // Closing the panel gives the zoom back.
            host.Run("click Canvas_AlwaysUI/UI/BuildingPop(Clone)/Bg_Close");
            host.Run("wait 1");
            Assert.Equal(60f, CameraState(host)[2]);

            // A tap on the bare floor (no tag) opens nothing.
            host.Run("click BuildingRoot/Floor_01(Clone)");
            host.Run("wait 1");
            Assert.DoesNotContain("(Clone)", host.Run("show Canvas_AlwaysUI/PromptUI"));
            Assert.DoesNotContain("BuildingPop", host.Run("show Canvas_AlwaysUI/UI"));
        }
    }
}
