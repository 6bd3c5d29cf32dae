// Jobs 6 and 7: the staff (firemen, the dispatcher, hotline calls, the truck) and the tasks.
using Xunit;

public class StaffAndTaskTests
{
    const string Shortcut = "Canvas_AlwaysUI/UI/MainUI(Clone)/Bottom/Left/Task_Shortcut";
    const string Money = "Canvas_AlwaysUI/MiddleUI/GameInfoUI(Clone)/Panel/Money/Text_Money";
    const string BuildButton = "Canvas_AlwaysUI/UI/BuildingPop(Clone)/Bg/BuildingContent/ObjInfo/btn_build/Button_build";

    [Fact]
    public void StaffSpawnUseFurnitureAndTheTruckAnswersACall()
    {
        using (var host = new GameHost())
        {
            host.FinishTutorial();
            string world = host.Run("show BuildingRoot");
            Assert.Contains("21/StaffSlot/Dispatcher(Clone)", world);
            string seen = "";
            for (int i = 0; i < 40 && !seen.Contains("165_firetruck"); i++)
            {
                host.Run("wait 1");
                seen += host.Run("show Canvas_AlwaysUI/UI/PlayerTopUI(Clone)") + host.Run("show Canvas_AlwaysUI/UI/MainUI(Clone)/IncomePrompt") + host.Run("show BuildingRoot/BornPoint");
            }
            Assert.Contains("BornPoint/0/Fireman_", seen);
            Assert.Contains("TimeIndicator(Clone)", seen);
            Assert.Contains("sprite=165_firetruck", seen);
            Assert.Contains("Text \"+ 300\"", seen);
            Assert.DoesNotContain("Exception", host.Log.ToString());
        }
    }

    [Fact]
    public void TaskGoUpgradeClaimBringsTheNextTaskSaved()
    {
        string dataDir;
        using (var host = new GameHost())
        {
            dataDir = host.DataDir;
            host.FinishTutorial();
            Assert.Contains("TaskTarget \"Sofa lv2 0/1\"", host.Run("show " + Shortcut));
            string coins = host.Run("show " + Money);
            host.Run("click " + Shortcut);
            host.Run("wait 2");
            Assert.Contains("ObjName \"Sofa\"", host.Run("show Canvas_AlwaysUI/UI/BuildingPop(Clone)"));
            Assert.Equal(coins, host.Run("show " + Money));
            host.Run("click " + BuildButton);
            host.Run("wait 1");
            host.Run("click " + BuildButton);
            host.Run("wait 3");
            Assert.Contains("Text_Reward \"Claim 500\"", host.Run("show " + Shortcut));
            string before = host.Run("show " + Money);
            host.Run("click " + Shortcut);
            host.Run("wait 4");
            Assert.Contains("TaskTarget \"Truck calls 0/3\"", host.Run("show " + Shortcut));
            Assert.NotEqual(before, host.Run("show " + Money));
            host.Run("wait 50");
            Assert.Matches("Truck calls [1-3]/3", host.Run("show " + Shortcut));
            host.Quit();
        }
        using (var host = new GameHost(dataDir))
        {
            host.Run("wait 8");
            Assert.Matches("Truck calls [1-3]/3", host.Run("show " + Shortcut));
        }
    }
}
