using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Nodes;
using System.Collections;

namespace CALSARIX.Draw.Rendering
{
    /// <summary>
    /// Repository of all objects currently selected in the UI. The object is meant to
    /// speed up search 
    /// </summary>
    public class SelectedObjectsHash : System.IDisposable
    {
        /// <summary>
        /// The canvas is the source for the full rebuild after any unselect.
        /// </summary>
        public SelectedObjectsHash(Canvas canvas)
        {
            this.canvas = canvas;
        }

        #region SetObjectNotification

        /// <summary>
        /// Maps each node TypeName to an ArrayList of the selected nodes of that type.
        /// </summary>
        private Hashtable objectsHash = new Hashtable();
        /// <summary>
        /// Flat list of every selected node, each held at most once.
        /// </summary>
        private ArrayList objectsList = new ArrayList();

        public const int AGESLOT_SELECT = 0;
        public const int AGESLOT_UNSELECT = 1;
        
        /// <summary>
        /// These counters only ever go up, and readers compare them by inequality, so only whether
        /// they changed matters. For example, holding 3 from GetAge while the slot is now 5 means
        /// there were selections in between.
        /// </summary>
        private int[] ages = new int[2];
        private int[] ages_last_read = new int[2];
        private Canvas canvas;

        private ArrayList selected_objects_queue = new ArrayList(); // objects selected since last validation

        /// <summary>
        /// Determines if objects were selected since previous age
        /// </summary>
        /// <param name="prev_age">previous age</param>
        /// <returns>true if objects where selected</returns>
        public bool SelectedSince(int prev_age)
        {
            return prev_age != ages[AGESLOT_SELECT];
        }

        /// <summary>
        /// Determines if objects where unselected since previous age
        /// </summary>
        /// <param name="prev_age">previous age</param>
        /// <returns>true if objects where unselected</returns>
        public bool UnselectedSince(int prev_age)
        {
            return prev_age != ages[AGESLOT_UNSELECT];
        }

        /// <summary>
        /// Notifies UI objects are selected
        /// </summary>
        /// <param name="canvasObject"></param>
        public void CanvasObjectSelected(CALSARIX.Draw.Rendering.CanvasObject canvasObject)
        {
            CALSARIX.Draw.Nodes.Node rendered_object = canvasObject.RenderedObject;
            if (rendered_object != null)
            {
                // Only the node is queued here. It is expanded into its related objects at the
                // next Validate.
                selected_objects_queue.Add(rendered_object);
                AgeUp(AGESLOT_SELECT);
            }
        }

        /// <summary>
        /// Notifies none of the objects are currently selected
        /// </summary>
        /// <param name="canvasObject"></param>
        public void CanvasObjectUnselected(CALSARIX.Draw.Rendering.CanvasObject canvasObject)
        {
            // The argument is not used. Any unselect just bumps the age, which forces a full
            // rebuild on the next read.
            AgeUp(AGESLOT_UNSELECT);
        }

        public void AgeUp(int which) { ages[which]++; }

        public int GetAge(int which) { return ages[which]; }

        /// <summary>
        /// Returns a hashtable of selected objects arrays. The hashtable is indexed by 
        /// object types and the selected objects are accessed via the collection
        /// </summary>
        /// <returns></returns>
        public Hashtable Get() 
        { 
            Validate();
            // Recording the ages read here means the next Get does no work unless a select or
            // unselect has happened since.
            ages_last_read[AGESLOT_SELECT] = ages[AGESLOT_SELECT];
            ages_last_read[AGESLOT_UNSELECT] = ages[AGESLOT_UNSELECT];
            return objectsHash; 
        }

        public ArrayList GetArrayList() 
        { 
            Validate();
            ages_last_read[AGESLOT_SELECT] = ages[AGESLOT_SELECT];
            ages_last_read[AGESLOT_UNSELECT] = ages[AGESLOT_UNSELECT];
            return objectsList; 
        }

        #region SelectionAlghorythm
        private void SelectAbbreviation(Sgroup Sg)
        {
            if (Sg.AtomCount > 0)
            {
                foreach (Atom a in Sg.Atoms)
                {
                    Node n = a;

                    ChemText par1 = n.GetParent(ChemText.OTYPE) as ChemText;
                    if (par1 != null) SelectFoundationObject(par1);

                    ConfigLabel par2 = n.GetParent(ConfigLabel.OTYPE) as ConfigLabel;
                    if (par2 != null) SelectFoundationObject(par2);
                }
            }
        }

        private void SelectSequence(Sequence seq)
        {
            //Atoms are always refrenced by chem objects, no need for more.
            //SequenceUnit are referenced from the Sgroup and directly, add them
            if (seq.SequenceList.Count > 0)
            {
                foreach (SequenceUnit unit in seq.SequenceList)
                    SelectSequenceUnit(unit);
            }
            if (seq.GetChildrenOfType(Chain.OTYPE) != null)
            {
                foreach (Chain ch in seq.GetChildrenOfType(Chain.OTYPE))
                    SelectFoundationObject(ch);
            }

            //select fragments for sequence
            ArrayList frgs = new ArrayList();
            foreach (SequenceUnit unit in seq.SequenceList)
            {
                // Every unit is dereferenced through RelatedAbbrev, but its Fragment may be null.
                // The distinct list ensures a fragment shared by several units is expanded only
                // once.
                Fragment relfrag = unit.RelatedAbbrev.Fragment;
                if (relfrag != null && !frgs.Contains(relfrag))
                {
                    frgs.Add(relfrag);
                }
            }
            foreach (Fragment frag in frgs)
                SelectFoundationObject(frag);
        }

