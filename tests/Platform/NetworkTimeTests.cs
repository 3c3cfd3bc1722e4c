using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Io.Ads;
using UnityEngine;
using Xunit;

namespace Game.Tests.Platform
{
    public class NetworkTimeTests : GameTest, IDisposable
    {
        private readonly string daytimeServer;
        private TcpListener listener;

        public NetworkTimeTests()
        {
            daytimeServer = Environment.GetEnvironmentVariable("DAYTIME_SERVER");
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("DAYTIME_SERVER", daytimeServer);
            listener?.Stop();
        }

        [Fact]
        public void TimeServerGivesTheNetworkTimeAndTellsTheGame()
        {
            int updates = 0;
            RealDateTime.RealTimeWasUpdate += () => updates++;

            RealDateTime.InitTime();

            Assert.True(Host.RunUntil(() => RealDateTime.isInitialized, 1000));
            Assert.Equal(1, updates);
            Assert.InRange((RealDateTime.Now - DateTime.UtcNow).TotalSeconds, -5, 5);
        }

        [Fact]
        public void NetworkTimeRunsOnWithGameTimeNotTheDeviceClock()
        {
            Serve("\n59277 21-03-04 05:06:07 00 0 0  50.0 UTC(NIST) * \n");

            RealDateTime.InitTime();
            Assert.True(Host.RunUntil(() => RealDateTime.isInitialized, 1000));

            Assert.Equal(new DateTime(2021, 3, 4, 5, 6, 7), RealDateTime.Now);
            Host.RunFor(60f);
            Assert.InRange((RealDateTime.Now - new DateTime(2021, 3, 4, 5, 7, 7)).TotalSeconds, -0.1, 0.1);
        }

        [Fact]
        public void WithoutAnAnswerTheDeviceClockIsUsedAndTheFailureLogged()
        {
            Serve(null);
            listener.Stop();
            int updates = 0;
            RealDateTime.RealTimeWasUpdate += () => updates++;

            RealDateTime.InitTime();
            Assert.True(Host.RunUntil(() => !RealDateTime.isInitializing, 1000));

            Assert.False(RealDateTime.isInitialized);
            Assert.Equal(0, updates);
            Assert.InRange((RealDateTime.Now - DateTime.UtcNow).TotalSeconds, -1, 1);
            Assert.Contains(Host.Log, line => line.StartsWith("Error: Real time wasn't recived!"));
        }

        [Fact]
        public void AnUnhealthyServerTimeIsNotTrusted()
        {
            Serve("\n59277 21-03-04 05:06:07 00 0 2  50.0 UTC(NIST) * \n");
            Application.internetReachability = NetworkReachability.NotReachable;

            RealDateTime.InitTime();
            Assert.True(Host.RunUntil(() => !RealDateTime.isInitializing, 1000));

            Assert.False(RealDateTime.isInitialized);
            Assert.InRange((RealDateTime.Now - DateTime.UtcNow).TotalSeconds, -1, 1);
            Assert.DoesNotContain(Host.Log, line => line.StartsWith("Error:"));
        }

        [Fact]
        public void AFailedNewFetchKeepsTheNetworkTimeFound()
        {
            Serve("\n59277 21-03-04 05:06:07 00 0 0  50.0 UTC(NIST) * \n");
            RealDateTime.InitTime();
            Assert.True(Host.RunUntil(() => RealDateTime.isInitialized, 1000));
            listener.Stop();

            RealDateTime.InitTimeHard();
            Assert.True(Host.RunUntil(() => !RealDateTime.isInitializing, 1000));

            Assert.True(RealDateTime.isInitialized);
            Assert.InRange((RealDateTime.Now - new DateTime(2021, 3, 4, 5, 6, 7)).TotalMinutes, 0, 1);
        }

        /// <summary>A daytime server of this test that sends the reply given, and points RealDateTime at it.</summary>
        private int Serve(string reply)
        {
            listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            Environment.SetEnvironmentVariable("DAYTIME_SERVER", "127.0.0.1:" + port);
            if (reply != null)
            {
                TcpListener server = listener;
                Task.Run(async () =>
                {
                    using (TcpClient client = await server.AcceptTcpClientAsync())
                    {
                        byte[] bytes = Encoding.ASCII.GetBytes(reply);
                        client.GetStream().Write(bytes, 0, bytes.Length);
                    }
                });
            }

            return port;
        }
    }
}
