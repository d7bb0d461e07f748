using SydeZo.FieldConnect.Model;
using System;
using System.IO.Ports;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using Ping = System.Net.NetworkInformation.Ping;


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
            finally
            {
            }
            return true;
        }

        /// <summary>
        /// Runs on a serial port worker thread, so CurrentWeight can change while another thread
        /// reads it.
        /// </summary>
        private void DataReceivedHandler(
                    object sender,
                    SerialDataReceivedEventArgs e)
        {
            SerialPort sp = (SerialPort)sender;
            string indata = sp.ReadExisting();
            ProcessWeightChange(indata);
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
                // The weight is taken as five characters starting two before the first '.', so a
                // reading like "12.34" fits; a reply without '.' gives a start of -3 and Substring
                // throws.
                int startPoint = changedWeight.IndexOf(".") - 2;
                string extractedWeight = 0.ToString();
                try
                {
                    // Substring indexes the trimmed string while startPoint was found in the
                    // untrimmed one, so leading whitespace shifts the window.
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
            // A sum, not a unique id: at 14:00 on 15.06.2024 it gives 2024 + 6 + 15 + 140 = 2185,
            // and other hours and days can give the same number.
            scaleData.VorgangsNummer = DateTime.Now.Year + DateTime.Now.Month + DateTime.Now.Day + DateTime.Now.Hour * 10;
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
