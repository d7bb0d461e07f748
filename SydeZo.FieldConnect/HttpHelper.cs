using System.Net.Http.Headers;

namespace SydeZo.FieldConnect
{
    //Initialize the HTTPClient Object - " Make sure to always set up one HttpClient usage per application rather than once per request"
    public class HttpHelper
    {
        /// <summary>
        /// Each call returns a new client that asks for JSON responses. The caller owns it and must
        /// dispose it.
        /// </summary>
        public static HttpClient GetHttpClient()
        {
            HttpClient httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Accept.Clear();
            httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            return httpClient;
        }
    }
}
