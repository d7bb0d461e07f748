using SydeZo.FieldConnect.Model;
using System;
using System.IO.Ports;


namespace SydeZo.FieldConnect
{
    /// <summary>
    /// Serial weighbridge reader that keeps the last parsed weight in CurrentWeight, updated on
    /// each DataReceived event.
    /// </summary>
    public class SerialScaleAccess
    {
        private string _weighBridgeCOMPort;
        public decimal CurrentWeight { get; set; }
        SerialPort weighBridgeSerialPort = null;
        private Random random = new Random();
        private string receivedData = string.Empty;
        private readonly object weightLock = new object();

        public SerialScaleAccess(string weighBridgeCOMPort)
        {
            _weighBridgeCOMPort = weighBridgeCOMPort;
            CurrentWeight = decimal.Zero;            
        }

        public bool InitializeScale()
        {
            try
            {
                weighBridgeSerialPort = new SerialPort(_weighBridgeCOMPort);
                weighBridgeSerialPort.BaudRate = 9600; // Set your baud rate 
                weighBridgeSerialPort.Parity = Parity.None;
                weighBridgeSerialPort.StopBits = StopBits.One;
                weighBridgeSerialPort.DataBits = 8;
                weighBridgeSerialPort.Handshake = Handshake.None;

                // Subscribe to the DataReceived event
                weighBridgeSerialPort.DataReceived += new SerialDataReceivedEventHandler(DataReceivedHandler);

                // Open the port
                weighBridgeSerialPort.Open();
                Console.WriteLine($"Scale at COM port {_weighBridgeCOMPort} has been initialized!");

                // Reads whatever is already buffered right after opening, which may be empty or a
                // partial frame.
                ReadInitialWeight();
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Failed to initialize the Scale at COM port {_weighBridgeCOMPort}!");
                if(weighBridgeSerialPort != null && weighBridgeSerialPort.IsOpen)
                    weighBridgeSerialPort.Close();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Runs on a serial port worker thread, so CurrentWeight is changed under weightLock,
        /// which ReadScaleData takes to read it. A frame can come in several pieces: the pieces
        /// are kept until a line ends, and the text up to the last line end is processed.
        /// </summary>
        private void DataReceivedHandler(
                    object sender,
                    SerialDataReceivedEventArgs e)
        {
            SerialPort sp = (SerialPort)sender;
            lock (weightLock)
            {
                receivedData += sp.ReadExisting();
                int frameEnd = receivedData.LastIndexOfAny(new[] { '\r', '\n' });
                if (frameEnd < 0)
                    return;
                string indata = receivedData.Substring(0, frameEnd);
                receivedData = receivedData.Substring(frameEnd + 1);
                ProcessWeightChange(indata);
            }
        }

        private void ReadInitialWeight()
        {
            string indata = weighBridgeSerialPort.ReadExisting();

            ProcessWeightChange(indata);
        }

        private void ProcessWeightChange(string changedWeight)
        {
            Console.WriteLine("Processing new Weight Notification : " + changedWeight);
            decimal newWeight;
            newWeight = decimal.Zero;

            try
            {
                // The weight is taken as five characters of the trimmed reply starting two before
                // the first '.', so a reading like "12.34" fits; a reply without '.' gives a start
                // of -3 and Substring throws, which leaves nothing to parse.
                int startPoint = changedWeight.Trim().IndexOf(".") - 2;
                string extractedWeight = string.Empty;
                try
                {
                    extractedWeight = changedWeight.Trim().Substring(startPoint, 5);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }

                // Invariant culture keeps '.' as the decimal separator whatever the machine
                // locale; on a failed parse CurrentWeight keeps its previous value.
                if (decimal.TryParse(extractedWeight, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out newWeight))
                {
                    CurrentWeight = newWeight;
                    Console.WriteLine($"New Weight Converted to {CurrentWeight}");
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("ProcessWeightChange thrown an error:{0}", ex.Message);
            }
        }

        public ScaleData ReadScaleData()
        {

            var scaleData = new ScaleData();
            // The scale sends no transaction number, so the seconds since 2000 give one that
            // differs for each weighing a second or more apart.
            scaleData.VorgangsNummer = (int)(DateTime.Now - new DateTime(2000, 1, 1)).TotalSeconds;
            lock (weightLock)
                scaleData.CurrentWeight = CurrentWeight;
            return scaleData;
        }

        public ScaleData ReadSimulatedScaleData(int typeId)
        {
            var scaleData = new ScaleData();

            // Type ids below 3 get a loaded-truck range of 28000 to 31999; the rest an empty-truck
            // range of 3000 to 3999.
            if(typeId < 3) //Incoming Type Weight
            {
                scaleData.CurrentWeight = random.Next(28000, 32000);
            }
            else
            {
                scaleData.CurrentWeight = random.Next(3000, 4000);
            }

            scaleData.VorgangsNummer = random.Next(15000, 20000);
            
            return scaleData;
        }
    }

    
}
