// Random and double-money events, double income, speed-up and fast charge.
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// Checks the game's timed boosts by driving a GameHost with text commands (show, click, press,
/// release, wait) and reading the text each show returns: the double-money event buff, the ad-fed
/// double-income timer, the hold-to-speed-up energy gauge and the fast-charge refill. Seconds, Fill
/// and Diamonds each pull one number out of a show answer, and the tests compare those numbers
/// before and after waits, so most checks are ranges that leave room for the time the commands
/// themselves take. Tests that check saving quit the first host and open a second one on the same
/// DataDir.
/// </summary>
public class BoostTests
{
    /// <summary>
    /// Object paths as show and click take them; "(Clone)" is the name Unity gives an instantiated
    /// prefab, so these paths exist only while that prefab is in the scene.
    /// </summary>
    const string Main = "Canvas_AlwaysUI/UI/MainUI(Clone)";
    const string EventPop = "Canvas_AlwaysUI/UI/EventPop(Clone)/View";
    const string DoubleIncome = "Canvas_AlwaysUI/UI/Double_Income(Clone)";
    const string FastCharge = "Canvas_AlwaysUI/UI/SupplementSPD(Clone)";

    /// <summary>The seconds of the first "mm:ss" or "h:mm:ss" text in a show answer.</summary>
    static int Seconds(string shown)
    {
        // The hour group is optional, so "\"04:59\"" gives 4*60+59 = 299 and "\"1:00:00\"" gives
        // 3600; only quoted text matches, so the number comes from a displayed label.
        Match m = Regex.Match(shown, "\"(?:(\\d+):)?(\\d+):(\\d+)\"");
        // The whole answer is the failure message, so a missing timer shows what was printed
        // instead.
        Assert.True(m.Success, shown);
        return (m.Groups[1].Success ? int.Parse(m.Groups[1].Value) * 3600 : 0) + int.Parse(m.Groups[2].Value) * 60 + int.Parse(m.Groups[3].Value);
    }

    /// <summary>The energy gauge's fill in a show answer.</summary>
    static float Fill(string shown)
    {
        // Invariant culture makes '.' the decimal point whatever the machine's locale, so
        // "fill=0.81" parses as 0.81 everywhere.
        Match m = Regex.Match(shown, "Image_Rate fill=([0-9.]+)");
        Assert.True(m.Success, shown);
        return float.Parse(m.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture);
    }

    static int Diamonds(string shown)
    {
        // If no diamond text is found, Groups[1].Value is empty and int.Parse throws, which fails
        // the calling test.
        return int.Parse(Regex.Match(shown, "Text_Diamond \"(\\d+)\"").Groups[1].Value);
    }

    /// <summary>
    /// Precondition: the event column must already offer the double-money icon, which the first
    /// assertion checks; the waits let the popup open and the ad's reward start the buff before the
    /// caller reads Image_DoubleBuff.
    /// </summary>
    static void StartDoubleMoneyBuff(GameHost host)
    {
        Assert.Contains("EventIcon_Double(Clone)", host.Run("show " + Main + "/EventRight"));
        host.Run("click " + Main + "/EventRight/EventBtn");
        host.Run("wait 1");
        host.Run("click " + EventPop + "/Button_Adv");
        host.Run("wait 2");
    }

    /// <summary>
    /// Each click on the dialog's button counts as one watched ad; the half-second wait lets each
    /// reward land before the next click.
    /// </summary>
    static void WatchDoubleIncomeAds(GameHost host, int count)
    {
        for (int i = 0; i < count; i++)
        {
            host.Run("click " + DoubleIncome + "/View/Button");
            host.Run("wait 0.5");
        }
    }

