using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Seltezo.Draw.StructureResolver.NameService.DGWeb;
using Seltezo.Draw.StructureResolver.NameService.NCICADDWeb;
using Seltezo.Draw.StructureResolver.NameService.PubChemWeb;
using Xunit;

namespace CALSARIX.Draw.Tests
{
    // The three structure-resolver services against the loopback servers in stubs/ResolverServers,
    // their URL settings pointed at it. Each: a lookup gives a molfile; the poll answers while the
    // server is up and reports "No Service" once it is down.
    public class ResolverTests
    {
        const string AspirinInChI = "InChI=1S/C9H8O4/c1-6(10)13-8-5-3-2-4-7(8)9(11)12/h2-5H,1H3,(H,11,12)";

        // the loopback server runs as its own process, as the README starts it
        internal sealed class ServerProcess : IDisposable
        {
            public System.Diagnostics.Process P;
            public void Dispose() { P.Kill(); P.WaitForExit(); P.Dispose(); }
        }

        // one port for every server of the test process: the PubChem service keeps the client (and URL) it made first
        static int port;

        internal static ServerProcess StartServer(out string root)
        {
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            root = "http://" + IPAddress.Loopback + ":" + port;
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            var server = new ServerProcess { P = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("mono",
                "\"" + Path.Combine(dir, "ResolverServers.exe") + "\" " + port + " \"" + Path.Combine(dir, "structures.sdf") + "\"") { UseShellExecute = false }) };
            for (int i = 0; i < 100; i++)
            {
                try { using (var c = new TcpClient()) { c.Connect(IPAddress.Loopback, port); return server; } }
                catch (SocketException) { System.Threading.Thread.Sleep(100); }
            }
            return server;
        }

        [Fact]
        public void DiscoveryGateByName()
        {
            var server = StartServer(out string root);
            Seltezo.Draw.StructureResolver.NameService.DGWeb.Properties.Settings.Default["DGWeb_com_discoverygate_www_DiscoveryGate"] = root + "/webservice/1.1/DGWS";
            Seltezo.Draw.StructureResolver.NameService.DGWeb.Properties.Settings.Default["ConnectionTestFQDN"] = "localhost";
            var dg = new DG();
            Assert.Equal("Good Service", dg.PollService("")[0]);
            string[] r = dg.NameLookup("aspirin", "chemicalname", "");
            Assert.Contains("M  END", r[0]);
            Assert.Equal(new[] { "DG:  ACD", "Name" }, new[] { r[1], r[2] });
            server.Dispose();
            Assert.Equal("No Service", dg.PollService("")[0]);
        }

        [Fact]
        public void PubChemByInChI()
        {
            var server = StartServer(out string root);
            Seltezo.Draw.StructureResolver.NameService.PubChemWeb.Properties.Settings.Default["PubChem_gov_nih_nlm_ncbi_pubchem_PUG"] = root + "/pug_soap/pug_soap.cgi";
            var pubchem = new PubChem();
            Assert.Equal("Good Service", pubchem.PollService("")[0]);
            string[] r = pubchem.NameLookup(AspirinInChI, "inchistring", "");
            Assert.Contains("M  END", r[0]);
            Assert.Equal(new[] { "PubChem", "InChI" }, new[] { r[1], r[2] });
            server.Dispose();
            Assert.Equal("No Service", pubchem.PollService("")[0]);
        }

        [Fact]
        public void NCICADDByName()
        {
            var server = StartServer(out string root);
            Seltezo.Draw.StructureResolver.NameService.NCICADDWeb.Properties.Settings.Default["NCICADDWebUrl"] = root + "/chemical/structure/";
            var nci = new NCICADDWeb();
            Assert.Equal("Good Service", nci.PollService("")[0]);
            string[] r = nci.NameLookup("aspirin", "chemicalname", "");
            Assert.Contains("M  END", r[0]);
            Assert.Equal(new[] { "NCI/CADD", "name_by_cir" }, new[] { r[1], r[2] });
            server.Dispose();
            Assert.Equal("No Service", nci.PollService("")[0]);
        }
    }
}
