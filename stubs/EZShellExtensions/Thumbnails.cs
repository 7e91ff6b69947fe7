// Stand-in for the thumbnail part of LogicNP.EZShellExtensions (commercial, not served): the base
// classes ThumbnailExtension (IExtractImage, Windows XP) and ThumbnailProvider (IThumbnailProvider,
// Vista and later), their event arguments and the attributes naming the file extensions.
// Explorer and COM are not here: Extract/GetThumbnail are the calls a host makes in the shell's
// place (file first, then the size), and RegisterExtension/UnRegisterExtension refuse.
using System;
using System.Drawing;

namespace LogicNP.EZShellExtensions
{
    public class ThumbnailEventArgs : EventArgs
    {
        public ThumbnailEventArgs(int width, int height) { Width = width; Height = height; }
        public int Width { get; }
        public int Height { get; }
    }

    public class GetThumbnailEventArgs : EventArgs
    {
        public GetThumbnailEventArgs(int width) { Width = width; }
        /// <summary>The largest side the shell asks for (thumbnails are square).</summary>
        public int Width { get; }
    }

    public abstract class ThumbnailExtension
    {
        /// <summary>The file the shell asks a thumbnail of.</summary>
        public string TargetFile { get; private set; }

        protected virtual Bitmap OnGetThumbnail(ThumbnailEventArgs e) => null;

        /// <summary>What the shell does: load the file, then extract an image of the given size.</summary>
        public Bitmap Extract(string file, Size size)
        {
            TargetFile = file;
            return OnGetThumbnail(new ThumbnailEventArgs(size.Width, size.Height));
        }

        public static void RegisterExtension(Type t) => Shell.Refuse(t);
        public static void UnRegisterExtension(Type t) => Shell.Refuse(t);
    }

    public abstract class ThumbnailProvider
    {
        public string TargetFile { get; private set; }

        protected virtual Bitmap OnGetThumbnail(GetThumbnailEventArgs e) => null;

        /// <summary>What the shell does: initialize with the file, then get a thumbnail of side cx.</summary>
        public Bitmap GetThumbnail(string file, int cx)
        {
            TargetFile = file;
            return OnGetThumbnail(new GetThumbnailEventArgs(cx));
        }

        public static void RegisterExtension(Type t) => Shell.Refuse(t);
        public static void UnRegisterExtension(Type t) => Shell.Refuse(t);
    }

    /// <summary>Names a file extension a ThumbnailExtension handles.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class TargetExtensionAttribute : Attribute
    {
        public TargetExtensionAttribute(string extension, bool register) { Extension = extension; Register = register; }
        public string Extension { get; }
        public bool Register { get; }
    }

    /// <summary>Names a file extension a ThumbnailProvider handles.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class ThumbnailProviderAttribute : Attribute
    {
        public ThumbnailProviderAttribute(string extension, bool register) { Extension = extension; Register = register; }
        public string Extension { get; }
        public bool Register { get; }
    }

    static class Shell
    {
        internal static void Refuse(Type t) =>
            throw new PlatformNotSupportedException("No Explorer here: " + t + " can't be registered with the shell.");
    }
}
