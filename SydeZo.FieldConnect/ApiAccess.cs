/*
 * Posts scale readings as JSON to a server endpoint and reports success as a boolean. Each call
 * builds a fresh HttpClient, and Dispose releases the last one.
 */
using System.Net.Http.Json;
using Serilog;
using SydeZo.FieldConnect.Model;

namespace SydeZo.FieldConnect
{
    public class ApiAccess : IDisposable
    {
        /// <summary>
        /// Replaced on every submission, so it only ever holds the client from the latest call.
        /// </summary>
        private HttpClient _httpClient;
        private string _apiUrl;

        public ApiAccess(string apiUrl)
        {
            this._apiUrl = apiUrl;
        }

        public void Dispose()
        {
            if (this._httpClient != null)
                this._httpClient.Dispose();
        }

        public bool SubmitScaleDataNotification(ScaleDataNotificationDTO scaleDataNotificationDTO)
        {
            try
            {
                _httpClient?.Dispose();
                _httpClient = new HttpClient();
                _httpClient.BaseAddress = new Uri(this._apiUrl);
                // Blocks on .Result until the POST finishes. A non-2xx status makes
                // EnsureSuccessStatusCode throw, and the catch turns that into false, as it does
                // for an invalid URL or a network error.
                var response = _httpClient.PostAsJsonAsync("api/Confirmation/PostScaleData", scaleDataNotificationDTO).Result;
                response.EnsureSuccessStatusCode();
                Log.Information("ScaleData Posted to Server");
            }
            catch (Exception x)
            {
                Log.Information(x.Message);
                return false;
            }
            return true;
        }
    }
}
