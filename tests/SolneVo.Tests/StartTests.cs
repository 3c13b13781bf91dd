/*
 * Checks the first start from empty app data against a working server and against one that never
 * answers.
 */
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace SolneVo.Tests
{
    public class StartTests
    {
        [Fact]
        public async Task FirstStartLoadsEveryAreaThenHomeAndWizard()
        {
            await using var device = await Device.Start();
            // A single back command is enough for the first start to finish and to close the
            // wizard it opens.
            var output = device.Run("back");

            // A waiting screen appears first, followed by the appstart wizard page.
            Assert.Contains("Bitte warten", output);
            Assert.Contains("[web " + device.CoreUrl + "render/customerinfo/appstart?clientid=1&nomenu=1]", output);
            // Every area is stored as its own file in Documents, named after the area.
            foreach (var area in new[] { "check4updates", "menu", "news", "statictextandstyles", "home", "beacons", "beaconactions", "carfinder.offline", "shopfinder.offline" })
                Assert.True(File.Exists(Path.Combine(device.DataFolder, "Documents", area)), area);
            // Behind the closed wizard, the logged-out home page is shown.
            var home = Device.LastScreen(output);
            Assert.Contains("Login", home);
            Assert.Contains("Registrieren", home);
        }

        [Fact]
        public async Task FirstStartWithoutAnAnsweringServerTriesAgainAfterAPause()
        {
            await using var device = await Device.Start();
            var listener = new TcpListener(IPAddress.Loopback, 0);   // takes each call and closes it unanswered
            listener.Start();
            int calls = 0;
            // Counts every accepted connection and closes it at once; Interlocked is used because
            // the loop runs on another thread.
            _ = Task.Run(async () => { while (true) { using var c = await listener.AcceptTcpClientAsync(); Interlocked.Increment(ref calls); } });
            // The device is pointed at the listener before its first Run, so the first start only
            // ever reaches it.
            device.CoreUrl = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/";

            var output = device.Run("wait 6");
            listener.Stop();

            // Without an answer, the first start is still showing the waiting screen after six
            // seconds.
            Assert.Contains("Bitte warten", Device.LastScreen(output));
            // Two or three attempts within six seconds show that the app retries after a pause
            // rather than at once or only once.
            Assert.InRange(calls, 2, 3);
        }
    }
}
