using System;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using MobileApi;
using StandIns;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DallaTo.Tests
{
    // One rider's run: the server (stubs/MobileApi) in this process on a free loopback port, and the phone with a data folder of its own.
    // The settings are environment variables, so tests run one after another.
    public sealed class Session : IDisposable
    {
        readonly WebApplication server;
        readonly string data = Directory.CreateTempSubdirectory("dallato-").FullName;

        public Session(string location = "25.7743,-80.1937", string now = null, string popup = null)
        {
            // Port 0 lets the system pick a free port, so one session never clashes with another
            // on a fixed one.
            server = Server.Build(new[] { "--urls", "http://127.0.0.1:0", "--Logging:LogLevel:Default=Warning", "--Now=" + now, "--Popup=" + popup });
            server.StartAsync().GetAwaiter().GetResult();
            // Read only after StartAsync, since the real port is known only once the server is
            // bound.
            Environment.SetEnvironmentVariable("DALLATO_API_URL", server.Urls.First());
            Environment.SetEnvironmentVariable("DALLATO_LOCATION", location);
            Environment.SetEnvironmentVariable("DALLATO_DATA", data);
            Environment.SetEnvironmentVariable("LANG", "en_US.UTF-8");
            // Clears a DALLATO_OFFLINE left behind by an earlier session in this process.
            Offline = false;
        }

        public Phone Phone { get; private set; }

        public bool Offline
        {
            set { Environment.SetEnvironmentVariable("DALLATO_OFFLINE", value ? "1" : null); }
        }

        // Starts the app (as the rider taps its icon) and returns the first screen.
        public string Start()
        {
            Phone?.Dispose();
            Phone = Phone.Start();
            return Phone.Screen;
        }

        public string Do(string command) => Phone.Do(command);

        // Lets Loading's 3 seconds pass until Home shows; on a loaded machine its timer may fire late.
        public string WaitForHome()
        {
            string screen = Do("wait 3");
            // At most 10 extra seconds, 13 in all; after that the last screen is returned as it
            // is.
            for (int i = 0; i < 10 && !screen.StartsWith("== HomePage"); i++)
            {
                screen = Do("wait 1");
            }
            return screen;
        }

        // A first start, swiped through the first-use screens to Home, then put to sleep: the app as a rider has it after installing it.
        public void Install()
        {
            Start();
            Do("pick Screens 6");
            // Quitting makes the next Start a later start, which shows Loading rather than
            // FirstUse.
            Do("quit");
        }

        public void Dispose()
        {
            Phone?.Dispose();
            server.StopAsync().GetAwaiter().GetResult();
            server.DisposeAsync().AsTask().GetAwaiter().GetResult();
            // A folder still held open is left behind rather than failing the test.
            try
            {
                Directory.Delete(data, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
