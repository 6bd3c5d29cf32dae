// Login reward, offline income, obstacles, map upgrade, settings.
using System;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// Covers features that hinge on saved state: the login reward, offline income, clearing obstacles,
/// buying the next map level and sound settings. FinishedFirstRun leaves a quit data folder, and
/// AwayFor, LastLoginYesterday and GameHost.SetPref rewrite its saved prefs (quit time, last login,
/// coins, medals, cleared obstacles) before a new GameHost opens it, so each scenario begins from
/// chosen values. Persistence is checked the other way round: a host quits and a second host on the
/// same folder must show the result. Coin changes go through AssertNear to absorb income earned
/// during waits.
/// </summary>
public class DailyAndMapTests
{
    const string Login8 = "Canvas_AlwaysUI/PromptUI/LoginReward8day(Clone)/ImageBG";
    const string LoginPerDay = "Canvas_AlwaysUI/PromptUI/LoginRewardPerDay(Clone)/ImageBG";
    const string Offline = "Canvas_AlwaysUI/PromptUI/OffLineMoney(Clone)";
    const string Obstacle = "Canvas_AlwaysUI/PromptUI/ObstacleCleanConfirm(Clone)";
    const string MapRows = "Canvas_AlwaysUI/UI/MapSelect(Clone)/BG/Gridlayout/ViewPort/Content";
    const string Setting = "Canvas_AlwaysUI/UI/SettingPop(Clone)/Image_BG";

    /// <summary>A change of coins, give or take what the staff and the clock may pay meanwhile.</summary>
    static void AssertNear(double expected, double actual)
    {
        // Both values are rounded to whole coins first; AssertNear takes the expected value first
        // while AssertChangedBy takes the actual change first, so 2 × 617.4 = 1234.8 is compared
        // as 1235.
        GameHost.AssertChangedBy((long)Math.Round(actual), (long)Math.Round(expected), GameHost.Meanwhile());
    }

    /// <summary>A finished first run that has quit; returns its data folder.</summary>
    static string FinishedFirstRun()
    {
        // Quit runs before the host is disposed and DataDir is read after it, so the returned
        // folder holds the finished tutorial and the quit time.
        using (var host = new GameHost())
        {
            host.FinishTutorial();
            host.Quit();
            return host.DataDir;
        }
    }

    /// <summary>Moves the saved quit time back by the given seconds.</summary>
    static void AwayFor(string dataDir, long seconds)
    {
        JsonObject prefs = GameHost.Prefs(dataDir);
        // The full key is not fixed here, so the first key ending in OfflineTime is used; First
        // throws if there is none.
        string key = prefs.Select(p => p.Key).First(k => k.EndsWith("OfflineTime"));
        // The entry at index 1 of that pref holds the value as text wrapped in <long> tags; only
        // the digits are parsed.
        long quit = long.Parse(Regex.Match(prefs[key][1].GetValue<string>(), "<long>(\\d+)</long>").Groups[1].Value);
        // Moving the quit time back makes the next start count that much more absence, so 3 * 3600
        // adds three hours away.
        GameHost.SetPref(dataDir, key, "long", (quit - seconds).ToString());
    }

    /// <summary>The login reward was last taken yesterday, after count days.</summary>
    static void LastLoginYesterday(string dataDir, int count)
    {
        DateTime y = DateTime.Now.AddDays(-1);
        // Date parts go in without zero padding and the time is fixed at midnight, followed by "|"
        // and the count of days already taken.
        GameHost.SetPref(dataDir, "__LogineReward__{id}", "string", string.Format("{0}-{1}-{2} 0:0:0|{3}", y.Year, y.Month, y.Day, count));
    }

    /// <summary>Taps the rubble at the path under the first obstacle and waits for its dialog.</summary>
    static void TapRubble(GameHost host, string rubble)
    {
        // rubble is "row/name" under the first obstacle, so "1/Rubble_01" becomes
        // BuildingRoot/Obstacle_01(Clone)/1/Rubble_01(Clone).
        host.Run("click BuildingRoot/Obstacle_01(Clone)/" + rubble + "(Clone)");
        host.Run("wait 1");
    }

