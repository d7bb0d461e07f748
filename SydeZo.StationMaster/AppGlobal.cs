using SydeZo.ApiClient.Model;
using SydeZo.ClientConnect.Common.Model;
using System;

namespace SydeZo.StationMaster
{
    /// <summary>
    /// State shared by the station master's screens: the stored user, its client type, the voucher
    /// in hand and the last server heartbeat.
    /// </summary>
    public static class AppGlobal
    {
        public static SydeZoUser SydeZoUser { get; set; }
        public static string ClientType { get; set; }
        public static VoucherTransporterDTO VoucherTranporter { get; set; }
        public static string ServerHeartBeat { get; set; }
        public static DateTime ServerHeartBeatReceivedAt { get; set; }
    }
}
