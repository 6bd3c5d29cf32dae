// The staff (firemen, the dispatcher, hotline calls, the truck) and the tasks.
using System.Collections.Generic;
using Xunit;

/// <summary>
/// Each test drives a GameHost with text commands (wait, show, click, drag) and checks the returned
/// object dumps as strings. The two restart tests keep DataDir, so the second host loads what the
/// first one saved.
/// </summary>
public class StaffAndTaskTests
{
    /// <summary>
    /// This is the task shortcut on the main UI. Its dump shows the current task's TaskTarget with
    /// its progress and, once the task is done, a Text_Reward claim label.
    /// </summary>
    const string Shortcut = "Canvas_AlwaysUI/UI/MainUI(Clone)/Bottom/Left/Task_Shortcut";
    const string BuildButton = "Canvas_AlwaysUI/UI/BuildingPop(Clone)/Bg/BuildingContent/ObjInfo/btn_build/Button_build";

    [Fact]
    public void StaffSpawnUseFurnitureAndTheTruckAnswersACall()
    {
        // Disposing the host at the end of the using block ends that game instance.
        using (var host = new GameHost())
        {
            host.FinishTutorial();
            string world = host.Run("show BuildingRoot");
            // The dispatcher sits in building 21's staff slot, and a fireman sits in the first
            // NpcSlot of the lounge's furniture point.
            Assert.Contains("21/StaffSlot/Dispatcher(Clone)", world);
            Assert.Contains("5/Lounge_1(Clone)/ObjPointRoot/51/1/NpcSlot/0/Fireman_", world);
            // A fireman is under BornPoint only for the few frames between two furniture uses: look at every frame, a second at a time.
            var second = new List<string>();
            // Each batch holds 30 frames of 0.03 s, about 0.9 s of game time, with three dumps
            // taken per frame.
            for (int f = 0; f < 30; f++)
            {
                second.AddRange(new[] { "wait 0.03", "show Canvas_AlwaysUI/UI/PlayerTopUI(Clone)", "show Canvas_AlwaysUI/UI/MainUI(Clone)/IncomePrompt", "show BuildingRoot/BornPoint" });
            }
            string seen = "";
            // The loop runs at most 60 batches, about 54 s, and stops early once all four markers
            // have appeared. Because seen keeps every batch's output, a marker from any frame
            // counts, even if it is gone later. TimeIndicator is checked only after the loop.
            for (int i = 0; i < 60 && !(seen.Contains("165_firetruck") && seen.Contains("BornPoint/0/Fireman_") && seen.Contains("Text \"+ 300\"") && seen.Contains("Text \"+ 120\"")); i++)
            {
                seen += host.Run(second.ToArray());
            }
            Assert.Contains("BornPoint/0/Fireman_", seen);
            Assert.Contains("TimeIndicator(Clone)", seen);
            Assert.Contains("sprite=165_firetruck", seen);
            Assert.Contains("Text \"+ 300\"", seen);
            Assert.Contains("Text \"+ 120\"", seen);
            // The whole run's log must hold no exception text.
            Assert.DoesNotContain("Exception", host.Log.ToString());
        }
    }

    [Fact]
    public void ASavedEmptyTaskListStillLoadsTheGame()
    {
        string dataDir;
        using (var host = new GameHost())
        {
            dataDir = host.DataDir;
            host.FinishTutorial();
            // Quitting the first host writes its saves into dataDir before the pref below is
            // overwritten.
            host.Quit();
        }
        // The saved task list is replaced with an empty unsigned-short array while no host is
        // running.
        GameHost.SetPref(dataDir, "{id}Taks1", "ArrayOfUnsignedShort", "");
        using (var host = new GameHost(dataDir))
        {
            host.Run("wait 6");
            // Once the lounge is present as a #Building after 6 s, loading got past the empty
            // list.
            Assert.Contains("Lounge_1(Clone) #Building", host.Run("show BuildingRoot/5"));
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
            // After the tutorial, the first task asks for the sofa at level 2, with progress 0/1.
            Assert.Contains("TaskTarget \"Sofa lv2 0/1\"", host.Run("show " + Shortcut));
            long coins = host.SettledCoins();
            host.Run("click " + Shortcut);
            host.Run("wait 2");
            Assert.Contains("ObjName \"Sofa\"", host.Run("show Canvas_AlwaysUI/UI/BuildingPop(Clone)"));
            // Following the shortcut only opens the sofa's popup, so coins should not move beyond
            // what GameHost.Meanwhile() allows.
            GameHost.AssertChangedBy(host.SettledCoins() - coins, 0, GameHost.Meanwhile());
            // The build button is clicked twice, with a wait between, before the task shows as
            // done.
            host.Run("click " + BuildButton);
            host.Run("wait 1");
            host.Run("click " + BuildButton);
            host.Run("wait 3");
            Assert.Contains("Text_Reward \"Claim 500\"", host.Run("show " + Shortcut));
            long before = host.SettledCoins();
            host.Run("click " + Shortcut);
            host.Run("wait 4");
            // Claiming moves on to the truck-call task at 0/3 and should add 500 coins.
            Assert.Contains("TaskTarget \"Truck calls 0/3\"", host.Run("show " + Shortcut));
            GameHost.AssertChangedBy(host.SettledCoins() - before, 500, GameHost.Meanwhile(160));
            host.Run("wait 60");
            // Sixty seconds should answer at least one call, and the counter stays within 1 to 3.
            Assert.Matches("Truck calls [1-3]/3", host.Run("show " + Shortcut));
            host.Quit();
        }
        using (var host = new GameHost(dataDir))
        {
            host.Run("wait 8");
            // Call progress made before the quit is read back from the save.
            Assert.Matches("Truck calls [1-3]/3", host.Run("show " + Shortcut));
        }
    }

