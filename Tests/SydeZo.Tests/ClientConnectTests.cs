using SydeZo.ApiClient;
using SydeZo.ApiClient.Authorization;
using SydeZo.ApiClient.Model;
using SydeZo.ClientConnect.Common;
using SydeZo.ClientConnect.Common.Model;
using Xunit;

namespace SydeZo.Tests
{
    /// <summary>
    /// The stored station user and the API calls that both programs make, against the server
    /// stand-in; the user is kept under a temporary configuration folder.
    /// </summary>
    [Collection("Server")]
    public class ClientConnectTests
    {
        /// <summary>
        /// Static, so every test of the class shares one temporary folder, created once with a
        /// "sydezo-config" prefix.
        /// </summary>
        private static readonly string ConfigHome = Directory.CreateTempSubdirectory("sydezo-config").FullName;
        private readonly StandInServer _server;

        public ClientConnectTests(StandInServer server)
        {
            _server = server;
            // UserFilePath is computed on every read, so it follows this variable as soon as it is
            // set.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", ConfigHome);
            // Without the folder, the File.Delete calls at the start of tests would throw
            // DirectoryNotFoundException. A missing file alone does not throw.
            Directory.CreateDirectory(Path.Combine(ConfigHome, "SydeZo"));
        }

        [Fact]
        public void RefreshToken_StoresTheUser_ThatGetCurrentSydeZoUserGivesBack()
        {
            File.Delete(SydeZoClient.UserFilePath);

            Assert.True(SydeZoClient.RefreshToken(_server.ApiUrl, "station", "station123", "FieldClient", "NORTH-1"));

            var user = SydeZoClient.GetCurrentSydeZoUser();
            Assert.StartsWith(ConfigHome, SydeZoClient.UserFilePath);
            // One tuple comparison checks every stored field except the token, whose value comes
            // from the server.
            Assert.Equal((_server.ApiUrl, "station", "station123", "FieldClient", "NORTH-1"), (user.ApiUrl, user.UserName, user.Password, user.ClientType, user.StationKey));
            // The stored token is confirmed by the server. Changing it to an unknown value makes
            // IsValidToken give false.
            Assert.True(SydeZoClient.IsValidToken(user));
            user.Token = "forged";
            Assert.False(SydeZoClient.IsValidToken(user));
        }

        [Fact]
        public void RefreshToken_WithRefusedCredentials_ReturnsFalseAndStoresNothing()
        {
            File.Delete(SydeZoClient.UserFilePath);

            // A wrong password makes Login return null, so RefreshToken stops before writing
            // anything. Because the file was deleted first, GetCurrentSydeZoUser returns null.
            Assert.False(SydeZoClient.RefreshToken(_server.ApiUrl, "station", "wrong", "FieldClient", "NORTH-1"));
            Assert.Null(SydeZoClient.GetCurrentSydeZoUser());
        }

        [Fact]
        public void StationKeyAndReachability_AreAskedOfTheServer()
        {
            Assert.True(SydeZoClient.IsStationKeyValid(new SydeZoUser { ApiUrl = _server.ApiUrl, StationKey = "NORTH-1" }));
            Assert.False(SydeZoClient.IsStationKeyValid(new SydeZoUser { ApiUrl = _server.ApiUrl, StationKey = "WRONG" }));
            Assert.True(SydeZoClient.IsApiOnline(new SydeZoUser { ApiUrl = _server.ApiUrl }));
            // Port 1 on loopback, where no server is expected, makes the calls fail. IsApiOnline
            // and IsValidToken catch the exception and give false.
            Assert.False(SydeZoClient.IsApiOnline(new SydeZoUser { ApiUrl = "http://127.0.0.1:1" }));
            Assert.False(SydeZoClient.IsValidToken(new SydeZoUser { ApiUrl = "http://127.0.0.1:1", Token = "any" }));
        }

        [Fact]
        public void GetStationAndEquipments_GiveTheStationWithItsDevices()
        {
            var api = new SydeZoApiAccess(_server.ApiUrl);
            var token = _server.Login();

            var station = api.GetStation(token, "NORTH-1").GetAwaiter().GetResult();
            // The station's Id from the first call selects its devices in the second.
            var equipments = api.GetEquipments(token, station.Id).GetAwaiter().GetResult();

            Assert.Equal(("Grain Yard North", 4), (station.DisplayName, station.Status));
            // Order matters here: a weighbridge, a continuous scale and two cameras, all of them
            // active.
            Assert.Equal(new[] { EquipmentType.RHEWAVario84, EquipmentType.ContinousScale, EquipmentType.HikVisionCamera, EquipmentType.HikVisionCamera }, equipments.Select(e => e.Type));
            Assert.All(equipments, e => Assert.Equal(EquipmentStatus.Active, e.Status));
            // The fourth device, which is the second camera, must have its position property set
            // to back.
            Assert.Equal(EquipmentPropertyParams.CAMERA_POSITION_BACK, equipments[3].EquipmentProperties.Single(p => p.Name == EquipmentPropertyParams.CAMERA_POSITION).Value);
        }

        [Fact]
        public void Calls_WithAnUnknownToken_AreRefused()
        {
            var api = new SydeZoApiAccess(_server.ApiUrl);
            var forged = new AccessToken { Token = "forged" };

            // GET calls read through ReadAsync, so a refused token surfaces as
            // HttpRequestException.
            Assert.ThrowsAny<HttpRequestException>(() => api.GetStation(forged, "NORTH-1").GetAwaiter().GetResult());
            // POST calls go through PostAsync, which does not throw on a status. Instead, the
            // message starts with the code 401 and the reason phrase.
            var result = api.PostTransporterData(forged, new VoucherTransporterDTO()).GetAwaiter().GetResult();
            Assert.False(result.IsOK);
            Assert.Contains("401", result.ResultMessage);
        }
    }
}
