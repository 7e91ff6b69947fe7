/*
 * Rescales a molecule's atoms and the objects drawn with it, such as reaction arrows, plus signs,
 * Sgroups, stereo labels, no-structure markers, reagent text, Rgroups and graphics. It also
 * manages a HighlightInfo container of highlighted children, turns colored atoms and bonds into
 * highlight entries, and maintains chiral and stereo flags. The highlight container is shared: it
 * sits on the parent Molecule when there is one, otherwise on this molecule, and every highlight
 * method looks it up the same way while holding a lock on this molecule. The MoleculeStereo flag's
 * UpdateNeeded value decides whether RebuildAndUpdateStereo rebuilds anything. RebuildStereo
 * gathers each fragment's stereo flag under the molecule's flag, and SetStereo and
 * RebuildAndUpdateStereo both depend on it.
 */
using System;
using System.Collections;
using System.Text;
using System.Drawing;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Chemistry.IO;

namespace CALSARIX.Draw.Chemistry
{
	public partial class Molecule: ChemObject, CALSARIX.Draw.Utils.IStructureHandle
	{
		#region Public Method
		/// <summary>
		/// Scales each top-level fragment so its mode bond length becomes newBondLength, then moves
		/// the other drawn objects about the origin by the average of the fragment ratios. For
		/// example, a target of 1.5 with a mode bond length of 1.0 gives a ratio of 1.5. Graphics
		/// objects come last and are passed a ratio of 1.
		/// </summary>
		public void ScaleFragmentModeBondLengthTo(double newBondLength, double origin_x, double origin_y)
		{
			// Starts at 1, so if there are no fragments, or every fragment is skipped before any
			// ratio is computed, the non-fragment objects below receive a ratio of 1.
			double ratio = 1;
			ArrayList fragments = this.GetChildrenOfType(Fragment.OTYPE);
			if (fragments != null)
			{
				double value;
				double avg = 0;
				// Counts the fragments that take part in the average; each skipped fragment lowers
				// it by one.
				int nvalid = fragments.Count;
				foreach (Fragment fragment in fragments)
				{
					Node parent = fragment.GetParent(Fragment.OTYPE);
					// Skips a fragment nested inside another listed fragment, because resizing the
					// outer fragment already moves it. Also skips a fragment with a contracted
					// sequence. Skipped fragments add nothing to the average.
					if (fragments.Contains(parent)|| fragment.HasContractedSequence())
					{
						nvalid--;
						continue;
					}
					// A fragment with no bonds has no bond length to measure, so it reuses the
					// ratio left by the previous fragment, or 1 if there was none.
					if (fragment.BondCountAll > 0)
					{
						value = fragment.ModeBondLength;
						ratio = newBondLength/value;
					}
					// The ratio is added to the average even when it is too close to 1 to trigger
					// a resize.
					avg += ratio;
					// Ratios within 0.01 of 1 are ignored: a ratio of 1.005 leaves the fragment
					// alone, while 1.02 resizes it.
					if (Math.Abs(ratio - 1) > 0.01f)
						fragment.Resize(origin_x, origin_y, ratio, ratio);
				}
				// When nvalid is 0 this divides 0.0 by 0 and gives NaN. NaN fails the test below,
				// so ratio keeps its last value.
				avg /= nvalid;
				if (avg > 0)
					ratio = avg;
			}

			// A real change of scale marks the Rgroup fragment info for a new layout.
			if (Math.Abs(ratio - 1) > 0.01f)
				doLayout();

            // Arrows, plus signs, Sgroups and the molecule stereo flag are scaled about the same
            // origin by the averaged ratio.
            ArrayList reactionArrows = GetChildrenOfType(ReactionArrow.OTYPE);
            if (reactionArrows != null)
            {
                foreach (ReactionArrow arrow in reactionArrows)
                {
                    arrow.Resize(origin_x, origin_y, ratio, ratio);
                }
            }

           ArrayList reactionPlus = GetChildrenOfType(ReactionPlus.OTYPE);
            if (reactionPlus != null)
            {
                foreach (ReactionPlus plus in reactionPlus)
                {
                    plus.Resize(origin_x, origin_y, ratio, ratio);
                }
            }

            ArrayList sgroups= GetChildrenOfType(Sgroup.OTYPE);
            if (sgroups != null)
            {
                foreach (Sgroup sgp in sgroups)
                {
                    // Sgroups of type SUP or DAT keep their geometry in this bond-length scaling,
                    // unlike in Resize.
                    if(sgp.Type != "SUP" && sgp.Type != "DAT")
                        sgp.Resize(origin_x, origin_y, ratio, ratio);
                }
            }
            // Fragment stereo labels are not resized here; each one only has AgeUp called on it.
            ArrayList fsList = GetChildrenOfType(FragmentStereo.OTYPE);
            if (fsList != null)
            {
                foreach (FragmentStereo fs in fsList)
                {
                    fs.AgeUp();
                }
            }
            MoleculeStereo molStereo = StereoFlag;
            if (molStereo != null)
            {
                molStereo.Resize(origin_x, origin_y, ratio, ratio);
            }

            ArrayList noStrkuObjs = GetChildrenOfType(NoStruct.OTYPE);
            if ( noStrkuObjs != null)
            {
                foreach (ChemObject nst in noStrkuObjs)
                {
                    // Objects without an XYZ property are not moved.
                    CALSARIX.Draw.Utils.Point3d point = (CALSARIX.Draw.Utils.Point3d)nst.GetProperty(ChemObject.XYZ);
                    if (point != null)
                    {
                        // dx is the offset from the point to its scaled position: new = origin -
                        // ratio*(origin - point). With origin (0,0), point (10,4) and ratio 2, dx
                        // = 10 and dy = 4, so the object moves to (20,8).
                        double dx = origin_x - ratio * (origin_x - point.x) - point.x;
                        double dy = origin_y - ratio * (origin_y - point.y) - point.y;
                        nst.Translate(dx, dy);
                    }
                }
            }
            ArrayList ReagentText = GetChildrenOfType(CALSARIX.Draw.Chemistry.ReagentText.OTYPE);
            if (ReagentText != null)
            {
                foreach (ChemObject nst in ReagentText)
                {
                    CALSARIX.Draw.Utils.Point3d point = (CALSARIX.Draw.Utils.Point3d)nst.GetProperty(ChemObject.XYZ);
                    if (point != null)
                    {
                        double dx = origin_x - ratio * (origin_x - point.x) - point.x;
                        double dy = origin_y - ratio * (origin_y - point.y) - point.y;
                        nst.Translate(dx, dy);
                    }
                }
            }

            ArrayList rgList = GetChildrenOfType(Rgroup.OTYPE);
            if (rgList != null)
            {
                foreach (Rgroup rg in rgList)
                {
                    CALSARIX.Draw.Utils.Point3d point = (CALSARIX.Draw.Utils.Point3d)rg.GetProperty(ChemObject.XYZ);
                    if (point != null)
                    {
                        double dx = origin_x - ratio * (origin_x - point.x) - point.x;
                        double dy = origin_y - ratio * (origin_y - point.y) - point.y;
                        rg.Translate(dx, dy);
                    }
                }
            }
            ArrayList rgLogicList = GetChildrenOfType(RgroupLogicItem.OTYPE);
            if (rgLogicList != null)
            {
                foreach (RgroupLogicItem rg in rgLogicList)
                {
                    CALSARIX.Draw.Utils.Point3d point = (CALSARIX.Draw.Utils.Point3d)rg.GetProperty(ChemObject.XYZ);
                    if (point != null)
                    {
                        double dx = origin_x - ratio * (origin_x - point.x) - point.x;
                        double dy = origin_y - ratio * (origin_y - point.y) - point.y;
                        rg.Translate(dx, dy);
                    }
                }
            }

            // Graphics objects are passed a ratio of 1 rather than the fragment ratio.
            ratio = 1;
            foreach (NodeProperty n in GraphicsObject.AllGraphicsObjectTypes)
            {
                ArrayList gObjList = GetChildrenOfType(n);

                if (gObjList != null && gObjList.Count > 0)
                {
                    foreach (GraphicsObject gObj in gObjList)
                    {
                        if (gObj is GraphicsSkText)
                        {
                            // The font scale of sketch text is saved before Resize and put back
                            // afterwards, so the resize cannot change it.
                            double old_scale = (gObj as GraphicsSkText).font_scale;
                            gObj.Resize(origin_x, origin_y, ratio, ratio);
                            (gObj as GraphicsSkText).font_scale = old_scale;
                        }
                        else
                        {
                            gObj.Resize(origin_x, origin_y, ratio, ratio);
                        }
                    }
                }
            }
		}
		
