/*
 * Collects the properties read from a CDX node and converts them into an Atom with CreateAtom,
 * adding to the molecule any Sgroups, stereo groups and text holders the node implies. Texts must
 * be attached through AddText before CreateAtom runs, since element type, name, font, R-group
 * labels and superatom groups all come from them. Fonts and colours are looked up in the parser's
 * tables. CreateAtom also changes this node: GetHydrogenType can clear Isotop, R-group handling
 * empties GenericNikName, and ChildSgroup ends up pointing at the last Sgroup created.
 */
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using CALSARIX.Draw.Nodes;

namespace CALSARIX.Draw.Chemistry.IO
{
    /// <summary>
    /// Class for parsing cdx node objects.
    /// </summary>
    internal class CDXNode : CDXObject
    {
        internal enum CDXNodeType { ExternalConnectionPoint = CDXConstants.CDXNodeType.kCDXNodeType_ExternalConnectionPoint }
        private const double version = 4.0;
        /// <summary>
        /// Sentinel meaning no substitution count was read; CreateAtom acts on substitutionCount
        /// only when it is above this value.
        /// </summary>
        private const int unspecifiedSubstitution = -255;

        private int extConnectionPointType = (int)CDXConstants.CDXExternalConnectionType.kCDXExternalConnection_Diamond;
        /// <summary>
        /// Both link counts default to 1; only the high count reaches the result, as
        /// LinkNodeMaxValue of a link-node Sgroup.
        /// </summary>
        private int linkCountLow = 1;
        private int linkCountHigh = 1;
        /// <summary>
        /// Stays -1 unless a ring-bond count is read; CreateAtom copies only values named in its
        /// switch.
        /// </summary>
        private int ringBondCount = -1;
        private int substitutionCount = unspecifiedSubstitution;


        protected List<CDXText> texts = new List<CDXText>();
        /// <summary>
        /// Bond ids in the order the file gives them, stored as int after conversion from uint.
        /// </summary>
        private List<int> bondOrdering = new List<int>();

        public CDXNode(uint id, uint parentid)
            : base(id, parentid)
        { }

        public int Element { get; set; }

        public int NodeType { get; set; }

        internal CDXFragment Fragment { get; set; }

        public int ExtConnectionPointType
        {
            get { return extConnectionPointType; }
            set { extConnectionPointType = value; }
        }

        public uint AltGroupID { get; set; }

        public int? Charge { get; set; }

        public int LinkCountLow 
        {
            get { return linkCountLow; } 
            set { linkCountLow = value; } 
        }

        public int LinkCountHigh
        {
            get { return linkCountHigh; }
            set { linkCountHigh = value; }
        }

        public int? Isotop { get; set; }

        public int? Radical { get; set; }

        public int RingBondCount 
        {
            get { return ringBondCount; }
            set { ringBondCount = value; }
        }

        public int ImplicitHydrogens { get; set; }

        public int RxnChange { get; set; }

        public int UnsaturatedBonds { get; set; }

        public int RxnStereo { get; set; }

        public int SubstitutionCount 
        {
            get { return substitutionCount; }
            set { substitutionCount = value; }
        }

        public int? CDXStereoGroup { get; set; }
        public int StereoChemistry { get; set; }

        /// <summary>
        /// Gets or sets the element list of the Atom if the Atom is list node.
        /// </summary>
        public uint[] ElementList { get; set; }

        public string GenericNikName { get; set; }

        public bool NotList { get; set; }

        public int HydrogenCount { get; set; }

        public Point Position { get; set; }

        internal int Z { get; set; }

        internal List<CDXText> Texts
        {
            get { return texts; }
        }

        internal void AddText(CDXText cdxText)
        {
            texts.Add(cdxText);
        }

        internal Sgroup TextSgroup { get; set; }

        internal Sgroup ChildSgroup { get; set; }

