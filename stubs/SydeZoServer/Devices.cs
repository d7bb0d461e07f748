// Stand-in for the yard's devices, part of the station server stand-in: a weighbridge on TCP
// (answers any command with a ';'-separated reading), a continuous PLC scale on TCP (answers a
// line with a fixed-width reading) and camera frames as JPEG. Weights and transaction numbers
// change from reading to reading.
using System.Net;
using System.Net.Sockets;
using System.Text;
using StbImageWriteSharp;

namespace SydeZoServer
{
    public static class Devices
    {
        private static readonly Random _random = new Random();
        private static int _vorgangsNumber = 27000 + new Random().Next(1000);

        public static void Start(int weighBridgePort, int plcScalePort, ILogger log)
        {
            Listen("Weighbridge", weighBridgePort, false, WeighBridgeReading, log);
            Listen("PLC scale", plcScalePort, true, PlcScaleReading, log);
        }

        /// <summary>
        /// Reading as the weighbridge sends it: STX, transaction number, date, time, two status
        /// fields, tare, unit (t) and the weight with three decimals as the last field before the
        /// closing ';'.
        /// </summary>
        public static string WeighBridgeReading()
        {
            var now = DateTime.Now;
            return FormattableString.Invariant($" \u0002;{Interlocked.Increment(ref _vorgangsNumber),10};{now:dd.MM.yyyy};{now:HH:mm:ss};1;1;{0,8};t ;{_random.Next(28000, 32000) / 1000m,8:0.000};\r\n");
        }

        /// <summary>
        /// Reading as the PLC sends it: "00W1" padded to 23 characters, the weight in 12
        /// ("+0000465,712"), the transaction number in 9, then date and time.
        /// </summary>
        public static string PlcScaleReading()
        {
            var now = DateTime.Now;
            return $" 00W1{"",19}+{_random.Next(400, 600):0000000},{_random.Next(1000):000}{Interlocked.Increment(ref _vorgangsNumber),9}{now:dd MM yyyy HH:mm:ss}\r\n";
        }

        private static void Listen(string name, int port, bool lineCommand, Func<string> reading, ILogger log)
        {
            TcpListener listener;
            try
            {
                listener = new TcpListener(IPAddress.Loopback, port);
                listener.Start();
                log.LogInformation("{Device} listening on 127.0.0.1:{Port}", name, port);
            }
            catch (SocketException ex)
            {
                log.LogError("{Device} cannot listen on port {Port}: {Message}", name, port, ex.Message);
                return;
            }
            _ = Task.Run(async () =>
            {
                while (true)
                {
                    var client = await listener.AcceptTcpClientAsync();
                    _ = Task.Run(async () =>
                    {
                        using (client)
                        {
                            try
                            {
                                var stream = client.GetStream();
                                var buffer = new byte[1024];
                                var command = new StringBuilder();
                                do
                                {
                                    int read = await stream.ReadAsync(buffer);
                                    if (read == 0) return;
                                    command.Append(Encoding.UTF8.GetString(buffer, 0, read));
                                }
                                while (lineCommand && !command.ToString().Contains('\n'));
                                var answer = reading();
                                await stream.WriteAsync(Encoding.UTF8.GetBytes(answer));
                                log.LogInformation("{Device} got {Command}, answered {Answer}", name, command.ToString().Trim(), answer.Trim());
                            }
                            catch (IOException ex)
                            {
                                log.LogWarning("{Device}: {Message}", name, ex.Message);
                            }
                        }
                    });
                }
            });
        }

        /// <summary>
        /// A 320x240 JPEG frame whose colours move with the time, so no two frames are alike.
        /// </summary>
        public static byte[] CameraFrame(string name)
        {
            const int width = 320, height = 240;
            var pixels = new byte[width * height * 3];
            int shift = (int)(DateTime.Now.Ticks / TimeSpan.TicksPerSecond % 256);
            int tint = name.StartsWith("back") ? 160 : 40;
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    int i = (y * width + x) * 3;
                    pixels[i] = (byte)(x + shift);
                    pixels[i + 1] = (byte)(y + shift);
                    pixels[i + 2] = (byte)tint;
                }
            using var stream = new MemoryStream();
            new ImageWriter().WriteJpg(pixels, width, height, ColorComponents.RedGreenBlue, stream, 90);
            return stream.ToArray();
        }
    }
}
