/*
 * Groups sequence units as child nodes of one node and decides when the group should go away as
 * units are lost. Once a unit is lost and one or none remains, LostWillToLiveAfterLosingChild
 * reports true.
 */
using System;
using System.ComponentModel;
using System.Collections;
using CALSARIX.Draw.Nodes;

namespace CALSARIX.Draw.Chemistry
{
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)] 
	public class GroupModification :  ChemObject
	{
        public static NodeProperty OTYPE = NodeProperty.Create("group modification");

        public GroupModification()
            : base(OTYPE)
		{
            this.writeToSketch = false;
		}

        #region Clone
        public override Object Clone()
        {
            GroupModification newObj = new GroupModification();
            newObj.CopyProperties(this);
            return newObj;
        }

        public override void CopyProperties(CALSARIX.Draw.Nodes.Node newObj)
        {
            if (!(newObj is GroupModification))
                return;

            base.CopyProperties(newObj);
        }
        #endregion


        /// <summary>
        /// Only losses of SequenceUnit children count. A group of three that loses one unit keeps
        /// two and answers false; losing another leaves one and answers true.
        /// </summary>
        public override bool LostWillToLiveAfterLosingChild(Node lostChild)
		{
            if (lostChild.TypeName == SequenceUnit.OTYPE)
            {
                ArrayList seqChildren = GetChildrenOfType(SequenceUnit.OTYPE);
                if (seqChildren == null || seqChildren.Count <= 1)
                    return true;
            }
			return false;
		}
	}
}
