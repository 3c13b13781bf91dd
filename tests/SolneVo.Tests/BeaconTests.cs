/*
 * Drives the app with scripted touches and fake beacon scans against the local core server, then
 * checks the printed screens, notifications and the server's call lines. Each BeaconTests case
 * starts its own device and disposes it at the end, and they share one beacon UUID and a login
 * script. SightingTests runs the phone on a thread of its own with a Script reader whose "!" line
 * moves the beacon service's private last-send time back 301 s, so the 300 s sightings window
 * passes without waiting. Its collection turns off parallel runs because it sets process-wide
 * environment variables and reaches into the app's static beacon service.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using Xunit;

namespace SolneVo.Tests
{
    /// Beacons and their actions, the menu's scanner line, the beacon test page, local notifications and map positions.
    public class BeaconTests
    {
        const string Uuid = "B9407F30-F5F8-466E-AFF9-25556B57FE6D";
        /// <summary>
        /// Opens the login page and signs in as anna; tests whose first Run already sent "back"
        /// replay from index 1.
        /// </summary>
        static readonly string[] Login = { "back", "tap Login", "type 1 anna", "type 2 anna123", "tap Einloggen", "wait 1.5" };

        [Fact]
        public async Task ActionsRunForALoggedInCustomerNearEnough()
        {
            await using var device = await Device.Start();
            // Not logged in yet, so the scan starts but even the -59 beacons raise no
            // notification.
            var loggedOut = device.Run("back", $"beacons {Uuid}:100:1:-59 {Uuid}:100:2:-59");
            Assert.Contains("[bluetooth] LE scan started", loggedOut);
            Assert.DoesNotContain("[notification", loggedOut);

            // First a scan that must trigger nothing (weak signals and a foreign UUID), then the
            // near pair before and after a 1.6 s wait, then one beacon alone.
            var output = device.Run(Login[1], Login[2], Login[3], Login[4], Login[5],
                $"beacons {Uuid}:100:1:-95 {Uuid}:100:2:-100 11111111-2222-3333-4444-555555555555:100:1:-40",
                $"beacons {Uuid}:100:1:-59 {Uuid}:100:2:-70", "wait 1.6",
                $"beacons {Uuid}:100:1:-59 {Uuid}:100:2:-70", $"beacons {Uuid}:100:1:-59");

            Assert.DoesNotContain("[notification", Device.After(output, $"beacons {Uuid}:100:1:-95 {Uuid}:100:2:-100 11111111-2222-3333-4444-555555555555:100:1:-40"));
            var near = Device.After(output, $"beacons {Uuid}:100:1:-59 {Uuid}:100:2:-70");
            Assert.Contains($"[notification {50 + (device.CoreUrl + "render/info/angebote").Length}] Willkommen!: ", near);   // AType 50
            Assert.Contains($"[notification {701 + (device.CoreUrl + "render/info/kasse").Length}] Tipp: Zeig an der Kasse deine App vor.", near);   // AType 701 with a message
            Assert.Contains("[notification 710] Check-in: ", near);                   // AType 700
            Assert.Contains("[image]  Anna  [image]  130  Punkte", Device.After(output, "wait 1.6"));
            Assert.Equal(1, device.Calls("POST api/appv2/checkin Kunde=1 -> ok"));
            Assert.Equal(1, device.Calls("GET render/customercrm/conversion?key=kasse-besuch"));   // AType 701 without a message, once
            // the next scans: the notification's and the 701's locks hold; the server's "next" stops further check-ins
            Assert.Equal(3, System.Text.RegularExpressions.Regex.Matches(output, @"\[notification").Count);
            // The server answers a second check-in with the error key "next" and the ticks of the
            // next allowed time, so only the "Fehler next=" prefix is fixed.
            Assert.Equal(1, device.Calls("POST api/appv2/checkin Kunde=1 -> Fehler next="));
        }

        [Fact]
        public async Task ScannerLineShowsStateCountAndHints()
        {
            await using var device = await Device.Start();
            var loggedOut = device.Run("back", "menu", "wait 2.1", "tap Scanner inaktiv");
            Assert.Contains("Scanner inaktiv {#FF999999}", Device.After(loggedOut, "wait 2.1"));
            Assert.Contains("[toast Error] Scanner: Bitte einloggen, um beim Einkauf Punkte zu sammeln.", loggedOut);

            var output = device.Run(Login[1], Login[2], Login[3], Login[4], "menu", "wait 2.1", "tap Scanner inaktiv",
                $"beacons {Uuid}:100:3:-90", "wait 2.1", "beacons 11111111-2222-3333-4444-555555555555:1:1:-50", "wait 2.1");
            Assert.Contains("[toast Error] Bluetooth: Bitte Bluetooth und Standort einschalten.", Device.After(output, "tap Scanner inaktiv"));
            // Cut at the first echoed beacons command, so the count checks can't match an earlier
            // screen.
            var afterScans = output.Substring(output.IndexOf("> beacons"));
            Assert.Contains("Scanner aktiv (1) {#FFFF8800}  [busy]", afterScans);
            // The last scan heard only the foreign UUID, so the final screen shows a count of 0.
            Assert.Contains("Scanner aktiv (0) {#FF00AA00}  [busy]", Device.LastScreen(output));
        }

        [Fact]
        public async Task TestPageListsTheBeaconsHeardInOrder()
        {
            await using var device = await Device.Start();
            var output = device.Run("back", "menu", "tap Über uns", "link beaconscanner.app", $"beacons {Uuid}:100:2:-59 {Uuid}:100:1:-70:-65");
            var page = Device.LastScreen(output);
            Assert.Matches(@"Lastscan: \d\d:\d\d\n  - Maj:100 Min:1 \[2\] 01\.70m   Eingang\n  - Maj:100 Min:2 \[2\] 01\.01m   Kasse", page);
        }

        [Fact]
        public async Task TappedNotificationOpensItsRedirectOnce()
        {
            await using var device = await Device.Start();
            device.Run();
            // the ID is the action's type plus the length of its redirect
            var tap = "notification " + (50 + (device.CoreUrl + "render/info/angebote").Length);
            var output = device.Run(Login[1], Login[2], Login[3], Login[4], $"beacons {Uuid}:100:1:-59", tap, "back", tap);
            Assert.Contains("[web " + device.CoreUrl + "render/info/angebote?nomenu=1]", Device.After(output, tap));
            // After "back", the second tap of the same notification must not open the page again.
            Assert.DoesNotContain("render/info/angebote", Device.LastScreen(output));
        }

        [Fact]
        public async Task MapPositionsGoToTheOpenOfflinePage()
        {
            await using var device = await Device.Start();
            var output = device.Run("back", "tap Autofinder", $"beacons {Uuid}:100:1:-59 {Uuid}:100:3:-59 {Uuid}:100:2:-70");
            Assert.Contains("script: injectNavigationPos([[16.373819,48.208176,0,1.01076],[16.374012,48.208301,0,3.47", Device.LastScreen(output));
            // Coordinates keep their full precision; a value rounded to 48.2083 would fail here.
            Assert.DoesNotContain("48.2083,", Device.LastScreen(output));
        }
    }

    /// The device in this test process, so a test can turn the app's clock for the 300 s sightings window.
    [CollectionDefinition("in-process device", DisableParallelization = true)]
    public class InProcessDevice { }

    /// <summary>
    /// Joins the collection defined above, so no other test runs while this one changes
    /// process-wide state.
    /// </summary>
    [Collection("in-process device")]
    public class SightingTests
    {
        [Fact]
        public async Task SightingsAreSentWithTheirCountOnce300SecondsHavePassed()
        {
            await using var device = await Device.Start();
            device.Run();
            const string b = "beacons B9407F30-F5F8-466E-AFF9-25556B57FE6D:100:1:-59 B9407F30-F5F8-466E-AFF9-25556B57FE6D:100:2:-70";
            var home = Environment.GetEnvironmentVariable("HOME");
            Environment.SetEnvironmentVariable("ANDROID_DATA", device.DataFolder);
            Environment.SetEnvironmentVariable("SOLNEVO_CORE_URL", device.CoreUrl);
            var output = new StringWriter();
            // Stays -1 until the "!" line runs the callback, so asserting 0 also proves that the
            // marker was reached.
            int sentBefore = -1;
            try
            {
                var script = new Queue<string>(new[] { "wait 1", b, b, "!", b, "quit" });   // the scan starts after the background download
                // the phone's main thread is a thread of its own, as on a device
                var phone = new System.Threading.Thread(() => Android.StandIn.Phone.Run(typeof(SolneVo.Droid.MainActivity).Assembly,
                    new Script(script, () => sentBefore = device.Calls("POST api/appv2/dobeaconstransmit")), output)) { IsBackground = true };
                phone.Start();
                // Waits at most 120000 ms for the script to reach "quit"; on a timeout the phone's
                // output becomes the failure message.
                Assert.True(phone.Join(120000), output.ToString());
            }
            finally { Environment.SetEnvironmentVariable("HOME", home); }

            Assert.Equal(0, sentBefore);
            // The three b scans before the send give beacon 100/1 a count of x3. The script never
            // logs in, so the customer is 0. Only the text up to "zuletzt " is matched because the
            // time after it varies.
            var sent = device.Calls("POST api/appv2/dobeaconstransmit Kunde=0 -> ok: 2 Beacon(s) erfasst, B9407F30-F5F8-466E-AFF9-25556B57FE6D 100/1 x3 zuletzt ");
            // On failure, shows the phone's output together with every line the server printed.
            Assert.True(sent == 1, output + string.Join("\n", CoreServerHost.Printed(device.Server)));
            Assert.Equal(1, device.Calls("POST api/appv2/dobeaconstransmit"));
        }

        /// Touches for the device; "!" moves the last sightings send 301 s back.
        sealed class Script : TextReader
        {
            readonly Queue<string> lines;
            readonly Action beforeShift;
            public Script(Queue<string> lines, Action beforeShift) { this.lines = lines; this.beforeShift = beforeShift; }
            /// <summary>
            /// Feeds the phone one line per call, and null once the queue is empty, which ends the
            /// input as TextReader does.
            /// </summary>
            public override string ReadLine()
            {
                if (lines.Count == 0) return null;
                var line = lines.Dequeue();
                if (line != "!") return line;
                beforeShift();
                // Looks the private field up by name, so renaming it makes GetField return null
                // and SetValue throw.
                var field = typeof(SolneVo.Service.BeaconServiceImpl).GetField("trackLastSend", BindingFlags.NonPublic | BindingFlags.Instance);
                field.SetValue(SolneVo.App.BeaconService, DateTime.Now.AddSeconds(-301));
                // Hands the phone a zero wait in place of the "!" marker.
                return "wait 0";
            }
        }
    }
}
