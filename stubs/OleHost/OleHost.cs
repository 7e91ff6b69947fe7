// Host example standing in for an OLE container (a word processor holding a sketch), which calls the
// program's COM server class DrawStandalone; COM is not there under Mono, so the class is called
// directly. It asks for the sketch's picture as an enhanced metafile and prints what each call gives:
//   OleHost <in.mol>
using System;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Chemistry.IO;

static class OleHost
{
    [STAThread]
    static int Main(string[] args)
    {
        if (args.Length != 1)
        {
            Console.Error.WriteLine("usage: OleHost <in.mol>");
            return 2;
        }
        int format;
        Molecule mol = new MoleculeIO().ReadMolecule(args[0], out format);
        if (mol == null)
        {
            Console.Error.WriteLine("not a structure: " + args[0]);
            return 1;
        }
        // the sketch (SKC) bytes a container keeps for the embedded object
        byte[] skc = SkcWriter.GenerateSkcByteArray(mol, new MoleculePrefs());
        var server = new CALSARIX.Draw.DrawStandalone.DrawStandalone();
        Print("LoadOLE_EMFFromData", server.LoadOLE_EMFFromData(skc));
        Print("LoadOLE_EMFFromDataForI4XL", server.LoadOLE_EMFFromDataForI4XL(skc));
        Print("LoadOLE_EMFFromFile", server.LoadOLE_EMFFromFile());
        return 0;
    }

    static void Print(string call, byte[] emf)
    {
        Console.WriteLine(call + ": " + (emf == null ? "no EMF bits (no gdi32 here)" : emf.Length + " bytes of EMF"));
    }
}
