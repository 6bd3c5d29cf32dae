// The lucky wheel, the quiz, the card collection and the shop.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

public class ScreenTests
{
    const string Main = "Canvas_AlwaysUI/UI/MainUI(Clone)";
    const string Wheel = "Canvas_AlwaysUI/UI/TurntablePop(Clone)/View";
    const string Quiz = "Canvas_AlwaysUI/UI/GameAnswer(Clone)/BG";
    const string Confirm = "Canvas_AlwaysUI/PromptUI/GameAnswerConfirm(Clone)";
    const string Failed = "Canvas_AlwaysUI/PromptUI/GameAnswerfailed(Clone)/ImageBG";
    const string Cards = "Canvas_AlwaysUI/UI/StaffCardPop(Clone)/BG";
    const string Shop = "Canvas_AlwaysUI/UI/BoxShop(Clone)/BG/Content";
    const string BoxOpen = "Canvas_AlwaysUI/UI/BoxOpen(Clone)";
    const string CardPop = "Canvas_AlwaysUI/PromptUI/CardStatusPop(Clone)";
    const string Diamonds = GameHost.TopBar + "/Diamond/Text_Diamond";

    /// <summary>The right answer of each question, from the game's own table.</summary>
    static readonly Dictionary<string, string> Answers = LoadAnswers();

    static Dictionary<string, string> LoadAnswers()
    {
        var answers = new Dictionary<string, string>();
        string[] lines = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Data", "csv", "Question.txt"));
        // Rows start at index 2, so the first two lines are never read. A row needs at least four
        // comma-split cells: cell 2 is the question text and cell 3 its right answer. Shorter rows
        // are skipped, and a question that appears again overwrites the earlier answer.
        for (int i = 2; i < lines.Length; i++)
        {
            string[] cells = lines[i].Split(',');
            if (cells.Length > 3)
            {
                answers[cells[2]] = cells[3];
            }
        }
        return answers;
    }

    /// <summary>The path of the answer button holding the right (or, when asked, a wrong) answer.</summary>
    static string AnswerButton(GameHost host, bool right)
    {
        // Reads the quiz screen once. The question and the options are taken from that text, so
        // they always come from the same question.
        string screen = host.Run("show " + Quiz);
        // '.' does not match a line break and '(.*)' is greedy, so the capture runs to the last
        // quote on the question's line.
        string question = Regex.Match(screen, "/Question/Text \"(.*)\"").Groups[1].Value;
        // Each match is one option: group 1 is its single-digit slot under AnswerContent and group
        // 2 its shown text.
        foreach (Match option in Regex.Matches(screen, "AnswerContent/(\\d)/Text \"(.*)\""))
        {
            // Compares the option with the table's answer for the shown question. A question
            // missing from the table makes the lookup throw. With right=false, the first option
            // that is not the answer is returned.
            if ((option.Groups[2].Value == Answers[question]) == right)
            {
                return Quiz + "/AnswerContent/" + option.Groups[1].Value;
            }
        }
        // No option matched the request, for example when the quiz screen is not open. The shown
        // screen goes into the message.
        throw new InvalidOperationException("no option in\n" + screen);
    }

    static void StartQuiz(GameHost host)
    {
        // Tapping the quiz button opens a confirm prompt, and its OK starts question 1. Each tap
        // gets a one-second wait so the next screen is up before the caller reads it.
        host.Run("click " + Main + "/Button_Answer/Btn_Image");
        host.Run("wait 1");
        host.Run("click " + Confirm + "/ImageBG/ButtonOk");
        host.Run("wait 1");
    }

