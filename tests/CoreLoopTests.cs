// The tutorial, unlocking buildings, building and upgrading furniture, income.
using Xunit;

/// <summary>
/// Plays through the main loop with a GameHost: the tutorial, which advances only on the taps it
/// asks for, paying to unlock a building lot, an unlock that lacks coins, upgrading the lounge sofa
/// to its top level, a locked row with an obstacle and a diamond price, and the fountain. Exact
/// coin amounts are checked as a SettledCoins difference through AssertChangedBy with a Meanwhile
/// allowance, since income keeps arriving during waits; looser checks read Coins against a range.
/// The unlock test quits and reopens the same DataDir to show the purchase was kept.
/// </summary>
public class CoreLoopTests
{
    /// <summary>
    /// Root of the building panel's content; the rows and the selected row's buttons are addressed
    /// below it.
    /// </summary>
    const string Panel = "Canvas_AlwaysUI/UI/BuildingPop(Clone)/Bg/BuildingContent";
    const string Guide = "Canvas_AlwaysUI/UI/Guide(Clone)";

    [Fact]
    public void TheTutorialWaitsForEachTapAndEndsWithTheLoginReward()
    {
        using (var host = new GameHost())
        {
            host.Run("wait 8");
            Assert.Contains("\"Tap the lounge\"", host.Run("show " + Guide));
            // The extra 3 seconds show the prompt does not move on by time: only the lounge tap
            // advances it.
            host.Run("wait 3");
            Assert.Contains("\"Tap the lounge\"", host.Run("show " + Guide));
            host.Run("click BuildingRoot/5/Lounge_1(Clone)");
            host.Run("wait 2");
            Assert.Contains("\"Tap to upgrade the sofa\"", host.Run("show " + Guide));
            host.Run("click " + Panel + "/ObjInfo/btn_build/Button_build");
            // Once the last step is done the guide closes and the login reward prompt takes its
            // place, recognised by Button_NoAdv.
            host.Run("wait 6");
            Assert.StartsWith("no active object", host.Run("show " + Guide));
            Assert.Contains("Button_NoAdv", host.Run("show Canvas_AlwaysUI/PromptUI"));
        }
    }

    [Fact]
    public void AUnlockPaysShowsTheBuildingAndKeepsIt()
    {
        string dataDir;
        using (var host = new GameHost())
        {
            dataDir = host.DataDir;
            host.FinishTutorial();
            long before = host.Coins();
            host.Run("click BuildingRoot/3/EffectLock");
            host.Run("wait 1");
            string dialog = host.Run("show Canvas_AlwaysUI/UI/BuildConfirm(Clone)");
            Assert.Contains("Text_Title \"Shower Room\"", dialog);
            Assert.Contains("NeedMoney \"3K\"", dialog);
            Assert.Contains("sprite=Icon_Shower", dialog);
            host.Run("click Canvas_AlwaysUI/UI/BuildConfirm(Clone)/ImageBG/BtnBuild");
            host.Run("wait 2");
            Assert.Contains("Shower_1(Clone) #Building", host.Run("show BuildingRoot/3"));
            // The lot costs 3K; coins earned during the waits make the drop smaller, so anything
            // from 2500 to 3010 passes.
            Assert.InRange(before - host.Coins(), 2500, 3010);
            host.Quit();
        }
        using (var host = new GameHost(dataDir))
        {
            host.Run("wait 3");
            string map = host.Run("show BuildingRoot/3");
            Assert.Contains("Shower_1(Clone) #Building", map);
            // After restart the building is still there and its lock icon tag is gone.
            Assert.DoesNotContain("#BuildLockIcon", map);
        }
    }

    [Fact]
    public void AnUnlockWithTooFewCoinsDoesNothing()
    {
        using (var host = new GameHost())
        {
            host.FinishTutorial();
            long before = host.SettledCoins();
            host.Run("click BuildingRoot/8/EffectLock");
            host.Run("wait 1");
            Assert.Contains("NeedMoney \"8K\"", host.Run("show Canvas_AlwaysUI/UI/BuildConfirm(Clone)"));
            host.Run("click Canvas_AlwaysUI/UI/BuildConfirm(Clone)/ImageBG/BtnBuild");
            host.Run("wait 1");
            // Lot 8 costs 8K, more than the coins after the tutorial; the build button opens no
            // popup, the lock stays and coins move only within the Meanwhile allowance.
            Assert.StartsWith("no active object", host.Run("show Canvas_AlwaysUI/UI/EventPop(Clone)"));
            Assert.Contains("#BuildLockIcon", host.Run("show BuildingRoot/8"));
            GameHost.AssertChangedBy(host.SettledCoins() - before, 0, GameHost.Meanwhile());
        }
    }

