using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Chemistry.IO;
using CALSARIX.Draw.Modules.Editor.Actions;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Utils;

namespace CALSARIX.Draw.Modules.Editor.Actions.Calcs
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class CleanAction : ChemistryAction
    {
        private const string TEMPORARYDATA = "CALSARIXDraw Temporary";
        private const string THICKNESS = "Thickness";
        private const string COLOR = "Color";

        //the parent(s) of the fragment doesn't include in the script execution, we need to save them and add it to the script returned object                 
        //fragParents: hashtable that contains the returned fragment as the key, and an arraylist of all the parents the input fragment had as its value        
        private Hashtable fragParents;

        public CleanAction(GenericEditorModule editor, Widget w)
            : base(editor, w)
        {
        }

        public override void ActionPerformed(object editor, EventArgs action)
        {
            MessageBox.Show(Editor.Integrator as Form,
                "This version of CleanAction is deprecated. Please see your administrator to use RelativeCleanAction instead.",
                Editor.Integrator.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }

        protected Molecule RunScript(Molecule mol, out ArrayList errorFrags)
        {
            // When every bond has zero length there is nothing to measure, so the bond length is
            // not averaged and the clean always works on the selection collection.
            bool noScaleBond = mol.AllBondsWithZeroLength;

            bool cleanSelection = false;
            errorFrags = new ArrayList();

            Editor.CheckAbbreviationsAreValid();
            ArrayList selection = Editor.Selection;
            bool madeSelection = selection != null && selection.Count > 0 ? true : false;
            double bondLength = Editor.Renderer.prefs.StandardBondLength;
            double avgLength = bondLength;

            if (!noScaleBond && madeSelection)
            {
                // work out the average bond length of the structures
                avgLength = mol.AverageBondLength;
                if (avgLength <= 0)
                {
                    avgLength = bondLength;
                }
                else if (madeSelection)
                {
                    double medianLength = mol.MedianBondLength;
                    // The mean and median count as significantly different when they are more than
                    // 10% of the median apart; for example, with a median of 1.0 and a mean of
                    // 1.15 the difference is 0.15 > 0.1.
                    if (medianLength > 0 && Math.Abs(medianLength - avgLength) > medianLength / 10)
                    {
                        // there's a significant difference between mean and median, so it's probably
                        // a small fragment/group looking thing being added to some existing structures.
                        // If the median is less than the target length, and so is the average,
                        // just use the mean & the user's current structures... scale it if it's less
                        // than the mean.
                        if (medianLength < bondLength && avgLength < bondLength)
                        {
                            // Both mean and median are below the target length, so the larger of
                            // the two is used, which keeps the result nearer to the existing
                            // drawing.
                            avgLength = Math.Max(avgLength, medianLength);
                        }
                        // same, but going larger
                        else if (medianLength > bondLength && avgLength > bondLength)
                        {
                            // Both values are above the target length, so the smaller of the two
                            // is used.
                            avgLength = Math.Min(avgLength, medianLength);
                        }
                        else
                        {
                            // there's a mix going on, so the safest default is to clean at exactly the original default bondLength.
                            avgLength = bondLength;
                        }
                    }
                }
            }

            RemoveSelectionCollection(mol);

            if (noScaleBond)
            {
                cleanSelection = true;
            }
            else if (madeSelection)
            {
                MakeSelectionCollection(mol);
                cleanSelection = true;
            }
            else
            {
                cleanSelection = false;
            }

            Molecule molCopy = mol.Copy;                    // Initial molecule part
            ArrayList fragmentsToClean ;

            // Reading the selection from the copy detaches each selected fragment from its
            // SELECTION collection; null means nothing was selected, so every fragment in the copy
            // is cleaned.
            ArrayList selectedFragments = GetSelectedFragments(molCopy);
            if (selectedFragments == null)
            {
                selectedFragments = molCopy.GetChildrenOfType(Fragment.OTYPE);
            }

            if (selectedFragments != null && selectedFragments.Count > 0)
            {
                // Reagent fragments are never cleaned.
                selectedFragments = new ArrayList(selectedFragments.Cast<Fragment>().Where(d => !d.IsReagent).ToList());
            }

            fragmentsToClean = GetFragmentsToClean(selectedFragments);

            if (fragmentsToClean != null)
            {
                foreach (Fragment frag in fragmentsToClean)
                {
                    // A single 3D fragment aborts the whole clean and returns the original,
                    // untouched molecule.
                    if (frag.IsThreeDStructure)
                    {
                        MessageBox.Show(this.Editor.Integrator as Form,
                            ResourceFormatter.GetString("Clean_3D_Warn"), "Clean Error");
                        return mol;
                    }
                }

	        
                ArrayList cleanedFragments = new ArrayList();
                ArrayList unroundedCleanedFragments = new ArrayList();

                // The parents of the cleaned fragment doesn't get passed in input fragment to script.
                // We need to store these parents to add them back to the cleaned fragments.
                if (this.fragParents != null)
                {
                    this.fragParents.Clear();
                }

                if (molCopy.HasContractedSequence())
                    molCopy.ReAlignSequence(Editor.Renderer.prefs.SequenceGroupWrapSize, Editor.Renderer.prefs.SequenceGroupBlockSize, Editor.Renderer.ObjectLength * .8, CALSARIX.Draw.Chemistry.Sgroup.BaseSequenceHeight);
                
                for (int i = 0; i < fragmentsToClean.Count; i++)
                {
                    Fragment fChild = fragmentsToClean[i] as Fragment;

                    if (!fChild.HasContractedSequence())
                    {

                        ArrayList parents = new ArrayList();

                        // Molecule parents are skipped because the cleaned fragment is added back
                        // into molCopy directly; only other parents, such as groups, are saved so
                        // they can be reattached.
                        foreach (NodeProperty parentType in fChild.ParentsTypes)
                        {
                            if (parentType == Molecule.OTYPE)
                            {
                                continue;
                            }
                            ArrayList typeParents = fChild.GetParentsOfType(parentType);
                            if (typeParents != null)
                            {
                                parents.AddRange(typeParents);
                            }
                        }

                        // A fragment that must not be cleaned is carried over as it is, so it is
                        // still re-added with the cleaned fragments below.
                        if (!ShouldClean(fChild))
                        {
                            cleanedFragments.Add(fChild);
                        }
                        else
                        {
                            // The chemical center is recorded before the clean so that the cleaned
                            // result can be moved back onto it and stay in place on the canvas.
                            Point3d chemicalCenter = fChild.ChemicalCenter;
                            Molecule molTemp = new Molecule(this.Editor);
                            molTemp.AddMolecule(fChild, false);
                            molTemp.RebuildAndUpdateStereo(true);

                            molTemp.CreateDataSgroupForConfigLabels();
                            Molecule molTempWithTempData = molTemp;
                            molTempWithTempData.CreateTemporaryDataSgroupForSketchFeature();
                            string molBlock = String.Empty;

                            try
                            {
                                // The chosen bond length is converted from object units to
                                // angstroms for the layout service; Set to Standard Bond Length
                                // always uses the standard length.
                                double fBondNormal = (this is SetToStdBondLengthAction ? this.Editor.prefs.StandardBondLength : avgLength) * SkcWriter.ANGSTROMS_PER_OBJECT_UNIT;
                                
                                if (CaldaDexAPIIO.Available)
                                {
                                    molBlock = CaldaDexAPIIO.PerformCheshireModeClean(molTempWithTempData, fBondNormal, cleanSelection);
                                    // An empty result from the layout service stops the whole
                                    // clean and returns the original molecule, even if other
                                    // fragments have already been cleaned.
                                    if (String.IsNullOrEmpty(molBlock))
                                    {
                                        MessageBox.Show("An error occurred while performing the clean molecule.", "Molecule Clean", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                        return mol;
                                    }
                                    if (!String.IsNullOrEmpty(molBlock))
                                    {
                                        molTempWithTempData = null;
                                        // The cleaned fragment is rebuilt from the returned
                                        // molfile text, so it is a new set of nodes and no longer
                                        // the ones from molCopy.
                                        molTempWithTempData = this.Editor.MolIO.ReadMoleculeFromString(molBlock);
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // On an exception, this fragment's result is dropped and the loop
                                // continues with the next fragment.
                                molTemp.RemoveTemporaryDataSgroupForSketchFeature();
                                RemoveSelectionCollection(molTemp);
                                molTempWithTempData = null;
                                errorFrags.Add(fChild);
                                MessageBox.Show("An error occurred while performing the clean molecule" + Environment.NewLine + ex.Message, "Clean Molecule", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }

                            if (molTempWithTempData != null)
                            {
                                molTempWithTempData.RemoveTemporaryDataSgroupForSketchFeature();
                                RemoveSelectionCollection(molTempWithTempData);

                                Point3d postCenter = molTempWithTempData.ChemicalCenter;
                                // The offset is the original center minus the new center, so
                                // translating by it puts the cleaned fragment back where it was.
                                chemicalCenter.Subtract(postCenter);
                                molTempWithTempData.Translate(chemicalCenter.x, chemicalCenter.y);
                                cleanedFragments.Add(molTempWithTempData);
                                unroundedCleanedFragments.Add(molTemp);


                                if (parents.Count > 0)
                                {
                                    // save parents in a hashtable to add them back to the cleaned fragment
                                    if (this.fragParents == null)
                                    {
                                        this.fragParents = new Hashtable();
                                    }

                                    // put parents in a hash for addition back in later
                                    foreach (Node p in parents)
                                    {
                                        // clean molecules get destroyed when they have no children. The molecule receives some direct child
                                        // processing, but not leftover stuff like alias, so we need to flag these so they stay put while the clean
                                        // molecule is alive.
                                        p.alwaysLiveAfterLosingChild = true;
                                    }
                                    
                                    // The key is the first atom of the cleaned molecule; once it
                                    // is added to molCopy, its Fragment parent is looked up from
                                    // that atom to find the new fragment the saved parents belong
                                    // to.
                                    this.fragParents.Add(molTempWithTempData.GetAtom(0), parents);
                                }
                            }
                        }
                    }
                }

                // remove cleaned fragments from the Molecule
                for (int i = unroundedCleanedFragments.Count - 1; i >= 0; i--)
                {
                    Molecule frag = unroundedCleanedFragments[i] as Molecule;

                    if (ShouldClean(frag))
                    {
                        if (frag.ChildrenTypes != null)
                        {
                            foreach (NodeProperty p in frag.ChildrenTypes)
                            {
                                // clear from the molCopy any objects that may have been created
                                // in the script.
                                ArrayList children = frag.GetChildrenOfType(p);
                                if (children != null)
                                {
                                    for (int j = children.Count - 1; j >= 0; j--)
                                    {
                                        // Removing a child can shrink the list during the loop, so
                                        // the index is checked again before it is used.
                                        if (j < children.Count)
                                        {
                                            Node child = children[j] as Node;
                                            if (molCopy.HasChild(child))
                                            {
                                                if (child is Atom || child is Bond)
                                                {
                                                    molCopy.RemoveChild(child);
                                                }
                                                else if (child is HighlightInfo || child is Collection ||
                                                        child is StereoGroup || child is ChemText)
                                                {
                                                    // don't destroy these children together with the fragment.
                                                    frag.RemoveChild(child);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // It's always safe to destroy it
                        frag.DestroyAllChildren();
                        frag.Destroy();
                    }
                }

                for (int i = fragmentsToClean.Count - 1; i >= 0; i--)
                {
                    Fragment f = fragmentsToClean[i] as Fragment;
                    
                    // Fragments that have a sequence are kept in molCopy rather than removed.
                    if (!f.HasSequence())
                    {
                        if (errorFrags == null || !errorFrags.Contains(f))
                        {
                            f.RemoveFromParents();
                            f.DestroyOnly();
                        }
                    }

                }

                // Add the new cleaned fragments
                for (int i = cleanedFragments.Count - 1; i >= 0; i--)
                {
                    if (i < cleanedFragments.Count)
                    {
                        Molecule frag = cleanedFragments[i] as Molecule;
                        Molecule addedMol = molCopy.AddMolecule(frag);
                        // Clearing the children of both the source and the added molecule leaves
                        // the atoms and bonds directly under molCopy.
                        frag.RemoveAllChildren();
                        addedMol.RemoveAllChildren();
                    }
                }

                if (this.fragParents != null)
                {
                    // go through the fragParents hash, find the new fragment (which is the dictionary key),
                    // and add all its parents (which are the dictionary values) back in.
                    IDictionaryEnumerator enumerator = this.fragParents.GetEnumerator();

                    while (enumerator.MoveNext())
                    {
                        Atom fragKey = (Atom)enumerator.Entry.Key;
                        ArrayList parents = (ArrayList)enumerator.Entry.Value;

                        Fragment frag = fragKey.GetParent(Fragment.OTYPE) as Fragment;
                        if (frag != null && parents != null)
                        {
                            foreach (Node p in parents)
                            {
                                // The keep-alive flag is cleared once the parent has been
                                // reattached, so it is only in effect while the clean runs.
                                if (p.alwaysLiveAfterLosingChild)
                                {
                                    p.alwaysLiveAfterLosingChild = false;
                                }
                                p.AddChild(frag);
                            }
                        }
                    }

                    // Done, empty it.
                    this.fragParents.Clear();
                }

                // Stereo groups brought in from several cleaned fragments can overlap, so they are
                // resolved once all fragments have been added.
                StereoGroup.ResolveStereoGroupConflicts(molCopy);

                // We have to remove this, not sure why it's done here
                RemoveSelectionCollection(molCopy);
                
                // always mark these things as changed to make sure sgroup
                // notification hooks up correctly. Fixes the same bug as 
                // add abbreviation, where the Molecule with abbrev gets added back
                // in after abbr creation.
                molCopy.SetSgroupChangedFlagExplicitely();

                if (molCopy.AtomCount > 0)
                {
                    foreach (Atom a in molCopy.Atoms)
                    {
                        a.SetSgroupChangedFlagExplicitely();
                    }
                }
            }

            return molCopy;
        }

        /// <summary>
        /// Returns false for fragments under a reaction arrow, for empty fragments with no child
        /// fragment, and for rings with an aromatic ring bond type whose bonds have no multi end
        /// points.
        /// </summary>
        private bool ShouldClean(Molecule frag)
        {
            if (frag.GetParent(ReactionArrow.OTYPE) != null)
            {
                return false;
            }
            else if (frag.AtomCount <= 0 && frag.GetChild(Fragment.OTYPE) == null)
            {
                return false;
            }

            // get all bonds in ring(s) and check if we find a Ring Bond Aromatic Type. If
            // the RBC says it's aromatic, all the bonds touching atoms in the ring should
            // also be ring bonds (even if dashed, drawn in a chain...), and we don't want to clean the fragment.
            ArrayList rings = Molecule.FindRingBonds(frag);

            if (rings != null && rings.Count > 0)
            {
                foreach (Bond b in rings)
                {
                    if (b.MultiEndPoints == Bond.MultiEndPointsEnum.Empty && b.Ring_Bond_Type == Bond.RingBondTypeEnum.AROMATIC)
                    {
                        // no auto clean:
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Collects selected fragments from whole-fragment, bond and atom selections without
        /// duplicates; returns null when nothing is selected.
        /// </summary>
        private ArrayList GetSelectedFragments(Molecule mol)
        {
            ArrayList selectedFragments = null;

            ArrayList children = mol.GetChildrenOfType(Fragment.OTYPE);

            if (children != null)
            {
                foreach (Fragment f in children)
                {
                    Collection coll = f.GetCollectionParent("XMDL", "SELECTION");

                    if (coll != null)
                    {
                        if (selectedFragments == null)
                        {
                            selectedFragments = new ArrayList();
                        }

                        selectedFragments.Add(f);
                        // The fragment is taken out of the selection collection so that the
                        // collection does not go with it into the clean.
                        coll.RemoveChild(f);
                    }
                }
            }

            // select partial fragments
            children = mol.GetChildrenOfType(CALSARIX.Draw.Chemistry.Bond.OTYPE);

            if (children != null)
            {
                foreach (CALSARIX.Draw.Chemistry.Bond b in children)
                {
                    if (b.GetCollectionParent("XMDL", "SELECTION") != null)
                    {
                        if (selectedFragments == null)
                        {
                            selectedFragments = new ArrayList();
                        }

                        // A selected bond or atom marks its whole fragment for cleaning.
                        Fragment f = b.GetParent(Fragment.OTYPE) as Fragment;

                        if (!selectedFragments.Contains(f))
                        {
                            selectedFragments.Add(f);
                        }
                    }
                }
            }

            // add fragments from selected atoms
            children = mol.GetChildrenOfType(CALSARIX.Draw.Chemistry.Atom.OTYPE);

            if (children != null)
            {
                foreach (CALSARIX.Draw.Chemistry.Atom a in children)
                {
                    if (a.GetCollectionParent("XMDL", "SELECTION") != null)
                    {
                        if (selectedFragments == null)
                        {
                            selectedFragments = new ArrayList();
                        }

                        Fragment f = a.GetParent(Fragment.OTYPE) as Fragment;

                        if (!selectedFragments.Contains(f))
                        {
                            selectedFragments.Add(f);
                        }
                    }
                }
            }

            return selectedFragments;
        }

        // drop fragments that must not be cleaned
        private ArrayList GetFragmentsToClean(ArrayList fragments)
        {
            if (fragments != null)
            {
                for (int i = fragments.Count - 1; i >= 0; i--)
                {
                    if (i < fragments.Count)
                    {

                        Fragment f = fragments[i] as Fragment;

                        if (f.GetParent(ReactionArrow.OTYPE) != null ||
                            f.GetChild(ReactionPlus.OTYPE) != null ||
                            f.GetChild(NoStruct.OTYPE) != null ||
                            f.AtomsAll == null || f.AtomsAll.Count <= 0)
                        {
                            fragments.RemoveAt(i);                            
                        }
                        else if (f.GetTopFragParent() != f)
                        {
                            fragments.RemoveAt(i);
                        }
                    }
                }
            }

            return fragments;
        }

        private bool HasContractedSequences(ArrayList selection)
        {
            bool hasContractedSequences = false;

            if (selection != null)
            {
                foreach (Node node in selection)
                {
                    if (node is Sgroup && (node as Sgroup).IsSequenceAbbreviation() && (node as Sgroup).ExpandedFlag == false)
                    {
                        hasContractedSequences = true;
                        break;
                    }
                }
            }

            return hasContractedSequences;
        }

        private void RemoveSelectionCollection(Molecule mol)
        {
            Collection selection = mol.GetCollection("XMDL", "SELECTION");

            if (selection != null)
            {
                selection.Destroy();
            }
        }

        /// <summary>
        /// The collection rebuilt here marks which atoms and bonds the layout service should treat
        /// as selected.
        /// </summary>
        private void MakeSelectionCollection(Molecule mol)
        {
            // remove any existing ones just to be safe!
            RemoveSelectionCollection(mol);

            Collection selection = new Collection("XMDL", "SELECTION");
            mol.AddChild(selection);

            // Add the members of the selected entities to a selection collection.
            // Selected fragments contribute all their atoms and bonds; other
            // selected objects are added directly, except link node sgroups.
            foreach (Node n in Editor.Selection)
            {
                if (n != null)
                {
                    if (n is Fragment && (selection.HasChild(n) == false))
                    {
                        Fragment fragment = (Fragment)n;

                        if (fragment.Atoms != null)
                        {
                            foreach (Atom a in fragment.Atoms)
                            {
                                if (selection.HasChild(a) == false)
                                {
                                    selection.AddChild(a);
                                }
                            }
                        }

                        if (fragment.Bonds != null)
                        {
                            foreach (Bond b in fragment.Bonds)
                            {
                                if (selection.HasChild(b) == false)
                                {
                                    selection.AddChild(b);
                                }
                            }
                        }
                    }
                    else if (!(n is Fragment) && (selection.HasChild(n) == false))
                    {
                        // Link node sgroups are never added to the selection collection.
                        if (!(n is Sgroup) || (n as Sgroup).Type.Equals("LINKNODE") == false)
                        {
                            selection.AddChild(n);
                        }
                    }
                }
            }
        }
    }
}
