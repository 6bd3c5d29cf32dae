// The start, the map, the top bar, the saves across a restart, and the game clock.
using Xunit;

public class StartTests
{
    [Fact]
    public void FirstStartBuildsTheMapAndARestartFindsTheSaves()
    {
        string dataDir;
        long coins;
        using (var host = new GameHost())
        {
            dataDir = host.DataDir;
            Assert.Contains("Welcome chief!", host.Run("wait 2", "show Canvas_AlwaysUI/UI/Guide(Clone)"));
            string map = host.Run("show BuildingRoot");
            Assert.Contains("#Building", map);
            Assert.Contains("#BuildLockIcon", map);
            Assert.Contains("#ZoneLock", map);
            string bar = host.Run("show " + GameHost.TopBar);
            Assert.Contains("Text_Money \"5K\"", bar);
            Assert.Contains("Text_Diamond \"0\"", bar);
            Assert.Contains(" /h\"", bar);
            Assert.Contains("Btn_Task", host.Run("show Canvas_AlwaysUI/UI/MainUI(Clone)/Right"));

            host.FinishTutorial();
            coins = host.SettledCoins();
            // The sofa's upgrade (200) and the first login reward (500).
            GameHost.AssertChangedBy(coins - 5000, 300, GameHost.Meanwhile());
            host.Quit();
        }
        using (var host = new GameHost(dataDir))
        {
            host.Run("wait 3");
            // A fireman may end his rest on the sofa between the count and the quit, or after the restart.
            GameHost.AssertChangedBy(host.Coins() - coins, 0, GameHost.Meanwhile());
            Assert.StartsWith("no active object", host.Run("show Canvas_AlwaysUI/UI/Guide(Clone)"));
            Assert.Contains("\"1/3\"", host.Run("show BuildingRoot/5") + host.Run("click BuildingRoot/5/Lounge_1(Clone)") + host.Run("show Canvas_AlwaysUI/UI/BuildingPop(Clone)/Bg/BuildingContent/ObjInfo/Image"));
        }
    }

    [Fact]
    public void TheGameClockPaysEachHourAndGoesOnFromItsSavedTimeAfterARestart()
    {
        const string Prompt = "show Canvas_AlwaysUI/UI/MainUI(Clone)/IncomePrompt";
        string dataDir;
        using (var host = new GameHost())
        {
            dataDir = host.DataDir;
            host.FinishTutorial();
            host.Run("wait 30");
            Assert.DoesNotContain("sprite=perhour", host.Run(Prompt));
            host.Quit();
        }
        using (var host = new GameHost(dataDir))
        {
            host.Run("wait 3");
            // The clock goes on from about 8:50, so the hour ends long before a whole game hour (about 62 s) has passed.
            string prompt = "";
            for (int i = 0; i < 40 && !prompt.Contains("sprite=perhour"); i++)
            {
                prompt = host.Run("wait 0.5", Prompt);
            }
            // The prompt shows what the hour paid into the coins.
            Assert.Contains("sprite=perhour", prompt);
            Assert.Contains("\"+ 870\"", prompt);
        }
    }
}