		/// <summary>
		/// Sets the Layout flag on the RgroupFragmentInfo child; does nothing when that child is
		/// absent.
		/// </summary>
		private void doLayout()
		{
       		RgroupFragmentInfo linkerInfo = (RgroupFragmentInfo)GetChild(RgroupFragmentInfo.OTYPE);
            if (linkerInfo != null)
            {
                linkerInfo.Layout = true;
            }
 		}
		
		/// <summary>
		/// Scales the whole molecule about (originx, originy) with separate x and y ratios. Atoms
		/// are translated one by one instead of through their fragments. All Sgroups, stereo
		/// objects, reaction markers, text, Rgroups and graphics objects follow with the same
		/// ratios.
		/// </summary>
		public override void Resize(double originx, double originy, double ratiox, double ratioy)
		{
			if ( Atoms != null )
			{
				foreach (Atom a in Atoms)
				{
					// Atoms hidden inside a contracted abbreviation, as decided with
					// DisplaySinCys, are left where they are.
					if(!Sgroup.ObjectInContractedAbbrev(a, DisplaySinCys))
					{
						double  new_x, new_y;
						// The same scaling about the origin as elsewhere in this file, applied per
						// axis. With originx 0, ratiox 0.5 and x 8, new_x is -4, so the atom moves
						// to x 4.
						new_x = originx - ratiox * (originx - a.Xyz.x) - a.Xyz.x;
						new_y = originy - ratioy * (originy - a.Xyz.y) - a.Xyz.y;
						a.Translate(new_x, new_y);
					}
				}
			}

			ArrayList reactionArrows = GetChildrenOfType(ReactionArrow.OTYPE);
			if (reactionArrows != null)
			{
				foreach (ReactionArrow arrow in reactionArrows)
				{
					arrow.Resize(originx, originy, ratiox, ratioy);
				}
			}

			ArrayList reactionPlus = GetChildrenOfType(ReactionPlus.OTYPE);
			if (reactionPlus != null)
			{
				foreach (ReactionPlus plus in reactionPlus)
				{
					plus.Resize(originx, originy, ratiox, ratioy);
				}
			}

			// Unlike ScaleFragmentModeBondLengthTo, every Sgroup is resized here, including SUP
			// and DAT.
			ArrayList sgroups= GetChildrenOfType(Sgroup.OTYPE);
			if (sgroups != null)
			{
				foreach (Sgroup sgp in sgroups)
				{
					sgp.Resize(originx, originy, ratiox, ratioy);
				}
			}

            ArrayList fsList = GetChildrenOfType(FragmentStereo.OTYPE);
            if (fsList != null)
            {
                foreach (FragmentStereo fs in fsList)
                {
                    fs.AgeUp();
                }
            }

			MoleculeStereo molStereo = StereoFlag;
			if (molStereo != null)
			{
				molStereo.Resize(originx, originy, ratiox, ratioy);
			}

            ArrayList noStrkuObjs = GetChildrenOfType(NoStruct.OTYPE);
            if ( noStrkuObjs != null)
            {
                foreach (ChemObject nst in noStrkuObjs)
                {
                    CALSARIX.Draw.Utils.Point3d point = (CALSARIX.Draw.Utils.Point3d)nst.GetProperty(ChemObject.XYZ);
                    if (point != null)
                    {
                        double dx = originx - ratiox * (originx - point.x) - point.x;
                        double dy = originy - ratioy * (originy - point.y) - point.y;
                        nst.Translate(dx, dy);
                    }
                }
            }
            
            ArrayList ReagentText = GetChildrenOfType(CALSARIX.Draw.Chemistry.ReagentText.OTYPE);
            if (ReagentText != null)
            {
                foreach (ChemObject nst in ReagentText)
                {
                    CALSARIX.Draw.Utils.Point3d point = (CALSARIX.Draw.Utils.Point3d)nst.GetProperty(ChemObject.XYZ);
                    if (point != null)
                    {
                        double dx = originx - ratiox * (originx - point.x) - point.x;
                        double dy = originy - ratioy * (originy - point.y) - point.y;
                        nst.Translate(dx, dy);
                    }
                }

            }
           
            ArrayList rgList = GetChildrenOfType(Rgroup.OTYPE);
            if (rgList != null)
            {
                foreach (Rgroup rg in rgList)
                {
                    CALSARIX.Draw.Utils.Point3d point = (CALSARIX.Draw.Utils.Point3d)rg.GetProperty(ChemObject.XYZ);
                    if (point != null)
                    {
                        double dx = originx - ratiox * (originx - point.x) - point.x;
                        double dy = originy - ratioy * (originy - point.y) - point.y;
                        rg.Translate(dx, dy);
                    }
                }
            }

            ArrayList rgLogicList = GetChildrenOfType(RgroupLogicItem.OTYPE);
            if (rgLogicList != null)
            {
                foreach (RgroupLogicItem rg in rgLogicList)
                {
                    CALSARIX.Draw.Utils.Point3d point = (CALSARIX.Draw.Utils.Point3d)rg.GetProperty(ChemObject.XYZ);
                    if (point != null)
                    {
                        double dx = originx - ratiox * (originx - point.x) - point.x;
                        double dy = originy - ratioy * (originy - point.y) - point.y;
                        rg.Translate(dx, dy);
                    }
                }
            }

            // Each graphics object type is fetched separately, and every object of that type gets
            // the full ratios.
            foreach (NodeProperty n in GraphicsObject.AllGraphicsObjectTypes)
            {
                ArrayList gObjList = GetChildrenOfType(n);

                if (gObjList != null && gObjList.Count > 0)
                {
                    foreach (GraphicsObject gObj in gObjList)
                    {
                        gObj.Resize(originx, originy, ratiox, ratioy);
                    }
                }
            }
        }
        
