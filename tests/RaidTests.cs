// The fire raid (list, team, the raid on the map, win and loss) and the medals.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// Each test starts its own host process on a fresh temporary data folder, so no save carries over
/// between tests unless a test hands its DataDir to a new host. The strings below are scene object
/// paths that the host's click and show commands take.
/// </summary>
public class RaidTests
{
    const string Medal = "Canvas_AlwaysUI/MiddleUI/GameInfoUI(Clone)/Medal";
    /// <summary>
    /// A row is picked by adding "[n]" to this path, with n counting from 0 down the raid list.
    /// </summary>
    const string Rows = "Canvas_AlwaysUI/UI/FireRaidPop(Clone)/Bg/BuildingContent/BuildLayout/Viewport/Content/FireRaidInfo(Clone)";
    const string Team = "Canvas_AlwaysUI/UI/FireUI(Clone)";
    /// <summary>
    /// Each card under this content object is a child named by a number. OpenRaid reads those
    /// numbers from the show output, and Go and the tests click them as path segments.
    /// </summary>
    const string Cards = Team + "/FireFightContent/Viewport/Content";
    const string Fight = "Canvas_AlwaysUI/UI/FireFightUI(Clone)";
    /// <summary>
    /// Won and Lost are matched as substrings of the PromptUI show output, which Result polls until
    /// some "_Dialog(Clone)" appears.
    /// </summary>
    const string Won = "Canvas_AlwaysUI/PromptUI/Success_Dialog(Clone)/ImageBG";
    const string Lost = "Canvas_AlwaysUI/PromptUI/Failed_Dialog(Clone)/ImageBG";

    /// <summary>Finishes the tutorial and opens common boxes (two ads each) until three kinds of cards, a common one among them, are owned.</summary>
    static GameHost PlayerWithCards()
    {
        var host = new GameHost();
        host.FinishTutorial();
        // At most eight boxes are opened. If three kinds with a common one are still not owned
        // after that, the loop falls through to the exception below.
        for (int box = 0; box < 8; box++)
        {
            host.Run("click Canvas_AlwaysUI/UI/MainUI(Clone)/Right/Btn_Card");
            host.Run("wait 1");
            string owned = host.Run("show Canvas_AlwaysUI/UI/StaffCardPop(Clone)");
            // Each owned kind shows one "/Image/Text_Lev " entry, so three matches means three
            // kinds. The second check needs one of them under the common card grid.
            if (Regex.Matches(owned, "/Image/Text_Lev ").Count >= 3 && owned.Contains("CardType_Common/CardGridContent/CardInfo(Clone)/Image/Text_Lev"))
            {
                host.Run("click Canvas_AlwaysUI/UI/StaffCardPop(Clone)/BG/Button_Close");
                host.Run("wait 1");
                return host;
            }
            host.Run("click Canvas_AlwaysUI/UI/StaffCardPop(Clone)/BG/Button_GetCard");
            // Clicks the common box's ad button three times, a second apart.
            for (int ad = 0; ad < 3; ad++)
            {
                host.Run("wait 1");
                host.Run("click Canvas_AlwaysUI/UI/BoxShop(Clone)/BG/Content/Box_Common/Button_Adv");
            }
            // One Continue per card status prompt; four are dismissed for each box.
            for (int card = 0; card < 4; card++)
            {
                host.Run("wait 1");
                host.Run("click Canvas_AlwaysUI/PromptUI/CardStatusPop(Clone)/Button_Continue");
            }
            host.Run("wait 1");
            // Closing the box view returns to the main UI, so the next pass can reopen the card
            // dialog and count again.
            host.Run("click Canvas_AlwaysUI/UI/BoxOpen(Clone)/BG/Button_Close");
            host.Run("wait 1");
        }
        throw new Exception("too few kinds of cards");
    }

    /// <summary>Opens the raid list and the team choice of the row at the index; the cards offered, strongest first.</summary>
    static List<string> OpenRaid(GameHost host, int row)
    {
        host.Run("click Canvas_AlwaysUI/UI/MainUI(Clone)/Right/Btn_Raid");
        host.Run("wait 1");
        host.Run("click " + Rows + "[" + row + "]");
        host.Run("wait 1");
        // Captures the numeric child name of every card that shows a power value. The names come
        // back in the order the show printed them, which the summary above calls strongest first.
        return Regex.Matches(host.Run("show " + Cards), "Content/(\\d+)/Image_Power_Bg/Text_Power").Select(m => m.Groups[1].Value).ToList();
    }

