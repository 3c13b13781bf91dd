/*
 * Drives a logged-out device through its screens after a completed first start. The tests check
 * that later starts show the stored home page at once and that home, the side menu and the link
 * router open the expected pages. Links are given either by tapping on-screen text or with the
 * link command. Results are read from the printed screens and from how many calls the server
 * received.
 */
using System.IO;
using System.Threading.Tasks;
using Xunit;

namespace SolneVo.Tests
{
    /// Later start and resume, home page, side menu, link router and web pages, logged out.
    public class NavigationTests
    {
        [Fact]
        public async Task LaterStartShowsStoredHomeAtOnceAndRefreshesInTheBackground()
        {
            await using var device = await Device.Start();
            device.Run();
            // The call count after the first start is the baseline for the later start and resume.
            int before = device.Calls("POST api/appv2/check4updates");

            // Starts the app from home again and then resumes it.
            var output = device.Run("home", "resume");

            Assert.DoesNotContain("Bitte warten", output);
            // The stored home page is printed at once, with no waiting screen before it.
            Assert.StartsWith("===   ===\n  [image]  Login  [image]  Registrieren", output);
            // Both the start and the resume ask for updates in the background, so the count rises
            // by two.
            Assert.Equal(before + 2, device.Calls("POST api/appv2/check4updates"));
            Assert.Equal(1, device.Calls("POST api/appv2/getmenu"));   // the first start only
        }

        [Fact]
        public async Task HomeHeaderCarouselAndTilesOpenTheirLinks()
        {
            await using var device = await Device.Start();
            device.Run();
            // Opens the header links and a carousel tile, waits for the carousel to move on, and
            // then opens a home tile.
            var output = device.Run("tap Login", "back", "tap Registrieren", "back", "wait 4.5", "tap Sommerfest", "back", "tap Filialfinder");

            Assert.Contains("[ Einloggen ]", Device.After(output, "tap Login"));
            Assert.Contains("[web " + device.CoreUrl + "render/Auth/Register?ClientID=1&autologin=1&returnurl=", Device.After(output, "tap Registrieren"));
            Assert.Contains("&nomenu=1]", Device.After(output, "tap Registrieren"));
            // At first the carousel marks its first slide as filled.
            Assert.Contains("[■ 5px #FF000000]  [□ 5px #FF000000]  [□ 5px #FF000000]", Device.After(output, "back"));
            // After the wait, the second slide is marked.
            Assert.Contains("[□ 5px #FF000000]  [■ 5px #FF000000]  [□ 5px #FF000000]", Device.After(output, "wait 4.5"));
            Assert.Contains("[web " + device.CoreUrl + "render/news/sommerfest?nomenu=1]", Device.After(output, "tap Sommerfest"));
            // The shop finder opens as an offline page based on its unpacked folder in Documents.
            Assert.Contains("[offline page, base file://" + device.DataFolder + "/Documents/shopfinder.offline.data/", Device.After(output, "tap Filialfinder"));
            // Its stylesheet has been unpacked next to the page.
            Assert.True(File.Exists(Path.Combine(device.DataFolder, "Documents", "shopfinder.offline.data", "style.css")));
        }

        [Fact]
        public async Task SideMenuShowsTheLoggedOutEntriesStyledAndOpensThem()
        {
            await using var device = await Device.Start();
            device.Run();
            var output = device.Run("menu", "wait 2.5", "tap Über uns");

            // Reads only the text from the menu marker onward, taken after the wait.
            var menu = Device.After(output, "wait 2.5");
            menu = menu.Substring(menu.IndexOf("--- menu ---"));
            // Entries carry their configured image and border style.
            Assert.Contains("- [image]  Startseite  [■ 2px #FFFF0000]", menu);
            Assert.Contains("- Login ", menu);
            Assert.Contains("- _Autofinder_ ", menu);
            Assert.DoesNotContain("Meine Punkte", menu);
            Assert.DoesNotContain("Abmelden", menu);
            Assert.DoesNotContain("Beacon-Test", menu);
            // Logged out, the menu lacks the entries that need a login, and the scanner is shown
            // as inactive.
            Assert.Contains("Scanner inaktiv", menu);
            var page = Device.After(output, "tap Über uns");
            Assert.Contains("[web " + device.CoreUrl + "render/info/about?nomenu=1]", page);
            // Opening an entry closes the menu.
            Assert.DoesNotContain("--- menu ---", page);
        }