    /// <summary>Taps Continue on each levelled card until the box is open, then closes it; returns what was shown.</summary>
    static string OpenBox(GameHost host)
    {
        // Collects the text of every card popup and of the final box screen, so callers can assert
        // on levels and counts.
        string seen = "";
        // At most 20 rounds of 1.5 s (about 30 s in play) before giving up.
        for (int i = 0; i < 20; i++)
        {
            host.Run("wait 1.5");
            string pop = host.Run("show " + CardPop);
            // A show of a screen that is not open starts with "no active". Here that means no card
            // popup is up, so the code goes on to check the box.
            if (!pop.StartsWith("no active"))
            {
                seen += pop;
                host.Run("click " + CardPop + "/Button_Continue");
                // Another card may follow, so the loop starts over with a fresh wait instead of
                // checking the box at once.
                continue;
            }
            string box = host.Run("show " + BoxOpen);
            // The box counts as finished only once its close button is shown. Until then the loop
            // keeps waiting, which covers the animation between cards.
            if (box.Contains("Button_Close"))
            {
                seen += box;
                host.Run("click " + BoxOpen + "/BG/Button_Close");
                host.Run("wait 1");
                return seen;
            }
        }
        // The box never finished: the message carries every popup seen and the host's log.
        throw new InvalidOperationException("the box never finished\n" + seen + host.Log);
    }

    /// <summary>Spins the wheel for free and opens the box it may win.</summary>
    static void FreeSpin(GameHost host)
    {
        host.Run("click " + Wheel + "/Button_Free");
        // Four seconds lets the spin finish. Only then can a won box be seen, and only then is it
        // opened.
        host.Run("wait 4");
        if (!host.Run("show " + BoxOpen).StartsWith("no active"))
        {
            OpenBox(host);
        }
    }

    [Fact]
    public void WheelFreeSpinsStartACountdownThatARestartKeeps()
    {
        string dataDir;
        using (var host = new GameHost())
        {
            // The data folder is kept so the second host below starts from the same saved state,
            // which stands in for a restart.
            dataDir = host.DataDir;
            host.FinishTutorial();
            // Before any spin, the wheel button carries its mark.
            Assert.Contains("Button_turntable/Image_tanhao", host.Run("show " + Main + "/Button_turntable"));
            host.Run("click " + Main + "/Button_turntable");
            host.Run("wait 1");
            // The first interval is 0 s: two free spins in a row, then 300 s to wait.
            for (int i = 0; i < 2; i++)
            {
                Assert.Contains("Button_Free", host.Run("show " + Wheel));
                FreeSpin(host);
            }
            // The 300 s show as 05:00 until the timers' once-a-second step, then run on while a won box opens (a random number of steps).
            string wheel = host.Run("wait 1", "show " + Wheel);
            // Only the minutes "04:" are checked, because the seconds depend on how long the won
            // boxes took to open.
            Assert.Contains("Text_LastNum \"Next free spin in 04:", wheel);
            // With no coupons the coupon spin is disabled and the counter reads 0/4.
            Assert.Contains("Button_Adv [not interactable]", wheel);
            Assert.Contains("Text_Num \"0/4\"", wheel);
            Assert.DoesNotContain("Button_Free", wheel);
            // No coupons: the coupon spin does nothing.
            host.Run("click " + Wheel + "/Button_Adv");
            host.Run("wait 4");
            // The counter still shows 0/4, so the disabled tap spent nothing.
            Assert.Contains("Text_Num \"0/4\"", host.Run("show " + Wheel));
            host.Run("click Canvas_AlwaysUI/UI/TurntablePop(Clone)/BG/Button_Close");
            host.Run("wait 1");
            // Once the spins wait, the main screen's wheel button loses its mark and shows the
            // countdown.
            string mark = host.Run("show " + Main + "/Button_turntable");
            Assert.DoesNotContain("Image_tanhao", mark);
            Assert.Contains("Text_Time \"Free spin in 04:", mark);
            // Quit before the using block disposes, so the game can store its state for the second
            // host.
            host.Quit();
        }
        using (var host = new GameHost(dataDir))
        {
            // Three seconds lets the restarted game load before the button is read.
            host.Run("wait 3");
            string mark = host.Run("show " + Main + "/Button_turntable");
            Assert.Contains("Text_Time \"Free spin in 04:", mark);
            Assert.DoesNotContain("Image_tanhao", mark);
        }
    }