        /// <summary>
        /// Builds one Atom in this order: position and ids, element type and name, list or
        /// polymer-bead types, charge, radical and isotope, then text-derived names and groups, and
        /// finally ring, stereo, link, substitution and reaction flags; later steps can overwrite
        /// the name and type set earlier.
        /// </summary>
        internal Atom CreateAtom(CDXParser parser, Molecule molecule, CDXFragment cdxFragment, IPTableHolder ptableholder)
        {
            Atom a = new Atom(ptableholder);
         
            // The node's Y goes into the atom's x and its X into y, while z comes from the
            // separate Z property.
            a.Xyz.x = Position.Y;
            a.Xyz.y = Position.X;
            a.Xyz.z = Z;
 
            a.ZLayer = ZOrder;
            a.Id = (int)ID;
            a.RefId = (int)ID;
           

            // Hydrogen with HydrogenCount 1 gets type 155 directly, other hydrogens go through
            // GetHydrogenType, and every other element number is used as the type.
            if (Element > 0)
            {
                if (Element == 1/*Hydrogen*/)
                {
                    if (HydrogenCount == 1)
                        a.Type = 155;
                    else
                        a.Type = GetHydrogenType();
                }
                else
                    a.Type = Element;


                if(a.Type != 272)
                    a.SetProperty(Atom.NAME, molecule.MoleculePTable.InstanceGetAtomSymbolFromType(a.Type));
            }
            // For element-list nodes the atom stores the symbols of all listed types, the name L
            // and NotList as its list logic; a null ElementList leaves the atom as built so far.
            if(NodeType == (int)CDXConstants.CDXNodeType.kCDXNodeType_ElementList)
            {
                if (ElementList != null)
                {
                    ArrayList el = new ArrayList();
                    foreach (uint i in ElementList)
                    {
                        el.Add(molecule.MoleculePTable.InstanceGetAtomSymbolFromType((int)i));
                    }
                    a.AtomNameList = el;
                    a.AtomListLogic = NotList;

                    a.SetProperty(Atom.NAME, "L");
                    if (NotList)
                        a.Type = 271;
                }
                
            }else
                if (NodeType == (int)CDXConstants.CDXNodeType.kCDXNodeType_ExternalConnectionPoint && ExtConnectionPointType == (int)CDXConstants.CDXExternalConnectionType.kCDXExternalConnection_PolymerBead)
                {
                    // Polymer-bead connection points become PTable.POL atoms, while other external
                    // connection types keep the element type.
                    a.Type = PTable.POL;
                    a.SetProperty(Atom.NAME, molecule.MoleculePTable.InstanceGetAtomSymbolFromType(a.Type));
                }

            if (Charge != null)
                a.Charge = (int)Charge;

            if(Radical != null)
                a.Radical = (int)Radical;

            // The type is looked up from a.Name, so this depends on the name set above. The
            // isotope is stored relative to the computed mass: with a mass of 12, Isotop 13 stores
            // 1, Isotop 11 stores -1 and Isotop 12 stores 200.
            if (Isotop != null)
            {
                int nativeMass = molecule.MoleculePTable.InstanceGetAtomTypeFromSymbol(a.Name);
                int nativeIsotop = molecule.MoleculePTable.InstanceAtomTypeCalcMass(nativeMass);

                if (nativeIsotop == Isotop.Value)
                    a.Isotope = 200;
                else
                    a.Isotope = Isotop.Value - nativeIsotop;
            }

            // Texts are applied in turn, so with several texts the font and colour of the last one
            // with a known font remain, and each text can create its own Sgroup.
            foreach (CDXText t in Texts)
            {
                CDXText.FontStyle fs = t.GetFirstFontStyle();
                Font f = null;
                if (fs != null)
                {
                    // The font style's ID must exist in parser.Fonts; the colour is applied only
                    // together with a found font and only when its index lies inside
                    // parser.Colors.
                    if (parser.Fonts.ContainsKey(fs.ID))
                        f = parser.Fonts[fs.ID];

                    if(f != null)
                    {
                        a.SetFont(f.Name, (int)fs.Size, fs.Bold, fs.Italic, fs.Underline);
                        if(fs.Color <  parser.Colors.Count)
                            a.PenColor = parser.Colors[(int)fs.Color];
                    }
                }

                // A text of exactly '*' makes a star atom and skips the R-group and Sgroup
                // handling.
                if (t.Text.Length == 1 && t.Text[0] == '*')
                {
                    a.Name = "*";
                    a.Type = (int)ELEMENTS.STAR;
                }
                else if(GenericNikName != null  && GenericNikName.Equals("R"))
                {
                    //r group handling
                    string name = t.GetText();

                    // The label's first character is dropped and the rest is parsed: R12 adds 12
                    // to the atom's R-group label list, while a bare R adds nothing but still sets
                    // the name.
                    int rgroup = -1;
                    if (int.TryParse(name.Substring(1), out rgroup))
                    {
                        ArrayList rgroupList = a.GetArrayListProperty(Atom.RGROUP_LABELLOCATION);
                        if (rgroupList == null)
                            rgroupList = new ArrayList();

                        rgroupList.Add(rgroup);
                        a.Rgroup_LabelLocation = rgroupList;
                    }
                    a.Name = name;

                    // Emptying the nickname keeps later texts out of this branch and stops the
                    // name override after the loop.
                    GenericNikName = string.Empty;
                }
                else if (NeedCreateSgroup(t, cdxFragment, ptableholder))//test textnode if it needs an Sgroup
                {
                    // Superatom Sgroups are numbered one above the count already in the molecule,
                    // so the first one gets 1.
                    ArrayList sgroups = molecule.GetChildrenOfType(Sgroup.OTYPE);
                    int sgindex = 1;
                    if (sgroups != null)
                        sgindex = sgroups.Count + 1;

                    Sgroup sg = new Sgroup(sgindex);
                    molecule.AddChild(sg);
                    sg.Type = "SUP";
                    sg.Text = t.GetText();
                    sg.ExpandedFlag = false;
                    if (fs != null && f != null)
                    {
                        sg.SetFont(f.Name, (int)fs.Size, fs.Bold, fs.Italic, fs.Underline);
                        if (fs.Color < parser.Colors.Count)
                            sg.PenColor = parser.Colors[(int)fs.Color];
                    }
                    sg.AddChild(a);
                    a.AgeUp();
                    // Only the last Sgroup made from this node's texts stays in ChildSgroup.
                    ChildSgroup = sg;
                }
            }

            // in case if in textnode does not simple Atom Symbol.
            if (!string.IsNullOrEmpty(GenericNikName))
            {
                a.SetProperty(Atom.NAME, GenericNikName);
            }

            // Values other than the five listed leave the atom's ring-bond count untouched.
            switch ((CDXConstants.CDXRingBondCount)ringBondCount)
            {
                case CDXConstants.CDXRingBondCount.kCDXRingBondCount_AsDrawn:
                    a.RingBondCount = -2;
                    break;
                case CDXConstants.CDXRingBondCount.kCDXRingBondCount_NoRingBonds:
                    a.RingBondCount = -1;
                    break;
                case CDXConstants.CDXRingBondCount.kCDXRingBondCount_SimpleRing:
                    a.RingBondCount = 2;
                    break;
                case CDXConstants.CDXRingBondCount.kCDXRingBondCount_Fusion:
                    a.RingBondCount = 3;
                    break;
                case CDXConstants.CDXRingBondCount.kCDXRingBondCount_SpiroOrHigher:
                    a.RingBondCount = 4;
                    break;
            }
            // Any non-zero StereoChemistry creates a stereo group, and values not matched below
            // keep the Absolute type. The atom is wrapped in an explicit ChemText that belongs to
            // both the molecule and the group, and also to the fragment's stereo flag when one
            // exists.
            if (StereoChemistry != 0)
            {
                StereoGroup.StereoGroupType groupType = StereoGroup.StereoGroupType.Absolute;
                if (StereoChemistry == (int)CDXConstants.CDXStereochemistry.kCDXStereochemistry_Absolute)
                {
                    groupType = StereoGroup.StereoGroupType.Absolute;
                }
                else if(StereoChemistry == (int)CDXConstants.CDXStereochemistry.kCDXStereochemistry_Or)
                    groupType = StereoGroup.StereoGroupType.Or;
                else if (StereoChemistry == (int)CDXConstants.CDXStereochemistry.kCDXStereochemistry_And)
                    groupType = StereoGroup.StereoGroupType.And;
                else if (StereoChemistry == (int)CDXConstants.CDXStereochemistry.kCDXStereochemistry_Unknown)
                    groupType = StereoGroup.StereoGroupType.Empty;
                StereoGroup sg = new StereoGroup(groupType);

                if (CDXStereoGroup != null)
                    sg.Number =(int) CDXStereoGroup;

                molecule.AddChild(sg);
                ChemText pct = new ChemText();
                molecule.AddChild(pct);
                pct.Explicit = true;
                pct.AddChild(a);
                sg.AddChild(pct);

                //develop for MarvinSketch
                StereoFlag sf = a.FragmentStereoFlag;
                if (sf != null)
                    sf.AddChild(pct);
            }

            // Link nodes get a LINKNODE Sgroup numbered with the current Sgroup count, so the
            // first one is 0, unlike the superatom numbering above; it replaces any ChildSgroup
            // set by the text loop.
            if(NodeType == (int)CDXConstants.CDXNodeType.kCDXNodeType_LinkNode)
            {
                //Work around for Sgroupe Linknode and children
                ArrayList sgroups = molecule.GetChildrenOfType(Sgroup.OTYPE);
                int sgindex = 0;
                if (sgroups != null)
                    sgindex = sgroups.Count;


                Sgroup sg = new Sgroup(sgindex);                
                molecule.AddChild(sg);
                sg.Type = "LINKNODE";
                sg.LinkNodeMaxValue = linkCountHigh;
                ChildSgroup = sg;
            }
            // A read count of 0 is stored as -1, other counts above the sentinel are copied, and
            // the sentinel itself leaves the atom unchanged.
            if(substitutionCount > unspecifiedSubstitution)
            {
                if (substitutionCount == 0)
                    a.SubstitutionCount = -1;
                else
                    a.SubstitutionCount = substitutionCount;
            }
            if (UnsaturatedBonds == (int)CDXConstants.CDXBooleanImplicit.kCDXBooleanImplicit_Yes)
                a.Unsaturated = true;

            // Any non-zero ImplicitHydrogens value sets HydrogenCount to -1 rather than to a
            // count.
            if (ImplicitHydrogens != 0)
                a.HydrogenCount = -1;

            //developed for Marvin
            if (RxnChange != 0)
                a.ExactChangeFlag = true;

            // Only positive RxnStereo values are copied, whereas RxnChange only needs to be
            // non-zero.
            if (RxnStereo > 0)
                a.InversionRetentionFlag = RxnStereo;


            return a;
        }