    /// <summary>Chooses the cards, goes and waits for the result dialog; returns what PromptUI shows.</summary>
    static string Go(GameHost host, IEnumerable<string> cards)
    {
        // The cards are clicked in the order given. What the team keeps follows the game's own
        // selection rules, which RaidListLocksAndTeamChoiceRules checks.
        foreach (string card in cards)
        {
            host.Run("click " + Cards + "/" + card + "/Image_IconBG");
        }
        host.Run("click " + Team + "/Button_Go");
        return Result(host);
    }

    /// <summary>Takes the reward of a won raid and waits until it is paid.</summary>
    static void CloseWonDialog(GameHost host)
    {
        host.Run("click " + Won + "/ButtonOk");
        host.Run("wait 5");
    }

    /// <summary>
    /// Polls up to 20 times, letting 5 s of game time pass each time. It returns the last output
    /// even if no dialog came up, so callers must assert on the content.
    /// </summary>
    static string Result(GameHost host)
    {
        string shown = "";
        // Because shown starts empty, the loop runs at least once before the dialog check can stop
        // it.
        for (int i = 0; i < 20 && !shown.Contains("_Dialog(Clone)"); i++)
        {
            host.Run("wait 5");
            shown = host.Run("show Canvas_AlwaysUI/PromptUI");
        }
        return shown;
    }

    /// <summary>The number the text at the path starts with ("1.2K" is 1200).</summary>
    static int Number(string shown, string path)
    {
        // Escaping keeps "(Clone)" and dots literal. The match must be the path, a space, then a
        // quoted number. For example, Text_Power "1.2K" gives 1.2 × 1000 = 1200, and the int cast
        // truncates. With no match, Groups[1] is empty and double.Parse throws a FormatException.
        Match m = Regex.Match(shown, Regex.Escape(path) + " \"([\\d.]+)(K?)");
        return (int)(double.Parse(m.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture) * (m.Groups[2].Value == "K" ? 1000 : 1));
    }

