using System.Diagnostics;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using StbImageSharp;
using SydeZo.FieldConnect;
using SydeZo.FieldConnect.Model;
using Xunit;

namespace SydeZo.Tests
{
    /// <summary>
    /// The field client's device readers, through its own classes, against the device stand-ins.
    /// </summary>
    [Collection("Server")]
    public class DeviceTests
    {
        private readonly StandInServer _server;

        public DeviceTests(StandInServer server)
        {
            _server = server;
        }

        [Fact]
        public void WeighBridge_ReadsWeightAndTransactionNumber_InAnyCulture()
        {
            // Both reads run under a German culture, whose decimal comma must not change how the
            // reply's weight is parsed. The original culture is restored in finally, so later
            // tests keep it.
            var weighBridge = new WeighBridgeAccess("127.0.0.1", _server.WeighBridgePort, "<FP0>");
            var culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            ScaleData first, second;
            try
            {
                first = weighBridge.ReadScaleData();
                second = weighBridge.ReadScaleData();
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }

            Assert.InRange(first.CurrentWeight, 28m, 31.999m);
            Assert.Contains(";" + first.VorgangsNummer.ToString().PadLeft(10) + ";", first.DataFromScale);
            // Each read must get a larger transaction number than the one before.
            Assert.True(second.VorgangsNummer > first.VorgangsNummer);
        }

        [Fact]
        public void WeighBridge_WithNoDeviceOrNoAnswer_GivesNoWeight()
        {
            // Port 1 on loopback is where the test expects no device. The reader returns zeros
            // there rather than throwing.
            var scaleData = new WeighBridgeAccess("127.0.0.1", 1, "<FP0>").ReadScaleData();

            Assert.Equal((0m, 0), (scaleData.CurrentWeight, scaleData.VorgangsNummer));

            // A device that takes the connection and the command but never answers.
            var silentDevice = new TcpListener(IPAddress.Loopback, 0);
            silentDevice.Start();
            try
            {
                // The read runs on a task so the test can bound the wait at 40 s. The started
                // listener accepts connections at the TCP level but never answers, so the reader
                // must give up on its own within that time.
                var read = Task.Run(() => new WeighBridgeAccess("127.0.0.1", ((IPEndPoint)silentDevice.LocalEndpoint).Port, "<FP0>").ReadScaleData());
                Assert.True(read.Wait(TimeSpan.FromSeconds(40)));
                Assert.Equal((0m, 0), (read.Result.CurrentWeight, read.Result.VorgangsNummer));
            }
            finally
            {
                // Stopping in finally frees the port even when an assertion fails.
                silentDevice.Stop();
            }
        }

        [Fact]
        public void ContinousScale_ReadsTheFixedWidthReply()
        {
            var scale = new ContinousScalePLCAccess("127.0.0.1", _server.PlcScalePort, "W1                  WMS       ");

            var scaleData = scale.ReadScaleData();

            // The weight must fall between 400000 and 599999. The transaction number is the nine
            // characters from index 35 of the raw reply, trimmed, so "    12345" gives 12345.
            Assert.InRange(scaleData.CurrentWeight, 400000m, 599999m);
            Assert.Equal(scaleData.DataFromScale.Substring(35, 9).Trim(), scaleData.VorgangsNummer.ToString());
            Assert.True(scaleData.VorgangsNummer > 0);
        }

        [Fact]
        public void Simulation_GivesLoadedOrEmptyTruckWeights()
        {
            var simulation = new ScaleSimulationAccess();

            // Argument 1 gives a loaded truck's weight, 28000 to 31999, and argument 3 an empty
            // truck's weight, 3000 to 3999.
            Assert.InRange(simulation.ReadScaleData(1).CurrentWeight, 28000m, 31999m);
            Assert.InRange(simulation.ReadScaleData(3).CurrentWeight, 3000m, 3999m);
        }