    [Fact]
    public void UpgradingTheSofaToTheMapsTopLevelChangesItsModelAndStartsGuide2000()
    {
        using (var host = new GameHost())
        {
            host.FinishTutorial();
            string income = host.Income();
            host.Run("click BuildingRoot/5/Lounge_1(Clone)");
            host.Run("wait 2");
            long before = host.SettledCoins();
            host.Run("click " + Panel + "/ObjInfo/btn_build/Button_build");
            host.Run("wait 1");
            // The first sofa upgrade costs 200; Meanwhile(140) sets the allowance for this step.
            GameHost.AssertChangedBy(host.SettledCoins() - before, -200, GameHost.Meanwhile(140));
            // The level reads 2/3 after one upgrade, so the second upgrade reaches the top.
            Assert.Contains("Text \"2/3\"", host.Run("show " + Panel + "/ObjInfo/Image"));
            host.Run("click " + Panel + "/ObjInfo/btn_build/Button_build");
            host.Run("wait 1");
            string lounge = host.Run("show BuildingRoot/5");
            // At the top level the model is swapped: Sofa_2 replaces Sofa_1 in the lounge.
            Assert.Contains("Sofa_2(Clone)", lounge);
            Assert.DoesNotContain("Sofa_1(Clone)", lounge);
            Assert.Contains("\"This item has reached the top level of this station.\"", host.Run("show " + Guide));
            Assert.NotEqual(income, host.Income());
        }
    }

    [Fact]
    public void ALockedRowOffersItsObstacleAndADiamondItemWithoutDiamondsOffersDiamonds()
    {
        using (var host = new GameHost())
        {
            host.FinishTutorial();
            host.Run("click BuildingRoot/5/Lounge_1(Clone)");
            host.Run("wait 2");
            // Picks the ObjInfo(Clone) row at index 1, which must be the TV.
            host.Run("click " + Panel + "/BuildLayout/Viewport/Content/ObjInfo(Clone)[1]");
            host.Run("wait 1");
            string row = host.Run("show " + Panel + "/ObjInfo");
            Assert.Contains("ObjName \"TV\"", row);
            Assert.Contains("sprite=zs 1", row);
            Assert.Contains("btn_Clean/Button_Clean", row);
            // Building the TV costs diamonds; with none, a Short of diamonds popup opens and no TV
            // is placed.
            host.Run("click " + Panel + "/ObjInfo/btn_build/Button_build");
            host.Run("wait 1");
            Assert.Contains("TitleName \"Short of diamonds\"", host.Run("show Canvas_AlwaysUI/UI/EventPop(Clone)"));
            Assert.DoesNotContain("TV_1(Clone)", host.Run("show BuildingRoot/5"));
            host.Run("click Canvas_AlwaysUI/UI/EventPop(Clone)/View/Button_No");
            host.Run("wait 1");
            // The row's clean button opens the same obstacle dialog a rubble tap does, priced at
            // 1K with the TV icon.
            host.Run("click " + Panel + "/ObjInfo/btn_Clean/Button_Clean");
            host.Run("wait 2");
            string obstacle = host.Run("show Canvas_AlwaysUI/PromptUI/ObstacleCleanConfirm(Clone)");
            Assert.Contains("NeedMoney \"1K\"", obstacle);
            Assert.Contains("sprite=Icon_TV", obstacle);
        }
    }

    [Fact]
    public void TheFountainFillsByTheSecondAndATapCollectsIt()
    {
        using (var host = new GameHost())
        {
            host.FinishTutorial();
            // Twenty seconds let the fountain fill and show its #Money tag.
            host.Run("wait 20");
            long before = host.Coins();
            Assert.Contains("#Money", host.Run("show BuildingRoot/Floor_01(Clone)/fountain_jt"));
            // The fountain ignores taps within 0.3 real seconds of the last one (the game's start counts as one).
            System.Threading.Thread.Sleep(300);
            // The prompt is read in the same Run call as the click, right after it.
            string prompt = host.Run("click BuildingRoot/Floor_01(Clone)/fountain_jt/money", "show Canvas_AlwaysUI/UI/PlayerTopUI(Clone)/PromptRootPoint/MoneyText(Clone)");
            // The prompt reads "+ " then the amount up to the closing quote, so "\"+ 37\"" gives
            // 37.
            int paid = int.Parse(prompt.Split("\"+ ")[1].Split('"')[0]);
            Assert.InRange(paid, 30, 45);
            host.Run("wait 1");
            // The total must rise by the paid amount, with ten coins of slack.
            Assert.True(host.Coins() - before >= paid - 10);
        }
    }
}