        /// <summary>
        /// Scales only the non-structure objects: arrows, plus signs, no-structure markers, reagent
        /// text, Rgroups, Rgroup logic items and graphics. Atoms, Sgroups and stereo flags are not
        /// touched. When resizeAll is false, only objects whose Selected flag is set are moved.
        /// </summary>
        public void ResizNonStructureObjact(double originx, double originy, double ratiox, double ratioy, bool resizeAll)
        {
            ArrayList reactionArrows = GetChildrenOfType(ReactionArrow.OTYPE);
            if (reactionArrows != null)
            {
                foreach (ReactionArrow arrow in reactionArrows)
                {
                    if(resizeAll || arrow.Selected)
                        arrow.Resize(originx, originy, ratiox, ratioy);
                }
            }

            ArrayList reactionPlus = GetChildrenOfType(ReactionPlus.OTYPE);
            if (reactionPlus != null)
            {
                foreach (ReactionPlus plus in reactionPlus)
                {
                    if(resizeAll || plus.Selected)
                        plus.Resize(originx, originy, ratiox, ratioy);
                }
            }
          
          
            ArrayList noStrkuObjs = GetChildrenOfType(NoStruct.OTYPE);
            if (noStrkuObjs != null)
            {
                foreach (ChemObject nst in noStrkuObjs)
                {
                    CALSARIX.Draw.Utils.Point3d point = (CALSARIX.Draw.Utils.Point3d)nst.GetProperty(ChemObject.XYZ);
                    if (point != null)
                    {
                        // An object is moved only if it has an XYZ position and is selected, or
                        // resizeAll is set.
                        if (resizeAll || nst.Selected)
                        {
                            double dx = originx - ratiox * (originx - point.x) - point.x;
                            double dy = originy - ratioy * (originy - point.y) - point.y;
                            nst.Translate(dx, dy);
                        }
                    }
                }
            }
            ArrayList ReagentText = GetChildrenOfType(CALSARIX.Draw.Chemistry.ReagentText.OTYPE);
            if (ReagentText != null)
            {
                foreach (ChemObject nst in ReagentText)
                {
                    CALSARIX.Draw.Utils.Point3d point = (CALSARIX.Draw.Utils.Point3d)nst.GetProperty(ChemObject.XYZ);
                    if (point != null)
                    {
                        if (resizeAll || nst.Selected)
                        {
                            double dx = originx - ratiox * (originx - point.x) - point.x;
                            double dy = originy - ratioy * (originy - point.y) - point.y;
                            nst.Translate(dx, dy);
                        }
                    }
                }

            }

            ArrayList rgList = GetChildrenOfType(Rgroup.OTYPE);
            if (rgList != null)
            {
                foreach (Rgroup rg in rgList)
                {
                    CALSARIX.Draw.Utils.Point3d point = (CALSARIX.Draw.Utils.Point3d)rg.GetProperty(ChemObject.XYZ);
                    if (point != null)
                    {
                        if (resizeAll || rg.Selected)
                        {
                            double dx = originx - ratiox * (originx - point.x) - point.x;
                            double dy = originy - ratioy * (originy - point.y) - point.y;
                            rg.Translate(dx, dy);
                        }
                    }
                }
            }

            ArrayList rgLogicList = GetChildrenOfType(RgroupLogicItem.OTYPE);
            if (rgLogicList != null)
            {
                foreach (RgroupLogicItem rg in rgLogicList)
                {
                    CALSARIX.Draw.Utils.Point3d point = (CALSARIX.Draw.Utils.Point3d)rg.GetProperty(ChemObject.XYZ);
                    if (point != null)
                    {
                        if (resizeAll || rg.Selected)
                        {
                            double dx = originx - ratiox * (originx - point.x) - point.x;
                            double dy = originy - ratioy * (originy - point.y) - point.y;
                            rg.Translate(dx, dy);
                        }
                    }
                }
            }

            foreach (NodeProperty n in GraphicsObject.AllGraphicsObjectTypes)
            {
                ArrayList gObjList = GetChildrenOfType(n);

                if (gObjList != null && gObjList.Count > 0)
                {
                    foreach (GraphicsObject gObj in gObjList)
                    {
                        if( resizeAll || gObj.Selected)
                        {
                            gObj.Resize(originx, originy, ratiox, ratioy);
                        }
                    }
                }
            }
        }

