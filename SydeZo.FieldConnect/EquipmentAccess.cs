/*
 * Base class for networked equipment that holds its IP address, activity flag, identifier and the
 * time it last answered. TryConnect checks reachability with one ICMP ping and records a heartbeat
 * only on success.
 */
using System.Net.NetworkInformation;
using Serilog;

namespace SydeZo.FieldConnect
{
    public class EquipmentAccess
    {
        public EquipmentAccess()
        {
            // new DateTime() is DateTime.MinValue, marking equipment that has never answered a
            // ping.
            LastHeartBeat = new DateTime();
        }

        public string IPAddress { get; set; }
        public DateTime LastHeartBeat { get; set; }
        public bool IsActive { get; set; }
        public int EquipmentId { get; set; }


        public bool TryConnect()
            {
            try
            {
                // Create a new instance of the Ping class
                using Ping pingSender = new Ping();

                // Specify the IP address to ping
                var ip = System.Net.IPAddress.Parse(this.IPAddress);

                // Send the ping
                var reply = pingSender.Send(ip);
                bool online = false;

                // Check the reply status
                if (reply.Status == IPStatus.Success)
                {
                    Log.Information("Address: {0}", reply.Address.ToString());
                    Log.Information("RoundTrip time: {0}", reply.RoundtripTime);
                    Log.Information("Time to live: {0}", reply.Options?.Ttl);
                    // Updated only on a successful reply, so a failed ping leaves the previous
                    // heartbeat in place.
                    this.LastHeartBeat = DateTime.Now;
                    online = true;
                }
                else
                {
                    Log.Fatal(reply.Status.ToString());
                    online = false;
                }
                return online;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
