// Stands in for the daytime time servers that Io.Ads.RealDateTime asks (TCP port 13): answers each
// connection on 127.0.0.1 with this machine's UTC clock in the NIST daytime format
// "JJJJJ YY-MM-DD HH:MM:SS TT L H msADV UTC(NIST) *" (health 0) and closes it. Started by the tests,
// which point RealDateTime at it with DAYTIME_SERVER=127.0.0.1:<port>.
using System;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace Daytime
{
    public class DaytimeServer
    {
        private TcpListener listener;

        // Port 0 takes any free port; returns the port bound.
        public int Start(int port = 0)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Task.Run(() => Serve(listener));
            return ((IPEndPoint)listener.LocalEndpoint).Port;
        }

        public void Stop()
        {
            if (listener != null)
            {
                listener.Stop();
                listener = null;
            }
        }

        private static async Task Serve(TcpListener listener)
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = await listener.AcceptTcpClientAsync();
                }
                catch (Exception)
                {
                    return;
                }
                using (client)
                {
                    byte[] reply = Encoding.ASCII.GetBytes(Format(DateTime.UtcNow));
                    try
                    {
                        client.GetStream().Write(reply, 0, reply.Length);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        private static string Format(DateTime utc)
        {
            // JJJJJ is the Modified Julian Date: days since 1858-11-17.
            int mjd = (int)(utc.Date - new DateTime(1858, 11, 17)).TotalDays;
            return "\n" + mjd + " " + utc.ToString("yy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + " 00 0 0 0.0 UTC(NIST) * \n";
        }
    }
}
