// Stands in for the three web services the structure-resolver DLLs call (not reachable here):
// DiscoveryGate (SOAP, DGWeb's DG.cs), PubChem PUG (SOAP, PubChem.cs) and the NCI/CADD Chemical
// Identifier Resolver (HTTP GET, NCICADDWeb.cs). One loopback HTTP server answers all three from the
// structures it holds in a data file (an SD file: molfile + NAME/CAS/SMILES/INCHI/INCHIKEY/PUBCHEM_CID/
// DATASOURCE fields). Routes: /webservice/... (DG), /pug_soap/... (PUG), /chemical/structure/{id}/smiles/xml.
// Start: mono ResolverServers.exe [port [datafile]]  (port 8765, structures.sdf beside the program).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace ResolverServers
{
    public sealed class Server : IDisposable
    {
        class Rec { public string Molfile; public Dictionary<string, List<string>> F = new Dictionary<string, List<string>>(); public List<string> this[string k] => F.TryGetValue(k, out var v) ? v : new List<string>(); }
        class Job { public string Status = "eStatus_Success", Message = "", Input, Format; public Rec Rec; }

        static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/", Pug = "http://pubchem.ncbi.nlm.nih.gov/", Dg = "http://webservice.discoverygate.com/";
        readonly List<Rec> recs = new List<Rec>();
        readonly Dictionary<string, Job> jobs = new Dictionary<string, Job>();
        readonly HttpListener listener = new HttpListener();

        public Server(int port, string dataFile)
        {
            Rec r = new Rec(); string field = null; var mol = new StringBuilder();
            foreach (string line in File.ReadAllLines(dataFile))
            {
                if (line == "$$$$") { recs.Add(r); r = new Rec(); mol.Clear(); field = null; }
                else if (r.Molfile == null) { mol.Append(line).Append('\n'); if (line.StartsWith("M  END")) r.Molfile = mol.ToString(); }
                else if (line.StartsWith("> ")) { field = line.Substring(line.IndexOf('<') + 1).TrimEnd('>'); r.F[field] = new List<string>(); }
                else if (field != null && line.Length > 0) r.F[field].Add(line);
            }
            listener.Prefixes.Add("http://" + IPAddress.Loopback + ":" + port + "/");
            listener.Start();
            new Thread(() => { while (listener.IsListening) { try { Handle(listener.GetContext()); } catch { } } }) { IsBackground = true }.Start();
        }

        public void Dispose() { listener.Close(); }

        void Handle(HttpListenerContext c)
        {
            string path = c.Request.Url.AbsolutePath, body = new StreamReader(c.Request.InputStream).ReadToEnd();
            int status = 200; XElement reply;
            const string nci = "/chemical/structure/", nciEnd = "/smiles/xml";
            if (c.Request.HttpMethod == "GET" && path.StartsWith(nci) && path.EndsWith(nciEnd))
                reply = Cir(Uri.UnescapeDataString(c.Request.RawUrl.Split('?')[0]).Substring(nci.Length).Replace(nciEnd, ""));
            else if (c.Request.HttpMethod == "POST" && (path.StartsWith("/pug_soap/") || path.StartsWith("/webservice/")))
            {
                XElement op = XDocument.Parse(body).Root.Element(Soap + "Body").Elements().First();
                try { reply = Envelope(path.StartsWith("/pug_soap/") ? PugOp(op) : DgOp(op)); }
                catch (Exception e) { status = 500; reply = Envelope(new XElement(Soap + "Fault", new XElement("faultcode", "soap:Server"), new XElement("faultstring", e.Message))); }
            }
            else reply = null;
            if (reply == null) status = 404;
            byte[] bytes = Encoding.UTF8.GetBytes(reply == null ? "Not found" : reply.ToString(SaveOptions.DisableFormatting));
            c.Response.StatusCode = status;
            c.Response.ContentType = reply == null ? "text/plain" : "text/xml; charset=utf-8";
            c.Response.OutputStream.Write(bytes, 0, bytes.Length);
            c.Response.Close();
        }

        static XElement Envelope(XElement content) => new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", Soap), new XElement(Soap + "Body", content));

        static string InChIBody(string inchi) => inchi.Substring(inchi.IndexOf('/') + 1);   // InChI=1/... and InChI=1S/... compared by their layers
        Rec Find(Func<Rec, bool> match) => recs.FirstOrDefault(match);
        static bool Eq(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);

        // NCI/CADD: the identifier's kind is the resolver named in the reply (second attribute of <data>)
        XElement Cir(string id)
        {
            string resolver = null;
            // Identifiers are matched only against the records in the data file, by their exact
            // text (names ignoring case, InChIs by the layers after the first slash), whereas the
            // NCI/CADD resolver can compute a SMILES for a valid SMILES or InChI it has never
            // stored; here such an identifier gets a 404.
            Rec r = Find(x => x["NAME"].Any(n => Eq(n, id))); if (r != null) resolver = "name_by_cir";
            if (r == null && (r = Find(x => x["SMILES"].Contains(id))) != null) resolver = "smiles";
            if (r == null && id.StartsWith("InChI=") && (r = Find(x => x["INCHI"].Any(i => InChIBody(i) == InChIBody(id)))) != null) resolver = "ncicadd_stdinchi";
            if (r == null && (r = Find(x => x["INCHIKEY"].Contains(id))) != null) resolver = "ncicadd_stdinchikey";
            if (r == null && (r = Find(x => x["CAS"].Contains(id))) != null) resolver = "cas_number";
            if (r == null) return null;
            return new XElement("request", new XAttribute("string", id), new XAttribute("representation", "smiles"),
                new XElement("data", new XAttribute("id", 1), new XAttribute("resolver", resolver), new XAttribute("notation", id),
                    new XElement("item", new XAttribute("id", 1), r["SMILES"][0])));
        }

        // PubChem PUG: structures are put in under a key, standardized (looked up) under a new key, then fetched
        XElement PugOp(XElement op)
        {
            string Arg(string n) => (string)op.Elements().FirstOrDefault(e => e.Name.LocalName == n);
            XElement Reply(string n, object v) => new XElement(Pug + (op.Name.LocalName + "Response"), new XElement(Pug + n, v));
            Job Get(string key) { lock (jobs) return jobs.TryGetValue(key ?? "", out Job j) ? j : throw new Exception("Unknown key: " + key); }
            string Add(Job j) { lock (jobs) { string k = "pug" + (jobs.Count + 1); jobs[k] = j; return k; } }
            switch (op.Name.LocalName)
            {
                case "InputStructure":
                    var job = new Job { Input = Arg("structure"), Format = Arg("format") };
                    if (job.Format == "eFormat_InChI" ? !(job.Input ?? "").StartsWith("InChI=") : job.Format != "eFormat_SMILES")
                    { job.Status = "eStatus_InputError"; job.Message = "Unable to read the structure as " + job.Format; }
                    return Reply("StrKey", Add(job));
                case "GetOperationStatus": return Reply("status", Get(Arg("AnyKey")).Status);
                case "GetStatusMessage": return Reply("message", Get(Arg("AnyKey")).Message);
                case "Standardize":
                    Job input = Get(Arg("StrKey")), std = new Job { Status = input.Status, Message = input.Message };
                    if (input.Status == "eStatus_Success")
                    {
                        // Standardize only looks the input up in the data file, by exact SMILES
                        // text or by InChI layers, and marks any other structure
                        // eStatus_InputError, whereas PubChem standardizes any structure it can
                        // read, whether it is known or not.
                        std.Rec = input.Format == "eFormat_InChI" ? Find(x => x["INCHI"].Any(i => InChIBody(i) == InChIBody(input.Input))) : Find(x => x["SMILES"].Contains(input.Input));
                        if (std.Rec == null) { std.Status = "eStatus_InputError"; std.Message = "Structure not found: " + input.Input; }
                    }
                    return Reply("StrKey", Add(std));
                case "GetStandardizedCID":
                    Job s = Get(Arg("StrKey"));
                    return Reply("CID", s.Rec != null && s.Rec["PUBCHEM_CID"].Count > 0 ? s.Rec["PUBCHEM_CID"][0] : "-1");
                case "GetStandardizedStructure":
                    Rec rec = Get(Arg("StrKey")).Rec ?? throw new Exception("No standardized structure");
                    string fmt = Arg("format");
                    return Reply("structure", fmt == "eFormat_SMILES" ? rec["SMILES"][0] : fmt == "eFormat_InChI" ? rec["INCHI"][0] : throw new Exception("Format not supported: " + fmt));
                default: throw new Exception("Operation not supported: " + op.Name.LocalName);
            }
        }

        // DiscoveryGate: names (also with an l-/d- prefix dropped) and CAS numbers, or source ids (MFCD/BRN fields)
        XElement DgOp(XElement op)
        {
            XElement req = op.Element("arg0");
            var flags = req?.Elements("moleculeFlags").Select(f => f.Value).ToList() ?? new List<string>();
            int count = (int?)req?.Element("page")?.Element("count") ?? int.MaxValue;
            XElement Reply(params object[] content) => new XElement(Dg + (op.Name.LocalName + "Response"), new XElement("return", content));
            List<Rec> hits;
            switch (op.Name.LocalName)
            {
                case "getServiceInformation":
                    return Reply(new[] { "IDENTIFICATION", "SOURCE_SUMMARY", "SOURCE_STRUCTURE" }.Select(f => new XElement("moleculeFlags", f)));
                case "getMoleculesByNames":
                    var names = op.Elements("arg1").Select(e => e.Value).ToList();
                    hits = recs.Where(r => names.Any(n => r["CAS"].Contains(n) || r["NAME"].Any(v => Eq(v, n) || ((v.StartsWith("l-", StringComparison.OrdinalIgnoreCase) || v.StartsWith("d-", StringComparison.OrdinalIgnoreCase)) && Eq(v.Substring(2), n))))).ToList();
                    break;
                case "getMoleculesBySourceId":
                    var ids = op.Elements("arg1").Select(e => (string)e.Element("datasource") == "XFRAE" ? "BRN" : "MFCD").ToList();
                    var compounds = op.Elements("arg1").Select(e => (string)e.Element("compoundId")).ToList();
                    hits = recs.Where(r => compounds.Select((cid, i) => r[ids[i]].Any(v => Eq(v, cid))).Any(b => b)).ToList();
                    break;
                default: throw new Exception("Operation not supported: " + op.Name.LocalName);
            }
            return Reply(new XElement("containedCount", hits.Count), hits.Take(count).Select(r =>
            {
                string ds = r["DATASOURCE"].FirstOrDefault() ?? "ACD";
                var rec = new XElement("records");
                if (flags.Contains("IDENTIFICATION"))
                    rec.Add(new XElement("names", new XElement("datasource", ds), new XElement("type", "NAME"), r["NAME"].Select(n => new XElement("values", n))),
                            new XElement("names", new XElement("datasource", ds), new XElement("type", "CASNUMBER"), r["CAS"].Select(n => new XElement("values", n))));
                if (flags.Contains("SOURCE_SUMMARY"))
                    rec.Add(new XElement("sourceSummary", new XElement("datasource", ds), flags.Contains("SOURCE_STRUCTURE") ? new XElement("structure", r.Molfile) : null));
                if (flags.Contains("SOURCE_STRUCTURE")) rec.Add(new XElement("structure", r.Molfile));
                return rec;
            }));
        }

        static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8765;
            string data = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "structures.sdf");
            new Server(port, data);
            Console.WriteLine("Resolver servers on port " + port + " (DG: /webservice/1.1/DGWS, PubChem: /pug_soap/pug_soap.cgi, NCI/CADD: /chemical/structure/)");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
