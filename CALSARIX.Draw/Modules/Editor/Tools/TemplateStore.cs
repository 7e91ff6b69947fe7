/*
 * Keeps one shared store of structure templates. It builds a TreeView whose first root mirrors the
 * personal templates folder, which is deployed on first use from the install directory or from
 * embedded resources. When the tool has user folders, a second root lists them. Each folder node's
 * Tag is filled lazily with an ArrayList of list items, each carrying a thumbnail and a molecule;
 * when DeferInit is set, the reading and rendering is queued and done later by a background
 * thread, with rendererLock guarding the shared renderer. A FileSystemWatcher on the personal
 * folder adds, removes or rebuilds nodes as files change, and abbreviation nodes are filled from
 * abbreviation definitions instead of files. The Find methods run a depth-first search over nodes
 * and their items and keep their position in shared fields, so a find-next call resumes after the
 * last hit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Serialization;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Chemistry.IO;
using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Utils.Abbreviations;

namespace CALSARIX.Draw.Modules.Editor.Tools
{
    /// <summary>
    /// Only one instance exists, created and returned by GetTemplateStore. Folder nodes are
    /// PathTreeNodes whose FilePath names a directory; once filled, their Tag holds
    /// PathListViewItems. Every Find method and every watcher handler reads and writes the same
    /// search fields and trees, so they assume one caller at a time on the thread that owns the
    /// trees.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class TemplateStore : IDisposable
    {
        /// <summary>
        /// Used both as the text and as the FilePath of the root that groups user folders. FillNode
        /// and FillAbbreviationNode return true at once for a node with this FilePath, so that root
        /// never gets a Tag of its own.
        /// </summary>
        public static string MAP = "Imported Templates";

        /// <summary>
        /// Holds the personal templates root at index 0 and, when present, the user-folder root at
        /// index 1. OnRenamed relies on these two positions to decide which subtree to rebuild.
        /// </summary>
        public TreeView treeView1;
        /// <summary>
        /// Created empty by ContructTreeView. The Find methods search it before treeView1 when
        /// searchAll is true, and the toolbar searches use it alone.
        /// </summary>
        private TreeView treeView_set;
        private TemplateSelectorTool handler;
        /// <summary>
        /// Watches the personal templates folder and its subfolders. Its SynchronizingObject is
        /// replaced on each GetTemplateStore call, so its events run on the thread that made that
        /// call.
        /// </summary>
        private FileSystemWatcher watcher;
        /// <summary>
        /// Assigned only after the constructor returns, so it is still null while the constructor
        /// builds the first tree.
        /// </summary>
        private static TemplateStore Singleton = null;
        private static object syncObj = new object();
        private MoleculeIO molio;
        private HeadlessRenderer.HeadlessRenderer theHeadlessRenderer;
        private IPTableHolder ptableholder;
        private EditorModule Editor;

        private bool disposed = false;

        private const string FILE_PATH_HEADER = "FILE:///";
        private const string HTTP_PATH_HEADER = "HTTP://";
        /// <summary>
        /// Static and shared by every caller. Once FillNode or FillAbbreviationNode is asked for a
        /// sequence node it becomes false and stays false, so every later file is read and rendered
        /// at once instead of being queued.
        /// </summary>
        public static bool DeferInit = true;
        /// <summary>
        /// Non-null only while a loading thread is draining das. It is read and written under
        /// dasThreadLock.
        /// </summary>
        private Thread dasThread;
        private object dasThreadLock = new object();
        /// <summary>
        /// A FIFO queue of IDeferredAction objects. It is also used as the lock that guards itself,
        /// both in DeferredFillTag and in the loading thread.
        /// </summary>
        private ArrayList das = new ArrayList();
        /// <summary>
        /// Serializes use of theHeadlessRenderer, because the UI thread and the loading thread both
        /// paint thumbnails with it and its Preferences are set just before each paint.
        /// </summary>
        private readonly object rendererLock = new object();

        /// <summary>
        /// Get a treeview of the template set.
        /// </summary>
        /// <returns>A TreeView object.</returns>
        public TreeView TemplateSet_TreeView { get { return treeView_set; } }

        /// <summary>
        /// Creates the instance on the first call; later calls ignore tool and ed and return the
        /// existing one. Every call, not only the first, moves the watcher's event marshalling to
        /// the calling thread by giving it a new Control, so watcher events land on the thread that
        /// most recently asked for the store.
        /// </summary>
        public static TemplateStore GetTemplateStore(TemplateSelectorTool tool, EditorModule ed)
        {
            // Double-checked locking: the outer test skips the lock once the instance exists, and
            // the inner test stops two threads that both passed the outer test from each building
            // a store.
            if (Singleton == null)
            {
                lock (syncObj)
                {
                    if (Singleton == null)
                    {
                        Singleton = new TemplateStore(tool, ed);
                    }
                }
            }

            // The control made by an earlier call is disposed by posting to its own thread through
            // BeginInvoke. A control has to be disposed on the thread that created its handle.
            if (Singleton.watcher != null && Singleton.watcher.SynchronizingObject != null)
            {
                Control o = Singleton.watcher.SynchronizingObject as Control;
                if (o != null)
                    o.BeginInvoke(new MyDisposeDelegate(myDispose), new object[] { o });
            }
            // Reading Handle forces the window handle to be created now, on this thread. Without a
            // handle, BeginInvoke on the control throws, and the watcher could not marshal its
            // events.
            Control c = new Control();
            IntPtr check = c.Handle;
            if (Singleton.watcher != null)
                Singleton.watcher.SynchronizingObject = c;
            return Singleton;
        }

        delegate void MyDisposeDelegate(Control o);

        /// <summary>
        /// Runs on the thread of the control being disposed, because it is only ever called through
        /// that control's BeginInvoke.
        /// </summary>
        private static void myDispose(Control c)
        {
            c.Dispose();
        }

        // this is used to serialize and de-serialize AbbreviationDefinition XML files
        internal XmlSerializer AbbrevListSerializer = new XmlSerializer(typeof(AbbrevList));

        /// <summary>
        /// Filled by FillNode when it loads a node whose text is "Reagents". It holds at most that
        /// one entry under the key "Reagents".
        /// </summary>
        public Dictionary<string, TreeNode> ReagentTemplates = new Dictionary<string, TreeNode>();

        /// <summary>
        /// Keeps the editor under two names: as the periodic table holder for new MoleculeIO
        /// readers, and as Editor for the button renderer. The handler has to be set before
        /// ContructTreeView, which reads its user folders.
        /// </summary>
        private TemplateStore(TemplateSelectorTool tool, EditorModule ed)
        {
            try
            {
                this.ptableholder = ed;
                this.Editor = ed;
                molio = new MoleculeIO(ed);
                theHeadlessRenderer = new HeadlessRenderer.HeadlessRenderer(ed);
                handler = tool;
                // The as-cast yields null when the integrator is not a Form, so the renderer then
                // gets no parent component.
                theHeadlessRenderer.ParentComponent = ed.Integrator as Form;
                ContructTreeView();
            }
            catch (Exception ex)
            {
                // The error is shown to the user and then rethrown, so GetTemplateStore fails and
                // Singleton stays null; the next call tries again.
                MessageBox.Show(ex.ToString());
                throw ex;
            }
        }

        /// <summary>
        /// Tree cleanup runs once, guarded by disposed. Loading is cancelled first so the
        /// background thread can't touch nodes that are being cleared. A failure while clearing is
        /// logged, and the fields are nulled and disposed is set anyway.
        /// </summary>
        public void Dispose()
        {
            if (!disposed)
            {
                // Stops the loading thread before the trees are taken down.
                CancelLoading();
                try
                {
                    if (watcher != null)
                        watcher.Dispose();
                    if (!treeView_set.IsDisposed)
                    {
                        treeView_set.SelectedNode = null;
                        treeView_set.Nodes.Clear();
                        treeView_set.Dispose();
                    }
                    if (!treeView1.IsDisposed)
                    {
                        treeView1.SelectedNode = null;
                        treeView1.Nodes.Clear();
                        treeView1.Dispose();
                    }
                }
                catch (Exception ex)
                {
                    CALSARIX.Draw.Utils.Log.Error(ex);
                }
                treeView_set = null;
                treeView1 = null;
                handler = null;
                disposed = true;
            }
            // Outside the disposed check, so a repeated Dispose call still releases a renderer
            // that is present; the null test makes this a one-time step.
            if (theHeadlessRenderer != null)
            {
                theHeadlessRenderer.Dispose();
                theHeadlessRenderer = null;
            }
        }

        /// <summary>
        /// Root 0 is always the personal templates node returned by AddPersonalTemplates. Root 1 is
        /// the user-folder group, and it exists only when the handler has a UserFolders list.
        /// BeginUpdate and EndUpdate bracket the whole build so the control repaints once.
        /// </summary>
        private void ContructTreeView()
        {
            treeView1 = new TreeView();
            treeView_set = new TreeView();

            treeView1.BeginUpdate();

            // AddPersonalTemplates also starts the watcher and fills the personal subtree, so it
            // has to run before any other node is added.
            treeView1.Nodes.Add(AddPersonalTemplates());
            // Each user folder that exists on disk becomes a node under the group with its
            // subfolders added, and read-only folders pass that flag down to every subfolder.
            if (handler != null && handler.UserFolders != null)
            {
                PathTreeNode itemNode = new PathTreeNode(TemplateStore.MAP);
                treeView1.Nodes.Add(itemNode);

                itemNode.FileName = TemplateStore.MAP;
                itemNode.FilePath = TemplateStore.MAP;

                bool modifierd = false;
                FolderArrayListCollection notexisted = null;

                foreach (Folder folder in handler.UserFolders)
                {
                    PathTreeNode treenode = new PathTreeNode(folder.Name);
                    treenode.FileName = folder.Name;
                    treenode.FilePath = folder.Path;
                    if (folder.ReadOnly) treenode.ReadOnly = true;
                    // A folder missing on disk is dropped from the tree. If its path does not
                    // start with a backslash it is also queued for removal from the handler's
                    // list; a path starting with a backslash is kept in the list even when it
                    // can't be reached.
                    if (new System.IO.DirectoryInfo(treenode.FilePath).Exists)
                    {
                        AddDirectory(new System.IO.DirectoryInfo(treenode.FilePath), treenode, treeView1, treenode.ReadOnly);
                        itemNode.Nodes.Add(treenode);
                    }
                    else if (!folder.Path.StartsWith("\\"))
                    {
                        if (notexisted == null)
                            notexisted = new FolderArrayListCollection();
                        notexisted.Add(folder);
                        modifierd = true;
                    }
                }

                // Folders are removed after the loop, so the handler's list is not changed while
                // it is being enumerated; the reverse order is kept here and in OnRenamed.
                if (modifierd && notexisted.Count > 0)
                    for (int i = notexisted.Count - 1; i >= 0; i--)
                        handler.RemoveUserFolder(notexisted[i] as Folder);
            }

            // Expands the personal root and selects it, then expands the user-folder root if there
            // is one.
            if (treeView1.Nodes.Count > 0)
            {
                treeView1.Nodes[0].Expand();
                treeView1.SelectedNode = treeView1.Nodes[0];
            }
            if (treeView1.Nodes.Count > 1)
            {
                treeView1.Nodes[1].Expand();
            }

            treeView1.EndUpdate();
        }

        /// <summary>
        /// Makes sure the personal templates folder is deployed, then builds its subtree, starts
        /// watching it and fills every node's items. On a failure the error is logged and the node
        /// is returned as far as it was built, possibly with no children and no FilePath.
        /// </summary>
        private PathTreeNode AddPersonalTemplates()
        {
            PathTreeNode personalTemplatesNode = new PathTreeNode("Personal Templates");

            personalTemplatesNode.FileName = "Personal Templates";
            personalTemplatesNode.ImageIndex = -1;
            personalTemplatesNode.Expand();

            try
            {
                // Check for personal templates and if they don't exist, then create them locally
                System.IO.DirectoryInfo dirInfo;
                dirInfo = new System.IO.DirectoryInfo(CALSARIX.Draw.Utils.DrawUtil.PersonalTemplatesPathString);
                const string templatesDeployedKey = "Templates Deployed";
                string userKey = CALSARIX.Draw.Utils.DrawUtil.GetUserKey(templatesDeployedKey);
                // Deploys when the folder is missing or the per-user "Templates Deployed" value is
                // not true. A folder that was deleted is deployed again, and so is one that exists
                // but was never marked.
                if (!dirInfo.Exists || !CALSARIX.Draw.Utils.DrawUtil.StringToBoolean(userKey))
                {
                    string dir = CALSARIX.Draw.Utils.DrawUtil.GetInstallDirectoryFileOrFolder("Templates\\Rings");
                    System.IO.DirectoryInfo ringdirInfo = string.IsNullOrEmpty(dir) ? null : new System.IO.DirectoryInfo(dir);
                    // The install directory's Templates folder is used when it has a Rings
                    // subfolder. Only the test looks at Rings; the whole Templates folder is then
                    // copied.
                    if (ringdirInfo != null && ringdirInfo.Exists)
                    {
                        ringdirInfo = new DirectoryInfo(CALSARIX.Draw.Utils.DrawUtil.GetInstallDirectoryFileOrFolder("Templates"));
                        // A non-zero result from copyDir returns the bare node before SetUserKey
                        // runs, so the next start tries to deploy again.
                        if (TemplateSelector.copyDir(ringdirInfo.FullName, dirInfo.FullName, true) != 0)
                        {
                            return personalTemplatesNode;
                        }
                    }
                    else
                    {
                        // When there are no installed templates, each embedded resource under the
                        // templates prefix is written out as a file, and its manifest name is
                        // turned into a relative path.
                        Assembly theAssembly = Assembly.GetExecutingAssembly();

                        // Other resources are put in the Templates folder in the same dir as the DLL
                        foreach (string embeddedResourceName in theAssembly.GetManifestResourceNames())
                        {
                            // Only resources with this prefix are extracted; the substring after
                            // the prefix and its following dot becomes the relative name.
                            if (embeddedResourceName.StartsWith("CALSARIX.Draw.Editor.Templates"))
                            {
                                System.Console.WriteLine(embeddedResourceName);
                                //remove the base assembly identifier
                                string writeFilename = embeddedResourceName.Substring(("CALSARIX.Draw.Editor.Templates".Length) + 1);
                                // Taken before the underscore replacement; replacing "_" with " "
                                // keeps the length, so this index still points at the dot before
                                // the extension.
                                int lastPeriodIndex = writeFilename.LastIndexOf('.');

                                // Takes the text from the second-to-last dot onward. For
                                // "My_Set.benzene.mol" that is ".benzene.mol".
                                string localTemplateDirString = writeFilename.Substring(writeFilename.Substring(0, writeFilename.LastIndexOf(".")).LastIndexOf("."));
                                // Replaces underscores only in the part before that dot, so
                                // "My_Set.benzene.mol" becomes "My Set.benzene.mol"; underscores
                                // in the file name itself are kept.
                                writeFilename = writeFilename.Substring(0, writeFilename.Substring(0, writeFilename.LastIndexOf(".")).LastIndexOf(".")).Replace("_", " ") + localTemplateDirString;
                                // Turns every dot into a path separator, giving "My
                                // Set\benzene\mol". Dots inside the folder part become nested
                                // folders in the same way.
                                writeFilename = writeFilename.Replace('.', '\\');
                                // Puts back the extension dot at lastPeriodIndex, 14 in this
                                // example, giving "My Set\benzene.mol".
                                writeFilename = writeFilename.Substring(0, lastPeriodIndex) + "." + writeFilename.Substring(lastPeriodIndex + 1);
                                // Plain concatenation with the folder's full name; no separator is
                                // inserted between them.
                                writeFilename = dirInfo.FullName + writeFilename;
                                if (!string.IsNullOrEmpty(writeFilename))
                                {
                                    // Restores hyphens in these folder names, which the underscore
                                    // step turned into spaces. "D Sugars" is replaced last, so the
                                    // Alpha and Beta forms are handled first.
                                    writeFilename = writeFilename.Replace("Alpha D Sugars", "Alpha-D-Sugars")
                                                                 .Replace("Beta D Sugars", "Beta-D-Sugars")
                                                                 .Replace("D Amino Acids", "D-Amino Acids")
                                                                 .Replace("L Amino Acids", "L-Amino Acids")
                                                                 .Replace("Bio Objects", "Bio-Objects")
                                                                 .Replace("D Sugars", "D-Sugars");
                                }
                                // Everything up to and including the last separator is the folder
                                // to create; CreateDirectory also creates any missing parent
                                // folders.
                                string pathOnly = writeFilename.Substring(0, writeFilename.LastIndexOf(Path.DirectorySeparatorChar) + 1);
                                if (!Directory.Exists(pathOnly))
                                {
                                    Directory.CreateDirectory(pathOnly);
                                }
                                // The resource is read into a buffer of its full length and
                                // written to a file, overwriting any file already at that path.
                                Stream s = theAssembly.GetManifestResourceStream(embeddedResourceName);
                                byte[] b = new byte[s.Length];
                                s.Read(b, 0, b.Length);
                                FileStream fs = new FileStream(writeFilename, FileMode.Create);
                                fs.Write(b, 0, b.Length);
                                s.Close();
                                fs.Close();
                            }
                        }
                    }
                    // Marks deployment as done for this user, so later starts skip copying while
                    // the folder exists.
                    CALSARIX.Draw.Utils.DrawUtil.SetUserKey(templatesDeployedKey, "true");
                }
                // A new DirectoryInfo is made so that Exists reflects the folder as it is after
                // deployment and not a cached earlier state.
                dirInfo = new System.IO.DirectoryInfo(dirInfo.FullName);
                if (dirInfo.Exists)
                {
                    personalTemplatesNode.FilePath = dirInfo.FullName;
                    AddDirectory(dirInfo, personalTemplatesNode, treeView1, false);

                    // Watches file and folder names and last-write times in every subfolder.
                    // OnChanged has an empty body, so only creations, deletions and renames change
                    // the tree.
                    watcher = new System.IO.FileSystemWatcher();
                    watcher.Path = dirInfo.FullName;
                    watcher.IncludeSubdirectories = true;

                    // Without DirectoryName, a new or removed folder would not raise an event, and
                    // OnCreated and OnDeleted could not add or remove folder nodes.
                    watcher.NotifyFilter = NotifyFilters.FileName | NotifyFilters.DirectoryName | NotifyFilters.LastWrite;

                    // During the first construction Singleton is still null, so this step only
                    // matters when a second store is being built.
                    if (Singleton != null && Singleton.watcher != null && Singleton.watcher.SynchronizingObject != null)
                    {
                        Control o = Singleton.watcher.SynchronizingObject as Control;
                        if (o != null)
                            o.BeginInvoke(new MyDisposeDelegate(myDispose), new object[] { o });
                    }
                    // Same handle-forcing step as in GetTemplateStore: the control gets its handle
                    // on the constructing thread, so watcher events run there until
                    // GetTemplateStore replaces it.
                    Control c = new Control();
                    IntPtr check = c.Handle;
                    watcher.SynchronizingObject = c;
                    watcher.Changed += new FileSystemEventHandler(OnChanged);
                    watcher.Created += new FileSystemEventHandler(OnCreated);
                    watcher.Deleted += new FileSystemEventHandler(OnDeleted);
                    watcher.Renamed += new RenamedEventHandler(OnRenamed);

                    // Begin watching.
                    watcher.EnableRaisingEvents = true;

                    // Fills the root and then each child subtree. FillDirectoryNode already
                    // recurses into every child, so the loop fills each child subtree a second
                    // time; FillNode skips nodes whose Tag is set, so nothing is loaded twice.
                    FillDirectoryNode(personalTemplatesNode);
                    foreach (TreeNode tn in personalTemplatesNode.Nodes)
                    {
                        FillDirectoryNode(tn);
                    }
                }
            }
            catch (Exception e)
            {
                CALSARIX.Draw.Utils.Log.Error(e, "Loading Templates failed to Add Personal Templates");
            }
            return personalTemplatesNode;
        }

        // Define the event handlers.
        private void OnChanged(object source, FileSystemEventArgs e)
        {
        }

        /// <summary>
        /// Only the first path segment after the watched root is used. For a file deeper down, the
        /// derived parent path does not match a second-level node and the file is ignored. A new
        /// folder gets a node only when it lies straight under a root and has none there yet.
        /// </summary>
        private void OnCreated(object source, FileSystemEventArgs e)
        {
            // A path that exists as a directory counts as a folder; anything else, including a
            // file that is already gone, goes down the file branch.
            System.IO.DirectoryInfo dirInfo = new System.IO.DirectoryInfo(e.FullPath);
            bool isDirectory = dirInfo.Exists;
            string fullpath = e.FullPath;
            string file = null;
            // The first separator in the name relative to the watched root decides which segment
            // is treated as the file. "Rings\benzene.mol" gives "benzene.mol"; a name with no
            // separator is used whole.
            string[] temp = e.Name.Split(new char[] { '\\' });
            if (temp.Length > 1)
            {
                file = temp[1];
            }
            else
            {
                file = e.Name;
            }
            // Cuts the file segment and its separator from the full path. For
            // "C:\T\Rings\benzene.mol" this leaves "C:\T\Rings", which is compared with the
            // FilePath of each node directly under a root.
            string path = fullpath.Substring(0, fullpath.Length - (file.Length + 1));
            // Every root is checked, including the user-folder root, whose children hold user
            // folder paths.
            foreach (TreeNode root in treeView1.Nodes)
            {
                if (isDirectory)
                {
                    // Only a folder straight under the root gets a node here, and only when the
                    // code that made it has not added one already. The root's path ends in a
                    // separator, the parent's does not; node paths may hold doubled separators.
                    bool skip = string.Compare(dirInfo.Parent.FullName.TrimEnd(Path.DirectorySeparatorChar), (root as PathTreeNode).FilePath.TrimEnd(Path.DirectorySeparatorChar), true) != 0;
                    foreach (TreeNode n in root.Nodes)
                    {
                        // Path.GetFullPath normalizes doubled separators in a node's FilePath
                        // before the case-insensitive compare with the new folder's path.
                        if (n is PathTreeNode && (n as PathTreeNode).FilePath != null && string.Compare(Path.GetFullPath((n as PathTreeNode).FilePath), dirInfo.FullName, true) == 0)
                            skip = true;
                    }
                    // The new node gets its subfolders at once but no items; its Tag stays null
                    // until FillNode is called for it.
                    if (!skip)
                    {
                        PathTreeNode sub = new PathTreeNode(dirInfo.Name);
                        sub.FileName = dirInfo.Name;
                        sub.FilePath = dirInfo.FullName;
                        sub.ImageIndex = -1;
                        root.Nodes.Add(sub);
                        AddDirectory(dirInfo, sub, treeView1, false);
                    }
                }
                else
                {
                    TreeNodeCollection nodes = root.Nodes;
                    // One reader, made without the editor, is shared by every node this event
                    // matches.
                    MoleculeIO mio = new MoleculeIO();
                    for (int i = 0; i < nodes.Count; i++)
                    {
                        // Only children of a root are compared, case-insensitively, so a file is
                        // picked up only in a folder one level below a root.
                        if (string.Compare(path, ((nodes[i] as PathTreeNode).FilePath), true) == 0)
                        {
                            FileInfo fInfo = new FileInfo(fullpath);
                            ArrayList tag = new ArrayList();// just in case, a whole new node is created
                            // Files that are not structure files end the search at the matching
                            // folder, so nothing else is tried for them.
                            if (!CALSARIX.Draw.Utils.DrawUtil.IsStructureFile(fullpath, true))
                            {
                                break;
                            }
                            try
                            {
                                bool newTem = false;
                                // A null Tag means the folder was never filled. In that case it is
                                // filled whole, which lists the new file with the rest, and the
                                // event ends.
                                ArrayList templates = nodes[i].Tag as ArrayList;
                                if (templates != null)
                                {
                                    // The list is searched for the same path, compared
                                    // case-insensitively. newTem is true when the file is already
                                    // listed, and then no second item is added.
                                    for (int j = templates.Count - 1; j >= 0; j--)
                                    {
                                        if (string.Compare((templates[j] as PathListViewItem).FilePath, fullpath, true) == 0)
                                        {
                                            newTem = true;
                                            break;
                                        }
                                    }
                                }
                                else
                                {
                                    // With DeferInit set, the items added here get their
                                    // thumbnails only when the loading thread runs.
                                    FillNode(nodes[i], false);
                                    break;
                                }
                                // The new item is named by dropping the last four characters of
                                // the file name, and it takes the read-only flag from its folder
                                // node. FillTag reads and renders the file right away rather than
                                // queuing it.
                                if (!newTem)
                                {
                                    //turn the molecule to a bitmap to display in the item icon
                                    PathListViewItem item = new PathListViewItem(fInfo.Name.Substring(0, fInfo.Name.Length - 4));
                                    item.FileName = fInfo.Name;
                                    item.FilePath = fInfo.FullName;
                                    // Takes the folder's read-only flag, so a file added to a
                                    // read-only user folder is read-only in the list.
                                    item.Readonly = (nodes[i] as PathTreeNode).ReadOnly;
                                    // Since templates is non-null in this branch, the item is
                                    // always appended to the existing list.
                                    if (FillTag(item, fInfo, false, mio))
                                    {
                                        if (templates == null)
                                        {
                                            nodes[i].Tag = tag;
                                            tag.Add(item);
                                        }
                                        else
                                            templates.Add(item);
                                    }
                                }
                                // Stops after the first matching folder node, both when an item
                                // was added and when the file was already there.
                                break;
                            }
                            catch (Exception ex)
                            {
                                CALSARIX.Draw.Utils.Log.Error(ex);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes a folder node or a file item to match a deleted path. The file can't be
        /// inspected anymore, so its extension alone decides which case applies.
        /// </summary>
        private void OnDeleted(object source, FileSystemEventArgs e)
        {
            // The test is case-sensitive: "ring.MOL" or a file with any other extension is handled
            // as a folder.
            bool isDirectory = !(e.Name.EndsWith(".mol") || e.Name.EndsWith(".rxn") || e.Name.EndsWith(".skc") || e.Name.EndsWith(".smi") || e.Name.EndsWith(".iupac"));
            string fullpath = e.FullPath;
            string file = e.Name;
            if (isDirectory)
            {
                foreach (TreeNode root in treeView1.Nodes)
                {
                    TreeNodeCollection nodes = root.Nodes;
                    for (int i = 0; i < nodes.Count; i++)
                    {
                        // Folder nodes are matched only directly under a root, and only when both
                        // the node text equals e.Name and the node path equals the full path
                        // exactly, case included. A deeper folder has a separator in e.Name and so
                        // matches nothing.
                        if (file == nodes[i].Text && fullpath == (nodes[i] as PathTreeNode).FilePath)
                        {
                            nodes[i].Remove();
                            break;
                        }
                    }
                }
            }
            else
            {
                // The parent path is derived as in OnCreated: "Rings\benzene.mol" under "C:\T"
                // yields the folder path "C:\T\Rings".
                string[] temp = e.Name.Split(new char[] { '\\' });
                file = (temp.Length > 1) ? temp[1] : e.Name;
                // The file segment and one separator are cut off the end of the full path.
                string path = fullpath.Substring(0, fullpath.Length - (file.Length + 1));
                foreach (TreeNode root in treeView1.Nodes)
                {
                    TreeNodeCollection nodes = root.Nodes;
                    for (int i = 0; i < nodes.Count; i++)
                    {
                        // Only folders one level below a root are compared, case-insensitively.
                        if (string.Compare(path, ((nodes[i] as PathTreeNode).FilePath), true) == 0)
                        {
                            FileInfo fInfo = new FileInfo(fullpath);
                            if (!CALSARIX.Draw.Utils.DrawUtil.IsStructureFile(fullpath, true))
                            {
                                break;
                            }
                            try
                            {
                                // A folder that was never filled has no list and needs no change;
                                // the event just ends.
                                ArrayList tag = nodes[i].Tag as ArrayList;
                                if (tag != null)
                                {
                                    // Removes only the first item found with that path, searching
                                    // from the end of the list.
                                    for (int j = tag.Count - 1; j >= 0; j--)
                                    {
                                        if (string.Compare((tag[j] as PathListViewItem).FilePath, fullpath, true) == 0)
                                        {
                                            tag.RemoveAt(j);
                                            break;
                                        }
                                    }
                                }
                                // Stops at the first folder that matches, whether or not an item
                                // was removed.
                                break;
                            }
                            catch (Exception ex)
                            {
                                CALSARIX.Draw.Utils.Log.Error(ex);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handles a rename by rebuilding a whole root subtree rather than patching single nodes.
        /// Any root whose path begins the new full path is rebuilt: the personal root is read again
        /// from disk, and the user-folder root is rebuilt from the handler's folder list.
        /// </summary>
        private void OnRenamed(object source, RenamedEventArgs e)
        {
            using (new CWaitCursor())
            {
                foreach (TreeNode root in treeView1.Nodes)
                {
                    // A case-sensitive prefix test on the renamed item's new full path.
                    if (e.FullPath.StartsWith(((root as PathTreeNode).FilePath)))
                    {
                        // The personal root is rebuilt from disk and all of its nodes are filled
                        // again, so every thumbnail is produced anew, deferred if DeferInit is
                        // set.
                        if (root.Index == 0)
                        {
                            // Clearing the Tag is what lets FillNode load the root again; a node
                            // with a Tag is skipped.
                            root.Tag = null; //force redo
                            root.Nodes.Clear();

                            System.IO.DirectoryInfo dirInfo = new System.IO.DirectoryInfo(((root as PathTreeNode).FilePath));
                            if (dirInfo.Exists)
                            {
                                AddDirectory(dirInfo, root, treeView1, false);
                            }

                            FillDirectoryNode(root);
                            // The old nodes are gone, so the find-next position is reset to the
                            // start of the rebuilt root.
                            startNode = treeView1.Nodes[0];
                            path = null;
                        }
                        else if (root.Index == 1 && handler.UserFolders != null)
                        {
                            // Rebuilt in the same way as in ContructTreeView. The new folder nodes
                            // are left unfilled, and missing folders are again removed from the
                            // handler.
                            root.Tag = null; //force redo
                            root.Nodes.Clear();
                            root.Expand();
                            bool modifierd = false;
                            FolderArrayListCollection notexisted = null;

                            foreach (Folder folder in handler.UserFolders)
                            {
                                PathTreeNode treenode = new PathTreeNode(folder.Name);
                                treenode.FileName = folder.Name;
                                treenode.FilePath = folder.Path;
                                if (folder.ReadOnly) treenode.ReadOnly = true;
                                if (new System.IO.DirectoryInfo(treenode.FilePath).Exists)
                                {
                                    AddDirectory(new System.IO.DirectoryInfo(treenode.FilePath), treenode, treeView1, treenode.ReadOnly);
                                    root.Nodes.Add(treenode);
                                }
                                else if (!folder.Path.StartsWith("\\"))
                                {
                                    if (notexisted == null)
                                        notexisted = new FolderArrayListCollection();
                                    notexisted.Add(folder);
                                    modifierd = true;
                                }
                            }

                            // As in ContructTreeView, the removal runs after the enumeration of
                            // UserFolders has finished.
                            if (modifierd && notexisted.Count > 0)
                                for (int i = notexisted.Count - 1; i >= 0; i--)
                                    handler.RemoveUserFolder(notexisted[i] as Folder);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fills this node's items and then, depth-first, the items of every node below it.
        /// </summary>
        private void FillDirectoryNode(TreeNode root)
        {
            FillNode(root, false);
            foreach (TreeNode t in root.Nodes)
            {
                FillDirectoryNode(t);
            }
        }

        /// <summary>
        /// Adds one PathTreeNode for each subfolder, recursively, without reading any files. A
        /// folder named "template sets", in any letter case, is skipped together with everything
        /// under it.
        /// </summary>
        private void AddDirectory(System.IO.DirectoryInfo subDiInfo, TreeNode pNode, TreeView tv, bool isReadOnly)
        {
            foreach (System.IO.DirectoryInfo di in subDiInfo.GetDirectories())
            {
                // The compare is case-insensitive with the invariant culture.
                if (string.Compare(di.Name, "template sets", true, CultureInfo.InvariantCulture) != 0)
                {
                    PathTreeNode sub = new PathTreeNode(di.Name);
                    sub.FileName = di.Name;
                    sub.FilePath = di.FullName;
                    sub.ImageIndex = -1;
                    if (isReadOnly) sub.ReadOnly = true;
                    pNode.Nodes.Add(sub);
                    AddDirectory(di, sub, tv, isReadOnly);
                }
            }
        }

        /// <summary>
        /// Fills the node with no sequence handling and no abbreviation group.
        /// </summary>
        public bool FillNode(TreeNode tnode, bool isForButton)
        {
            return FillNode(tnode, isForButton, false, null);
        }

        /// <summary>
        /// Fills an AbbreviationTreeNode's Tag once, with items built from abbreviation
        /// definitions. It returns true only for the MAP node; every other path leaves isPDB false,
        /// so a caller can't tell from the result whether anything was loaded. A node that already
        /// has a Tag, or that is not an AbbreviationTreeNode, is left alone.
        /// </summary>
        public bool FillAbbreviationNode(TreeNode tnode, bool isForButton, bool isSequence, Group currentGroup)
        {
            bool isPDB = false;
            if (tnode is AbbreviationTreeNode && tnode.Tag == null)
            {
                AbbreviationTreeNode atn = tnode as AbbreviationTreeNode;
                // Returns before any Tag is set, so this node stays unfilled.
                if (atn.FilePath == TemplateStore.MAP)
                {
                    return true;
                }
                AbbreviationToolbarContents currentATC = null;
                CALSARIX.Draw.Utils.Abbreviations.StandardAbbreviationLoader curStdAbbLoader = Sgroup.StandardAbbreviations;
                // The shared Sgroup.StandardAbbreviations loader is used when it exists and was
                // loaded from the same file as the node, compared by full path and
                // case-sensitively. A node path containing "std_abbrev_def" also keeps the shared
                // loader. An empty node path keeps it as well, as long as it has been initialized.
                if (curStdAbbLoader == null || curStdAbbLoader.InitializedFrom == null || ((atn.FilePath.Length > 0) && string.Compare(System.IO.Path.GetFullPath(curStdAbbLoader.InitializedFrom), System.IO.Path.GetFullPath(atn.FilePath), false) != 0 && !atn.FilePath.Contains("std_abbrev_def")))
                {
                    // A node file that differs from the shared one gets its own loader. It becomes
                    // the shared loader only when none existed before.
                    curStdAbbLoader = new CALSARIX.Draw.Utils.Abbreviations.StandardAbbreviationLoader(atn.FilePath, this.AbbrevListSerializer);
                    if (curStdAbbLoader != null && curStdAbbLoader.InitializedFrom != null)
                    {
                        // currentGroup takes the loaded list and has to be non-null when this line
                        // is reached with a list present.
                        if (curStdAbbLoader.AbbList != null) currentGroup.abbrevList = curStdAbbLoader.AbbList;
                        if (Sgroup.StandardAbbreviations == null)
                        {
                            Sgroup.StandardAbbreviations = curStdAbbLoader;
                        }
                    }
                    else
                    {
                        // Clearing the loader leads to the final else branch below, so the node
                        // keeps a null Tag and is tried again the next time it is filled.
                        MessageBox.Show("Unable to load abbreviation definitions from\n\"" + atn.FilePath + "\".\n\nPlease speak with your System Administrator.", "Error loading abbreviations", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        curStdAbbLoader = null;
                    }
                }
                // Toolbar contents for the node's MolType are preferred; only without them is the
                // XML abbreviation list used.
                if (curStdAbbLoader != null && curStdAbbLoader.ToolbarTypesCount != 0 && curStdAbbLoader.GetToolbarContents(atn.MolType) != null)
                {
                    currentATC = curStdAbbLoader.GetToolbarContents(atn.MolType);
                    ArrayList tag = new ArrayList();// just in case, a whole new node is created
                    tnode.Tag = tag;

                    // As in FillNode, a sequence request switches deferral off globally, so the
                    // molecules exist for the sequence sort further down.
                    if (TemplateStore.DeferInit && isSequence)
                        TemplateStore.DeferInit = false;
                    // Display names are sorted alphabetically. The node's ForceThreeLetter chooses
                    // between three-letter names and one-letter names, and the lookup below
                    // follows the same choice.
                    ArrayList alist = atn.ForceThreeLetter ? currentATC.DisplayNames : currentATC.OneLetterDisplayNames;
                    if (alist != null)
                    {
                        alist.Sort();
                        foreach (string name in alist)
                        {
                            // When there are no more abbreviations than names, each name maps to
                            // one abbreviation. Otherwise some names are shared, and every
                            // abbreviation under a name becomes its own item.
                            if (currentATC.AbbreviationList.Count <= alist.Count)
                            {
                                Abbreviation abbr = atn.ForceThreeLetter ? currentATC.GetAbbreviation(name) : currentATC.GetAbbreviationByOneLetterDisplayName(name);
                                if (abbr != null)
                                    abbr.ForceThreeLetterDisplay = atn.ForceThreeLetter;
                                if (abbr != null && abbr.MolFile != null)
                                {
                                    CreateItem(abbr, name, tag, atn, isSequence, isForButton);
                                }
                            }
                            else
                            {
                                // Each abbreviation that has a mol file becomes a separate item,
                                // all shown under the same display name.
                                ArrayList abbrList = atn.ForceThreeLetter ? currentATC.GetAbbreviationList(name) : currentATC.GetAbbreviationListByOneLetterDisplayName(name);
                                if (abbrList != null)
                                {
                                    foreach (Abbreviation abbr in abbrList)
                                    {
                                        if (abbr != null && abbr.MolFile != null)
                                            CreateItem(abbr, name, tag, atn, isSequence, isForButton);
                                    }
                                }
                            }
                        }
                    }
                    // Extra templates come from a second toolbar type named by the node and are
                    // always looked up by three-letter display name.
                    if (atn.ExtraTemplates != null && atn.ExtraTemplates.Length > 0)
                    {
                        AbbreviationToolbarContents ETatc;
                        ETatc = curStdAbbLoader.GetToolbarContents(atn.ExtraTemplates);
                        ArrayList templateList = ETatc.DisplayNames;
                        if (templateList != null)
                        {
                            templateList.Sort();
                            foreach (string name in templateList)
                            {
                                Abbreviation abbr = ETatc.GetAbbreviation(name);
                                if (abbr != null && abbr.MolFile != null)
                                {
                                    try
                                    {
                                        PathListViewItem item = new PathListViewItem(name);
                                        item.FileName = name;
                                        item.FilePath = abbr.MolFile;
                                        item.Readonly = atn.ReadOnly;
                                        item.PseudoatomCode = abbr.PseudoAtomName;
                                        if (FillTag(item, abbr, isForButton, name, true))
                                        {
                                            tag.Add(item);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        CALSARIX.Draw.Utils.Log.Error(ex);
                                        // skip it
                                    }
                                }
                            }
                            templateList = null;
                        }
                    }

                    // Sets each item's read-only flag from where its file lives. HTTP paths are
                    // read-only. For local files the file's ReadOnly attribute decides; a path
                    // that does not exist keeps the flag it already had.
                    foreach (PathListViewItem item in tag)
                    {
                        if (item.FilePath != null)
                        {
                            string filePath = item.FilePath;
                            if (filePath.ToUpper().StartsWith(HTTP_PATH_HEADER))
                            {
                                item.Readonly = true;
                            }
                            else
                            {
                                if (filePath.ToUpper().StartsWith(FILE_PATH_HEADER))
                                    filePath = filePath.Substring(FILE_PATH_HEADER.Length);
                                FileInfo fInfo = new FileInfo(filePath);
                                if (fInfo != null && fInfo.Exists)
                                {
                                    // A writable item keeps the stripped path, so a later save
                                    // goes to a plain file path; a read-only item keeps its
                                    // original path text.
                                    item.Readonly = (((int)fInfo.Attributes) & ((int)FileAttributes.ReadOnly)) > 0;
                                    if (!item.Readonly && !filePath.Equals(item.FilePath))
                                    {
                                        item.FilePath = filePath;
                                    }
                                }
                            }
                        }
                    }

                    // For sequence nodes, items whose molecule's main abbreviation is a sequence
                    // abbreviation are moved to the front, and the others follow in their order.
                    // The list is replaced only when both groups have items, so a list of only one
                    // kind keeps its order.
                    if (isSequence)
                    {
                        ArrayList para = new ArrayList();
                        ArrayList nuclio = new ArrayList();
                        foreach (PathListViewItem item in tag)
                        {
                            if ((item.Molecule != null) && (item.Molecule.GetMainAbbrev() != null) && (item.Molecule.GetMainAbbrev().IsSequenceAbbreviation()))
                            {
                                para.Add(item);
                            }
                            else
                            {
                                nuclio.Add(item);
                            }
                        }
                        if ((para.Count > 0) && (nuclio.Count > 0))
                        {
                            para.AddRange(nuclio);
                            tnode.Tag = para;
                        }
                    }
                }
                else if (curStdAbbLoader != null && curStdAbbLoader.AbbList != null)
                {
                    // XML Version of the Std_abbrev_def file
                    ArrayList tag = new ArrayList();// just in case, a whole new node is created
                    // This branch fills the node from the XML definition list in file order,
                    // without sorting, and each item is marked read-only from the node.
                    tnode.Tag = tag;

                    foreach (AbbrevElement abbrevElement in curStdAbbLoader.AbbList.AbbrevElements)
                    {
                        try
                        {
                            PathListViewItem item = new PathListViewItem(abbrevElement.DisplayName);
                            item.FileName = abbrevElement.DisplayName;
                            // Always painted in button size here; the definition element is
                            // appended as a third Tag entry after the bitmap and the molecule.
                            if (FillTag(item, abbrevElement.Molecule, true, abbrevElement.DisplayName))
                            {
                                item.Readonly = atn.ReadOnly;
                                ((ArrayList)item.Tag).Add(abbrevElement);
                                tag.Add(item);
                            }
                        }
                        catch (Exception ex)
                        {
                            CALSARIX.Draw.Utils.Log.Error(ex);
                            // skip it
                        }
                    }
                }
                else
                    isPDB = false;
            }
            // false is returned both after a fill and when nothing could be loaded.
            return isPDB;
        }

        /// <summary>
        /// Builds one list item for an abbreviation and appends it to tag. Representation type: a
        /// pseudoatom name wins over a star-atom name, and with neither the type is FULLCTAB.
        /// Errors are logged and give null.
        /// </summary>
        private PathListViewItem CreateItem(Abbreviation abbr, string abbrevName, ArrayList tag, AbbreviationTreeNode ptn, bool isSequence, bool isForButton)
        {
            try
            {
                PathListViewItem item = new PathListViewItem(abbrevName);
                item.FileName = abbrevName;
                item.FilePath = abbr.MolFile;
                item.PseudoatomCode = abbr.PseudoAtomName;
                // Example: an abbreviation with PseudoAtomName "Ph" gets type PSEUDOATOM and code
                // "Ph"; one with only a star-atom name gets STARATOM and the code from
                // GetStarAtomPseudoatomName.
                string atrt = "FULLCTAB";
                if (abbr.PseudoAtomName != null && abbr.PseudoAtomName.Length > 0)
                    atrt = "PSEUDOATOM";
                else if (abbr.StarAtomName != null && abbr.StarAtomName.Length > 0)
                    atrt = "STARATOM";
                item.AbbreviationRepresentationType = atrt;
                if (atrt.Equals("PSEUDOATOM"))
                {
                    item.PseudoatomCode = abbr.PseudoAtomName;
                }
                else if (atrt.Equals("STARATOM"))
                {
                    item.PseudoatomCode = this.GetStarAtomPseudoatomName(abbr);
                }

                // ForceThreeLetter comes from the node, so a one-letter palette and a three-letter
                // palette render the same abbreviation differently.
                if (FillTag(item, abbr, isForButton, abbrevName, ptn.ForceThreeLetter))
                {
                    if (isSequence)
                    {
                        // In a sequence palette, an item whose molecule has no main abbreviation
                        // is not added, and null is returned.
                        if ((item.Molecule == null) || (item.Molecule.GetMainAbbrev() == null))
                        {
                            return null;    //  remove the item from the palette
                        }
                    }
                    item.Readonly = ptn.ReadOnly;

                    tag.Add(item);
                }
                // The item is returned whether or not FillTag reported success; only a successful
                // fill appends it to tag.
                return item;
            }
            catch (Exception ex)
            {
                CALSARIX.Draw.Utils.Log.Error(ex);
                // skip it
            }
            return null;
        }

        /// <summary>
        /// Abbreviation nodes are passed to FillAbbreviationNode. A PathTreeNode with no Tag yet is
        /// filled from the files in its own folder, without looking into subfolders. The result is
        /// false only when that folder is missing or the path is empty; the MAP node, an already
        /// filled node and any other node type give true.
        /// </summary>
        public bool FillNode(TreeNode tnode, bool isForButton, bool isSequence, Group currentGroup)
        {
            if (tnode is AbbreviationTreeNode)
            {
                return FillAbbreviationNode(tnode, isForButton, isSequence, currentGroup);
            }
            else
            {
                // A non-null Tag marks the node as filled, so repeated calls do no work. To reload
                // a node, its Tag has to be cleared first, as OnRenamed does.
                if (tnode is PathTreeNode && tnode.Tag == null)
                {
                    PathTreeNode ptn = tnode as PathTreeNode;
                    // The group root has no folder of its own and is left without a Tag.
                    if (ptn.FilePath == TemplateStore.MAP)
                    {
                        return true;
                    }
                    System.IO.DirectoryInfo dirInfo = null;
                    if (ptn.FilePath != null && ptn.FilePath.Length > 0)
                        dirInfo = new System.IO.DirectoryInfo(ptn.FilePath);
                    if (dirInfo != null && dirInfo.Exists)
                    {
                        System.IO.FileInfo[] fiArray = dirInfo.GetFiles();
                        ArrayList tag = new ArrayList();// just in case, a whole new node is created
                        // The Tag is set before the files are read, so a reentrant fill, or a
                        // watcher event during the loop, sees the node as filled and appends to
                        // this same list.
                        tnode.Tag = tag;

                        // A sequence fill turns off deferral for the whole store, so the molecules
                        // needed by the sort below are read now.
                        if (TemplateStore.DeferInit && isSequence)
                            TemplateStore.DeferInit = false;
                        // Registers the node whose text is exactly "Reagents". A non-empty
                        // dictionary is replaced first, so Add can't fail on the duplicate key
                        // when the node is filled again.
                        if (tnode != null && tnode.Text.Equals("Reagents"))
                        {
                            if (ReagentTemplates.Count > 0)
                            {
                                ReagentTemplates = new Dictionary<string, TreeNode>();
                            }
                            ReagentTemplates.Add("Reagents", tnode);
                        }

                        foreach (System.IO.FileInfo fInfo in fiArray)
                        {
                            if (CALSARIX.Draw.Utils.DrawUtil.IsStructureFile(fInfo.Name, true))
                            {
                                try
                                {
                                    // Drops the last four characters of the name, so "benzene.mol"
                                    // shows as "benzene".
                                    PathListViewItem item = new PathListViewItem(fInfo.Name.Substring(0, fInfo.Name.Length - 4));
                                    item.FileName = fInfo.Name;
                                    item.FilePath = fInfo.FullName;
                                    if (ptn.ReadOnly) item.Readonly = true;
                                    // With deferral the item goes into the list at once, but its
                                    // Tag with the thumbnail and molecule arrives only when the
                                    // loading thread runs the queued action.
                                    if (DeferredFillTag(item, fInfo, isForButton))
                                    {
                                        tag.Add(item);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    CALSARIX.Draw.Utils.Log.Error(ex);
                                }
                            }
                        }

                        // Same ordering rule as in FillAbbreviationNode: sequence-abbreviation
                        // items come first, and only when both kinds are present.
                        if (isSequence)
                        {
                            ArrayList para = new ArrayList();
                            ArrayList nuclio = new ArrayList();
                            foreach (PathListViewItem item in tag)
                            {
                                if ((item.Molecule != null) && (item.Molecule.GetMainAbbrev() != null) && (item.Molecule.GetMainAbbrev().IsSequenceAbbreviation()))
                                {
                                    para.Add(item);
                                }
                                else
                                {
                                    nuclio.Add(item);
                                }
                            }
                            if ((para.Count > 0) && (nuclio.Count > 0))
                            {
                                para.AddRange(nuclio);
                                tnode.Tag = para;
                            }
                        }
                    }
                    else return false;
                }
            }
            // Reached for a non-path node, an already filled node and a freshly filled one alike.
            return true;
        }

        /// <summary>
        /// Starts at most one loading thread; while one exists, a further call does nothing.
        /// Actions queued after the thread has drained das need another StartLoading call.
        /// </summary>
        public void StartLoading(EditorModule editor)
        {
            lock (dasThreadLock)
            {
                // Tested under dasThreadLock, so two callers can't each start a thread.
                if (dasThread == null)
                {
                    dasThread = new Thread(
                    new ThreadStart(
                    delegate
                    {
                        // Polls every 100 ms until the editor is visible, so thumbnails are not
                        // rendered before the editor shows.
                        while (!editor.Visible)
                            Thread.Sleep(100);
                        ArrayList lck = das;
                        try
                        {
                            // The queue lock is held for the whole drain, so DeferredFillTag on
                            // another thread waits until das is empty; nothing is added in the
                            // middle of a drain.
                            Monitor.Enter(lck);
                            // Actions run in the order they were queued, from the front.
                            while (das.Count > 0)
                            {
                                try
                                {
                                    ((IDeferredAction)das[0]).DoIt();
                                }
                                catch (Exception e)
                                {
                                    Trace.WriteLine(e.Message);
                                    Trace.WriteLine(e.StackTrace);
                                }
                                // An action is removed after it runs, even when it threw, so a
                                // file that fails can't stall the queue.
                                das.RemoveAt(0);
                            } // while
                        }
                        finally
                        {
                            Monitor.Exit(lck);
                        }
                        // Clearing dasThread under its lock makes IsLoading return false and lets
                        // a later StartLoading create a new thread.
                        object threadLck = dasThreadLock;
                        try
                        {
                            Monitor.Enter(threadLck);
                            dasThread = null;
                        }
                        finally
                        {
                            Monitor.Exit(threadLck);
                        }
                    } // anonymous delegate
                    ) // new ThreadStart(
                    );

                    dasThread.Name = "Template Store Loading Thread";
                    // Below-normal priority keeps thumbnail rendering behind the UI thread.
                    dasThread.Priority = ThreadPriority.BelowNormal;
                    dasThread.Start();
                }
            }
        }

        /// <summary>
        /// Aborts the loading thread. Actions that have not run stay in das, and the one running at
        /// the time of the abort is not removed, so they run when loading starts again. Dispose
        /// calls this before it tears down the trees.
        /// </summary>
        public void CancelLoading()
        {
            lock (dasThreadLock)
            {
                if (dasThread != null)
                {
                    dasThread.Abort();
                    dasThread = null;
                }
            }
        }

        /// <summary>
        /// True while a loading thread exists, from StartLoading until the thread clears the field
        /// itself or CancelLoading clears it.
        /// </summary>
        public bool IsLoading() { lock (dasThreadLock) { return dasThread != null; } }

        /// <summary>
        /// Blocks the caller, checking every 50 ms, until no loading thread is left.
        /// </summary>
        public void WaitUntilLoaded()
        {
            while (IsLoading()) Thread.Sleep(50);
        }

        /// <summary>
        /// Returns true in every case. With deferral on and an item meant for a list view, a
        /// Deferral is queued and the item has no Tag until the loading thread runs it. Button
        /// items, or any item once DeferInit is off, are read and rendered at once.
        /// </summary>
        public bool DeferredFillTag(PathListViewItem item, FileInfo fInfo, bool isForButton)
        {
            if (DeferInit && !isForButton)
            {
                lock (das)
                {
                    das.Add(new Deferral(item, fInfo, isForButton, this));
                }
            }
            else
            {
                FillTag(item, fInfo, isForButton);
            }
            return true;
        }

        /// <summary>
        /// A queued request to run the file version of FillTag later, on the loading thread, for
        /// one item.
        /// </summary>
        private class Deferral : IDeferredAction
        {
            private PathListViewItem item;
            private FileInfo fInfo;
            private bool isForButton;
            private TemplateStore ts;

            internal Deferral(PathListViewItem item, FileInfo fInfo, bool isForButton, TemplateStore ts)
            {
                this.item = item;
                this.fInfo = fInfo;
                this.isForButton = isForButton;
                this.ts = ts;
            }

            /// <summary>
            /// Each run gets its own MoleculeIO built from the editor, so actions share no reader.
            /// </summary>
            public void DoIt()
            {
                this.ts.FillTag(item, fInfo, isForButton, new MoleculeIO(ts.Editor));
            }
        }

        /// <summary>
        /// Reads with a new reader bound to the periodic table holder.
        /// </summary>
        public bool FillTag(PathListViewItem item, FileInfo fInfo, bool isForButton)
        {
            return FillTag(item, fInfo, isForButton, new MoleculeIO(ptableholder));
        }

        /// <summary>
        /// Reads the file, renders a thumbnail and stores [bitmap, molecule, FileInfo] in item.Tag.
        /// The Find methods take index 1 of such a Tag as the molecule. Every path that completes
        /// returns true; read and paint failures come out as exceptions.
        /// </summary>
        internal bool FillTag(PathListViewItem item, FileInfo fInfo, bool isForButton, MoleculeIO mio)
        {
            // read in the mol
            Bitmap bmp = null;
            Molecule mol = mio.ReadMolecule(fInfo.FullName);
            // Button thumbnails are 24×24 with a transparent background and leaving groups hidden,
            // drawn by the editor's own button renderer. List thumbnails are 85×65 on light
            // yellow, drawn by this store's renderer under rendererLock.
            if (isForButton)
            {
                this.Editor.MoleculeButtonHeadlessRenderer.Preferences.BackColor = Color.Transparent;
                this.Editor.MoleculeButtonHeadlessRenderer.Preferences.LeavingGroupDisplay = false;
                bmp = this.Editor.MoleculeButtonHeadlessRenderer.PaintMolecule(mol, 24, 24, System.Drawing.Text.TextRenderingHint.ClearTypeGridFit, false);
            }
            else
            {
                // Setting attachment points and the background color happen inside the lock
                // together with the paint, so a paint on the other thread can't see half-set
                // preferences.
                lock (rendererLock)
                {
                    mol.SetAttachmentPoints();
                    theHeadlessRenderer.Preferences.BackColor = Color.LightYellow;
                    bmp = theHeadlessRenderer.PaintMolecule(mol, 85, 65, false);
                }
            }

            ArrayList notes = new ArrayList(3);
            notes.Add(bmp);
            notes.Add(mol);
            notes.Add(fInfo);
            item.Tag = notes;

            string molName = mol.Name;
            Sgroup sgroup = mol.GetMainAbbrev();
            // With a main abbreviation, the item's pseudoatom code and representation type are
            // copied to both the abbreviation and the molecule; a missing value becomes an empty
            // string.
            if (sgroup != null)
            {
                string atrt = (item.PseudoatomCode == null) ? string.Empty : item.PseudoatomCode;
                string aati = (item.AbbreviationRepresentationType == null) ? string.Empty : item.AbbreviationRepresentationType;
                // A molecule name of up to three characters overrides the item's code: "Ala"
                // becomes the code, while "Glyc" leaves the item's value in place.
                if ((molName != null) && (molName.Length <= 3)) atrt = molName;
                sgroup.PseudoatomCode = atrt;
                mol.PseudoatomCode = atrt;
                sgroup.AbbreviationRepresentationType = aati;
                mol.AbbreviationRepresentationType = aati;
                // When the abbreviation has text, it becomes the item label and the molecule's
                // superatom name, and the name handling below is skipped.
                if (sgroup.Text.Length > 0)
                {
                    item.Text = sgroup.Text;
                    mol.SuperatomName = sgroup.Text;
                    return true;
                }
            }
            // A named molecule labels the item; an unnamed one takes the item's current text as
            // its name.
            if (molName != null && molName.Length > 0)
            {
                item.Text = molName;
            }
            else
            {
                mol.Name = item.Text;
            }
            return true;
        }

        /// <summary>
        /// Reads through the store's shared molio reader.
        /// </summary>
        public bool FillTag(PathListViewItem item, Abbreviation abbrev, bool isForButton, string theName,
            bool forceThreeLetter)
        {
            return FillTag(item, abbrev, isForButton, this.molio, theName, forceThreeLetter);
        }

        /// <summary>
        /// Renders an already loaded molecule and stores [bitmap, molecule] in item.Tag; a
        /// non-empty theName becomes the label. A null molecule leaves the item untouched and still
        /// returns true.
        /// </summary>
        internal bool FillTag(PathListViewItem item, Molecule mol, bool isForButton, string theName)
        {
            bool ret = true;
            // read in the mol
            Bitmap bmp = null;
            // Button and list sizes and colors are the same as in the file version of FillTag.
            if (mol != null)
            {
                if (isForButton)
                {
                    this.Editor.MoleculeButtonHeadlessRenderer.Preferences.BackColor = Color.Transparent;
                    this.Editor.MoleculeButtonHeadlessRenderer.Preferences.LeavingGroupDisplay = false;
                    bmp = this.Editor.MoleculeButtonHeadlessRenderer.PaintMolecule(mol, 24, 24, false);
                }
                else
                {
                    lock (rendererLock)
                    {
                        mol.SetAttachmentPoints();
                        theHeadlessRenderer.Preferences.BackColor = Color.LightYellow;
                        bmp = theHeadlessRenderer.PaintMolecule(mol, 85, 65, false);
                    }
                }

                // Only two entries. The XML branch of FillAbbreviationNode appends the definition
                // element as the third.
                ArrayList notes = new ArrayList(2);
                notes.Add(bmp);
                notes.Add(mol);
                item.Tag = notes;

                // apply the abbreviation display name
                string abbrevName = theName;
                if (abbrevName != null && abbrevName.Length > 0)
                {
                    item.Text = abbrevName;
                }
            }
            return ret;
        }

        /// <summary>
        /// Gets the molecule from the abbreviation's mol file, falling back to its embedded
        /// content. It then adjusts sequence superatoms and sets the pseudoatom code and
        /// representation type, and stores [bitmap, molecule, abbreviation] in item.Tag. Returns
        /// true even when no molecule was found, in which case item.Tag is not set.
        /// </summary>
        internal bool FillTag(PathListViewItem item, Abbreviation abbrev, bool isForButton, MoleculeIO mio,
            string theName, bool forceThreeLetter)
        {
            bool ret = true;
            // read in the mol
            Bitmap bmp = null;
            Molecule mol = null;
            // Try to open the mol file using the path in the abbrev - if that doesn't work
            // then check the mol file that's embedded in the abbrev
            if (abbrev.MolFile != null)
            {
                mol = mio.ReadMolecule(abbrev.MolFile);
            }
            // The embedded content is used both when there is no file path and when reading the
            // file gave null.
            if (mol == null)
            {
                mol = abbrev.MolFileContent;
            }

            if (mol != null)
            {
                Sgroup curSuperAtom = mol.GetMainAbbrev();
                // For a sequence abbreviation, the display name passed in becomes the superatom
                // text.
                if (curSuperAtom != null && curSuperAtom.IsSequenceAbbreviation())
                {
                    curSuperAtom.Text = theName;
                    string superatomClassName = Sgroup.GetOriginalSuperAtomClassName(curSuperAtom.SuperatomClass);

                    // there are times where the class name ('SuperatomClass') for an abbrev is not the same as that abbrev's specified class in
                    // the abbreviation definition file - when this is the case, use the one from the abbreviation definition file
                    if (Sgroup.GetAbbreviationWithDisplayName(theName, superatomClassName, true, mol) != null)
                    {
                        curSuperAtom.DisplayName = theName;
                    }
                    curSuperAtom.ThreeLetterDisplay = forceThreeLetter;
                    // An abbreviation with no class name takes the one derived from the superatom.
                    // An abbreviation whose class is "HELM-AA" is also given that derived class.
                    if (abbrev.ClassName == null || abbrev.ClassName.Length <= 0)
                    {
                        abbrev.ClassName = superatomClassName;
                    }
                    if (abbrev.ClassName.Equals("HELM-AA"))
                        abbrev.ClassName = superatomClassName;
                }

                if (isForButton)
                {
                    this.Editor.MoleculeButtonHeadlessRenderer.Preferences.BackColor = Color.Transparent;
                    this.Editor.MoleculeButtonHeadlessRenderer.Preferences.LeavingGroupDisplay = false;
                }
                else
                {
                    lock (rendererLock)
                    {
                        mol.SetAttachmentPoints();
                        theHeadlessRenderer.Preferences.BackColor = Color.LightYellow;
                        bmp = theHeadlessRenderer.PaintMolecule(mol, 85, 65, false);
                    }
                }

                // Three entries; index 1 is the molecule read back by the Find methods.
                ArrayList notes = new ArrayList(3);
                notes.Add(bmp);
                notes.Add(mol);
                notes.Add(abbrev);
                item.Tag = notes;

                // The pseudoatom name is preferred; without one the display name becomes the code
                // for both the molecule and its superatom.
                string molName = abbrev.PseudoAtomName != null && abbrev.PseudoAtomName.Length > 0 ? abbrev.PseudoAtomName : abbrev.DisplayName;
                mol.PseudoatomCode = molName;
                if (curSuperAtom != null)
                {
                    curSuperAtom.PseudoatomCode = molName;
                }

                // Same precedence as in CreateItem: pseudoatom, then star atom, then FULLCTAB.
                string atrt = "FULLCTAB";
                if (abbrev.PseudoAtomName != null && abbrev.PseudoAtomName.Length > 0)
                    atrt = "PSEUDOATOM";
                else if (abbrev.StarAtomName != null && abbrev.StarAtomName.Length > 0)
                    atrt = "STARATOM";
                mol.AbbreviationRepresentationType = atrt;
                if (curSuperAtom != null)
                    curSuperAtom.AbbreviationRepresentationType = atrt;

                // For a star atom, the code set above is replaced by the value from
                // GetStarAtomPseudoatomName.
                if (atrt.Equals("STARATOM"))
                {
                    mol.PseudoatomCode = this.GetStarAtomPseudoatomName(abbrev);
                    if (curSuperAtom != null)
                        curSuperAtom.PseudoatomCode = mol.PseudoatomCode;
                }

                // apply the abbreviation display name
                string abbrevName = theName;
                // Without a name, the item label is unchanged and the molecule is named after the
                // abbreviation's display name instead.
                if (abbrevName != null && abbrevName.Length > 0)
                {
                    item.Text = abbrevName;
                }
                else
                {
                    mol.Name = abbrev.DisplayName;
                }
            }
            return ret;
        }

        /// <summary>
        /// pseudoatomName starts as null, so the first test always holds: the result is
        /// abbrev.DisplayName for any non-null abbreviation, and null otherwise.
        /// </summary>
        protected string GetStarAtomPseudoatomName(CALSARIX.Draw.Utils.Abbreviations.Abbreviation abbrev)
        {
            string pseudoatomName = null;
            if (abbrev != null)
            {
                if (pseudoatomName == null || pseudoatomName.Length == 0 || pseudoatomName.IndexOfAny(checkInvalidCharArray) >= 0)
                {
                    pseudoatomName = abbrev.DisplayName;
                }
            }
            return pseudoatomName;
        }
        /// <summary>
        /// Punctuation set used by GetStarAtomPseudoatomName's test.
        /// </summary>
        protected static char[] checkInvalidCharArray =
            "!@#$%^&*()_-+=[]{}\\|;:'\"<>,./?".ToCharArray();

        /// <summary>
        /// The text being matched; GetNext sets it back to text whenever it restarts a node's scan.
        /// </summary>
        private string pattern;
        /// <summary>
        /// The chain of tree nodes from the search root down to the node whose items are being
        /// scanned; the last entry is the current node.
        /// </summary>
        private ArrayList path;
        /// <summary>
        /// The node holding the last hit of a non-exact GetChild search; GetParentTreeNode falls
        /// back to it when path is null.
        /// </summary>
        private TreeNode currentParent;
        /// <summary>
        /// The last item returned, used by GetNext to resume just after it.
        /// </summary>
        private ListViewItem pathchild;
        /// <summary>
        /// The text of the last new search, which the find-next methods reuse.
        /// </summary>
        private string text;
        /// <summary>
        /// Set only for the duration of FindTemplateInTree and FindNextTemplateInTree, so hits that
        /// carry an Abbreviation are rejected there.
        /// </summary>
        private bool _excludeSequences;

        /// <summary>
        /// The two search modes: EXACTSEARCH compares whole labels case-insensitively, and
        /// SIMILARSEARCH compares only the pattern's length as a case-insensitive prefix.
        /// </summary>
        public const int EXACTSEARCH = 0;
        public const int SIMILARSEARCH = 1;

        /// <summary>
        /// The root node that the current search runs within; ClearSearch and a failed search reset
        /// it.
        /// </summary>
        private TreeNode startNode = null;

        /// <summary>
        /// Finds the item with the text anywhere in the tree(this class). Implements a depth-first search.
        /// </summary>
        /// <param name="searchAll">true for search in template sets and other templates; false for a search only in the template sets.</param>
        public ListViewItem FindNodeInTree(string text, bool searchAll, bool exact, bool usePseudoAtomCode)
        {
            ListViewItem item = null;
            if (text != null && text.Length > 0)
            {
                ///search in tree sets first
                if (searchAll && treeView_set != null)
                {
                    // Each root is searched with a fresh path. startNode records the root of the
                    // last search, for the find-next methods.
                    foreach (TreeNode node in treeView_set.Nodes)
                    {
                        startNode = node;
                        path = null;
                        item = GetChild(text, node, exact, usePseudoAtomCode);
                        if (item != null)
                        {
                            // A rejected hit ends the search in this root; the rest of the root is
                            // not searched, and the search moves on to the next root.
                            if (item != null && _excludeSequences)
                            {
                                if (item.Tag is ICollection)
                                {
                                    foreach (object o in (item.Tag as ICollection))
                                    {
                                        if (o is Abbreviation)
                                        {
                                            item = null;
                                            break;
                                        }
                                    }
                                }
                            }
                            if (item != null)
                                break;
                        }
                    }
                }
                // Reached when the set tree gave nothing or was skipped; personal and user-folder
                // roots are then tried in order.
                if (item == null && treeView1 != null)
                {
                    foreach (TreeNode root in treeView1.Nodes)
                    {
                        startNode = root;
                        path = null;
                        item = GetChild(text, root, exact, usePseudoAtomCode);
                        if (item != null && _excludeSequences)
                        {
                            if (item.Tag is ICollection)
                            {
                                foreach (object o in (item.Tag as ICollection))
                                {
                                    if (o is Abbreviation)
                                    {
                                        item = null;
                                        break;
                                    }
                                }
                            }
                        }
                        if (item != null)
                            break;
                    }
                }
                // A failed search clears the position, so a following find-next does nothing until
                // a new search sets it.
                if (item == null)
                {
                    ClearSearch();
                }
            }
            return item;
        }

        /// <summary>
        /// Finds the next item with the text previously specified in method: TemplateStore.FindNodeInTree()
        /// </summary>
        public ListViewItem FindNextNodeInTree(bool searchAll, bool usePseudoAtomCode)
        {
            ListViewItem item = null;
            int ind = -1;
            if (text != null && text.Length > 0)
            {
                ///search in tree sets first
                if (searchAll && treeView_set != null)
                {
                    // Without a saved root, find-next starts at the first set root.
                    if (startNode == null && treeView_set.Nodes.Count > 0)
                    {
                        startNode = treeView_set.Nodes[0];
                        path = null;
                    }
                    // A startNode that belongs to treeView1 gives -1 here, so the set tree is
                    // skipped and the search goes on in treeView1.
                    ind = treeView_set.Nodes.IndexOf(startNode);
                    int nCount = treeView_set.Nodes.Count;
                    if (ind >= 0)
                    {
                        for (int i = ind; i < nCount; i++)
                        {
                            startNode = treeView_set.Nodes[i];
                            item = GetNext(usePseudoAtomCode);
                            if (item != null) break;
                            // Clearing path makes GetNext start a new scan from the top of the
                            // next root.
                            path = null;
                        }
                        // Nothing found in the set tree, so the position is dropped before
                        // treeView1 is searched.
                        if (item == null) startNode = null;
                    }
                }
                if (item == null && treeView1 != null)
                {
                    // startNode may still point into the set tree here. The search then restarts
                    // from the first root of this tree.
                    if (startNode == null || treeView1.Nodes.IndexOf(startNode) < 0)
                    {
                        startNode = treeView1.Nodes[0];
                        path = null;
                    }
                    ind = treeView1.Nodes.IndexOf(startNode);
                    int nCount = treeView1.Nodes.Count;
                    for (int i = ind; i < nCount; i++)
                    {
                        startNode = treeView1.Nodes[i];
                        item = GetNext(usePseudoAtomCode);
                        if (item != null) break;
                        path = null;
                    }
                }
                if (item == null)
                {
                    ClearSearch();
                }
            }
            return item;
        }

        /// <summary>
        /// Only search in the template sets.
        /// </summary>
        public ListViewItem FindNodeInToolbar(string text, bool exact, bool usePseudoAtomCode)
        {
            ListViewItem item = null;
            if (text != null && text.Length > 0 && treeView_set != null)
            {
                // Returns the first hit in set-root order.
                foreach (TreeNode node in treeView_set.Nodes)
                {
                    startNode = node;
                    path = null;
                    item = GetChild(text, node, exact, usePseudoAtomCode);
                    if (item != null) break;
                }
                if (item == null)
                {
                    ClearSearch();
                }
            }
            return item;
        }

        /// <summary>
        /// Only search in the template sets.
        /// </summary>
        public ListViewItem FindNodeInToolbar(string text, string templateGroupName, bool exact, bool usePseudoAtomCode)
        {
            ListViewItem item = null;
            if (text != null && text.Length > 0 && treeView_set != null)
            {
                foreach (TreeNode node in treeView_set.Nodes)
                {
                    // Only the first root whose text equals the group name is searched; when none
                    // matches, the result is null.
                    if (node.Text.Equals(templateGroupName))
                    {
                        startNode = node;
                        path = null;
                        item = GetChild(text, node, exact, usePseudoAtomCode);
                        break;
                    }
                }
                if (item == null)
                {
                    ClearSearch();
                }
            }
            return item;
        }

        /// <summary>
        /// Finds the next item with the text previously specified in method: TemplateStore.FindNodeInToolbar()
        /// </summary>	
        public ListViewItem FindNextNodeInToolbar(bool exact, bool usePseudoAtomCode)
        {
            ListViewItem item = null;
            int ind = -1;
            if (text != null && text.Length > 0 && treeView_set != null)
            {
                // The same resume logic as the set-tree part of FindNextNodeInTree.
                if (startNode == null && treeView_set.Nodes.Count > 0)
                {
                    startNode = treeView_set.Nodes[0];
                    path = null;
                }
                ind = treeView_set.Nodes.IndexOf(startNode);
                int nCount = treeView_set.Nodes.Count;
                if (ind >= 0)
                {
                    for (int i = ind; i < nCount; i++)
                    {
                        startNode = treeView_set.Nodes[i];
                        item = GetNext(usePseudoAtomCode);
                        if (item != null) break;
                        path = null;
                    }
                    // Leaves no saved root, so the following ClearSearch wipes the position.
                    if (item == null) startNode = null;
                }
                if (item == null)
                {
                    ClearSearch();
                }
            }
            return item;
        }

        /// <summary>
        /// Finds the next item with the text previously specified in method: TemplateStore.FindNodeInToolbar()
        /// </summary>	
        public ListViewItem FindNextNodeInToolbar(string templateGroupName, bool exact, bool usePseudoAtomCode)
        {
            ListViewItem item = null;
            // Continues only while the saved root is the named group; otherwise null is returned
            // and the search state is kept.
            if (text != null && text.Length > 0 && startNode != null && startNode.Text.Equals(templateGroupName))
            {
                item = GetNext(usePseudoAtomCode);
                if (item != null) return item;
                path = null;
                startNode = null;
                ClearSearch();
            }
            return item;
        }

        /// <summary>
        /// Searches all trees.
        /// </summary>
        public CALSARIX.Draw.Chemistry.Molecule FindTemplateInTree(string text, bool searchAll, bool exact, bool usePseudoAtomCode)
        {
            // Abbreviation-backed items are left out while this search runs, and the flag is reset
            // right after the call.
            this._excludeSequences = true;
            ListViewItem item = FindNodeInTree(text, searchAll, exact, usePseudoAtomCode);
            this._excludeSequences = false;
            if (item != null)
            {
                if (item.Tag != null && item.Tag is ArrayList)
                {
                    // Index 1 of an item's Tag holds its molecule in every Tag layout built by
                    // FillTag.
                    return (Molecule)((ArrayList)item.Tag)[1];
                }
            }
            return null;
        }

        /// <summary>
        /// Finds the next item with the text previously specified in method: TemplateStore.FindTemplateInTree()
        /// </summary>
        public CALSARIX.Draw.Chemistry.Molecule FindNextTemplateInTree(bool searchAll, bool usePseudoAtomCode)
        {
            // Items carrying an Abbreviation are excluded as in FindTemplateInTree.
            this._excludeSequences = true;
            ListViewItem item = FindNextNodeInTree(searchAll, usePseudoAtomCode);
            this._excludeSequences = false;
            if (item != null)
            {
                if (item.Tag != null && item.Tag is ArrayList)
                {
                    return (Molecule)((ArrayList)item.Tag)[1];
                }
            }
            return null;
        }

        /// <summary>
        /// Searches only in the template sets.
        /// </summary>
        public CALSARIX.Draw.Chemistry.Molecule FindTemplateInToolbar(string text, bool exact, bool usePseudoAtomCode)
        {
            // Unlike the tree variants, toolbar searches do not exclude abbreviation items.
            ListViewItem item = FindNodeInToolbar(text, exact, usePseudoAtomCode);
            if (item != null)
            {
                if (item.Tag != null && item.Tag is ArrayList)
                {
                    return (Molecule)((ArrayList)item.Tag)[1];
                }
            }
            return null;
        }

        /// <summary>
        /// Searches only in the template sets.
        /// </summary>
        public CALSARIX.Draw.Chemistry.Molecule FindTemplateInToolbar(string text, string templateGroupName, bool exact, bool usePseudoAtomCode)
        {
            ListViewItem item = FindNodeInToolbar(text, templateGroupName, exact, usePseudoAtomCode);
            if (item != null)
            {
                if (item.Tag != null && item.Tag is ArrayList)
                {
                    return (Molecule)((ArrayList)item.Tag)[1];
                }
            }
            return null;
        }

        /// <summary>
        /// Finds the next item with the text previously specified in method: TemplateStore.FindTemplateInToolbar()
        /// </summary>
        public CALSARIX.Draw.Chemistry.Molecule FindNextTemplateInToolbar(string templateGroupName, bool exact, bool usePseudoAtomCode)
        {
            ListViewItem item = FindNextNodeInToolbar(templateGroupName, exact, usePseudoAtomCode);
            if (item != null)
            {
                if (item.Tag != null && item.Tag is ArrayList)
                {
                    return (Molecule)((ArrayList)item.Tag)[1];
                }
            }
            return null;
        }

        /// <summary>
        /// Finds the next item with the text previously specified in method: TemplateStore.FindTemplateInToolbar()
        /// </summary>
        public CALSARIX.Draw.Chemistry.Molecule FindNextTemplateInToolbar(bool exact, bool usePseudoAtomCode)
        {
            ListViewItem item = FindNextNodeInToolbar(exact, usePseudoAtomCode);
            if (item != null)
            {
                if (item.Tag != null && item.Tag is ArrayList)
                {
                    return (Molecule)((ArrayList)item.Tag)[1];
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the node that holds the item found last. That is the deepest node in path, or
        /// currentParent when path is null, and only if its Tag lists the item; otherwise null. A
        /// call when both path and currentParent are null throws.
        /// </summary>
        public TreeNode GetParentTreeNode(ListViewItem item)
        {
            TreeNode node;
            if (path != null)
            {
                node = path[path.Count - 1] as TreeNode;
            }
            else
            {
                node = currentParent;
            }
            // A node whose Tag is null, or does not contain the item, gives null.
            if (node.Tag != null && (node.Tag as ArrayList).Contains(item))
                return node;
            return null;
        }

        /// <summary>
        /// Resets the position so the next find-next has nothing to continue from; text and pattern
        /// are kept.
        /// </summary>
        private void ClearSearch()
        {
            path = null;
            pathchild = null;
            startNode = null;
        }

        /// <summary>
        /// Resumes the saved search in startNode. Without a path it starts at startNode's first
        /// child; otherwise it continues right after pathchild in the deepest node of path.
        /// </summary>
        private ListViewItem GetNext(bool usePseudoAtomCode)
        {
            // A path of null means a new root: scanning begins at startNode itself.
            if (path == null)
            {
                path = ArrayList.Synchronized(new ArrayList(10));
                path.Add(startNode);
            }
            int i = -1;
            // i stays -1 when there is no previous hit or the hit is no longer in that node's
            // list. Search then scans the node from its first child.
            if (pathchild != null)
            {
                TreeNode top = (TreeNode)path[path.Count - 1];
                if (top.Tag != null)
                {
                    i = (top.Tag as ArrayList).IndexOf(pathchild);
                }
            }
            if (pattern == null) pattern = string.Empty;
            // On a fresh scan the pattern is reset to the text of the last new search.
            if (i == -1) pattern = text;
            // The search mode is SIMILARSEARCH, so a find-next call always uses prefix matching,
            // even when the first search was exact.
            pathchild = Search(i, SIMILARSEARCH, usePseudoAtomCode);
            return pathchild;
        }

        /// <summary>
        /// Tries an exact, case-insensitive match first. When exact is false, the similar search
        /// runs either way and its result replaces the exact hit, so the first prefix match in
        /// depth-first order wins. On a hit, currentParent records the node that holds the item and
        /// path keeps the chain of nodes down to it.
        /// </summary>
        public ListViewItem GetChild(string name, TreeNode searchRoot, bool exact, bool usePseudoAtomCode)
        {
            // Each call starts a new search: text and pattern are replaced and path restarts at
            // searchRoot.
            text = name;
            pattern = name;
            if (path != null)
            {
                path.Clear();
            }
            else
            {
                path = ArrayList.Synchronized(new ArrayList(10));
            }
            path.Add(searchRoot);
            // The exact pass runs first; with exact set, its result, possibly null, is final.
            pathchild = Search(-1, EXACTSEARCH, usePseudoAtomCode);
            if (exact == true)
            {
                return pathchild;
            }
            else if (pathchild == null)
            {
                if (path == null)
                {
                    path = ArrayList.Synchronized(new ArrayList(10));
                }
                else
                {
                    path.Clear();
                }
                path.Add(searchRoot);
                pathchild = Search(-1, SIMILARSEARCH, usePseudoAtomCode);
            }
            else
            {
                if (path == null)
                {
                    path = ArrayList.Synchronized(new ArrayList(10));
                }
                else
                {
                    path.Clear();
                }
                path.Add(searchRoot);
                pathchild = Search(-1, SIMILARSEARCH, usePseudoAtomCode);
                // currentParent is set only in this branch, after an exact hit was replaced by the
                // prefix search.
                currentParent = path[path.Count - 1] as TreeNode;
            }
            return pathchild;
        }

        /// <summary>
        /// Depth-first scan of the last node in path, without climbing back up. Children are
        /// numbered items first, then subnodes: with 3 items and 2 subnodes, indices 0 to 2 are
        /// items and 3 and 4 are subnodes. On a hit, path ends at the node that holds it; a subtree
        /// without a hit is popped off again.
        /// </summary>
        private ListViewItem SearchImpl(int i, int searchMode, bool usePseudoAtomCode)
        {
            int n = path.Count;
            //Get top node in path
            TreeNode top = path[n - 1] as TreeNode;

            ListViewItem item = null;
            //Get the number of children of the top node in path
            int childCount = top.Nodes.Count;
            // Items in the Tag come before subnodes, so a node's own items are matched before
            // anything deeper.
            if (top.Tag != null)
            {
                childCount += (top.Tag as ArrayList).Count;
            }

            // The prefix compare covers exactly the pattern's length: "ben" matches "Benzene", and
            // "benzene" does not match "ben".
            int length = pattern.Length;
            //For each child of top, do the following:
            for (i++; i < childCount; i++)
            {
                // Items are cast to PathListViewItem, so every entry in a filled Tag must be one.
                if (top.Tag != null && i < (top.Tag as ArrayList).Count)
                {
                    PathListViewItem child = (PathListViewItem)((top.Tag as ArrayList)[i]);
                    string s = child.Text;
                    if (usePseudoAtomCode)
                    {
                        // With pseudoatom codes on, items without a molecule or with an empty code
                        // are skipped entirely.
                        if (child.Molecule != null && child.Molecule.PseudoatomCode.Length > 0)
                        {
                            s = child.Molecule.PseudoatomCode;
                        }
                        else
                        {
                            continue;
                        }
                    }
                    //check if the item name is the same as pattern
                    if (searchMode == SIMILARSEARCH && string.Compare(pattern, 0, s, 0, length, true) == 0)
                    {
                        // The first item in scan order that matches wins.
                        item = child;
                        break;
                    }
                    else if (searchMode == EXACTSEARCH && pattern.ToUpper().Equals(s.ToUpper()))
                    {
                        item = child;
                        break;
                    }
                }
                else
                {
                    // Turns the combined index back into a subnode index by subtracting the item
                    // count.
                    int j = i;

                    if (top.Tag != null)
                    {
                        j -= (top.Tag as ArrayList).Count;
                    }
                    TreeNode child = top.Nodes[j];

                    //push that child node onto path
                    path.Add(child);
                    //recursively call SearchImpl on that child node
                    item = SearchImpl(-1, searchMode, usePseudoAtomCode);
                    // item != null, find it
                    if (item != null)
                        break;
                    else
                        //item == null, pop the last item in path
                        path.Remove(child);
                } //if(top.Tag != null ..
            }
            // Null when nothing at or below this node matched.
            return item;
        }

        /// <summary>
        /// Same scan as SearchImpl, then climbs. When the current node has no more hits, it resumes
        /// in its parent after that node's position, and so on up to the root in path[0]. The
        /// search never leaves the start root.
        /// </summary>
        private ListViewItem Search(int i, int searchMode, bool usePseudoAtomCode)
        {
            int n = path.Count;
            //Get top node in path
            TreeNode top = path[n - 1] as TreeNode;

            ListViewItem item = null;
            //Get the number of children of the top node in path
            int childCount = top.Nodes.Count;
            if (top.Tag != null)
            {
                childCount += (top.Tag as ArrayList).Count;
            }

            int length = pattern.Length;
            //For each child of top, do the following:
            for (i++; i < childCount; i++)
            {
                // The loop body is identical to SearchImpl's, so both modes match items in the
                // same way.
                if (top.Tag != null && i < (top.Tag as ArrayList).Count)
                {
                    PathListViewItem child = (PathListViewItem)((top.Tag as ArrayList)[i]);
                    string s = child.Text;
                    if (usePseudoAtomCode)
                    {
                        if (child.Molecule != null && child.Molecule.PseudoatomCode.Length > 0)
                        {
                            s = child.Molecule.PseudoatomCode;
                        }
                        else
                        {
                            continue;
                        }
                    }
                    //check if the item name is the same as pattern
                    if (searchMode == SIMILARSEARCH && string.Compare(pattern, 0, s, 0, length, true) == 0)
                    {
                        item = child;
                        break;
                    }
                    else if (searchMode == EXACTSEARCH && pattern.ToUpper().Equals(s.ToUpper()))
                    {
                        item = child;
                        break;
                    }
                }
                else
                {
                    int j = i;

                    if (top.Tag != null)
                    {
                        j -= (top.Tag as ArrayList).Count;
                    }
                    TreeNode child = top.Nodes[j];

                    //push that child node onto path
                    path.Add(child);
                    //recursively call SearchImpl on that child node
                    item = SearchImpl(-1, searchMode, usePseudoAtomCode);
                    // item != null, find it
                    if (item != null)
                        break;
                    else
                        //item == null, pop the last item in path
                        path.Remove(child);
                } //if(top.Tag != null ..
            }

            // Climbs one level per round while nothing is found and the current node is not the
            // root.
            while (item == null && n > 1)
            {
                TreeNode old = path[n - 2] as TreeNode;
                // Position of the finished node among its parent's children. Example: the parent
                // holds 2 items and the finished node is its first subnode, so index is 0 + 2 = 2
                // and the scan resumes at index 3, the parent's second subnode.
                int index = old.Nodes.IndexOf(top);
                if (old.Tag != null)
                {
                    index += (old.Tag as ArrayList).Count;
                }
                path.Remove(top);
                // path now ends at the parent, so SearchImpl scans the parent's remaining children
                // from index + 1.
                item = SearchImpl(index, searchMode, usePseudoAtomCode);
                if (item == null)
                {
                    n--;
                    // One level higher for the next round; n has dropped by one to match.
                    top = (top.Parent);
                }
            }

            // A hit leaves path pointing to the node that holds it, ready for GetNext to continue.
            return item;
        }
    }
}
