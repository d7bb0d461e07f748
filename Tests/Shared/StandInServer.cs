using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using SydeZo.ApiClient;
using SydeZo.ApiClient.Authorization;

namespace SydeZo.Tests
{
    /// <summary>
    /// Runs the built server stand-in (stubs/SydeZoServer) on free loopback ports for a test
    /// collection, and keeps what it logs.
    /// </summary>
    public sealed class StandInServer : IDisposable
    {
        private Process _process;
        /// <summary>
        /// The output handlers append from background threads, so every access to this buffer,
        /// Output included, is taken under a lock on it.
        /// </summary>
        private readonly StringBuilder _output = new StringBuilder();

        public StandInServer()
        {
            WeighBridgePort = FreePort();
            PlcScalePort = FreePort();
            ApiUrl = "http://127.0.0.1:" + FreePort();
            Start();
        }

        /// <summary>
        /// Kills the stand-in and starts it again on the same ports, as when the server restarts.
        /// </summary>
        public void Restart()
        {
            _process.Kill();
            // Waiting for the exit keeps the new process from starting while the old one may still
            // hold the ports.
            _process.WaitForExit();
            _process.Dispose();
            Start();
        }

        private void Start()
        {
            // Picks whichever Debug or Release build was written most recently. When neither
            // exists, Last throws InvalidOperationException.
            var serverDll = new[] { "Debug", "Release" }
                .Select(configuration => Path.Combine(RepositoryRoot, "stubs", "SydeZoServer", "bin", configuration, "net10.0", "SydeZoServer.dll"))
                .Where(File.Exists).OrderBy(File.GetLastWriteTime).Last();
            _process = new Process
            {
                StartInfo = new ProcessStartInfo("dotnet", $"\"{serverDll}\" --urls {ApiUrl} --WeighBridgePort {WeighBridgePort} --PlcScalePort {PlcScalePort} --HeartbeatSeconds 2")
                {
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true
                }
            };
            _process.OutputDataReceived += (sender, e) => { lock (_output) _output.AppendLine(e.Data); };
            _process.ErrorDataReceived += (sender, e) => { lock (_output) _output.AppendLine(e.Data); };
            _process.Start();
            // Asynchronous line reading can only begin after Start. From then on, each line raises
            // one of the handlers above.
            _process.BeginOutputReadLine();
            _process.BeginErrorReadLine();
            // Polls Ping for up to 30 s. Connection errors while the server is still starting
            // count as false, and on failure the captured log is put into the exception.
            if (!WaitFor(() => new SydeZoApiAccess(ApiUrl).IsOnline().GetAwaiter().GetResult(), 30))
                throw new InvalidOperationException("The server stand-in did not start: " + Output);
        }

        public string ApiUrl { get; }
        public int WeighBridgePort { get; }
        public int PlcScalePort { get; }

        public string Output
        {
            get { lock (_output) return _output.ToString(); }
        }

        public static string RepositoryRoot
        {
            get
            {
                var folder = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
                // Walks up from the test binaries until it reaches the folder that holds
                // SydeZo.sln.
                while (!File.Exists(Path.Combine(folder.FullName, "SydeZo.sln")))
                    folder = folder.Parent;
                return folder.FullName;
            }
        }

        public AccessToken Login()
        {
            return new SydeZoApiAccess(ApiUrl).Login("station", "station123").GetAwaiter().GetResult();
        }

        public void Send(string stationKey, string method, string jsonArguments)
        {
            using (var httpClient = new HttpClient())
                httpClient.PostAsync($"{ApiUrl}/send/{stationKey}/{method}", new StringContent(jsonArguments, Encoding.UTF8, "application/json")).GetAwaiter().GetResult().EnsureSuccessStatusCode();
        }

        /// <summary>
        /// Polls the condition until it holds or the seconds run out; exceptions count as false.
        /// </summary>
        public static bool WaitFor(Func<bool> condition, int seconds)
        {
            // With 10 seconds, the condition is tried about 50 times, once every 200 ms, before
            // the method gives false.
            var until = DateTime.Now.AddSeconds(seconds);
            while (DateTime.Now < until)
            {
                try
                {
                    if (condition())
                        return true;
                }
                catch (Exception)
                {
                }
                Thread.Sleep(200);
            }
            return false;
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void Dispose()
        {
            // Kills the process only if it is still running, then releases the handle.
            if (!_process.HasExited)
                _process.Kill();
            _process.Dispose();
        }
    }
}
