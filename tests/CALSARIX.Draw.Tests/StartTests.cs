using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using CALSARIX.Draw.Utils;
using Xunit;

namespace CALSARIX.Draw.Tests
{
    /// <summary>The program's start: the licence (no licence, a made-up key), run as a user runs it.</summary>
    public class StartTests
    {
        // Runs "mono DrawStandalone.exe args" on the tests' display, answers each message box it shows with Return
        // (xdotool), and returns its exit status (Linux keeps the low 8 bits of Main's result).
        static int RunProgram(params string[] args)
        {
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DrawStandalone.exe");
            using (Process p = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" " + string.Join(" ", args)) { UseShellExecute = false }))
            {
                for (int i = 0; i < 120 && !p.WaitForExit(500); i++)
                    if (Xdotool("search --onlyvisible --name ^OK$").Length > 0) Xdotool("key Return");
                if (!p.HasExited) { p.Kill(); throw new TimeoutException("DrawStandalone did not end"); }
                return p.ExitCode;
            }
        }

        static string Xdotool(string args)
        {
            using (Process x = Process.Start(new ProcessStartInfo("xdotool", args) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true }))
            {
                string o = x.StandardOutput.ReadToEnd();
                x.WaitForExit();
                return o.Trim();
            }
        }

        [Fact]
        public void StandaloneStartWithoutLicenceIsRefused()
        {
            Assert.Equal(LicenseKey.License.Empty, LicenseKey.GetLicense());
            Assert.Equal(777 & 0xFF, RunProgram());
        }

        [Fact]
        public void SetLicenseRefusesMalformedKey()
        {
            Assert.False(LicenseKey.SetLicense("MADEUPKEY"));
            Assert.False(LicenseKey.SetLicense("AB"));
            Assert.Equal(LicenseKey.License.Empty, LicenseKey.GetLicense());
        }

        [Fact]
        public void RegisterWithMadeUpKeyRegistersNothing()
        {
            Assert.Equal(0, RunProgram("-register", "MADEUPKEY"));
            Assert.NotEqual("MADEUPKEY", DrawUtil.GetUserKey("License"));
            Assert.Equal(LicenseKey.License.Empty, LicenseKey.GetLicense());
        }
    }
}