    [Fact]
    public void QuizPaysEveryRightAnswerOnCashOutAndItsCouponsBuyAWheelSpin()
    {
        using var host = new GameHost();
        host.FinishTutorial();
        StartQuiz(host);
        // Question n shows reward row n: row 1 is coins at x1, row 3 diamonds, row 4 coupons, row 5 diamonds at x3.
        string[] icons = { "CashIcon", "CashIcon", "zs 1", "zpq", "zs 1" };
        string[] rates = { "x1", "x1.2", "x1.5", "x2", "x3" };
        for (int n = 0; n < 5; n++)
        {
            string screen = host.Run("show " + Quiz);
            Assert.Contains("Text_Num \"Question " + (n + 1) + "\"", screen);
            Assert.Contains("RewardIcon sprite=" + icons[n], screen);
            Assert.Contains("Text_Mul \"" + rates[n] + "\"", screen);
            // Picks the right option by matching the shown question and options against the table,
            // then taps it. The tapped button must then show ImageRight.
            string right = AnswerButton(host, true);
            host.Run("click " + right);
            host.Run("wait 0.5");
            Assert.Contains("ImageRight", host.Run("show " + right));
            // After questions 1 to 4 the player taps Continue. After question 5 the success dialog
            // appears instead.
            if (n < 4)
            {
                Assert.Contains("Button_Continue", host.Run("show " + Quiz + "/Button"));
                host.Run("click " + Quiz + "/Button/Button_Continue");
                host.Run("wait 0.5");
            }
        }
        string reward = host.Run("show Canvas_AlwaysUI/PromptUI/Success_Dialog(Clone)");
        Assert.Contains("You got 5 right", reward);
        // X45 is the diamond total, and it matches the balance checked after OK. X6 matches the
        // six coupons the wheel shows below.
        Assert.Contains("Text_Num \"X45\"", reward);
        Assert.Contains("Text_Num \"X6\"", reward);
        host.Run("click Canvas_AlwaysUI/PromptUI/Success_Dialog(Clone)/ImageBG/ButtonOk");
        host.Run("wait 3");
        Assert.Contains("\"45\"", host.Run("show " + Diamonds));
        // Cashing out closes the quiz screen.
        Assert.StartsWith("no active", host.Run("show " + Quiz));

        // Six coupons: once the free spins wait, the coupon spin costs four.
        host.Run("click " + Main + "/Button_turntable");
        host.Run("wait 1");
        // The two back-to-back free spins are used up, so only the coupon spin is left.
        FreeSpin(host);
        FreeSpin(host);
        string wheel = host.Run("show " + Wheel);
        Assert.Contains("Text_Num \"6/4\"", wheel);
        // With six coupons against a cost of four, nothing on the wheel is disabled.
        Assert.DoesNotContain("[not interactable]", wheel);
        host.Run("click " + Wheel + "/Button_Adv");
        host.Run("wait 4");
        wheel = host.Run("show " + Wheel);
        // 6 − 4 leaves 2/4, which is below the cost, so the coupon spin is disabled again.
        Assert.Contains("Text_Num \"2/4\"", wheel);
        Assert.Contains("Button_Adv [not interactable]", wheel);
    }

