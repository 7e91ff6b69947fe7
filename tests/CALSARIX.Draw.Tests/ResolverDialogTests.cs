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

        [Fact]
        public void ResolverDialogInsertsTheStructureOfANameThroughTheServices()
        {
            int atoms = 0;
            using (ResolverTests.StartServer(out string root))
            {
                Seltezo.Draw.StructureResolver.NameService.DGWeb.Properties.Settings.Default["DGWeb_com_discoverygate_www_DiscoveryGate"] = root + "/webservice/1.1/DGWS";
                Seltezo.Draw.StructureResolver.NameService.DGWeb.Properties.Settings.Default["ConnectionTestFQDN"] = "localhost";
                Seltezo.Draw.StructureResolver.NameService.NCICADDWeb.Properties.Settings.Default["NCICADDWebUrl"] = root + "/chemical/structure/";
                var editorSettings = (ApplicationSettingsBase)typeof(DrawApp).Assembly.GetType("CALSARIX.Draw.Editor.Properties.Settings").GetProperty("Default").GetValue(null);
                editorSettings["InternetConnectionTestURL"] = new Uri(root).Host;
                editorSettings["InternetConnectionTestPort"] = new Uri(root).Port;
                EditorTests.InShownDrawApp(app =>
                {
                    var action = app.EditorModule.GetAction(typeof(StructureResolverAction));
                    action.ActionPerformed(null, EventArgs.Empty);
                    var dialog = (Form)action.GetType().GetField("resolver", Any).GetValue(action);
                    // the services' status is polled in the background; the dialog takes input once all have answered
                    for (int i = 0; i < 500 && !(bool)dialog.GetType().GetProperty("ReadyForInput", Any).GetValue(dialog); i++) { Application.DoEvents(); Thread.Sleep(20); }
                    dialog.GetType().GetMethod("Resolve", Any).Invoke(dialog, new object[] { "aspirin" });
                    // Insert on an unresolved text would show "No match found"
                    if ((bool)dialog.GetType().GetField("resolved", Any).GetValue(dialog))
                        dialog.GetType().GetMethod("Insertbutton_Click", Any).Invoke(dialog, new object[] { null, EventArgs.Empty });
                    atoms = app.EditorModule.Molecule.AtomCount;
                });
            }
            Assert.Equal(13, atoms);
        }
    }
}
