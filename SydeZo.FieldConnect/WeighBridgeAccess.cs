/*
 * Reads weights from a weighbridge over TCP. Each attempt in ReadScaleData opens a new connection,
 * sends WeightCommand as UTF-8 and reads one reply. It then splits the semicolon-separated frame
 * into a weight and a transaction number. It makes up to three attempts, one second apart, and
 * stops early once a positive transaction number is parsed. InitializeScale only delegates to
 * TryConnect. ReadSimulatedScaleData makes a reading from random weights and a fixed sample frame.
 */
using Serilog;
using SydeZo.FieldConnect.Model;
using System.Net.Sockets;
using System.Text;


namespace SydeZo.FieldConnect
{
    /// <summary>
    /// IPAddress is assigned here but declared on the base type.
    /// </summary>
    public class WeighBridgeAccess : EquipmentAccess
    {
        /// <summary>
        /// Sent as it is on every attempt; no line end is added here.
        /// </summary>
        public string WeightCommand { get; set; }
        public int PortNumber { get; set; }
        private Random random = new Random();

        public WeighBridgeAccess(string ipAddress, int portnumber, string weightCommand)
        {
            IPAddress = ipAddress;
            WeightCommand = weightCommand;
            PortNumber = portnumber;
        }

        public bool InitializeScale()
        {
            Log.Information("Connecting to Weighbridge " + IPAddress);
            // ReadScaleData opens its own connection on each attempt, so it does not depend on
            // this result.
            return TryConnect();
        }