    [Fact]
    public void RaidWinPaysItsRewardAndMedalAndPassesTheLevel()
    {
        using (var host = PlayerWithCards())
        {
            List<string> cards = OpenRaid(host, 0);
            string list = host.Run("show Canvas_AlwaysUI/UI/FireRaidPop(Clone)");
            Assert.Contains("Text_Level \"Level:1-1\"", list);
            Assert.Contains("DiamondReward/Image sprite=CashIcon", list);
            Assert.Contains("Reward/Image_BoxReward sprite=Box_Common", list);
            // Only the ending of the reset countdown label is checked, since the time left in
            // front of it varies.
            Assert.Contains("后重置\"", list);
            string team = host.Run("show " + Team);
            // Before any card is chosen, the team view shows full fire HP, the 30 s limit, a
            // disabled Go button and an empty second slot.
            Assert.Contains("Text_Fire_hp \"450\"", team);
            Assert.Contains("Text_Time \"30s\"", team);
            Assert.Contains("Button_Go [not interactable]", team);
            Assert.Contains("TeamSelectEmpty/2", team);

            // The click outputs are concatenated with the show, so a single string holds the team
            // state after both picks of the two strongest cards.
            team = host.Run("click " + Cards + "/" + cards[0] + "/Image_IconBG") + host.Run("click " + Cards + "/" + cards[1] + "/Image_IconBG") + host.Run("show " + Team);
            int power = Number(team, cards[0] + "/Image_Power_Bg/Text_Power") + Number(team, cards[1] + "/Image_Power_Bg/Text_Power");
            Assert.Equal(power, Number(team, "Text_PlayerPower"));
            Assert.DoesNotContain("TeamSelectEmpty/1", team);
            Assert.DoesNotContain("[not interactable]", team);
            // A second figure appears in the role showcase once two cards are picked.
            Assert.Contains("CameraRoleShow/2/", host.Run("show CameraRoleShow"));

            host.Run("click " + Team + "/Button_Go");
            host.Run("wait 4");
            string raid = host.Run("show " + Fight);
            Assert.Contains("Button_Fire", raid);
            Assert.Matches("Text_Fire_hp \"\\d+/450\"", raid);
            int time = Number(raid, "Text_Time");
            // Holds the fire button for 3 s of game time. The check below needs the shown time to
            // have dropped by at least 5 from the reading taken before the press.
            host.Run("press " + Fight + "/Button_Fire");
            host.Run("wait 3");
            host.Run("release " + Fight + "/Button_Fire");
            Assert.True(time - Number(host.Run("show " + Fight), "Text_Time") >= 5);

            string shown = Result(host);
            Assert.Contains(Won + "/ImageRewardBG/RewardContent(Clone)/ImageRewardIcon sprite=CashIcon", shown);
            Assert.Contains("Text_Num \"X2K\"", shown);
            Assert.Contains("ImageRewardIcon sprite=Icon_Medal", shown);
            // The top bar comes back with the tap and the reward is paid 2 s later; the staff or the clock's hour may pay meanwhile.
            MatchCollection bar = Regex.Matches(host.Run("click " + Won + "/ButtonOk", "show " + GameHost.TopBar, "wait 2.2", "show " + GameHost.TopBar), "Text_Money (\"[^\"]*\")");
            // The 2K reward is the lower bound. The extra 1200 above it leaves room for the staff
            // or hour payments the comment above mentions, e.g. 5.78K then 8.12K gives 2340, which
            // passes.
            Assert.InRange(GameHost.Amount(bar[1].Groups[1].Value) - GameHost.Amount(bar[0].Groups[1].Value), 2000, 3200);
            host.Run("wait 3");
            Assert.Contains("Medal/Text \"1\"", host.Run("show " + Medal));

            // Reopens the list on row 1 to see the first win's effects: the medal count, row 0
            // finished and row 1 unlocked.
            OpenRaid(host, 1);
            list = host.Run("show Canvas_AlwaysUI/UI/FireRaidPop(Clone)/Bg/BuildingContent");
            Assert.Contains("Medal_Text \"1\"", list);
            Assert.Contains("Image_Finish", host.Run("show " + Rows + "[0]"));
            Assert.DoesNotContain("Image_lock", host.Run("show " + Rows + "[1]"));
            team = host.Run("show " + Team);
            // Row 1's fire HP is 525, compared with 450 on row 0.
            Assert.Contains("Text_Fire_hp \"525\"", team);
            // Image_power/Text is the card's remaining fight count. The card that fought shows 4,
            // and a card that did not fight shows 5, the value the lost-raid test expects to stay
            // unchanged after a loss.
            Assert.Contains(cards[0] + "/Image_power/Text \"4\"", team);
            Assert.Contains(cards[2] + "/Image_power/Text \"5\"", team);
        }
    }

    [Fact]
    public void MedalDialogShowsTheTiersAndTheBonusCountsInTheIncomeAtOnce()
    {
        using (var host = PlayerWithCards())
        {
            // The click, the wait and the show are concatenated so one string holds the opened
            // medal dialog.
            string dialog = host.Run("click " + Medal) + host.Run("wait 1") + host.Run("show Canvas_AlwaysUI/PromptUI/MedalPop(Clone)");
            Assert.Contains("TextInfo (1) \"Medal income bonus now 0%\"", dialog);
            Assert.Contains("Text \">=1\"", dialog);
            Assert.Contains("Text_Info \"Income +2%\"", dialog);
            Assert.Equal(4, Regex.Matches(dialog, "/Image_Lock").Count);
            host.Run("click Canvas_AlwaysUI/PromptUI/MedalPop(Clone)/BG");
            host.Run("wait 1");

            // Income is read before and after the first win. The medal bonus is expected to raise
            // it right away, with no restart.
            int before = Number(host.Income(), "Text_Statistics");
            List<string> cards = OpenRaid(host, 0);
            Assert.Contains("Success_Dialog", Go(host, cards.Take(2)));
            CloseWonDialog(host);
            int after = Number(host.Income(), "Text_Statistics");
            Assert.True(after > before, before + " -> " + after);

            host.Run("click Canvas_AlwaysUI/UI/MainUI(Clone)/Right/Btn_Raid");
            host.Run("wait 1");
            // The same medal dialog is opened a second way, through the help icon in the raid
            // list.
            dialog = host.Run("click Canvas_AlwaysUI/UI/FireRaidPop(Clone)/Bg/BuildingContent/ObjInfo/Image_help") + host.Run("wait 1") + host.Run("show Canvas_AlwaysUI/PromptUI/MedalPop(Clone)");
            Assert.Contains("TextInfo (1) \"Medal income bonus now 3%\"", dialog);
            Assert.Equal(3, Regex.Matches(dialog, "/Image_Lock").Count);
        }
    }

