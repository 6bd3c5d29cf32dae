// Test helper: runs the console host as a player would, one command at a time, on its own data folder.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Text;

public sealed class GameHost : IDisposable
{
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