        private void SelectSequenceUnit(SequenceUnit unit)
        {
            SelectFoundationObject(unit);
        }

        private void SelectFragment(Fragment frag)
        {
            ArrayList thisChildTypes = frag.ChildrenTypes;
            if (thisChildTypes != null)
            {
                foreach (NodeProperty p in thisChildTypes)
                {
                    ArrayList thisChildren = frag.GetChildrenOfType(p);
                    if (thisChildren != null)
                    {
                        foreach (Node n in thisChildren)
                            SelectFoundationObject(n);
                    }
                }
            }
        }

        private void SelectFragmentGroup(FragmentGroup fg)
        {
            foreach (CALSARIX.Draw.Nodes.Node n in fg)
                SelectFoundationObject(n);
        }

        /// <summary>
        /// Select object and all of its children recursively and children internal 
        /// list for different types of objects, like atoms. Not terribly complex
        /// but error prone since foundation object hierarchy can change arbitrarily
        /// </summary>
        /// <param name="node"></param>
        private void SelectFoundationObject(CALSARIX.Draw.Nodes.Node node) 
        {
            // Nodes inside a contracted abbreviation are left out, except normal atoms whose
            // sequence parent is a Cys sequence.
            if (Sgroup.ObjectInContractedAbbrev(node))
            {
                // HACK: in documents sequences the isostope notation can be part
                // of the sequence unit in a contracted abbreviation and it still has to be selectable
                bool mustBeSelected = false;
                if (node is Atom && ((node as Atom).Type < PTable.UNQ))
                {
                    Sgroup seqGroup = (node as Atom).GetSequenceParent();
                    if (seqGroup != null && seqGroup.IsCysSequence)
                        mustBeSelected = true;
                }
                 
                if (!mustBeSelected)
                    return;
            }

            // The IndexOf checks keep both collections free of duplicates and are linear scans.
            // The recursion below still runs for a node that was already present.
            if (objectsList.IndexOf(node) < 0) objectsList.Add(node);

            NodeProperty typeName = node.TypeName;
            if (objectsHash[typeName] != null)
            {
                ArrayList objects = (ArrayList)(objectsHash[typeName]);
                if (objects.IndexOf(node) < 0)
                    objects.Add(node);
            } 
            else
            {
                ArrayList value = new ArrayList();
                value.Add(node);
                objectsHash[typeName] = value;
            }

            // now process special objects that hold references to other objects
            Fragment frag = node as Fragment;
            if (frag != null) SelectFragment(frag);

            FragmentGroup fg = node as FragmentGroup;
            if (fg != null) SelectFragmentGroup(fg);

            Sgroup sg = node as Sgroup;
            // Only "SUP" groups pull in the ChemText and ConfigLabel parents of their atoms.
            if (sg != null && sg.Type == "SUP") SelectAbbreviation(sg);

            if (node is Atom)
            {
                ChemText par = node.GetParent(ChemText.OTYPE) as ChemText;
                // For a multi-end atom, every Sgroup parent is selected too.
                if ((node as Atom).MultiEndAtom)
                {
                    ArrayList multi_unit = node.GetParentsOfType(Sgroup.OTYPE);
                    if (multi_unit != null)
                    {
                        foreach (Sgroup multi_gr in multi_unit)
                            SelectFoundationObject(multi_gr);
                    }
                }

                if (par != null) SelectFoundationObject(par);
            }
            if (node is ChemText)
            {
                StereoGroup par = node.GetParent(StereoGroup.OTYPE) as StereoGroup;
                if (par != null) SelectFoundationObject(par);
            }
            if (node is Sequence) SelectSequence(node as Sequence);
        }
        #endregion

        public void Dispose() 
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.objectsHash = null;
                this.objectsList = null;
            }
        }
        #endregion

        #region SelectedObjectsValidation
        /// <summary>
        /// Brings both collections up to date with the ages that have changed since the last Get or
        /// GetArrayList.
        /// </summary>
        private void Validate()
        {
            // An unselect cannot be undone incrementally, so both collections are discarded and
            // rebuilt from every Selected canvas object. That rebuild also covers anything in the
            // queue.
            if (ages_last_read[AGESLOT_UNSELECT] != ages[AGESLOT_UNSELECT])
            {
                objectsHash = new Hashtable();
                objectsList = new ArrayList();

                ArrayList co = canvas.CanvasObjects;
                // With no canvas objects the collections stay empty, and the queue is kept.
                if (co == null) return;

                foreach (CALSARIX.Draw.Rendering.CanvasObject canvasObject in co)
                {
                    if (canvasObject.Selected)
                    {
                        CALSARIX.Draw.Nodes.Node rendered_object = canvasObject.RenderedObject;
                        if (rendered_object != null)
                            SelectFoundationObject(rendered_object);
                    }
                }
            }
            else
            {
                // Only selections happened since the last read, so the queued nodes are added to
                // the existing collections.
                if (ages_last_read[AGESLOT_SELECT] != ages[AGESLOT_SELECT])
                {
                    // walk the selection queue looking for selected objects
                    foreach (CALSARIX.Draw.Nodes.Node node in selected_objects_queue)
                        SelectFoundationObject(node);
                }
            }

            // The queue is emptied after either path, so each queued node is expanded once.
            selected_objects_queue = new ArrayList();
        }
        #endregion
    }
}