    static void OpenMapList(GameHost host)
    {
        host.Run("click Canvas_AlwaysUI/UI/MainUI(Clone)/Top/Right/Map/Button");
        host.Run("wait 1");
    }

    static void OpenSettings(GameHost host)
    {
        host.Run("click Canvas_AlwaysUI/UI/MainUI(Clone)/Top/Right/Setting/Button");
        host.Run("wait 1");
    }

    /// <summary>
    /// With one day taken yesterday, day 1 shows as taken and day 2 offers 20 diamonds through the
    /// ad; the ad pays 20 and a restart the same day offers nothing.
    /// </summary>
    [Fact]
    public void LoginRewardOfTheNextDayPaysDoubleAfterTheAdAndOnlyOnce()
    {
        string dataDir = FinishedFirstRun();
        LastLoginYesterday(dataDir, 1);
        using (var host = new GameHost(dataDir))
        {
            // Eight seconds give the start-up prompts time to open.
            host.Run("wait 8");
            string dialog = host.Run("show " + Login8);
            Assert.Contains("RewardGrid/1/Image_IsGet", dialog);
            Assert.DoesNotContain("RewardGrid/2/Image_IsGet", dialog);
            Assert.Contains("DoublePanel/Bg/Text \"X20\"", dialog);
            host.Run("click " + Login8 + "/Button_Double");
            host.Run("wait 4");
            Assert.Contains("Text_Diamond \"20\"", host.Run("show " + GameHost.TopBar));
            Assert.StartsWith("no active object", host.Run("show " + Login8));
            host.Quit();
        }
        using (var host = new GameHost(dataDir))
        {
            host.Run("wait 8");
            Assert.DoesNotContain("LoginReward", host.Run("show Canvas_AlwaysUI/PromptUI"));
            Assert.Contains("Text_Diamond \"20\"", host.Run("show " + GameHost.TopBar));
        }
    }

    /// <summary>
    /// A count of 8 moves past the 8-day grid to the per-day dialog: 1000 coins, or 2K through the
    /// ad; NoAdv pays 1000.
    /// </summary>
    [Fact]
    public void LoginRewardPastEightDaysShowsWhatItPaysAndACardLevelsUp()
    {
        string dataDir = FinishedFirstRun();
        LastLoginYesterday(dataDir, 8);
        using (var host = new GameHost(dataDir))
        {
            host.Run("wait 8");
            string dialog = host.Run("show " + LoginPerDay);
            Assert.Contains("ImageRewardBG/Text_Num \"X1000\"", dialog);
            Assert.Contains("DoublePanel/Bg/Text_Num \"X2K\"", dialog);
            long before = host.SettledCoins();
            host.Run("click " + LoginPerDay + "/Button_NoAdv");
            host.Run("wait 4");
            AssertNear(1000, host.SettledCoins() - before);
            host.Quit();
        }
        // Back at count 3 the 8-day dialog returns, and its reward is a card shown as Lv0+1 in
        // CardStatusPop.
        LastLoginYesterday(dataDir, 3);
        using (var host = new GameHost(dataDir))
        {
            host.Run("wait 8");
            host.Run("click " + Login8 + "/Button_NoAdv");
            host.Run("wait 3");
            Assert.Contains("Text_Count \"Lv0+1\"", host.Run("show Canvas_AlwaysUI/PromptUI/CardStatusPop(Clone)"));
        }
    }