        [Fact]
        public void Camera_GivesTheFrameAsBase64Jpeg_AndNothingWithoutASource()
        {
            var frameFile = Path.GetTempFileName();
            using (var httpClient = new HttpClient())
                File.WriteAllBytes(frameFile, httpClient.GetByteArrayAsync(_server.ApiUrl + "/camera/front.jpg").GetAwaiter().GetResult());

            // StbImageSharp decodes and parses the base64 string, so it must be a real image, here
            // 320 × 240.
            var image = ImageResult.FromMemory(Convert.FromBase64String(new CameraAccess(frameFile, false).GetImageString()));

            Assert.Equal((320, 240), (image.Width, image.Height));
            // A missing source gives an empty string, not an exception.
            Assert.Equal("", new CameraAccess(frameFile + ".missing", false).GetImageString());
        }

        [Fact]
        public void SerialScale_TakesTheWeightFromThePort()
        {
            // A unique path for each run keeps a leftover link from an earlier run from colliding
            // with this one.
            var port = Path.Combine(Path.GetTempPath(), "sydezo-test-scale-" + Guid.NewGuid().ToString("N"));
            // socat links two pseudo-terminals: the scale opens the port path, and the test writes
            // frames into the "-feed" path.
            using var socat = Process.Start("socat", $"pty,raw,echo=0,link={port} pty,raw,echo=0,link={port}-feed");
            try
            {
                // socat creates the links after it starts, so the test waits for them before the
                // scale opens the port.
                Assert.True(StandInServer.WaitFor(() => File.Exists(port + "-feed"), 10));
                var serialScale = new SerialScaleAccess(port);
                Assert.True(serialScale.InitializeScale());

                File.WriteAllText(port + "-feed", "29.47 t\r\n");

                // Reading is polled because the frame passes through the terminal pair
                // asynchronously. "29.47 t" must yield 29.47.
                Assert.True(StandInServer.WaitFor(() => serialScale.ReadScaleData().CurrentWeight == 29.47m, 10));

                // A frame in two pieces, a frame with leading blanks, then a line with no weight.
                File.WriteAllText(port + "-feed", "31.");
                // The pause makes the two halves arrive as separate writes, so the reader must
                // join "31." and "07 t" into 31.07.
                Thread.Sleep(500);
                File.WriteAllText(port + "-feed", "07 t\r\n");
                Assert.True(StandInServer.WaitFor(() => serialScale.ReadScaleData().CurrentWeight == 31.07m, 10));
                // Leading blanks must not stop the weight, 28.93, from being read.
                File.WriteAllText(port + "-feed", "  28.93 t\r\n");
                Assert.True(StandInServer.WaitFor(() => serialScale.ReadScaleData().CurrentWeight == 28.93m, 10));
                var first = serialScale.ReadScaleData();
                // A line with no number must leave the last weight, 28.93, in place.
                File.WriteAllText(port + "-feed", "t\r\n");
                Thread.Sleep(1100);
                var second = serialScale.ReadScaleData();
                Assert.Equal(28.93m, second.CurrentWeight);
                // After more than a second, the weight is unchanged, but the reading must carry a
                // different VorgangsNummer than the read before.
                Assert.NotEqual(first.VorgangsNummer, second.VorgangsNummer);
            }
            finally
            {
                // Killing socat removes the pseudo-terminals, and the using declaration then
                // disposes the process handle.
                socat.Kill();
            }
        }

        [Fact]
        public void SubmitScaleDataNotification_PostsToTheServer_AndReportsAFailure()
        {
            var notification = new ScaleDataNotificationDTO { Id = 77, Weight = 29340m, VorgangsNumber = 27001, StationKey = "NORTH-1", VehicleFrontImage = "AAAA" };

            Assert.True(new ApiAccess(_server.ApiUrl).SubmitScaleDataNotification(notification));
            Assert.True(StandInServer.WaitFor(() => _server.Output.Contains("ScaleData 77 from station NORTH-1: weight 29340, VorgangsNumber 27001"), 10), _server.Output);
            // An unreachable API gives false instead of throwing.
            Assert.False(new ApiAccess("http://127.0.0.1:1").SubmitScaleDataNotification(notification));
        }
    }
}
