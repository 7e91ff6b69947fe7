// Host example standing in for the Java host with the native JNI half of the bridge's mixed-mode DLL (CJNIRenderer), and
// for the native DDE server of CRenditor (none of them in the repo). It does their part for the bridge:
//   BridgeHost <in.mol> <out.png> [width height]
//       JNI path: starts the renderer host thread, creates a JNIRendererClass through CJNIRenderer,
//       sets the molfile, prints the structure as SMILES and writes it as a PNG.
//   BridgeHost -dde <in.mol>
//       DDE path: opens the editor on the molfile through CRenditor, waits until it is closed
//       (File > Done), prints whether the editor validated it, then the molfile it returns, and
//       destroys the editor.
using System;
using System.IO;
using System.Text;
using System.Threading;

static class BridgeHost
{
    static unsafe int Main(string[] args)
    {
        if (args.Length == 2 && args[0] == "-dde")
        {
            CDDETopic topic = new CDDETopic();
            using (CRenditor r = new CRenditor(&topic))
            {
                fixed (byte* mol = Encoding.ASCII.GetBytes(File.ReadAllText(args[1]) + "\0"))
                    r.FireEditor((sbyte*)mol);
                while (topic.Returned == 0)
                    Thread.Sleep(100);
                Console.WriteLine(topic.Returned == 1 ? "validated:" : "not validated:");
                Console.WriteLine(r.MolString);
                // as the DDE server ends its editor; it is destroyed on the host thread, and MolString
                // throws once it is gone, so no editor is left for a finalizer at exit
                r.DestroyEditor();
                try
                {
                    while (r.MolString != null)
                        Thread.Sleep(100);
                }
                catch (NullReferenceException)
                {
                }
            }
            // the editor's host thread keeps a message loop that Mono waits for at exit
            Environment.Exit(0);
            return 0;
        }
        if (args.Length != 2 && args.Length != 4)
        {
            Console.Error.WriteLine("usage: BridgeHost <in.mol> <out.png> [width height] | BridgeHost -dde <in.mol>");
            return 2;
        }
        CJNIRenderer.InstallVelnorioDrawHost();
        CJNIRenderer jni = new CJNIRenderer("JNIRenderer", "default.xml");
        try
        {
            jni.SetWidth(args.Length == 4 ? int.Parse(args[2]) : 400);
            jni.SetHeight(args.Length == 4 ? int.Parse(args[3]) : 300);
            if (!jni.SetStructureContents(File.ReadAllBytes(args[0]), "mol"))
            {
                Console.Error.WriteLine("not a structure: " + args[0]);
                return 1;
            }
            byte[] smiles = jni.GetStructureContents("smiles");
            Console.WriteLine(smiles == null ? "(no SMILES)" : Encoding.ASCII.GetString(smiles));
            byte[] png = jni.GetStructureContents("png");
            if (png == null)
            {
                Console.Error.WriteLine("no image");
                return 1;
            }
            File.WriteAllBytes(args[1], png);
            Console.WriteLine(args[0] + " rendered to " + args[1]);
            return 0;
        }
        finally
        {
            jni.DrawFree();
            jni.destroy();
        }
    }
}