    [Fact]
    public void OfflineIncomeIsCappedAndTheAdDoublesItThenTheLoginRewardFollows()
    {
        string dataDir = FinishedFirstRun();
        // Three hours away against a 2-hour maximum: the dialog must state both and pay for two
        // hours only.
        AwayFor(dataDir, 3 * 3600);
        // The login date is moved back too, so the login reward dialog must follow once offline
        // income is taken.
        LastLoginYesterday(dataDir, 1);
        using (var host = new GameHost(dataDir))
        {
            host.Run("wait 8");
            string dialog = host.Run("show " + Offline);
            Assert.Contains("You were away 3h 0m; only 2h 0m count.", dialog);
            Assert.Contains("Max offline time 2h 0m", dialog);
            double earned = GameHost.Amount(host.Run("show " + Offline + "/BG_Money/Money/Text"));
            Assert.True(earned > 0);
            // The ad amount is checked as twice the plain one, rounded, within the Meanwhile
            // allowance.
            AssertNear(2 * earned, GameHost.Amount(host.Run("show " + Offline + "/BG_Money/MoneyDouble/BG/Text")));
            long before = host.SettledCoins();
            host.Run("click " + Offline + "/BG_Money/Btn_GetAdv");
            host.Run("wait 4");
            AssertNear(2 * earned, host.SettledCoins() - before);
            Assert.Contains("LoginReward8day", host.Run("show Canvas_AlwaysUI/PromptUI"));
        }
    }

    [Fact]
    public void OfflineUnderTenMinutesShowsNothingAndContinuePaysOnce()
    {
        string dataDir = FinishedFirstRun();
        // Five minutes away is under the ten-minute threshold, so no offline dialog opens.
        AwayFor(dataDir, 300);
        using (var host = new GameHost(dataDir))
        {
            host.Run("wait 8");
            Assert.DoesNotContain("OffLineMoney", host.Run("show Canvas_AlwaysUI/PromptUI"));
            host.Quit();
        }
        // This call reads the quit time the previous host just saved, so the next start sees 30
        // minutes away.
        AwayFor(dataDir, 1800);
        using (var host = new GameHost(dataDir))
        {
            host.Run("wait 8");
            Assert.Contains("You were away 0h 30m", host.Run("show " + Offline));
            double earned = GameHost.Amount(host.Run("show " + Offline + "/BG_Money/Money/Text"));
            Assert.True(earned > 0);
            long before = host.SettledCoins();
            host.Run("click " + Offline + "/Button_continue");
            host.Run("wait 4");
            AssertNear(earned, host.SettledCoins() - before);
            // LastLoginYesterday is not called here, so no login reward dialog is expected after
            // the offline one closes.
            Assert.DoesNotContain("LoginReward", host.Run("show Canvas_AlwaysUI/PromptUI"));
        }
    }

    [Fact]
    public void ObstaclePaidClearsAtZeroAndStaysGone()
    {
        string dataDir;
        using (var host = new GameHost())
        {
            dataDir = host.DataDir;
            host.FinishTutorial();
            TapRubble(host, "1/Rubble_01");
            string dialog = host.Run("show " + Obstacle);
            Assert.Contains("BtnBuild/Image/NeedMoney \"1K\"", dialog);
            // The first obstacle costs 1K and takes one minute, and the build button is active
            // with the coins a finished tutorial leaves.
            Assert.Contains("Text_Time \"01:00\"", dialog);
            Assert.Contains("ObjIcon sprite=Icon_TV", dialog);
            Assert.DoesNotContain("BtnBuild [not interactable]", dialog);
            long before = host.SettledCoins();
            host.Run("click " + Obstacle + "/ImageBG/BtnBuild");
            host.Run("wait 1");
            // Paying swaps the build button for an ad skip button and takes 1000 coins.
            Assert.Contains("BtnSkipAdv", host.Run("show " + Obstacle));
            AssertNear(-1000, host.SettledCoins() - before);
            // A 60-second countdown appears under PromptRootPoint on the top UI.
            Assert.Contains("PromptRootPoint/60/TimeIndicator_fill", host.Run("show Canvas_AlwaysUI/UI/PlayerTopUI(Clone)"));
            host.Run("click " + Obstacle + "/BG");
            // 61 seconds outlast the countdown, so the rubble must be gone.
            host.Run("wait 61");
            Assert.DoesNotContain("Rubble_01", host.Run("show BuildingRoot/Obstacle_01(Clone)"));
            host.Quit();
        }
        using (var host = new GameHost(dataDir))
        {
            host.Run("wait 6");
            Assert.DoesNotContain("Rubble_01", host.Run("show BuildingRoot/Obstacle_01(Clone)"));
            host.Run("click BuildingRoot/5/Lounge_1(Clone)");
            host.Run("wait 2");
            string rows = host.Run("show Canvas_AlwaysUI/UI/BuildingPop(Clone)/Bg/BuildingContent/BuildLayout");
            // After the restart the rubble stays gone and no lounge row shows Image_Lock.
            Assert.DoesNotContain("Image_Lock", rows);
        }
    }

