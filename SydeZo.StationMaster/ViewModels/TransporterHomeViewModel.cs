/*
 * Client side of a SignalR notifications hub for a station. Depending on AppGlobal.ClientType, it
 * reacts to server calls by opening the transporter data window, the operator signature pad or a
 * direct print window. The start command builds the connection, registers the handlers and starts
 * a 20-second timer. Each tick sends a client heartbeat and exits the process if no server
 * heartbeat has arrived for five minutes. The server can also order a shutdown, and a closed
 * connection is restarted after a short random delay.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Microsoft.AspNetCore.SignalR.Client;
using SydeZo.ApiClient.Model;
using SydeZo.ClientConnect.Common.Model;
using SydeZo.Model;
using Timer = System.Timers.Timer;
using Serilog;
using System.Net;
using System.Net.Sockets;

namespace SydeZo.StationMaster.ViewModels
{
    public class TransporterHomeViewModel : BaseViewModel
    {
        /// <summary>
        /// Created in InitializeHubConnection. KeepAlive and ConnectHub use it, so the timer must
        /// not fire before that method runs, which is why the timer starts disabled.
        /// </summary>
        HubConnection? hubConnection;
        private Timer? timer;
        /// <summary>
        /// Only used for StationKey. The hub URL is read from AppGlobal.SydeZoUser instead.
        /// </summary>
        private SydeZoUser? SydeZoUser { get; set; }
        public TransporterHomeViewModel(SydeZoUser? sydeZoUser)
        {
            SydeZoUser = sydeZoUser;
            if (sydeZoUser != null)
                AppGlobal.ClientType = sydeZoUser.ClientType;

            // The command is created here, so the lazy branch in HomeStartCommand only matters if
            // the field is cleared.
            _homeStartCommand = new RelayCommand(param => ExecuteHomeLoadCommand(), param => !IsBusy);

            _serverHeartBeat = DateTime.Now.ToString();
            // The interval is 20000 ms, so KeepAlive runs about every 20 seconds once the timer is
            // enabled.
            timer = new Timer(20000);

            // Hook up the Elapsed event for the timer. 
            timer.Elapsed += InvokeKeepAlive;
            timer.Enabled = false;
        }

        private void  InvokeKeepAlive(object? sender, System.Timers.ElapsedEventArgs e)
        {
            // KeepAlive is started without being awaited, so the timer thread does not wait for
            // the send to finish.
            KeepAlive();
        }

        private RelayCommand? _homeStartCommand;
        public ICommand HomeStartCommand
        {
            get
            {
                if (_homeStartCommand == null)
                {
                    _homeStartCommand = new RelayCommand(param => ExecuteHomeLoadCommand(), param => !IsBusy);
                }
                return _homeStartCommand;
            }
        }

        string? _serverHeartBeat;
        public string ServerHeartBeat { get => _serverHeartBeat; set => this.SetProperty(ref _serverHeartBeat, value); }

        string? _apiUrl;
        public string ApiUrl { get => _apiUrl; set => this.SetProperty(ref _apiUrl, value); }

        string? _clientType;
        /// <summary>
        /// The value is stored in AppGlobal, which the hub setup reads. The backing field only
        /// drives the change notification.
        /// </summary>
        public string? ClientType { get => AppGlobal.ClientType; set { AppGlobal.ClientType = value; this.SetProperty(ref _clientType, value); } }

        private async Task ExecuteHomeLoadCommand()
        {
            ApiUrl = AppGlobal.SydeZoUser.ApiUrl;
            // InitializeHubConnection returns right after starting ConnectHub, so the command
            // completes before the hub is connected.
            InitializeHubConnection();
        }

        void InitializeHubConnection()
        {
            Log.Information("Initializing Hub Connection");
            hubConnection = new HubConnectionBuilder()
            .WithUrl($"{AppGlobal.SydeZoUser.ApiUrl}/NotificationsHub")
            .Build();

            Log.Information($"Hub Connection State : {hubConnection.State}");

            // Handlers are registered only for "Transporter" or "Operator". Any other client type
            // gets only the heartbeat and shutdown handlers. All handlers are registered before
            // ConnectHub starts the connection.
            if (AppGlobal.ClientType == "Transporter")
            {
                hubConnection.On<VoucherTransporterDTO, List<CleaningMethodDTO>, string>("CaptureTranporterDriver", (voucherTransporter, cleaningMethods, clientId) =>
                {
                    Log.Information("CaptureTranporterDriver hub method has been invoked.");

                    // Hub callbacks arrive off the UI thread, so the window is created through the
                    // dispatcher. ShowDialog keeps this callback waiting until the window closes.
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                    try
                    {
                        AppGlobal.VoucherTranporter = voucherTransporter;
                        var transporterData = new TransporterData()
                        {
                            VoucherTransporter = voucherTransporter,
                            CleaningMethods = cleaningMethods,
                            WindowState = WindowState.Maximized,
                            Topmost = true
                        };
                        transporterData.ShowDialog();
                    }
                    catch(Exception ex)
                    {
                        Log.Fatal("CaptureTranporterDriver : Starting Transporter data window resulted in an error " + ex.Message);
                        // If the transporter window fails to open, the whole process exits.
                        ShutDown();
                    }
                    });
                });
            }

            if (AppGlobal.ClientType == "Operator")
            {
                hubConnection.On<VoucherTransporterDTO, string>("CaptureOperatorSignature", (voucherTransporter, clientId) =>
                {
                    Log.Information("CaptureOperatorSignature hub method has been invoked.");
                    // Unlike the transporter handler, this stores the voucher globally before
                    // moving to the UI thread.
                    AppGlobal.VoucherTranporter = voucherTransporter;

                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                    var operatorSignPad = new OperatorSignPad()
                    {
                        VoucherTransporter = voucherTransporter,
                        WindowState = WindowState.Maximized,
                        Topmost = true
                    };
                    operatorSignPad.ShowDialog();
                    });
                });

                // The server sends seven arguments. clientId is received but not used when
                // building the print window.
                hubConnection.On<int, int, string, string, string, bool, bool>("PrintOnStation", (voucherid, vproductid, type, clientId, printer, withQualityData, isLineItem) =>
                {
                    Log.Information("PrintOnStation hub method has been invoked.");
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                    var printDocument = new PrintDocumentDirect()
                    {
                        VoucherId = voucherid,
                        PrintType = type,
                        TargetPrinter = printer,
                        PrintQualityData = withQualityData,
                        IsLineItem = isLineItem,
                        VoucherProductId = vproductid
                    };
                    printDocument.ShowDialog();
                    });
                });
            }


            hubConnection.On<string>("ServerHeartbeat", (serverHeartBeat) =>
            {
                // ServerHeartBeatReceivedAt is the timestamp KeepAlive checks. Every server
                // heartbeat pushes the five-minute shutdown limit forward.
                AppGlobal.ServerHeartBeat = serverHeartBeat;
                ServerHeartBeat = serverHeartBeat;
                AppGlobal.ServerHeartBeatReceivedAt = DateTime.Now;
            });

            hubConnection.On<string>("ShutDownClient", (serverHeartBeat) =>
            {
                Log.Information("Server requested to shut down, shutting down client");
                // The string argument is ignored, and any call to this method ends the process.
                ShutDown();
            });

            // Restart connection when closed
            hubConnection.Closed += async (error) =>
            {
                // Random.Next(0, 7) yields 0 to 6, so a reconnect waits 0 to 6 whole seconds.
                // Errors are swallowed, so a failed reconnect is not retried from here.
                try
                {
                    await Task.Delay(new Random().Next(0, 7) * 1000);
                    await ConnectHub();
                }
                catch (Exception)
                {
                }
            };

            // Start timer to ping station master
            timer.Enabled = true;
            // Resetting the timestamp here makes the first five-minute window count from
            // connection setup, not from whatever value AppGlobal held before.
            AppGlobal.ServerHeartBeatReceivedAt = DateTime.Now;

            // Not awaited, so handler registration and the timer are already in place while the
            // connection starts.
            ConnectHub();

        }


        private async Task ConnectHub()
        {
            Log.Information("Connecting to Hub...");
            try
            {
                // The connection must be started before the group can be joined. A failure in
                // either step is swallowed, so a station that never connects gets no server
                // heartbeats and is ended by KeepAlive after five minutes.
                await hubConnection.StartAsync();
                // Joining the station-key group is what routes this station's notifications here.
                await hubConnection.InvokeAsync("AddToGroup", SydeZoUser.StationKey);
                Log.Information("Added to Group " + SydeZoUser.StationKey);
            }
            catch (Exception)
            {
            }
        }

        private async Task KeepAlive()
        {
            try
            {
                // Each tick reports this machine's IPv4 address, its client description and the
                // station key.
                await hubConnection.SendAsync("ClientHeartbeatMonitor", new { IPAddress = GetIPAddress(), ClientDescription = GetClientTypeDescription(), StationKey = SydeZoUser.StationKey });
            }
            catch(Exception ex)
            {
                // A send failure is only logged. The heartbeat-age check below still runs.
                Log.Fatal("ClientHeartbeatMonitor failed - " + ex.Message);
            }
            // For example, with the last server heartbeat at 10:00:00, a tick at 10:05:20 finds
            // 10:05:00 earlier than now and shuts down. A tick at 10:04:40 does not.
            if (AppGlobal.ServerHeartBeatReceivedAt.AddMinutes(5) < DateTime.Now)
            {
                Log.Information("Inactive Heartbeat, shutting down application");
                ShutDown();
            }
        }

        private async Task ShutDown()
        {
            try
            {
                // Environment.Exit ends the process with exit code 0, including open dialogs and
                // the timer.
                Environment.Exit(0);
            }
            catch(Exception)
            {
            }
        }

        /// <summary>
        /// "Transporter" maps to "MobileSignPad". Every other value, including null and "Operator",
        /// maps to "Operator Station".
        /// </summary>
        private string GetClientTypeDescription()
        {
            if(AppGlobal.ClientType == "Transporter") 
                return "MobileSignPad";
            else
                return "Operator Station";
        }

        private string GetIPAddress()
        {
            string ipAddress = "";
            String strHostName = Dns.GetHostName();
            IPHostEntry ipEntry = Dns.GetHostEntry(strHostName);
            IPAddress[] addr = ipEntry.AddressList;

            // Every address is visited, and each IPv4 address overwrites the one before, so the
            // last IPv4 address in the host's list is returned. If there is none, the result is an
            // empty string.
            for (int i = 0; i < addr.Length; i++)
            {

                if (addr[i].AddressFamily == AddressFamily.InterNetwork)
                    ipAddress = addr[i].ToString();

            }
            return ipAddress;
        }


    }
}
