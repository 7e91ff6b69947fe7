using System;
using System.Configuration;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using CALSARIX.Draw.Editor;
using CALSARIX.Draw.Modules.Editor.Actions;
using Xunit;

namespace CALSARIX.Draw.Tests
{
    // Chemistry > Insert From > Name or ID (Resolver): the dialog opens, and a name the loopback server holds is
    // resolved through the services the build puts in lib/StructureResolverServices and inserted into the drawing.
    public class ResolverDialogTests
    {
        const BindingFlags Any = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance;

        sealed class EditorContext : SynchronizationContext
        {
            readonly Control editor;
            public EditorContext(Control editor) { this.editor = editor; }
            public override void Post(SendOrPostCallback d, object state) => editor.BeginInvoke(d, state);
        }

        [Fact]
        public void ResolverDialogInsertsTheStructureOfANameThroughTheServices()
        {
            int atoms = 0;
            using (ResolverTests.StartServer(out string root))
            {
                Seltezo.Draw.StructureResolver.NameService.DGWeb.Properties.Settings.Default["DGWeb_com_discoverygate_www_DiscoveryGate"] = root + "/webservice/1.1/DGWS";
                Seltezo.Draw.StructureResolver.NameService.DGWeb.Properties.Settings.Default["ConnectionTestFQDN"] = "localhost";
                Seltezo.Draw.StructureResolver.NameService.NCICADDWeb.Properties.Settings.Default["NCICADDWebUrl"] = root + "/chemical/structure/";
                Seltezo.Draw.StructureResolver.NameService.PubChemWeb.Properties.Settings.Default["PubChem_gov_nih_nlm_ncbi_pubchem_PUG"] = root + "/pug_soap/pug_soap.cgi";
                var editorSettings = (ApplicationSettingsBase)typeof(DrawApp).Assembly.GetType("CALSARIX.Draw.Editor.Properties.Settings").GetProperty("Default").GetValue(null);
                editorSettings["InternetConnectionTestURL"] = new Uri(root).Host;
                editorSettings["InternetConnectionTestPort"] = new Uri(root).Port;
                EditorTests.InShownDrawApp(app =>
                {
                    // Mono posts WinForms completions to the first UI thread of the process (an earlier test's, gone);
                    // the dialog's status polls (BackgroundWorker) report back to this one through the editor instead
                    WindowsFormsSynchronizationContext.AutoInstall = false;
                    SynchronizationContext.SetSynchronizationContext(new EditorContext(app));
                    try
                    {
                        var action = app.EditorModule.GetAction(typeof(StructureResolverAction));
                        action.ActionPerformed(null, EventArgs.Empty);
                        var dialog = (Form)action.GetType().GetField("resolver", Any).GetValue(action);
                        // the services' status is polled in the background; the dialog takes input once all have answered
                        bool ready = false;
                        for (int i = 0; i < 3000 && !(ready = (bool)dialog.GetType().GetProperty("ReadyForInput", Any).GetValue(dialog)); i++) { Application.DoEvents(); Thread.Sleep(20); }
                        // (resolving before that, or inserting an unresolved text, would show a message box)
                        if (ready) dialog.GetType().GetMethod("Resolve", Any).Invoke(dialog, new object[] { "aspirin" });
                        if ((bool)dialog.GetType().GetField("resolved", Any).GetValue(dialog))
                            dialog.GetType().GetMethod("Insertbutton_Click", Any).Invoke(dialog, new object[] { null, EventArgs.Empty });
                        atoms = app.EditorModule.Molecule.AtomCount;
                    }
                    finally { WindowsFormsSynchronizationContext.AutoInstall = true; }
                });
            }
            Assert.Equal(13, atoms);
        }

        // The resolver's custom dictionary browser: Next on the last entry and Previous on the first stay there.
        [Fact]
        public void DictionaryBrowserStaysOnItsOnlyEntryAtNextAndPrevious()
        {
            string position = null;
            var saved = CALSARIX.Draw.Chemistry.IO.LandaTiaIO.CustomDictionary;
            try
            {
                var dictionary = new CALSARIX.Draw.Chemistry.IO.LandaTiaCustomDictionary();
                dictionary.Elements.Add(new CALSARIX.Draw.Chemistry.IO.LandaTiaCustomDictionaryEntry("ethanol", "CCO", "User added", DateTime.Now));
                CALSARIX.Draw.Chemistry.IO.LandaTiaIO.CustomDictionary = dictionary;
                EditorTests.InShownDrawApp(app =>
                {
                    using (var browser = new CALSARIX.Draw.Modules.Editor.StructureResolverCustomDictionaryBrowser(app.EditorModule, null))
                    {
                        foreach (string button in new[] { "Nextbutton_Click", "Previousbutton_Click" })
                            browser.GetType().GetMethod(button, Any).Invoke(browser, new object[] { null, EventArgs.Empty });
                        position = ((Label)browser.GetType().GetField("Positionlabel", Any).GetValue(browser)).Text;
                    }
                });
            }
            finally { CALSARIX.Draw.Chemistry.IO.LandaTiaIO.CustomDictionary = saved; }
            Assert.Equal("1/1", position);
        }
    }
}
