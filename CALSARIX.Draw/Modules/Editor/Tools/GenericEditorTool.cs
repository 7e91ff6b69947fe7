using System;
using System.ComponentModel;
using System.Collections;
using System.Drawing;
using CALSARIX.Draw.Foundation;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Chemistry;
using System.Windows.Forms;
using CALSARIX.Draw.Interfaces;
using CALSARIX.Draw.Gui;
using CALSARIX.Draw.Chemistry.IO;
using CALSARIX.Draw.Utils;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Collections.Generic;
using TD.SandBar;
namespace CALSARIX.Draw.Modules.Editor.Tools
{

    [EditorBrowsable(EditorBrowsableState.Never)]
    [SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly", Justification = "Overrided in sub-class")]
    public abstract class GenericEditorTool : CanvasAdapter, IDisposable, ICommandHandler, IUpdater, IControlHolder
    {
        /// <summary>
        /// Start values for the running extent used by getRectangle; min begins high and max low so
        /// the first point replaces them.
        /// </summary>
        internal int minX = 1000;
        internal int minY = 1000;
        internal int maxX = 0;
        internal int maxY = 0;
        ButtonItemBase button;
        protected internal bool stopMultiLoop = false;
        bool calledFromMultiTool = false; // Ability to delegate standard event handling to a shared set of MultiTools.
        [CleanupHint(CleanupHint.Hint.NoChange)]
        internal Hashtable menuItems = null; // key = event type(mp,mr,mpo,mro)
        Hashtable activeMenuItems = null; // key = object type(atom,bond,etc...)
        [CleanupHint(CleanupHint.Hint.NoChange)]
        public Hashtable dialogWidgets = null;     // DialogWidgets displayed whenever an object is acted upon by the current tool.
        bool isStaticMenu = false;
        bool bOneTimeInitDone = false;
        [CleanupHint(CleanupHint.Hint.NoChange)]
        public NodeProperty[] NoObjectsHandled = new NodeProperty[] { };
        bool HighlightingEnabled = true;
        [CleanupHint(CleanupHint.Hint.NoChange)]
        public string[] UpdateableCmds = new String[] { };
        [CleanupHint(CleanupHint.Hint.SetNull)]
        protected internal Node childObject; // activeObject's sub-object, i.e. atom, bond
        protected internal Canvas _theCanvas;
        protected internal MouseEventArgs event_Renamed;   // current event being processed
        [CleanupHint(CleanupHint.Hint.SetNull)]
        internal ArrayList parentCanvasObjects;
        protected internal bool StopMultiLoop;
        [CleanupHint(CleanupHint.Hint.SetNull)]
        protected Atom pickedAtom;
        [CleanupHint(CleanupHint.Hint.SetNull)]
        protected Bond pickedBond;
        [CleanupHint(CleanupHint.Hint.SetNull)]
        protected Molecule pickedMolecule;
        [CleanupHint(CleanupHint.Hint.NoChange)]
        public ArrayList UpdateableWidgets = null;

        private ArrayList controls = null;
        private ArrayList commands = null;

        protected static Font ButtonFont8R = new Font(FontFamily.GenericSansSerif, 8f, FontStyle.Regular);
        protected static Font ButtonFont10R = new Font(FontFamily.GenericSansSerif, 10f, FontStyle.Regular);
        protected static Font ButtonFont11R = new Font(FontFamily.GenericSansSerif, 11f, FontStyle.Regular);

		public abstract NodeProperty[] HandledObjectTypes { get; }

        #region Logic Mouse Wheel
        public override bool MouseWheel(MouseEventArgs e, Canvas canvas)
        {
            // The wheel is handled only when the editor is an EditorModule, which scrolls the
            // view.
            return GenericEditor is EditorModule && ((EditorModule)GenericEditor).WheelScroll(e);
        }
        #endregion

        internal virtual void ResetDuringInit(bool b) { }
        public virtual bool CanResetToDefaultToolAfterUsingAnotherTool
        {
            get{return true;}
        }
        public virtual void RunBeforeAction(object sender, EventArgs e)
        {
        }
        public virtual void RunAfterAction(object sender, EventArgs e)
        {
        }

        internal virtual ButtonItemBase Button
        {
            set { this.button = value; }
            get { return this.button; }
        }

        public void PushButton()
        {
            if (Button != null)
            {
                if (Button is CALSARIX.Draw.Editor.Gui.SandBarMultiButton)
                {
                    ((CALSARIX.Draw.Editor.Gui.SandBarMultiButton)Button).DisplayIconForTool(this); //Set appropriate tool image on tool bar.
                }
                Button.Checked = true;
            }
        }
        /// <summary>
        /// Return non null checks the customization to see if there is alt file to use for the tool
        /// </summary>
        public virtual string CustomFileName
        {get {return null;}
            set{}}

        #region Rectangle Functions
        /// <summary>
        /// Grows the tracked extent to include the point and returns it with a 10-pixel margin on
        /// every side. Example: after points (50,60) and (80,90) the result is (40,50) with size 50
        /// x 50.
        /// </summary>
        internal virtual Rectangle getRectangle(MouseEventArgs e)
        {
            minX = Math.Min(minX, e.X);
            minY = Math.Min(minY, e.Y);
            maxX = Math.Max(maxX, e.X);
            maxY = Math.Max(maxY, e.Y);
            // The initial 1000/0 extent is a sentinel. A first point beyond 1000 keeps minX or
            // minY at 1000 until resetRectangle is called.
            return new Rectangle(minX - 10, minY - 10, maxX - minX + 20, maxY - minY + 20);
        }
        internal virtual Rectangle getRectangle(int x, int y)
        {
            minX = Math.Min(minX, x);
            minY = Math.Min(minY, y);
            maxX = Math.Max(maxX, x);
            maxY = Math.Max(maxY, y);
            return new Rectangle(minX - 10, minY - 10, maxX - minX + 20, maxY - minY + 20);
        }
        /// <summary>
        /// Restores the sentinel extent; call this before tracking a new region, or the old points
        /// stay in the union.
        /// </summary>
        internal virtual void resetRectangle()
        {
            minX = 1000;
            minY = 1000;
            maxX = 0;
            maxY = 0;
        }
        #endregion
        #region for tempLabel class
        public virtual bool IsInEditingObjectMode()
        {
            return false;
        }
        #endregion
        #region highlighting on/off

        public virtual bool Highlighting
        {
            get { return HighlightingEnabled; }
            set { HighlightingEnabled = value; }
        }
        #endregion

        #region CalledFromMultiTool

        public bool CalledFromMultiTool
        {
            set { this.calledFromMultiTool = value; }
            get { return this.calledFromMultiTool; }
        }
        #endregion

        protected internal Canvas TheCanvas
        {
            get
            {
                Canvas result = this._theCanvas;
                if (result == null)
                {
                    // Falls back to the editor's renderer when no canvas was assigned, so this can
                    // still be null outside an EditorModule.
                    if (this.GenericEditor != null && this.GenericEditor is EditorModule && ((EditorModule)this.GenericEditor).Renderer != null)
                    {
                        result = ((EditorModule)this.GenericEditor).Renderer;
                    }
                }
                return result;
            }
            set
            {
                this._theCanvas = value;
            }
        }

        private GenericEditorTool()
        {
        }

        protected GenericEditorTool(GenericEditorModule ed,
                           Node n)
        {
            this.GenericEditor = ed;

            if (activeMenuItems != null)
            {
                activeMenuItems.Clear();
            }
        }

        /// <summary>
        /// Called automatically by the editor integrator implementor to queuery if the one time init has been performed.
        /// 
        /// This is generally called after the tool has been added to a panel.
        /// </summary>
        /// <returns></returns>
        public bool OneTimeInitHasBeenDone {

            get
            {
                return bOneTimeInitDone;
            }
        }

        public override bool ObjectEntered(MouseEventArgs e, CanvasObject canvasObject)
        {
            if (Highlighting)
            {
                canvasObject.Highlight = true;
                return true;
            }
            else
                return false;
        }

        public bool HighlightFragmentOnObjectEntered(MouseEventArgs e, CanvasObject canvasObject)
        {
            // Looks for the enclosing fragment first, then a fragment group, then a sequence; the
            // first one found wins.
            ChemObject enclosingObject = (ChemObject)canvasObject.GetRenderedOfType(typeof(Fragment));
            if (enclosingObject == null)
            {
                enclosingObject = (ChemObject)canvasObject.GetRenderedOfType(typeof(FragmentGroup));
            }

            if (enclosingObject == null)
            {
                enclosingObject = (ChemObject)canvasObject.GetRenderedOfType(typeof(Sequence));
            }

            /*
             * "Control key disable:
             * we are pressing Control key
             * it's NOT a highlighted object
             * it's NOT a selected object
             */
            if (enclosingObject != null
                && ((System.Windows.Forms.Control.ModifierKeys & Keys.Control) == 0)
                && !canvasObject.Selected
                && (canvasObject.RealRenderedObject == null))
            {
                Highlighting = false;
            }
            else
            {
                Highlighting = true;
            }

            if (Highlighting)
            {
                canvasObject.Highlight = true;
                return true;
            }
            else
            {
                return false;
            }
        }

        public override bool ObjectExited(MouseEventArgs e, CanvasObject canvasObject)
        {
            bool s = canvasObject.Highlighted;
            canvasObject.Highlight = false;
            return s;
        }

        /// <summary>
        /// Clears the highlight on the first enclosing fragment, root fragment group or sequence
        /// that is highlighted, and returns after clearing just one.
        /// </summary>
        public bool UnHighlightFragmentOnObjectExited(MouseEventArgs e, CanvasObject canvasObject)
        {
            Node n = canvasObject.RenderedObject;
            if (n != null)
            {
                Fragment f = (Fragment)n.GetParent(Fragment.OTYPE);
                if (f != null)
                {
                    CanvasObject coFrag = TheCanvas.GetFirstCanvasObjectForNode(f);
                    if (coFrag != null)
                    {
                        if (coFrag.Highlight)
                        {
                            coFrag.Highlight = false;
                            return true;
                        }
                    }
                }
                FragmentGroup fg = FragmentGroup.GetRootFragmentGroup(n);
                if (fg != null)
                {
                    CanvasObject coFrag = TheCanvas.GetFirstCanvasObjectForNode(fg);
                    if (coFrag != null)
                    {
                        if (coFrag.Highlight)
                        {
                            coFrag.Highlight = false;
                            return true;
                        }
                    }
                }
                if (n is SequenceUnit)
                {
                    Sequence s = ((SequenceUnit)n).Sequence;
                    if (s != null)
                    {
                        CanvasObject coFrag = TheCanvas.GetFirstCanvasObjectForNode(s);
                        if (coFrag != null)
                        {
                            if (coFrag.Highlight)
                            {
                                coFrag.Highlight = false;
                                return true;
                            }
                        }
                    }
                }

            }
            return false;
        }

        /// <summary>
        /// A bond takes priority over an atom. Fields that are not reassigned keep their previous
        /// values, so a stale pickedAtom or pickedMolecule can remain when nothing is picked.
        /// </summary>
        public virtual void DeterminePickedObject(CanvasObject canvasObject)
        {
            pickedBond = canvasObject.GetRenderedBond();
            if (pickedBond == null)
            {
                pickedAtom = canvasObject.GetRenderedAtom();
            }

            if (pickedBond != null)
            {
                pickedMolecule = pickedBond.Molecule;
            }
            else
            {
                if (pickedAtom != null)
                {
                    pickedMolecule = pickedAtom.Molecule;
                }
            }
        }

        public override bool MousePressed(MouseEventArgs e, CanvasObject canvasObject)
        {

            DeterminePickedObject(canvasObject);
            // The trigger key is "r" for any button other than left, followed by the event code,
            // e.g. a right press on an object gives "rmpo".
            string keyName = string.Empty;//in c#, undefined is not acceptable
            //take current mouse event information to set keyName properly
            if (e.Button != MouseButtons.Left)
            {
                keyName += "r";
            }

            // Dialog widgets fire before the menu is assembled for the same trigger key.
            FireDialogWidget(e, keyName + "mpo");
            AddMenuItems(keyName + "mpo", e, canvasObject, canvasObject.TheCanvas);
            // 정보를 전달 받아 자신의 부모에 Highlight 처리한다.
            Node n = canvasObject.GetRenderedSgroup();
            Atom atom = canvasObject.GetRenderedAtom();

            // For a multi-end atom, each child atom is secondarily highlighted once and remembered
            // in parentCanvasObjects, so the matching release can undo the highlight.
            if (atom != null && atom.MultiEndAtom)
            {
                foreach (Atom atomInTail in atom.GetChildrenOfType(Atom.OTYPE))
                {
                    CanvasObject ccoAtom = TheCanvas.GetFirstCanvasObjectForNode(atomInTail);

                    if (parentCanvasObjects == null)
                    {
                        parentCanvasObjects = new ArrayList();
                    }

                    // The Contains check stops repeated presses from adding, and later
                    // un-highlighting, the same atom twice.
                    if (!parentCanvasObjects.Contains(atomInTail))
                    {
                        parentCanvasObjects.Add(atomInTail);
                        if (ccoAtom != null)
                        {
                            ccoAtom.Highlight2();
                        }
                    }
                }
            }

            /// not to highlight AtomTags (=ChemText) in DAT mode.
            Node rdoChemText = canvasObject.GetRenderedOfType(typeof(ChemText));

            if (n != null)
            {
                //highlight S-groups in DAT mode
                if ("DAT".Equals(n.GetStringProperty(Sgroup.TYPE)))
                {
                    ArrayList a_nonclonedType = n.ChildrenTypes;
                    if (a_nonclonedType != null)
                    {
                        Hashtable ht_fragment = new Hashtable();
                        for (int i = 0; i < a_nonclonedType.Count; i++)
                        {
                            NodeProperty chType = (NodeProperty)a_nonclonedType[i];
                            ArrayList children = n.GetChildrenOfType(chType);
                            for (int j = 0; j < children.Count; j++)
                            {
                                Node child = (Node)children[j];
                                //if Fragment has all child then highlight whole Fragment
                                Fragment f_in = (Fragment)child.GetParent(Fragment.OTYPE);
                                // ht_fragment caches each fragment's verdict, true for fully
                                // contained and false for partly contained, so each fragment is
                                // scanned only once.
                                if (f_in != null && ht_fragment[f_in] == null)
                                {
                                    bool hasAll = true;
                                    ArrayList atoms = f_in.Atoms;
                                    ArrayList bonds = f_in.Bonds;
                                    if (atoms != null)
                                    {
                                        for (int ai = 0, af = atoms.Count; ai < af; ai++)
                                        {
                                            if (!n.HasChild((Atom)atoms[ai]))
                                            {
                                                hasAll = false;
                                                break;
                                            }
                                        }
                                    }

                                    if (hasAll && bonds != null)
                                    {
                                        for (int bi = 0, bf = bonds.Count; bi < bf; bi++)
                                        {
                                            if (!n.HasChild((Bond)bonds[bi]))
                                            {
                                                hasAll = false;
                                                break;
                                            }
                                        }
                                    }

                                    if (hasAll)
                                    {
                                        ht_fragment[f_in] = true;
                                        if (parentCanvasObjects == null)
                                        {
                                            parentCanvasObjects = new ArrayList();
                                        }
                                        CanvasObject cccf = TheCanvas.GetFirstCanvasObjectForNode(f_in);
                                        if (cccf != null)
                                        {
                                            parentCanvasObjects.Add(f_in);
                                            cccf.Highlight2();
                                        }
                                    }
                                    else
                                    {
                                        ht_fragment[f_in] = false;
                                    }
                                }

                                // This cast is safe to unbox because the block above always stores
                                // a verdict for f_in before this check.
                                if (f_in != null && ((bool)ht_fragment[f_in]) == false)
                                {
                                    if (parentCanvasObjects == null)
                                    {
                                        parentCanvasObjects = new ArrayList();
                                    }
                                    CanvasObject cccAtom = TheCanvas.GetFirstCanvasObjectForNode(child);
                                    if (cccAtom != null)
                                    {
                                        parentCanvasObjects.Add(child);
                                        cccAtom.Highlight2();
                                    }
                                }

                            }
                        }
                    }
                    ArrayList parentSGroups = n.GetParentsOfType(Sgroup.OTYPE);
                    if (parentSGroups != null)
                    {
                        foreach (Sgroup sg in parentSGroups)
                        {
                            CanvasObject coobj = TheCanvas.GetFirstCanvasObjectForNode(sg);
                            if (parentCanvasObjects == null)
                            {
                                parentCanvasObjects = new ArrayList();
                            }
                            parentCanvasObjects.Add(sg);
                            // coobj is null when the parent S-group has no canvas object.
                            if (coobj != null)
                            {
                                coobj.Highlight2();
                            }
                        }
                    }
                }
                // When the object belongs to an S-group the press counts as handled even if it is
                // not a DAT group.
                return true;
            }
            else if (rdoChemText != null)
            {
                Atom at = (Atom)rdoChemText.GetChild(Atom.OTYPE);
                if (at != null)
                {
                    if (parentCanvasObjects == null)
                    {
                        parentCanvasObjects = new ArrayList();
                    }
                    CanvasObject coobj = TheCanvas.GetFirstCanvasObjectForNode(at);
                    if (coobj != null)
                    {
                        parentCanvasObjects.Add(at);
                        coobj.Highlight2();
                    }
                }
                return true;
            }
            return false;
        }

        public override bool MouseDoubleClick(MouseEventArgs e, Canvas canvas)
        {
            return false;
        }

        public override bool MouseDoubleClick(MouseEventArgs e, CanvasObject o)
        {
            return false;
        }

        public override bool MousePressed(MouseEventArgs e, Canvas canvas)
        {
            string keyName = string.Empty;//in c#, undefined is not acceptable
            //take current mouse event information to set keyName properly
            if (e.Button != MouseButtons.Left)
            {
                keyName += "r";
            }
            FireDialogWidget(e, keyName + "mp");
            AddMenuItems(keyName + "mp", e, null, canvas);
            return false;
        }

        public override bool MouseReleased(MouseEventArgs e, CanvasObject canvasObject)
        {

            // When called from a multi tool, the child object set by the multi tool is kept and
            // not overwritten.
            if (!calledFromMultiTool)
                childObject = canvasObject.RenderedObject;
            string keyName = string.Empty;//in c#, undefined is not acceptable
            //take current mouse event information to set keyName properly
            if (e.Button != MouseButtons.Left)
            {
                keyName += "r";
            }
            FireDialogWidget(e, keyName + "mro");
            bool RenderedAtomTagCheck = true;
            // RenderedAtomTagCheck is always true, so the menu is added for every button.
            if (!(e.Button == MouseButtons.Left)
               | RenderedAtomTagCheck)
            {
                AddMenuItems(keyName + "mro", e, canvasObject, canvasObject.TheCanvas);
            }
            // Undoes the secondary highlights added on press and empties the list, so the next
            // press starts clean; returns true only when something was cleared.
            if (parentCanvasObjects != null && parentCanvasObjects.Count > 0)
            {
                for (int i = 0, pcf = parentCanvasObjects.Count; i < pcf; i++)
                {  //MODEL 객체에 mpo/mro 이벤트가 발생 했을 시에  Parenet 객체에 발생 시킨다.
                    ChemObject n = (ChemObject)parentCanvasObjects[i];
                    CanvasObject coobj = TheCanvas.GetFirstCanvasObjectForNode(n);
                    if (coobj != null)
                    {
                        coobj.Unhighlight2();
                    }
                }
                parentCanvasObjects.Clear();
                return true;
            }

            return false;
        }
        public override bool MouseReleased(MouseEventArgs e, Canvas canvas)
        {
            string keyName = string.Empty;//in c#, undefined is not acceptable
            //take current mouse event information to set keyName properly
            if (e.Button != MouseButtons.Left)
            {
                keyName += "r";
            }
            FireDialogWidget(e, keyName + "mr");
            AddMenuItems(keyName + "mr", e, null, canvas);
            if (parentCanvasObjects != null && parentCanvasObjects.Count > 0)
            {
                for (int i = 0, pcf = parentCanvasObjects.Count; i < pcf; i++)
                {  //MODEL 객체에 mpo/mro 이벤트가 발생 했을 시에  Parenet 객체에 발생 시킨다.
                    ChemObject n = (ChemObject)parentCanvasObjects[i];
                    CanvasObject coobj = canvas.GetFirstCanvasObjectForNode(n);
                    if (coobj != null)
                    {
                        coobj.Unhighlight2();
                    }
                }
                parentCanvasObjects.Clear();
                return true;
            }
            return false;
        }
        /**
         * Event handler for keydown events.
         * @param e keydown MouseEvent
         * @return true if processed by the tool, false otherwise
         */
        public override bool KeyDown(KeyEventArgs e, Canvas canvas)
        {
            FireDialogWidget(e, "kp");
            AddMenuItems("kp", e, null, canvas);
            return false;
        }
        /**
         * Event handler for keyup events.
         * @param e keyup MouseEvent
         * @return true if processed by the tool, false otherwise
         */
        public override bool KeyUp(KeyEventArgs e, Canvas canvas)
        {
            FireDialogWidget(e, "kr");
            AddMenuItems("kr", e, null, canvas);
            return false;
        }

        public override bool KeyDown(KeyEventArgs e, CanvasObject o)
        {
            FireDialogWidget(e, "kpo");
            AddMenuItems("kpo", e, null, TheCanvas);
            return false;
        }

        public override bool KeyUp(KeyEventArgs e, CanvasObject o)
        {
            FireDialogWidget(e, "kro");
            AddMenuItems("kro", e, null, TheCanvas);
            return false;
        }
        /// <summary>
        /// called to determine whether a central canvas object should be highlighted when
        /// a certain GenericEditorTool hovers over it. </summary>
        /// <param name="canvasObject">potential subject of the highlighting (and other actions).</param>
        /// <returns>true, if the highlighting should take place.</returns>
        public override bool ObjectIsHandled(CanvasObject canvasObject)
        {
            NodeProperty[] handledObjectTypesArr = HandledObjectTypes;
            // An object with no rendered model object is always treated as handled.
            if ((handledObjectTypesArr != null) && (canvasObject.RenderedObject != null))
            {
                // This is a reference comparison: returning the NoObjectsHandled array itself
                // means "handle nothing", while an empty array of its own would also match
                // nothing. A null type list means every object is handled.
                if (handledObjectTypesArr != NoObjectsHandled)
                {
                    NodeProperty typeName = canvasObject.RenderedObject.TypeName;
                    for (int i = 0; i < handledObjectTypesArr.Length; i++)
                    {
                        if (handledObjectTypesArr[i].Equals(typeName))
                            return true;
                    }
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Recursively hooks the click on leaf items only. Items with submenus have the handler
        /// removed so that a parent click does not fire it.
        /// </summary>
        private void AddMenuClickEventHandler(ToolStripMenuItem item)
        {
            item.Click -= new EventHandler(menuItem_click);
            var tmpCollection = item.DropDown.Items;
            if (tmpCollection != null)
            {
                for (int i = 0; i < tmpCollection.Count; i++)
                {
                    var tmpMenuItem = tmpCollection[i] as ToolStripMenuItem;
                    // Drop-down entries that are not a ToolStripMenuItem, such as separators, are
                    // skipped.
                    if (tmpMenuItem == null)
                    {
                        continue;
                    }
                    if (tmpMenuItem.HasDropDownItems)
                    {
                        AddMenuClickEventHandler(tmpMenuItem);
                    }
                    else
                    {
                        tmpMenuItem.Click += new EventHandler(menuItem_click);
                    }
                }
            }
        }

        /// <summary>
        /// Called by tool when it has become the active tool and it should do any consistency checking since it may have had
        /// another tools object being manipulated.
        /// All repeat calls to init have already be filtered (but may need to be called the first time in since it may be dymanically configured into
        /// a panel after it is added to the panel)
        /// Generally this does nothing, but is the place to put some code to check that state is still valid since the tool is now active.</summary>
        /// <returns></returns>
        public override bool Init()
        {
            // Click handlers are wired only once. A second pass would attach menuItem_click again
            // to the same leaves and make it fire twice.
            if (OneTimeInitHasBeenDone == false)
            {
                if (menuItems != null)
                {
                    IDictionaryEnumerator enumenum = menuItems.GetEnumerator();
                    while (enumenum.MoveNext())
                    {
                        ArrayList tmpArray = (ArrayList)enumenum.Value;
                        foreach (ToolStripItem menuItem in tmpArray)
                        {
                            if (menuItem is ToolStripMenuItem && (menuItem as ToolStripMenuItem).HasDropDownItems)
                            {
                                AddMenuClickEventHandler(menuItem as ToolStripMenuItem);
                            }
                        }
                    }
                }
                bOneTimeInitDone = true;
            }
            // The active menu is emptied on every activation, so menus left from the previous tool
            // do not show.
            if (activeMenuItems != null)
            {
                activeMenuItems.Clear();
            }

            return true;
        }

        private static string TRIGGER_ALL = "trigger_all";
        /// <summary>
        /// This is a way to a menu item for a particular Event trigger
        /// </summary>
        /// <param name="menuItem"></param>
        /// <param name="trigger">The tool's action triggering event, multiple triggers are permiited at this time
        /// each separated th a comma. If empty then all triggers will cause the menu to be display.
        /// </param>
		public void AddToMenuItems(Component menuItem, String trigger)
        {
            if (menuItems == null)
            {
                menuItems = new Hashtable();
            }
            // An empty trigger registers the item for every event under TRIGGER_ALL. A comma list
            // such as "mp,mr" registers it under each key, ignoring duplicates.
            if (trigger.Length <= 0)
            {
                trigger = TRIGGER_ALL;
            }

            string[] bothtriggers = trigger.Split(',');
            foreach (string trig in bothtriggers)
            {
                if (menuItems.ContainsKey(trig))
                {
                    ArrayList tmpArray = (ArrayList)menuItems[trig];
                    if (tmpArray.IndexOf(menuItem) < 0)
                    {
                        tmpArray.Add(menuItem);
                        menuItems[trig] = tmpArray;
                    }
                }
                else
                {
                    ArrayList tmpArray = new ArrayList();
                    tmpArray.Add(menuItem);
                    menuItems.Add(trig, tmpArray);
                }
            }
            // Only DrawMenuItem gets its click wired here; ToolStripMenuItem submenus are wired in
            // Init.
            if (menuItem is DrawMenuItem)
            {
                ((DrawMenuItem)menuItem).Click += new EventHandler(menuItem_click);
            }

        }

        /// <summary>
        /// This determines which accompanying menu to display when certain actions take place.
        /// the valid set is: null,mpo,mro,mp,mr
        /// the first letter is 'r' for right button otherwise for left button
        /// the second is for object down and obj up
        /// defaults to 'mp'
        /// </summary>
        /// <param name="trigger"></param>
        /// <param name="currentEvent"></param>
        /// <param name="canvasObject"></param>
        /// <param name="canvas"></param>
        public void AddMenuItems(string trigger, EventArgs currentEvent, CanvasObject canvasObject, Canvas canvas)
        {
            if (menuItems != null)
            {
                ArrayList menuToUse = null;
                //Determine the current action which follows a mouse down, mouse up, object up, edit object,etc
                //Object up is the action where an object on the screen has the mouse rolled over it.

                // if there are any menus that do not depend on an event(i.e. menu item trigger null)
                // then add them in any having to do with any particular event.
                if (menuItems.ContainsKey(TRIGGER_ALL))
                {
                    ArrayList allTriggerItems = (ArrayList)menuItems[TRIGGER_ALL];
                    // The TRIGGER_ALL list is copied so AddRange does not add trigger-specific
                    // items to the stored list permanently.
                    menuToUse = allTriggerItems == null ? null : new ArrayList(allTriggerItems);
                }
                if (menuItems.ContainsKey(trigger))
                {
                    if (menuToUse == null)
                    {
                        // Without TRIGGER_ALL items the stored list itself is passed on, so
                        // overrides must not modify it.
                        menuToUse = (ArrayList)menuItems[trigger];
                    }
                    else
                    {
                        menuToUse.AddRange((ArrayList)menuItems[trigger]);
                    }
                }

                // This is called with null when no items match, and overrides must accept a null
                // list.
                AddMenuItemsToPopup(menuToUse, currentEvent, canvasObject, canvas);
            }
        }
        /// <summary>
        /// this routine Adds a dialog widget to a hash table for firing when activity happens
        /// </summary>
        /// <param name="dialogWid">The dialog widget</param>
        /// <param name="trigger">The key 'mpo','mro','mp','mr', another string (maybe other event listenings can be done here
        ///which would require some changes to externals)</param>
        public virtual void AddDialogWidget(DialogWidget dialogWid, string trigger)
        {
            if (dialogWidgets == null)
            {
                dialogWidgets = new Hashtable();
            }
            // As with menu items, a comma-separated trigger registers the widget under each key;
            // unlike AddToMenuItems, an empty string is stored under the empty key rather than for
            // all triggers.
            string[] bothtriggers = trigger.Split(',');
            foreach (string trig in bothtriggers)
            {
                if (dialogWidgets.ContainsKey(trig))
                {
                    ArrayList tmpArray = (ArrayList)dialogWidgets[trig];
                    if (tmpArray.IndexOf(dialogWid) < 0)
                    {
                        tmpArray.Add(dialogWid);
                        dialogWidgets[trig] = tmpArray;
                    }
                }
                else
                {
                    System.Collections.ArrayList DiaArray = new System.Collections.ArrayList();
                    DiaArray.Add(dialogWid);
                    dialogWidgets[trig] = DiaArray;
                }
            }//end foreach(string trig in bothtriggers)
        }

        /// <summary>
        /// This is used to run a particular dialog widget corresponding to the trigger. 
        /// This should be followed by some type of adding the menu so the display still occurs
        /// </summary>
        /// <param name="e"></param>
        /// <param name="trigger"></param>
        public void FireDialogWidget(EventArgs e, string trigger)
        {
            if ((dialogWidgets != null)
               && (trigger != null)
               && dialogWidgets.ContainsKey(trigger))
            {
                ArrayList dialogWidsForTrigger = (ArrayList)dialogWidgets[trigger];
                if (dialogWidsForTrigger != null)
                {
                    for (int j = 0, cnt = dialogWidsForTrigger.Count; j < cnt; j++)
                    {
                        DialogWidget dialogWid = (DialogWidget)dialogWidsForTrigger[j];
                        if (dialogWid != null)
                        {
                            // The sender is always null; widgets receive only the event args.
                            dialogWid.ActionPerformed(null, e);
                        }
                    }
                }
            }
        }

        public virtual void AddMenuItemsToPopup(ArrayList currentMenuItems, EventArgs e, CanvasObject canvasObject, Canvas canvas)
        {
        }

        public virtual void menuItem_click(Object sender, EventArgs e)
        {
        }

        /// <summary>
        /// This clears the active menu or doesn't do anything if the menu is static.
        /// A static menu is one where the Structures tool is used and the user can't use a different menu
        /// </summary>
        public void ClearActiveMenuItems()
        {
            // Static menus keep their items; only dynamic menus are emptied.
            if ((activeMenuItems != null) && (!isStaticMenu))
            {
                activeMenuItems.Clear();
            }
        }

        /// <summary>
        /// Adds a menu item to the active menu items with the object id of the item.
        /// This is only if the menu is not static
        /// </summary>
        /// <param name="menuItem"></param>
        /// <param name="type"></param>
        public virtual void AddToActiveMenuItems(Component menuItem, NodeProperty type)
        {
            if (!isStaticMenu)
            {
                if (activeMenuItems == null)
                {
                    activeMenuItems = new Hashtable();
                }
                ArrayList tmpArray = (ArrayList)activeMenuItems[type];
                if (tmpArray == null)
                {
                    tmpArray = new ArrayList();
                    tmpArray.Add(menuItem);
                    activeMenuItems.Add(type, tmpArray);
                }
                else
                {
                    tmpArray.Add(menuItem);
                }
            }

        }
        /// <summary>    
        /// Updates the menu item state before being displayed
        /// </summary>
        /// <param name="item">The menu being disaplayed to update state accordingly</param>
        /// <param name="selectedObjs">The objects that are in the current selection list</param>
        public virtual void UpdateMenuItemChecked(ToolStripMenuItem item, ArrayList selectedObjs) { }

        /// <summary>
        /// This will show the menu at xCoord, yCoord with the activeMenu items.
        /// This routine will call DisplayMenuItems with isTitle false.
        /// </summary>
        /// <param name="xcoord">x screen position to display menu</param>
        /// <param name="ycoord">y screen position to display menu</param>
        /// <param name="isSubTitle">Specifies type of popup menu (true: normal popup, false: subpopup)</param>
        public virtual void DisplayMenuItems(int xcoord, int ycoord, bool isSubTitle)
        {
            DisplayMenuItems(xcoord, ycoord, isSubTitle, false);
        }
        /// <summary>
        /// This will show the menu at xCoord, yCoord with the activeMenu items
        /// </summary>
        /// <param name="xcoord">x screen position</param>
        /// <param name="ycoord">y screen position</param>
        /// <param name="isSubTitle">Specifies type of popup menu (true: normal popup, false: subpopup)</param>
        /// <param name="isTitle">Specifies type of popup menu (true: using a special menu item as a title, false: no)</param>
        public virtual void DisplayMenuItems(int xcoord, int ycoord, bool isSubTitle, bool isTitle)
        {
            if (GenericEditor.Integrator is IPopupMenu)
            {
                IPopupMenu popup = (GenericEditor.Integrator as IPopupMenu);
                // Inside a multi tool the popup is neither cleared nor shown here, so several
                // tools can add to one shared popup.
                if (!calledFromMultiTool)
                {
                    popup.ClearPopup();
                }
                if (activeMenuItems != null)
                {
                    IEnumerator keys = activeMenuItems.Keys.GetEnumerator();
                    while (keys.MoveNext()){
                        NodeProperty type = (NodeProperty)keys.Current;
                        ArrayList tmpArray = (ArrayList)activeMenuItems[type];
                        if (tmpArray != null)
                        {
                            for (int i = 0; i < tmpArray.Count; i++)
                            {
                                Component menu = (Component)tmpArray[i];
                                popup.AddPopupMenuItem(menu, type.PropertyName, isSubTitle, isTitle);
                            }
                        }
                    }
                }
                if (!calledFromMultiTool)
                {
                    popup.DisplayPopup(GenericEditor.DrawingPanel, xcoord, ycoord);
                }
            }
        }
        /**
         * Return an arraylist of all the selected objects in the whole document that are of a given type.  type variable is an 
         * instance of NodeProperty.
         **/
        public static ArrayList GetSelectedObjectsOfGivenType(Canvas canvas, NodeProperty type)
        {
            ArrayList objList = canvas.CanvasObjects;
            ArrayList choice = new ArrayList();
            if (objList != null)
            {
                for (int cit = 0, citCnt = objList.Count; cit < citCnt; cit++)
                {
                    CanvasObject currObj = (CanvasObject)objList[cit];
                    // Selected objects of the exact type are gathered once each, and so are the
                    // matching children of a selected fragment. Members of a contracted
                    // abbreviation are always skipped.
                    if ((currObj.RenderedObject != null) && (currObj.RenderedObject.TypeName.Equals(type) && currObj.Selected))
                    {
                        if ((choice.IndexOf(currObj.RenderedObject) < 0) && !Sgroup.ObjectInContractedAbbrev(currObj.RenderedObject))
                        {
                            choice.Add(currObj.RenderedObject);
                        }
                    }
                    else if ((currObj.RenderedObject is Fragment) && currObj.Selected)
                    {
                        ArrayList fragmentList = (currObj.RenderedObject as Fragment).GetChildrenOfType(type);
                        if (fragmentList != null)
                        {
                            for (int fit = 0; fit < fragmentList.Count; fit++)
                            {
                                if ((choice.IndexOf(fragmentList[fit]) < 0) && !Sgroup.ObjectInContractedAbbrev((Node)fragmentList[fit]))
                                {
                                    choice.Add(fragmentList[fit]);
                                }
                            }
                        }
                    }
                }
            }
            return choice;
        }

        /// <summary>
        /// Returns the object handled by the tool and represented by the CanvasObject.
        /// Only Certain objects are handled: Atom, Bond, Fragment...
        /// This routine will work as long as it is okay to manipulate the RenderedObject of the CanvasObject
        /// </summary>
        /// <param name="canvObject"></param>
        /// <returns></returns>
        protected ChemGraphicsObject GetChildObjectFromCanvasObject(CanvasObject canvObject)
        {
            ChemGraphicsObject retVal = null;
            if ((canvObject != null) && (canvObject.RenderedObject != null) && (canvObject.RenderedObject is ChemGraphicsObject))
            {
                retVal = (ChemGraphicsObject)canvObject.RenderedObject;
            }
            return retVal;
        }

        public enum ResizeMode
        {
            mode_OFF_OBJ,
            mode_ON_OBJ,
            mode_BEGIN,
            mode_MIDDLE,
            mode_START,
            mode_END,
            mode_CREATION,
            mode_NE,
            mode_SW,
            mode_SE,
            mode_NW,
            mode_North,
            mode_South,
            mode_East,
            mode_West,
            mode_ROTATE,
            mode_CURV_NW,
            mode_CURV_NE,
            mode_CURV_SW,
            mode_CURV_SE,
            mode_BrEnd1,
            mode_BrEnd2,
            mode_BrEnd3,
            mode_BrEnd4
        }

        public static bool IsSideMode(ResizeMode m)
        {
            return (m == GenericEditorTool.ResizeMode.mode_North)
                || (m == GenericEditorTool.ResizeMode.mode_South)
                || (m == GenericEditorTool.ResizeMode.mode_East)
                || (m == GenericEditorTool.ResizeMode.mode_West);
        }
        public static bool IsCornerMode(ResizeMode m)
        {
            return (m == GenericEditorTool.ResizeMode.mode_NW)
                || (m == GenericEditorTool.ResizeMode.mode_NE)
                || (m == GenericEditorTool.ResizeMode.mode_SW)
                || (m == GenericEditorTool.ResizeMode.mode_SE);
        }
        public static bool IsDirectionMode(ResizeMode m)
        {
            return IsSideMode(m) || IsCornerMode(m);
        }

        protected class ResizeHelperReturn
        {
            public Point3d ptLeftBottom;  //!< bounding box for the resized(stretched) parent object
            public Point3d ptRightTop;    //!< arrow
            public PointF labelPoint;
            public double labelHeight;

            public double Width
            {
                get
                {
                    return this.ptRightTop.x - this.ptLeftBottom.x;
                }
            }

            public double Height
            {
                get
                {
                    return this.ptRightTop.y - this.ptLeftBottom.y;
                }
            }
        }

        /// <summary>
        /// Calculate the bouding box args of a resizing node object and surrounding children in tail-diection
        /// depending on the handle mode.
        /// xpressed & ypressed: start of resize
        /// e: current mouse position
        /// Used by EditorResizeSelectDragTool, EditorResizeTool
        /// </summary>
        /// <param name="canvas">canvas</param>
        /// <param name="selectionBounds">original selection bounding box</param>
        /// <param name="mode">direction mode</param>
        /// <param name="e">current mouse position for stretching</param>
        /// <param name="xpressed">start position of this resize</param>
        /// <param name="ypressed">start position of this resize</param>
        /// <returns>
        ///  ptLeftBottom: bounding box for the resized(stretched) parent object,
        ///  ptRightTop: bounding box for the resized(stretched) surrounding children object(s),
        ///  labelPoint: xy for the reaction arrow label,
        ///  labelHeight: reaction arrow label height used for offseting it while stretching
        ///  </returns>
        protected ResizeHelperReturn ResizeHelper(Canvas canvas, BoundingBox selectionBounds, ResizeMode mode, MouseEventArgs e, int xpressed, int ypressed)
        {
            ResizeHelperReturn retVal = new ResizeHelperReturn();

            // These two calls discard their results; the same conversions are repeated through
            // lastx and lasty below.
            canvas.objectx(e.X);
            canvas.objecty(e.Y);
            int lastx = e.X;
            int lasty = e.Y;
            double dmousex = canvas.objectx(xpressed);
            double dmousey = canvas.objecty(ypressed);
            double lastObjX = canvas.objectx(lastx);
            double lastObjY = canvas.objecty(lasty);
            // Screen points are turned into object coordinates before taking the difference, so dx
            // and dy are in object units, rounded to whole numbers.
            int dx = (int)Math.Round(lastObjX - dmousex);
            int dy = (int)Math.Round(lastObjY - dmousey);

            // Anchor point for the eventual Move operation.
            double startx, endx;
            // The handle being dragged moves the "end" edge and the opposite edge stays fixed as
            // the "start" anchor. Any mode not listed, including side modes and North, anchors on
            // the right edge in x.
            switch (mode)
            {
                case ResizeMode.mode_NE:
                case ResizeMode.mode_SE:
                case ResizeMode.mode_East:
                    startx = selectionBounds.Left;
                    endx = selectionBounds.Right;
                    break;
                case ResizeMode.mode_SW:
                case ResizeMode.mode_NW:
                case ResizeMode.mode_South:
                case ResizeMode.mode_West:
                default:
                    startx = selectionBounds.Right;
                    endx = selectionBounds.Left;
                    break;
            }

            double starty, endy;
            // Only NE, NW and North anchor on the top edge; every other mode, including the x-only
            // modes, anchors on the bottom.
            switch (mode)
            {
                case ResizeMode.mode_NE:
                case ResizeMode.mode_NW:
                case ResizeMode.mode_North:
                    starty = selectionBounds.Top;
                    endy = selectionBounds.Bottom;
                    break;
                case ResizeMode.mode_South:
                default:
                    starty = selectionBounds.Bottom;
                    endy = selectionBounds.Top;
                    break;
            }

            double dStretchY = 0;
            // The label offset is a fixed 0.4 angstroms converted to object units.
            retVal.labelHeight = 0.4 / SkcWriter.ANGSTROMS_PER_OBJECT_UNIT;
            //deal with maintaining the bond length with resizing... our algorithm is 
            //to compare the dx with dy. if dx is greater, then try to maintain... else
            //try to maintain width... I THINK there is a provision for this.. in fact
            //i think provisions for lots of aspect ratio.. for now only fixed for bond
            if (mode == ResizeMode.mode_SW || mode == ResizeMode.mode_SE
                || mode == ResizeMode.mode_NW || mode == ResizeMode.mode_NE)
            {//need to maintain same aspect ratio
                // Corner handles keep the selection's width/height ratio. With dx and dy both
                // nonzero the ratio compared is dy / dx, so dx = 7, dy = 3
                // gives 0.43; when either is zero the fallback is aspect - dy + dx, e.g.
                // aspect 2, dx 0, dy 5 gives -3.
                double aspect = selectionBounds.Width / selectionBounds.Height;
                double resize_aspect = dx != 0 && dy != 0 ? (double)dy / dx : (aspect - dy + dx);

                // A resize ratio below the box's ratio lets the vertical drag drive the change and
                // derives the width from it; otherwise the horizontal drag drives it and the
                // height follows.
                if (resize_aspect < aspect)
                {
                    endy += dy;
                    // SE and NW grow both axes in the same sign; NE and SW grow them in opposite
                    // signs, hence the subtraction in the other branch.
                    if (mode == ResizeMode.mode_SE || mode == ResizeMode.mode_NW)
                    {
                        endx += dy * aspect;
                    }
                    else
                    {
                        endx -= dy * aspect;
                    }
                }
                else
                {
                    endx += dx;
                    if (mode == ResizeMode.mode_SE || mode == ResizeMode.mode_NW)
                    {
                        endy += dx / aspect;
                    }
                    else
                    {
                        endy -= dx / aspect;
                    }
                }

                // The label is put one label height beyond the fixed edge: above it for north
                // corners, below it for south corners. Only corner modes set labelPoint.
                switch (mode)
                {
                    case ResizeMode.mode_NE:
                    case ResizeMode.mode_NW:
                        dStretchY = starty + retVal.labelHeight;
                        break;
                    case ResizeMode.mode_SW:
                    case ResizeMode.mode_SE:
                        dStretchY = starty - retVal.labelHeight;
                        break;
                }
                retVal.labelPoint = new PointF((float)startx, (float)dStretchY);
            }
            else if (mode == ResizeMode.mode_North || mode == ResizeMode.mode_South)
            {
                endy += dy;
            }
            else
            {
                endx += dx;
            }

            // Min/max normalise the box, so dragging a handle past the fixed edge flips the box
            // instead of giving a negative width or height.
            retVal.ptLeftBottom = new Point3d(Math.Min(startx, endx), Math.Min(starty, endy));
            retVal.ptRightTop = new Point3d(Math.Max(startx, endx), Math.Max(starty, endy));

            return retVal;
        }

        protected void CheckGraphicalObjectsSingleSelection(ArrayList containedObjects)
        {
            if (containedObjects == null)
            {
                return;
            }

            // Exactly one graphics shape gets the exclusive single-selection mark; any other count
            // clears the mark on all of them.
            if (containedObjects.Count == 1)
            {
                CanvasGraphicsShape cgs = containedObjects[0] as CanvasGraphicsShape;
                if (cgs != null)
                {
                    // highlight selected graphical object exclusively
                    cgs.ToggleIsSingleSelected(true);
                }
            }
            else
            {
                // make sure there is no highlighted objects
                for (int i = 0; i < containedObjects.Count; i++)
                {
                    CanvasGraphicsShape cgs = containedObjects[i] as CanvasGraphicsShape;
                    if (cgs != null)
                    {
                        cgs.ToggleIsSingleSelected(false);
                    }
                }
            }
        }
        public virtual bool IsUpdateableCmd(String cmd)
        {
            {
                if (UpdateableCmds != null)
                {
                    for (int i = 0, im = UpdateableCmds.Length; i < im; i++)
                    {
                        String updateableCmd = UpdateableCmds[i];
                        if (updateableCmd != null)
                        {
                            // The comparison ignores case; a null cmd throws here.
                            if (updateableCmd.ToUpper().Equals((cmd.ToUpper())))
                            {
                                return true;
                            }
                        }
                    }//next i.
                }
                return false;
            }
        }

        /**
         * Allows addition of widgets to a list that gets updated upon request via an update command.
         **/
        public virtual void AddUpdateableWidget(Widget wid)
        {
            if (UpdateableWidgets == null)
            {
                UpdateableWidgets = new ArrayList();
            }
            if (UpdateableWidgets.IndexOf(wid) < 0)
            {
                UpdateableWidgets.Add(wid);
            }
        }

        /**
         * removes a widget previously added
         **/
        public virtual void RemoveUpdateableWidget(Widget wid)
        {
            if ((UpdateableWidgets != null) && UpdateableWidgets.IndexOf(wid) >= 0)
            {
                UpdateableWidgets.Remove(wid);
            }
        }

        /**
         * Called to query for widgets that have been added to the listing of updateable widgets via calls to AddUpdateableWidget
         **/
        public virtual Widget GetUpdateableWidget(String cmd)
        {
            if (UpdateableWidgets != null)
            {
                for (int i = 0, im = UpdateableWidgets.Count; i < im; i++)
                {
                    Widget tempWidget = (Widget)UpdateableWidgets[i];

                    // Unlike IsUpdateableCmd, this comparison is case-sensitive and returns the
                    // first widget that matches.
                    if (String.Compare(cmd, tempWidget.Command, false) == 0)
                    {
                        return tempWidget;
                    }
                }
            }
            return null;
        }

        /**
         * Called when an event is generated from inside of a widget generating that event.
         * this allows use of tools without having to implement a device specific call back.
         **/
        public virtual void CommandPerformed(CommandEventArgs ce)
        {
            System.Console.WriteLine("commandPerformed() method should be implemented in subclass of EditorTool");
        }
        /// <summary>
        /// controls and commands are parallel lists, and the same index links a control to its
        /// command. Duplicate commands are allowed, but lookup and removal only ever see the first
        /// one.
        /// </summary>
        public void AddControl(Component control, string command)
        {
            if (this.controls == null)
            {
                this.controls = new ArrayList();
            }
            if (this.commands == null)
            {
                this.commands = new ArrayList();
            }
            this.controls.Add(control);
            this.commands.Add(command);
        }

        public Component GetControl(string command)
        {
            if (this.commands != null && this.commands.IndexOf(command) >= 0)
            {
                return this.controls[this.commands.IndexOf(command)] as Component;
            }

            return null;
        }

        public void RemoveControl(string command)
        {
            if (this.commands == null)
            {
                return;
            }
            int i = this.commands.IndexOf(command);
            if (i >= 0)
            {
                this.controls.RemoveAt(i);
                this.commands.RemoveAt(i);
            }
        }

        /// <summary>
        /// Make This Tool the Active Tool
        /// </summary>
        public void SetThisTool()
        {
            this.GenericEditor.GenericTool = this;
        }

        /// <summary>
        /// the purpose of this function is to check if the current child or the child's parent is a reagent object.
        /// This is used to determine if the Reagent Properties should be shown in the popup menus or not.
        /// </summary>
        /// <returns>true if child object or one of the child object parents is a reagent object</returns>
        public bool CheckForReagentFragment()
        {
            return CheckForReagentFragment(this.childObject);
        }

        public bool CheckForReagentFragment(Node childObject)
        {
            if (childObject == null)
            {
                return false;
            }
            // Any exception while walking parents is swallowed and reported as "not a reagent".
            try
            {
                if (childObject is Fragment)
                {
                    Fragment f = childObject as Fragment;
                    if (f != null && f.IsReagent)
                    {
                        return true;
                    }
                }
                else if (childObject is Atom || childObject is Bond)
                {
                    Fragment f = childObject.GetParent(Fragment.OTYPE) as Fragment;
                    if (f != null && f.IsReagent)
                    {
                        return true;
                    }

                    // Besides the direct parent fragment, any enclosing fragment flagged as a
                    // reagent counts.
                    var parentFragmentList = childObject.GetParentsOfType(Fragment.OTYPE);
                    if (parentFragmentList != null)
                    {
                        ArrayList reagentFragments = new ArrayList(parentFragmentList.Cast<Fragment>().Where(RF => RF.IsReagent == true).ToList());
                        if (reagentFragments != null && reagentFragments.Count > 0)
                        {
                            return true;
                        }
                    }
                }
                else if (childObject is ReactionArrow)
                {
                    ReactionArrow f = childObject as ReactionArrow;
                    if (f != null)
                    {
                        if (f.ReagentCount > 0)
                        {
                            return true;
                        }
                    }
                }
            }
            catch
            {
            }
            return false;
        }

       protected virtual void Dispose(bool disposing) {

            if (disposing)
            {
                // Disposes every disposable menu item across all trigger lists; an item registered
                // under several triggers is disposed more than once.
                if (menuItems != null)
                {
                    foreach (ArrayList objs in menuItems.Values)
                    {
                        if (objs != null)
                        {
                            foreach (object obj in objs)
                            {
                                if (obj != null && obj is IDisposable)
                                {
                                    (obj as IDisposable).Dispose();
                                }
                            }
                        }
                    }
                    menuItems = null;
                }

                this.UpdateableWidgets = null;
                this.GenericEditor = null;
            }
        }
        public void Dispose()
        {
            Dispose(true);
        }
        internal virtual void CleanupForcibly()
        {
            CleanupForcibly(new ArrayList());
        }
        /// <summary>
        /// recurringSync is passed through to the module cleanup; the subclass hook runs first.
        /// </summary>
        internal void CleanupForcibly(ArrayList recurringSync)
        {
            OnCleanupForcibly();

            CALSARIX.Draw.Modules.Editor.GenericEditorModule.CleanupEditorObjectForcibly(recurringSync, this);
        }

       
        internal virtual void OnCleanupForcibly()
        {
        }
    }
}
