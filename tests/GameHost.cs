// Test helper: runs the console host as a player would, one command at a time, on its own data folder.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Xunit;

public sealed class GameHost : IDisposable
{
    /// <summary>The top bar: coins, diamonds and income.</summary>
    public const string TopBar = "Canvas_AlwaysUI/MiddleUI/GameInfoUI(Clone)/Panel";

    readonly Process HostProcess;
    readonly BlockingCollection<string> Lines = new BlockingCollection<string>();
    public readonly StringBuilder Log = new StringBuilder();
    public readonly string DataDir;

    public GameHost(string dataDir = null, string extraArgs = "")
    {
        DataDir = dataDir ?? Path.Combine(Path.GetTempPath(), "firestation-test-" + Guid.NewGuid().ToString("N"));
        var info = new ProcessStartInfo("dotnet", $"FireStationHost.dll --data \"{DataDir}\" {extraArgs}")
        {
            WorkingDirectory = AppContext.BaseDirectory,
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            UseShellExecute = false,
        };
        HostProcess = Process.Start(info);
        HostProcess.OutputDataReceived += (s, e) => { if (e.Data != null) Lines.Add(e.Data); };
        HostProcess.ErrorDataReceived += (s, e) => { if (e.Data != null) lock (Log) Log.AppendLine(e.Data); };
        HostProcess.BeginOutputReadLine();
        HostProcess.BeginErrorReadLine();
    }

    /// <summary>Sends the commands at once (so no real time passes between them) and returns what they answered.</summary>
    public string Run(params string[] commands)
    {
        foreach (string command in commands)
        {
            HostProcess.StandardInput.WriteLine(command);
        }
        HostProcess.StandardInput.WriteLine("wait 0");
        var answer = new StringBuilder();
        string line;
        while (Lines.TryTake(out line, TimeSpan.FromSeconds(120)))
        {
            if (line == "waited 0")
            {
                return answer.ToString();
            }
            answer.AppendLine(line);
        }
        throw new TimeoutException("no answer to " + string.Join("; ", commands) + "\n" + answer + "\n" + Log);
    }

    /// <summary>Plays the first run's tutorial (guide 1000) through and closes the login reward it ends with.</summary>
    public void FinishTutorial()
    {
        Run("wait 8",
            "click BuildingRoot/5/Lounge_1(Clone)",
            "wait 2",
            "click Canvas_AlwaysUI/UI/BuildingPop(Clone)/Bg/BuildingContent/ObjInfo/btn_build/Button_build",
            "wait 6",
            "click Canvas_AlwaysUI/PromptUI/LoginReward8day(Clone)/ImageBG/Button_NoAdv",
            "wait 3");
    }

    /// <summary>The coins the top bar shows ("5.78K" is 5780).</summary>
    public long Coins()
    {
        return (long)Math.Round(Amount(Run("show " + TopBar + "/Money/Text_Money")));
    }

    /// <summary>The coins once the top bar has stopped counting (it counts for 0.4 s after each payment).</summary>
    public long SettledCoins()
    {
        long last, coins = Coins();
        do
        {
            last = coins;
            Run("wait 0.4");
            coins = Coins();
        } while (coins != last);
        return coins;
    }

    /// <summary>What may be paid while a test waits: the four firemen resting on the sofa (120 each after the tutorial, 20 more a sofa upgrade), a truck back (300), the game hour (870).</summary>
    public static long[] Meanwhile(long sofa = 120)
    {
        return new[] { sofa, sofa, sofa, sofa, 300, 870 };
    }

    /// <summary>Asserts that a change of coins is the amount plus some of the payouts (each at most once), give or take the top bar's rounding.</summary>
    public static void AssertChangedBy(long change, long amount, params long[] payouts)
    {
        Assert.True(Enumerable.Range(0, 1 << payouts.Length).Any(set => Math.Abs(change - amount - payouts.Where((p, i) => (set >> i & 1) == 1).Sum()) <= 20),
            change + " is not " + amount + " and some of " + string.Join(", ", payouts));
    }

    /// <summary>What the top bar's income shows.</summary>
    public string Income()
    {
        return Run("show " + TopBar + "/Statistics");
    }

    /// <summary>The first amount a show printed ("+5.42K" is 5420, "1.2M" is 1200000).</summary>
    public static double Amount(string shown)
    {
        Match m = Regex.Match(shown, "\"\\+?([\\d.]+)([KM]?)\"");
        return double.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture) * (m.Groups[2].Value == "K" ? 1e3 : m.Groups[2].Value == "M" ? 1e6 : 1);
    }

    /// <summary>The saved values (PlayerPrefs.json) of a data folder.</summary>
    public static JsonObject Prefs(string dataDir)
    {
        return JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "PlayerPrefs.json"))).AsObject();
    }

    /// <summary>Rewrites one saved value of a data folder: the key ("{id}" stands for the player's id) now holds the XML element tag with value.</summary>
    public static void SetPref(string dataDir, string key, string tag, string value)
    {
        JsonObject prefs = Prefs(dataDir);
        string id = prefs.Select(p => p.Key).First(k => k.EndsWith("PlayerCoin")).Replace("PlayerCoin", "");
        prefs[key.Replace("{id}", id)] = new JsonArray("s", "<?xml version=\"1.0\" encoding=\"utf-16\"?>\n<" + tag + ">" + value + "</" + tag + ">");
        File.WriteAllText(Path.Combine(dataDir, "PlayerPrefs.json"), prefs.ToJsonString());
    }

    /// <summary>Quits the game and waits for the program to end.</summary>
    public void Quit()
    {
        HostProcess.StandardInput.WriteLine("quit");
        HostProcess.WaitForExit(60000);
    }

    public void Dispose()
    {
        if (!HostProcess.HasExited)
        {
            HostProcess.Kill(true);
        }
        HostProcess.Dispose();
    }
}