        [Fact]
        public async Task RouterFollowsEachKindOfLink()
        {
            await using var device = await Device.Start();
            device.Run();
            var u = device.CoreUrl;
            // The target of showurl is URL-encoded, so its own path survives inside the query.
            var showurl = "link " + u + "render/a?showurl=" + System.Net.WebUtility.UrlEncode(u + "render/second");
            var output = device.Run("menu", "tap Über uns",
                "link appheader.app", "back", "link wizard.app", "link points.app", "link voucher.app", "link appstream.app",
                "link beaconscanner.app", "back", "link carfinder.offline", "back",
                showurl,
                "link " + u + "render/b?showtext=Gut%20gemacht&showtitle=Hallo%20Welt&showstyle=2",
                "link " + u + "render/c?reloadheader=1",
                "link startpage.app", "tap Neu: QR-Codes");

            // appheader.app opens the side menu.
            Assert.Contains("--- menu ---", Device.After(output, "link appheader.app"));
            Assert.Contains("[web " + u + "render/customerinfo/appstart?clientid=1&nomenu=1]", Device.After(output, "link wizard.app"));
            Assert.Contains("[web " + u + "render/customerinfo/PointsOverview?ClientID=1&nomenu=1]", Device.After(output, "link points.app"));
            Assert.Contains("[web " + u + "shop/de/Shoppingcart/Cart?nomenu=1]", Device.After(output, "link voucher.app"));
            Assert.Contains("[web " + u + "render/customerinfo/AppStream?ClientID=1&nomenu=1]", Device.After(output, "link appstream.app"));
            // The beacon scanner screen starts with an empty title bar.
            Assert.StartsWith("===  ===", Device.After(output, "link beaconscanner.app"));
            Assert.Contains("[offline page, base file://", Device.After(output, "link carfinder.offline"));
            // showurl opens the inner URL as a page, with nomenu=1 added.
            Assert.Contains("[web " + u + "render/second?nomenu=1]", Device.After(output, showurl));
            // showtitle and showtext are decoded into a toast, and showstyle=2 shows it as an
            // error.
            Assert.Contains("[toast Error] Hallo Welt: Gut gemacht", output);
            Assert.Equal(2, device.Calls("POST api/appv2/getbeaconactions"));   // first start, then reloadheader
            // startpage.app returns to the logged-out home page.
            Assert.Contains("[image]  Login  [image]  Registrieren", Device.After(output, "link startpage.app"));
            // a conversion link is recorded, and only its redirect (here the QR scanner, logged out) shows
            Assert.Equal(1, device.Calls("GET render/customercrm/conversion?key=news-qr&redirect=qrscan.app"));
            Assert.Contains("[toast Error] Bitte einloggen!: ", Device.After(output, "tap Neu: QR-Codes"));
        }

        [Fact]
        public async Task WebPageRoutesAppLinksAndFollowsWebLinksItself()
        {
            await using var device = await Device.Start();
            device.Run();
            var u = device.CoreUrl;
            var conversion = "link " + u + "render/customercrm/conversion?key=web-conv&redirect=voucher.app";
            // Follows a conversion link, a web link, an offline page, a web link from that page,
            // and an app link from a web page.
            var output = device.Run("menu", "tap Über uns", conversion, "back", "link " + u + "render/info/next", "link carfinder.offline", "link " + u + "render/info/other", "link register.app");

            // a conversion link is only called in the background; the page stays where it was
            Assert.Contains("de/Shoppingcart/Cart", Device.After(output, conversion));   // voucher.app
            Assert.Contains("[web " + u + "render/info/about?nomenu=1]", Device.After(output, "back"));
            Assert.Equal(1, device.Calls("GET render/customercrm/conversion?key=web-conv"));

            // A web link inside a web page loads in the same page, without nomenu appended.
            Assert.Contains("[web " + u + "render/info/next]", Device.After(output, "link " + u + "render/info/next"));
            Assert.DoesNotContain("render/info/about", Device.After(output, "link " + u + "render/info/next"));
            var offline = Device.After(output, "link carfinder.offline");
            // carfinder.offline opens as an offline page.
            Assert.Contains("[offline page", offline);
            // links of an offline page open as a new web page; the offline page stays beneath it
            Assert.Contains("[web " + u + "render/info/other?nomenu=1]", Device.After(output, "link " + u + "render/info/other"));
            // an app link that expands into a web URL still opens a new page
            Assert.Contains("[web " + u + "render/Auth/Register?ClientID=1&autologin=1", Device.After(output, "link register.app"));
        }
    }
}
