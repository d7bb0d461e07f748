namespace SydeZo.ClientConnect.Common.Model
{
    /// <summary>
    /// The station user stored on this machine: where the server is, who logs in, as which client
    /// type, for which station, and the last token the server issued.
    /// </summary>
    public class SydeZoUser
    {
        public string ApiUrl { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string ClientType { get; set; }
        public string StationKey { get; set; }
        public string Token { get; set; }
    }
}
