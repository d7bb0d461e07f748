/*
 * Wraps the server's JSON web API. Each public method builds a relative path and hands it to
 * SendAsync, with a token and a body when it has them. The reply then goes one of two ways.
 * ReadAsync parses it as JSON and throws on a failure status. PostAsync turns it into an
 * ApiActionResult and does not throw on a status. SendAsync opens a new HttpClient for each call,
 * using the configured timeout. The only mutable state is StationKey, which is read on each send,
 * so it goes out with every request made after it is set, GETs included.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using SydeZo.ApiClient.Authorization;
using SydeZo.ApiClient.Configs;
using SydeZo.ApiClient.Model;
using SydeZo.Model;

namespace SydeZo.ApiClient
{
    /// <summary>
    /// Client of the station server's web API. Every call goes to WebApiConfiguration.BaseApiUrl
    /// and carries the token as a bearer header; the awaits do not return to the caller's context,
    /// so the calls may be waited on from a UI thread.
    /// </summary>
    public class SydeZoApiAccess
    {
        /// <summary>
        /// Case-insensitive matching lets camelCase names in the server's JSON fill the PascalCase
        /// properties. The options are built once and shared by every read.
        /// </summary>
        private static readonly JsonSerializerOptions _jsonOptions = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };
        private readonly WebApiConfiguration _configuration;

        public SydeZoApiAccess(string apiUrl)
        {
            // The configuration supplies the BaseApiUrl and Timeout that SendAsync uses on each
            // request.
            _configuration = new WebApiConfiguration(apiUrl);
        }

        /// <summary>
        /// Sent with the posts, so the server knows which station they come from.
        /// </summary>
        public string StationKey { get; set; }

        #region Account
        /// <summary>
        /// Returns null when the server refuses the credentials.
        /// </summary>
        public async Task<AccessToken> Login(string userName, string password)
        {
            // The anonymous object is serialized as {"Username":…,"Password":…}. No token is sent,
            // because none exists yet.
            var response = await SendAsync(HttpMethod.Post, "Account/Login", null, new { Username = userName, Password = password }).ConfigureAwait(false);
            // Only 401 maps to null. Any other failure status throws HttpRequestException inside
            // ReadAsync, and connection errors also propagate as exceptions.
            if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                return null;
            return await ReadAsync<AccessToken>(response).ConfigureAwait(false);
        }

        public async Task<ApiValidationResult> ValidateToken(AccessToken accessToken)
        {
            return await ReadAsync<ApiValidationResult>(await SendAsync(HttpMethod.Get, "Account/ValidateToken", accessToken).ConfigureAwait(false)).ConfigureAwait(false);
        }

        public async Task<ApiValidationResult> ValidateStationKey(string stationKey)
        {
            // A null key is sent as an empty value, and the key is escaped, so "A B&C" becomes
            // "A%20B%26C" and cannot break the query string.
            return await ReadAsync<ApiValidationResult>(await SendAsync(HttpMethod.Get, "Station/ValidateStationKey?stationKey=" + Uri.EscapeDataString(stationKey ?? ""), null).ConfigureAwait(false)).ConfigureAwait(false);
        }

        /// <summary>
        /// True when the server answers at all with a success status.
        /// </summary>
        public async Task<bool> IsOnline()
        {
            // Only a reply is judged here. An unreachable server or a timeout throws instead of
            // returning false, and callers such as SydeZoClient.IsApiOnline catch that.
            using (var response = await SendAsync(HttpMethod.Get, "Ping", null).ConfigureAwait(false))
                return response.IsSuccessStatusCode;
        }
        #endregion

        #region Station
        public async Task<StationDTO> GetStation(AccessToken accessToken, string stationKey)
        {
            return await ReadAsync<StationDTO>(await SendAsync(HttpMethod.Get, "Station/GetStationByKey?stationKey=" + Uri.EscapeDataString(stationKey ?? ""), accessToken).ConfigureAwait(false)).ConfigureAwait(false);
        }

        public async Task<List<EquipmentDTO>> GetEquipments(AccessToken accessToken, int stationId)
        {
            return await ReadAsync<List<EquipmentDTO>>(await SendAsync(HttpMethod.Get, "Equipment/GetEquipments?stationId=" + stationId, accessToken).ConfigureAwait(false)).ConfigureAwait(false);
        }

        public async Task<List<CleaningMethodDTO>> GetCleaningMethods(AccessToken accessToken)
        {
            return await ReadAsync<List<CleaningMethodDTO>>(await SendAsync(HttpMethod.Get, "CleaningMethod/GetCleaningMethods", accessToken).ConfigureAwait(false)).ConfigureAwait(false);
        }
        #endregion

        #region Voucher
        /// <summary>
        /// Both posts send the same voucher object to different routes. A refused post comes back
        /// as IsOK false, not as an exception.
        /// </summary>
        public Task<ApiActionResult> PostTransporterData(AccessToken accessToken, VoucherTransporterDTO voucherTransporter)
        {
            return PostAsync("Transporter/PostTransporterData", accessToken, voucherTransporter);
        }

        public Task<ApiActionResult> PostOperatorSignature(AccessToken accessToken, VoucherTransporterDTO voucherTransporter)
        {
            return PostAsync("Transporter/PostOperatorSignature", accessToken, voucherTransporter);
        }

        public async Task<VoucherPrintoutDTO> GetVoucherPrintout(AccessToken accessToken, int voucherId)
        {
            return await ReadAsync<VoucherPrintoutDTO>(await SendAsync(HttpMethod.Get, "Voucher/GetVoucherPrintout?voucherId=" + voucherId, accessToken).ConfigureAwait(false)).ConfigureAwait(false);
        }
        #endregion

        #region Http
        /// <summary>
        /// On success the message is the body text. On failure it is the numeric status and reason
        /// phrase, for example "401 Unauthorized", because the body is not read.
        /// </summary>
        private async Task<ApiActionResult> PostAsync(string path, AccessToken accessToken, object body)
        {
            using (var response = await SendAsync(HttpMethod.Post, path, accessToken, body).ConfigureAwait(false))
            {
                return new ApiActionResult
                {
                    IsOK = response.IsSuccessStatusCode,
                    ResultMessage = response.IsSuccessStatusCode ? await response.Content.ReadAsStringAsync().ConfigureAwait(false) : $"{(int)response.StatusCode} {response.ReasonPhrase}"
                };
            }
        }

        /// <summary>
        /// The default completion option buffers the whole response body before SendAsync
        /// completes, so callers can still read the content after this client has been disposed.
        /// </summary>
        private async Task<HttpResponseMessage> SendAsync(HttpMethod method, string path, AccessToken accessToken, object body = null)
        {
            using (var httpClient = new HttpClient { Timeout = _configuration.Timeout })
            {
                // The path is joined with a single "/", so a BaseApiUrl that ends in "/" gives a
                // double slash.
                var request = new HttpRequestMessage(method, _configuration.BaseApiUrl + "/" + path);
                request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                // The Authorization header is added only when a token string exists. A null
                // AccessToken or a null Token sends the request without it.
                if (accessToken?.Token != null)
                    request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", accessToken.Token);
                if (StationKey != null)
                    request.Headers.Add("StationKey", StationKey);
                // The body is serialized with default options, so property names go out exactly as
                // declared.
                if (body != null)
                    request.Content = new StringContent(JsonSerializer.Serialize(body), Encoding.UTF8, "application/json");
                return await httpClient.SendAsync(request).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Throws HttpRequestException on a failure status.
        /// </summary>
        private static async Task<T> ReadAsync<T>(HttpResponseMessage response)
        {
            // The response is disposed when reading ends, and also when EnsureSuccessStatusCode
            // throws, so callers must not touch it afterwards.
            using (response)
            {
                response.EnsureSuccessStatusCode();
                return JsonSerializer.Deserialize<T>(await response.Content.ReadAsStringAsync().ConfigureAwait(false), _jsonOptions);
            }
        }
        #endregion
    }
}
