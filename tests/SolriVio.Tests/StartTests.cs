using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using Xunit;

namespace SolriVio.Tests
{
    public class StartTests
    {
        /// <summary>
        /// Player, started as the README starts it, in a process of its own (the start sets up every
        /// process-wide core and script singleton once, which other tests set up their own way): the
        /// Initializer loads the configs and bundles and runs every Init; GameStageManager.Start, the
        /// last of them, enters the Login stage, whose screen then shows the login panel.
        /// </summary>
        [Fact]
        public void PlayerRunsTheInitChainIntoTheLoginStage()
        {
            var start = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Player.dll") + "\"")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
                StandardOutputEncoding = Encoding.UTF8,
            };
            using (Process player = Process.Start(start))
            using (new Timer(_ => player.Kill(), null, 60000, Timeout.Infinite))
            {
                var errors = player.StandardError.ReadToEndAsync();
                var log = new StringBuilder();
                string line;
                while ((line = player.StandardOutput.ReadLine()) != null)
                {
                    log.AppendLine(line);
                    if (line == "[GameStage] Show new stage LoginStage")
                    {
                        player.StandardInput.WriteLine("screen");
                        player.StandardInput.WriteLine("quit");
                    }
                }
                player.WaitForExit();

                string output = log.ToString();
                Assert.Equal(0, player.ExitCode);
                Assert.Contains("[Resource] bundle ConfigFiles is done", output);
                Assert.Contains("[GameStage] Show new stage LoginStage", output);
                Assert.Contains("LoginStage/GUI/Login/Label_Version \"版本号：1.0.0\"", output);
                Assert.Equal("", errors.Result);
            }
        }
    }
}