    /// <summary>
    /// Baseline income is 870/h; the event offers +8.7K, ten times that, and accepting it doubles
    /// income to 1.74K/h for a buff of about 300 seconds.
    /// </summary>
    [Fact]
    public void DoubleMoneyEventDoublesTheIncomeAndIsKeptAcrossARestart()
    {
        string dataDir;
        using (var host = new GameHost())
        {
            // The folder is kept so the second host resumes from what the first one saved.
            dataDir = host.DataDir;
            host.FinishTutorial();
            Assert.Contains("\"870 /h\"", host.Income());
            Assert.Contains("EventIcon_Double(Clone)", host.Run("show " + Main + "/EventRight"));
            host.Run("click " + Main + "/EventRight/EventBtn");
            host.Run("wait 1");
            string dialog = host.Run("show " + EventPop);
            Assert.Contains("TitleName \"Double money\"", dialog);
            Assert.Contains("Image sprite=Npc_Mayor", dialog);
            Assert.Contains("Text_Money \"+8.7K\"", dialog);
            host.Run("click " + EventPop + "/Button_Adv");
            host.Run("wait 2");
            // The buff starts near 300 seconds; after the 2-second wait and command overhead it
            // must read 290 to 299.
            Assert.InRange(Seconds(host.Run("show " + Main + "/Image_DoubleBuff")), 290, 299);
            Assert.Contains("\"1.74K /h\"", host.Income());
            host.Quit();
        }
        using (var host = new GameHost(dataDir))
        {
            host.Run("wait 3");
            // The lower bound of 280 widens the window to cover the restart on top of the 3-second
            // wait.
            Assert.InRange(Seconds(host.Run("show " + Main + "/Image_DoubleBuff")), 280, 299);
            Assert.Contains("\"1.74K /h\"", host.Income());
            // 305 seconds outlast any remaining time of at most 299, so the buff must be gone and
            // income back at 870/h.
            host.Run("wait 305");
            Assert.StartsWith("no active object", host.Run("show " + Main + "/Image_DoubleBuff"));
            Assert.Contains("\"870 /h\"", host.Income());
        }
    }

    [Fact]
    public void NoReArmsTheEventAndTheRandomEventsAdPaysItsReward()
    {
        using (var host = new GameHost())
        {
            host.FinishTutorial();
            string column = "";
            // Waits up to 40 seconds, one per step, until a gift or diamond event joins the
            // column; the double-money icon is asserted after the loop, so it must still be
            // offered when the other appears.
            for (int i = 0; i < 40 && !column.Contains("EventIcon_Gift") && !column.Contains("EventIcon_Diamond"); i++)
            {
                host.Run("wait 1");
                column = host.Run("show " + Main + "/EventRight");
            }
            Assert.Contains("EventRight/EventBtn/Effect/EventIcon_Double(Clone)", column);
            host.Run("click " + Main + "/EventRight/EventBtn");
            host.Run("wait 1");
            Assert.Contains("TitleName \"Double money\"", host.Run("show " + EventPop));
            // Declining with Button_No must close the popup and drop the double-money icon from
            // the column.
            host.Run("click " + EventPop + "/Button_No");
            host.Run("wait 1");
            Assert.StartsWith("no active object", host.Run("show " + EventPop));
            Assert.DoesNotContain("EventIcon_Double", host.Run("show " + Main + "/EventRight"));

            // The second event button holds the random event the loop waited for.
            host.Run("click " + Main + "/EventRight/EventBtn (1)");
            host.Run("wait 1");
            string dialog = host.Run("show " + EventPop);
            // The random event pays either coins (+635, Money_2 sprite) or diamonds (+5, Diamond
            // sprite); the title decides which branch of checks runs.
            bool coins = dialog.Contains("TitleName \"Thank-you gift\"");
            Assert.Contains(coins ? "Text_Money \"+635\"" : "Text_Money \"+5\"", dialog);
            Assert.Contains(coins ? "ImageIcon sprite=Money_2" : "ImageIcon sprite=Diamond", dialog);
            // Coins are settled just before the ad so the 635 can be isolated, with Meanwhile
            // allowing for income during the 4-second wait.
            long money = host.SettledCoins();
            host.Run("click " + EventPop + "/Button_Adv");
            host.Run("wait 4");
            if (coins)
            {
                GameHost.AssertChangedBy(host.SettledCoins() - money, 635, GameHost.Meanwhile());
            }
            else
            {
                // A finished tutorial leaves zero diamonds, so the reward shows as exactly 5.
                Assert.Contains("Text_Diamond \"5\"", host.Run("show " + GameHost.TopBar));
            }

            // Eight seconds later the double-money event must be offered again.
            host.Run("wait 8");
            Assert.Contains("EventIcon_Double(Clone)", host.Run("show " + Main + "/EventRight"));
        }
    }

