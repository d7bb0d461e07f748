/*
 * Holds the service base URL and a request timeout that defaults to thirty seconds, and derives
 * the API root from the base URL.
 */
using System;

namespace SydeZo.ApiClient.Configs
{
    public class WebApiConfiguration
    {
        public WebApiConfiguration(string baseUrl)
        {
            BaseUrl = baseUrl;
        }

        public string BaseUrl { get; set; }
        public TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(30);

        public string BaseApiUrl
        {
            // The suffix is appended as is, so a base URL ending in a slash yields a double slash
            // before api.
            get { return BaseUrl + "/api"; }
        }
    }
}