    [Fact]
    public void TaskListShowsProgressGoesToEachTypeAndClaims()
    {
        // This is the prefix of the task list row paths, so Task1 to Task3 name the three rows.
        const string Rows = "Canvas_AlwaysUI/PromptUI/TaskPop(Clone)/View/TaskView/Viewport/Content/";
        const string Confirm = "Canvas_AlwaysUI/UI/BuildConfirm(Clone)";
        using (var host = new GameHost())
        {
            // The local function closes over host and waits 2 s for the list to appear.
            void OpenTaskList()
            {
                host.Run("click Canvas_AlwaysUI/UI/MainUI(Clone)/Right/Btn_Task");
                host.Run("wait 2");
            }

            host.FinishTutorial();
            // Dragging moves the camera off the origin, so finding it back at (0, 0, 0) later
            // shows that Go moved it.
            host.Run("drag 200 100");
            Assert.DoesNotContain("pos=(0, 0, 0)", host.Run("show CameraRoot"));
            OpenTaskList();
            string list = host.Run("show " + Rows);
            Assert.Contains("Task2/Image_FinishRateBG/Text_FinsihNum \"0/3\"", list);
            Assert.Contains("Task2/Image_Reward sprite=Diamond", list);
            Assert.Contains("Task3/Button_Go", list);
            // AttendanceCount: the camera goes to the garage, the list stays open.
            host.Run("click " + Rows + "Task2/Button_Go");
            host.Run("wait 1");
            Assert.Contains("pos=(0, 0, 0)", host.Run("show CameraRoot"));
            // Task1's Go opens a building popup, and two build clicks complete it, as in the
            // shortcut test.
            host.Run("click " + Rows + "Task1/Button_Go");
            host.Run("wait 2");
            host.Run("click " + BuildButton);
            host.Run("wait 1");
            host.Run("click " + BuildButton);
            host.Run("wait 2");
            OpenTaskList();
            Assert.Contains("Task1/Button_Reward", host.Run("show " + Rows + "Task1"));
            long coins = host.SettledCoins();
            host.Run("click " + Rows + "Task1/Button_Reward");
            host.Run("wait 3");
            GameHost.AssertChangedBy(host.SettledCoins() - coins, 500, GameHost.Meanwhile(160));
            // After the claim, Task3's row switches to the truck upgrade.
            Assert.Contains("Task3/Text_Target \"Upgrade the fire truck to level 2\"", host.Run("show " + Rows));
            // UnlockBuildings: the build dialog of the shower room.
            host.Run("click " + Rows + "Task2/Button_Go");
            host.Run("wait 2");
            Assert.Contains("Text_Title \"Shower Room\"", host.Run("show " + Confirm));
            host.Run("click " + Confirm + "/ImageBG/BtnBuild");
            host.Run("wait 5");
            OpenTaskList();
            // Task2 is claimed, followed again to its building, upgraded with three clicks and
            // claimed once more. It then reads 0/1, and Task3 targets the station.
            host.Run("click " + Rows + "Task2/Button_Reward");
            host.Run("wait 3");
            host.Run("click " + Rows + "Task2/Button_Go");
            host.Run("wait 2");
            for (int i = 0; i < 3; i++)
            {
                host.Run("click " + BuildButton);
                host.Run("wait 1");
            }
            OpenTaskList();
            host.Run("click " + Rows + "Task2/Button_Reward");
            host.Run("wait 3");
            list = host.Run("show " + Rows);
            Assert.Contains("Task2/Image_FinishRateBG/Text_FinsihNum \"0/1\"", list);
            Assert.Contains("Task3/Text_Target \"Upgrade the station to level 2\"", list);
            // UnlockMap: the list closes and the map list opens.
            host.Run("click " + Rows + "Task3/Button_Go");
            host.Run("wait 2");
            // The task list is gone from PromptUI while the map selection shows.
            Assert.DoesNotContain("TaskPop", host.Run("show Canvas_AlwaysUI/PromptUI"));
            Assert.Contains("Text_Name \"City Station\"", host.Run("show Canvas_AlwaysUI/UI/MapSelect(Clone)"));
            Assert.DoesNotContain("Exception", host.Log.ToString());
        }
    }
}