    [Fact]
    public void QuizWrongAnswerAndTimeOutCanBeRetriedByAdAndTheCooldownSurvivesARestart()
    {
        string dataDir;
        using (var host = new GameHost())
        {
            dataDir = host.DataDir;
            host.FinishTutorial();
            StartQuiz(host);
            // AnswerButton with false returns the first option that differs from the table's
            // answer.
            string wrong = AnswerButton(host, false);
            host.Run("click " + wrong);
            host.Run("wait 0.5");
            Assert.Contains("ImageWrong", host.Run("show " + wrong));
            // A wrong answer opens the failed prompt, which offers Continue for a retry.
            Assert.Contains("Button_Continue", host.Run("show " + Failed));
            // The ad plays: same question, a fresh 20 s.
            host.Run("click " + Failed + "/Button_Continue");
            host.Run("wait 1");
            Assert.StartsWith("no active", host.Run("show " + Failed));
            // Accepts 17 to 20 s left, because the seconds of waiting around the retry may already
            // have ticked off.
            Assert.Matches("Text_Cur \"(1[7-9]|20)\"", host.Run("show " + Quiz + "/LevelContent"));
            host.Run("click " + AnswerButton(host, true));
            host.Run("wait 0.5");
            // Continue moves to question 2, whose timer starts fresh.
            host.Run("click " + Quiz + "/Button/Button_Continue");
            // Time runs out on question 2: what is lost is the coins of question 1.
            host.Run("wait 21");
            string lost = host.Run("show " + Failed);
            // The failed prompt shows what would be lost, here the coin icon of question 1's
            // reward.
            Assert.Contains("ImageRewardIcon sprite=CashIcon", lost);
            host.Run("click " + Failed + "/ButtonBack");
            host.Run("wait 1");
            Assert.StartsWith("no active", host.Run("show " + Quiz));
            // Giving up closes the quiz and starts a cooldown whose minutes read 09.
            Assert.Contains("Text_Time \"Quiz in 09:", host.Run("show " + Main + "/Button_Answer"));
            host.Quit();
        }
        using (var host = new GameHost(dataDir))
        {
            host.Run("wait 3");
            Assert.Contains("Text_Time \"Quiz in 09:", host.Run("show " + Main + "/Button_Answer"));
            host.Run("click " + Main + "/Button_Answer/Btn_Image");
            host.Run("wait 1");
            string confirm = host.Run("show " + Confirm);
            // After the restart the cooldown is still running: the confirm OK is disabled and
            // shows the countdown.
            Assert.Contains("ButtonOk [not interactable]", confirm);
            Assert.Contains("Text_CD \"Next quiz in 09:", confirm);
            host.Run("click " + Confirm + "/ImageBG/ButtonOk");
            host.Run("wait 1");
            // Tapping the disabled OK leaves the prompt open and still disabled.
            Assert.Contains("ButtonOk [not interactable]", host.Run("show " + Confirm));
        }
    }

    [Fact]
    public void CardCollectionAndFreeBoxOpenCardByCardAndTheCardsAreSaved()
    {
        string dataDir;
        using (var host = new GameHost())
        {
            dataDir = host.DataDir;
            host.FinishTutorial();
            Assert.Contains("Btn_Card/Image_tanhao", host.Run("show " + Main + "/Right"));
            host.Run("click " + Main + "/Right/Btn_Card");
            host.Run("wait 1");
            string cards = host.Run("show " + Cards);
            // Six cards are shown at 0/2 copies.
            Assert.Equal(6, Regex.Matches(cards, "Text_Count \"0/2\"").Count);
            // Two legend cards show a lock, found by counting the lock image under the legend
            // group.
            Assert.Equal(2, Regex.Matches(cards, "CardType_Legend/CardGridContent/CardInfo\\(Clone\\)/Image/Image_lock").Count);
            // Taps the first rare card, whose stats popup shows its name and damage.
            host.Run("click " + Cards + "/CardGridLayout/Viewport/Content/CardType_Rare/CardGridContent/CardInfo(Clone)/Image_IconBG");
            host.Run("wait 0.5");
            string stats = host.Run("show " + CardPop);
            Assert.Contains("Text \"Rescuer\"", stats);
            Assert.Contains("Attribute_Dam/Text_Num \"16\"", stats);
            // Tapping the popup itself closes it.
            host.Run("click " + CardPop);
            host.Run("wait 0.5");

            host.Run("click " + Cards + "/Button_GetCard");
            host.Run("wait 1");
            // The free box is opened by its ad button, and then each card is tapped through by
            // OpenBox.
            host.Run("click " + Shop + "/Box_Free/Button_Adv");
            string opened = OpenBox(host);
            // "Lv0+1" shows a new card going from level 0 up one.
            Assert.Contains("Lv0+1", opened);
            Assert.Contains("Cardbord/Image_Icon sprite=Card_", opened);
            // Once a card is owned, the card button loses its mark.
            Assert.DoesNotContain("Btn_Card/Image_tanhao", host.Run("show " + Main + "/Right"));
            host.Run("click " + Main + "/Right/Btn_Card");
            host.Run("wait 1");
            Assert.Contains("Image/Text_Lev \"1\"", host.Run("show " + Cards));
            host.Run("click " + Cards + "/Button_GetCard");
            host.Run("wait 1");
            string free = host.Run("show " + Shop + "/Box_Free");
            // After use, the free box is disabled and shows a countdown whose text starts with
            // "00:".
            Assert.Contains("Button_Adv [not interactable]", free);
            Assert.Contains("Text_Time \"00:", free);
            host.Quit();
        }
        using (var host = new GameHost(dataDir))
        {
            host.Run("wait 3");
            host.Run("click " + Main + "/Right/Btn_Card");
            host.Run("wait 1");
            // The level-1 card is still there after the restart.
            Assert.Contains("Image/Text_Lev \"1\"", host.Run("show " + Cards));
        }
    }

