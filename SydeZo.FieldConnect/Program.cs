/*
 * Runs a station-side console client that signs in with a stored user, loads the station and its
 * equipment from the API, opens the scales and cameras it finds, and keeps a SignalR connection to
 * the notifications hub. Main sets up all static state, and InitializeEquipments fills the device
 * fields and enabled flags that ReadScaleData and the camera readers later check. A
 * CaptureScaleData message from the hub reads the scale and, if asked, both cameras in parallel
 * with Polly retries, then posts the result through ApiAccess. Two timers send a client heartbeat
 * every minute and refresh camera images every 20 seconds. The process exits when server
 * heartbeats stop for two minutes.
 */
using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.Configuration;
using Polly;
using Serilog;
using SydeZo.ApiClient;
using SydeZo.ApiClient.Authorization;
using SydeZo.ApiClient.Model;
using SydeZo.ClientConnect.Common;
using SydeZo.ClientConnect.Common.Model;
using SydeZo.FieldConnect.Model;
using AccessToken = SydeZo.ApiClient.Authorization.AccessToken;

namespace SydeZo.FieldConnect
{
    class Program
    {
        #region "Declarations"
        /// <summary>
        /// Shared hub connection. It is built once in Main, given its handlers in
        /// InitializeConnection, and started or restarted only by TryConnecting.
        /// </summary>
        public static HubConnection? connection;
        /// <summary>
        /// Created only when the ScaleCOMPort setting is non-empty. When _serialScaleEnabled is
        /// set, ReadScaleData uses it ahead of the weighbridge and PLC scale.
        /// </summary>
        public static SerialScaleAccess? _serialScaleAccess;
        /// <summary>
        /// Device wrappers set by the Initialize methods. Each type has one field, so a second
        /// device of the same type replaces the field value while both stay in equipmentAccessList.
        /// </summary>
        public static WeighBridgeAccess? _weighBridgeAccess;
        public static ContinousScalePLCAccess? _continousScalePLCAccess;
        public static ScaleSimulationAccess? _scaleSimulationAccess;
        /// <summary>
        /// Set by InitializeHikVisionCamera from the CAMERA_POSITION property. The readers and
        /// KeepCamerasActive treat a null or inactive camera as having no image.
        /// </summary>
        public static CameraAccess? _frontCameraAccess;
        public static CameraAccess? _backCameraAccess;
        /// <summary>
        /// Time of the last ServerHeartbeat message. KeepAlive exits the process when this is more
        /// than two minutes old.
        /// </summary>
        public static DateTime ServerHeartBeatReceivedAt { get; set; }
        static string _frontCameraUrl;
        static string _backCameraUrl;
        static string _hubConnectionUri;
        static string _scaleCOMPort;
        static string _apiUrl;
        static bool _testModeEnabled;
        static string _ipAddress;
        /// <summary>
        /// Each enabled flag is set only when its device initialized, and ReadScaleData checks
        /// these flags to choose a device.
        /// </summary>
        static bool _serialScaleEnabled;
        static bool _weighBridgeEnabled;
        static bool _continousScalePLCEnabled;
        static bool _scaleSimulationEnabled;
        static string _weighBridgeIpAddress;
        static int _weighBridgeIpPortNo;
        /// <summary>
        /// Next simulated transaction number. It is seeded in Main and advanced with
        /// Interlocked.Increment, because captures can run concurrently.
        /// </summary>
        static int _simulatedVorgangsNumber;
        private static SydeZoUser? sydeZoUser = null;
        private static StationDTO station = null;
        private static List<EquipmentDTO> equipmentList = null;
        /// <summary>
        /// Holds every device wrapper whose initialization succeeded, added by the Initialize
        /// methods.
        /// </summary>
        private static List<EquipmentAccess> equipmentAccessList = null;
        /// <summary>
        /// Transaction numbers of submitted captures; a zero number is never added.
        /// </summary>
        private static List<int> PostedVorgangsNumbers;
        private static bool isValidToken = false;
        /// <summary>
        /// The timers are kept in fields so they stay referenced. A non-null hbTimer also marks
        /// that the first connect has finished.
        /// </summary>
        private static Timer? hbTimer;
        private static Timer? cameraActiveTimer;
        #endregion

