// Stand-in for the station server: the web API that the field client and the station master
// call, the SignalR hub NotificationsHub, a periodic ServerHeartbeat, a way to send any hub
// message to a station's group from a shell (POST /send/{stationKey}/{method} with a JSON array
// of arguments), and the yard's devices (see Devices.cs). Its data comes from serverdata.json.
using System.Collections.Concurrent;
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.AspNetCore.SignalR;
using SydeZo.ApiClient.Authorization;
using SydeZo.ApiClient.Model;
using SydeZo.Model;
using SydeZoServer;

var builder = WebApplication.CreateBuilder(args);
if (builder.Configuration["urls"] == null)
    builder.WebHost.UseUrls("http://127.0.0.1:5000");
builder.Logging.ClearProviders();
builder.Logging.AddSimpleConsole(o => { o.SingleLine = true; o.TimestampFormat = "HH:mm:ss "; });
builder.Logging.AddFilter("Microsoft", LogLevel.Warning);
builder.Services.AddSignalR();

var dataFile = builder.Configuration["DataFile"] ?? Path.Combine(AppContext.BaseDirectory, "serverdata.json");
var jsonOptions = new JsonSerializerOptions { PropertyNameCaseInsensitive = true, Converters = { new JsonStringEnumConverter() } };
var data = JsonSerializer.Deserialize<ServerData>(File.ReadAllText(dataFile), jsonOptions);
var tokens = new ConcurrentDictionary<string, string>();
var transporterData = new ConcurrentDictionary<int, VoucherTransporterDTO>();

var app = builder.Build();
var log = app.Logger;
log.LogInformation("Data from {DataFile}: {Users} user(s), {Stations} station(s)", dataFile, data.Users.Count, data.Stations.Count);

bool Authorized(HttpRequest request)
{
    var header = request.Headers.Authorization.ToString();
    return header.StartsWith("Bearer ") && tokens.ContainsKey(header.Substring(7));
}

app.MapGet("/api/Ping", () => "SydeZo station server stand-in");

app.MapPost("/api/Account/Login", (UserData login) =>
{
    var user = data.Users.FirstOrDefault(u => u.UserName == login.UserName && u.Password == login.Password);
    if (user == null)
    {
        log.LogWarning("Login refused for {User}", login.UserName);
        return Results.Unauthorized();
    }
    var token = Guid.NewGuid().ToString("N");
    tokens[token] = user.UserName;
    log.LogInformation("Login of {User}", user.UserName);
    return Results.Ok(new { token, expires = DateTime.Now.AddHours(8), username = user.UserName, userId = user.UserName, userGroupId = "1", expiration = 28800 });
});

app.MapGet("/api/Account/ValidateToken", (HttpRequest request) => new ApiValidationResult { Result = Authorized(request) });

app.MapGet("/api/Station/ValidateStationKey", (string stationKey) => new ApiValidationResult { Result = data.Stations.Any(s => s.StationKey == stationKey) });

app.MapGet("/api/Station/GetStationByKey", (HttpRequest request, string stationKey) =>
{
    if (!Authorized(request)) return Results.Unauthorized();
    var station = data.Stations.FirstOrDefault(s => s.StationKey == stationKey);
    return station == null ? Results.NotFound() : Results.Ok(new StationDTO { Id = station.Id, DisplayName = station.DisplayName, Status = station.Status, StationKey = station.StationKey });
});

app.MapGet("/api/Equipment/GetEquipments", (HttpRequest request, int stationId) =>
{
    if (!Authorized(request)) return Results.Unauthorized();
    var station = data.Stations.FirstOrDefault(s => s.Id == stationId);
    return station == null ? Results.NotFound() : Results.Ok(station.Equipments);
});

app.MapGet("/api/CleaningMethod/GetCleaningMethods", (HttpRequest request) =>
    Authorized(request) ? Results.Ok(data.CleaningMethods) : Results.Unauthorized());

app.MapPost("/api/Transporter/PostTransporterData", (HttpRequest request, VoucherTransporterDTO voucherTransporter) =>
{
    if (!Authorized(request)) return Results.Unauthorized();
    transporterData[voucherTransporter.VoucherHeaderId] = voucherTransporter;
    log.LogInformation("Transporter data of voucher {Voucher} from station {Station}: {Name}, vehicle {Vehicle}, trailer {Trailer}, driver {Driver}, loaded {Date} at {Address}, previous {P1}/{P2}/{P3}, cleaning method {Method}, customer signature {Length} characters",
        voucherTransporter.VoucherHeaderId, request.Headers["StationKey"].ToString(), voucherTransporter.Name, voucherTransporter.VehicleNumber, voucherTransporter.TrailerNumber, voucherTransporter.NameOfDriver,
        voucherTransporter.DateLoaded, voucherTransporter.AddressLoaded, voucherTransporter.Previous1stProduct, voucherTransporter.Previous2ndProduct, voucherTransporter.Previous3rdProduct,
        voucherTransporter.CleaningMethodId, voucherTransporter.CustomerSignature?.Length ?? 0);
    return Results.Text("Transporter data saved");
});