    [Fact]
    public void ObstacleButtonIsOffForTooFewCoinsOrAnUnclearedEarlierOneAndTheAdCutsThirtyMinutes()
    {
        string dataDir = FinishedFirstRun();
        // 500 coins is below the 1K price, so the build button is off and a click does nothing.
        GameHost.SetPref(dataDir, "{id}PlayerCoin", "long", "500");
        using (var host = new GameHost(dataDir))
        {
            host.Run("wait 6");
            TapRubble(host, "1/Rubble_01");
            Assert.Contains("BtnBuild [not interactable]", host.Run("show " + Obstacle));
            host.Run("click " + Obstacle + "/ImageBG/BtnBuild");
            host.Run("wait 1");
            Assert.DoesNotContain("BtnSkipAdv", host.Run("show " + Obstacle));
            host.Quit();
        }
        // 9000 coins would be enough, but the second rubble stays off while the first is
        // uncleared.
        GameHost.SetPref(dataDir, "{id}PlayerCoin", "long", "9000");
        using (var host = new GameHost(dataDir))
        {
            host.Run("wait 6");
            TapRubble(host, "2/Rubble_02");
            Assert.Contains("BtnBuild [not interactable]", host.Run("show " + Obstacle));
            host.Quit();
        }
        // The saved obstacle list now holds 1, which lets the second rubble be paid.
        GameHost.SetPref(dataDir, "===Obstacle{id}==", "ArrayOfInt", "<int>1</int>");
        using (var host = new GameHost(dataDir))
        {
            host.Run("wait 6");
            TapRubble(host, "2/Rubble_02");
            host.Run("click " + Obstacle + "/ImageBG/BtnBuild");
            // The skip ad follows the payment at once; the regex accepts 30:00 or a few seconds
            // under it, and the rubble is still there.
            host.Run("click " + Obstacle + "/ImageBG/BtnSkipAdv");
            host.Run("wait 1");
            Assert.Matches("Text_Time \"(30:00|29:5\\d)\"", host.Run("show " + Obstacle));
            Assert.Contains("Rubble_02", host.Run("show BuildingRoot/Obstacle_01(Clone)"));
        }
    }

