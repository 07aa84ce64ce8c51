/*
 * Holds sync server settings as text. Assigning Server immediately pings the server's host and
 * stores the round trip in Ping.
 */
using System;
using System.Net.NetworkInformation;
using Shared.Enums.SUT;

namespace Shared.Messages
{
    internal class GTSyncServerInfo
    {
        private string _server;

        public string Hour { get; set; }

        public string Interval { get; set; }

        public string Local { get; set; }

        public string Minute { get; set; }

        public string Ping { get; set; }

        public string Server
        {
            get => _server;
            set
            {
                _server = value;
                DeterminePing();
            }
        }

        public string SyncMethod { get; set; }

        public GTSyncCronType SyncType { get; set; }

        public string TimeZone { get; set; }

        private void DeterminePing()
        {
            try
            {
                // An invalid or null server throws here. The exception is swallowed below, and
                // Ping keeps its earlier value.
                var uri = new Uri(_server);
                var host = uri.Host;
                Ping = "n/a";

                // Only UNC addresses are pinged; other addresses leave "n/a".
                if (!uri.IsUnc)
                    return;

                var ping = new Ping();
                // Blocks the setter's caller until a reply or timeout. On success, Ping holds the
                // round trip in milliseconds as text, such as "12".
                var pr = ping.Send(host);
                if (pr != null && pr.Status == IPStatus.Success)
                    Ping = pr.RoundtripTime.ToString();
            }
            catch (PingException)
            {}
            catch
            {}
        }
    }
}