        /// <summary>
        /// Sets up configuration and logging, validates or refreshes the stored login, and loads
        /// the station and its equipment. It then opens the serial scale, builds the hub connection
        /// and hands control to InitializeConnection. That call blocks on Console.ReadLine inside
        /// TryConnecting after the first connect. So Main, and the finally that flushes the log,
        /// only finish when a line is entered or an exception escapes.
        /// </summary>
        private static void Main(string[] args)
        {
            // read configuration
            var config = new ConfigurationBuilder().AddJsonFile("appsettings.json", true, true).AddEnvironmentVariables().AddCommandLine(args).Build();
            // The Debug minimum level applies to both sinks, so Verbose on the console sink still
            // shows Debug and above. The file sink starts a new file each day and limits each file
            // to 1 GiB (1,073,741,824 bytes).
            Log.Logger = new LoggerConfiguration().MinimumLevel.Debug()
    .WriteTo.Console(Serilog.Events.LogEventLevel.Verbose, outputTemplate: "[{Timestamp:HH:mm:ss} {Level:u3}] {Message:lj}{NewLine}{Exception}", theme: Serilog.Sinks.SystemConsole.Themes.AnsiConsoleTheme.Literate)
    .WriteTo.File("logs/sydezoclient.txt", rollingInterval: RollingInterval.Day, outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level:u3}] {Message:lj}{NewLine}{Exception}", fileSizeLimitBytes: 1_073_741_824)
    .CreateLogger();

            try
            {
                Log.Logger.Information("Starting SydeZo FiledConnect");
                PostedVorgangsNumbers = new List<int>();
                sydeZoUser = SydeZoClient.GetCurrentSydeZoUser();
                // IsValidToken is only asked when a stored user exists. Otherwise isValidToken
                // stays false and the fatal branch below is taken.
                if (sydeZoUser != null) isValidToken = SydeZoClient.IsValidToken(sydeZoUser);

                if (sydeZoUser != null && !isValidToken)
                {
                    try
                    {
                        // The refresh uses the stored credentials. On success the user is read
                        // again, so sydeZoUser and its Token reflect the state after the refresh.
                        isValidToken = SydeZoClient.RefreshToken(sydeZoUser.ApiUrl, sydeZoUser.UserName, sydeZoUser.Password, sydeZoUser.ClientType, sydeZoUser.StationKey);
                        if (isValidToken) sydeZoUser = SydeZoClient.GetCurrentSydeZoUser();
                    }
                    catch (Exception excp)
                    {
                        // A failed refresh is only logged; isValidToken stays false and startup
                        // ends at the fatal log below.
                        Log.Logger.Error("Auto refreshing token failed!");
                        Log.Logger.Error(excp, excp.Message);
                    }
                }

                // Created before the login check so the Initialize methods can add to it.
                equipmentAccessList = new List<EquipmentAccess>();
                // Without a valid login nothing else is set up, and Main goes straight to the
                // finally and exits.
                if (sydeZoUser == null || !isValidToken)
                {
                    //No user information available : Please login via Sydezo client
                    Log.Fatal("Invalid login details. Please restart SydeZo Station Master!");
                }
                else
                {
                    Log.Information($"Connecting to SydeZo Succeeded at Url: {sydeZoUser.ApiUrl} with User: {sydeZoUser.UserName}");

                    //Simulation Start Value
                    long ticks = DateTime.Now.Ticks;
                    // Ticks modulo 1,000,000,000 always fits in an int. For example,
                    // 638,000,000,123,456,789 ticks gives 123,456,789, so simulated numbers start
                    // from a time-based value.
                    _simulatedVorgangsNumber = Convert.ToInt32(ticks % 1000000000);
                    Console.WriteLine($"Simulated VorgangsNumber initial value :  {_simulatedVorgangsNumber}");

                    var client = new SydeZoApiAccess(sydeZoUser.ApiUrl);
                    var accessToken = new AccessToken() { Token = sydeZoUser.Token };

                    Log.Information($"Getting Station for Key {sydeZoUser.StationKey}");
                    // Blocking wait on the async call. A null station would throw on the next line
                    // and end Main through the outer catch.
                    station = client.GetStation(accessToken, sydeZoUser.StationKey).GetAwaiter().GetResult();
                    Log.Information($"Station set as  {station.DisplayName}");

                    // Only status 4 loads equipment; status 5 or any other value leaves
                    // equipmentList null. The serial scale and the hub connection below are still
                    // set up in either case.
                    if (station.Status == 5)
                    {
                        Log.Information("Station is not Acive..");
                    }

                    if (station.Status == 4)
                    {
                        Log.Information("Station is Active..");
                        equipmentList = client.GetEquipments(accessToken, station.Id).GetAwaiter().GetResult();
                        // A null list is only logged. An empty list reaches InitializeEquipments,
                        // whose loop then does nothing.
                        if (equipmentList != null)
                        {
                            Log.Information($"Total {equipmentList.Count} Equipments received for Station {station.DisplayName}");
                            InitializeEquipments();
                        }
                        else
                        {
                            Log.Warning($"There are no Equipments configured for the station");
                        }
                    }

                    // The serial scale comes from local configuration rather than the station's
                    // equipment, and is opened whatever the station status.
                    _scaleCOMPort = config["ScaleCOMPort"];
                    if (!string.IsNullOrEmpty(_scaleCOMPort))
                    {
                        _serialScaleAccess = new SerialScaleAccess(_scaleCOMPort);
                        _serialScaleEnabled = _serialScaleAccess.InitializeScale();
                        Log.Information($"Serial scale at {_scaleCOMPort} enabled: {_serialScaleEnabled}");
                    }

                    _apiUrl = sydeZoUser.ApiUrl;
                    _hubConnectionUri = sydeZoUser.ApiUrl + "/NotificationsHub";
                    Log.Information($"Connecting to Hub " + _hubConnectionUri);

                    connection = new HubConnectionBuilder()
                        .WithUrl(_hubConnectionUri)
                        .Build();

                    // On close, waits a random 0 to 4 whole seconds before calling TryConnecting;
                    // Next's upper bound of 5 is exclusive. The random wait keeps clients closed
                    // at the same moment from all retrying together.
                    connection.Closed += async (error) =>
                    {
                        // The error argument is null when the connection is closed without an
                        // error.
                        Log.Error(error?.Message);

                        try
                        {
                            Console.ForegroundColor = ConsoleColor.Red;
                            Console.WriteLine("**************************************************");
                            Console.WriteLine("Connection lost... Trying to reconnect.....");
                            Console.ResetColor();

                            await Task.Delay(new Random().Next(0, 5) * 1000);
                            TryConnecting();
                        }
                        catch (Exception exc)
                        {
                            Log.Error(exc, exc.Message);
                        }
                    };

                    // Registers the hub handlers and connects. This call does not return until the
                    // console line is read in TryConnecting.
                    InitializeConnection();
                }
            }
            catch (Exception exc)
            {
                Log.Error(exc, exc.Message);
            }
            finally
            {
                Log.CloseAndFlush();
            }
        }