        public ScaleData ReadScaleData()
        {
            // One ScaleData is kept over all attempts, so a later failed attempt can leave the
            // weight or raw text set by an earlier one.
            var scaleData = new ScaleData();
            // Declared outside the loop, so an attempt that reads nothing, for example after a
            // failed connect, parses the previous reply again.
            string receivedData = "";

            int retryCount = 0;
            // Attempts run while retryCount is 0, 1 or 2, so there are at most three, with a
            // one-second sleep between them but none after the last.
            int maxRetryCount = 2;

            while (retryCount <= maxRetryCount)
            {
                using (TcpClient tcpClient = new TcpClient())
                {
                    try
                    {
                        // The connect runs on a thread-pool task that is waited on synchronously.
                        // A refused or unreachable endpoint throws here, and the catch ends that
                        // attempt.
                        Task connectTask = Task.Run(async () => await tcpClient.ConnectAsync(IPAddress, PortNumber));
                        connectTask.GetAwaiter().GetResult(); // Wait for the task to complete synchronously
                        Log.Information($"Connected to Scale : {IPAddress}:{PortNumber}");
                        Log.Information("Connection Status : " + tcpClient.Connected);
                        if (tcpClient.Connected)
                        {
                            Log.Information("Attempting to read data from Scale : " + IPAddress);
                            using (NetworkStream stream = tcpClient.GetStream())
                            {
                                // A scale that takes the command but never answers fails the
                                // attempt after five seconds instead of blocking the read.
                                stream.ReadTimeout = 5000;

                                // Convert the data to be sent into a byte array using UTF-8 encoding
                                byte[] dataToSend = Encoding.UTF8.GetBytes(this.WeightCommand);

                                // Send the data to the scale
                                stream.Write(dataToSend, 0, dataToSend.Length);
                                Log.Information("Data sent to scale: " + WeightCommand);

                                // Receive the response from the scale
                                byte[] buffer = new byte[1024];
                                // A single Read takes whatever has arrived, up to 1024 bytes, so a
                                // reply split across packets is parsed from its first part only.
                                int bytesRead = stream.Read(buffer, 0, buffer.Length);
                                receivedData = Encoding.UTF8.GetString(buffer, 0, bytesRead);

                                Log.Information("Data received from scale: " + receivedData);
                            }
                        }
                        else
                            Log.Information("The weighbridge was not connected!");
                    }
                    catch (Exception ex)
                    {
                        // Errors are only logged; the code below still parses whatever
                        // receivedData holds.
                        Log.Error(ex.Message);
                        Log.Error(ex.StackTrace);
                    }
                }
                //Parse weight here
                if (!string.IsNullOrWhiteSpace(receivedData) && receivedData.Contains(";"))
                {
                    // Take the simulated frame as an example. Cutting at the last ';' and taking
                    // the text after the new last ';' gives "   0.000", which parses as 0.000. The
                    // text between the first two ';' trims to "27992", which becomes the
                    // transaction number.
                    try
                    {
                        receivedData = receivedData.Trim();
                        Log.Information("Trimmed data:" + receivedData);
                        scaleData.DataFromScale = receivedData;

                        //Trim data to last ';'
                        string fineTuneData = receivedData.Substring(0, receivedData.LastIndexOf(";"));
                        Log.Information("Final Data data:" + fineTuneData);

                        //Get Weight
                        var weight = fineTuneData.Substring(fineTuneData.LastIndexOf(";") + 1);
                        Log.Information("Final Data data:" + weight);
                        // The scale writes '.' as its decimal separator whatever the machine's
                        // culture; a failure is caught and counts as a failed attempt.
                        scaleData.CurrentWeight = decimal.Parse(weight, System.Globalization.CultureInfo.InvariantCulture);

                        // Always true here, because the text passed the Contains(";") check above.
                        if (scaleData.DataFromScale.Length > 0)
                        {
                            //Get Vorgangs Nummer
                            string vorgangsNumberData = scaleData.DataFromScale.Substring(scaleData.DataFromScale.IndexOf(";"));
                            // Drops the leading ';' so that IndexOf below finds the second
                            // separator. A frame with only one ';' makes IndexOf return -1, and
                            // Substring throws into the catch.
                            vorgangsNumberData = vorgangsNumberData.Substring(1);
                            var vorgangsNumberString = vorgangsNumberData.Substring(0, vorgangsNumberData.IndexOf(";"));
                            vorgangsNumberString = vorgangsNumberString.Trim();

                            Console.WriteLine("vorgangsNumber " + vorgangsNumberString);

                            // A blank field leaves VorgangsNummer at 0, so the attempt is retried.
                            // int.Parse throws on non-digit text.
                            if (vorgangsNumberString.Length > 0)
                                scaleData.VorgangsNummer = int.Parse(vorgangsNumberString);

                            // Only a positive transaction number ends the loop early; a parsed
                            // weight alone does not.
                            if (scaleData.VorgangsNummer > 0)
                            {
                                break;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Error("Failed to read Weight and vorgangangs nummer from data received");
                        Log.Error(ex.Message);
                        Log.Error(ex.StackTrace);
                    }
                    
                }
                retryCount++;
                if (retryCount <= maxRetryCount)
                {
                    Log.Information("Retrying for a valid scale data...");
                    Thread.Sleep(1000);
                }
            }
            
            // After three unsuccessful attempts, this can be a zero weight and number with a null
            // DataFromScale.
            return scaleData;
        }
        
        

        /// <summary>
        /// Never touches the scale. A typeId below 3 gives a weight from 28000 to 31999, any other
        /// gives 3000 to 3999. The transaction number always comes from the fixed frame as 27992.
        /// </summary>
        public ScaleData ReadSimulatedScaleData(int typeId)
        {
            var scaleData = new ScaleData();

            if (typeId < 3) //Incoming Type Weight
            {
                scaleData.CurrentWeight = random.Next(28000, 32000);
            }
            else
            {
                scaleData.CurrentWeight = random.Next(3000, 4000);
            }

            scaleData.DataFromScale = " \u0002;     27992;15.06.2024;14:47:36;1;1;       0;t ;   0.000;";

            try
            {
                if (scaleData.DataFromScale.Length > 0)
                {
                    //Get Vorgangs Nummer
                    string vorgangsNumberData = scaleData.DataFromScale.Substring(scaleData.DataFromScale.IndexOf(";"));
                    vorgangsNumberData = vorgangsNumberData.Substring(1);
                    var vorgangsNumberString = vorgangsNumberData.Substring(0, vorgangsNumberData.IndexOf(";"));
                    vorgangsNumberString = vorgangsNumberString.Trim();

                    Console.WriteLine("vorgangsNumber " + vorgangsNumberString);

                    if (vorgangsNumberString.Length > 0)
                        scaleData.VorgangsNummer = int.Parse(vorgangsNumberString);
                }
            }
            catch (Exception ex)
            {
                // Logs without the exception and leaves VorgangsNummer at 0.
                Log.Error("Failed to read vorgangangs nummer from data received");
            }

            return scaleData;
        }
    }
}
