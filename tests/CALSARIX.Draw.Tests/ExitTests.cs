using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using Xunit;

namespace CALSARIX.Draw.Tests
{
    // File > Exit of the program started as an embedded server (DrawStandalone.exe -Embedding), driven with xdotool on an X
    // server of its own, with its own profile and user name (its single-instance key), so it and this process stay apart.
    public class ExitTests
    {
        static Process Start(string file, string args, string display, bool read = false)
        {
            var start = new ProcessStartInfo(file, args) { UseShellExecute = false, RedirectStandardOutput = read, RedirectStandardError = read };
            start.EnvironmentVariables["DISPLAY"] = display;
            start.EnvironmentVariables["HOME"] = Directory.CreateDirectory(Path.Combine(Environment.GetEnvironmentVariable("HOME"), "exittests")).FullName;
            start.EnvironmentVariables["USER"] = "exittests";
            return Process.Start(start);
        }

        static string Xdotool(string display, string args)
        {
            using (Process x = Start("xdotool", args, display, true))
            {
                string o = x.StandardOutput.ReadToEnd();
                x.WaitForExit();
                return o.Trim();
            }
        }

        // The first visible window whose name matches, polled for up to 30 s.
        static string Window(string display, string name)
        {
            string w = "";
            for (int i = 0; i < 60 && w == ""; i++) { Thread.Sleep(500); w = Xdotool(display, "search --onlyvisible --name \"" + name + "\""); }
            return w.Split('\n')[0];
        }

        // With a file open, File > Save As (its dialog cancelled) and File > Exit close the editor and leave the server
        // idle in its message loop: SIGQUIT dumps the threads, showing RunLoop. A blocked finalizer gives no dump.
        [Fact]
        public void ExitAfterSaveAsLeavesTheServerInItsMessageLoop()
        {
            string mol = Path.GetTempFileName() + ".mol";
            File.WriteAllText(mol, EditorTests.Ethane);
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DrawStandalone.exe");
            var output = new StringBuilder();
            using (Process x = Start("Xvfb", "-displayfd 1 -screen 0 1280x1024x24", null, true))
            {
                string d = ":" + x.StandardOutput.ReadLine();
                using (Process p = Start("mono", "\"" + exe + "\" -Embedding \"" + mol + "\"", d, true))
                {
                    DataReceivedEventHandler read = (s, e) => { lock (output) output.AppendLine(e.Data); };
                    p.OutputDataReceived += read;
                    p.ErrorDataReceived += read;
                    p.BeginOutputReadLine();
                    p.BeginErrorReadLine();
                    try
                    {
                        string w = Window(d, "CALSARIX Draw  @");
                        Thread.Sleep(2000);
                        Xdotool(d, "mousemove --window " + w + " 29 14 click 1 sleep 1 mousemove --window " + w + " 84 155 click 1"); // File > Save As...
                        Xdotool(d, "windowfocus " + Window(d, "^Save As$") + " sleep 0.5 key Escape");
                        Thread.Sleep(1000);
                        Xdotool(d, "mousemove --window " + w + " 29 14 click 1 sleep 1 mousemove --window " + w + " 62 395 click 1"); // File > Exit
                        Thread.Sleep(5000);
                        Assert.Equal("", Xdotool(d, "search --onlyvisible --name CALSARIX"));
                        Process.Start("kill", "-QUIT " + p.Id).WaitForExit();
                        for (int i = 0; i < 20 && !output.ToString().Contains("Application.RunLoop"); i++) Thread.Sleep(500);
                    }
                    finally
                    {
                        p.Kill();
                        x.Kill();
                        File.Delete(mol);
                    }
                }
            }
            Assert.Contains("Application.RunLoop", output.ToString());
        }
    }
}
