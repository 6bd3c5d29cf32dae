// The visitor login against the server stand-in, saving to it, its messages' dialogs and the reconnect.
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

public class ServerTests
{
    const string Prompt = "Canvas_AlwaysUI/PromptUI";
    const string DialogOk = Prompt + "/CustomConfirmDialog(Clone)/Btn_OK";

    /// <summary>The server stand-in as its own process on loopback; its console output is kept.</summary>
    sealed class ServerProcess : IDisposable
    {
        /// <summary>
        /// Started once in the constructor and killed in Dispose.
        /// </summary>
        readonly Process ServerProc;
        /// <summary>
        /// Filled from the output event on another thread, so every read and write takes the lock.
        /// </summary>
        readonly StringBuilder Output = new StringBuilder();
        /// <summary>
        /// Makes Dispose run once, because a test may dispose the server early and the using block
        /// disposes it again.
        /// </summary>
        bool Stopped;
        public readonly int Port;

        public ServerProcess(string dataFile, int port = 0)
        {
            // Port 0 is passed through unchanged, and the port actually used is read back from the
            // first listening line.
            var info = new ProcessStartInfo("dotnet", $"Server.dll --port {port} --data \"{dataFile}\"")
            {
                WorkingDirectory = AppContext.BaseDirectory,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                UseShellExecute = false,
            };
            ServerProc = Process.Start(info);
            ServerProc.OutputDataReceived += (s, e) => { if (e.Data != null) lock (Output) Output.AppendLine(e.Data); };
            ServerProc.BeginOutputReadLine();
            string first = WaitFor("listening on 127.0.0.1:");
            int start = first.IndexOf("127.0.0.1:") + 10;
            Port = int.Parse(first.Substring(start, first.IndexOf(',', start) - start));
        }

        public string Text { get { lock (Output) return Output.ToString(); } }

        /// <summary>How many times the output holds text.</summary>
        public int Count(string text)
        {
            string all = Text;
            int found = 0;
            // Each search starts one past the last hit, so overlapping hits are counted too.
            for (int at = all.IndexOf(text); at >= 0; at = all.IndexOf(text, at + 1))
            {
                found++;
            }
            return found;
        }

        /// <summary>Waits until the output holds text `count` times and returns the output.</summary>
        public string WaitFor(string text, int count = 1)
        {
            // Polls every 100 ms for at most 300 rounds, about 30 s. If the count is still short,
            // the assertion fails with the whole output.
            for (int i = 0; i < 300 && Count(text) < count; i++)
            {
                Thread.Sleep(100);
            }
            Assert.True(Count(text) >= count, "server never printed " + text + " " + count + " times:\n" + Text);
            return Text;
        }

        /// <summary>Types a command on the server's console and waits for its answer.</summary>
        public void Send(string command)
        {
            // Only "drop" has its own answer; every other command expects the answer for one
            // client.
            string answer = command == "drop" ? "dropped all clients" : "sent to 1 client";
            // Counts the answer first, so a line printed by an earlier command cannot satisfy this
            // wait.
            int before = Count(answer);
            ServerProc.StandardInput.WriteLine(command);
            WaitFor(answer, before + 1);
        }

        public void Dispose()
        {
            if (Stopped)
            {
                return;
            }
            Stopped = true;
            if (!ServerProc.HasExited)
            {
                // Kill(true) also ends the process's child processes. Up to 10 s is then allowed
                // for the exit.
                ServerProc.Kill(true);
                ServerProc.WaitForExit(10000);
            }
            ServerProc.Dispose();
        }
    }

    static string TempFile()
    {
        // A fresh name per server means no earlier run's saved players are seen.
        return Path.Combine(Path.GetTempPath(), "firestation-server-" + Guid.NewGuid().ToString("N") + ".json");
    }

    static string AccountId(GameHost host)
    {
        string ini = File.ReadAllText(Path.Combine(host.DataDir, "AccountInfo.ini"));
        // 17 is the length of "VisitorAccountId=". Everything after it in the file, trimmed, is
        // taken as the id.
        return ini.Substring(ini.IndexOf("VisitorAccountId=") + 17).Trim();
    }

    /// <summary>Starts the host against the server and waits until its login is answered and read.</summary>
    static GameHost LoggedInHost(ServerProcess server, string dataDir = null)
    {
        // Counts earlier player replies, so the wait below needs one more from this host's login.
        int logins = server.Count("-> player ");
        var host = new GameHost(dataDir, "--server 127.0.0.1:" + server.Port);
        server.WaitFor("-> player ", logins + 1);
        host.Run("wait 3");
        return host;
    }

