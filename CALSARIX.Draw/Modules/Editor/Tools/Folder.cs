using System;
using System.Collections;
using System.IO;
using System.Xml.Serialization;

namespace CALSARIX.Draw.Modules.Editor.Tools
{
    /// <summary>A named template folder on disk.</summary>
    [Serializable]
    [XmlInclude(typeof(Group)), XmlInclude(typeof(MolTypeGroup))]
    public class Folder
    {
        public string Name { get; set; }
        public string Path { get; set; }
        public bool ReadOnly { get; set; }

        public Folder() { }
        public Folder(string name, string path) : this(name, path, false) { }
        public Folder(string name, string path, bool readOnly) { Name = name; Path = path; ReadOnly = readOnly; }

        public virtual Folder Clone() => (Folder)MemberwiseClone();

        /// <summary>Folders are the same when their name and path are (so a clone equals its original).</summary>
        public override bool Equals(object obj)
        {
            Folder f = obj as Folder;
            return f != null && f.GetType() == GetType() && string.Equals(f.Name, Name) && string.Equals(f.Path, Path);
        }
        public override int GetHashCode() => (Name ?? string.Empty).GetHashCode() ^ (Path ?? string.Empty).GetHashCode();
    }

    /// <summary>A template folder shown as a toolbar group (Selected: shown; Sequence: a sequence group).</summary>
    [Serializable]
    public class Group : Folder
    {
        public bool Selected { get; set; }
        public bool Sequence { get; set; }
        /// <summary>The menu entry that shows or hides the group.</summary>
        [XmlIgnore] public TD.SandBar.MenuButtonItem MenuItem { get; set; }
        /// <summary>The toolbar that shows the group.</summary>
        [XmlIgnore] public TD.SandBar.ToolBar Toolbar { get; set; }
        /// <summary>The abbreviations of the group (for abbreviation groups).</summary>
        [XmlIgnore] public CALSARIX.Draw.Utils.Abbreviations.AbbrevList abbrevList;

        public Group() { }
        public Group(string name, string path, bool selected, bool sequence) : base(name, path) { Selected = selected; Sequence = sequence; }

    }

    /// <summary>A group built from the standard abbreviations of one molecule type (e.g. amino acids).</summary>
    [Serializable]
    public class MolTypeGroup : Group
    {
        public string MolType { get; set; }
        public bool ForceThreeLetter { get; set; }
        public string ExtraTemplates { get; set; }

        public MolTypeGroup() { }
        public MolTypeGroup(string name, string path, bool selected, bool sequence, bool forceThreeLetter, string molType, string extraTemplates)
            : base(name, path, selected, sequence)
        {
            ForceThreeLetter = forceThreeLetter; MolType = molType; ExtraTemplates = extraTemplates;
        }
    }

    /// <summary>A list of folders.</summary>
    [Serializable]
    public class FolderArrayListCollection : ArrayList
    {
        public FolderArrayListCollection() { }
        public FolderArrayListCollection(ICollection c) : base(c) { }
    }

    /// <summary>A change of the user's template folders (add or remove), kept in the toolbars file.</summary>
    [Serializable]
    public class FolderAction
    {
        public enum FolderActionVal { Add, Remove }
        public Folder Folder { get; set; }
        public FolderActionVal Action { get; set; }
        public FolderAction() { }
        public FolderAction(Folder folder, FolderActionVal action) { Folder = folder; Action = action; }
    }

    /// <summary>The folder changes saved to and replayed from the toolbars file.</summary>
    [Serializable]
    public class ActionList
    {
        [XmlArrayItem(typeof(FolderAction))]
        public ArrayList Actions { get; set; } = new ArrayList();

        static XmlSerializer _serializer;
        public static XmlSerializer GetXmlSerializer()
            => _serializer ?? (_serializer = new XmlSerializer(typeof(ActionList), new[] { typeof(FolderAction), typeof(Folder), typeof(Group), typeof(MolTypeGroup) }));
    }

    /// <summary>The modifier keys and mouse buttons of a drag event's KeyState.</summary>
    public struct KeyState
    {
        readonly int _s;
        public KeyState(int keyState) { _s = keyState; }
        public bool LeftButton => (_s & 1) != 0;
        public bool RightButton => (_s & 2) != 0;
        public bool Shift => (_s & 4) != 0;
        public bool Ctrl => (_s & 8) != 0;
        public bool MiddleButton => (_s & 16) != 0;
        public bool Alt => (_s & 32) != 0;
    }
}