        /// <summary>
        /// Sends each equipment to the initializer for its type. Each call has its own try, so one
        /// failing device does not stop the rest. Inactive equipment and unknown types are only
        /// logged.
        /// </summary>
        private static void InitializeEquipments()
        {
            foreach (EquipmentDTO equipment in equipmentList)
            {
                Log.Information($"Initializing equipment {equipment.Name}");
                if (equipment.Status == EquipmentStatus.Active)
                {
                    switch (equipment.Type)
                    {
                        case EquipmentType.RHEWAVario84:
                            {
                                try
                                {
                                    InitializeRHEWAVario84(equipment);
                                }
                                catch (Exception excp)
                                {
                                    Log.Error(excp.Message);
                                    Log.Error($"Initializing Equipment: {equipment.Name} failed ");
                                }

                                break;
                            }
                        case EquipmentType.HikVisionCamera:
                            try
                            {
                                InitializeHikVisionCamera(equipment);
                            }
                            catch (Exception excp)
                            {
                                Log.Error(excp.Message);
                                Log.Error($"Initializing Equipment: {equipment.Name} failed ");
                            }
                            break;
                        case EquipmentType.ContinousScale:
                            {
                                try
                                {
                                    InitializeContinousPLCScale(equipment);
                                }
                                catch (Exception excp)
                                {
                                    Log.Error(excp.Message);
                                    Log.Error($"Initializing Equipment: {equipment.Name} failed ");
                                }
                            }
                            break;
                        case EquipmentType.WeighBridgeSimulation:
                            {
                                try
                                {
                                    InitializeWeighbridgeSimulation(equipment);
                                }
                                catch (Exception excp)
                                {
                                    Log.Error(excp.Message);
                                    Log.Error($"Initializing Equipment: {equipment.Name} failed ");
                                }

                                break;
                            }
                        default:
                            Log.Fatal($"Equipment Type{equipment.Type} not Supported");
                            break;
                    }
                }
                else
                {
                    Log.Fatal($"Equipment {equipment.Name} is not in Active status");
                }
            }
        }

        /// <summary>
        /// Opens the weighbridge at the equipment's IP on port 8000, passing the fixed string to
        /// WeighBridgeAccess. EquipmentId is set first so ReadScaleData can match it to the scaleId
        /// the hub sends. The enabled flag and list entry are only set when InitializeScale
        /// succeeds, so a bridge that failed is never read.
        /// </summary>
        private static void InitializeRHEWAVario84(EquipmentDTO equipment)
        {
            _weighBridgeAccess = new WeighBridgeAccess(equipment.IPAddress, 8000, "<FP0>");
            _weighBridgeAccess.EquipmentId = equipment.Id;
            if (_weighBridgeAccess.InitializeScale())
            {
                _weighBridgeEnabled = true;
                Log.Information($"RHEWAVario84 initialized sucessfully with equipment {equipment.Name}");
                equipmentAccessList.Add(_weighBridgeAccess);
            }
            else
            {
                Log.Fatal($"Failed to initialize equipment RHEWAVario84 {equipment.Name}");
            }
        }

