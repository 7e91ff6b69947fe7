using System;
using System.Collections;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Chemistry;
using System.Linq;

namespace CALSARIX.Draw.Chemistry
{
    public partial class Molecule : ChemObject, IStructureHandle
    {
        /// <summary>
        /// This method returns the number of sequences that are found on this molecule
        /// </summary>
        public virtual int SequenceCount
        {
            get
            {
                int count = 0;
                ArrayList sgroups = this.GetChildrenOfType(Sgroup.OTYPE);

                if (sgroups != null)
                {
                    foreach (Sgroup sg in sgroups)
                    {
                        // Null entries are skipped rather than counted.
                        if (sg == null)
                            continue;

                        if (sg.IsSequenceAbbreviation())
                            count++;
                    }
                }

                return count;
            }
        }
        /// <summary>
        /// Tests Molecule to see if there are non/standard DNA/RNA
        /// sequences.
        /// Returns TRUE if there are non standared DNA/RNA sequences
        /// found.
        /// Returns FALSe if there are no non-standard DNA/RNA
        /// sequences found.
        /// </summary>
        /// <returns></returns>
        public virtual bool HasNonStandardSequence()
        {
            ArrayList sgroups = this.GetChildrenOfType(Sgroup.OTYPE);
            if (sgroups != null)
            {

                foreach (Sgroup sgroup in sgroups)
                {
                    //A test to see if Sgroup is valid
                    if (sgroup != null)
                    {

                        // A superatom class starting with "MOD" or any mutation data counts as
                        // non-standard on its own, whether or not the Sgroup is a sequence.
                        if (sgroup.SuperatomClass.StartsWith("MOD") || sgroup.IsMutationData)
                        {
                            return true;
                        }
                        else
                        {
                            // Otherwise only a sequence abbreviation that is standard neither in
                            // the central library nor in the standard set counts.
                            if (sgroup.IsStandardCentralLibraryAminoAcidsDNARNA == false 
                                && (sgroup.IsSequenceAbbreviation() && sgroup.IsStandardAminoAcidsDNARNA == false))
                            {
                                return true;
                            }

                        }
                    }
                }
            }

            return false;
        }
        /// <summary>
        /// Looks to see if there are any contracted sequences.
        /// Returns TRUE if there are contracted sequences found.
        /// Returns FALSE if there are no contracted sequences.
        /// </summary>
        /// <returns></returns>
        public virtual bool HasContractedSequence()
        {
            ArrayList sgroups = GetChildrenOfType(Sgroup.OTYPE);
            if (sgroups != null)
            {
                foreach (Sgroup sgroup in sgroups)
                {
                    //Wombat14055:Sequence check shold be contracted abbreviation
                    if (sgroup != null && sgroup.IsSequenceAbbreviation() && !sgroup.ExpandedFlag)
                    {
                        return true;
                    }
                }
            }

            return false;
        }
        public virtual bool HasContractedAbbreviation()
        {
            ArrayList sgroups = this.GetChildrenOfType(Sgroup.OTYPE);
            if (sgroups != null)
            {
                foreach (Sgroup sgroup in sgroups)
                {
                    // Unlike HasContractedSequence, this counts any contracted abbreviation.
                    if (sgroup != null && sgroup.IsAbbreviation() && !sgroup.ExpandedFlag)
                    {
                        return true;
                    }
                }
            }

            return false;
        }
        /// <summary>
        /// Searches the molecule for a StereoGroup object with the parameter imported Type and Stereo value.
        /// If there is a match it will return a reference to that StereoGroup.
        /// Otherwise it will return null.
        /// </summary>
        /// <param name="type"></param>
        /// <param name="number"></param>
        /// <returns></returns>
        public StereoGroup GetStereoGroup(StereoGroup.StereoGroupType type, int number)
        {
            ArrayList stereoGroups = GetChildrenOfType(StereoGroup.OTYPE);
            if (stereoGroups != null)
            {
                foreach (StereoGroup child in stereoGroups)
                {
                    // The first StereoGroup matching both type and number is returned.
                    if (child.Type == type && child.Number == number)
                    {
                        return child;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// return arraylist of markush group data sgoup list
        /// </summary>
        /// <returns></returns>
        public ArrayList GetMarkushGroupData()
        {
            ArrayList sgroups = GetChildrenOfType(Sgroup.OTYPE);
            // mds is created only on the first match, so the result is null, not empty, when there
            // is no Markush group data.
            ArrayList mds = null;
            if (sgroups != null)
            {
                foreach (Sgroup s in sgroups)
                {
                    if (s.IsMarkushGroupData)
                    {
                        if (mds == null)
                            mds = new ArrayList();
                        mds.Add(s);
                    }
                }
            }
            return mds;
        }

        /// <summary>
        /// Replace all Atom and Bond Config Labels with Data Sgroups so that
        /// the information is properly serialized into V3000 Mol files.  Only
        /// call this before printing out to V3000 Mol Files.
        ///
        /// Must first call Molecule.AddRingToTheLabel() before calling this method
        /// because that function adds and updates what information to print for 
        /// Sgroup Data.
        /// </summary>
        public void CreateDataSgroupForConfigLabels()
        {
            // Get the list of all Atom and Bond Conf Labels
            ArrayList config_labels = GetChildrenOfType(ConfigLabel.OTYPE);
            if (config_labels != null)
            {
                int n = 0, size = config_labels.Count;
                for (; n < size; n++)
                {
                    ConfigLabel cfg_label = (ConfigLabel)config_labels[n];
                    // we only need to create Data Sgroup for non-empty and visible ConfigLabels
                    if (cfg_label.Text.Length > 0 && cfg_label.Visible)
                    {
                        // - figure out what fieldName and fieldData we need to save out
                        // - but first, figure out which parent this config label belong too:
                        //      an (Atom) or a (Bond) object because we need to know
                        //      what mol index we should give to this Sgroup (only if
                        //      this sgroup is contain an atom)
                        ChemObject label_parent = cfg_label.GetAtomOrBondChild();
                        // Any parent that is not an Atom is written with the bond field name.
                        string field_name = (label_parent is Atom) ? "SDRAW_ATOM_CONFIG" : "SDRAW_BOND_CONFIG";
                        string field_data = cfg_label.Text;

                        ChemText cfg_text = label_parent.GetParent(ChemText.OTYPE) as ChemText;
                        if (cfg_text != null)
                        {
                            StereoGroup.StereoGroupType type = cfg_text.StereoType;
                            if (type == StereoGroup.StereoGroupType.Or ||
                                type == StereoGroup.StereoGroupType.And)
                            {
                                // Under Or or And stereo text the label text is wrapped, so "R" is
                                // written as "(R)".
                                field_data = "(" + field_data + ")";
                            }
                        }


                        // we can create a Sgroup here for the config label
                        Sgroup sgroup = new Sgroup();
                        this.AddChild(sgroup);
                        sgroup.SetProperty(Sgroup.TYPE, "DAT");
                        sgroup.SetProperty(Sgroup.FIELDDESCRIPTION, field_name);
                        sgroup.SetProperty(Sgroup.DATATEXT, field_data);

                        // location relative to the atom??? :
                        CALSARIX.Draw.Utils.Point3d loc;
                        // The data coordinate is the label base point plus its Xyz offset, e.g.
                        // (2,3,0) plus (0.5,-0.2,0) gives (2.5,2.8,0). A label without Xyz uses
                        // the base point alone.
                        if (cfg_label.Xyz != null)
                        {
                            loc = new Point3d(cfg_label.Xyz.x,
                                              cfg_label.Xyz.y,
                                              cfg_label.Xyz.z);
                        }
                        else
                        {
                            loc = new Point3d();
                        }

                        Point3d basePoint = cfg_label.GetBasePoint();
                        basePoint.Add(loc);
                        sgroup.SetProperty(Sgroup.DATACOORD, basePoint);
                        // orientation -- always T for Config Label:
                        sgroup.SetProperty(Sgroup.FIELDTYPE, "T");
                        // relative placement -- always absolute for Config Label:
                        sgroup.DataRelativePlacementFlag = false;
                        // The atom or bond owning the label becomes the Sgroup's child, which ties
                        // the data field to it.
                        sgroup.AddChild(label_parent);
                    }
                }
            }

            // nothing to return and all done

        } // end of CreateDataSgroupForConfigLabel()




        /// <summary>
        /// Remove all DAT Sgroup created for the Atom Config label(s).  This is necessary
        /// because when the external caller (Catalyst) call the SDF / Mol's
        /// get method, it will create the mol file text for continued processing
        /// (etc. updating the value of the fieldData), This function will
        /// be called to remove the current Sgroup created due to the config
        /// label, and a new Sgroup will be created to host the values for
        /// config labels.
        /// This must called before Molecule.CreateDataSgroupForConfigLabels().
        /// </summary>
        public void RemoveDataSgroupForConfigLabels()
        {
            ArrayList sgroups = this.Sgroups;
            if (sgroups != null)
            {
                // Walking from the end means destroying an Sgroup never shifts an entry that is
                // still to be visited.
                for (int n = sgroups.Count - 1; n >= 0; n--)
                {
                    Sgroup aSgroup = sgroups[n] as Sgroup;

                    // Type and field name are compared case-insensitively, so the names written by
                    // CreateDataSgroupForConfigLabels are found in any letter case.
                    if (String.Compare(aSgroup.Type, "DAT", true) == 0)
                    {
                        if (String.Compare(aSgroup.FieldDescription, "SDRAW_ATOM_CONFIG", true) == 0 ||
                            String.Compare(aSgroup.FieldDescription, "SDRAW_BOND_CONFIG", true) == 0)
                        {
                            // get the atom(s) list
                            ArrayList atoms = aSgroup.GetChildrenOfType(Atom.OTYPE);

                            // finally, remove Sgroup
                            aSgroup.Destroy();
                        }
                    }

                } // end of for Sgroup

            } // end of 'if sgroup != null'
        } // end of RemoveAtomConfigSgroup()

        public virtual bool Has3dFeature()
        {
            ArrayList features = this.GetChildrenOfType(Feature3D.OTYPE);
            if (features != null && features.Count > 0)
                return true;
            return false;
        }

        /// <summary>
        /// This method checks for Feature3d and Dimension tag to
        /// determine if it is 3d structure
        /// </summary>
        /// <returns></returns>
        public bool IsThreeDStructure
        {
            get
            {
                // A Feature3D child makes this true even when Dimension is not the 3D code;
                // IsThreeDimensional checks Dimension alone.
                return this.Has3dFeature() || (this.Dimension == Molecule.DimensionCode_3D);
            }
        }

        /// <summary>
        /// This method checks the Dimension tag to
        /// determine if it is 3d structure
        /// </summary>
        /// <returns></returns>
        public bool IsThreeDimensional
        {
            get
            {
                return (this.Dimension == Molecule.DimensionCode_3D);
            }
        }
        /// <summary>
        /// Searchs the molecule for collection object. Currently this is
        /// used from the graphic file exporter to see if there is a collection
        /// object so that the Molfile including the uninterested part can be
        /// saved correctly ( in case of full-reaction )
        /// </summary>
        public bool HasCollection
        {
            get
            {
                // Any non-empty child list under HighlightInfo counts, as does any Collection with
                // at least one child type.
                HighlightInfo highlight_info = (HighlightInfo)GetChild(HighlightInfo.OTYPE);
                if (highlight_info != null)
                {
                    ArrayList types = highlight_info.ChildrenTypes;
                    if (types != null && types.Count > 0)
                    {
                        foreach (NodeProperty type in types)
                        {
                            ArrayList childList = highlight_info.GetChildrenOfType(type);
                            if (childList != null && childList.Count > 0)
                                return true;
                        }
                    }
                }

                ArrayList collections = GetChildrenOfType(Collection.OTYPE);
                if (collections != null)
                {
                    for (int i = 0, size = collections.Count; i < size; i++)
                    {
                        ArrayList collection_types = ((Collection)collections[i]).ChildrenTypes;
                        if (collection_types != null && collection_types.Count > 0)
                            return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// This method checks if this molecule requires writing V3000 format
        /// molfile when calling CsChemAPI functions: 
        /// "molfileOut", "calsarixOut". ("SaveMol", "SaveCalsarix").
        /// </summary>
        public bool HasV3000Stereo
        {
            get
            {
                MoleculeStereo mStereo = this.StereoFlag;
                if (mStereo != null)
                {
                    // This getter changes state: both stereo mode updates run before any mode is
                    // read, and RgStereoMode is only current after the second.
                    mStereo.ForceUpdateStereoMode();
                    mStereo.UpdateStereoMode();            // to update RgStereoMode
                    // StereoGroup and-or StereoFlag
                    if (this.HasStereoGroupOnNonStereoCenter == true)
                        return true;
                    // 16554-> all valid chirality will need V3000
                    if (IsReaction())
                    {
                        // The reaction branch comes first, so a reaction that also has Rgroups is
                        // judged only by its fragment stereos, never by RgStereoMode.
                        ArrayList fragStereos = mStereo.GetChildrenOfType(FragmentStereo.OTYPE);
                        if (fragStereos != null)
                        {
                            foreach (FragmentStereo fs in fragStereos)
                            {
                                if (fs.StereoMode == CALSARIX.Draw.Chemistry.StereoFlag.StereoModeEnum.Mixed ||
                                    fs.StereoMode == CALSARIX.Draw.Chemistry.StereoFlag.StereoModeEnum.Or)
                                {
                                    return true;
                                }
                            }
                        }
                    }
                    else if (HasRgroup())
                    {
                        if (mStereo.RgStereoMode == CALSARIX.Draw.Chemistry.StereoFlag.StereoModeEnum.Mixed ||
                            mStereo.RgStereoMode == CALSARIX.Draw.Chemistry.StereoFlag.StereoModeEnum.Or)
                        {
                            return true;
                        }
                        // Besides RgStereoMode, only fragment stereos whose fragment lies under an
                        // Rgroup count here.
                        ArrayList fragStereos = mStereo.GetChildrenOfType(FragmentStereo.OTYPE);
                        if (fragStereos != null)
                        {
                            foreach (FragmentStereo fs in fragStereos)
                            {
                                Node fragObj = fs.Fragment;
                                if (fragObj != null &&
                                    fragObj.GetParent(Rgroup.OTYPE) != null)
                                {
                                    if (fs.StereoMode == CALSARIX.Draw.Chemistry.StereoFlag.StereoModeEnum.Mixed ||
                                        fs.StereoMode == CALSARIX.Draw.Chemistry.StereoFlag.StereoModeEnum.Or)
                                    {
                                        return true;
                                    }
                                }
                            }
                        }
                    }
                    else if (mStereo.StereoMode == CALSARIX.Draw.Chemistry.StereoFlag.StereoModeEnum.Mixed ||
                        mStereo.StereoMode == CALSARIX.Draw.Chemistry.StereoFlag.StereoModeEnum.Or)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Returns true if there is a Atom found with StereoText that does not
        /// have stereo configuration.
        /// </summary>
        public bool HasStereoGroupOnNonStereoCenter
        {
            get
            {
                if (AtomCount > 0)
                {
                    foreach (Atom atom in Atoms)
                    {
                        // Only atoms whose ChemText sits under a StereoGroup are tested. A stereo
                        // label on an atom that is not a stereo center is enough to return true.
                        ChemText ct = atom.GetParent(ChemText.OTYPE) as ChemText;
                        if (ct != null && ct.GetParent(StereoGroup.OTYPE) != null)
                        {
                            if (!atom.IsStereoCenter())
                                return true;
                        }
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// This method checks item numbers of atoms, bonds, Rgs, and Sgs.
        /// if any items number is greater than 999, it will return true.
        /// </summary>
        public bool HasV3000ItemNumber
        {
            get
            {
                int atomCount = AtomCount;
                int bondCount = this.BondCount;
                ArrayList rgs = GetChildrenOfType(Rgroup.OTYPE);
                ArrayList sgs = this.GetChildrenOfType(Sgroup.OTYPE);

                if (HasMultGroup())
                {
                    // With multiple groups, the atom and bond counts come from an expanded clone so
                    // this molecule stays unexpanded.
                    Molecule tmpMol = (Molecule)this.Clone();
                    tmpMol.ExpandMultGroups();
                    atomCount = tmpMol.AtomCount;
                    bondCount = tmpMol.BondCount;
                }

                // The limit is 999 per kind: 999 atoms stay V2000, 1000 need V3000.
                if (atomCount > 999 || bondCount > 999 ||
                    (rgs != null && rgs.Count > 999) ||
                    (sgs != null && sgs.Count > 999))
                    return true;

                // check Sgroup
                if (sgs != null)
                {
                    foreach (Sgroup sg in sgs)
                    {
                        // A COM component order above 999 or any MUL with a variable repeat also
                        // requires V3000.
                        if ("COM" == sg.Type && sg.ComponentOrder > 999)
                            return true;
                        else if ("MUL" == sg.Type && sg.MultGroupVariableRepeat.Length > 0)
                            return true;
                    }
                }

                return false;
            }
        }
        /// <summary>
        /// This method checks zero order bond exists. such as 
        /// HydrogenBond, CoordinatinBond..
        /// </summary>
        public bool HasV3000ZeroOrderBonds
        {
            get
            {
                if (this.Bonds != null)
                {
                    foreach (Bond bond in Bonds)
                    {
                        // Only hydrogen and coordination bond orders count here.
                        if (bond.Order == Bond.BondTypeEnum.HYDROGEN_BOND
                            || bond.Order == Bond.BondTypeEnum.COORDINATION_BOND)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }
        /// <summary>
        /// this method checks atom list.
        /// if atom names count is greater than 16, we need write V3000.
        /// </summary>
        public bool HasV3000AtomList
        {
            get
            {
                if (this.Atoms != null)
                {
                    foreach (Atom atom in Atoms)
                    {
                        ArrayList atomNames = atom.GetArrayListProperty(Atom.ATOMNAMELIST);
                        // More than 16 names needs V3000: 16 still fits, 17 does not.
                        if (atomNames != null && atomNames.Count > 16)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }
        /// <summary>
        /// This method searches if there is any sequence
        /// containing FIELDNAME or CONNECT info.
        /// </summary>
        public bool HasNewSequence
        {
            get
            {
                if (this.Sgroups != null)
                {
                    foreach (Sgroup sg in Sgroups)
                    {
                        // A sequence counts only with a non-zero SequenceID while contracted.
                        if (0 != sg.SequenceID && !sg.ExpandedFlag)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }
        /// <summary>
        /// This method returns true if any one of molecule bond are multiple end.
        /// </summary>
        public bool HasMultipleEndBond
        {
            get
            {
                if (Bonds != null)
                {
                    foreach (Bond bond in Bonds)
                    {
                        // Any non-zero MultiEndPoints value counts.
                        if (bond.MultiEndPoints != 0)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }
        /// <summary>
        /// This method returns Feature3DType.Fixed Feature3D object. 
        /// </summary>
        /// <returns></returns>
        public Feature3D GetFixed3DObject()
        {
            ArrayList features = GetChildrenOfType(Feature3D.OTYPE);
            {
                if (features != null)
                {
                    foreach (Feature3D feature in features)
                    {
                        // Type -17 is the same code ConvertFixedPosition writes, so the two must
                        // change together. Only the first such feature is returned.
                        if (feature.Type == -17)
                        {
                            return feature;
                        }
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// This method creates Feature3DFixed Object in V3000 molfile format. 
        /// V2000 format do not supports 3D fixed list.
        /// In V2000 format, atom can't have fix feature even there is Feature3DFiex Object.
        /// </summary>
        public void ConvertFixedPosition()
        {
            ArrayList atoms = this.Atoms;
            Feature3D fixedPos = null;
            if (atoms != null)
            {
                foreach (Atom atom in atoms)
                {
                    if (atom.FixedPosition)
                    {
                        if (fixedPos == null)
                        {
                            // A single feature is created on the first fixed atom and holds all of
                            // them. None is created if no atom is fixed.
                            fixedPos = new Feature3D();
                            AddChild(fixedPos);
                            fixedPos.Type = -17;
                        }
                        fixedPos.AddChild(Feature3DBasisObject.OTYPE, atom);
                    }
                }
            }
        }
        /// <summary>
        /// This method converts Fixed 3D object to atoms FixedPosition.
        /// In V2000 format, atom can't have fixed feature even there is Feature3DFiex Object.
        /// Once atom read V2000, we converts fixed object back to atoms FixedPosition.
        /// </summary>
        public void ConvertFixed3D()
        {
            Feature3D fixed3d = GetFixed3DObject();
            if (fixed3d != null)
            {
                ArrayList basisObjs = fixed3d.BasisObjects;
                if (basisObjs != null)
                {
                    // Every basis object is cast to Atom.
                    foreach (Atom atom in basisObjs)
                    {
                        atom.FixedPosition = true;
                    }
                }
                // The feature is destroyed after the flags are copied, so from here on the atom
                // flags are the only record of fixed atoms.
                fixed3d.Destroy();
            }
        }

        /// <summary>
        /// Test to see if there are graphics objects or
        /// objects that are not in the molecule default.
        /// This must check in order to save to Mol file.
        /// </summary>
        public bool ContainsObjectsWithNonDefaultProperties
        {
            get
            {
                // For reagents we must save the
                // complete new format structure
                if (this.ChildrenTypes != null)
                {
                    foreach (NodeProperty prop in this.ChildrenTypes)
                    {

                        ArrayList items = this.GetChildrenOfType(prop);
                        // Only the first item decides whether a child type is treated as graphics
                        // objects.
                        if (items != null && items.Count > 0)
                        {
                            //ChildrenTypes might contain more than one kind of GraphicsObjects for example
                            // TEXT and/or REST_OF_LINE, what if there is a case that childrenTypes contain a little teeny
                            // bit OBJECTS for some reason.
                            if (items[0] is ChemGraphicsObject)
                            {
                                foreach (ChemGraphicsObject obj in items)
                                {
                                    if (obj.HasNonDefaultProperty)
                                    {
                                        // While the arrow has reagents, no object returns true
                                        // here, so such a molecule always reports false.
                                        if (!IsReagent())
                                        {
                                            return true;
                                        }
                                    }
                                } // end of for
                            }
                        } // end of if 

                    } // end of foreach
                }
                return false;
            }

        }

        /// <summary>
        /// This method is now (private), it was "public" sometimes getting an error on Alpha version of macos CsChemAPI.dll
        /// </summary>
        /// <returns></returns>
        private bool IsReagent()
        {
            // This looks only at the arrow's reagent count. IsReagentMolecule instead checks the
            // IsReagent flag of fragments.
            ReactionArrow arrow = (ReactionArrow)this.GetChild(ReactionArrow.OTYPE);
            if (arrow != null)
            {
                if(arrow.ReagentCount > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }

            return false;
        }
        /// <summary>
        /// This method returns true if this molecule is a reaction containing reagent fragments, false otherwise.
        /// </summary>
        /// <returns></returns>
        public virtual bool IsReagentMolecule()
        {
            if (!IsReaction())
            {
                return false;
            }
            try
            {
                // Cast<Fragment> throws on a child that is not a Fragment. The catch turns that
                // into false.
                ArrayList fragments = this.GetChildrenOfType(Fragment.OTYPE);
                if (fragments != null && fragments.Count > 0)
                {
                    ArrayList reagents = new ArrayList(fragments.Cast<Fragment>().Where(d => { return d.IsReagent; }).ToList());
                    if (reagents != null && reagents.Count > 0)
                    {
                        return true;
                    }
                }
            }
            catch
            {
                return false;
            }
            return false;
        }

        /// <summary>
        /// This method returns true if arrow exits. which mean, this is reaction.
        /// </summary>
        /// <returns></returns>
        public virtual bool IsReaction()
        {
            ReactionArrow arrow = (ReactionArrow)GetChild(ReactionArrow.OTYPE);
            if (arrow != null)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        [Obsolete("This method is obsolete. Use New method IsReaction().", false)]
        public virtual bool isReaction()
        {
            return IsReaction();
        }
        /// <summary>
        /// This method returns true if this molecule contain single arrow.
        /// </summary>
        public bool ContainsSingleReactionArrow
        {
            get
            {
                ArrayList arrows = GetChildrenOfType(ReactionArrow.OTYPE);
                // Exactly one arrow is needed; zero or several give false.
                return (arrows != null && arrows.Count == 1);
            }
        }
        /// <summary>
        /// This method returns true if this molecule contain multiple arrow.
        /// </summary>
        public bool ContainsMultipleReactionArrows
        {
            get
            {
                ArrayList arrows = GetChildrenOfType(ReactionArrow.OTYPE);
                // Two or more arrows are needed.
                return (arrows != null && arrows.Count > 1);
            }
        }
        /// <summary>
        /// This method checks if arrow has failed method.
        /// </summary>
        public bool ContainsFailedArrow
        {
            get
            {
                ReactionArrow arrow = (ReactionArrow)GetChild(ReactionArrow.OTYPE);
                // Only the first arrow child is checked.
                if (arrow != null && arrow.FailedArrow != ReactionArrow.ReactionArrowFailedType.FAILED_NONE)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
        /// <summary>
        /// This method iterates through atoms to see if any one atom
        /// contains LonePairStyle other than 0.
        /// </summary>
        public bool ContainsAtomWithLonePairs
        {
            get
            {
                ArrayList atoms = Atoms;
                if (atoms != null)
                {
                    foreach (Atom atom in atoms)
                    {
                        if (atom.LonePairStyle > 0)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }
        /// <summary>
        /// This method checks if molecule is a reaction containing Rgroups, if so, it will return true.
        /// </summary>
        public bool ContainsRgroupInReaction
        {
            get
            {
                if (IsReaction() && HasRgroup())
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// This method checks if molecule contains fragment groups, if so, it will return true.
        /// </summary>
        public bool ContainsFragmentGroup
        {
            get
            {
                ArrayList fgs = GetChildrenOfType(FragmentGroup.OTYPE);
                if (fgs != null && fgs.Count > 0)
                {
                    return true;
                }
                return false;
            }
        }
        public bool ContainsSequence
        {
            get
            {
                ArrayList seqs = GetChildrenOfType(Sequence.OTYPE);
                if (seqs != null && seqs.Count > 0)
                    return true;
                return false;
            }
        }
        /// <summary>
        /// This method returns true if molecule contains
        /// graphics objects.
        /// </summary>
        public bool ContainsGraphicsObjects
        {
            get
            {
                bool containsGraphicsObjects = false;
                foreach (NodeProperty gType in GraphicsObject.AllGraphicsObjectTypes)
                {
                    ArrayList gs = GetChildrenOfType(gType);
                    if (gs != null && gs.Count > 0)
                    {
                        containsGraphicsObjects = true;
                        break;
                    }
                }
                // this is a bit confusing because fragment groups are returning true;
                return containsGraphicsObjects || ContainsFragmentGroup;
            }
        }
        /// <summary>
        /// This method returns true if molecule contains
        /// query features.
        /// </summary>
        public bool ContainsQueryFeature
        {
            get
            {
                ArrayList atoms = Atoms;
                if (atoms != null)
                {
                    foreach (Atom item in atoms)
                    {
                        if (item.HasQueryFeature)
                        {
                            return true;
                        }
                    }
                }
                ArrayList bonds = Bonds;
                if (bonds != null)
                {
                    foreach (Bond item in bonds)
                    {
                        if (item.HasQueryFeature)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }
        /// <summary>
        /// This method returns true if molecule contains
        /// an atom with a radical.
        /// </summary>
        public bool ContainAtomWithRadical
        {
            get
            {
                ArrayList atoms = Atoms;
                if (atoms != null)
                {
                    foreach (Atom item in atoms)
                    {
                        if (item.Radical > 0)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Some Rules were carried over from the previous AppKit;
        /// this one checks whether a component was drawn
        /// between the start and end of the reaction arrow.
        /// Note that reagents are not counted.
        /// </summary>
        public bool HasComponentAroundSingleArrow
        {
            get
            {
                if (ContainsSingleReactionArrow)
                {
                    // Reaction molecules with reagent fragments are never reported here.
                    if (IsReagentMolecule() == false)
                    {
                        ReactionArrow arrow = (ReactionArrow)GetChild(ReactionArrow.OTYPE);
                        if (arrow != null)
                        {
                            ArrayList fragments = GetChildrenOfType(Fragment.OTYPE);
                            if (fragments != null)
                            {
                                foreach (Fragment item in fragments)
                                {
                                    Point3d fragPoint = Fragment.GetAtomCoordinateCenter(item);
                                    // The fragment's atom centre must lie strictly between the
                                    // arrow's start and end x, in either direction. With start 0
                                    // and end 10, a centre at 5 counts, but one at 0 or 10 does
                                    // not.
                                    if ((fragPoint.x < arrow.StartCoordinate.x && fragPoint.x > arrow.EndCoordinate.x)
                                        || (fragPoint.x > arrow.StartCoordinate.x && fragPoint.x < arrow.EndCoordinate.x))
                                    {
                                        return true;
                                    }
                                }
                            }
                        }
                    }
                }
                return false;
            }
        }
        /// <summary>
        /// This method checks the logic on page 10 of spec to determine whether mol should
        /// be saved as Nostructure browsing rxn. Basically checks if this molecule contain
        /// nostructure object and there is atom in the molecule, and this rxn molecule doesn't
        /// have reaction arrow object.
        /// </summary>
        public bool NostructureWithAtomsOnNoReaction
        {
            get
            {
                if (IsReaction())
                {
                    return false;
                }
                ArrayList baseNostructures = GetChildrenOfType(NoStruct.OTYPE);
                if (baseNostructures != null && baseNostructures.Count > 0)
                {
                    bool hasFragmentRgroup = false;
                    foreach (NoStruct item in baseNostructures)
                    {
                        Fragment frag = item.GetParent(Fragment.OTYPE) as Fragment;
                        if (frag != null && frag.GetParent(Rgroup.OTYPE) != null)
                        {
                            hasFragmentRgroup = true;
                        }
                        else
                        {
                            hasFragmentRgroup = false;
                        }
                    }
                    // This also needs at least one atom in the molecule.
                    if (hasFragmentRgroup == false && AtomCount > 0)
                    {
                        return true;
                    }
                }
                return false;
            }
        }
        /// <summary>
        /// This method helps fixing the incomplete structure with reactions.
        /// In rxn, fragments don't overlaps, most data will be in the fragments.
        /// If any data in the molecule, we need to fix it and put all those data into
        /// fragments.
        /// </summary>
        public virtual void CleanUpReaction()
        {
            ReactionArrow arrow = (ReactionArrow)GetChild(ReactionArrow.OTYPE);
            if (arrow != null)
            {
                arrow.CleanUpReaction(this);
            }
        }
        /// <summary>
        /// This method is called after all data assigned to its parents fragments. it moves all fragments
        /// to fix corrupted structure file. 
        /// </summary>
        public virtual void RearrangeReaction()
        {
            ReactionArrow arrow = (ReactionArrow)GetChild(ReactionArrow.OTYPE);
            if (arrow != null)
            {
                //orient the atoms so that Reagents are below and the Products
                //and Reactants are above
                arrow.RearrangeReaction(this);
            }
        }
        /// <summary>
        /// Searches child list for a collection node with the passed name and subnames.
        /// Returns null if not found. 
        /// </summary>
        /// <param name="name"></param>
        /// <param name="subname"></param>
        /// <returns></returns>
        public virtual Collection GetCollection(string name, string subname)
        {
            Collection collection = null;
            ArrayList collections = GetChildrenOfType(Collection.OTYPE);
            if (collections != null)
            {
                for (int i = 0; i < collections.Count; i++)
                {
                    // name and subname must not be null, since Equals is called on them. Matching
                    // is exact and the first match wins.
                    if (name.Equals(((Collection)collections[i]).Name) && subname.Equals(((Collection)collections[i]).SubName))
                    {
                        collection = (Collection)collections[i];
                        break;
                    }
                }
            }
            return collection;
        }
        /// <summary>
        /// Searches child list for all collection nodes with the passed name and subnames.
        /// Returns empty arraylist if no collections are found with the passed criteria.
        /// The subname only has to start with the passed subname.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="subname"></param>
        /// <returns></returns>
        public virtual ArrayList GetCollections(string name, string subname)
        {
            // The list is created only on the first match, so the result is null when nothing
            // matches.
            ArrayList aList = null;
            ArrayList collections = GetChildrenOfType(Collection.OTYPE);
            if (collections != null)
            {
                for (int i = 0; i < collections.Count; i++)
                {
                    // SubName only has to start with subname; Name must match exactly.
                    if (name.Equals(((Collection)collections[i]).Name) && ((Collection)collections[i]).SubName.StartsWith(subname))
                    {
                        if (aList == null)
                        {
                            aList = new ArrayList();
                        }
                        aList.Add(collections[i]);
                    }
                }
            }
            return aList;
        }
        /// <summary>
        /// removes all dialog collection nodes from molecule
        /// Test:  Create a structure with "used" highlight and "in graphics" highlight
        ///	Emulate Structure Dialog to set "in graphics" on
        ///	Emulate Structure Dialog to set "in graphics" off
        /// </summary>
        /// <param name="name"></param>
        /// <param name="subname"></param>
        /// <returns></returns>
        public virtual void RemoveCollection(string name, string subname)
        {
            ArrayList collections = GetCollections(name, subname);
            if (collections != null)
            {
                // The matches are destroyed from the end of the found list backwards.
                for (int i = collections.Count - 1; i >= 0; i--)
                {
                    ((Collection)collections[i]).Destroy();
                }
            }
        }
        /// <summary>
        /// This method adds another molecule into this molecule. currently not in use. and will be overridden.
        /// in KekuleMolecule class.
        /// </summary>
        /// <param name="mol"></param>
        /// <param name="frag"></param>
        public virtual bool AddFragment(Molecule mol, Fragment frag)
        {
            return false;
        }
        /// <summary>
        /// This method is called from MoveControler (nonmulti) case: XorCore.TGL_CORE_FUSE. it fuses molecule.
        /// </summary>
        /// <param name="templateAtoms"></param>
        /// <param name="tolerance"></param>
        /// <param name="fusedAtoms"></param>
        public virtual bool FuseMolecule(ArrayList templateAtoms, double tolerance, ArrayList fusedAtoms)
        {
            // Defaults: no fusing into contracted abbreviations, no required fuse atom, and the
            // template atom is destroyed unless another rule picks the structure atom.
            return FuseMolecule(templateAtoms, tolerance, fusedAtoms, false);
        }

        public virtual bool FuseMolecule(ArrayList templateAtoms, double tolerance, ArrayList fusedAtoms, bool AtomOnTopWins)
        {
            // Same as the full overload with no required fuse atom and no fusing into contracted
            // abbreviations.
            return FuseMolecule(templateAtoms, tolerance, fusedAtoms, false, null, AtomOnTopWins);
        }

        public virtual bool FuseMolecule(ArrayList templateAtoms, double tolerance, ArrayList fusedAtoms,
            bool fuseToContractedAbbrev, Atom fuseAtom)
        {
            return FuseMolecule(templateAtoms, tolerance, fusedAtoms,
                fuseToContractedAbbrev, fuseAtom, false);
        }

        /// <summary>
        ///  This method works in conjection with the multi-atom dnd framework.  It "fuses"
        /// the two molecules together, ie, any bonds that template molecule has to atoms beyond
        /// those being fused are added to the corresponding atom of the structure being fused
        /// to, and the overlapping atoms (except for the atom that will remain as the fused atom)
        ///  are destroyed.  Overlapping atoms are found by requiring them to be within the tolerance
        /// distance from the nearest atom.  If tolerance is less than 0, it will be calculated
        /// based on the average bond length.
        /// 
        ///  Extra constraints to the linear fusion:
        /// - atoms in contracted abbreviations are only fused when fuseToContractedAbbrev is set.
        /// - multi-end-point atoms are never fused.
        /// </summary>
        /// <param name="templateAtoms"> overlap atoms are destroyed here.</param>
        /// <param name="tolerance"></param>
        /// <param name="fusedAtoms"> atoms that need to be checked down the road so doNotRedraw can be turned off
        /// for them - this is a clumsy interplay between Core and ViewCore.  What we really want is
        /// for this method to access the view which the doc is in ( at least the caller )
        /// and turn the flag off at the right time around here someplace.
        /// Also Cool but harder - this is a data structure of paired atoms - the two atoms that were
        /// used to fuse.  Then Hand of God can then ask the View to figure out if that
        /// atom will be showing, and if so, to do an UPDATE for the atoms it was fused with -
        /// gets rid of the need for the doNotRedraw mess, and gets rid of the need for
        /// a second pass in view core - everything gets done all at once.  All that said ----
        /// this list can also be NULL, so for Remodel et al, who don't want this to be done (at
        /// least, they don't know it needs to be done), they can call without a fusedAtoms.
        /// </param>
        /// <param name="fuseToContractedAbbrev">tools only</param>
        /// <param name="fuseAtom">tools only</param>
        public virtual bool FuseMolecule(ArrayList templateAtoms, double tolerance, ArrayList fusedAtoms,
                bool fuseToContractedAbbrev, Atom fuseAtom, bool AtomOnTopWins)
        {
            Bond aromKek = null;				// find the first ring bond aromatic-ness as mask for others
            Atom fusedAtom = null;
            Atom overlapAtom = null;
            // A negative tolerance means it is derived as one tenth of the average bond length; an
            // average of 1.5 gives 0.15. When the result is below 0.001, as with an average of 0
            // for a structure without bonds, a fixed 0.1 is used so that a lone atom can still be
            // matched.
            if (tolerance < 0)
            {
                // do tolerance manually this time
                tolerance = (double)AverageBondLength / 10;
                //Wombat18032 it helps radicals with no bonds
                //did not overlap with the  atom.
                if (tolerance < 0.001)
                {
                    tolerance = 0.1;
                }
            }
            /**
             *  since we will be destroying atoms, GetOtherAtomOfBond will
             * fail, so save off needed properties, then reconstruct.
             * preconstruct in this case is putting current occurances to
             * a list, and reconfirming the same list after fuse is done.
             * to catch duplicates
             */
            ArrayList overlapTop = new ArrayList();
            // overlapTop and overlapBottom are always filled together. Index i in both names one
            // pair: the structure atom that is overlapped and the template atom lying on it. Later
            // steps find partners by this shared index, so the two lists must never be added to
            // separately.
            ArrayList overlapBottom = new ArrayList();
            int numOverlapAtoms = 0;								// top & bottom are parallel

            ArrayList templateList = templateAtoms;
            if (templateList == null)
                return false;

            int numTemplateAtoms = templateList.Count;

            // First pass: pair each template atom with the nearest structure atom within
            // tolerance. Nothing is changed in this loop, so returning false right after it leaves
            // the structure untouched.
            for (int i = 0; i < numTemplateAtoms; i++)
            {
                fusedAtom = (Atom)templateList[i];

                // release 7 rule - you may not touch a single atom to a contracted abbreviation;
                // the first template atom is exempt from this rule
                if (!fuseToContractedAbbrev && CALSARIX.Draw.Chemistry.Sgroup.ObjectInContractedAbbrev(fusedAtom, DisplaySinCys)
                    && templateAtoms[0] != fusedAtom)
                    continue;

                // multi-end-point atoms are not fused
                if (fusedAtom.MultiEndAtom == true)
                    continue;

                // see if we already found this one and put it on the list
                if (overlapTop.Contains(fusedAtom))
                    continue;

                // Only the single nearest atom is tried. If that atom fails a later check, the
                // template atom stays unpaired even when another atom also lies within tolerance.
                overlapAtom = FindNearestAtomWithin2D(fusedAtom.Xyz, tolerance);

                if (overlapAtom == null)
                    continue;

                // when a fuse atom is passed in, only fuse onto that atom
                if (fuseAtom != null && fuseAtom != overlapAtom)
                    continue;

                // The nearest atom may be another dropped template atom. Pairing two template
                // atoms would make the fuse destroy part of the template, so such hits are
                // skipped.
                if (templateAtoms.Contains(overlapAtom))  // wombat14034
                    continue;

                // release 7 rule - you may not touch a single atom to a contracted abbreviation
                if (!fuseToContractedAbbrev && CALSARIX.Draw.Chemistry.Sgroup.ObjectInContractedAbbrev(overlapAtom, DisplaySinCys))
                    continue;

                // multi-end-point atoms are not fused
                if (overlapAtom.MultiEndAtom == true)
                    continue;

                overlapTop.Add(overlapAtom);
                overlapBottom.Add(fusedAtom);

                numOverlapAtoms++;
            }

            // if we wind up with no overlap atoms, you fail, and quickly
            if (numOverlapAtoms == 0)
                return false;

            // Ring parents of the template atoms are collected before any atom is destroyed or
            // reparented. The list is only used by Kekulize at the end.
            ArrayList ringsInFragment = new ArrayList();

            // pre-construct. frankly, i just don't trust GetOtherAtomOfBond
            // to give reliable behaviour in the middle of a fusion so we are
            // taking notes for use later
            for (int i = 0; i < numTemplateAtoms; i++)
            {
                ArrayList rings = ((Atom)templateAtoms[i]).GetParentsOfType(Ring.OTYPE);
                DrawUtil.AppendNewArrayList(ringsInFragment, rings);
            }

            // protections against taking overlap atoms from unrelated fragments
            // also, heads you get into real trouble if you are taking atoms out
            // of other fragments and don't move them in with you
            AddTemplateAtomsToFragment(numOverlapAtoms, overlapTop, templateAtoms, fusedAtom);

            // replacedAtoms and preservedAtoms are parallel too, one entry per pair: the atom to
            // destroy and the atom that takes over its bonds.
            ArrayList replacedAtoms = new ArrayList();
            ArrayList preservedAtoms = new ArrayList();

            ArrayList topBonds;
            ArrayList bottomBonds;

            // damaged atom is usually bottom one, but not if we have passed in an
            // override atom, like for tools
            Atom damAtom;
            Atom damOppAtom;
            ArrayList damAtomList;
            ArrayList damOppAtomList;

            Sgroup sgroup;
            for (int i = 0; i < numOverlapAtoms; i++)
            {
                // fusedAtom is reused here. Before this loop it still held the last template atom
                // from the first pass, and that atom is what AddTemplateAtomsToFragment received
                // as its top atom.
                fusedAtom = (Atom)overlapBottom[i];
                overlapAtom = (Atom)overlapTop[i];

                // fairly arbitrary decision on which should go first
                // but i think this is right.  Damaged atom, renamed damAtom
                // below is the one who ends up being deleted. The undamaged
                // atom ends up staying.  This is very important, especially
                // in mulitple end point cases, which FORCE you to do this
                // damaged atom secification.
                ArrayList fuseBottomAtomAbbreviations = fusedAtom.GetAbbrevSgroupParents();

                // null these suckers out if they are EMPTY
                if (fuseBottomAtomAbbreviations != null && fuseBottomAtomAbbreviations.Count == 0)
                    fuseBottomAtomAbbreviations = null;

                ArrayList overlapAtomAbbreviations = overlapAtom.GetAbbrevSgroupParents();

                // null these suckers out if they are EMPTY
                if (overlapAtomAbbreviations != null && overlapAtomAbbreviations.Count == 0)
                    overlapAtomAbbreviations = null;

                // This decides which atom of the pair is destroyed. By default it is the dropped
                // template atom. The structure atom is destroyed instead when AtomOnTopWins is
                // set, or when the template atom is in an abbreviation and the structure atom is
                // in none or its first abbreviation is expanded, or when the structure atom has
                // type code 6 and the template atom does not.
                bool overlapAtomEdgeCase = AtomOnTopWins;

                if (overlapAtomEdgeCase == false)
                {
                    // two cases where the overtop atom is damage, not the undertop
                    // first one is if the dropped atom is in an abbreviation and the
                    // overlap atom is not in a contracted one
                    // ok, last one for release 7 only for carbons -> always vamp (13.x)
                    if (fuseBottomAtomAbbreviations != null &&
                        (overlapAtomAbbreviations == null || ((Sgroup)overlapAtomAbbreviations[0]).ExpandedFlag == true))
                    {
                        overlapAtomEdgeCase = true;
                    }
                    else if (overlapAtom.Type == 6 &&
                        fusedAtom.Type != 6)
                    {
                        overlapAtomEdgeCase = true;
                    }
                }

                // damAtomList and damOppAtomList follow the chosen side. IndexOf on one list and
                // indexing the other then still pairs atoms correctly, whichever side is destroyed
                // for this pair.
                if (overlapAtomEdgeCase == true)
                {
                    damAtom = overlapAtom;
                    damAtomList = overlapTop;
                    damOppAtom = fusedAtom;
                    damOppAtomList = overlapBottom;
                }
                else
                {
                    damAtom = fusedAtom;
                    damAtomList = overlapBottom;
                    damOppAtom = overlapAtom;
                    damOppAtomList = overlapTop;
                }

                // reparent-fix

                ArrayList damAbbrevSgroupParents = damAtom.GetParentsOfType(Sgroup.OTYPE);

                //Wombat12587: Avoid multiply counting atoms.
                if (damAbbrevSgroupParents != null && damAbbrevSgroupParents.Count > 0)
                {
                    // The destroyed atom is taken out of every Sgroup before its partner takes its
                    // place, so no Sgroup counts both atoms.
                    for (int n = damAbbrevSgroupParents.Count - 1; n >= 0; n--)
                    {
                        sgroup = (Sgroup)damAbbrevSgroupParents[n];
                        sgroup.RemoveChild(damAtom);
                    }
                }

                replacedAtoms.Add(damAtom);
                preservedAtoms.Add(damOppAtom);

                // fixes SD:2926
                damOppAtom.sgroupchanged = true;

                topBonds = damAtom.Bonds;
                bottomBonds = damOppAtom.Bonds;

                // fix some of them for bonds which exist between this damaged atom
                // and this preserve atom.  We followed this up by requiring that
                // the rings are entirely in fragments, so expanding the vamp atoms
                // in a std abbreviation cannot make containing rings go away. The
                // rings will still go away if the connections within the std
                // abbreviation cease to exist.
                ReplaceAtomToParents(damAtom, damOppAtom);

                // this is to deal with the case where the tools drop undamaged atom attaches directly
                // to overlapped atom
                if (fusedAtoms != null && fusedAtoms.Contains(damAtom))
                {
                    // If the destroyed atom was in the caller's fusedAtoms list, its partner takes
                    // its place there. The caller then never holds a destroyed atom.
                    fusedAtoms.Remove(damAtom);
                    fusedAtoms.Add(damAtom == fusedAtom ? overlapAtom : fusedAtom);
                }

                if (topBonds == null)
                    continue;

                // fix remaining atom-to-atom bonds
                for (int j = 0; j < topBonds.Count; j++)
                {
                    Bond bond = (Bond)topBonds[j];
                    Atom remainAtom = bond.GetOtherAtom(damAtom);

                    if (remainAtom == null)
                        continue;

                    // skip bonds that already exist on the preserved atom or lead to it
                    if (damOppAtom.HasBondToAtom(remainAtom) || damOppAtom == remainAtom)
                        continue;

                    // remainAtom is a neighbour of the destroyed atom. When that neighbour is
                    // itself paired on the same side, orderIndex finds its partner, and
                    // bondBetween is the bond the surviving atom already has to that partner, the
                    // same edge drawn twice. Example: pairs (A,a) and (B,b) with a and b
                    // destroyed; bond a–b maps to the existing A–B.
                    Bond bondBetween = null;
                    int orderIndex = damAtomList.IndexOf(remainAtom);

                    if (orderIndex >= 0)
                    {
                        Atom oppAtom = (Atom)damOppAtomList[orderIndex];
                        bondBetween = damOppAtom.FindBondToAtom(oppAtom);
                    }

                    // only need to reparent to rings for case 2
                    ArrayList ringsWithTemplate = null;

                    // When the edge already exists, the two orders are merged. If the existing
                    // bond has the higher order, it keeps that order and becomes the source for
                    // the new bond; it takes the template order only when no aromatic mask is set
                    // yet and the template bond is aromatic. Otherwise the existing bond takes the
                    // template bond's order.
                    if (bondBetween != null)
                    {
                        // Wombat9438-Don't match aromaticity back if there is any
                        // additional bond already existing.
                        ArrayList rings = bond.GetParentsOfType(Ring.OTYPE);
                        if (rings != null)
                        {
                            for (int n = rings.Count, k = 0; k < n; k++)
                            {
                                Ring ring = (Ring)rings[k];
                                if (!ring.HasChild(bondBetween))
                                    ring.AddChild(bondBetween);
                            }
                        }

                        // aromKek keeps only the first merged pair in which both bonds are
                        // aromatic. It is later passed to Kekulize as the mask for the other ring
                        // bonds.
                        if (aromKek == null && bondBetween.Prop_Aromatic == true &&
                            bond.Prop_Aromatic == true)
                        {
                            aromKek = bondBetween;
                        }

                        if ((int)bondBetween.Order > (int)bond.Order)
                        {
                            if (aromKek == null && bond.Prop_Aromatic == true)
                            {
                                bondBetween.Order = bond.Order;
                            }
                            // if this is an invalid bond, it is somehow an aromatic
                            // bond, so we are fixing it in terms of aromaticity so
                            // we don't have a choked on bond in the kekule aromaticity
                            // code, which has assertions against this.

                            ringsWithTemplate = bond.GetParentsOfType(Ring.OTYPE);
                            bond = bondBetween;
                        }
                        else
                        {
                            ringsWithTemplate = bondBetween.GetParentsOfType(Ring.OTYPE);
                            bondBetween.Order = bond.Order;
                        }
                    }

                    // final reparenting fix
                    Bond newBond;
                    // The new bond keeps the atom order of the source bond. When the destroyed
                    // atom was atom 0, the surviving atom becomes atom 0, so a stereo bond still
                    // starts at the same end.
                    if (bond.GetAtom(0) == damAtom || bond.GetAtom(0) == damOppAtom)
                    {
                        newBond = AddBond(damOppAtom, remainAtom, bond.Order, bond.Stereo);
                    }
                    else
                    {
                        newBond = AddBond(remainAtom, damOppAtom, bond.Order, bond.Stereo);
                    }

                    // skipping others since sdabbrev still goes away because the rings aren't within
                    // an abbreviation
                    if (newBond != null && damOppAtom.GetAbbrevSgroupParent() != null &&
                        !damOppAtom.GetAbbrevSgroupParent().IsSequenceAbbreviation())
                    {
                        damOppAtom.GetAbbrevSgroupParent().AddChild(newBond);
                    }

                    newBond.CopyProperties(bond);

                    // The new bond joins the rings of its source bond, the rings of a merged
                    // existing bond, and the source bond's abbreviation Sgroups.
                    ArrayList rings2 = bond.GetParentsOfType(Ring.OTYPE);
                    if (rings2 != null)
                    {
                        for (int k = 0; k < rings2.Count; k++)
                            ((Ring)rings2[k]).AddChild(newBond);
                    }

                    if (ringsWithTemplate != null)
                    {
                        for (int k = 0; k < ringsWithTemplate.Count; k++)
                            ((Ring)ringsWithTemplate[k]).AddChild(newBond);
                    }

                    var sgroupParents = bond.GetAbbrevSgroupParents();
                    if (sgroupParents != null)
                    {
                        foreach (Sgroup sgroupParent in sgroupParents)
                            sgroupParent.AddChild(newBond);
                    }
                } // end of for
            } // End of for numOverlapAtoms

            // The rings get false before the destroy loop and true after
            // ReparentNewBondsToRingAtom. These two calls must keep enclosing both steps.
            ArrayList ringList = GetChildrenOfType(Ring.OTYPE);
            if (ringList != null)
            {
                for (int i = 0; i < ringList.Count; i++)
                    ((Ring)ringList[i]).LoseWillToLiveAfterLosingChild(false);
            }

            // destroy the damaged, overlap atoms, and their bonds
            for (int i = 0; i < replacedAtoms.Count; i++)
            {
                damAtom = (Atom)replacedAtoms[i];
                damAtom.Replaced = true;

                if (damAtom.Bonds != null)
                {
                    // Every bond of a destroyed atom is marked Replaced before the atom itself is
                    // destroyed.
                    foreach (Bond bond in damAtom.Bonds)
                    {
                        bond.Replaced = true;
                        var aDamAtom = bond.GetParent(Atom.OTYPE) as Atom;
                        if (aDamAtom != null)
                        {
                            // this is dicey behavior - can't release... - needed for mult end points
                            // that are ring atoms
                            if (aDamAtom.Ring_Atom == true)
                                aDamAtom.RemoveChild(bond);
                        }
                    }
                }

                damAtom.Destroy();
            }

            // This runs after the destroyed atoms are gone, so only bonds on surviving atoms are
            // reparented.
            ReparentNewBondsToRingAtom(preservedAtoms);

            if (ringList != null)
            {
                for (int i = 0; i < ringList.Count; i++)
                    ((Ring)ringList[i]).LoseWillToLiveAfterLosingChild(true);
            }
            // need this for showboat when ring happens to be contained in one fragment, both aromatic.
            // Need to make the composite bond kekule as a result of vamping.
            if (aromKek != null)
            {
                //Remove aromaticity for atoms and bonds affacted by a newly formed bond (ringsInFragments)
                Kekulize(ringsInFragment, aromKek);
            }
            return true;
        }

        /// <summary>
        /// utility method used only in molecule fuse,
        /// made necessary by slow reparenting
        /// </summary>
        /// <param name="integrateAtoms"></param>
        private void ReparentNewBondsToRingAtom(ArrayList integrateAtoms)
        {
            // For each surviving atom, every parent atom flagged Ring_Atom receives each of the
            // survivor's bonds whose other atom is also under that ring atom. A bond already
            // present is not added twice.
            Atom integrateAtom;
            Atom ringAtom;
            Bond bond;

            for (int i = 0; i < integrateAtoms.Count; i++)
            {
                integrateAtom = (Atom)integrateAtoms[i];
                ArrayList parents = integrateAtom.GetParentsOfType(Atom.OTYPE);
                if (parents == null)
                    continue;

                for (int j = 0; j < parents.Count; j++)
                {
                    ringAtom = (Atom)parents[j];
                    if (ringAtom.Ring_Atom == false)
                        continue;

                    foreach (Bond b in integrateAtom.Bonds)
                    {
                        bond = b;
                        Atom otherAtom = bond.GetOtherAtom(integrateAtom);
                        if (otherAtom == null)
                            continue;

                        //if it is a ring atom
                        if (otherAtom.HasParent(ringAtom) == false)
                            continue;

                        // if it is not already there, make it so.
                        if (ringAtom.HasChild(bond) == false)
                        {
                            ringAtom.AddChild(bond);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This method is a utility method used by fuseMolecule.
        /// </summary>
        /// <param name="numOverlapAtoms"></param>
        /// <param name="overlapBottom"></param>
        /// <param name="templateAtoms"></param>
        /// <param name="topAtom"></param>
        private void AddTemplateAtomsToFragment(int numOverlapAtoms, ArrayList overlapBottom,
            ArrayList templateAtoms, Atom topAtom)
        {
            // The first paired structure atom that has a fragment sets the target fragment. The
            // fragments of the other paired atoms, then the fragment of topAtom, are emptied into
            // it and removed. If topAtom has no fragment, each template atom not yet in the target
            // is added to it. When no paired atom has a fragment, nothing changes. FuseMolecule
            // passes its overlapTop list, the structure atoms, as overlapBottom here.
            Fragment megaFrag = null;
            Fragment overlapFrag;
            for (int i = 0; i < numOverlapAtoms; i++)
            {
                overlapFrag = (Fragment)((Atom)overlapBottom[i]).GetParent(Fragment.OTYPE);
                if (overlapFrag != null)
                {
                    if (megaFrag == null)
                    {
                        megaFrag = overlapFrag;
                    }
                    else if (megaFrag != overlapFrag)
                    {
                        overlapFrag.ReParentChildrenOfObject(megaFrag);
                        overlapFrag.RemoveFromParents();
                    }
                }
            }
            if (megaFrag != null)
            {
                overlapFrag = (Fragment)topAtom.GetParent(Fragment.OTYPE);
                if (overlapFrag != null)
                {
                    if (overlapFrag != megaFrag)
                    {
                        overlapFrag.ReParentChildrenOfObject(megaFrag);
                        overlapFrag.RemoveFromParents();
                    }
                }
                else
                {
                    Atom atom;
                    for (int i = 0; i < templateAtoms.Count; i++)
                    {
                        atom = (Atom)templateAtoms[i];
                        if (!megaFrag.HasChild(atom))
                        {
                            megaFrag.AddChild(atom);
                        }
                    }
                }
            }
        }
    }
}