    [Fact]
    public void DoubleIncomeAdsAddTimeAndEveryFifthPaysDiamonds()
    {
        string dataDir;
        // "--double-income" is passed to the game; with it the bottom bar shows Btn_people and no
        // Hasten, the reverse of the default run in the speed-up test.
        using (var host = new GameHost(null, "--double-income"))
        {
            dataDir = host.DataDir;
            host.FinishTutorial();
            string bottom = host.Run("show " + Main + "/Bottom");
            Assert.Contains("Bottom/Right/Btn_people", bottom);
            Assert.DoesNotContain("Hasten", bottom);
            host.Run("click " + Main + "/Bottom/Right/Btn_people");
            host.Run("wait 1");
            string dialog = host.Run("show " + DoubleIncome);
            // Two objects share the name Text_TimeLast: the remaining time and the ad counter out
            // of 5.
            Assert.Contains("Text_TimeLast \"00:00\"", dialog);
            Assert.Contains("Text_TimeLast \"0/5\"", dialog);

            WatchDoubleIncomeAds(host, 4);
            dialog = host.Run("show " + DoubleIncome);
            // Four ads make one hour, so each adds 900 seconds: 4 × 900 = 3600, less a few seconds
            // of waits.
            Assert.InRange(Seconds(dialog), 3590, 3600);
            Assert.Contains("Text_TimeLast \"4/5\"", dialog);
            Assert.Contains("Text_Diamond \"0\"", host.Run("show " + GameHost.TopBar));
            // The fifth ad completes the count: the counter wraps to 0/5, 40 diamonds are paid and
            // income shows doubled at 1.74K/h.
            WatchDoubleIncomeAds(host, 1);
            host.Run("wait 3");
            Assert.Contains("Text_TimeLast \"0/5\"", host.Run("show " + DoubleIncome));
            string bar = host.Run("show " + GameHost.TopBar);
            Assert.Contains("Text_Diamond \"40\"", bar);
            Assert.Contains("\"1.74K /h\"", bar);
            host.Run("click " + DoubleIncome + "/Bg");
            host.Run("wait 1");
            // Five ads add 5 × 900 = 4500 seconds; once the dialog is closed through Bg the timer
            // shows on the bottom bar's Image.
            Assert.InRange(Seconds(host.Run("show " + Main + "/Bottom/Right/Image")), 4480, 4500);
            host.Quit();
        }
        using (var host = new GameHost(dataDir, "--double-income"))
        {
            host.Run("wait 3");
            // The lower bound of 4400 covers the restart; doubled income returns with the timer.
            Assert.InRange(Seconds(host.Run("show " + Main + "/Bottom/Right/Image")), 4400, 4500);
            Assert.Contains("\"1.74K /h\"", host.Income());
        }
    }

    [Fact]
    public void DoubleIncomeOutlivesTheEventBuffEndsOnTimeAndIsCapped()
    {
        using (var host = new GameHost(null, "--double-income"))
        {
            host.FinishTutorial();
            StartDoubleMoneyBuff(host);
            host.Run("click " + Main + "/Bottom/Right/Btn_people");
            host.Run("wait 1");
            // Two ads give 1800 seconds of doubled income, longer than the event buff's roughly
            // 300.
            WatchDoubleIncomeAds(host, 2);
            host.Run("click " + DoubleIncome + "/Bg");
            // The event buff has ended, yet income stays at 1.74K/h, held by the double-income
            // timer alone.
            host.Run("wait 305");
            Assert.StartsWith("no active object", host.Run("show " + Main + "/Image_DoubleBuff"));
            Assert.Contains("\"1.74K /h\"", host.Income());
            host.Run("wait 600");
            // About 906 seconds have passed since the ads, so 1800 − 906 ≈ 894 remain, inside 880
            // to 900.
            Assert.InRange(Seconds(host.Run("show " + Main + "/Bottom/Right/Image")), 880, 900);
            Assert.Contains("\"1.74K /h\"", host.Income());

            // 900 more seconds run the timer out: the Image shows Text_info instead of a timer and
            // income returns to 870/h.
            host.Run("wait 900");
            string right = host.Run("show " + Main + "/Bottom/Right");
            Assert.Contains("Image/Text_info", right);
            // The trailing space keeps the "Image/Text_info" path from matching the timer's
            // "Image/Text".
            Assert.DoesNotContain("Image/Text ", right);
            Assert.Contains("\"870 /h\"", host.Income());

            host.Run("click " + Main + "/Bottom/Right/Image");
            host.Run("wait 1");
            // Seventeen ads would be 17 × 900 = 15300 seconds, but the timer must read about
            // 14400, four hours, so time past that is dropped.
            WatchDoubleIncomeAds(host, 17);
            Assert.InRange(Seconds(host.Run("show " + DoubleIncome)), 14390, 14400);
        }
    }

