/*
 * Runs the game host as a child dotnet process with its own save folder, feeds it the commands and
 * then quit, and returns everything it printed. Repeated Play calls on one instance reuse the
 * folder, so a later run starts from what an earlier one saved.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace Game.Tests
{
    /// <summary>Plays the game as a user would: a fresh host process fed the host's commands, with its own save folder.</summary>
    public sealed class HostRun
    {
        /// <summary>
        /// A fresh folder name per instance; nothing here creates the folder.
        /// </summary>
        public string SaveDir { get; } = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

        public string Play(params string[] commands)
        {
            string host = Path.Combine(AppContext.BaseDirectory, "example.dll");
            var psi = new ProcessStartInfo("dotnet", $"\"{host}\" --save \"{SaveDir}\" --seed 1")
            {
                RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true,
                WorkingDirectory = AppContext.BaseDirectory,
            };
            using var p = Process.Start(psi);
            // Both pipes are read asynchronously before any command is written, so a full output
            // buffer cannot block the host while input is still being sent.
            var err = p.StandardError.ReadToEndAsync();
            var output = p.StandardOutput.ReadToEndAsync();
            foreach (var c in commands) p.StandardInput.WriteLine(c);
            p.StandardInput.WriteLine("quit");
            p.StandardInput.Close();
            // Waits up to 240000 ms, which is four minutes. On timeout it kills the process tree,
            // and the exception carries the output read so far.
            if (!p.WaitForExit(240000)) { p.Kill(true); throw new TimeoutException(output.Result); }
            // Stderr is appended after all of stdout, not interleaved with it.
            return output.Result + err.Result;
        }
    }
}
