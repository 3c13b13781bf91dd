/*
 * Unit tests for the helper functions. They cover splitting URLs with BeUtils.ParseUrl, deciding
 * from a DatCustomer whether someone is logged in or an admin, and reading hex colours.
 */
using System.Collections.Generic;
using Obvatra.WebApiIntefacesApp.V2.Dat;
using SolneVo.Helpers;
using Xamarin.Forms;
using Xunit;

namespace SolneVo.Tests
{
    public class HelpersTests
    {
        [Fact]
        public void ParseUrlSplitsTheQueryIntoRawValues()
        {
            string path;
            Dictionary<string, string> query;
            // The query is cut off, and the same base URL is returned and written to path.
            string result = BeUtils.ParseUrl("http://host/render/page?showtext=Hallo%20Welt&reloadall&nomenu=1", out path, out query);

            Assert.Equal("http://host/render/page", result);
            Assert.Equal(result, path);
            Assert.Equal(3, query.Count);
            // Values stay percent-encoded as in the URL; a key without '=' maps to an empty
            // string.
            Assert.Equal("Hallo%20Welt", query["showtext"]);
            Assert.Equal("", query["reloadall"]);
            Assert.Equal("1", query["nomenu"]);
        }

        [Fact]
        public void ParseUrlKeepsAppLinksAndOfflineKeys()
        {
            string path;
            Dictionary<string, string> query;
            // A URL without a query comes back whole, with an empty dictionary.
            Assert.Equal("login.app", BeUtils.ParseUrl("login.app", out path, out query));
            Assert.Empty(query);

            // The offline page is stored under the URL without its query.
            Assert.Equal("carfinder.offline", BeUtils.ParseUrl("carfinder.offline?showtitle=Auto", out path, out query));
            Assert.Equal("Auto", query["showtitle"]);
        }

        [Fact]
        public void LoginNeedsACustomerIdAboveZeroAndAdminDevMode1()
        {
            // A null customer, a default one, and one with CustomerID 0 all count as nobody,
            // whatever token and DevMode they hold.
            foreach (var nobody in new[] { null, new DatCustomer(), new DatCustomer { CustomerID = 0, Token = "t", DevMode = 1 } })
            {
                Assert.False(FeUtils.IsLoggedIn(nobody));
                Assert.False(FeUtils.IsAdmin(nobody));
                // The extension methods accept null and return 0 and null then.
                Assert.Equal(0, nobody.GetLoggedInCustomerID());
                Assert.Null(nobody.GetLoggedInToken());
            }

            var customer = new DatCustomer { CustomerID = 7, Token = "t" };
            Assert.True(FeUtils.IsLoggedIn(customer));
            Assert.False(FeUtils.IsAdmin(customer));
            Assert.Equal(7, customer.GetLoggedInCustomerID());
            Assert.Equal("t", customer.GetLoggedInToken());

            // DevMode 1 makes a customer an admin only once the customer is logged in.
            customer.DevMode = 1;
            Assert.True(FeUtils.IsAdmin(customer));
        }

        [Fact]
        public void ColoursAreReadFromHexElseDefault()
        {
            // The six-digit form is read as #RRGGBB.
            Assert.Equal(Color.FromRgb(255, 0, 0), "#ff0000".ToColor());
            // The eight-digit form is read as #AARRGGBB: alpha 0x80 = 128, red 0, green 0, blue
            // 255.
            Assert.Equal(Color.FromRgba(0, 0, 255, 128), "#800000ff".Str2Color());
            // Null, empty, a plain word and non-hex digits all give Color.Default, both through
            // the extension and through FeUtils.Str2Color.
            foreach (var unreadable in new[] { null, "", "rot", "#zz0000" })
            {
                Assert.Equal(Color.Default, unreadable.ToColor());
                Assert.Equal(Color.Default, FeUtils.Str2Color(unreadable));
            }
        }
    }
}
