using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Runs a program (Game or MapEditor) with the player, in its own process, and gives it the player's commands
    /// as a user types them; reads back what the player prints (the log and the screen).
    /// </summary>
    public sealed class GamePlayer : IDisposable
    {
        readonly Process process;
        readonly List<string> lines = new List<string>();
        int mark;

        public GamePlayer(string program, params string[] sets)
        {
            var info = new ProcessStartInfo("dotnet") { WorkingDirectory = RepositoryRoot(), RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false, StandardOutputEncoding = Encoding.UTF8 };
            info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "player.dll"));
            info.ArgumentList.Add(program);
            foreach (string set in sets) { info.ArgumentList.Add("--set"); info.ArgumentList.Add(set); }
            process = Process.Start(info);
            process.OutputDataReceived += (s, e) => { if (e.Data != null) lock (lines) { lines.Add(e.Data); Monitor.PulseAll(lines); } };
            process.ErrorDataReceived += (s, e) => { if (e.Data != null) lock (lines) { lines.Add("stderr: " + e.Data); Monitor.PulseAll(lines); } };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
        }

        /// <summary>Starts Game against a GameServer stand-in, with the settings a README run gives.</summary>
        public static GamePlayer Game(GameServerStub.GameServer server, params string[] sets)
        {
            var all = new List<string> { "useLua=false", "useRemote=false", "httpEndpoint=" + server.Endpoint, "cfgURL=" + server.CdnUrl };
            all.AddRange(sets);
            return new GamePlayer("Game", all.ToArray());
        }

        /// <summary>The repository's folder, so that the program finds data/ as it does when started from there.</summary>
        public static string RepositoryRoot([CallerFilePath] string file = "")
        {
            return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(file), "..", ".."));
        }

        public void Send(params string[] commands)
        {
            foreach (string command in commands) process.StandardInput.WriteLine(command);
            process.StandardInput.Flush();
        }

        /// <summary>Waits until a line printed after the last Expect holds text; returns that line.</summary>
        public string Expect(string text, int seconds = 60)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            lock (lines)
            {
                while (true)
                {
                    for (int i = mark; i < lines.Count; i++)
                        if (lines[i].Contains(text)) { mark = i + 1; return lines[i]; }
                    if (process.HasExited && !process.WaitForExit(0)) break;
                    if (DateTime.Now > end || (process.HasExited && lines.Count == mark)) break;
                    Monitor.Wait(lines, 200);
                }
            }
            throw new Xunit.Sdk.XunitException("not printed: " + text + "\n--- output ---\n" + Output);
        }

        /// <summary>Runs frames until text is on the screen, then prints the screen and returns it.</summary>
        public string Screen(string until, int frames = 3000)
        {
            Send("until " + until + " " + frames, "screen", "frames 1");
            Expect("IMGUI:");
            string found = Expect(until);
            return found;
        }

        /// <summary>Runs the commands, prints the screen and returns it whole.</summary>
        public string Look(params string[] commands)
        {
            Send(commands);
            Send("screen", "until ~end 0");
            Expect("not found: ~end");
            string output = Output;
            int end = output.LastIndexOf("not found: ~end");
            int start = output.LastIndexOf("IMGUI:", end);
            return output.Substring(start, end - start);
        }

        public string Output { get { lock (lines) return string.Join("\n", lines); } }

        public void Quit()
        {
            Send("quit");
            process.WaitForExit(30000);
        }

        public void Dispose()
        {
            if (!process.HasExited) { try { process.StandardInput.Close(); } catch (IOException) { } if (!process.WaitForExit(20000)) process.Kill(true); }
            process.Dispose();
        }
    }

    /// <summary>The GameServer stand-in on free local ports for one test.</summary>
    public static class Servers
    {
        public static GameServerStub.GameServer Start(float duration = 180, int respawn = 5, float wait = 0.5f)
        {
            var server = new GameServerStub.GameServer(new GameServerStub.ServerOptions { HttpPort = 0, BattlePort = 0, Duration = duration, Respawn = respawn, Wait = wait, Log = TextWriter.Null });
            server.Start();
            return server;
        }
    }
}