        /// <summary>
        /// Follows the same pattern as InitializeRHEWAVario84, for the continuous PLC scale on port
        /// 2000. On failure the field still holds the object, but _continousScalePLCEnabled stays
        /// false, so ReadScaleData skips it.
        /// </summary>
        private static void InitializeContinousPLCScale(EquipmentDTO equipment)
        {
            _continousScalePLCAccess = new ContinousScalePLCAccess(equipment.IPAddress, 2000, "W1                  WMS       ");
            _continousScalePLCAccess.EquipmentId = equipment.Id;
            if (_continousScalePLCAccess.InitializeScale())
            {
                _continousScalePLCEnabled = true;
                Log.Information($"ContinousScale PLC Access initialized sucessfully with equipment {equipment.Name}");
                equipmentAccessList.Add(_continousScalePLCAccess);
            }
            else
            {
                Log.Fatal($"Failed to initialize ContinousScale PLC Access {equipment.Name}");
            }
        }
        /// <summary>
        /// Turns on simulation for an active equipment. Nothing is read back from InitializeScale,
        /// so the flag is set once that call returns without throwing. From then on ReadScaleData
        /// takes its simulation branch for every request, whatever scaleId is sent.
        /// </summary>
        private static void InitializeWeighbridgeSimulation(EquipmentDTO equipment)
        {
            if (equipment.Status == EquipmentStatus.Active)
            {
                _scaleSimulationAccess = new ScaleSimulationAccess
                {
                    EquipmentId = equipment.Id
                };
                _scaleSimulationAccess.InitializeScale(equipment.Name);
                _scaleSimulationEnabled = true;
                Log.Information($"Equipment {equipment.Name} is initialized");
                Log.Warning($"<================================SIMULATION IS ACTIVE==================================================>");
            }
            else
            {
                Log.Fatal($"Equipment {equipment.Name} is not in Active status");
            }
        }

        /// <summary>
        /// Sets up the front or back camera from two equipment properties, CAMERA_POSITION and
        /// CAMERA_URL. The position value decides which field is set. The camera is marked active
        /// from InitializeCamera's result and added to equipmentAccessList only when that result is
        /// true. Exceptions from the property lookups and camera setup are caught and logged here
        /// instead of reaching the caller's catch.
        /// </summary>
        public static void InitializeHikVisionCamera(EquipmentDTO equipment)
        {

            if (equipment.Status == EquipmentStatus.Active)
            {
                try
                {
                    var cameraPosition = equipment.EquipmentProperties.FirstOrDefault(p => p.Name == EquipmentPropertyParams.CAMERA_POSITION);
                    if (cameraPosition != null)
                    {
                        var url = equipment.EquipmentProperties.FirstOrDefault(p => p.Name == EquipmentPropertyParams.CAMERA_URL);
                        // When CAMERA_URL is missing, FirstOrDefault returns null and the camera is
                        // not set up, with the missing-URL message below.
                        if (url?.Value != null && cameraPosition.Value == EquipmentPropertyParams.CAMERA_POSITION_FRONT)
                        {
                            _frontCameraUrl = url.Value;
                            // IsActive is stored on the object because ReadFrontCamera and
                            // KeepCamerasActive test it before each use.
                            _frontCameraAccess = new CameraAccess(_frontCameraUrl, false);
                            _frontCameraAccess.IPAddress = equipment.IPAddress;
                            _frontCameraAccess.IsActive = _frontCameraAccess.InitializeCamera();
                            if (_frontCameraAccess.IsActive)
                            {
                                Log.Information($"Front camera initialized sucessfully with equipment {equipment.Name}");
                                equipmentAccessList.Add(_frontCameraAccess);
                            }
                            else
                            {
                                Log.Fatal($"Failed to initialize Front camera with equipment {equipment.Name}");
                            }
                        }
                        else if (url?.Value != null && cameraPosition.Value == EquipmentPropertyParams.CAMERA_POSITION_BACK)
                        {
                            _backCameraUrl = url.Value;
                            _backCameraAccess = new CameraAccess(_backCameraUrl, false);
                            _backCameraAccess.IPAddress = equipment.IPAddress;
                            _backCameraAccess.IsActive = _backCameraAccess.InitializeCamera();
                            if (_backCameraAccess.IsActive)
                            {
                                Log.Information($"Back camera initialized sucessfully with equipment {equipment.Name}");
                                equipmentAccessList.Add(_backCameraAccess);
                            }
                            else
                            {
                                Log.Fatal($"Failed to initialize Back camera with equipment {equipment.Name}");
                            }
                        }
                        else
                        {
                            // A position that matches neither front nor back also ends here, with
                            // the same message.
                            Log.Fatal($"Camera Url parameter missing for equipment {equipment.Name}, equipment not initialized");
                            return;
                        }
                    }
                    else
                    {
                        Log.Fatal($"Camera position parameter missing for equipment {equipment.Name}, equipment not initialized");
                    }
                }
                catch (Exception excp)
                {
                    Log.Fatal(excp, "Initializiang Equipment(Camera)" + equipment.Name + " failed");
                }
            }
            else
            {
                Log.Information($"Equipment {equipment.Name} is not in Active status");
            }
        }

