/*
 * Flattens a molecule's child tree into a storable form and rebuilds it, and deep-copies the
 * molecule by the same id-based relinking. The flat form is an array of nodes, per-node lists of
 * property values, and strings that pair a parent id with its children's ids. DoIsolation fills
 * ChildrenArray, PropertyList and Relation, and ReverseIsolation reads them back, resolves ids
 * through a table built from ChildrenArray, and clears all three, so the two must run in that
 * order. Clone records the source's relations in its own Relation field, links the cloned nodes
 * through an id table, and has each cloned node restore its properties against that table.
 * PrepareSkObjects splits disconnected fragments with FixFragment and gathers the children into
 * z-layer order, putting parent fragments before their child fragments. The remaining members
 * compute centers and a bounding box from child coordinates and answer yes/no questions about
 * sgroups, atoms and fragments.
 */
#region imports

using System;
using System.Collections;
using System.ComponentModel;
using System.Text;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Chemistry.IO;
using Node = CALSARIX.Draw.Nodes.Node;

#endregion

namespace CALSARIX.Draw.Chemistry
{
    /// <summary>
    /// Represents software variant of the molecule
    /// </summary>
    public partial class Molecule : ChemObject, IStructureHandle
    {
        #region Agricultural Chemical Documents

        /// <summary>
        /// Fills ChildrenArray, each node's PropertyList and this.Relation so that ReverseIsolation
        /// can rebuild the tree later. Children of OleObj.OTYPE are left out of all three. When no
        /// other children exist, nothing is touched, so any earlier ChildrenArray and Relation
        /// values remain.
        /// </summary>
        public void DoIsolation()
        {
            // This first pass only counts, so ChildrenArray can be allocated at its final size.
            // The second pass applies the same type filter, so k stays within the array.
            int childrennum = 0;
            if(this.ChildrenTypes != null)
            foreach(NodeProperty childtype in this.ChildrenTypes)
            {
                if (childtype != OleObj.OTYPE)
                    childrennum += this.GetChildrenOfType(childtype).Count;
            }
            if (childrennum > 0)
            {
                this.ChildrenArray = new ChemGraphicsObject[childrennum];

                // Relation is rebuilt from scratch so that entries left by an earlier call or by
                // Clone do not carry over.
                this.Relation = null;

                int k = 0;
                int relationCount = 0;

                foreach (NodeProperty childtype in this.ChildrenTypes)
                {
                    if (childtype != OleObj.OTYPE)
                    {
                        foreach (Node child in this.GetChildrenOfType(childtype))
                        {
                            if (child is ChemGraphicsObject)
                            {
                                ChemGraphicsObject objectnode = (ChemGraphicsObject)child;
                                if (objectnode != null)
                                {
                                    // k advances only for ChemGraphicsObject children, in
                                    // ChildrenTypes order. ReverseIsolation re-adds the nodes in
                                    // this order.
                                    this.ChildrenArray[k] = objectnode;
                                    k++;

                                    ArrayList properties = objectnode.Properties;
                                    if (properties != null && properties.Count > 0)
                                    {
                                        int i = 0;
                                        // The array has one slot per declared property, but i
                                        // advances only for values that are actually stored. Slots
                                        // for transient properties or null values therefore stay
                                        // null at the end, and ReverseIsolation skips them.
                                        // Example: with 4 properties, one transient and one null,
                                        // slots 0 and 1 are filled and slots 2 and 3 stay null.
                                        objectnode.PropertyList = new BaseProperty[properties.Count];
                                        foreach (NodeProperty prop in properties)
                                        {
                                            if (prop.IsTransient)
                                                continue;
                                            object objvalue = objectnode.GetProperty(prop);
                                            if (objvalue != null)
                                            {
                                                if(objvalue is Array)
                                                {
                                                    // An array value is kept as-is, as object[], in an
                                                    // ArrayProperty, and ReverseIsolation sets it back
                                                    // unchanged.
                                                    ArrayProperty property = new ArrayProperty();
                                                    property.name = prop.PropertyName;
                                                    property.propValue = (object[])objvalue;
                                                    objectnode.PropertyList[i] = property;

                                                    i++;
                                                }
                                                else if (objvalue is System.Collections.ArrayList && ((ArrayList)objvalue).Count > 0 && ((ArrayList)objvalue)[0] is CALSARIX.Draw.Nodes.Node)
                                                {
                                                    // A non-empty ArrayList whose first element is a
                                                    // Node is stored as text from arrayListToString,
                                                    // tagged with its runtime type name.
                                                    // ReverseIsolation recognises that type name as
                                                    // ArrayList and turns the text back into nodes with
                                                    // stringToArrayList and its id table. Only the first
                                                    // element is checked.
                                                    Property property = new Property();
                                                    property.name = prop.PropertyName;
                                                    property.propType = objvalue.GetType().ToString();
                                                    property.propValue = arrayListToString((ArrayList)objvalue);
                                                    objectnode.PropertyList[i] = property;

                                                    i++;
                                                }
                                                else if (objvalue is System.Collections.ArrayList)
                                                {
                                                    // Any other ArrayList, whether empty or starting
                                                    // with a non-Node, is kept as the list object
                                                    // itself.
                                                    ArrayListProperty property = new ArrayListProperty();
                                                    property.name = prop.PropertyName;
                                                    property.propValue = (ArrayList)objvalue;
                                                    objectnode.PropertyList[i] = property;

                                                    i++;
                                                }
                                                else
                                                {
                                                    // Every remaining value is stored as its ToString
                                                    // text. propType is set only for Point3d and enums,
                                                    // the two kinds ReverseIsolation can parse back from
                                                    // text. Without a propType the text itself is
                                                    // restored, so a number, for example, comes back as
                                                    // a string.
                                                    Property property = new Property();
                                                    property.name = prop.PropertyName;
                                                    Type typeofvalue = objvalue.GetType();
                                                    if (objvalue is CALSARIX.Draw.Utils.Point3d || objvalue is System.Enum)
                                                        property.propType = objvalue.GetType().ToString();
                                                    property.propValue = objvalue.ToString();
                                                    objectnode.PropertyList[i] = property;
                                                    i++;
                                                }
                                            }
                                        }
                                    }

                                    //relation part

                                    if (objectnode.HasChild())
                                    {
                                        // For a node that has children, records its Id and its
                                        // children's Ids as a comma list such as "12,15,20".
                                        // Children of Ring.OTYPE are skipped, so those links are
                                        // not restored by ReverseIsolation.
                                        Relation relation = new Relation();
                                        relation.parentId = objectnode.Id.ToString();
                                        StringBuilder sb = new StringBuilder();
                                        foreach (NodeProperty childtype2 in objectnode.ChildrenTypes)
                                        {
                                            if (childtype2 != Ring.OTYPE)
                                            {
                                                foreach (ChemGraphicsObject childrennode in objectnode.GetChildrenOfType(childtype2))
                                                {
                                                    // Puts a comma before every id except the first, so
                                                    // the list has no leading or trailing separator.
                                                    if (sb.Length > 0)
                                                    {
                                                        sb.Append(",");
                                                        sb.Append(childrennode.Id.ToString());
                                                    }
                                                    else
                                                    {
                                                        sb.Append(childrennode.Id.ToString());
                                                    }
                                                }
                                            }

                                        }
                                        relation.childrenId = sb.ToString();
                                        // Created only on demand, so Relation stays null when no
                                        // node has children.
                                        if (this.Relation == null)
                                            this.Relation = new System.Collections.ArrayList();
                                        this.Relation.Add(relation);

                                        relationCount++;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the tree from the ChildrenArray, PropertyList and Relation data written by
        /// DoIsolation. It adds every node back as a child of this molecule, restores property
        /// values, then reattaches children to their recorded parents. All three fields are cleared
        /// at the end, so a second call finds nothing to do.
        /// </summary>
        public void ReverseIsolation()
        {
            // Create IdTable
            Hashtable IdTable = new Hashtable();


            // Nodes are keyed by RefId. When two nodes share a RefId, only the first is kept, and
            // id lookups resolve to it.
            if (this.ChildrenArray != null)
            {
                foreach (ChemGraphicsObject node in this.ChildrenArray)
                {
                    if (!IdTable.ContainsKey(node.RefId))
                    {
                        IdTable.Add(node.RefId, node);
                    }
                }
                foreach (ChemGraphicsObject node in this.ChildrenArray)
                {
                    // Nodes are registered in IdTable before any properties are restored, so an
                    // id inside a property resolves wherever its target is in ChildrenArray. A
                    // Hashtable lookup of a missing key gives null.
                    this.AddChild(node);
                    // restore property
                    if (node.PropertyList != null)
                    {
                        foreach (BaseProperty prop in node.PropertyList)
                        {
                            if (prop == null)
                                continue;
                            // The property key is recreated from the name saved by DoIsolation.
                            NodeProperty pnode = NodeProperty.Create(prop.name);
                            if (prop is Property)
                            {
                                Property propValue = (Property)prop;
                                if (propValue.propType != null)
                                {
                                    // The type name written by GetType().ToString() is resolved
                                    // back to a Type. Enums are parsed from their text, and
                                    // Point3d goes through FromString. An ArrayList type name,
                                    // when the entry is not an ArrayListProperty, means id text
                                    // that stringToArrayList turns into nodes from IdTable.
                                    Type type = Type.GetType(propValue.propType);
                                    Object value = null;
                                    if (type.IsEnum)
                                    {
                                        value = Enum.Parse(type, propValue.propValue);
                                    }
                                    else if (type == typeof(CALSARIX.Draw.Utils.Point3d))
                                    {
                                        value = CALSARIX.Draw.Utils.Point3d.FromString(propValue.propValue);
                                    }
                                    else if (type == typeof(System.Collections.ArrayList) && prop is ArrayListProperty == false)
                                    {
                                        value = stringToArrayList(propValue.propValue, IdTable);
                                    }
                                    else
                                    {
                                        // For any other type name only a console message is
                                        // written. The value stays null, and that null is still
                                        // set on the node below.
                                        Console.WriteLine("Error while reading value of type {0}", type);
                                    }
                                    node.SetProperty(pnode, value);
                                }
                                else
                                {
                                    // Without a type name the stored string is set as the value
                                    // unchanged.
                                    node.SetProperty(pnode, ((Property)prop).propValue);
                                }
                            }
                            else if (prop is ArrayListProperty)
                            {
                                node.SetProperty(pnode, ((ArrayListProperty)prop).propValue);
                            }
                            else if (prop is ArrayProperty)
                            {
                                node.SetProperty(pnode, ((ArrayProperty)prop).propValue);
                            }
                        }
                        // Dropped once restored, so the per-node flat data does not outlive the
                        // rebuild.
                        node.PropertyList = null;
                    }
                }
            }

            // restore relation
            if (this.Relation != null)
            {
                // This pass runs after every node is in IdTable and attached to the molecule. A
                // parent or child whose parsed id is not a key in IdTable gives null and is
                // skipped. A child already under its parent is not added a second time. A piece
                // that is not an integer makes Int32.Parse throw.
                foreach (Relation relation in this.Relation)
                {
                    ChemGraphicsObject parent = (ChemGraphicsObject)IdTable[Int32.Parse(relation.parentId)];
                    if (parent != null)
                    {
                        string[] childrens = relation.childrenId.Split(",".ToCharArray());
                        foreach (string children in childrens)
                        {
                            int id = Int32.Parse(children);
                            ChemGraphicsObject child = (ChemGraphicsObject)IdTable[id];
                            if (child != null && parent.HasChild(child) == false)
                            {
                                parent.AddChild(child);
                            }

                        }
                    }
                }
            }

            // Clearing the flat form ends the isolated state.
            this.ChildrenArray = null;
            this.PropertyList = null;
            this.Relation = null;
        }

        /// <summary>
        /// Clone Molecule instance
        /// </summary>
        /// <returns>Clone</returns>
        public override object Clone()
        {
            // Runs under thisLock because this.Relation of the source is used as scratch space.
            // SortChildren runs first so children are visited and cloned in sorted order.
            lock (thisLock)
            {
                SortChildren();

                // The clone is built with the same PTableHolder, followed by the paper width and
                // height.
                Molecule clone = new Molecule(this.PTableHolder);
                // dimensions
                clone._paper_width = this._paper_width;
                clone._paper_height = this._paper_height;
                // stereo
                MoleculeStereo stereo = clone.StereoFlag;
                // Stereo updates on the clone are switched off while children are added. They are
                // switched back on and forced once, after relinking and property restore.
                if (stereo != null)
                {
                    stereo.UpdateNeeded = false;
                }
                // create IdTable
                Hashtable IdTable = new Hashtable();
                // copy root children
                int childrenNum = 0;
                // Unlike DoIsolation, this count includes every child type. It is only used to
                // decide whether anything is copied at all.
                if (this.ChildrenTypes != null)
                    foreach (NodeProperty childtype in this.ChildrenTypes)
                    {
                        childrenNum += GetChildrenOfType(childtype).Count;
                    }
                if (childrenNum > 0)
                {
                    this.Relation = null;
                    foreach (NodeProperty childtype in this.ChildrenTypes)
                    {
                        // Ring children of the molecule are not cloned here.
                        if (childtype != Ring.OTYPE)
                        {
                            foreach (Node child in this.GetChildrenOfType(childtype))
                            {
                                if (child is ChemGraphicsObject)
                                {
                                    ChemGraphicsObject node = (ChemGraphicsObject)child;
                                    if (node != null)
                                    {
                                        //store relation
                                        ChemGraphicsObject clonedNode = node.Clone() as ChemGraphicsObject;
                                        // Each clone is registered in IdTable under its own RefId.
                                        // The relation, though, records the source node's Id and
                                        // its children's Ids, with Ring children included.
                                        // Relinking below therefore reaches a cloned node only
                                        // when that id appears as a RefId key in the table; ids
                                        // that do not appear are skipped.
                                        if (clonedNode != null)
                                        {
                                            clone.AddChild(clonedNode);
                                            if (!IdTable.ContainsKey(clonedNode.RefId))
                                            {
                                                IdTable.Add(clonedNode.RefId, clonedNode);
                                            }
                                            if (node.HasChild())
                                            {
                                                Relation relation = new Relation();
                                                relation.parentId = node.Id.ToString();
                                                StringBuilder sb = new StringBuilder();
                                                foreach (NodeProperty childtype2 in node.ChildrenTypes)
                                                {
                                                    foreach (ChemGraphicsObject childrennode in node.GetChildrenOfType(childtype2))
                                                    {
                                                        if (sb.Length > 0)
                                                        {
                                                            sb.Append(",");
                                                        }
                                                        sb.Append(childrennode.Id.ToString());

                                                    }
                                                }
                                                relation.childrenId = sb.ToString();
                                                if (this.Relation == null)
                                                    this.Relation = new System.Collections.ArrayList();
                                                this.Relation.Add(relation);

                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    //restore relation
                    clone.CopyProperties(this);
                    // For each recorded parent found in IdTable, its listed children that are also
                    // found there are attached to it, unless they already are. A Feature3D parent
                    // takes them under Feature3DBasisObject.OTYPE instead of the default child
                    // type.
                    if (this.Relation != null)
                    {
                        foreach (Relation relation in this.Relation)
                        {
                            ChemGraphicsObject parent = (ChemGraphicsObject)IdTable[Int32.Parse(relation.parentId)];
                            if (parent != null)
                            {
                                string[] childrens = relation.childrenId.Split(",".ToCharArray());
                                foreach (string children in childrens)
                                {
                                    int id = Int32.Parse(children);
                                    ChemGraphicsObject child = (ChemGraphicsObject)IdTable[id];
                                    if (child != null && parent.HasChild(child) == false)
                                    {
                                        if (parent is Feature3D)
                                        {
                                            parent.AddChild(Feature3DBasisObject.OTYPE, child);
                                        }
                                        else
                                        {
                                            parent.AddChild(child);
                                        }
                                    }
                                }
                            }
                        }
                    }

                    //restore property
                    this.Relation = null;
                    // this.Relation is cleared first so the source keeps no scratch data. Each
                    // cloned ChemGraphicsObject then restores its properties with IdTable, whose
                    // values are the cloned nodes, so id references can resolve within the copy.
                    foreach (NodeProperty childtype in clone.ChildrenTypes)
                    {
                        foreach (Node child in clone.GetChildrenOfType(childtype))
                        {
                            if (child is ChemGraphicsObject)
                            {
                                ChemGraphicsObject node = (ChemGraphicsObject)child;
                                if (node != null)
                                {
                                    node.RestoreProperties(IdTable);
                                }
                            }
                        }
                    }
                }
                //stereo
                stereo = clone.StereoFlag;
                if (stereo != null)
                {
                    // Stereo is turned back on and recomputed once over the complete set of
                    // children.
                    stereo.UpdateNeeded = true;
                    stereo.ForceUpdateStereoMode();
                }

                ArrayList sgroups = clone.GetChildrenOfType(Sgroup.OTYPE);
                if (sgroups != null && sgroups.Count > 0)
                {
                    // Sgroups are walked from the end, and the i < Count check keeps indexing
                    // valid if the calls below shrink the list. Only abbreviations with attachment
                    // info spanning more than one atom are touched. Each of their attachment
                    // points drops orphan attachment orders, plus the residue order for its own
                    // attachment atom when it has one.
                    for (int i = sgroups.Count - 1; i >= 0; i--)
                    {
                        if (i < sgroups.Count)
                        {
                            Sgroup sg = (Sgroup)sgroups[i];
                            if (sg.IsAbbreviationWithAttachmentInfo() && sg.AtomCount > 1)
                            {
                                ArrayList attachmentPoints = sg.GetChildrenOfType(AttachmentPointSgroup.OTYPE);
                                if (attachmentPoints != null && attachmentPoints.Count > 0)
                                {
                                    foreach (AttachmentPointSgroup attach in attachmentPoints)
                                    {
                                        attach.RemoveOrphanAttachmentOrders();
                                        if (attach.AttachmentAtom != null)
                                        {
                                            attach.RemoveResidueAttachmentOrder(attach.AttachmentAtom);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                ArrayList units = clone.GetChildrenOfType(SequenceUnit.OTYPE);
                if (units != null)
                {
                    // Sequence units whose Sequence is null are unlinked from their abbreviation
                    // and destroyed. The walk runs backward so that, if Destroy removes a unit
                    // from this list, entries not yet visited keep their positions.
                    for (int i = units.Count - 1; i >= 0; i--)
                    {
                        SequenceUnit unit = units[i] as SequenceUnit;
                        if (unit.Sequence == null)
                        {
                            unit.RelatedAbbrev = null;
                            unit.Destroy();
                        }
                    }
                }

                // The offsets are copied, and the clone's children are sorted the same way the
                // source's were at the start.
                clone.DeltaX = DeltaX;
                clone.DeltaY = DeltaY;

                if (clone != null)
                {
                    clone.SortChildren();
                }

                return clone;
            }
        }

        /// <summary>
        /// for restore object arrylist from str
        /// </summary>
        private ArrayList stringToArrayList(string val, Hashtable idTable)
        {
            // Returns null for null or empty text. Otherwise the text is split on each character
            // of strRealBondVectorBondDelimiter, and each piece is parsed as an id and looked up
            // in idTable. A missing id adds a null entry, so positions are kept: pieces "3" and
            // "9" with only 3 in the table give [node 3, null]. A piece that does not parse is
            // logged together with the whole string, and the exception is thrown again.
            if (val != null && val.Length > 0)
            {
                char[] delimiter = strRealBondVectorBondDelimiter.ToCharArray();
                string[] valueArray = val.Split(delimiter);
                ArrayList list = new ArrayList(valueArray.Length);

                foreach (string value in valueArray)
                {
                    try
                    {
                        int id = Int32.Parse(value);
                        Node node = (Node)idTable[id];
                        list.Add(node);
                    }
                    catch (Exception ex)
                    {
                        string message = "error in stringToArrayList. String was *" + val + "* id was *" + value + "*";
                        Log.Error(ex, message);
                        throw ex;
                    }
                }

                return list;

            }

            return null;
        }

        /// <summary>
        /// Splits off the atoms that are not connected to the first atom
        /// of the fragment into new fragments
        /// </summary>
        /// <param name="f"></param>
        private static void FixFragment(Fragment f)
        {
            // Each pass checks whether every atom is reachable from the first atom. If not, it
            // moves one unreached atom, with what its bonds pull in, into a new fragment. It
            // repeats until the remaining atoms are connected.
            for (; ; )
            {
                ArrayList fragatoms = f.GetChildrenOfType(CALSARIX.Draw.Chemistry.Atom.OTYPE);
                int fragatoms_count = null == fragatoms ? 0 : fragatoms.Count;
                // A fragment without an atom list has nothing to split.
                if (null == fragatoms)
                {
                    break;
                }

                // This copy is iterated below while atoms are removed from f, so removals cannot
                // disturb that loop.
                fragatoms = (ArrayList)fragatoms.Clone();

                ArrayList atoms_to_consider = new ArrayList();
                // atoms_to_consider acts both as the queue of the breadth-first search and as its
                // visited set. Contains is a linear scan, so the search is quadratic in the atom
                // count.
                atoms_to_consider.Add(fragatoms[0]);

                for (int i_consider = 0; i_consider < atoms_to_consider.Count; i_consider++)
                {
                    CALSARIX.Draw.Chemistry.Atom c_cur = (CALSARIX.Draw.Chemistry.Atom)atoms_to_consider[i_consider];

                    // bonds first
                    ArrayList calsarix_bonds = c_cur.Bonds;
                    if (calsarix_bonds != null)
                    {
                        foreach (CALSARIX.Draw.Chemistry.Bond b in calsarix_bonds)
                        {
                            CALSARIX.Draw.Chemistry.Atom c_other_atom = b.GetOtherAtom(c_cur);
                            if (!atoms_to_consider.Contains(c_other_atom))
                            {
                                atoms_to_consider.Add(c_other_atom);
                            }
                        }
                    }

                    // multi-center attachments
                    if (c_cur.MultiEndAtom && c_cur.AtomCount > 0)
                    {
                        // A multi-center atom pulls in its child atoms. An atom listed under
                        // multi-center atoms pulls in those parents. Either way both sides count
                        // as connected even without a bond between them.
                        ArrayList child_atoms =
                            c_cur.GetChildrenOfType(CALSARIX.Draw.Chemistry.Atom.OTYPE);
                        foreach (CALSARIX.Draw.Chemistry.Atom c_child_atom in child_atoms)
                        {
                            if (!atoms_to_consider.Contains(c_child_atom))
                            {
                                atoms_to_consider.Add(c_child_atom);
                            }
                        }
                    }
                    if (c_cur.MultiEndAtomParents != null)
                    {
                        foreach (CALSARIX.Draw.Chemistry.Atom c_parent_of_multi in c_cur.MultiEndAtomParents)
                        {
                            if (!atoms_to_consider.Contains(c_parent_of_multi))
                            {
                                atoms_to_consider.Add(c_parent_of_multi);
                            }
                        }
                    }

                    // 3d features
                    ArrayList c_3ds = c_cur.GetParentsOfType(CALSARIX.Draw.Chemistry.Feature3D.OTYPE);
                    if (c_3ds != null)
                    {
                        foreach (CALSARIX.Draw.Chemistry.Feature3D c_3d in c_3ds)
                        {
                            // For a 3D feature that itself has Feature3D parents, the atoms
                            // related to those parents are added. Otherwise the feature's own
                            // related atoms are added.
                            ArrayList c_parent_items = c_3d.GetParentsOfType(CALSARIX.Draw.Chemistry.Feature3D.OTYPE);
                            ArrayList c_parents_all_atoms = new ArrayList();
                            if (c_parent_items != null && c_parent_items.Count > 0)
                            {
                                foreach (Feature3D c_parent in c_parent_items)
                                {
                                    c_parents_all_atoms.AddRange(c_parent.getAllRelatedAtoms());
                                }
                            }
                            else
                            {
                                c_parents_all_atoms = c_3d.getAllRelatedAtoms();
                            }

                            foreach (CALSARIX.Draw.Chemistry.Atom a in c_parents_all_atoms)
                            {
                                if (!atoms_to_consider.Contains(a))
                                {
                                    atoms_to_consider.Add(a);
                                }
                            }
                        }
                    }
                }

                // Connectivity is judged by count. If f has 5 atoms and the search reached 5, f is
                // kept whole. If it reached 3, the atoms left over are split off.
                if (fragatoms_count == atoms_to_consider.Count)
                {
                    break;
                }

                // The new fragment is seeded with only the first unreached atom; the inner loop
                // stops after moving it.
                CALSARIX.Draw.Chemistry.Fragment new_frag = new CALSARIX.Draw.Chemistry.Fragment();
                foreach (CALSARIX.Draw.Chemistry.Atom c_atom_expensive in fragatoms)
                {
                    if (!atoms_to_consider.Contains(c_atom_expensive))
                    {
                        f.RemoveChild(c_atom_expensive);
                        new_frag.AddChild(c_atom_expensive);
                        break;
                    }
                }

                ArrayList new_children_atoms = new_frag.GetChildrenOfType(Atom.OTYPE);
                // Stops if the seed did not land in the new fragment, since there would be nothing
                // to grow from.
                if (null == new_children_atoms || new_children_atoms.Count <= 0)
                {
                    break;
                }

                // Moves every bonded neighbour of the new fragment's atoms, and the bond itself,
                // from f to the new fragment. Atoms linked only through multi-center or 3D
                // relations are not moved here.
                for (int i = 0; i < new_children_atoms.Count; i++)
                {
                    Atom c_atom_in_new_frag = (Atom)new_children_atoms[i];
                    ArrayList c_bonds_atom_in_new_frag = c_atom_in_new_frag.Bonds;
                    if (null != c_bonds_atom_in_new_frag)
                    {
                        foreach (Bond b in c_bonds_atom_in_new_frag)
                        {
                            Atom c_other_atom = b.GetOtherAtom(c_atom_in_new_frag);
                            if (!new_frag.HasChild(c_other_atom))
                            {
                                f.RemoveChild(c_other_atom);
                                new_frag.AddChild(c_other_atom);
                            }
                            if (!new_frag.HasChild(b))
                            {
                                f.RemoveChild(b);
                                new_frag.AddChild(b);
                            }
                        }
                    }
                }
                // The new fragment joins f's Molecule parent, and the next pass checks f again.
                // Example: with 5 atoms where the first reaches 3 and the other 2 are bonded to
                // each other, the first pass moves those 2 out. The second pass then reaches 3 of
                // 3 and stops.
                f.GetParent(Molecule.OTYPE).AddChild(new_frag);
            }
        }


        /// <summary>
        /// Gathers the molecule's children into al, or into the Objects list of their reaction
        /// fragment group, and prepares each one for SkcWriter w. al is then sorted by z-layer. Any
        /// exception is printed to the console and swallowed, so al can be left partly filled.
        /// </summary>
        public override void PrepareSkObjects(SkcWriter w, ArrayList al)
        {
            try
            {
                // Gruop the objects by their type
                ArrayList frg_grps = this.GetChildrenOfType(FragmentGroup.OTYPE);
                ArrayList frgs = this.GetChildrenOfType(Fragment.OTYPE);
                ArrayList sgrs = this.GetChildrenOfType(Sgroup.OTYPE);
                if (sgrs != null)
                {
                    // A snapshot of the sgroup list is iterated, so changes to the molecule's own
                    // list during preparation do not affect the loops below.
                    sgrs = (ArrayList)sgrs.Clone();
                }
                ArrayList stereogrps = this.GetChildrenOfType(StereoGroup.OTYPE);
                ArrayList configlabels = this.GetChildrenOfType(ConfigLabel.OTYPE);
                ArrayList rgroups = this.GetChildrenOfType(Rgroup.OTYPE);
                ArrayList arrows = this.GetChildrenOfType(ReactionArrow.OTYPE);
                ArrayList pluses = this.GetChildrenOfType(ReactionPlus.OTYPE);
                ArrayList chirals = this.GetChildrenOfType(Chiral.OTYPE);
                ArrayList nostructs = this.GetChildrenOfType(NoStruct.OTYPE);

                if (frg_grps != null)
                {
                    foreach (FragmentGroup frgg in frg_grps)
                    {
                        // Only top-level fragment groups are prepared here. Each is told that this
                        // molecule is its container.
                        if ((FragmentGroup)frgg.GetParent(FragmentGroup.OTYPE) == null)
                        {
                            frgg.CNode = this;
                            frgg.PrepareSkObjects(w, al);
                        }
                    }
                }

                // Fragments in fragmentgroups ...
                if (frgs != null)
                {
                    // Fragments are split into connected pieces before any is prepared. frgs was
                    // fetched before the split, so it holds the fragments that existed then.
                    for (int i = frgs.Count - 1; i >= 0; i--)
                    {
                        FixFragment((Fragment)frgs[i]);
                    }

                    foreach (Fragment frg in frgs)
                    {
                        // Fragments nested inside another fragment are skipped here. The others go
                        // into their fragment group's Objects list when they have one, and into al
                        // otherwise. CNode and CList are pointed at that same target.
                        if (frg.GetParent(CALSARIX.Draw.Chemistry.Fragment.OTYPE) == null)
                        {
                            FragmentGroup frg_parent = (FragmentGroup)frg.GetParent(FragmentGroup.OTYPE);
                            if (frg_parent != null)
                            {
                                frg.CNode = frg_parent;
                                frg.CList = frg_parent.Objects;
                                frg.PrepareSkObjects(w, frg_parent.Objects);
                            }
                            else
                            {
                                frg.CNode = this;
                                frg.CList = al;
                                frg.PrepareSkObjects(w, al);
                            }
                        }
                    }
                }
                // sgroups that have properties that hide them: move this
                // to generalized hidden-node scheme later
                if (sgrs != null)
                {
                    // Collapsed superatom sgroups ("SUP" and not expanded) are prepared first,
                    // then every other sgroup. The two conditions are exact opposites, so each
                    // sgroup is prepared exactly once.
                    foreach (Sgroup sg in sgrs)
                    {
                        if (sg.Type == "SUP" && !sg.ExpandedFlag)
                        {
                            sg.PrepareSkObjects(w, al);
                        }
                    }
                    foreach (Sgroup sg in sgrs)
                    {
                        if (sg.Type != "SUP" || sg.ExpandedFlag)
                        {
                            sg.PrepareSkObjects(w, al);
                        }
                    }
                }

                if (pluses != null)
                {
                    // A reaction plus goes into its fragment group's list when it has one,
                    // otherwise into al. Arrows below follow the same rule.
                    foreach (ReactionPlus plus in pluses)
                    {
                        FragmentGroup groupParent = (FragmentGroup)plus.GetParent(FragmentGroup.OTYPE);
                        if (groupParent != null)
                        {
                            groupParent.Objects.Add(plus);
                        }
                        else
                        {
                            al.Add(plus);
                        }
                    }
                }

                if (arrows != null)
                {
                    foreach (ReactionArrow arrow in arrows)
                    {
                        FragmentGroup groupParent = (FragmentGroup)arrow.GetParent(FragmentGroup.OTYPE);
                        if (groupParent != null)
                        {
                            groupParent.Objects.Add(arrow);
                        }
                        else
                        {
                            al.Add(arrow);
                        }
                    }
                }

                if (arrows != null)
                {
                    // The static ReactionArrow step runs once over the whole of al, after all
                    // arrows have been placed.
                    ReactionArrow.PrepareSkObjects(w, al);
                }

                if (rgroups != null)
                {
                    // An existing RgroupLogicInfo child is used when present. Otherwise a new one
                    // is built with one item per Rgroup number, and that one is added only to al,
                    // not to the molecule.
                    RgroupLogicInfo rginfo = (RgroupLogicInfo)this.GetChild(RgroupLogicInfo.OTYPE);
                    if (rginfo == null)
                    {
                        rginfo = new RgroupLogicInfo();
                        foreach (Rgroup rgr in rgroups)
                        {
                            RgroupLogicItem rlitem = new RgroupLogicItem();
                            rlitem.RgroupNumber = rgr.Number;
                            rginfo.AddChild(rlitem);
                        }
                    }
                    al.Add(rginfo);
                    foreach (Rgroup rgr in rgroups)
                    {
                        rgr.PrepareSkObjects(w, al); // note: the Rgroup prepare takes care of Frag's
                    }
                    {
                        // The R-group fragment info, when present, is flagged as written.
                        RgroupFragmentInfo rgrfragsonlyinfo = (RgroupFragmentInfo)this.GetChild(RgroupFragmentInfo.OTYPE);
                        if (rgrfragsonlyinfo != null)
                            rgrfragsonlyinfo.SkcWritten = true;
                    }
                }


                // obj_lists holds a single list, the NoStruct children.
                ArrayList[] obj_lists = { nostructs };

                foreach (ArrayList objects in obj_lists)
                {
                    if (objects != null)
                    {
                        foreach (ChemObject o in objects)
                        {
                            o.PrepareSkObjects(w, al);
                        }
                    }
                }

                if (configlabels != null)
                {
                    foreach (ConfigLabel cl in configlabels)
                    {
                        cl.PrepareSkObjects(w, al);
                    }
                }

                // GraphicsObject and subclasses are not chemobjects
                foreach (NodeProperty np in GraphicsObject.AllGraphicsObjectTypes)
                {
                    ArrayList objects = this.GetChildrenOfType(np);
                    if (objects != null)
                    {
                        foreach (GraphicsObject go in objects)
                        {
                            // Hidden text objects are left out. Every other graphics object goes
                            // into its fragment group's list when it has one, otherwise into al.
                            if ((go is GraphicsSkText) && ((GraphicsSkText)go).hidden_text) continue;
                            FragmentGroup groupParent = (FragmentGroup)go.GetParent(FragmentGroup.OTYPE);
                            if (groupParent != null)
                            {
                                groupParent.Objects.Add(go);
                            }
                            else
                            {
                                al.Add(go);
                            }
                        }
                    }
                }

                // After the z-layer sort, any parent fragment that comes later in al than its
                // child is moved to the child's position. Example: with [F1, P] and P a parent of
                // F1, P is moved to index 0, giving [P, F1]. Because al[0] changed, i steps back
                // so that P itself is checked before the loop moves on.
                al.Sort(new ZLayerComparer());
                for (int i = 0; i < al.Count; i++)
                {
                    Node node = (al[i] as Node);
                    if (node is Fragment)
                    {
                        ArrayList fragparentsarray = node.GetParentsOfType(CALSARIX.Draw.Chemistry.Fragment.OTYPE);
                        if (fragparentsarray != null && fragparentsarray.Count > 0)
                        {
                            foreach (Node parent in fragparentsarray)
                            {
                                int index = al.IndexOf(parent);
                                if (index >= 0 && index > i)
                                {
                                    al.RemoveAt(index);
                                    al.Insert(i, parent);
                                }
                            }
                        }
                        if (node != al[i])
                        {
                            i--;
                            continue;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }


        #endregion

        public virtual Point3d ChemicalCenter
        {
            get
            {
                // Plain average of Xyz over atoms, NoStruct, reaction plus and arrow, and reagent
                // text children. Atoms at (0,0) and (2,4) give (1,2). With none of these, the
                // freshly constructed Point3d is returned unscaled.
                Point3d center = new Point3d();
                int count = 0;
                foreach (NodeProperty type in new NodeProperty[] { Atom.OTYPE, NoStruct.OTYPE, ReactionPlus.OTYPE, ReactionArrow.OTYPE, ReagentText.OTYPE })
                {
                    ArrayList children = this.GetChildrenOfType(type);
                    if (children != null && children.Count > 0)
                    {
                        for (int i = 0; i < children.Count; i++)
                        {
                            ChemObject child = (ChemObject)children[i];
                            center.Add(child.Xyz);
                            count++;
                        }
                    }
                }
                if (count > 0)
                {
                    center.Scale(1d / count);
                }
                return center;
            }
        }

        public Point3d Center
        {
            get
            {
                // For a molecule with a sequence, uses the data coordinate of the first unit's
                // abbreviation. That requires the first Sequence child to have at least one unit.
                // Otherwise, or when that coordinate is null, falls back to Center1.
                Point3d center = null;
                if (HasSequence())
                {
                    Sequence seq = GetChild(Sequence.OTYPE) as Sequence;
                    if (seq != null && seq.SequenceList.Count > 0)
                    {
                        center = seq.SequenceList[0].RelatedAbbrev.DataCoord;
                    }
                }
                if (center == null)
                {
                    center = Center1;
                }
                return center;
            }
        }
        /// <summary>
        /// Center of molecule
        /// </summary>
        /// <returns>The center of molecule taking in account
        /// atoms, graphics objects, texts and, when nothing else is present, sgroups</returns>
        public Point3d Center1
        {
            get
            {
                // Averages Xyz of atoms, NoStruct, reaction signs, sequences and reagent text,
                // skipping null positions. It also includes each graphics object's ObjectCenter
                // and the Xyz of STEXT children. Every point counts once, so a shape with many
                // coordinates weighs the same as one atom.
                Point3d center = new Point3d();
                int count = 0;
                foreach (NodeProperty type in new NodeProperty[] { Atom.OTYPE, NoStruct.OTYPE, ReactionPlus.OTYPE, ReactionArrow.OTYPE, Sequence.OTYPE, ReagentText.OTYPE })
                {
                    ArrayList children = this.GetChildrenOfType(type);
                    if (children != null && children.Count > 0)
                    {
                        for (int i = 0; i < children.Count; i++)
                        {
                            ChemObject child = (ChemObject)children[i];
                            if (child.Xyz != null)
                            {
                                center.Add(child.Xyz);
                                count++;
                            }
                        }
                    }
                }
                foreach (NodeProperty type in GraphicsObject.AllGraphicsObjectTypes)
                {
                    ArrayList children = this.GetChildrenOfType(type);
                    if (children != null && children.Count > 0)
                    {
                        foreach (GraphicsObject child in children)
                        {
                            center.Add(child.ObjectCenter);
                            count++;
                        }
                    }
                }
                // add in ChemObjects
                ArrayList txts = this.GetChildrenOfType(ChemObject.OTYPE_STEXT);
                if (txts != null && txts.Count > 0)
                {
                    foreach (ChemObject txt in txts)
                    {
                        center.Add(txt.Xyz);
                        count++;
                    }
                }

 

                // maybe it's a pure-abbreviation molecule with no graphics yet
                if (count == 0)
                {
                    // Sgroup coordinates count only when nothing else contributed, which gives a
                    // center for a molecule made of abbreviations alone.
                    ArrayList sgroups = this.GetChildrenOfType(Sgroup.OTYPE);
                    if (sgroups != null && sgroups.Count > 0)
                    {
                        foreach (Sgroup sgr in sgroups)
                        {
                            center.Add(sgr.Coordinate);
                            count++;
                        }
                    }
                }
                // we are the molecule so we can do this
                if (count > 0)
                {
                    // Dividing by count makes this an average; with count 0 the unscaled Point3d
                    // is returned.
                    center.Scale(1d / count);
                }
                return center;
            }
        }

        public bool MoleculeHasOneLineSequence
        {
            get
            {
                // True only when there is exactly one Sequence child whose first and last units
                // sit within half a line height of each other vertically. Example: with an upper
                // line height of 10, a y gap of 3 counts as one line and a gap of 6 does not.
                ArrayList sequence = GetChildrenOfType(Sequence.OTYPE);
                if (null != sequence && sequence.Count == 1)
                {
                    SequenceUnit first =
                        ((CALSARIX.Draw.Chemistry.Sequence)sequence[0]).SequenceList[0];
                    SequenceUnit last =
                        ((CALSARIX.Draw.Chemistry.Sequence)sequence[0]).SequenceList[((CALSARIX.Draw.Chemistry.Sequence)sequence[0]).SequenceList.Count - 1];
                    if (Math.Abs(first.RelatedAbbrev.DataCoord.y - last.RelatedAbbrev.DataCoord.y) <
                        first.RelatedAbbrev.GetUpperHeightCurrentLineSequence() * 0.5)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Gets molecule wide boundary that encloses atoms, sgroups,
        /// rgroup brackets and graphics
        /// </summary>
        /// <returns>Molecule bounding box</returns>
        public System.Drawing.RectangleF BBox
        {
            get
            {
                // Each point is a zero-size rectangle united into mol_bb. b_first makes the first
                // point set the box outright; uniting it with the initial empty rectangle at the
                // origin would wrongly stretch the box to (0,0). Only x and y are used. With no
                // points the empty rectangle is returned.
                bool b_first = true;
                System.Drawing.RectangleF mol_bb = new System.Drawing.RectangleF();
                foreach (NodeProperty childtype in new NodeProperty[] {
					Atom.OTYPE, NoStruct.OTYPE, ReactionPlus.OTYPE,
					ReactionArrow.OTYPE, ChemObject.OTYPE_STEXT,
					Sgroup.OTYPE, ReagentText.OTYPE })
                {
                    ArrayList children = GetChildrenOfType(childtype);
                    if (null != children)
                    {
                        foreach (ChemObject child in children)
                        {
                            if (null != child.Xyz)
                            {
                                System.Drawing.RectangleF child_bb =
                                    new System.Drawing.RectangleF((float)child.Xyz.x,
                                        (float)child.Xyz.y, 0, 0);

                                if (b_first)
                                {
                                    mol_bb = child_bb;
                                    b_first = false;
                                }
                                else
                                {
                                    mol_bb = System.Drawing.RectangleF.Union(mol_bb, child_bb);
                                }
                            }
                        }
                    }
                }
                foreach (NodeProperty childtype in GraphicsObject.AllGraphicsObjectTypes)
                {
                    ArrayList children = GetChildrenOfType(childtype);
                    if (null != children)
                    {
                        foreach (GraphicsObject child in children)
                        {
                            if (null != child.Coords)
                            {
                                // Graphics objects contribute every one of their coordinates, not
                                // just a center.
                                foreach (CALSARIX.Draw.Utils.Point3d org_coord in child.Coords)
                                {
                                    CALSARIX.Draw.Utils.Point3d c_coord = org_coord;
                                    System.Drawing.RectangleF child_bb =
                                        new System.Drawing.RectangleF((float)c_coord.x,
                                            (float)c_coord.y, 0, 0);
                                    if (b_first)
                                    {
                                        mol_bb = child_bb;
                                        b_first = false;
                                    }
                                    else
                                    {
                                        mol_bb = System.Drawing.RectangleF.Union(mol_bb, child_bb);
                                    }
                                }
                            }
                        }
                    }
                }
                return mol_bb;
            }
        }

        public bool HasAbbreviationToConvert()
        {
            // True when any superatom sgroup ("SUP") has a non-empty display name and spans at
            // most one atom.
            ArrayList sgroups = this.GetChildrenOfType(CALSARIX.Draw.Chemistry.Sgroup.OTYPE);
            if (sgroups != null)
            {
                foreach (Sgroup sg in sgroups)
                {
                    if (sg.Type == "SUP" && sg.DisplayName.Length > 0 && sg.AtomCount <= 1)
                        return true;
                }
            }
            return false;
        }

        public bool HASNATREPLACE()
        {
            // True when any sgroup has a non-empty NatrePlace. Any exception is swallowed and the
            // result so far is returned, which is false because the loop stops at the first match.
            bool retVal = false;
            try
            {
                ArrayList sgroups = this.GetChildrenOfType(CALSARIX.Draw.Chemistry.Sgroup.OTYPE);
                if (sgroups != null)
                {
                    foreach (Sgroup sg in sgroups)
                    {
                        if(sg != null && string.IsNullOrEmpty(sg.NatrePlace) == false)
                        {
                            retVal = true;
                            break;
                        }
                    }
                }
            }
            catch
            {
                //can eat this exception
            }
            return retVal;
            
        }

        /// <summary>
        /// This check is done after Reading the Structure . 
        /// This check can happend in FromSketchFileRead of SketchioNav than make it quicker , rather than giving the Database the molecule and calling 
        /// each molecule function.though not all data base are writing side chain oreintation
        /// </summary>
        public bool HasSideChainOrientation()
        {
            // True when any side-chain sgroup has an orientation other than "UP", compared
            // case-insensitively by upper-casing. An exception, such as from a null orientation,
            // is swallowed and yields false.
            bool retVal = false;
            try
            {
                ArrayList sgroups = this.GetChildrenOfType(CALSARIX.Draw.Chemistry.Sgroup.OTYPE);
                if (sgroups != null)
                {
                    foreach (Sgroup sg in sgroups)
                    {
                        if (sg.IsSideChain && sg.SideChainOrientation.ToUpper() != "UP")
                        {
                            retVal = true;
                            break;
                        }
                    }
                }
            }
            catch
            {
                //can eat this exception
            }
            return retVal;


        }


        public bool HasAlternateSideChainOrientation()
        {
            // True when any side-chain sgroup's orientation is "ALTERNATE", in any letter case. An
            // exception is swallowed and yields false.
            bool retVal = false;
            try
            {
                ArrayList sgroups = this.GetChildrenOfType(CALSARIX.Draw.Chemistry.Sgroup.OTYPE);
                if (sgroups != null)
                {
                    foreach (Sgroup sg in sgroups)
                    {
                        if (sg.IsSideChain && sg.SideChainOrientation.ToUpper() == "ALTERNATE")
                        {
                            retVal = true;
                            break;
                        }
                    }
                }
            }
            catch
            {
                //can eat this exception
            }
            return retVal;
        }

  

        public string GetNaturalReplacement()
        {
            // Returns the NatrePlace of the first sgroup that has a non-empty one. Returns an
            // empty string when none has one or when an exception is swallowed.
            string retVal = string.Empty;

            try
            {
                ArrayList sgroups = this.GetChildrenOfType(CALSARIX.Draw.Chemistry.Sgroup.OTYPE);
                if (sgroups != null)
                {
                    foreach (Sgroup sg in sgroups)
                    {
                        if (sg != null && string.IsNullOrEmpty(sg.NatrePlace) == false)
                        {
                            retVal = sg.NatrePlace;
                            break;
                        }
                    }
                }
            }
            catch
            {
                //can eat this exception
            }

            return retVal;
        }
        /// <summary>
        /// Whether or not the molecule contains any atoms that are greater than the P-Table elements 1-103
        /// </summary>
        public bool HasExtendedPTableAtoms()
        {
            // An atom Type above 103 counts as outside the regular periodic table. The first such
            // atom ends the scan.
            bool retVal = false;
            const int PERIODIC_TABLE_ATOM_COUNT = 103;
            ArrayList atoms = this.GetChildrenOfType(CALSARIX.Draw.Chemistry.Atom.OTYPE);
            if (null != atoms && atoms.Count > 0)
            {
                for (int i = 0; i < atoms.Count; i++)
                {
                    int type = ((CALSARIX.Draw.Chemistry.Atom)atoms[i]).Type;
                    if (type > PERIODIC_TABLE_ATOM_COUNT)
                    {
                        retVal = true;
                        break;
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Whether or not the molecule contains any atoms that are part of an R-Group
        /// </summary>
        public bool HasRgroupMemberInGroup()
        {
            // True when any fragment has both an Rgroup parent and a FragmentGroup parent.
            bool retVal = false;

            ArrayList ch_frags = GetChildrenOfType(Fragment.OTYPE);

            if (null != ch_frags)
            {
                foreach (Fragment f in ch_frags)
                {
                    if (null != f.GetParent(Rgroup.OTYPE) &&
                        null != f.GetParent(FragmentGroup.OTYPE))
                    {
                        retVal = true;
                        break;
                    }
                }
            }

            return retVal;
        }
    }
}
