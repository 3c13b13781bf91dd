using System.IO;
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
            var output = device.Run("back");

            Assert.Contains("Bitte warten", output);
            Assert.Contains("[web " + device.CoreUrl + "render/customerinfo/appstart?clientid=1&nomenu=1]", output);
            foreach (var area in new[] { "check4updates", "menu", "news", "statictextandstyles", "home", "beacons", "beaconactions", "carfinder.offline", "shopfinder.offline" })
                Assert.True(File.Exists(Path.Combine(device.DataFolder, "Documents", area)), area);
            var home = Device.LastScreen(output);
            Assert.Contains("Login", home);
            Assert.Contains("Registrieren", home);
        }
    }
}