    [Fact]
    public void HoldingSpeedUpRunsTheGameThreeTimesAsFastAndEnergyIsKept()
    {
        string dataDir;
        float refilled;
        using (var host = new GameHost())
        {
            dataDir = host.DataDir;
            host.FinishTutorial();
            string bottom = host.Run("show " + Main + "/Bottom");
            Assert.Contains("Bottom/Hasten", bottom);
            Assert.DoesNotContain("Bottom/Right", bottom);
            // The buff timer serves as a game clock: its drop over a 5-second wait shows how fast
            // game time runs.
            StartDoubleMoneyBuff(host);
            int before = Seconds(host.Run("show " + Main + "/Image_DoubleBuff"));

            host.Run("press " + Main + "/Bottom/Hasten");
            host.Run("wait 5");
            int held = Seconds(host.Run("show " + Main + "/Image_DoubleBuff"));
            // Five real seconds held should take about 15 off the timer, three times normal,
            // within 13 to 16.
            Assert.InRange(before - held, 13, 16);
            Assert.Contains("Camera_Effect/ScreenGlow", host.Run("show CameraRoot"));
            float drained = Fill(host.Run("show " + Main + "/Bottom/Dashboard"));
            // Five held seconds must leave the gauge at 0.79 to 0.84.
            Assert.InRange(drained, 0.79f, 0.84f);
            host.Run("release " + Main + "/Bottom/Hasten");
            // Re-read after release so the refill below is measured from the moment the button
            // lets go.
            drained = Fill(host.Run("show " + Main + "/Bottom/Dashboard"));
            host.Run("wait 5");
            // Released, the same 5 seconds take only 4 to 6 off the timer: normal speed again.
            Assert.InRange(held - Seconds(host.Run("show " + Main + "/Image_DoubleBuff")), 4, 6);
            Assert.DoesNotContain("ScreenGlow", host.Run("show CameraRoot"));
            refilled = Fill(host.Run("show " + Main + "/Bottom/Dashboard"));
            // The gauge refills slowly while idle: 0.02 to 0.07 in 5 seconds.
            Assert.InRange(refilled - drained, 0.02f, 0.07f);
            host.Quit();
        }
        using (var host = new GameHost(dataDir))
        {
            host.Run("wait 0.3");
            // After restart the fill must match the saved value within 0.01, so the gauge is
            // restored from the save rather than reset.
            Assert.InRange(Fill(host.Run("show " + Main + "/Bottom/Dashboard")), refilled - 0.01f, refilled + 0.01f);
        }
    }

    [Fact]
    public void EmptyEnergyStopsTheSpeedUpAndFastChargeRefillsIt()
    {
        using (var host = new GameHost())
        {
            host.FinishTutorial();
            // Five rounds, one per fast charge; i is the charge about to be taken, so the counter
            // reads i − 1 beforehand.
            for (int i = 1; i <= 5; i++)
            {
                // In round 2 the button is let go after 27 seconds and the fast-charge popup must
                // not be open; it is opened by hand through HastenAdv, while the other rounds hold
                // for 32 seconds and expect the popup already open when the counter is read.
                if (i == 2)
                {
                    host.Run("press " + Main + "/Bottom/Hasten");
                    host.Run("wait 27");
                    host.Run("release " + Main + "/Bottom/Hasten");
                    host.Run("wait 1");
                    Assert.StartsWith("no active object", host.Run("show " + FastCharge));
                    Assert.Contains("Bottom/HastenAdv", host.Run("show " + Main + "/Bottom"));
                    host.Run("click " + Main + "/Bottom/HastenAdv");
                    host.Run("wait 1");
                }
                else
                {
                    host.Run("press " + Main + "/Bottom/Hasten");
                    host.Run("wait 32");
                    string bottom = host.Run("show " + Main + "/Bottom");
                    Assert.Contains("Bottom/HastenAdv", bottom);
                    // Energy ran out while held, so the glow is gone although the button was never
                    // released.
                    Assert.DoesNotContain("ScreenGlow", host.Run("show CameraRoot"));
                }
                Assert.Contains("Text_TimeLast \"" + (i - 1) + "/5\"", host.Run("show " + FastCharge));
                int diamonds = Diamonds(host.Run("show " + GameHost.TopBar));
                host.Run("click " + FastCharge + "/View/Button");
                host.Run("wait 3");
                Assert.StartsWith("no active object", host.Run("show " + FastCharge));
                // After the charge the dashboard must print no fill value at all.
                Assert.DoesNotContain("Image_Rate fill=", host.Run("show " + Main + "/Bottom/Dashboard"));
                // Only the fifth fast charge pays 40; a truck back from a call may add its 5 by chance (CGarage: 1 in 101 with no card).
                int extra = Diamonds(host.Run("show " + GameHost.TopBar)) - diamonds - (i < 5 ? 0 : 40);
                // The only extra allowed is the chance truck reward of 5; any other difference
                // fails.
                Assert.True(extra == 0 || extra == 5, "diamonds " + extra + " off");
            }
        }
    }
}