		/// <summary>
		/// Returns false if any atom fails its own valence check, and true when the molecule has no
		/// atoms.
		/// </summary>
		public virtual bool ValenceCheck(bool autoCorrect)
		{
			bool ok = true;
			ArrayList atoms = GetChildrenOfType(Atom.OTYPE);
			if (atoms == null)
				return ok;
			int natoms = atoms.Count;
			// The loop never stops early, so with autoCorrect every atom gets its check and its
			// correction even after a failure.
			for(int i = 0; i<natoms; i++)
			{
				if (!((Atom)atoms[i]).ValenceCheck(autoCorrect))
					ok = false;
			}
			return ok;
		}
		
		/// <summary>
		/// Marks the first atom and the first bond as attachment points. This happens only when
		/// there are at least two atoms, or at least two bonds, so a single atom or a single bond
		/// is never marked.
		/// </summary>
		public void SetAttachmentPoints()
		{
			ArrayList atoms = GetChildrenOfType(Atom.OTYPE);
			if (atoms != null && atoms.Count > 1)
			{
				(atoms[0] as Atom).AttachmentPoint = true;
			}
			ArrayList bonds = GetChildrenOfType(Bond.OTYPE);
			if (bonds != null && bonds.Count > 1)
			{
				(bonds[0] as Bond).AttachmentPoint = true;
			}		
		}

		/// <summary>
		/// Fills the highlight container from a text list of 1-based indices. Atoms come first;
		/// then, each time an item has a non-empty second part, the reading moves on to bonds, then
		/// Sgroups, then reaction entries, which are ignored. Returns false if any index is not
		/// found, if an item has more than two non-empty parts, or if parsing throws.
		/// </summary>
		public virtual bool SetHighlightChildren2(String highlightInfoString, Molecule fragmentInfo,
		    bool removeOriginal)
		{
	        // Locks this molecule, so this method and the other highlight methods on the same
	        // instance cannot change the container at the same time.
	        lock(this)
	        {
		        HighlightInfo highlightInfo = null;
		        // The container belongs to the parent Molecule when there is one, so a child
		        // molecule and its parent share one highlight list.
		        Molecule parent = (Molecule)GetParent(Molecule.OTYPE);
		        if (parent != null )
		        {
			        highlightInfo = (HighlightInfo)parent.GetChild(HighlightInfo.OTYPE);
		        }
		        else
		        {
			        highlightInfo = (HighlightInfo)GetChild(HighlightInfo.OTYPE);
		        }

                if (highlightInfo != null && removeOriginal)
                {
                    ArrayList types = highlightInfo.ChildrenTypes;
                    if (types != null)
                    {
                        // Children are removed from the end back to the start, so removing an item
                        // does not shift the ones still to be visited.
                        for (int i = types.Count - 1; i >= 0; i--)
                        {
                            NodeProperty type = (NodeProperty)types[i];
                            ArrayList children = highlightInfo.GetChildrenOfType(type);

                            if (children != null)
                            {
                                for (int j = children.Count - 1; j >= 0; j--)
                                {
                                    Node child = (Node)children[j];
                                    highlightInfo.RemoveChild(child);
                                }
                            }
                        }
                    }
                }
                else if (highlightInfo == null)
                {
                    // A new container is created only when none exists. An existing container is
                    // kept as it is when removeOriginal is false.
                    highlightInfo = new HighlightInfo(HighlightInfo.OTYPE);
                    if (parent != null)
				        parent.AddChild(highlightInfo);
                    else
                        AddChild(highlightInfo);
                }

		        // A null or empty string still clears or creates the container above, and then
		        // returns true.
		        if(highlightInfoString == null || highlightInfoString.Length == 0)
			        return true;

		        bool ok = true;
		        // When fragmentInfo is given, indices are looked up in it, but the matching
		        // objects are added to this molecule's highlight container.
		        Molecule mol = this;
				if (fragmentInfo != null)
					mol = fragmentInfo;

		        bool hitBond = false;
		        bool hitSGroup = false;
		        bool hitReaction = false;

		        // Items are separated by commas, and the parts of an item by semicolons. For
		        // "1,2;3,4" this gives atoms 0 and 1, then bonds 2 and 3: the "3" is a second
		        // part, so it switches the reading to bonds, and the "4" after it is read as a
		        // bond too.
		        String[] itemList = highlightInfoString.Split(',');
		        try
		        {
			        foreach (String itemString in itemList)
			        {
				        String[] parts = itemString.Split(';');
				        int partCount = 0;
				        foreach (String part in parts)
				        {
					        partCount++;
					        if( part.Length > 0 )
					        {
						        // A second part switches the section whether or not it is numeric.
						        // Empty parts still count toward partCount but never switch
						        // sections.
						        if( partCount == 2 )
						        {
							        if( !hitBond )
							        {
								        hitBond = true;
							        }
							        else if(!hitSGroup)
							        {
								        hitSGroup = true;
							        }
							        else if(!hitReaction)
							        {
								        hitReaction = true;
							        }
						        }
						        else if( partCount > 2 )
						        {
							        // More than two non-empty parts in one item marks the result
							        // as failed, but the extra part is still read as an index.
							        ok = false;
						        }

						        // Parts that do not start with a digit are skipped, and so is
						        // everything once the reaction section is reached. A part such as
						        // "3x" starts with a digit, so int.Parse throws.
						        if( Char.IsNumber(part, 0) && !hitReaction )
						        {
                                    int index;
							        if(hitSGroup)
							        {
								        // Indices in the string are 1-based, so "1" is the first
								        // Sgroup, at index 0.
								        index = int.Parse(part)-1;
								        Sgroup sgroup = mol.GetSgroup(index);
								        if( sgroup != null )
								        {
									        highlightInfo.AddChild(sgroup);
								        }
								        else
								        {
									        ok = false;
								        }
							        }
							        else if(hitBond)
							        {
								        index = int.Parse(part)-1;
								        Bond bond = mol.GetBond(index);
								        if( bond != null )
								        {
									        highlightInfo.AddChild(bond);
								        }
								        else
								        {
									        ok = false;
								        }
							        }
							        else
							        {
								        index = int.Parse(part)-1;
                                        Atom atom = mol.GetAtom(index);
								        if( atom != null )
								        {
									        highlightInfo.AddChild(atom);
								        }
								        else
								        {
									        ok = false;
								        }
							        }
						        }
					        }
				        }
			        }
		        }
		        catch
		        {
			        // An exception stops the parsing, so items after the bad one are never read.
			        // Items read before it stay in the container.
			        ok = false;
		        }
		        return ok;
	        }
		}