    [Fact]
    public void RaidListLocksAndTeamChoiceRules()
    {
        // A player who has only finished the tutorial owns too few kinds of cards, so the first
        // raid row is locked.
        using (var host = new GameHost())
        {
            host.FinishTutorial();
            host.Run("click Canvas_AlwaysUI/UI/MainUI(Clone)/Right/Btn_Raid");
            host.Run("wait 1");
            Assert.Contains("Image_lock/Text \"拥有两种卡牌后解锁\"", host.Run("show " + Rows + "[0]"));
            Assert.Contains("Image_lock", host.Run("show " + Rows + "[3]"));
            host.Run("click " + Rows + "[0]");
            host.Run("wait 1");
            // Clicking a locked row opens no team view. The host answers a show of an absent
            // object with the "no active object" prefix.
            Assert.StartsWith("no active object", host.Run("show " + Team));
        }
        using (var host = PlayerWithCards())
        {
            List<string> cards = OpenRaid(host, 0);
            Assert.DoesNotContain("Image_lock", host.Run("show " + Rows + "[0]"));
            // Switches to row 1 and presses Go with no cards chosen, which must not start a fight.
            host.Run("click " + Rows + "[1]");
            host.Run("click " + Team + "/Button_Go");
            host.Run("wait 1");
            Assert.StartsWith("no active object", host.Run("show " + Fight));
            foreach (string card in cards.Take(3))
            {
                host.Run("click " + Cards + "/" + card + "/Image_IconBG");
            }
            string team = host.Run("show " + Team);
            Assert.DoesNotContain(cards[0] + "/Image_Select", team);
            Assert.Contains(cards[1] + "/Image_Select", team);
            Assert.Equal(Number(team, cards[1] + "/Image_Power_Bg/Text_Power") + Number(team, cards[2] + "/Image_Power_Bg/Text_Power"), Number(team, "Text_PlayerPower"));
            // Clicking a chosen card again unselects it, leaving only cards[2]'s power and an
            // empty second slot.
            team = host.Run("click " + Cards + "/" + cards[1] + "/Image_IconBG") + host.Run("show " + Team);
            Assert.Equal(Number(team, cards[2] + "/Image_Power_Bg/Text_Power"), Number(team, "Text_PlayerPower"));
            Assert.Contains("TeamSelectEmpty/2", team);
            Assert.DoesNotContain("CameraRoleShow/2/", host.Run("show CameraRoleShow"));
            host.Run("click " + Team + "/FireFightContent/BtnClose");
            host.Run("wait 1");
            Assert.StartsWith("no active object", host.Run("show " + Team));
            // Closing the team view without fighting leaves the medal count at 0.
            Assert.Contains("Medal/Text \"0\"", host.Run("show " + Medal));
        }
    }

    [Fact]
    public void LostRaidOffersRetryAndTheShopAndCostsNoFightTimes()
    {
        using (var host = PlayerWithCards())
        {
            // The last card in OpenRaid's order, the weakest, is sent alone so that the raid is
            // lost.
            string weakest = OpenRaid(host, 0).Last();
            string shown = Go(host, new[] { weakest });
            Assert.Contains(Lost + "/ButtonOk (1)", shown);
            Assert.Contains(Lost + "/ImageRewardBG/reward2/ImageRewardIcon", shown);
            // The failed dialog's OK returns to the team view for a retry. The fire's HP is back
            // at full, and the card's fight count is still 5.
            host.Run("click " + Lost + "/ButtonOk");
            host.Run("wait 1");
            string team = host.Run("show " + Team);
            Assert.Contains("Text_Fire_hp \"450\"", team);
            Assert.Contains(weakest + "/Image_power/Text \"5\"", team);
            Assert.DoesNotContain("Failed_Dialog", host.Run("show Canvas_AlwaysUI/PromptUI"));

            Assert.Contains("Failed_Dialog", Go(host, new[] { weakest }));
            // The failed dialog's reward icon leads to the box shop, closes the fight and brings
            // back the main UI's raid button, with no medal gained.
            host.Run("click " + Lost + "/ImageRewardBG/reward/ImageRewardIcon");
            host.Run("wait 1");
            Assert.Contains("Box_Common/Button_Diamond", host.Run("show Canvas_AlwaysUI/UI/BoxShop(Clone)"));
            Assert.StartsWith("no active object", host.Run("show " + Fight));
            Assert.Contains("Btn_Raid", host.Run("show Canvas_AlwaysUI/UI/MainUI(Clone)/Right"));
            Assert.Contains("Medal/Text \"0\"", host.Run("show " + Medal));
        }
    }

