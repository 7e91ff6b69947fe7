/*
 * Represents a bond between two sequence units as a two-ended feature and handles creating and
 * removing it. CreateDisulfide refuses a second bond between the same pair, adds the new node to
 * the molecule, and can mark both units as crosslinked. RemoveDisulfide detaches the units and
 * destroys the node. It then clears crosslink flags that no remaining bond backs and removes the
 * crosslink bond between the units' abbreviation sgroups.
 */
using System;
using System.ComponentModel;
using System.Collections;
using CALSARIX.Draw.Nodes;

namespace CALSARIX.Draw.Chemistry
{
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)] 
	public class Disulfide : TwoEndFeature
	{
        public static NodeProperty OTYPE = NodeProperty.Create("disulfide");

        public Disulfide()
            : base(OTYPE)
		{
            this.writeToSketch = false;
		}

        public Disulfide(SequenceUnit start, SequenceUnit stop)
            : this()
		{
            Start = start;
            Stop = stop;
		}

        #region Clone
        public override Object Clone()
        {
            Disulfide newObj = new Disulfide();
            newObj.CopyProperties(this);
            return newObj;
        }

        public override void CopyProperties(CALSARIX.Draw.Nodes.Node newObj)
        {
            if (!(newObj is Disulfide))
                return;

            base.CopyProperties(newObj);
        }
        #endregion

        /// <summary>
        /// Shorthand that always marks both units as crosslinked.
        /// </summary>
        public static Disulfide CreateDisulfide(SequenceUnit unit1, SequenceUnit unit2, Molecule mol)
        {
            return CreateDisulfide(unit1, unit2, mol, true);
        }

        /// <summary>
        /// Returns null when either unit is null or when a Disulfide already links the two in
        /// either direction. Both units' parents are scanned because a unit may sit in several
        /// bonds.
        /// </summary>
        public static Disulfide CreateDisulfide(SequenceUnit unit1, SequenceUnit unit2, Molecule mol, bool setSgCrosslink)
        {
            if (unit1 != null && unit2 != null)
            {
                ArrayList disulfides = unit1.GetParentsOfType(Disulfide.OTYPE);
                if (disulfides != null)
                {
                    foreach (Disulfide disulfide in disulfides)
                    {
                        if (disulfide.HasChild(unit2))
                            return null;
                    }
                }
                disulfides = unit2.GetParentsOfType(Disulfide.OTYPE);
                if (disulfides != null)
                {
                    foreach (Disulfide disulfide in disulfides)
                    {
                        if (disulfide.HasChild(unit1))
                            return null;
                    }
                }

                Disulfide dis = new Disulfide();
                mol.AddChild(dis);
                dis.Start = unit1;
                dis.Stop = unit2;

				// Crosslink flags are set only when requested and only on units not already
				// flagged.
				if (setSgCrosslink && !unit1.IsCrosslinked)
					unit1.SetCrosslink();
				if (setSgCrosslink && !unit2.IsCrosslinked)
					unit2.SetCrosslink();

                return dis;
            }
            return null;
        }


        /// <summary>
        /// Both ends must be present, since they are dereferenced after being detached.
        /// </summary>
        public static void RemoveDisulfide(Disulfide dis)
        {
            if (dis != null)
            {
                SequenceUnit su1 = dis.Start;
                SequenceUnit su2 = dis.Stop;
                dis.RemoveChild(su1);
                dis.RemoveChild(su2);
                dis.Destroy();

                // A unit keeps its crosslink flag when GetDisulfide still finds a bond for it; for
                // example, a unit in two bonds keeps the flag after one bond is removed.
                if (su1.GetDisulfide() == null)
                    su1.RemoveCrosslink();
                if (su2.GetDisulfide() == null)
                    su2.RemoveCrosslink();


				Sgroup abbrev1 = su1.RelatedAbbrev;
				Sgroup abbrev2 = su2.RelatedAbbrev;
				Sgroup.RemoveCrosslinkBond(abbrev1, abbrev2);
            }
        }
    }
}
