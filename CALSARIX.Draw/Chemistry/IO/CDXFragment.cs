/*
 * Holds one fragment's nodes and bonds, its connection order and stereo mode, and optionally the
 * alternative group it belongs to. Callers fill it through AddAtom, AddBond and AddConnectionOrder
 * and read the lists back through properties that return the live lists. GetRGroupAttachmentPoint
 * reads those same lists to rank an external connection point. RemoveAbbreviations merges the
 * nodes and bonds of nested fragments into this one.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using CALSARIX.Draw.Utils;

namespace CALSARIX.Draw.Chemistry.IO {
    internal class CDXFragment : CDXObject {
        private CDXGroupType groupType;
        private readonly List<CDXBond> bonds = new List<CDXBond>();
        private readonly List<CDXNode> nodes = new List<CDXNode>();
        private readonly List<int> connectionOrder = new List<int>();

        public CDXFragment(uint id, uint parentId, CDXGroupType groupType) :
            base(id, parentId) {
            this.groupType = groupType;
        }
        internal StereoFlag.StereoModeEnum Stereo {
            get;
            set;
        }
        public CDXGroupType GroupType => groupType;

        internal List<CDXBond> Bonds => bonds;

        internal List<CDXNode> Nodes => nodes;

        internal void AddBond(CDXBond bond) {
            bonds.Add(bond);
        }

        internal void AddAtom(CDXNode atom) {
            nodes.Add(atom);
        }
        internal List<int> ConnectionOrder => connectionOrder;

        internal void AddConnectionOrder(uint[] ids) {
            foreach (uint id in ids) {
                // In an unchecked context, an ID above int.MaxValue wraps to a negative number
                // here.
                connectionOrder.Add((int)id);
            }
        }
        internal CDXAltGroup ParentAltGroup {
            get;
            set;
        }
        /// <summary>
        /// Returns 0 when ecpNode has no bond in this fragment. Returns 3 when another external
        /// connection point is bonded to the same neighbour atom. Otherwise it returns ecpNode's
        /// 1-based position in ConnectionOrder, or 1 when that list is empty. Only the first bond
        /// touching ecpNode is used to find the neighbour.
        /// </summary>
        internal int GetRGroupAttachmentPoint(CDXNode ecpNode) {
            int id = 0;
            // find bond to remote atom of ecpNode
            foreach (CDXBond bond in bonds) {
                if (bond.atomFirstID == ecpNode.ID) {
                    id = bond.atomSecondID;
                    break;
                }
                if (bond.atomSecondID == ecpNode.ID) {
                    id = bond.atomFirstID;
                    break;
                }
            }
            // A neighbour ID of 0 is treated the same as finding no bond.
            if (id == 0) {
                return 0;
            }
            int rGroupNumber;
            foreach (CDXNode node in nodes) {
                rGroupNumber = node.NodeType;
                if (rGroupNumber == (int)CDXNode.CDXNodeType.ExternalConnectionPoint) {
                    if (node.ID != ecpNode.ID) {
                        foreach (CDXBond bond in bonds) {
                            // Bonds to ecpNode itself are skipped, so a match comes only through a
                            // second connection point that shares the neighbour.
                            if (bond.atomFirstID != ecpNode.ID && bond.atomSecondID != ecpNode.ID) {
                                if (bond.atomFirstID == node.ID || bond.atomSecondID == node.ID) {
                                    if (bond.atomFirstID == id || bond.atomSecondID == id) {
                                        return 3;
                                    }
                                }
                            }
                        }
                    }
                }
            }  
            if (connectionOrder.Count > 0) { 
                // IndexOf gives -1 for an ID not in the list, so such a node returns 0; for
                // example, order [12, 15] with ecpNode ID 15 returns 2.
                return connectionOrder.IndexOf((int)ecpNode.ID)+1;
            }
            return 1;
        }
        /// <summary>
        /// Shifts CDXFragment and children fromgiven position. Like MOVE fragment
        /// to a given point.
        /// </summary>
        internal override void Offset(Point parentPosition) {
            base.Offset(parentPosition);
            if (Nodes.Count <= 0) {
                return;
            }
            foreach (CDXNode node in Nodes) {
                Point newPosition = new Point(node.Position.X + parentPosition.Y,
                    node.Position.Y + parentPosition.X);
                node.Position = newPosition;
            }
        }
        /// <summary>
        /// replaces the elements of the altgroup2 with a
        /// simpler representation
        /// </summary>
        internal void RemoveAbbreviations() {
            // Only fragments placed inside an alternative group are flattened; others keep their
            // nested fragments.
            if (ParentAltGroup == null) {
                return;
            }
            // The nodes to flatten are gathered first because Nodes is appended to below, and
            // changing a List<T> while a foreach walks it throws.
            List<CDXNode> nodeToRemove = new List<CDXNode>();
            foreach (CDXNode node in Nodes) {
                if (node.IsFragmentNode()) {
                    if (node.Fragment != null) {
                        nodeToRemove.Add(node);
                    }
                }
            }
            foreach (CDXNode n1 in nodeToRemove) {
                foreach (CDXNode n2 in n1.Fragment.Nodes) {
                    Nodes.Add(n2);
                }
                foreach (CDXBond bond in n1.Fragment.Bonds) {
                    Bonds.Add(bond);
                }

                // Emptying the nested lists leaves each moved node and bond held only by this
                // fragment's lists.
                n1.Fragment.Nodes.Clear();
                n1.Fragment.Bonds.Clear();
            }
        }
    }
}
