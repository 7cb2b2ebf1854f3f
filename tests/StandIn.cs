using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using BiliServer;
using Common;
using Xunit;

namespace BackEnd.Tests
{
    /// <summary>
    /// Starts the stand-in server once on a free loopback port and points the library at it.
    /// </summary>
    public class StandIn : IDisposable
    {
        public readonly Server Server;
        public readonly Catalogue Catalogue;
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "backend-tests-" + Guid.NewGuid().ToString("N"));

        public StandIn()
        {
            // Binding to port 0 lets the OS choose a free port. The probe is then stopped so the
            // server can take that port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Catalogue = new Catalogue
            {
                AppID = PublicConfig.AppID,
                SK = PublicConfig.SK,
                ViewSecret = StringResources.Strings.Get(276),
                AppSecret = NewC.Decrypt(StringResources.Strings.Get(5082), StringResources.Strings.Get(4468)),
                WebSecret = StringResources.Strings.Get(4622)
            };
            Server = new Server(Catalogue, port);
            Server.Start();
            PublicConfig.HttpProt = Server.BaseUrl;
            PublicConfig.TempDir = Path.Combine(Folder, "Temp") + Path.DirectorySeparatorChar;
            PublicConfig.LogDir = Path.Combine(Folder, "Log") + Path.DirectorySeparatorChar;
            PublicConfig.BilibiliCookieFilePath = Path.Combine(Folder, "Data", "Cookie.dat");
        }

        /// <summary>
        /// Writes a media file that the stand-in serves under /media/name; returns its bytes.
        /// </summary>
        public byte[] AddMedia(string name, int size)
        {
            byte[] data = new byte[size];
            // The generator is seeded with the size, so files of the same size get the same bytes.
            new Random(size).NextBytes(data);
            Directory.CreateDirectory(Folder);
            File.WriteAllBytes(Path.Combine(Folder, name), data);
            // Registers the name so the server can map /media/name to this file.
            Catalogue.Media[name] = Path.Combine(Folder, name);
            return data;
        }

        /// <summary>
        /// Waits until the condition holds, at most a few seconds.
        /// </summary>
        public static bool WaitFor(Func<bool> condition, int seconds = 10)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            // The condition is checked before the deadline, so a condition that becomes true at
            // the last poll still returns true. Polling happens every 50 ms.
            while (!condition())
            {
                if (DateTime.Now > end)
                {
                    return false;
                }
                Thread.Sleep(50);
            }
            return true;
        }

        public void Dispose()
        {
            // The server is stopped before the folder is deleted. Errors from deleting the folder
            // are ignored.
            Server.Dispose();
            try
            {
                Directory.Delete(Folder, true);
            }
            catch
            {
            }
        }
    }

    /// <summary>
    /// Ties the "StandIn" collection name used by the test classes to this fixture, so xUnit
    /// creates the fixture once for the collection and disposes it afterwards.
    /// </summary>
    [CollectionDefinition("StandIn")]
    public class StandInCollection : ICollectionFixture<StandIn>
    {
    }
}
