/*
 * Runs a line-based drawing script against an EditorModule. RunScript splits each line into a
 * lowercase command word and ';'-separated key=value parameters, then hands them to one private
 * handler per command. Handlers create shapes, atoms, bonds and fragments through the editor's
 * ApiObjectFactory, find earlier objects by the string tags that AddObject stores, transform or
 * export the structure, and write to a log file. The shared state is _factory, _structure and
 * logWriter: RunScript sets the first two before any handler runs, and logWriter stays open from a
 * logfile command until the next one or the end of the script. Point values go through
 * GetPointFromString, which treats them as angstroms and scales them to sketch units, and all
 * lines of one run share a single undo block.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Text;
using CALSARIX.Draw.Modules.Editor;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Renderer.Preferences;


namespace CALSARIX.Draw.Editor.Facade
{   
    public class FacadeScriptRunner
    {
        private readonly EditorModule _editor = null;
        /// <summary>
        /// Log target shared by LogFile and Log; null until a logfile command opens it, and closed
        /// and reset to null at the end of every RunScript.
        /// </summary>
        private System.IO.StreamWriter logWriter = null;
        /// <summary>
        /// _factory and _structure are fetched from the editor at the start of each RunScript;
        /// every handler that creates or looks up objects relies on them being set there first.
        /// </summary>
        private ApiObjectFactory _factory;
        private ApiStructure _structure;
        /// <summary>
        /// Stores only the editor; nothing is fetched from it until RunScript runs.
        /// </summary>
        internal FacadeScriptRunner(EditorModule m)
        {
            _editor = m;
        }

        /// <summary>
        /// Each line is handled on its own: any exception it raises is swallowed by the catch
        /// below, so a bad line is skipped and the following lines still run. Blank lines and
        /// unknown command words match no case and do nothing.
        /// </summary>
        public void RunScript(string[] lines)
        {
            // Opening the undo block before any handler runs groups every change made by the
            // script into one undoable step, which EndUndoBlock closes after the loop.
            _editor.BeginUndoBlock("running script");
            _factory = _editor.ApiObjectFactory;
            _structure = _editor.ApiStructure;

            for (int j = 0; j < lines.Length; ++j)
            {
                try
                {
                    string comm, param, para;
                    
                    para = lines[j].Trim();
                    if (para.StartsWith("//"))   continue; //comments

                    // Only the text before the first space is the command, and it is lowercased,
                    // so commands match in any letter case; parameter keys later on are matched
                    // case-sensitively by the handlers.
                    if (para.IndexOf(' ') > 0)
                    {
                        comm = para.Substring(0, para.IndexOf(' ')).Trim().ToLower();
                    }
                    else
                    {
                        comm = para.Trim().ToLower();
                    }
                    // With no space, IndexOf gives -1, so param becomes the whole line; for
                    // "clear", param is "clear", which commands without parameters ignore.
                    // Example: "translate tag=a; x=1" gives comm "translate" and parameters
                    // "tag=a" and " x=1", which each handler trims.
                    param = para.Substring(para.IndexOf(' ') + 1);
                    string[] parameters = param.Split(';');

                    // Every handler receives the split parameters; Log also gets the unsplit param
                    // string so its free text can keep semicolons.
                    switch (comm)
                    {
                        case "object":
                            AddObject(comm, parameters);
                            break;
                        case "export":
                            Export(parameters);
                            break;
                        case "image":
                            Image(parameters);
                            break;
                        case "delay":
                            Delay(parameters);
                            break;
                        case "load":
                            Load(parameters);
                            break;
                        case "clear":
                            Clear();
                            break;

                        case "logfile":
                            LogFile(parameters);
                            break;
                        case "log":
                            Log(parameters, param);
                            break;
                        case "loadprefs":
                            LoadPrefs(parameters);
                            break;
                        case "translate":
                            Translate(parameters);
                            break;
                        case "scale":
                            Scale(parameters);
                            break;
                        case "resize":
                            Resize(parameters);
                            break;
                        case "rotate":
                            Rotate(parameters);
                            break;
                        case "exit":
                            // Exit is queued through BeginInvoke rather than called inline; the
                            // loop still processes any lines after it.
                            _editor.BeginInvoke(new ExitDelegate(__exit));
                            break;
                    }
                }
                catch { }
            }
            // Closing flushes what Log wrote, so the file is complete when the script ends; a
            // later script must issue its own logfile command before logging.
            if (null != logWriter)
            {
                logWriter.Close();
                logWriter = null;
            }
            _editor.EndUndoBlock();
        }

        /// <summary>
        /// Moves the tagged object by x and y, given in angstroms and converted to sketch units. A
        /// missing x or y stays 0, and a missing or unknown tag does nothing. Unlike point values,
        /// x and y are parsed with the current culture.
        /// </summary>
        private void Translate(string[] parameters)
        {
            object realtag = null;
            float x = 0, y = 0;

            foreach (string p in parameters)
            {
                try
                {
                    string s = p.Trim();
                    // The tag is kept as a trimmed string, the same form AddObject stores in Tag.
                    if (s.StartsWith("tag=")) realtag = s.Substring("tag=".Length).Trim();
                    else if (s.StartsWith("x=")) x = float.Parse(s.Substring("x=".Length).Trim());
                    else if (s.StartsWith("y=")) y = float.Parse(s.Substring("y=".Length).Trim());
                }
                catch { }
            }

            if (realtag != null)
            {
                ApiObject theObj = _structure.FindObjectByTag(realtag);
                if (theObj != null)
                {
                    theObj.Translate(angstrom2decipoint(x),
                        angstrom2decipoint(y));
                }
            }
        }
        /// <summary>
        /// Scales the tagged object by "scale" as given (ApiObject.Scale's ratio; a fragment takes
        /// it as its bond length in sketch units). When "scale=" is absent, 360 is used.
        /// </summary>
        private void Scale(string[] parameters)
        {
            object realtag = null;
            double scale=360;

            foreach (string p in parameters)
            {
                try
                {
                    string s = p.Trim();
                    // The value is used as given, with no angstrom conversion; a missing or
                    // unparsable value keeps the default 360.
                    if (s.StartsWith("scale=")) scale = double.Parse(s.Substring("scale=".Length).Trim());
                    else if (s.StartsWith("tag=")) realtag = s.Substring("tag=".Length).Trim();
                }
                catch { }
            }

            if (realtag!= null)
            {
                ApiObject theObj = _structure.FindObjectByTag(realtag);
                if (theObj != null)
                {
                    theObj.Scale(scale);
                }
            }
        }
        /// <summary>
        /// Rotates the tagged object about center, which ReadPoint converts from angstroms and
        /// which is (0,0) when absent.
        /// </summary>
        private void Rotate(string[] parameters)
        {
            string type = string.Empty;
            object realtag = null;
            double theta=0;
            System.Drawing.PointF center = this.ReadPoint(parameters, "center");

            foreach (string p in parameters)
            {
                try
                {
                    string s = p.Trim();
                    if (s.StartsWith("type=")) type = s.Substring("type=".Length).Trim();
                    else if (s.StartsWith("tag=")) realtag = s.Substring("tag=".Length).Trim();
                    else if (s.StartsWith("theta=")) theta = double.Parse(s.Substring("theta=".Length).Trim()) * 180.0d / Math.PI;
                }
                catch { }
            }

            if (realtag != null)
            {
                ApiObject theObj = _structure.FindObjectByTag(realtag);
                if (theObj != null)
                {
                    theObj.Rotate(center, theta);
                }
            }
        }
        /// <summary>
        /// Resizes the tagged object about coord (converted from angstroms, (0,0) when absent) by
        /// ratiox and ratioy. The ratios are passed as given and default to 0 when missing.
        /// </summary>
        private void Resize(string[] parameters)
        {
            object realtag = null;
            double ratiox=0, ratioy=0;

            System.Drawing.PointF coord = this.ReadPoint(parameters, "coord");
            foreach (string p in parameters)
            {
                try
                {
                    string s = p.Trim();
                    if (s.StartsWith("tag=")) realtag = s.Substring("tag=".Length).Trim();
                    else if (s.StartsWith("ratiox=")) ratiox = double.Parse(s.Substring("ratiox=".Length).Trim());
                    else if (s.StartsWith("ratioy=")) ratioy = double.Parse(s.Substring("ratioy=".Length).Trim());
                }
                catch { }
            }

            if (realtag != null)
            {
                ApiObject theObj = _structure.FindObjectByTag(realtag);
                if (theObj != null)
                {
                    theObj.Resize(coord.X, coord.Y, ratiox, ratioy);
                }
            }
        }
        /// <summary>
        /// Writes one line to the open log file, chosen by the first type= parameter; an unknown or
        /// missing type writes an empty line. A logfile command must have opened logWriter earlier
        /// in the same script, otherwise the write throws and RunScript drops the line.
        /// </summary>
        private void Log(string[] parameters, string paramstring)
        {
            string type = string.Empty;
            string content;
            foreach (string p in parameters)
            {
                try
                {
                    string s = p.Trim();
                    // The break keeps the first type= found; later ones are ignored.
                    if (s.StartsWith("type=")) { type = s.Substring("type=".Length).Trim(); break; }
                }
                catch { }
            }

            content = string.Empty;

            switch (type)
            {
                case "canvasobjects":
                    {
                        content = _editor.DrawingPanel.CanvasObjectToString;
                        break;
                    }
                case "chemgraphicsobjects":
                    {
                        content = CALSARIX.Draw.Chemistry.IO.MoleculeIO.GenerateXML(_editor.Molecule);
                        break;
                    }
                case "molfile":
                    {
                        content = _editor.MolfileString;
                        break;
                    }
                case "timestamp":
                    {
                        // Local time, formatted in the current culture's default format.
                        content = System.DateTime.Now.ToString();
                        break;
                    }
                default:
                    {
                        // Free text is cut from the raw parameter string rather than the split
                        // parameters, so semicolons in it survive. The cut skips "type=text" plus
                        // one separator character: "log type=text:done; ok" logs "done; ok". This
                        // relies on param beginning exactly with type=text.
                        if(type.StartsWith("text"))
                         content =paramstring.Substring("type=text".Length+1);
                        break;
                    }
            }

            logWriter.WriteLine(content);
        }
        /// <summary>
        /// Switches logging to filename and closes any writer already open first. The
        /// StreamWriter(string) constructor creates the file or overwrites an existing one. If
        /// opening fails, logWriter is left null.
        /// </summary>
        private void LogFile(string[] parameters)
        {
            string filename = string.Empty;
            foreach (string p in parameters)
            {
                try
                {
                    string s = p.Trim();
                    if (s.StartsWith("filename=")) filename = s.Substring("filename=".Length).Trim();
                }
                catch { }
            }

            if (null != logWriter)
            {
                logWriter.Close();
                logWriter = null;
            }
            logWriter = new System.IO.StreamWriter(filename);
        }
        delegate void ExitDelegate();
        private void __exit()
        {
            // Empties the molecule, then calls CloseAllForms on the editor's Integrator taken as a
            // DrawApp.
            Clear();
            (_editor.Integrator as DrawApp).CloseAllForms();
        }
        /// <summary>
        /// Loads display preferences from an XML file and applies them to the editor. A missing
        /// file, or one that fails to deserialize, leaves prefs null and the current preferences
        /// untouched. The name goes through DrawUtil.MapDirectory first; Load, Image and Export use
        /// their paths as written.
        /// </summary>
        private void LoadPrefs(string[] parameters)
        {
            string filename = string.Empty;
            CALSARIX.Draw.Renderer.Preferences.DisplayPreferences prefs;

            foreach (string p in parameters)
            {
                string s = p.Trim();
                // This loop has no per-parameter catch, so an exception here skips the whole line.
                if (s.StartsWith("filename=")) {
                    filename = s.Substring("filename=".Length).Trim();
                    filename = CALSARIX.Draw.Utils.DrawUtil.MapDirectory(filename);
                }
            }

            prefs = null;

            if (System.IO.File.Exists(filename))
            {
                System.Xml.Serialization.XmlSerializer serializer = PreferenceConverter.GetXmlSerializer();
                using (System.IO.FileStream fileStream = new System.IO.FileStream(filename, System.IO.FileMode.Open,
                                        System.IO.FileAccess.Read, System.IO.FileShare.Read))
                {
                    try
                    {
                        lock (serializer)
                        {   // ensures that this method is reentrant
                            prefs = (DisplayPreferences)serializer.Deserialize(fileStream);

                            // Both path strings are replaced with the application's own paths, so
                            // whatever the file stored for them is not used.
                            prefs.PreferencesPathString = DrawUtil.DefaultPreferencesPathString;
                            prefs.ApplicationDataPathString = DrawUtil.ApplicationDataPathString;
                        }
                    }
                    catch (Exception ) { }

                }
            }

            if (null != prefs)
            {
                string path = filename;
                _editor.PreferencesFileName = path;

                CALSARIX.Draw.Modules.Editor.Actions.PreferencesAction.PromptAndSetForceFlag(_editor, prefs);
                prefs.CopyTo(_editor.Renderer.Preferences);

                _editor.Renderer.InitAtomColors(_editor.EditorModulePtable);
                _editor.RefreshAtomColors();
                CALSARIX.Draw.Modules.Editor.Actions.PreferencesAction pa =
                    _editor.GetAction(typeof(CALSARIX.Draw.Modules.Editor.Actions.PreferencesAction)) as
                    CALSARIX.Draw.Modules.Editor.Actions.PreferencesAction;
                // The preferences action may not be registered; the dialog title is cleared only
                // when GetAction finds it.
                if (null != pa) pa.ClearDialogTitle();
                _editor.Renderer.Preferences.CopyTo(_editor.recentLoadedPreferences);
                _editor.HandlePreferencesChange(null, null);

            }
        }
        /// <summary>
        /// Inserts the molfile text read from filename, placed at coord when one is given.
        /// ReadAllText throws on a missing file, and RunScript then skips the line.
        /// </summary>
        private void Load(string[] parameters)
        {
            string filename = string.Empty;
            PointF coord = this.ReadPoint(parameters, "coord");
            foreach (string p in parameters)
            {
                string s = p.Trim();
                if (s.StartsWith("filename=")) filename = s.Substring("filename=".Length).Trim();
            }

            string molstring = System.IO.File.ReadAllText(filename);

            // PointF.Empty is (0,0), so an explicit coord=0,0 is treated like no coord and uses
            // the overload without a position.
            if (PointF.Empty == coord)
            {
                _factory.InsertMolfile(molstring);
            }else
            _factory.InsertMolfile(molstring, coord.X, coord.Y);
        }

        /// <summary>
        /// Renders the editor to a w by h image (100 by 100 by default) and saves it to filename.
        /// There is no per-parameter catch here, so a non-integer w or h skips the whole line.
        /// </summary>
        private void Image(string[] parameters)
        {
            string filename = string.Empty;
            int w = 100, h = 100;
            foreach (string p in parameters)
            {
                string s = p.Trim();
                if (s.StartsWith("filename=")) filename = s.Substring("filename=".Length).Trim();
                else if (s.StartsWith("w=")) w = int.Parse(s.Substring("w=".Length));
                else if (s.StartsWith("h=")) h = int.Parse(s.Substring("h=".Length));
            }
            _editor.GetImage(w, h).Save(filename);

        }
        /// <summary>
        /// Blocks the thread running the script for ms milliseconds; without ms the default 0 only
        /// yields the rest of the time slice.
        /// </summary>
        private void Delay(string[] parameters)
        {
            int ms = 0;
            foreach (string p in parameters)
            {
                string s = p.Trim();
                if (s.StartsWith("ms=")) ms = int.Parse(s.Substring("ms=".Length));
            }
            System.Threading.Thread.Sleep(ms);
        }

        /// <summary>
        /// Removes every child of the editor's molecule. The static Bond.DisableMaySplitFragment
        /// flag is raised only when the molecule has bonds, and it is lowered again once the
        /// children are destroyed.
        /// </summary>
        private void Clear()
        {
            if(this._editor.Molecule.BondCount > 0)
                Bond.DisableMaySplitFragment = true ;
            _editor.Molecule.DestroyAllChildren();
            Bond.DisableMaySplitFragment = false; 
        }
        /// <summary>
        /// Writes the current structure to filename. A name ending in "skc" gets the binary skc
        /// format with the serialized molecule preferences embedded; any other name gets a molfile
        /// in DrawUtil.Encoding. The suffix test is case-sensitive and checks no dot, so "out.SKC"
        /// is written as a molfile.
        /// </summary>
        private void Export(string[] parameters)
        {
            string filename = string.Empty;
            foreach (string p in parameters)
            {
                string s = p.Trim();
                if (s.StartsWith("filename=")) filename = s.Substring("filename=".Length).Trim();
            }

            // The ApiStructure's underlying object is used as the Molecule; if it is not one, m is
            // null.
            Molecule m = _structure._chemgraphicobject as Molecule;
            if (filename.EndsWith("skc"))
            {
                string prefstr = null; 
                System.Xml.Serialization.XmlSerializer serializer = PreferenceConverter.GetXmlSerializer();
                // If serialization fails, prefstr stays null and the skc bytes are still generated
                // with it.
                try
                {
                    lock (serializer)
                    {
                        System.IO.MemoryStream memstream = new System.IO.MemoryStream();
                        serializer.Serialize(memstream, _editor.Renderer.prefs.molPrefs);

                        memstream.Position = 0;
                        prefstr = new System.IO.StreamReader(memstream).ReadToEnd();
                    }
                }
                catch { }
                byte[] buffer =
                CALSARIX.Draw.Chemistry.IO.SkcWriter.GenerateSkcByteArray(m, _editor.Renderer.prefs.molPrefs, prefstr);

                // A null buffer writes nothing and leaves any existing file as it was.
                if (null != buffer)
                {
                    System.IO.FileStream writeFile = new System.IO.FileStream(filename, System.IO.FileMode.Create);
                    System.IO.BinaryWriter bw = new System.IO.BinaryWriter(writeFile);
                    bw.Write(buffer);
                    bw.Close();
                    writeFile.Close();
                }

            }
            else
            {
                var molstring = CALSARIX.Draw.Chemistry.IO.MoleculeIO.GenerateMolfileString(m,
                    CALSARIX.Draw.Chemistry.IO.MolfileWriter.SYSTEM_EOL, _editor.Renderer.prefs.molPrefs);
                // FileMode.Create overwrites an existing file, and FileShare.None keeps other
                // openers out while it is written.
                using (System.IO.StreamWriter writer = new System.IO.StreamWriter(new System.IO.FileStream(filename, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.None), CALSARIX.Draw.Utils.DrawUtil.Encoding))
                {
                    writer.Write(molstring);
                }
            }
        }
        /// <summary>
        /// Creates one object of the kind named by type=. When tag= is given, it stores the trimmed
        /// tag string on the object so later lines can refer to it. An unknown or missing type
        /// creates nothing, but the structure is still refreshed.
        /// </summary>
        private void AddObject(string command, string[] parameters)
        {

            string type = string.Empty;
            object realtag = null;
            foreach (string p in parameters)
            {
                try
                {
                    string s = p.Trim();
                    if (s.StartsWith("type=")) type = s.Substring("type=".Length).Trim();
                    if (s.StartsWith("tag=")) realtag = s.Substring("tag=".Length).Trim();
                }
                catch { }
            }

            ApiObject apiobj = null;
            switch (type)
            {
                case "fragment":
                    apiobj = this.CreateFragment(parameters);
                    break;
                case "atom":
                    apiobj = this.CreateAtom(parameters);
                    break;
                case "bond":
                    apiobj = this.CreateBond(parameters);
                    break;
                case "line":
                    apiobj = this.CreateLine(parameters);
                    break;
                case "polyline":
                    apiobj = this.CreatePolyline(parameters);
                    break;
                case "arc":
                    apiobj = this.CreateArc(parameters);
                    break;
                case "circulararc":
                    apiobj = this.CreateCircularArc(parameters);
                    break;
                case "rect":
                    apiobj = this.CreateRectangle(parameters);
                    break;
                case "roundedrect":
                    apiobj = this.CreateRoundedRectangle(parameters);
                    break;
                case "polygon":
                    apiobj = this.CreatePolygon(parameters);
                    break;
                case "ellipse":
                    apiobj = this.CreateEllipse(parameters);
                    break;
                case "text":
                    apiobj = this.CreateText(parameters);
                    break;
            }
            // The tag is set after the creator returns, so a creator can only resolve tags of
            // objects made on earlier lines, never its own.
            if (null != apiobj && null != realtag) apiobj.Tag = realtag;
            _editor.RefreshStructure();
        }

        /// <summary>
        /// Bonds the two atoms named by the tags in a1= and a2=, which must come from earlier
        /// lines. If either tag is missing or names something other than an ApiAtom, no bond is
        /// made and null is returned. order is an integer cast straight to BondOrderEnum and
        /// defaults to SINGLE.
        /// </summary>
        private ApiBond CreateBond(string[] parameters)
        {
            ApiAtom a1 = null;
            ApiAtom a2 = null;
            ApiBond b = null;
            ApiBond.BondOrderEnum order = ApiBond.BondOrderEnum.SINGLE;

            foreach (string p in parameters)
            {
                try
                {
                    string s = p.Trim();
                    if (s.StartsWith("a1="))
                    {
                        string t = s.Substring("a1=".Length).Trim();
                        a1 = this._structure.FindObjectByTag(t) as ApiAtom;
                        continue;
                    }
                    if (s.StartsWith("a2="))
                    {
                        string t = s.Substring("a2=".Length).Trim();
                        a2 = this._structure.FindObjectByTag(t) as ApiAtom;
                        continue;
                    }

                    if (s.StartsWith("order="))
                    {
                        order = (ApiBond.BondOrderEnum)int.Parse(s.Substring("order=".Length));
                    }
                }
                catch { }
            }

            if (null != a1 && null != a2)
            {
                b = _factory.CreateNewBond(order, a1, a2);
            }

            // Properties that need an existing bond are read in a second pass, and each unparsable
            // value is skipped on its own.
            if (null != b)
            {
                object fragtag = null;
                foreach (string p in parameters)
                {
                    try
                    {
                        string s = p.Trim();
                        if (s.StartsWith("topology="))
                        {
                            ApiBond.TopologyEnum t = (ApiBond.TopologyEnum)int.Parse(s.Substring("topology=".Length));
                            b.Topology = t;
                            continue;
                        }
                        else if (s.StartsWith("reactingcenter="))
                        {
                            ApiBond.ReactingCenterStatusEnum t =
                                (ApiBond.ReactingCenterStatusEnum)int.Parse(s.Substring("reactingcenter=".Length));
                            b.ReactingCenterStatus = t; continue;
                        }
                        else if (s.StartsWith("fragment="))
                        {
                            // Unlike tag=, this value is not trimmed, so any space after the '='
                            // becomes part of the tag being looked up.
                            fragtag = s.Substring("fragment=".Length); continue;
                        }
                    }
                    catch { }
                }

                // The bond joins the fragment first, then the structure; an unknown fragment tag
                // leaves it only in the structure.
                if (null != fragtag)
                {
                    ApiFragment frag = this._structure.FindObjectByTag(fragtag) as ApiFragment;
                    if (null != frag) frag.AddChild(b);
                }
                this._structure.AddChild(b);
            }
            return b;
        }
        /// <summary>
        /// Creates an atom with symbol= at coord. The symbol is C when absent, and the first
        /// symbol= wins. coord is converted from angstroms and defaults to (0,0).
        /// </summary>
        private ApiAtom CreateAtom(string[] parameters)
        {
            ApiAtom a = null;

            string symbol = "C";
            foreach (string p in parameters)
            {
                try
                {
                    string s = p.Trim();
                    if (s.StartsWith("symbol="))
                    {
                        symbol = s.Substring("symbol=".Length).Trim();
                        break;
                    }
                }
                catch { }
            }

            a = _factory.CreateNewAtom(symbol);

            if (a != null)
            {
                PointF coord = this.ReadPoint(parameters, "coord");

                a.X = coord.X;
                a.Y = coord.Y;
                // Optional integer properties are applied one at a time; a bad value skips only
                // that property.
                object fragtag = null;
                foreach (string p in parameters)
                {
                    try
                    {
                        string s = p.Trim();
                        if (s.StartsWith("number="))
                        {
                            int t = int.Parse(s.Substring("number=".Length));
                            a.Number = t; continue;
                        }
                        else if (s.StartsWith("charge="))
                        {
                            int t = int.Parse(s.Substring("charge=".Length));
                            a.Charge = t; continue;
                        }
                        else if (s.StartsWith("aamap="))
                        {
                            int t = int.Parse(s.Substring("aamap=".Length));
                            a.AtomAtomMappingNumber = t; continue;
                        }
                        else if (s.StartsWith("valence="))
                        {
                            int t = int.Parse(s.Substring("valence=".Length));
                            a.Valence = t; continue;
                        }
                        else if (s.StartsWith("fragment="))
                        {
                            fragtag = s.Substring("fragment=".Length); continue;
                        }
                    }
                    catch { }
                }
                // As with bonds, the atom is added to a tagged fragment, if found, before being
                // added to the structure.
                if (null != fragtag)
                {
                    ApiFragment frag = this._structure.FindObjectByTag(fragtag) as ApiFragment;
                    if (null != frag) frag.AddChild(a);
                }
                _structure.AddChild(a);
            }

            return a;

        }
        /// <summary>
        /// Makes an empty fragment and adds it to the structure. Once AddObject has tagged it,
        /// atoms and bonds on later lines can join it through their fragment= value.
        /// </summary>
        private ApiFragment CreateFragment(string[] parameters)
        {
            ApiFragment frag = null;


            frag = _factory.CreateNewFragment();
            _structure.AddChild(frag);

            return frag;
        }
        /// <summary>
        /// Corners p1 and p2 come from ReadPoint, so a missing corner is (0,0). Each other
        /// parameter is tried first as a pen property, then as a fill property, and the first
        /// parser that recognizes the key consumes it.
        /// </summary>
        private ApiRectangle CreateRectangle(string[] parameters)
        {
            PointF p1 = ReadPoint(parameters, "p1");
            PointF p2 = ReadPoint(parameters, "p2");
            ApiRectangle r = _factory.CreateNewRectangle(p1, p2);

            foreach (string p in parameters)
            {
                try
                {
                    string s = p.Trim();
                    if (this.ParseGraphicsObjectProperties(s, r)) continue;
                    if (this.ParseGraphicsShapeProperties(s, r)) continue;
                }
                catch { }
            }

            _structure.AddChild(r);

            return r;
        }
        private ApiRoundedRectangle CreateRoundedRectangle(string[] parameters)
        {
            PointF p1 = ReadPoint(parameters, "p1");
            PointF p2 = ReadPoint(parameters, "p2");
            // corner is read like the other points, in angstroms scaled to sketch units.
            PointF corner = ReadPoint(parameters, "corner");

            ApiRoundedRectangle rr = _factory.CreateNewRoundedRectangle(p1, p2, corner);

            foreach (string p in parameters)
            {
                try
                {
                    string s = p.Trim();
                    if (this.ParseGraphicsObjectProperties(s, rr)) continue;
                    if (this.ParseGraphicsShapeProperties(s, rr)) continue;
                }
                catch { }
            }

            _structure.AddChild(rr);

            return rr;
        }
        private ApiPolygon CreatePolygon(string[] parameters)
        {
            // Vertices come from points= as x,y pairs separated by '|'; without points= the
            // factory receives null.
            PointF[] coords = this.ExtractPoints(parameters);
            ApiPolygon poly = _factory.CreateNewPolygon(coords);

            foreach (string p in parameters)
            {
                try
                {
                    string s = p.Trim();
                    if (this.ParseGraphicsObjectProperties(s, poly)) continue;
                    if (this.ParseGraphicsShapeProperties(s, poly)) continue;
                }
                catch { }
            }

            _structure.AddChild(poly);

            return poly;

        }
        private ApiEllipse CreateEllipse(string[] parameters)
        {
            // The two points are passed to the factory as read; pen and fill parameters are then
            // applied as for rectangles.
            PointF p1 = ReadPoint(parameters, "p1");
            PointF p2 = ReadPoint(parameters, "p2");
            ApiEllipse el = _factory.CreateNewEllipse(p1, p2);

            foreach (string p in parameters)
            {
                try
                {
                    string s = p.Trim();
                    if (this.ParseGraphicsObjectProperties(s, el)) continue;
                    if (this.ParseGraphicsShapeProperties(s, el)) continue;
                }
                catch { }
            }

            _structure.AddChild(el);
            return el;

        }
        private ApiText CreateText(string[] parameters)
        {
            PointF coord = ReadPoint(parameters, "coord");
            // The text is everything after "text=" in its parameter. It cannot contain ';', which
            // RunScript uses to split parameters, and it is empty when text= is absent.
            string text = ReadString(parameters, "text");
            ApiText o = _factory.CreateNewText(coord, text);
            _structure.AddChild(o);
            return o;
        }

        /// <summary>
        /// Points are parsed inline. A missing or unparsable point stays PointF.Empty, and when a
        /// key repeats, the last value wins. Pen and arrow properties are applied after the arc
        /// exists.
        /// </summary>
        private ApiArc CreateArc(string[] parameters)
        {
            PointF p1 = PointF.Empty;
            PointF p2 = PointF.Empty;
            PointF e1 = PointF.Empty;
            PointF e2 = PointF.Empty;

            foreach (string p in parameters)
            {
                try
                {
                    string s = p.Trim();
                    if (s.StartsWith("p1="))
                    {
                        p1 = GetPointFromString(s.Substring("p1=".Length));

                    }
                    else if (s.StartsWith("p2="))
                    {
                        p2 = GetPointFromString(s.Substring("p2=".Length));
                    }
                    else if (s.StartsWith("endpoint1="))
                    {
                        e1 = GetPointFromString(s.Substring("endpoint1=".Length));
                    }
                    else if (s.StartsWith("endpoint2="))
                    {
                        e2 = GetPointFromString(s.Substring("endpoint2=".Length));
                    }
                }
                catch { }
            }
            ApiArc arc = _factory.CreateNewArc(p1, p2, e1, e2);
            foreach (string p in parameters)
            {
                try
                {
                    string s = p.Trim();
                    if (this.ParseGraphicsObjectProperties(s, arc)) continue;
                    if (this.ParseGraphicsLineProperties(s, arc)) continue;
                }
                catch { }
            }
            
            _structure.AddChild(arc);
            return arc;
        }
        /// <summary>
        /// Reads the same points as CreateArc plus midpoint and center, all in angstroms, and
        /// passes all six to the factory.
        /// </summary>
        private ApiCircularArc CreateCircularArc(string[] parameters)
        {
            PointF p1 = PointF.Empty;
            PointF p2 = PointF.Empty;
            PointF e1 = PointF.Empty;
            PointF e2 = PointF.Empty;
            PointF mid = PointF.Empty;
            PointF center = PointF.Empty;

            foreach (string p in parameters)
            {
                try
                {
                    string s = p.Trim();
                    if (s.StartsWith("p1="))
                    {
                        p1 = GetPointFromString(s.Substring("p1=".Length));

                    }
                    else if (s.StartsWith("p2="))
                    {
                        p2 = GetPointFromString(s.Substring("p2=".Length));
                    }
                    else if (s.StartsWith("endpoint1="))
                    {
                        e1 = GetPointFromString(s.Substring("endpoint1=".Length));
                    }
                    else if (s.StartsWith("endpoint2="))
                    {
                        e2 = GetPointFromString(s.Substring("endpoint2=".Length));
                    }
                    else if (s.StartsWith("midpoint="))
                    {
                        mid = GetPointFromString(s.Substring("midpoint=".Length));
                    }
                    else if (s.StartsWith("center="))
                    {
                        center = GetPointFromString(s.Substring("center=".Length));
                    }
                }
                catch { }
            }

            ApiCircularArc arc = _factory.CreateNewCircularArc(p1, p2, e1, e2, mid, center);
            foreach (string p in parameters)
            {
                try
                {
                    string s = p.Trim();
                    if (this.ParseGraphicsObjectProperties(s, arc)) continue;
                    if (this.ParseGraphicsLineProperties(s, arc)) continue;
                }
                catch { }
            }
            _structure.AddChild(arc);
            return arc;
        }
        /// <summary>
        /// A polyline is built as a spline from points=. smoothed= accepts true or false in any
        /// letter case, and it is checked only when neither the pen parser nor the arrow parser
        /// claimed the key.
        /// </summary>
        private ApiSpline CreatePolyline(string[] parameters)
        {
            PointF[] points = this.ExtractPoints(parameters);
            ApiSpline spline = _factory.CreateNewSpline(points);
            foreach (string p in parameters)
            {
                try
                {
                    string s = p.Trim();
                    if (this.ParseGraphicsObjectProperties(s, spline)) continue;
                    if (this.ParseGraphicsLineProperties(s, spline)) continue;
                    if (s.StartsWith("smoothed="))
                    {
                        bool t = bool.Parse(s.Substring("smoothed=".Length));
                        spline.Smoothed = t;
                    }
                }
                catch { }
            }

            _structure.AddChild(spline);

            return spline;
        }
        /// <summary>
        /// A straight line from p1 to p2 with pen and arrow properties; missing ends are (0,0).
        /// </summary>
        private ApiLine CreateLine(string[] parameters)
        {
            PointF coord1 = ReadPoint(parameters, "p1");
            PointF coord2 = ReadPoint(parameters, "p2");
            ApiLine line = _factory.CreateNewLine(coord1, coord2);
            foreach (string p in parameters)
            {
                try
                {
                    string s = p.Trim();
                    if (this.ParseGraphicsObjectProperties(s, line)) continue;
                    if (this.ParseGraphicsLineProperties(s, line)) continue;
                }
                catch { }
            }

            _structure.AddChild(line);

            return line;
        }

        /// <summary>
        /// Linear search of the structure's fragments. Returns the first fragment whose Tag equals
        /// tag by Equals, or null when none matches.
        /// </summary>
        private ApiFragment FindFragmentByTag(object tag)
        {
            foreach (ApiFragment f in _structure.Fragments)
            {
                if (null != f.Tag && f.Tag.Equals(tag))
                    return f;
            }
            return null;
        }
        /// <summary>
        /// Multiplies by SkcWriter.SKETCH_UNITS_PER_ANGSTROM, so 2 angstroms become twice that
        /// constant. The float overload serves PointF coordinates.
        /// </summary>
        private double angstrom2decipoint(double a)
        {
            return a * CALSARIX.Draw.Chemistry.IO.SkcWriter.SKETCH_UNITS_PER_ANGSTROM;
        }
        private float angstrom2decipoint(float a)
        {
            return a * CALSARIX.Draw.Chemistry.IO.SkcWriter.SKETCH_UNITS_PER_ANGSTROM;
        }
        /// <summary>
        /// Parses "x,y" with the invariant culture, so '.' is always the decimal point, then scales
        /// both values to sketch units: "1.5,-2" becomes 1.5 and -2 times the constant. Parts after
        /// the second are ignored; fewer than two parts throw, and the caller's catch absorbs it.
        /// </summary>
        private PointF GetPointFromString(string s)
        {
            string[] crds = s.Split(new char[] { ',' });
            float x = float.Parse(crds[0], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture);
            float y = float.Parse(crds[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture);
            return new PointF(angstrom2decipoint(x), angstrom2decipoint(y));
        }
    
        /// <summary>
        /// Returns the point from the last pname= parameter that parses; when none parses, the
        /// result is PointF.Empty, that is (0,0).
        /// </summary>
        private PointF ReadPoint(string[] parameters, string pname)
        {
            PointF p = PointF.Empty;
            foreach (string tp in parameters)
            {
                try
                {
                    string s = tp.Trim();
                    if (s.StartsWith(pname + "=")) p =
                        GetPointFromString(s.Substring((pname + "=").Length));
                }
                catch { }
            }
            return p;
        }
        /// <summary>
        /// Returns the text after the last pname= parameter, trimmed only at its ends by the
        /// parameter's own Trim, or an empty string when the key is absent.
        /// </summary>
        private string ReadString(string[] parameters, string pname)
        {
            string p = string.Empty;
            foreach (string tp in parameters)
            {
                try
                {
                    string s = tp.Trim();
                    if (s.StartsWith(pname + "=")) p =
                        s.Substring((pname + "=").Length);
                }
                catch { }
            }
            return p;
        }
        /// <summary>
        /// Reads points= as '|'-separated x,y pairs: "0,0|1,0|1,1" gives three points. The array is
        /// created before parsing, so a bad pair stops the loop and leaves that entry and every
        /// later one at (0,0). A later points= replaces the whole array.
        /// </summary>
        private PointF[] ExtractPoints(string[] parameters)
        {
            PointF[] points = null;

            foreach (string p in parameters)
            {
                try
                {
                    string s = p.Trim();
                    if (s.StartsWith("points="))
                    {
                        string[] n = s.Substring("points=".Length).Split('|');

                        points = new PointF[n.Length];
                        for (int k = 0; k < n.Length; ++k)
                        {
                            points[k] = this.GetPointFromString(n[k]);
                        }
                    }
                }
                catch { }
            }

            return points;
        }
        /// <summary>
        /// Applies one fill property and returns true when s named one, so callers stop trying
        /// other parsers. Enum.Parse is case-sensitive and also accepts numeric strings, and an
        /// unknown name throws for the caller's catch. Color.FromName does not throw on an unknown
        /// name.
        /// </summary>
        private bool ParseGraphicsShapeProperties(string s, ApiGraphicsShape o)
        {
            if (s.StartsWith("fillcolor="))
            {
                Color t = Color.FromName(s.Substring("fillcolor=".Length));
                o.FillColor = t;
                return true;
            }
            else if (s.StartsWith("fillstyle="))
            {
                ApiGraphicsObject.FillStyles t = (ApiGraphicsObject.FillStyles)
                                                System.Enum.Parse(typeof(ApiGraphicsObject.FillStyles), s.Substring("fillstyle=".Length));
                o.FillStyle = t;
                return true;
            }
            else if (s.StartsWith("transparent="))
            {
                bool t = bool.Parse(s.Substring("transparent=".Length));
                o.Transparent = t;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Pen width is parsed as a byte, so anything outside 0 to 255 throws and is skipped.
        /// penstyle takes DashStyle names such as Dash or Solid.
        /// </summary>
        private bool ParseGraphicsObjectProperties(string s, ApiGraphicsObject o)
        {
            if (s.StartsWith("penwidth="))
            {
                byte t = byte.Parse(s.Substring("penwidth=".Length));
                o.PenWidth = t;
                return true;
            }
            else if (s.StartsWith("pencolor="))
            {
                Color t = Color.FromName(s.Substring("pencolor=".Length));
                o.PenColor = t;
                return true;
            }
            else if (s.StartsWith("penstyle="))
            {
                System.Drawing.Drawing2D.DashStyle t = (System.Drawing.Drawing2D.DashStyle)
                    System.Enum.Parse(typeof(System.Drawing.Drawing2D.DashStyle), s.Substring("penstyle=".Length));
                o.PenStyle = t;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Arrow direction and style take ArrowDirType and ArrowStyleType names. Head width and
        /// length are doubles parsed with the current culture and stored as given.
        /// </summary>
        private bool ParseGraphicsLineProperties(string s, ApiGenericLine l)
        {
            if (s.StartsWith("arrowdirection="))
            {
                ArrowDirType t =
                    (ArrowDirType)System.Enum.Parse(typeof(ArrowDirType), s.Substring("arrowdirection=".Length));
                l.ArrowDirection = t;
                return true;
            }
            else if (s.StartsWith("arrowstyle="))
            {
                ArrowStyleType t =
                    (ArrowStyleType)System.Enum.Parse(typeof(ArrowStyleType), s.Substring("arrowstyle=".Length));
                l.ArrowStyle = t;
                return true;
            }
            else if (s.StartsWith("arrowheadwidth="))
            {
                double t= double.Parse(s.Substring("arrowheadwidth=".Length));
                l.ArrowHeadWidth = t;
                return true;
            }
            else if (s.StartsWith("arrowheadlength="))
            {
                double t = double.Parse(s.Substring("arrowheadlength=".Length));
                l.ArrowHeadLength = t;
                return true;
            }
            return false;
        }
    }
}