        /// <summary>
        /// Only a node with exactly one text can become deuterium or tritium. Text D or T is looked
        /// up in PTable.Singleton, and Isotop is cleared so CreateAtom does not add an isotope on
        /// top. A null text, any other text or any other text count gives PTable.H.
        /// </summary>
        private int GetHydrogenType()
        {
            if(Texts.Count == 1)
            {
                //get the textnode and clear the text
                string text = Texts[0].GetText();
                if (text == null)
                    return PTable.H;

                if(text.Equals("D"))
                {
                    Isotop = null;
                    return PTable.Singleton.InstanceGetAtomTypeFromSymbol(text);
                }
                else if(text.Equals("T"))
                {
                    Isotop = null;
                    return PTable.Singleton.InstanceGetAtomTypeFromSymbol(text);
                }
            }

            return PTable.H;
        }

        /// <summary>
        /// A text accepted by TextIsAtomSymbol never becomes a superatom; otherwise one is made
        /// only for a node outside element lists, alternative groups and fragment or nickname
        /// nodes. cdxFragment is dereferenced in the last test, so it must be non-null whenever the
        /// earlier conditions hold.
        /// </summary>
        private bool NeedCreateSgroup(CDXText cdxText, CDXFragment cdxFragment, IPTableHolder ptableholder)
        {
            if (TextIsAtomSymbol(cdxText, ptableholder.ThePTable))
                return false;

            if (!NodeType.Equals((int)CDXConstants.CDXNodeType.kCDXNodeType_ElementList) &&
                AltGroupID == 0 && IsFragmentNode() == false &&
                cdxFragment.ParentAltGroup == null)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Any parsed charge, radical or isotope, a positive element number or a positive hydrogen
        /// count marks the text as an atom symbol. Only without these is the text itself looked up,
        /// and a type above 0 counts as a symbol.
        /// </summary>
        private bool TextIsAtomSymbol(CDXText cdxText, PTable ptable)
        {
            //if the Atom contains an Charge, HydrogenCount, Radical, Isotop, its an Atomsymbol
            if (Charge != null || Radical != null || Isotop != null || Element == 1/*Hydrogen*/)
                return true;
            
            if (Element > 0)
                return true;

            if (HydrogenCount > 0)
                return true;

            string el = cdxText.GetText();
            return ptable.InstanceGetAtomTypeFromSymbol(el) > 0;
        }

        internal List<int> BondOrdering
        {
            get
            {
                return bondOrdering;
            }
        }

        /// <summary>
        /// Ids are appended in the given order, duplicates included.
        /// </summary>
        internal void AddBondOrdering(uint[] ids)
        {
            foreach (uint i in ids)
                bondOrdering.Add((int)i);
        }

        /// <summary>
        /// Nickname nodes count as fragment nodes too, so IsNickNameNode is the narrower test.
        /// </summary>
        internal bool IsFragmentNode()
        {
            return NodeType == (int)CDXConstants.CDXNodeType.kCDXNodeType_Fragment || 
                NodeType == (int)CDXConstants.CDXNodeType.kCDXNodeType_Nickname;
        }

        internal bool IsNickNameNode()
        {
            return NodeType == (int)CDXConstants.CDXNodeType.kCDXNodeType_Nickname;
        }

        /// <summary>
        /// Applies the first font style of the first text to any ChemObject, with the same lookup
        /// rules as CreateAtom; no texts, no style or an unknown font ID leave obj untouched,
        /// colour included.
        /// </summary>
        internal void SetFontStyle(CDXParser parser, ChemObject obj)
        {
            if (Texts.Count == 0)
                return;

            CDXText.FontStyle fs = Texts[0].GetFirstFontStyle();
            if (fs != null)
            {
                Font tf = null;
                if (parser.Fonts.ContainsKey(fs.ID))
                    tf = parser.Fonts[fs.ID];

                if (tf != null)
                {
                    obj.SetFont(tf.Name, (int)fs.Size, fs.Bold, fs.Italic, fs.Underline);
                    if (fs.Color < parser.Colors.Count)
                        obj.PenColor = parser.Colors[(int)fs.Color];
                }
            }
        }
    }
}