		/// <summary>
		/// Adds the given objects to the shared highlight container, clearing it first if
		/// removeOriginal is set. The container is created when it is missing.
		/// </summary>
		public virtual void AddHighlightChildren(ArrayList children, bool removeOriginal)
		{
            lock (this)
            {
                HighlightInfo highlightInfo = null;
                Molecule parent = (Molecule)GetParent(Molecule.OTYPE);
                if (parent != null)
                {
                    highlightInfo = (HighlightInfo)parent.GetChild(HighlightInfo.OTYPE);
                }
                else
                {
                    highlightInfo = (HighlightInfo)GetChild(HighlightInfo.OTYPE);
                }

                // Creating the container first means the container is never null below, and a null
                // children list still leaves a container behind.
                if (highlightInfo == null)
                {
                    highlightInfo = new HighlightInfo(HighlightInfo.OTYPE);
                    if (parent != null)
                        parent.AddChild(highlightInfo);
                    else
                        AddChild(highlightInfo);
                }

                // This clearing also runs on a container that was just created, where there is
                // nothing to remove.
                if (highlightInfo != null && removeOriginal)
                {
                    ArrayList types = highlightInfo.ChildrenTypes;
                    if (types != null)
                    {
                        for (int i = types.Count - 1; i >= 0; i--)
                        {
                            NodeProperty type = (NodeProperty)types[i];
                            ArrayList hlChildren = highlightInfo.GetChildrenOfType(type);

                            if (hlChildren != null)
                            {
                                for (int j = hlChildren.Count - 1; j >= 0; j--)
                                {
                                    Node child = (Node)hlChildren[j];
                                    highlightInfo.RemoveChild(child);
                                }
                            }
                        }
                    }
                }

                if (children != null)
                {
                    for (int i = 0, len = children.Count; i < len; i++)
                    {
                        // Each element is cast to ChemObject, so any other element type throws
                        // InvalidCastException.
                        ChemObject child = (ChemObject)children[i];
                        highlightInfo.AddChild(child);
                    }
                }
            }
		}
	
		/// <summary>
		/// Removes the given objects from the shared highlight container. Unlike the add methods,
		/// it never creates the container, and does nothing when there is none.
		/// </summary>
		public virtual void RemoveHighlightChildren(ArrayList children)
		{
            lock (this)
            {
                HighlightInfo highlightInfo = null;
                Molecule parent = (Molecule)GetParent(Molecule.OTYPE);
                if (parent != null)
                {
                    highlightInfo = (HighlightInfo)parent.GetChild(HighlightInfo.OTYPE);
                }
                else
                {
                    highlightInfo = (HighlightInfo)GetChild(HighlightInfo.OTYPE);
                }

                // Each element is cast to ChemObject, as in AddHighlightChildren.
                if (children != null && highlightInfo != null)
                {
                    for (int i = 0, len = children.Count; i < len; i++)
                    {
                        ChemObject child = (ChemObject)children[i];
                        highlightInfo.RemoveChild(child);
                    }
                }
            }
		}