        /// <summary>
        /// Registers the hub message handlers before the connection starts, so no early message
        /// arrives unhandled, then connects. Besides logging, CaptureScaleData starts a capture,
        /// ServerHeartbeat stamps the heartbeat time, and ShutDownClient exits the process.
        /// </summary>
        public static void InitializeConnection()
        {
            Log.Information($"Initializing Hub Connections...");
            connection.On<string, string, string>("GetConfirmedByCustomer", (vheadId, typeId, clientId) =>
            {
                Log.Information($"GetConfirmedByCustomer has been invoked!");
                Log.Information(vheadId);
                Log.Information($"Please Confirm the Voucher!");
            });

            connection.On<int>("ConfirmedByCustomer", (vheadId) =>
            {
                Log.Information($"GetSignedByCustomer has been invoked!");
                Log.Information($"Voucher {vheadId} is got signed");
            });

            connection.On<int>("CaptureScaleDataCompleted", (id) =>
            {
                Log.Information($"CaptureScaleDataCompleted has been invoked!");
                Log.Information($"Server says : Weight added to ScaleData {id}");
            });

            connection.On<int, int, int, int, bool>("CaptureScaleData", (id, clientId, typeId, scaleId, captureImages) =>
            {
                Log.Information($"CaptureScaleData has been invoked!");
                Log.Information(id.ToString());
                Log.Information("clientId : " + clientId.ToString());
                Log.Information("typeId: " + typeId.ToString());
                Log.Information("scaleId: " + scaleId.ToString());

                // CaptureScaleData is async void, so this handler returns at the capture's first
                // await and the capture finishes in the background.
                CaptureScaleData(id, clientId, typeId, scaleId, captureImages);
            });

            connection.On<string>("ServerHeartbeat", (serverHeartBeat) =>
            {
                Log.Information($"-- {serverHeartBeat} --");
                // KeepAlive compares against this stamp; without server heartbeats the client
                // exits after two minutes.
                ServerHeartBeatReceivedAt = DateTime.Now;
            });

            connection.On<string>("ShutDownClient", (serverHeartBeat) =>
            {
                Log.Information("Server requested to shut down, shutting down client");
                ShutDown();
            });

            // This is a second Closed handler; with the one registered in Main, a lost connection
            // fires both, and both call TryConnecting, which starts the connection once.
            connection.Closed += async (error) =>
            {
                try
                {
                    await Task.Delay(new Random().Next(0, 5) * 1000);
                    TryConnecting();
                }
                catch (Exception)
                {
                }
            };

            // Seeded before connecting so KeepAlive has a baseline before the first server
            // heartbeat. If connecting takes over two minutes, KeepAlive's first tick finds the
            // stamp already stale and exits.
            ServerHeartBeatReceivedAt = DateTime.Now;
            TryConnecting();
        }

        /// <summary>
        /// Starts the connection if needed, joins the station group and records the local IP. On
        /// the first success only, it also starts the timers and blocks on Console.ReadLine. It
        /// returns true on success, and after a failure it does not return until a later attempt
        /// succeeds.
        /// </summary>
        private static bool TryConnecting()
        {
            try
            {
                // StartAsync is waited on synchronously, so a failed start throws here (wrapped in
                // AggregateException) and is caught below, which waits five seconds and recurses;
                // each failed attempt adds a stack frame until one succeeds. Both Closed handlers
                // come here, so a connection that the other one has started is not started again.
                if (connection.State == HubConnectionState.Disconnected)
                    connection.StartAsync().Wait();
                // SignalR group membership belongs to a single connection, so every successful
                // start, reconnects included, joins the station-key group again.
                Log.Information("----------------------------------------------");
                Log.Information(DateTime.Now.ToString() + " : Connection started");

                // Once we have the connection, we can add it to required group
                connection.InvokeAsync("AddToGroup", station.StationKey).Wait();
                Log.Information($"Added to Group {station.StationKey}");
                // Read before the timers start, so the first KeepAlive already sends an address.
                GetIPAddress();

                // The timers are held in fields so nothing collects them, and are started by the
                // first connect only; a reconnect keeps them.
                if (hbTimer == null)
                {
                    // Both timers fire at once (due time 0), then every 60 and 20 seconds on
                    // thread-pool threads.
                    hbTimer = new Timer(KeepAlive, null, 0, 60000);
                    cameraActiveTimer = new Timer(KeepCamerasActive, null, 0, 20000);

                    // Blocks the calling thread. On the first connect this is Main's thread, and
                    // when ReadLine returns Main can finish and flush the log.
                    Console.ReadLine();
                }
            }
            catch (Exception ex)
            {
                Log.Information(ex.Message);
                Log.Information("----------------------------------------------");
                Log.Information("Connecting to server failed.");

                Thread.Sleep(5000);
                Log.Information("Retrying....");
                return TryConnecting();
            }

            return true;
        }

