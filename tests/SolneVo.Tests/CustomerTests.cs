/*
 * Runs a simulated device through scripted commands as a logged-in or logged-out customer. Each
 * test starts a fresh device and lets the first start finish with an empty Run, and most then log
 * in with the Login script. Assertions read the text printed after a given command (Device.After),
 * the final screen (Device.LastScreen) and how often the server received a call (Calls). Pgm
 * writes the pictures that the camera command feeds to the QR scanner.
 */
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace SolneVo.Tests
{
    /// Login and logout, push/newsletter switches, QR scan, toolbar and app stream, and the server's action answers.
    public class CustomerTests
    {
        /// <summary>
        /// Types user anna and the password into the two login fields, submits, and waits before
        /// the next command.
        /// </summary>
        static readonly string[] Login = { "tap Login", "type 1 anna", "type 2 anna123", "tap Einloggen", "wait 1.5" };

        [Fact]
        public async Task LoginShowsTheServersFirstErrorOrLogsIn()
        {
            await using var device = await Device.Start();
            // A Run with no commands lets the first start complete, as every test here does before
            // its own script.
            device.Run();
            // Submits empty fields first and then a wrong password, opens the two help pages, and
            // only then logs in correctly.
            var output = device.Run("tap Login", "tap Einloggen", "type 1 anna", "type 2 falsch", "tap Einloggen",
                "tap Passwort vergessen", "back", "tap Bestätigungs-E-Mail", "back",
                "type 2 anna123", "tap Einloggen", "wait 1.5", "menu", "tap Über uns");

            // After matches the first submit, which had empty fields, so the app's own prompt is
            // shown.
            Assert.Contains("Bitte Benutzername und Passwort eingeben", Device.After(output, "tap Einloggen"));
            // Searches from the wrong-password entry onward, so the server's first error is what
            // must appear.
            Assert.Contains("Benutzername oder Passwort falsch", output.Substring(output.IndexOf("> type 2 falsch")));
            // Both help pages open as web pages with ClientID=1 and nomenu=1 appended.
            Assert.Contains("[web " + device.CoreUrl + "render/auth/lostpass?ClientID=1&nomenu=1]", Device.After(output, "tap Passwort vergessen"));
            Assert.Contains("[web " + device.CoreUrl + "render/auth/resendverification?ClientID=1&nomenu=1]", Device.After(output, "tap Bestätigungs-E-Mail"));
            Assert.Contains("[toast Success] Willkommen: Hallo Anna!", output);
            // After the wait, the header shows the customer's name and 120 points.
            Assert.Contains("[image]  Anna  [image]  120  Punkte", Device.After(output, "wait 1.5"));
            // The logged-in menu gains Abmelden and Beacon-Test and loses the Login entry.
            var menu = Device.After(output, "menu");
            Assert.Contains("- Abmelden", menu);
            Assert.Contains("- Beacon-Test", menu);
            Assert.DoesNotContain("- Login", menu);
            // The web page gets CustomerID 1 and a token of 32 hex digits as cookies.
            Assert.Matches(@"cookies: CustomerID=1; Token=[0-9a-f]{32}", Device.After(output, "tap Über uns"));
        }

        [Fact]
        public async Task LogoutClearsLoginCookieAndLocksAndNoWizardFollows()
        {
            await using var device = await Device.Start();
            device.Run();
            device.Run(Login);
            // Opens the app stream first, so the logout link is followed from a page that needs a
            // login.
            var output = device.Run("tap AppStream", "link " + device.CoreUrl + "render/Auth/DoLogout?reloadheader=1", "back");

            // After logout, no cookies remain and the toolbar falls back to 0 points.
            var logout = Device.After(output, "link " + device.CoreUrl + "render/Auth/DoLogout?reloadheader=1");
            Assert.DoesNotContain("cookies:", logout);
            Assert.Contains("[0 Punkte | Icon (iconpoints.png)]", logout);
            var home = Device.After(output, "back");
            // Home shows Login and Registrieren again, and the AppStream entry is gone.
            Assert.Contains("[image]  Login  [image]  Registrieren", home);
            Assert.DoesNotContain("AppStream", home);
            // Only the IsFirstAppstart flag stays in the settings file, so the login is forgotten
            // but the wizard is not.
            Assert.Equal("{\"IsFirstAppstart\":\"false\"}", File.ReadAllText(Path.Combine(device.DataFolder, "Documents", "Plugin.Settings.json")));
            // With the flag kept false, the next start opens no appstart wizard.
            Assert.DoesNotContain("appstart", device.Run());
        }

        [Fact]
        public async Task SwitchesLoadStoreAndShowTheServersAnswers()
        {
            await using var device = await Device.Start();
            device.Run();
            // Logged out, the switches page shows the login form instead.
            Assert.Contains("[ Einloggen ]", Device.After(device.Run("tap Push & Newsletter"), "tap Push & Newsletter"));
            device.Run(Login);

            // Toggles both switches, leaves the page, and opens it again to see the stored state.
            var output = device.Run("tap Push & Newsletter", "toggle 1", "toggle 2", "back", "back", "tap Push & Newsletter");

            // The first opening shows push on and newsletter off.
            Assert.Contains("[switch 1: on]", Device.After(output, "tap Push & Newsletter"));
            Assert.Contains("[switch 2: off]", Device.After(output, "tap Push & Newsletter"));
            Assert.Contains("[toast Success] Push-Nachrichten: Push-Nachrichten wurden ausgeschaltet.", Device.After(output, "toggle 1"));
            // Exactly one push update reached the server, carrying the value 0.
            Assert.Equal(1, device.Calls("POST api/appv2/dopushupdate Kunde=1 -> ok: Push-Nachrichten = 0"));
            // switching the newsletter on answers with a message and a page to open
            var on = Device.After(output, "toggle 2");
            Assert.Contains("[toast Success] Newsletter: Der Newsletter wurde eingeschaltet.", on);
            Assert.Contains("[web " + device.CoreUrl + "render/customerinfo/newsletter?nomenu=1]", on);
            // LastIndexOf picks the reopened page, which must show both switches flipped.
            var again = output.Substring(output.LastIndexOf("> tap Push & Newsletter"));
            Assert.Contains("[switch 1: off]", again);
            Assert.Contains("[switch 2: on]", again);

            // logged in elsewhere: the token the app holds is no longer valid
            using var http = new HttpClient();
            // A second login for the same user outside the app makes the server issue a new token,
            // which invalidates the app's one.
            await http.PostAsync(device.CoreUrl + "api/appv2/dologin", new StringContent("{\"Username\":\"anna\",\"Password\":\"anna123\"}", Encoding.UTF8, "application/json"));
            // The next page that needs the old token shows the session-expired message.
            Assert.Contains("Sitzung abgelaufen, bitte neu einloggen", Device.LastScreen(device.Run("tap Push & Newsletter")));
        }

        [Fact]
        public async Task QrScanSendsTheCodeAndFollowsTheAnswer()
        {
            await using var device = await Device.Start();
            device.Run();
            device.Run(Login);
            var dir = device.DataFolder;
            // Scans a fresh code, the same code again, an empty picture, a code of one space, and
            // then a bonus code.
            var output = device.Run("tap QR-Code scannen", "camera " + Pgm(dir, "SOLNEVO-WILLKOMMEN", "code.pgm"), "back",
                "tap QR-Code scannen", "camera " + Pgm(dir, "SOLNEVO-WILLKOMMEN", "used.pgm"),
                "tap QR-Code scannen", "camera " + Pgm(dir, "", "none.pgm"), "camera " + Pgm(dir, " ", "blank.pgm"),
                "tap QR-Code scannen", "camera " + Pgm(dir, "SOLNEVO-BONUS", "bonus.pgm"), "wait 1.5");

            // The camera command is matched with the full path that Pgm returned.
            var scan = Device.After(output, "camera " + Path.Combine(dir, "code.pgm"));
            Assert.Contains("[web " + device.CoreUrl + "render/info/willkommen?nomenu=1]", scan);
            // The welcome code raises the points from 120 to 170 and opens its page.
            Assert.Contains("[170 Punkte | Icon (iconpoints.png)]", scan);
            Assert.Contains("[alert] QR-Scanner: QR-Code wurde bereits verwendet [OK]", Device.After(output, "camera " + Path.Combine(dir, "used.pgm")));
            // Nothing is decoded in an empty picture, so the scanner stays open.
            Assert.Contains("QR-Code  Scanner", Device.After(output, "camera " + Path.Combine(dir, "none.pgm")));
            // A code whose text is a single blank counts as a failed scan.
            Assert.Contains("[alert] QR-Scanner: Scannen fehlgeschlagen [OK]", Device.After(output, "camera " + Path.Combine(dir, "blank.pgm")));
            // a code without redirect goes home, where the header counts up to the new points
            Assert.Contains("[image]  Anna  [image]  180  Punkte", Device.LastScreen(output));
            // Only the three readable, non-blank codes reached the server; the empty and blank
            // pictures sent nothing.
            Assert.Equal(3, device.Calls("POST api/app/sendqrcode"));
        }

        [Fact]
        public async Task ToolbarShowsPointsAndTheAppStreamIcon()
        {
            await using var device = await Device.Start();
            device.Run();
            // Logged out, the toolbar shows 0 without "Punkte", and its icon leads to the login
            // form.
            var loggedOut = device.Run("tap Autofinder", "tap Icon");
            Assert.Contains("[0 | Icon (iconpoints.png)]", Device.After(loggedOut, "tap Autofinder"));
            Assert.Contains("[ Einloggen ]", Device.After(loggedOut, "tap Icon"));

            // The Login steps are spelled out because Run takes its commands as one argument list.
            var output = device.Run(Login[0], Login[1], Login[2], Login[3], Login[4], "tap AppStream", "back", "tap Autofinder", "tap 120 Punkte");
            // After login, the toolbar shows the new-content AppStream icon.
            Assert.Contains("[AppStream (appstreamnew.png)]", Device.After(output, "wait 1.5"));
            Assert.Contains("[web " + device.CoreUrl + "render/customerinfo/AppStream?ClientID=1&nomenu=1]", Device.After(output, "tap AppStream"));
            // After the app stream has been visited, the icon turns to its normal image.
            Assert.Contains("[AppStream (appstreamnormal.png)]", Device.After(output, "back"));
            Assert.Contains("[120 Punkte | Icon (iconpoints.png)]", Device.After(output, "tap Autofinder"));
            // Tapping the points entry opens the points overview with ClientID=1.
            Assert.Contains("[web " + device.CoreUrl + "render/customerinfo/PointsOverview?ClientID=1&nomenu=1]", Device.After(output, "tap 120 Punkte"));
        }

        /// A picture of a QR code (or of nothing, for an empty text) as the camera would see it.
        static string Pgm(string dir, string text, string name)
        {
            // An empty text gives a blank 60x60 matrix with no set modules; any other text gives a
            // 120x120 QR code.
            var path = Path.Combine(dir, name);
            var matrix = text.Length == 0 ? new ZXing.Common.BitMatrix(60, 60)
                : new ZXing.QrCode.QRCodeWriter().encode(text, ZXing.BarcodeFormat.QR_CODE, 120, 120);
            using var f = File.Create(path);
            // Writes a binary PGM (P5): width, height and a maximum grey value of 255, each
            // followed by a newline.
            var header = Encoding.ASCII.GetBytes($"P5\n{matrix.Width} {matrix.Height}\n255\n");
            f.Write(header);
            for (int y = 0; y < matrix.Height; y++)
                for (int x = 0; x < matrix.Width; x++)
                    f.WriteByte(matrix[x, y] ? (byte)0 : (byte)255);
            return path;
        }
    }
}