app.MapPost("/api/Transporter/PostOperatorSignature", (HttpRequest request, VoucherTransporterDTO voucherTransporter) =>
{
    if (!Authorized(request)) return Results.Unauthorized();
    transporterData.AddOrUpdate(voucherTransporter.VoucherHeaderId, voucherTransporter, (id, kept) => { kept.OperatorSignature = voucherTransporter.OperatorSignature; return kept; });
    log.LogInformation("Operator signature of voucher {Voucher} from station {Station}: {Length} characters",
        voucherTransporter.VoucherHeaderId, request.Headers["StationKey"].ToString(), voucherTransporter.OperatorSignature?.Length ?? 0);
    return Results.Text("Operator signature saved");
});

app.MapGet("/api/Voucher/GetVoucherPrintout", (HttpRequest request, int voucherId) =>
{
    if (!Authorized(request)) return Results.Unauthorized();
    transporterData.TryGetValue(voucherId, out var transporter);
    log.LogInformation("Printout of voucher {Voucher}", voucherId);
    return Results.Ok(new VoucherPrintoutDTO { Id = voucherId, VoucherHeaderId = voucherId, Content = Convert.ToBase64String(Printout.Pdf(voucherId, transporter)) });
});

app.MapPost("/api/Confirmation/PostScaleData", (ScaleDataPost scaleData) =>
{
    log.LogInformation("ScaleData {Id} from station {Station}: weight {Weight}, VorgangsNumber {Vorgang}, type {Type}, client {Client}, front image {Front} characters, back image {Back} characters, scale said: {Raw}",
        scaleData.Id, scaleData.StationKey, scaleData.Weight, scaleData.VorgangsNumber, scaleData.TypeId, scaleData.ClientId, scaleData.VehicleFrontImage?.Length ?? 0, scaleData.VehicleBackImage?.Length ?? 0, scaleData.DataReceivedFromScale);
    return Results.Ok();
});

app.MapGet("/camera/{name}", (string name) => Results.File(Devices.CameraFrame(name), "image/jpeg"));

app.MapPost("/send/{stationKey}/{method}", async (string stationKey, string method, JsonElement[] arguments, IHubContext<NotificationsHub> hub) =>
{
    await hub.Clients.Group(stationKey).SendCoreAsync(method, arguments.Cast<object>().ToArray());
    log.LogInformation("Sent {Method}({Arguments}) to group {Station}", method, string.Join(", ", arguments), stationKey);
    return Results.Text($"Sent {method} to {stationKey}\n");
});

app.MapHub<NotificationsHub>("/NotificationsHub");

var hubContext = app.Services.GetRequiredService<IHubContext<NotificationsHub>>();
var heartbeatSeconds = builder.Configuration.GetValue("HeartbeatSeconds", 30);
_ = Task.Run(async () =>
{
    while (true)
    {
        await Task.Delay(TimeSpan.FromSeconds(heartbeatSeconds));
        await hubContext.Clients.All.SendAsync("ServerHeartbeat", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
    }
});

Devices.Start(builder.Configuration.GetValue("WeighBridgePort", 8000), builder.Configuration.GetValue("PlcScalePort", 2000), log);
app.Run();

namespace SydeZoServer
{
    class ServerData
    {
        public List<UserData> Users { get; set; } = new();
        public List<StationData> Stations { get; set; } = new();
        public List<CleaningMethodDTO> CleaningMethods { get; set; } = new();
    }

    class UserData
    {
        public string UserName { get; set; }
        public string Password { get; set; }
    }

    class StationData : StationDTO
    {
        public List<EquipmentDTO> Equipments { get; set; } = new();
    }

    class ScaleDataPost
    {
        public int Id { get; set; }
        public int TypeId { get; set; }
        public int ClientId { get; set; }
        public int? VorgangsNumber { get; set; }
        public decimal? Weight { get; set; }
        public string VehicleFrontImage { get; set; }
        public string VehicleBackImage { get; set; }
        public string DataReceivedFromScale { get; set; }
        public string StationKey { get; set; }
    }

    public class NotificationsHub : Hub
    {
        private readonly ILogger<NotificationsHub> _log;

        public NotificationsHub(ILogger<NotificationsHub> log)
        {
            _log = log;
        }

        public async Task AddToGroup(string stationKey)
        {
            await Groups.AddToGroupAsync(Context.ConnectionId, stationKey);
            _log.LogInformation("Connection {Connection} joined group {Station}", Context.ConnectionId, stationKey);
        }

        public void ClientHeartbeatMonitor(JsonElement client)
        {
            _log.LogInformation("ClientHeartbeatMonitor {Client}", client.GetRawText());
        }
    }
}