		/// <summary>
		/// Adds one object to the shared highlight container, clearing the container first if
		/// removeOriginal is set and creating it when missing.
		/// </summary>
		public virtual void AddObjectToHilite(ChemObject Obj, Boolean removeOriginal)
		{
            lock (this)
            {
                HighlightInfo highlightInfo = null;
                Molecule parent = (Molecule)GetParent(Molecule.OTYPE);
                if (parent != null)
                {
                    highlightInfo = (HighlightInfo)parent.GetChild(HighlightInfo.OTYPE);
                }
                else
                {
                    highlightInfo = (HighlightInfo)GetChild(HighlightInfo.OTYPE);
                }

                if (highlightInfo != null && removeOriginal)
                {
                    ArrayList types = highlightInfo.ChildrenTypes;
                    if (types != null)
                    {
                        for (int i = types.Count - 1; i >= 0; i--)
                        {
                            NodeProperty type = (NodeProperty)types[i];
                            ArrayList children = highlightInfo.GetChildrenOfType(type);

                            if (children != null)
                            {
                                for (int j = children.Count - 1; j >= 0; j--)
                                {
                                    Node child = (Node)children[j];
                                    highlightInfo.RemoveChild(child);
                                }
                            }
                        }
                    }
                }
                else if (highlightInfo == null)
                {
                    highlightInfo = new HighlightInfo(HighlightInfo.OTYPE);
                    if (parent != null)
                        parent.AddChild(highlightInfo);
                    else
                        AddChild(highlightInfo);
                }

                // The container is never null here, because it was created above when missing.
                highlightInfo.AddChild(Obj);
            }
		}
		
		/// <summary>
		/// Returns true as soon as any direct Atom, Bond, Fragment, Sgroup or Rgroup child has a
		/// pen color with the same ARGB value as highlightColor.
		/// </summary>
		public bool HasObjectsOfHighlightColor(Color highlightColor)
		{
			ArrayList   types = ChildrenTypes;
			if (types == null)
				return false;
			// Colors are compared through ToArgb, so a named color and an unnamed color with the
			// same value count as equal, which Color's == would not do.
			int color = highlightColor.ToArgb();
			foreach(NodeProperty t  in types)
			{
				// Only these five child types are inspected. Objects in nested children are not.
				if(t == Atom.OTYPE || t == Bond.OTYPE || t == Fragment.OTYPE || t == Sgroup.OTYPE || t == Rgroup.OTYPE)
				{
					ArrayList objs = GetChildrenOfType(t);
					if(objs != null)
					{
						foreach (ChemGraphicsObject cobj  in objs)
						{
							Color objColor = cobj.PenColor;
							if(objColor.ToArgb() == color)
								return true;
						}
					}
				}
			}
			return false;
		}

		//Convert atoms with color to highlight color
		public void ConvertColorToHighlight(Color highlightColor)
		{
			// Clears the pen color of every Atom, Bond, Fragment, Sgroup and Rgroup child drawn in
			// highlightColor and adds those objects to the highlight container instead. Existing
			// entries are kept. Fragment stereo labels then take their fragment's color.
			ArrayList   types = ChildrenTypes;
            if (types != null)
            {
				int color = highlightColor.ToArgb();
				ArrayList objList = null;
				foreach(NodeProperty t  in types)
				{
					if(t == Atom.OTYPE || t == Bond.OTYPE || t == Fragment.OTYPE || t == Sgroup.OTYPE || t == Rgroup.OTYPE)
					{
						ArrayList objs = GetChildrenOfType(t);
						if(objs != null)
						{
							foreach (ChemGraphicsObject cobj  in objs)
							{
								Color objColor = cobj.PenColor;
								if(objColor.ToArgb() == color)
								{
									if(objList  == null)
										objList = new ArrayList();
									objList.Add(cobj);
									// Setting Color.Empty means the object is no longer matched by
									// HasObjectsOfHighlightColor, so calling this twice does not
									// add the same object twice.
									cobj.PenColor = Color.Empty;
								}
							}
						}
					}
				}
				// removeOriginal is false, so anything already highlighted stays highlighted.
				if(objList != null)
                    AddHighlightChildren(objList,false);
            }

			// This step runs even when the molecule has no child types.
			ArrayList fsList = GetChildrenOfType(FragmentStereo.OTYPE);
			if (fsList != null)
			{
				foreach (FragmentStereo fs in fsList)
				{
					Fragment frag = fs.Fragment;
					if (frag != null)
					{
						Color col = frag.GetColor();
						if (col != Color.Empty)
							fs.PenColor = col;
					}
				}
			}


		}

		/// <summary>
		/// Each overload returns true when the given node has at least one direct Chiral child.
		/// </summary>
		private bool IsChiralFlagSet(Fragment frag)
		{
			ArrayList chirals = frag.GetChildrenOfType(Chiral.OTYPE);
			if (chirals != null && chirals.Count > 0)
				return true;
			return false;
		}

		private bool IsChiralFlagSet(Molecule molecule)
		{
			ArrayList chirals = molecule.GetChildrenOfType(Chiral.OTYPE);
			if (chirals != null && chirals.Count > 0)
				return true;
			return false;
		}

		/// <summary>
		/// The public form checks this molecule's own direct children.
		/// </summary>
		public virtual bool IsChiralFlagSet()
		{
			ArrayList chirals = GetChildrenOfType(Chiral.OTYPE);
			if (chirals != null && chirals.Count > 0)
				return true;
			return false;
		}

