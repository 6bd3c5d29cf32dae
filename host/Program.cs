// The console host: it does the engine's part and no more. It makes the boot scene's one object
// (holding GameMain), runs the frame loop at about 30 frames a real second, and takes typed
// commands on stdin (wait, click, press, release, drag, pinch, show, quit). Answers go to stdout,
// the game's log to stderr.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// One frame's length: each frame advances the game by it, and the main loop also waits up to
    /// this long, cut to 33 ms, for a command, which keeps idle running near 30 frames a real
    /// second.
    /// </summary>
    const float FrameTime = 1f / 30f;

    public static int Main(string[] args)
    {
        string dataDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "FireStation");
        for (int i = 0; i < args.Length; i++)
        {
            switch (args[i])
            {
                // args[++i] takes the next argument as this flag's value, and the loop then skips
                // it.
                case "--data": dataDir = args[++i]; break;
                case "--server": GameMain.ServerAddress = args[++i]; break;
                case "--double-income": GameMain.DoubleIncomeState = true; break;
                // An unknown argument prints the usage line to stderr and ends with exit code 2
                // before anything is created.
                default:
                    Console.Error.WriteLine("usage: host [--data DIR] [--server HOST:PORT] [--double-income]");
                    return 2;
            }
        }
        Directory.CreateDirectory(dataDir);
        // The full path fixes a relative --data directory against the working directory at start.
        StubEngine.PersistentDataPath = Path.GetFullPath(dataDir);

        var commands = new BlockingCollection<string>();
        // Console reading blocks, so it runs on its own thread and hands lines to the frame loop
        // through the blocking collection; at the end of input it queues "quit", so closing stdin
        // ends the program the same way as typing quit.
        var reader = new Thread(() =>
        {
            string line;
            while ((line = Console.In.ReadLine()) != null)
            {
                commands.Add(line);
            }
            commands.Add("quit");
        });
        // A background thread does not keep the process alive, so returning from Main ends it even
        // while ReadLine still waits.
        reader.IsBackground = true;
        reader.Start();

        // The static options from the arguments are set before this component is added, so
        // GameMain's Awake and Start see them.
        new GameObject("GameMain").AddComponent<GameMain>();
        while (true)
        {
            // Each pass runs one frame first, so frames keep coming while no command arrives; a
            // queued command is taken at once and runs right after that frame.
            StubEngine.Frame(FrameTime);
            string command;
            if (!commands.TryTake(out command, (int)(FrameTime * 1000)))
            {
                continue;
            }
            // Run returns false only for quit, and the host then exits with 0.
            if (!Run(command.Trim()))
            {
                return 0;
            }
            // Flushing after each command lets a program reading stdout through a pipe see the
            // answer before it sends the next command.
            Console.Out.Flush();
        }
    }

    /// <summary>Runs one command; false when the program ends.</summary>
    static bool Run(string command)
    {
        // At most two pieces, the verb and everything after it, so a path may hold spaces; the
        // rest can keep leading spaces, which the Trim below removes.
        string[] words = command.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
            return true;
        }
        string rest = words.Length > 1 ? words[1].Trim() : "";
        try
        {
            switch (words[0])
            {
                case "wait":
                    // The frames run at once without sleeping; "wait" with no number parses an
                    // empty string and answers bad number.
                    RunFrames(float.Parse(rest, CultureInfo.InvariantCulture));
                    Console.WriteLine("waited " + rest);
                    break;
                case "click":
                case "press":
                case "release":
                    GameObject target = StubEngine.FindPath(rest);
                    // Through activeInHierarchy an object under an inactive parent counts as
                    // missing, and no input is sent to it.
                    if (target == null || !target.activeInHierarchy)
                    {
                        Console.WriteLine("no active object " + rest);
                        break;
                    }
                    if (words[0] == "click") StubEngine.Tap(target);
                    else if (words[0] == "press") StubEngine.Press(target);
                    else StubEngine.Release(target);
                    // One frame after the input lets the game react before the answer is printed.
                    RunFrames(FrameTime);
                    // Dropping a trailing e before "ed" gives clicked, pressed and released.
                    Console.WriteLine(words[0].TrimEnd('e') + "ed " + rest);
                    break;
                case "drag":
                    // "drag 5" has one number, so d[1] throws and the catch below answers missing
                    // argument.
                    string[] d = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    StubEngine.Drag(float.Parse(d[0], CultureInfo.InvariantCulture), float.Parse(d[1], CultureInfo.InvariantCulture));
                    // Half a game second runs 15 frames before the answer.
                    RunFrames(0.5f);
                    Console.WriteLine("dragged " + rest);
                    break;
                case "pinch":
                    StubEngine.Pinch(float.Parse(rest, CultureInfo.InvariantCulture));
                    RunFrames(0.5f);
                    Console.WriteLine("pinched " + rest);
                    break;
                case "show":
                    // Show's text already ends each line with a newline.
                    Console.Write(Show(rest));
                    break;
                case "quit":
                    StubEngine.Pause(true);
                    StubEngine.Quit();
                    Console.WriteLine("bye");
                    return false;
                default:
                    Console.WriteLine("commands: wait S | click PATH | press PATH | release PATH | drag DX DY | pinch D | show [PATH] | quit");
                    break;
            }
        }
        catch (FormatException)
        {
            Console.WriteLine("bad number in: " + command);
        }
        catch (IndexOutOfRangeException)
        {
            Console.WriteLine("missing argument in: " + command);
        }
        return true;
    }

    /// <summary>Runs the frames of the given game seconds without waiting for the clock.</summary>
    public static void RunFrames(float seconds)
    {
        // The 0.0001 margin absorbs float drift in t: for 0.5 seconds, fifteen additions of
        // FrameTime can land a hair under 0.5, and without the margin a sixteenth frame would run;
        // RunFrames(FrameTime) runs one frame, and zero or less runs none.
        for (float t = 0; t < seconds - 0.0001f; t += FrameTime)
        {
            StubEngine.Frame(FrameTime);
        }
    }

    /// <summary>The active objects under the path (all when empty), a line each, with what they show.</summary>
    public static string Show(string path)
    {
        var text = new StringBuilder();
        // With no path each root object is listed under its own name.
        if (path.Length == 0)
        {
            foreach (GameObject root in StubEngine.Roots())
            {
                ShowObject(root, root.name, text);
            }
        }
        else
        {
            GameObject start = StubEngine.FindPath(path);
            if (start == null || !start.activeInHierarchy)
            {
                return "no active object " + path + "\n";
            }
            ShowObject(start, path, text);
        }
        return text.ToString();
    }

    static void ShowObject(GameObject target, string path, StringBuilder text)
    {
        // Only activeSelf is checked because the walk reaches a child only through active parents,
        // so an inactive object hides its whole subtree.
        if (!target.activeSelf)
        {
            return;
        }
        text.Append(path);
        if (target.tag != "Untagged")
        {
            text.Append(" #").Append(target.tag);
        }
        // GetComponents, not GetComponent: on a placeholder GetComponent would add what it asks for.
        foreach (Component part in target.GetComponents<Component>())
        {
            // Newlines in a label are written as \n so each object stays on one output line.
            if (part is Text label && !string.IsNullOrEmpty(label.text))
            {
                text.Append(" \"").Append(label.text.Replace("\n", "\\n")).Append('"');
            }
            if (part is Image image)
            {
                if (image.sprite != null) text.Append(" sprite=").Append(image.sprite.name);
                // Fill appears only below full, rounded to two places: 0.5 gives fill=0.50.
                if (image.fillAmount < 1f) text.Append(" fill=").Append(image.fillAmount.ToString("0.00", CultureInfo.InvariantCulture));
            }
            if (part is Camera cam)
            {
                Vector3 at = cam.transform.position;
                // The "0.##" format drops trailing zeros, so a position of 10 prints as 10 and 2.5
                // as 2.5.
                text.Append(string.Format(CultureInfo.InvariantCulture, " pos=({0:0.##}, {1:0.##}, {2:0.##}) size={3:0.##}", at.x, at.y, at.z, cam.orthographicSize));
            }
            if (part is Toggle toggle)
            {
                text.Append(toggle.isOn ? " [on]" : " [off]");
            }
            // A Toggle is also a Selectable, so a disabled toggle shows both its state and [not
            // interactable].
            if (part is Selectable selectable && !selectable.interactable)
            {
                text.Append(" [not interactable]");
            }
        }
        text.Append('\n');
        for (int i = 0; i < target.transform.childCount; i++)
        {
            GameObject child = target.transform.GetChild(i).gameObject;
            // Children follow their parent's line in transform order, and each child's path is its
            // parent's path plus "/" and its name.
            ShowObject(child, path + "/" + child.name, text);
        }
    }
}
