using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using CALSARIX.Draw.Editor;
using CALSARIX.Draw.Modules.Editor;
using CALSARIX.Draw.Modules.Editor.Actions;
using CALSARIX.Draw.Modules.Editor.Tools;
using Xunit;

namespace CALSARIX.Draw.Tests
{
    /// <summary>The editor built from its shipped configuration (DrawApp, XMLControls, EditorModule).</summary>
    public class ConfigTests
    {
        static readonly Assembly Core = typeof(DrawApp).Assembly;

        [Fact]
        public void EveryActionAndToolTheConfigNamesIsCreatedAndReachable()
        {
            List<string> missing = null;
            EditorTests.InShownDrawApp(app => missing = Check(app));
            Assert.Empty(missing);
        }

        static List<string> Check(DrawApp app)
        {
            var missing = new List<string>();
            var doc = new XmlDocument();
            using (var s = Core.GetManifestResourceStream("CALSARIX.Draw.Editor.SeltezoDraw-net.xml"))
                doc.Load(s);
            {
                EditorModule ed = app.EditorModule;
                Assert.NotNull(ed);
                Assert.NotNull(app.Icon);

                // actions placed in a menu hang on a menu item whose Tag is the action
                var inMenus = new HashSet<Type>();
                foreach (ToolStripItem i in app.MainMenuStrip.Items) Collect(i, inMenus);

                foreach (XmlElement e in doc.SelectNodes("//action[@class] | //tool[@class] | //templatedirectory[@class]"))
                {
                    string name = e.GetAttribute("class");
                    Type type = Core.GetType(name);
                    if (type == null) { missing.Add(name + ": no such class"); continue; }
                    if (e.Name == "action")
                    {
                        if (ed.GetAction(type) == null) { if (!DisabledWithoutLicence(type, ed)) missing.Add(name + ": action not created"); }
                        else if (e.ParentNode.Name == "menustripitem" && !inMenus.Contains(type)) missing.Add(name + ": no menu item");
                    }
                    else if (ed.GetTool(type) == null && !DisabledWithoutLicence(type, ed))
                        missing.Add(name + ": tool not created");
                }
                // the template toolbar manager's handler is made from its class attribute
                Assert.IsType<ConfigTemplateTool>(ed.TemplGroupSelector.Handler);
                // the default tool named by the config is in place
                Assert.NotNull(ed.GenericTool);
            }
            return missing;
        }

        static void Collect(ToolStripItem item, HashSet<Type> types)
        {
            if (item.Tag is GenericEditorAction) types.Add(item.Tag.GetType());
            if (item is ToolStripMenuItem mi)
                foreach (ToolStripItem c in mi.DropDownItems) Collect(c, types);
        }

        // Graphics and text tools refuse to be made (DisabledToolException) when the licence does
        // not enable sketching; XMLControls then leaves them out on purpose. Actions that run a
        // Cheshire script when made fail while the Cheshire engine's licence refuses.
        static bool DisabledWithoutLicence(Type type, GenericEditorModule ed)
        {
            try { Activator.CreateInstance(type, ed, null); return false; }
            catch (TargetInvocationException e) { return e.InnerException is DisabledToolException || e.InnerException.StackTrace.Contains("CheshireAccess"); }
        }
    }
}
