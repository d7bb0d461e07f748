using System.Diagnostics;
using System.Text;
using System.Text.RegularExpressions;
using SydeZo.FieldConnect;
using Xunit;

namespace SydeZo.Tests
{
    /// <summary>
    /// The field client as its users run it: a process with a stored station user, joined to the
    /// server stand-in's hub.
    /// </summary>
    [Collection("Server")]
    public class FieldConnectProgramTests
    {
        private readonly StandInServer _server;

        /// <summary>
        /// xUnit injects the one StandInServer that the Server collection shares, so a restart here
        /// is seen by every test in that collection.
        /// </summary>
        public FieldConnectProgramTests(StandInServer server)
        {
            _server = server;
        }

        [Fact]
        public void FieldConnect_RefreshesItsToken_PostsTheCapturedWeight_ReconnectsOnce_AndShutsDownWhenAsked()
        {
            var configHome = Directory.CreateTempSubdirectory("sydezo-fieldconnect").FullName;
            Directory.CreateDirectory(Path.Combine(configHome, "SydeZo"));
            // The stored token "expired" matches none of the GUID tokens the server hands out, so
            // the client has to log in again before it can join group SIM-2.
            File.WriteAllText(Path.Combine(configHome, "SydeZo", "sydezouser.json"),
                $"{{\"ApiUrl\":\"{_server.ApiUrl}\",\"UserName\":\"station\",\"Password\":\"station123\",\"ClientType\":\"FieldClient\",\"StationKey\":\"SIM-2\",\"Token\":\"expired\"}}");

            using var fieldConnect = StartFieldConnect(configHome, out var output);
            try
            {
                Assert.True(StandInServer.WaitFor(() => Read(output).Contains("Added to Group SIM-2"), 30), Read(output));

                _server.Send("SIM-2", "CaptureScaleData", "[101, 7, 1, 21, false]");

                Assert.True(StandInServer.WaitFor(() => _server.Output.Contains("ScaleData 101 from station SIM-2"), 20), _server.Output);
                var weight = Regex.Match(_server.Output, @"ScaleData 101 from station SIM-2: weight (\d+)").Groups[1].Value;
                Assert.InRange(int.Parse(weight), 28000, 31999);

                // A restarted server: the client joins its group again, starts the connection only
                // once, and keeps taking captures.
                _server.Restart();
                // The first join line stays in the output, so only a count of two shows that the
                // client joined again after the restart.
                Assert.True(StandInServer.WaitFor(() => Regex.Matches(Read(output), "Added to Group SIM-2").Count >= 2, 30), Read(output));
                _server.Send("SIM-2", "CaptureScaleData", "[102, 7, 3, 21, false]");
                Assert.True(StandInServer.WaitFor(() => _server.Output.Contains("ScaleData 102 from station SIM-2"), 20), _server.Output);
                // A second start of the running connection fails, and used to be retried every five
                // seconds for good; one such failure may come from a start made during another.
                Assert.False(StandInServer.WaitFor(() => Regex.Matches(AfterLastJoin(output), "cannot be started").Count > 1, 12), Read(output));

                _server.Send("SIM-2", "ShutDownClient", "[\"now\"]");
                // WaitForExit gives false after ten seconds, and the finally block then kills the
                // process.
                Assert.True(fieldConnect.WaitForExit(10000));
            }
            finally
            {
                if (!fieldConnect.HasExited)
                    fieldConnect.Kill();
            }
        }

        [Fact]
        public void FieldConnect_WithNoStoredUser_LogsInvalidLoginDetails()
        {
            using var fieldConnect = StartFieldConnect(Directory.CreateTempSubdirectory("sydezo-nouser").FullName, out var output);

            Assert.True(fieldConnect.WaitForExit(20000));
            Assert.Contains("Invalid login details", Read(output));
        }

        private static Process StartFieldConnect(string configHome, out StringBuilder output)
        {
            // Standard input is redirected but never written.
            var startInfo = new ProcessStartInfo("dotnet", $"\"{typeof(ApiAccess).Assembly.Location}\"")
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                WorkingDirectory = configHome
            };
            startInfo.Environment["XDG_CONFIG_HOME"] = configHome;
            // A lambda cannot capture an out parameter, so the handler uses this local, which
            // holds the same builder.
            var collected = output = new StringBuilder();
            var process = new Process { StartInfo = startInfo };
            // e.Data is null once the stream ends, and AppendLine(null) then adds just a line
            // break.
            process.OutputDataReceived += (sender, e) => { lock (collected) collected.AppendLine(e.Data); };
            process.Start();
            // Reading has to begin after Start; without it, the handler never fires.
            process.BeginOutputReadLine();
            return process;
        }

        private static string AfterLastJoin(StringBuilder output)
        {
            var text = Read(output);
            // LastIndexOf gives -1 before any join, which makes Substring throw, so this is only
            // called after a join has been seen.
            return text.Substring(text.LastIndexOf("Added to Group"));
        }

        private static string Read(StringBuilder output)
        {
            lock (output) return output.ToString();
        }
    }
}