    [Fact]
    public void MapUpgradeWithEnoughCoinsAndMedalsReloadsTheMapAtTheNextLevel()
    {
        string dataDir = FinishedFirstRun();
        // 25000 coins and 2 medals meet the next level's price; the row at index 1 is that level.
        GameHost.SetPref(dataDir, "{id}PlayerCoin", "long", "25000");
        GameHost.SetPref(dataDir, "{id}MedalCount", "unsignedInt", "2");
        using (var host = new GameHost(dataDir))
        {
            host.Run("wait 6");
            OpenMapList(host);
            string list = host.Run("show " + MapRows);
            Assert.Contains("Text_Status \"In use\"", list);
            Assert.Contains("Text_Name \"City Station\"", list);
            Assert.Contains("Image/Text \"Income +50%\"", list);
            Assert.DoesNotContain("[not interactable]", list);
            long before = host.SettledCoins();
            host.Run("click " + MapRows + "/MapLevel(Clone)[1]/Button_lock");
            // Eight seconds let the map reload: Floor_02 and Lounge_2 replace the first map's
            // models and 20000 coins are charged.
            host.Run("wait 8");
            Assert.Contains("Floor_02(Clone)", host.Run("show BuildingRoot"));
            Assert.Contains("Lounge_2(Clone)", host.Run("show BuildingRoot/5"));
            AssertNear(-20000, host.SettledCoins() - before);
            // The old map's firemen went with it: no call's emoji is left over one of them (a fireman's own lasts a frame).
            var seconds = new System.Collections.Generic.List<string>();
            // 240 one-second steps go into a single Run call, and the combined answer must never
            // contain Emoji_head.
            for (int i = 0; i < 240; i++)
            {
                seconds.AddRange(new[] { "wait 1", "show Canvas_AlwaysUI/UI/PlayerTopUI(Clone)/PromptRootPoint" });
            }
            Assert.DoesNotContain("Emoji_head", host.Run(seconds.ToArray()));
            OpenMapList(host);
            list = host.Run("show " + MapRows);
            // The old map is now listed as Unlocked and the new one as In use.
            Assert.Contains("Text_Status \"Unlocked\"", list);
            Assert.Contains("Text_Status \"In use\"", list);
        }
    }

    [Fact]
    public void MapLevelOutOfReachCannotBeBought()
    {
        string dataDir = FinishedFirstRun();
        GameHost.SetPref(dataDir, "{id}PlayerCoin", "long", "25000");
        using (var host = new GameHost(dataDir))
        {
            host.Run("wait 6");
            OpenMapList(host);
            // Coins alone are not enough: with no medals set, the button is off and clicking it
            // leaves Floor_01.
            Assert.Contains("Button_lock [not interactable]", host.Run("show " + MapRows));
            host.Run("click " + MapRows + "/MapLevel(Clone)[1]/Button_lock");
            host.Run("wait 2");
            Assert.Contains("Floor_01(Clone)", host.Run("show BuildingRoot"));
            host.Quit();
        }
        // 19000 coins, under the 20000 price, keep the button off even with two medals.
        GameHost.SetPref(dataDir, "{id}PlayerCoin", "long", "19000");
        GameHost.SetPref(dataDir, "{id}MedalCount", "unsignedInt", "2");
        using (var host = new GameHost(dataDir))
        {
            host.Run("wait 6");
            OpenMapList(host);
            Assert.Contains("Button_lock [not interactable]", host.Run("show " + MapRows));
        }
    }

    [Fact]
    public void SettingsTogglesMuteAndAreKeptAcrossARestart()
    {
        string dataDir;
        using (var host = new GameHost())
        {
            dataDir = host.DataDir;
            host.FinishTutorial();
            OpenSettings(host);
            string dialog = host.Run("show " + Setting);
            Assert.Contains("Toggle_Music [on]", dialog);
            Assert.Contains("Toggle_sound [on]", dialog);
            // Music and sound start on; turning music off stops the BG_Station track, as the host
            // log records.
            host.Run("click " + Setting + "/musicbg/Toggle_Music");
            host.Run("click " + Setting + "/Soundbg/Toggle_sound");
            Assert.Contains("MasterAudio stop BG_Station", host.Log.ToString());
            host.Quit();
        }
        using (var host = new GameHost(dataDir))
        {
            host.Run("wait 6");
            // After restart the log must show no BG_Station play, so the muted setting applies
            // from the start.
            Assert.DoesNotContain("play BG_Station", host.Log.ToString());
            OpenSettings(host);
            string dialog = host.Run("show " + Setting);
            Assert.Contains("Toggle_Music [off]", dialog);
            Assert.Contains("Toggle_sound [off]", dialog);
            host.Run("click " + Setting + "/musicbg/Toggle_Music");
            host.Run("wait 1");
            Assert.Contains("play BG_Station", host.Log.ToString());
            // Music on again plays BG_Station, but sound stays off, so the toggle click itself
            // plays no Click sound.
            Assert.DoesNotContain("play Click", host.Log.ToString());
        }
    }
}