    [Fact]
    public void VisitorLoginReadsThePlayerAndTheNextLoginReturnsWhatWasSaved()
    {
        using (var server = new ServerProcess(TempFile()))
        {
            string dataDir;
            string id;
            using (var host = LoggedInHost(server))
            {
                dataDir = host.DataDir;
                id = AccountId(host);
                Assert.Contains("2 login (asked id 0,", server.Text);
                Assert.Contains("-> player " + id + ": coin 5000, diamond 0, map 0", server.Text);
                Assert.Contains("Text_Money \"5K\"", host.Run("show " + GameHost.TopBar));
                // Quit during the tutorial: nothing is saved to the server yet.
                host.Quit();
                // Waits until the output holds two disconnect lines, then checks that nothing was
                // saved.
                Assert.DoesNotContain("saved player", server.WaitFor("client disconnected", 2));
            }

            long coins;
            using (var host = LoggedInHost(server, dataDir))
            {
                Assert.Contains("2 login (asked id " + id + ",", server.Text);
                host.FinishTutorial();
                // The coins after the tutorial, to compare with what the next login reads back.
                coins = host.SettledCoins();
                host.Quit();
                string saved = server.WaitFor("client disconnected", 4);
                Assert.Contains("220 saved player " + id + ": coin ", saved);
                Assert.Contains("217 saved player " + id + " tasks: ", saved);
                Assert.Contains("217 saved player " + id + " building 5: 1 furniture", saved);
            }

            using (var host = LoggedInHost(server, dataDir))
            {
                Assert.Matches("-> player " + id + ": coin [1-9][0-9]*, diamond 0, map [1-9], tasks [0-9,]+, buildings [1-9]", server.Text);
                // The reloaded coins must match the saved ones, within the change
                // GameHost.Meanwhile allows.
                GameHost.AssertChangedBy(host.Coins() - coins, 0, GameHost.Meanwhile());
                Assert.StartsWith("no active object", host.Run("show Canvas_AlwaysUI/UI/Guide(Clone)"));
                // The day's login reward was taken in the first session under the same id.
                Assert.DoesNotContain("LoginReward", host.Run("show " + Prompt));
            }
        }
    }

    [Fact]
    public void ServerMessagesOpenTheirDialogsAndBackToLoginClosesTheLink()
    {
        using (var server = new ServerProcess(TempFile()))
        using (var host = LoggedInHost(server))
        {
            // The message opens a dialog with the text; OK closes it.
            void MessageShowsItsDialog(string message, string text)
            {
                server.Send(message);
                host.Run("wait 1");
                Assert.Contains(text, host.Run("show " + Prompt));
                host.Run("click " + DialogOk);
                host.Run("wait 1");
                Assert.DoesNotContain("CustomConfirmDialog", host.Run("show " + Prompt));
            }

            // Counts disconnects before the messages, so the checks below can tell whether a
            // message closed the link.
            int links = server.Count("client disconnected");
            MessageShowsItsDialog("send 159", "\"Lost the login server.\"");
            MessageShowsItsDialog("send 18", "\"You have left the game.\"");
            // Neither of the first two messages closed the link.
            Assert.Equal(links, server.Count("client disconnected"));

            // Two messages are sent at once, and both dialogs must then be on screen together.
            server.Send("send 60");
            server.Send("send 17");
            host.Run("wait 1");
            string dialogs = host.Run("show " + Prompt);
            Assert.Contains("\"All connections were closed. Back to login.\"", dialogs);
            Assert.Contains("\"The server closed the connection.\"", dialogs);
            // The first OK leads to the link closing. The buildings stay on screen, and a second
            // OK clears the last dialog.
            host.Run("click " + DialogOk);
            server.WaitFor("client disconnected", links + 1);
            host.Run("wait 3");
            Assert.Contains("#Building", host.Run("show BuildingRoot"));
            host.Run("click " + DialogOk);
            host.Run("wait 3");
            Assert.DoesNotContain("CustomConfirmDialog", host.Run("show " + Prompt));
            Assert.Contains("Text_Money", host.Run("show " + GameHost.TopBar));
            Assert.Contains("#Building", host.Run("show BuildingRoot"));
            // Nothing in the host's log mentions CMsgDispatcher.
            Assert.DoesNotContain("CMsgDispatcher", host.Log.ToString());
        }
    }

    [Fact]
    public void LoginIsRetriedUntilTheServerIsUp()
    {
        // Binds to port 0 to get a free port, then releases it, so nothing listens there until the
        // server starts below.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        using (var host = new GameHost(null, "--server 127.0.0.1:" + port))
        {
            host.Run("wait 4");
            Assert.Contains("Text_Money \"5K\"", host.Run("show " + GameHost.TopBar));
            // With no server answering yet, the game runs with its starting money and no account
            // file is written.
            Assert.False(File.Exists(Path.Combine(host.DataDir, "AccountInfo.ini")));
            using (var server = new ServerProcess(TempFile(), port))
            {
                // Started on the same port, the server gets a login from the host's retries
                // without the host being restarted.
                host.Run("wait 4");
                server.WaitFor("-> player ");
                host.Run("wait 1");
                Assert.Contains("-> player " + AccountId(host) + ":", server.Text);
            }
        }
    }

    [Fact]
    public void ADroppedConnectionReconnectsAndLogsInAgain()
    {
        string dataFile = TempFile();
        int port;
        using (var server = new ServerProcess(dataFile))
        using (var host = LoggedInHost(server))
        {
            port = server.Port;
            // After the drop, the host's prompt shows attempt 1, and within six seconds a second
            // login reaches the server.
            server.Send("drop");
            host.Run("wait 1");
            Assert.Contains("网络正在尝试第1次重连...", host.Run("show " + Prompt));
            host.Run("wait 6");
            server.WaitFor("-> player ", 2);
            host.Run("wait 1");
            Assert.DoesNotContain("CustomWaitDialog", host.Run("show " + Prompt));

            // The server goes away: the attempts go on, counted, until it is back.
            server.Dispose();
            host.Run("wait 6");
            Assert.Contains("网络正在尝试第2次重连...", host.Run("show " + Prompt));
            // The same data file and port as before. The prompt counted attempt 2 while the server
            // was down, and it goes away once the login succeeds.
            using (var again = new ServerProcess(dataFile, port))
            {
                host.Run("wait 6");
                again.WaitFor("-> player ");
                host.Run("wait 1");
                Assert.DoesNotContain("CustomWaitDialog", host.Run("show " + Prompt));
            }
        }
    }
}