    [Fact]
    public void ShopRefusesShortDiamondsCountsAdsTowardsAPackAndShowsNewCardStats()
    {
        using var host = new GameHost();
        host.FinishTutorial();
        host.Run("click " + Main + "/Right/Btn_Card");
        host.Run("wait 1");
        host.Run("click " + Cards + "/Button_GetCard");
        host.Run("wait 1");
        host.Run("click " + Shop + "/Box_Rare/Button_Diamond");
        host.Run("wait 0.2");
        // With no diamonds the purchase is refused: a rolling message appears, the balance stays 0
        // and no box opens.
        Assert.Contains("RollText(Clone)/Text \"Not enough diamonds.\"", host.Run("show Canvas_AlwaysUI/PromptUI"));
        Assert.Contains("\"0\"", host.Run("show " + Diamonds));
        Assert.StartsWith("no active", host.Run("show " + BoxOpen));

        // The common box needs two ad views. The button reads Ad 0/2, then Ad 1/2, then Open, and
        // only the third tap opens the box.
        Assert.Contains("Text_Num \"Ad 0/2\"", host.Run("show " + Shop + "/Box_Common/Button_Adv"));
        host.Run("click " + Shop + "/Box_Common/Button_Adv");
        host.Run("wait 1");
        Assert.Contains("Text_Num \"Ad 1/2\"", host.Run("show " + Shop + "/Box_Common/Button_Adv"));
        host.Run("click " + Shop + "/Box_Common/Button_Adv");
        host.Run("wait 1");
        Assert.Contains("Text_Num \"Open\"", host.Run("show " + Shop + "/Box_Common/Button_Adv"));
        host.Run("click " + Shop + "/Box_Common/Button_Adv");
        string opened = OpenBox(host);
        // Every card is new: each popup goes up from level 0, so every stat starts at 0.
        Assert.Contains("Lv0+", opened);
        // No power and no stat in any popup starts with a digit from 1 to 9, so each is 0 or
        // absent.
        Assert.DoesNotMatch("Text_Power \"[1-9]", opened);
        Assert.DoesNotMatch("Attribute_(Dam|LiLiang|SuDu)/Text_Num \"[1-9]", opened);
        int cardCount = 0;
        // Adds up the "X<n>" counts on each card board. Only single-digit counts match, and the
        // pack must total 3 cards.
        foreach (Match card in Regex.Matches(opened, "Cardbord/Image/Text_Num \"X(\\d)\""))
        {
            cardCount += int.Parse(card.Groups[1].Value);
        }
        Assert.Equal(3, cardCount);
    }
}
