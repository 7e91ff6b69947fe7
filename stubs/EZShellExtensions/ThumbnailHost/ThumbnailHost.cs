// Host example standing in for Explorer (not here): it does the shell's part for StructureFilePreview's thumbnail
// handlers. It picks the handler class whose attributes name the file's extension, creates it, hands
// it the file and the size, and writes the bitmap it returns to a PNG.
//   ThumbnailHost <file.mol|.rxn|.skc|.cdx> <out.png> [size, default 96] [-provider]
// -provider takes the Vista IThumbnailProvider handler instead of the XP IExtractImage one.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using LogicNP.EZShellExtensions;

static class ThumbnailHost
{
    static int Main(string[] args)
    {
        if (args.Length < 2)
        {
            Console.Error.WriteLine("usage: ThumbnailHost <file.mol|.rxn|.skc|.cdx> <out.png> [size] [-provider]");
            return 2;
        }
        string file = Path.GetFullPath(args[0]), ext = Path.GetExtension(file);
        int size = args.Length > 2 && int.TryParse(args[2], out int s) ? s : 96;
        bool provider = args.Contains("-provider");
        Func<string, bool> handles = x => string.Equals(x, ext, StringComparison.OrdinalIgnoreCase);
        Type type = typeof(StructureFilePreview.StructureFileThumbnailExtention).Assembly.GetTypes().FirstOrDefault(t => provider
            ? t.GetCustomAttributes<ThumbnailProviderAttribute>().Any(a => handles(a.Extension))
            : t.GetCustomAttributes<TargetExtensionAttribute>().Any(a => handles(a.Extension)));
        if (type == null)
        {
            Console.Error.WriteLine("no thumbnail handler for " + ext);
            return 1;
        }
        object handler = Activator.CreateInstance(type);
        using (Bitmap bmp = provider ? ((ThumbnailProvider)handler).GetThumbnail(file, size)
                                     : ((ThumbnailExtension)handler).Extract(file, new Size(size, size)))
            bmp.Save(args[1], ImageFormat.Png);
        Console.WriteLine(type.Name + ": " + args[1]);
        return 0;
    }
}