    [Fact]
    public void LaterLevelsPayDiamondsACardBoxAndCouponsAndTheNextDayResetsTheRaids()
    {
        string dataDir;
        List<string> cards;
        using (var host = PlayerWithCards())
        {
            // Kept so the same save can be reopened by a new host after this one quits.
            dataDir = host.DataDir;
            cards = OpenRaid(host, 0);
            Go(host, cards.Take(2));
            CloseWonDialog(host);
            // A truck back may bring 5 diamonds too.
            int diamonds = Number(host.Run("show " + GameHost.TopBar), "Text_Diamond");
            OpenRaid(host, 1);
            Assert.Contains("sprite=zs 1", Go(host, cards.Take(2)));
            CloseWonDialog(host);
            Assert.InRange(Number(host.Run("show " + GameHost.TopBar), "Text_Diamond") - diamonds, 10, 15);

            cards = OpenRaid(host, 2);
            // Row 2 is fought with three picks, and its won dialog shows a common box.
            Assert.Contains("sprite=Box_Common", Go(host, cards.Take(3)));
            host.Run("click " + Won + "/ButtonOk");
            host.Run("wait 2");
            // Taking row 2's reward opens the box view directly. The four Continue clicks and the
            // close below dismiss it the same way PlayerWithCards does.
            Assert.Contains("CardOpenInfo(Clone)", host.Run("show Canvas_AlwaysUI/UI/BoxOpen(Clone)"));
            for (int card = 0; card < 4; card++)
            {
                host.Run("click Canvas_AlwaysUI/PromptUI/CardStatusPop(Clone)/Button_Continue");
                host.Run("wait 1");
            }
            host.Run("click Canvas_AlwaysUI/UI/BoxOpen(Clone)/BG/Button_Close");
            host.Run("wait 4");

            cards = OpenRaid(host, 3);
            Assert.Contains("sprite=zpq", Go(host, cards.Take(3)));
            CloseWonDialog(host);
            Assert.Contains("Medal/Text \"4\"", host.Run("show " + Medal));
            // Quitting lets the host end on its own before the saved values are read from the
            // folder.
            host.Quit();
        }
        // Each saved value is a JSON array whose second item holds the XML text, the same shape
        // SetPref writes. The coupon count there is 1.
        Assert.Contains("<int>1</int>", GameHost.Prefs(dataDir).First(p => p.Key.StartsWith("_TurntableCouponsCount")).Value[1].GetValue<string>());
        // Rewinds the saved raid time to the start of today. The restarted host is then expected
        // to show row 0 as not finished.
        GameHost.SetPref(dataDir, "{id}RaidLvTime", "dateTime", DateTime.Now.ToString("yyyy-MM-dd") + "T00:00:00");
        // A second host on the same data folder reads the edited save.
        using (var host = new GameHost(dataDir))
        {
            // Gives the restarted game time to load before the raid list is opened.
            host.Run("wait 5");
            OpenRaid(host, 0);
            Assert.DoesNotContain("Image_Finish", host.Run("show " + Rows + "[0]"));
            // The medals survive the reset, while the card fight counts are back at 5.
            Assert.Contains("Medal_Text \"4\"", host.Run("show Canvas_AlwaysUI/UI/FireRaidPop(Clone)/Bg/BuildingContent/ObjInfo"));
            string team = host.Run("show " + Team);
            Assert.Contains(cards[0] + "/Image_power/Text \"5\"", team);
            // 540 equals 450 × (1 + 4 × 0.05), consistent with four medals at the 0.05 medal HP
            // rate that the locale test reads for raid 1.
            Assert.Contains("Text_Fire_hp \"540\"", team);
        }
    }
}