        /// <summary>
        /// Sends a client heartbeat with the local IPv4 address and station key, then checks the
        /// server heartbeat stamp. SendAsync is not awaited, so the timer thread does not wait for
        /// the send. Example: with the last server heartbeat at 10:00:00, a tick at 10:02:01
        /// compares 10:02:00 &lt; 10:02:01 and exits. A tick at 10:01:59 keeps running.
        /// </summary>
        private static void KeepAlive(object? o)
        {
            try
            {
                connection.SendAsync("ClientHeartbeatMonitor", new
                {
                    IPAddress = _ipAddress,
                    ClientApp = "ScaleNCamera",
                    StationKey = sydeZoUser.StationKey
                });

                Console.Write("*");
            }
            catch (Exception excp)
            {
                Log.Error($"ClientHeartbeatMonitor failed - {excp.Message}");
            }

            if (ServerHeartBeatReceivedAt.AddMinutes(2) < DateTime.Now)
            {
                Log.Information($"Inactive Heartbeat, shutting down application");
                ShutDown();
            }
        }

        /// <summary>
        /// Ends the process with exit code 0; the ShutDownClient handler and KeepAlive call it.
        /// </summary>
        public static void ShutDown()
        {
            try
            {
                Environment.Exit(0);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Calls SetImageString on each camera that is set and active, every 20 seconds. Both calls
        /// share one try, so an exception from the front camera skips the back camera for that
        /// tick.
        /// </summary>
        private static void KeepCamerasActive(object? o)
        {
            try
            {
                if (_frontCameraAccess != null && _frontCameraAccess.IsActive)
                {
                    _frontCameraAccess.SetImageString();
                }

                if (_backCameraAccess != null && _backCameraAccess.IsActive)
                {
                    _backCameraAccess.SetImageString();
                }
            }
            catch (Exception exc)
            {
                Log.Error(exc.Message);
            }
        }

        /// <summary>
        /// Handles one capture request. It reads the scale and, when captureImage is true, both
        /// cameras at the same time, then builds a ScaleDataNotificationDTO and submits it through
        /// ApiAccess. Afterwards it logs the notification and records the transaction number. Being
        /// async void, it has to catch everything itself, since no caller can observe an escaping
        /// exception.
        /// </summary>
        private static async void CaptureScaleData(int id, int clientId, int typeId, int scaleId, bool captureImage)
        {
            try
            {
                Log.Information("captureImage : " + captureImage.ToString());

                Task<ScaleData> scaleDataTask = RetryScaleData(typeId, scaleId);
                // Without images the camera slots are already-completed empty strings, so WhenAll
                // waits only for the scale.
                Task<string> frontCameraTask = captureImage ? RetryFrontCamera() : Task.FromResult(string.Empty);
                Task<string> backCameraTask = captureImage ? RetryBackCamera() : Task.FromResult(string.Empty);
                // Worst-case timing: a scale with no weight is read twice, with a one-second wait.
                // A camera returning empty is read four times, with waits of 1, 2 and 4 seconds.
                // So with captureImage true, an absent camera adds about 7 seconds.
                await Task.WhenAll(scaleDataTask, frontCameraTask, backCameraTask);

                // The tasks are already complete after WhenAll, so these awaits only take their
                // results.
                ScaleData scaleData = await scaleDataTask;
                string vehicleFrontImage = await frontCameraTask;
                string vehicleBackImage = await backCameraTask;

                ScaleDataNotificationDTO scaleDataNotification = new ScaleDataNotificationDTO
                {
                    Id = id,
                    VorgangsNumber = scaleData.VorgangsNummer,
                    ClientId = clientId,
                    TypeId = typeId,
                    TransactionDate = DateTime.Now,
                    Weight = scaleData.CurrentWeight,
                    VehicleFrontImage = vehicleFrontImage,
                    VehicleBackImage = vehicleBackImage,
                    DataReceivedFromScale = scaleData.DataFromScale,
                    StationKey = station.StationKey
                };

                var api = new ApiAccess(_apiUrl);
                // Submitted before the truncation below, so the server receives the full image
                // strings.
                api.SubmitScaleDataNotification(scaleDataNotification);
                api.Dispose();
                try
                {
                    // Images are cut to 10 characters only for the log line below, so the
                    // serialized notification stays short.
                    if (!string.IsNullOrEmpty(scaleDataNotification.VehicleFrontImage) && scaleDataNotification.VehicleFrontImage.Length > 10)
                    {
                        scaleDataNotification.VehicleFrontImage = scaleDataNotification.VehicleFrontImage.Substring(0, 10);
                    }
                    if (!string.IsNullOrEmpty(scaleDataNotification.VehicleBackImage) && scaleDataNotification.VehicleBackImage.Length > 10)
                    {
                        scaleDataNotification.VehicleBackImage = scaleDataNotification.VehicleBackImage.Substring(0, 10);
                    }
                }
                catch (Exception ex)
                {

                }
                Log.Information("ScaleDataNotification : " + JsonSerializer.Serialize(scaleDataNotification));
                // Zero is the default VorgangsNummer when no device supplied a reading, and it is
                // not recorded.
                if (scaleData.VorgangsNummer != 0)
                {
                    PostedVorgangsNumbers.Add(scaleData.VorgangsNummer);
                }
            }
            catch (Exception exc)
            {
                Log.Fatal(exc.Message);

                // Example: an AggregateException "One or more errors occurred." wrapping "Timeout"
                // logs "One or more errors occurred. - Timeout".
                var messages = new List<string>();

                // The outer message, followed by each inner exception's message.
                do
                {
                    messages.Add(exc.Message);
                    exc = exc.InnerException;
                }
                while (exc != null);

                var message = string.Join(" - ", messages);
                Log.Fatal(message);
            }
        }

        /// <summary>
        /// Reads one ScaleData on a pool thread, choosing the device in a fixed order. Simulation
        /// comes first when enabled, then the serial scale when enabled, then the weighbridge or
        /// continuous scale whose EquipmentId equals scaleId. If nothing matches or the read
        /// throws, the zero-weight default is returned, which makes RetryScaleData read again.
        /// </summary>
        private static async Task<ScaleData> ReadScaleData(int typeId, int scaleId)
        {
            var scaleData = new ScaleData
            {
                VorgangsNummer = 0,
                CurrentWeight = 0.00m
            };

            await Task.Run(() =>
            {
                try
                {
                    Log.Debug($"Reading scale data - typeId: {typeId}, scaleId: {scaleId}");
                    if (_scaleSimulationEnabled)
                    {
                        Log.Warning($"<================================SIMULATION IS ACTIVE==================================================>");
                        if (_scaleSimulationAccess != null)
                        {
                            Log.Information("Accessing Scale Simulation");
                            scaleData = _scaleSimulationAccess.ReadScaleData(typeId);
                        }
                        // Every simulated reading gets a fresh number, even when
                        // _scaleSimulationAccess is null and the zero-weight default is used.
                        // Interlocked keeps the numbers distinct across concurrent captures.
                        scaleData.VorgangsNummer = Interlocked.Increment(ref _simulatedVorgangsNumber);
                        Thread.Sleep(1000);
                        Log.Information("Delay completed !");
                    }
                    else
                    {
                        // The serial scale answers every request, whatever scaleId is sent.
                        if (_serialScaleEnabled)
                            scaleData = _serialScaleAccess.ReadScaleData();
                        else if (_weighBridgeEnabled && _weighBridgeAccess.EquipmentId == scaleId)
                        {
                            Log.Information("Accessing Weigh Bridge");
                            scaleData = _weighBridgeAccess.ReadScaleData();
                        }
                        else if (_continousScalePLCEnabled && _continousScalePLCAccess.EquipmentId == scaleId)
                        {
                            Log.Information("Accessing Continous Scale");
                            scaleData = _continousScalePLCAccess.ReadScaleData();
                        }
                        else if (_scaleSimulationEnabled && _scaleSimulationAccess.EquipmentId == scaleId)
                        {
                            Log.Information("Accessing Scale Simulation");
                            scaleData = _scaleSimulationAccess.ReadScaleData(typeId);
                        }
                        else
                        {
                            Log.Error($"No scale is enabled or requested Equipment(ID : {scaleId}) doesn't exists");
                        }
                    }
                }
                catch (Exception excp)
                {
                    Log.Error($"Failed to read scale data - {excp.Message}");
                    Log.Error(excp.ToString());
                }
            });

            return scaleData;
        }

        /// <summary>
        /// When scaleId is 0, returns a zero-weight default with a fixed DataFromScale text and
        /// touches no device. Otherwise it reads the scale, and if the weight is not above zero it
        /// reads once more after Math.Pow(2, 1) / 2 = 1 second. The second result is returned
        /// whatever its weight. ReadScaleData's own default carries no DataFromScale text.
        /// </summary>
        private static async Task<ScaleData> RetryScaleData(int typeId, int scaleId)
        {
            var scaleData = new ScaleData
            {
                VorgangsNummer = 0,
                CurrentWeight = 0.00m,
                DataFromScale = "Kein Gewicht erfasst"
            };
            if (scaleId == 0)
            {
                return scaleData;
            }
            var scaleRetryPolicy = Policy
                                .HandleResult<ScaleData>(result => !(result.CurrentWeight > 0.00m))
                                .WaitAndRetryAsync(1, retryAttempt =>
                                {
                                    Log.Information($"Retrying Scaledata(Polly)... {retryAttempt}");
                                    return TimeSpan.FromSeconds(Math.Pow(2, retryAttempt) / 2);
                                });

            scaleData = await scaleRetryPolicy.ExecuteAsync(() => ReadScaleData(typeId, scaleId));
            return scaleData;
        }

        /// <summary>
        /// Returns the front image string, or empty when the camera is null, inactive or throws.
        /// GetImageString runs on a pool thread, and the debug line logs at most the first 100
        /// characters.
        /// </summary>
        private static async Task<string> ReadFrontCamera()
        {
            string vehicleFrontImage = string.Empty;
            await Task.Run(() =>
            {
                try
                {
                    if (_frontCameraAccess != null && _frontCameraAccess.IsActive)
                    {
                        Log.Debug($"Capturing image from front camera");
                        vehicleFrontImage = _frontCameraAccess.GetImageString();
                        Log.Debug($"Captured image from front camera" + vehicleFrontImage?.Substring(0, Math.Min(100, vehicleFrontImage.Length)));
                    }
                }
                catch (Exception excp)
                {
                    Log.Error($"Failed to capture front camera image - {excp.Message}");
                    Log.Error(excp.ToString());
                }
            });

            return vehicleFrontImage;
        }

        /// <summary>
        /// Retries while the result is exactly empty, with up to 3 more reads after 1, 2 and 4
        /// seconds (2^n / 2 for n = 1 to 3). A null result is not equal to string.Empty, so it is
        /// returned at once.
        /// </summary>
        private static async Task<string> RetryFrontCamera()
        {
            var cameraRetryPolicy = Policy
               .HandleResult<string>(result => result == string.Empty)
               .WaitAndRetryAsync(3,
                retryAttempt => TimeSpan.FromSeconds(Math.Pow(2, retryAttempt) / 2));

            return await cameraRetryPolicy.ExecuteAsync(() => ReadFrontCamera());
        }

        /// <summary>
        /// Works like ReadFrontCamera, for the back camera.
        /// </summary>
        private static async Task<string> ReadBackCamera()
        {
            string vehicleBackImage = string.Empty;
            await Task.Run(() =>
            {
                try
                {
                    if (_backCameraAccess != null && _backCameraAccess.IsActive)
                    {
                        Log.Debug($"Capturing image from back camera");
                        vehicleBackImage = _backCameraAccess.GetImageString();
                        Log.Debug($"Captured image from back camera" + vehicleBackImage?.Substring(0, Math.Min(100, vehicleBackImage.Length)));
                    }
                }
                catch (Exception excp)
                {
                    Log.Error($"Failed to capture back camera image - {excp.Message}");
                    Log.Error(excp.ToString());
                }
            });

            return vehicleBackImage;
        }

        /// <summary>
        /// Uses the same retry schedule as RetryFrontCamera: up to 3 more reads after 1, 2 and 4
        /// seconds while the result is empty.
        /// </summary>
        private static async Task<string> RetryBackCamera()
        {
            var cameraRetryPolicy = Policy
               .HandleResult<string>(result => result == string.Empty)
               .WaitAndRetryAsync(3,
                retryAttempt => TimeSpan.FromSeconds(Math.Pow(2, retryAttempt) / 2));

            return await cameraRetryPolicy.ExecuteAsync(() => ReadBackCamera());
        }

        /// <summary>
        /// Resolves this host's name and keeps the last IPv4 address in the list, overwriting
        /// earlier ones. With no IPv4 entry, _ipAddress keeps its previous value, which is null on
        /// the first call.
        /// </summary>
        private static void GetIPAddress()
        {
            string? hostName = Dns.GetHostName();
            IPHostEntry? host = Dns.GetHostEntry(hostName);
            IPAddress[] ipaddress = host.AddressList;

            for (int i = 0; i < ipaddress.Length; i++)
            {
                if (ipaddress[i].AddressFamily == AddressFamily.InterNetwork) _ipAddress = ipaddress[i].ToString();
            }

            Log.Information($"Local Machine's Host Name: {hostName}, IPAddress: {_ipAddress}");
        }
    }
}
