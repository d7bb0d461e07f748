/*
 * Reads a weight and a VorgangsNummer from a networked continuous scale by sending a text command
 * over TCP and parsing the fixed-position reply into ScaleData. InitializeScale only pings the
 * configured IP address. ReadScaleData opens a new connection for each reading, and any failure in
 * connecting, reading or parsing yields zero weight rather than an exception.
 * ReadSimulatedScaleData produces random values plus a fixed sample reply for running without
 * hardware.
 */
using System.Net.Sockets;
using System.Text;
using Serilog;
using SydeZo.FieldConnect.Model;

namespace SydeZo.FieldConnect
{
    public class ContinousScalePLCAccess : EquipmentAccess
    {
        /// <summary>
        /// Sent as-is with Environment.NewLine appended, encoded as UTF-8.
        /// </summary>
        public string WeightCommand { get; set; }
        public int PortNumber {  get; set; }

        Random random = new Random();

        public ContinousScalePLCAccess(string ipAddress,int portnumber, string weightCommand)
        {
            this.IPAddress = ipAddress;
            this.WeightCommand = weightCommand;
            this.PortNumber = portnumber;
        }
        public bool InitializeScale()
        {
            Log.Information("Connecting to Durchlaufwaage " + this.IPAddress);
            return TryConnect();
        }


        public ScaleData ReadScaleData()
        {
            ScaleData scaleData = new ScaleData();
            string data = "";

            try
            {
                // Create a TCP client
                using (TcpClient client = new TcpClient())
                {
                    // ConnectAsync is not awaited; the fixed 500 ms sleep gives the connection
                    // time to complete, and if it has not, client.Connected is false and nothing
                    // is sent.
                    client.ConnectAsync(this.IPAddress, this.PortNumber);
                    Thread.Sleep(500);
                    Log.Information($"Connected to Scale : {this.IPAddress}:{this.PortNumber}");
                    Log.Information($"Connection Status : {client.Connected}");

                    if (client.Connected)

                    {
                        // Get the network stream
                        using (NetworkStream stream = client.GetStream())
                        {
                            // Convert command to byte array and send to server
                            byte[]? bytesToSend = Encoding.UTF8.GetBytes(this.WeightCommand + Environment.NewLine);
                            stream.Write(bytesToSend, 0, bytesToSend.Length);

                            // Receive response from server
                            byte[] responseBytes = new byte[1024];
                            // Only the bytes returned by one Read call, up to 1024, form the
                            // reply.
                            int bytesRead = stream.Read(responseBytes, 0, responseBytes.Length);
                            data = Encoding.UTF8.GetString(responseBytes, 0, bytesRead);

                            Log.Information("Data received from server: " + data);
                        }

                        // Close the client
                        client.Close();
                        Log.Information($"Connection Status :{client.Connected}");
                        client.Dispose();
                    }
                    else
                    {
                        Log.Information("The server was not connected!");
                    }
                }
            }
            catch (Exception x)
            {
                Log.Error(x.Message);
                Log.Error(x.StackTrace);
            }
            // Parsing runs only when some reply arrived; otherwise the weight is zero and
            // DataFromScale is not set.
            if(data.Length>0)
            {
                data = data.Trim();
                Log.Information("Trimmed data:" + data);
                scaleData.DataFromScale = data;
                try
                {
                    // The weight field is taken from index 23 of the trimmed reply and spans 12
                    // characters. For example, "0000465,712 " there has its comma removed, and
                    // decimal.Parse gives 465712, with the trailing space allowed. A shorter reply
                    // or non-numeric text throws and sets the weight to zero.
                    string weightData = data.Substring(23);
                    Log.Information("Final Data data:" + weightData);
                    string weightValue = weightData.Substring(0, 12);
                    Log.Information("Final Data data:" + weightValue);
                    weightValue = weightValue.Replace(",", "");
                    Log.Information("Final Data data:" + weightValue);
                    scaleData.CurrentWeight = decimal.Parse(weightValue);
                }
                catch(Exception x)
                {
                    Log.Error(x.Message);
                    scaleData.CurrentWeight = decimal.Zero;
                }
                try
                {
                    if (scaleData.DataFromScale.Length>0)
                    {
                        // The number field starts at index 35 and is read from 9 characters, then
                        // trimmed; a reply shorter than 35 characters or a non-integer field
                        // leaves VorgangsNummer unset and only logs.
                        string vorgangNrString = scaleData.DataFromScale.Substring(35);
                        Log.Information("Final Data data:" + vorgangNrString);

                        string vorgangsNumber = vorgangNrString.Substring(0, 9).Trim();                        
                        Console.WriteLine("vorgangsNumber " + vorgangsNumber);
                        if (vorgangsNumber.Length > 0 )
                            scaleData.VorgangsNummer = Int32.Parse(vorgangsNumber);
                    }
                }
                catch(Exception)
                {
                    Log.Error("Failed to read vorgangangs nummer from data received");
                }
            }
            else
                scaleData.CurrentWeight = decimal.Zero;

            return scaleData;
        }

        public ScaleData ReadSimulatedScaleData(int typeId)
        {
            ScaleData scaleData = new ScaleData();
            // Random.Next excludes the upper bound, so weights fall in 50000–59999; the random
            // VorgangsNummer is overwritten when the fixed sample parses.
            scaleData.CurrentWeight = random.Next(50000, 60000);
            scaleData.VorgangsNummer = random.Next(30000, 40000);
            scaleData.DataFromScale = " 00W1                  +0000465,712     1692615 06 2024 13:15:21";
            try
            {
                if (scaleData.DataFromScale.Length > 0)
                {
                    // Unlike the live path, the sample is not trimmed and 10 characters are taken
                    // at index 35, so its leading space shifts the fields by one.
                    string vorgangNrString = scaleData.DataFromScale.Substring(35);
                    Log.Information("Final Data data:" + vorgangNrString);

                    string vorgangsNumber = vorgangNrString.Substring(0, 10).Trim();
                    Console.WriteLine("vorgangsNumber " + vorgangsNumber);
                    if (vorgangsNumber.Length > 0)
                        scaleData.VorgangsNummer = Int32.Parse(vorgangsNumber);
                }
            }
            catch(Exception)
            {
                Log.Error("Failed to read vorgangangs nummer from data received");
            }

            return scaleData;
        }
    }
}
