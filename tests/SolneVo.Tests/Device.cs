using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Xunit;

namespace SolneVo.Tests
{
    /// The stand-in server on a free local port and a fresh data folder, and a way to run the
    /// stand-in device (stubs/AndroidDevice, as the README starts it) with a script of touches.
    public sealed class Device : IAsyncDisposable
    {
        public WebApplication Server { get; private set; }
        public string CoreUrl { get; set; }
        public string DataFolder { get; } = Path.Combine(Path.GetTempPath(), "solnevo-test-" + Guid.NewGuid().ToString("N"));

        public static async Task<Device> Start()
        {
            var d = new Device();
            d.Server = CoreServerHost.Create(new[] { "--urls", "http://127.0.0.1:0" });
            await d.Server.StartAsync();
            d.CoreUrl = d.Server.Urls.First() + "/";
            return d;
        }

        /// Runs the device once with these touches (one a line) and returns all that it printed.
        public string Run(params string[] touches)
        {
            var dll = Path.Combine(AppContext.BaseDirectory, "AndroidDevice.dll");
            var psi = new ProcessStartInfo("dotnet", new[] { dll })
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            psi.Environment["ANDROID_DATA"] = DataFolder;
            psi.Environment["SOLNEVO_CORE_URL"] = CoreUrl;
            using var p = Process.Start(psi);
            var stdout = p.StandardOutput.ReadToEndAsync();
            var stderr = p.StandardError.ReadToEndAsync();
            foreach (var t in touches) p.StandardInput.WriteLine(t);
            p.StandardInput.WriteLine("quit");
            Assert.True(p.WaitForExit(120000), "device did not stop");
            var output = stdout.Result + stderr.Result;
            Assert.True(p.ExitCode == 0, output);
            return output;
        }

        /// How many of the server's printed call lines so far start with this (e.g. "POST api/appv2/check4updates").
        public int Calls(string start) { var lines = CoreServerHost.Printed(Server); lock (lines) return lines.Count(l => l.StartsWith(start)); }

        /// The screen printed after the last touch.
        public static string LastScreen(string output) => output.Substring(output.LastIndexOf("=== "));

        /// What the device printed after the given touch (its first use), up to the next touch.
        public static string After(string output, string touch)
        {
            int start = output.IndexOf("> " + touch + "\n");
            Assert.True(start >= 0, "no touch " + touch);
            start += touch.Length + 3;
            int end = output.IndexOf("\n> ", start);
            return end < 0 ? output.Substring(start) : output.Substring(start, end + 1 - start);
        }

        public async ValueTask DisposeAsync()
        {
            await Server.StopAsync();
            try { Directory.Delete(DataFolder, true); } catch (IOException) { }
        }
    }
}