		/// <summary>
		/// Adds Chiral nodes wherever an absolute stereo mode is set: one for the molecule, taken
		/// from its stereo flag, and one for each fragment whose stereo flag is absolute.
		/// isSketchWriting decides whether the molecule-level flag is checked, whether hidden
		/// fragment flags count, and where each fragment's Chiral is placed.
		/// </summary>
		public void CheckAndSetChiralFlag(bool isSketchWriting, bool isV3000)
		{
            MoleculeStereo moleculeStereo = StereoFlag;
            // The molecule-level Chiral is added only outside sketch writing, only when none
            // exists yet, and only when a MoleculeStereo flag is present.
            if (!isSketchWriting && GetChild(Chiral.OTYPE) == null && moleculeStereo != null)
			{
				ArrayList rgList = GetChildrenOfType(Rgroup.OTYPE);
				// Without Rgroups the main StereoMode decides. With at least one Rgroup the
				// RgStereoMode decides instead.
				if (rgList == null || rgList.Count < 1)
				{
					if (moleculeStereo.StereoMode == CALSARIX.Draw.Chemistry.StereoFlag.StereoModeEnum.Abs)
					{
						Chiral chiral = new Chiral();
						chiral.Xyz = moleculeStereo.Xyz;
						AddChild(chiral);
					}
				}
				else
				{
					if (moleculeStereo.RgStereoMode == CALSARIX.Draw.Chemistry.StereoFlag.StereoModeEnum.Abs)
					{
						Chiral chiral = new Chiral();
						chiral.Xyz = moleculeStereo.Xyz;
						AddChild(chiral);
					}
				}
			}

			ArrayList frags = GetChildrenOfType(Fragment.OTYPE);
			if (frags != null)
			{
				foreach (Fragment frag in frags)
				{
					FragmentStereo fragmentStereo = frag.StereoFlag;
					if (fragmentStereo != null)
					{
						// Outside sketch writing, fragments whose stereo label is hidden get no
						// Chiral.
						if (!isSketchWriting && !fragmentStereo.Visible)
							continue;

						if (fragmentStereo.StereoMode == CALSARIX.Draw.Chemistry.StereoFlag.StereoModeEnum.Abs)
						{
							Chiral chiral = new Chiral();
							AddChild(chiral);
							// For sketch writing the position is computed from the fragment's
							// average bond length; otherwise the label's current XYZ is used.
							chiral.Xyz = isSketchWriting?fragmentStereo.GetPosition(frag.AverageBondLength):fragmentStereo.Xyz;
							frag.AddChild(chiral);
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Returns true when every stereo center sits in a ChemText whose parent is one shared
		/// StereoGroup of type And. For example, two centers in the same And group give true, while
		/// a center in an Or group, or centers in two different And groups, give false.
		/// </summary>
		public bool IsRacemicMolecule()
		{
			ArrayList stcs = ArrayListOfStereoCenters;
			if (stcs != null)
			{
				StereoGroup sg0 = null;
				for (int i = 0; i < stcs.Count; i++)
				{
					// A stereo center with no ChemText parent, or whose text has no StereoGroup,
					// makes the molecule non-racemic.
					ChemText sctext = (ChemText)((Atom)stcs[i]).GetParent(ChemText.OTYPE);
					if (sctext != null)
					{
						StereoGroup sg = (StereoGroup)sctext.GetParent(StereoGroup.OTYPE);
						if (sg != null)
						{
							if (sg.Type != StereoGroup.StereoGroupType.And)
								return false;
							if (sg0 == null)
								sg0 = sg;
							else if (sg0 != sg)
								return false;
						}
						else
							return false;
					}
					else
						return false;
				}
			}
			// Reached when there are no stereo centers, or when all centers passed the checks.
			return true;
		}


		/// <summary>
		/// Makes sure the molecule stereo flag exists and is up to date. A full rebuild of fragment
		/// and molecule stereo happens only when the flag is new or its UpdateNeeded is false.
		/// updateMolStereo then asks the flag to update its stereo mode.
		/// </summary>
		public void RebuildAndUpdateStereo(Boolean updateMolStereo)
		{
            MoleculeStereo moleculeStereo = StereoFlag;
            if (moleculeStereo != null)
            {
                // UpdateNeeded false leads to a rebuild, after which it is set back to true, so a
                // second call with the flag already true skips the rebuild.
                if (!moleculeStereo.UpdateNeeded)
                {
                    ArrayList frags = GetChildrenOfType(Fragment.OTYPE);
                    if (frags != null)
                    {
                        foreach (Fragment frag in frags)
                        {
                            frag.RebuildStereo();
                        }
                    }
                    RebuildStereo();
                    moleculeStereo.UpdateNeeded = true;
                    moleculeStereo.ForceUpdateStereoMode();
                    if (updateMolStereo)
                        moleculeStereo.UpdateStereoMode();
                }
                else
                {
                    // When no rebuild is needed, only the optional mode update runs.
                    if (updateMolStereo)
                        moleculeStereo.UpdateStereoMode();
                }
            }
			else
			{
                // A new flag must be added as a child before RebuildStereo, because RebuildStereo
                // reads StereoFlag and does nothing when it is null.
                moleculeStereo = new MoleculeStereo();
                AddChild(moleculeStereo);
				RebuildStereo();
                moleculeStereo.ForceUpdateStereoMode();
				if (updateMolStereo)
                    moleculeStereo.UpdateStereoMode();
			}
		}
		
		/// <summary>
		/// Sets mode on the molecule stereo flag and on every fragment, except fragments under a
		/// reaction arrow, and also those under an Rgroup when coreOnly is set. It then resolves
		/// stereo group conflicts and relocates the flag.
		/// </summary>
		public virtual void SetStereo(StereoFlag.StereoModeEnum mode, bool coreOnly)
		{
            MoleculeStereo moleculeStereo = StereoFlag;
            if (moleculeStereo == null)
            {
                moleculeStereo = new MoleculeStereo();
                AddChild(moleculeStereo);
                RebuildStereo();
            }
            // UpdateNeeded is false while the modes change and is set back to true at the end.
            moleculeStereo.UpdateNeeded = false;

			// coreOnly changes only RgStereoMode, and only when the molecule has an Rgroup.
			// Otherwise both modes are set.
			if (coreOnly && HasRgroup())
			{
				moleculeStereo.RgStereoMode = mode;
			}
			else
			{
				moleculeStereo.StereoMode = mode;
				moleculeStereo.RgStereoMode = mode;
			}

			bool mayBeRxn = IsReaction();
			ArrayList frags = GetChildrenOfType(Fragment.OTYPE);
			if (frags != null)
			{
				// The Or and And group counters are reset before the fragments are visited, so
				// numbering starts again on each call.
				StereoGroup.ResetCurrentNumber(StereoGroup.StereoGroupType.Or);
				StereoGroup.ResetCurrentNumber(StereoGroup.StereoGroupType.And);
				for (int i = 0, len = frags.Count; i < len; i++)
				{
					Fragment frag = (Fragment)frags[i];
					// Fragments attached to a reaction arrow keep their stereo settings.
					if (frag.GetParent(ReactionArrow.OTYPE) != null) continue;
					if (coreOnly && frag.GetParent(Rgroup.OTYPE) != null) continue;
					frag.SetStereo(mode);

					// In a reaction, the counter for the chosen group type moves on by one after
					// each fragment, so consecutive fragments see different numbers.
					if (mayBeRxn && mode == CALSARIX.Draw.Chemistry.StereoFlag.StereoModeEnum.Or)
					{
						StereoGroup.SetCurrentNumber(StereoGroup.GetCurrentNumber(StereoGroup.StereoGroupType.Or) + 1,
							StereoGroup.StereoGroupType.Or);
					}
					else if (mayBeRxn && mode == CALSARIX.Draw.Chemistry.StereoFlag.StereoModeEnum.And)
					{
						StereoGroup.SetCurrentNumber(StereoGroup.GetCurrentNumber(StereoGroup.StereoGroupType.And) + 1,
							StereoGroup.StereoGroupType.And);
					}
				}
			}

			// Conflict resolution runs after all fragments have their new mode.
			StereoGroup.ResolveStereoGroupConflicts(this);
            moleculeStereo.UpdateNeeded = true;
            moleculeStereo.Relocate();
		}
		
		/// <summary>
		/// Puts each fragment's stereo flag under the molecule stereo flag, skipping flags already
		/// there, so repeated calls add no duplicates. Does nothing when the molecule has no stereo
		/// flag.
		/// </summary>
		public virtual void RebuildStereo()
		{
            MoleculeStereo moleculeStereo = StereoFlag;
            if (moleculeStereo != null)
            {
                ArrayList frags = GetChildrenOfType(Fragment.OTYPE);
                if (frags != null)
                {
                    foreach (Fragment f in frags)
                    {
                        FragmentStereo stereo = f.StereoFlag;
                        // Fragments without a stereo flag are skipped.
                        if (stereo != null && !moleculeStereo.HasChild(stereo))
                        {
                            moleculeStereo.AddChild(stereo);
                        }
                    }
                }
            }
		}
		
		/// <summary>
		/// True only when the molecule has a reaction arrow child and at least one Rgroup child.
		/// </summary>
		public virtual bool IsRxnWithRgroupDef()
		{
			if (GetChild(ReactionArrow.OTYPE) != null)
			{
				ArrayList rgList = GetChildrenOfType(Rgroup.OTYPE);
				if (rgList != null && rgList.Count > 0)
					return true;
			}
			return false;
		}
		#endregion
		
		#region Public Properties
		/// <summary>
		/// Both counts must be over 100. For example, 150 Sgroups and 80 atoms give false.
		/// </summary>
		public bool IsLargeSequenceStructure() 
		{
			return (SgroupCount > 100 && AtomCount > 100);
		}
		#endregion
		
		#region Package/Protected Methods
		/// <summary>
		/// True only when the molecule has no atoms and does have a NoStruct child.
		/// </summary>
		public virtual bool isNoStructure()
		{
			ArrayList atoms = GetChildrenOfType(Atom.OTYPE);
			NoStruct noStruct = (NoStruct)GetChild(NoStruct.OTYPE);
			if (atoms == null || atoms.Count <= 0)
			{
				if (noStruct != null )
					return true;
			}
			return false;
		}
		#endregion
		
		#region Sequence Methods
		
		/// <summary>
		/// Asks the main abbreviation Sgroup; false when there is none.
		/// </summary>
		public bool IsSequenceLinker()
		{
          
				Sgroup main = GetMainAbbrev();
			   return (main != null && main.IsSequenceLinker());

		}
		
		#endregion

		#region  Static methods
		/// <summary>
		/// Compares the keys that CaldaDexAPIIO.GetNEMAKey produces for the two molecules.
		/// </summary>
		public static bool IsIdenticalStructure(Molecule mol1, Molecule mol2)
		{
            string nemakey1 = CaldaDexAPIIO.GetNEMAKey(mol1);
            string nemakey2 = CaldaDexAPIIO.GetNEMAKey(mol2);

            // A case-sensitive String.Compare. Two null keys compare equal, while a null key and a
            // non-null key do not.
            return (String.Compare(nemakey1, nemakey2, false) == 0);
        }
		#endregion

		/// <summary>
		/// Utility function to join the ids of a list of nodes into a string
		/// </summary>
		/// <param name="list">A list of Node objects</param>
		/// <returns>Delimited list of Node ids</returns>
		private string arrayListToString(ArrayList list)
		{
			// A null list gives null, while a list with no Node entries gives an empty string.
			if(list != null)
			{
				System.Text.StringBuilder str = new System.Text.StringBuilder();
				for (int i = 0, count = list.Count; i < count; i++)
				{
					Node n = list[i] as Node;
					if(n != null)
						{
							// The delimiter goes only between ids, so three nodes give id,
							// delimiter, id, delimiter, id. Entries that are not Nodes are skipped
							// without adding a delimiter.
							if(str.Length > 0)
							{
								str.Append(strRealBondVectorBondDelimiter);
							}
							str.Append(n.Id);
						}
				}
				return str.ToString();
			}
			return null;
		}
	}
}
