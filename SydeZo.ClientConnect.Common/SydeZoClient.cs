using System;
using System.IO;
using System.Text.Json;
using SydeZo.ApiClient;
using SydeZo.ApiClient.Authorization;
using SydeZo.ClientConnect.Common.Model;

namespace SydeZo.ClientConnect.Common
{
    /// <summary>
    /// Keeps the station user as JSON in one file under the per-user application data folder
    /// (~/.config/SydeZo/sydezouser.json on Linux), shared by the station master and the field
    /// client, and asks the server about it.
    /// </summary>
    public static class SydeZoClient
    {
        public static string UserFilePath
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "SydeZo", "sydezouser.json"); }
        }

        /// <summary>
        /// Null when no user is stored.
        /// </summary>
        public static SydeZoUser GetCurrentSydeZoUser()
        {
            if (!File.Exists(UserFilePath))
                return null;
            return JsonSerializer.Deserialize<SydeZoUser>(File.ReadAllText(UserFilePath));
        }

        /// <summary>
        /// Logs in and, when the server accepts the credentials, stores the user with its new
        /// token; refused credentials store nothing and return false.
        /// </summary>
        public static bool RefreshToken(string apiUrl, string userName, string password, string clientType, string stationKey)
        {
            AccessToken accessToken = new SydeZoApiAccess(apiUrl).Login(userName, password).GetAwaiter().GetResult();
            if (accessToken == null)
                return false;

            var sydeZoUser = new SydeZoUser { ApiUrl = apiUrl, UserName = userName, Password = password, ClientType = clientType, StationKey = stationKey, Token = accessToken.Token };
            Directory.CreateDirectory(Path.GetDirectoryName(UserFilePath));
            File.WriteAllText(UserFilePath, JsonSerializer.Serialize(sydeZoUser, new JsonSerializerOptions { WriteIndented = true }));
            return true;
        }

        /// <summary>
        /// False when the server does not confirm the token, also when it cannot be reached.
        /// </summary>
        public static bool IsValidToken(SydeZoUser sydeZoUser)
        {
            try
            {
                return new SydeZoApiAccess(sydeZoUser.ApiUrl).ValidateToken(new AccessToken { Token = sydeZoUser.Token }).GetAwaiter().GetResult().Result;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static bool IsApiOnline(SydeZoUser sydeZoUser)
        {
            try
            {
                return new SydeZoApiAccess(sydeZoUser.ApiUrl).IsOnline().GetAwaiter().GetResult();
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static bool IsStationKeyValid(SydeZoUser sydeZoUser)
        {
            return new SydeZoApiAccess(sydeZoUser.ApiUrl).ValidateStationKey(sydeZoUser.StationKey).GetAwaiter().GetResult().Result;
        }
    }
}
