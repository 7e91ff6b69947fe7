/*
 * Holds a feature tied to a single sequence unit, kept in a plain field rather than as a child
 * node, together with its sequence. A 1-based position stored in posNum is turned into that unit
 * by Initialize once Sequence is set.
 */
using CALSARIX.Draw.Nodes;

namespace CALSARIX.Draw.Chemistry
{
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)] 
	public class OneEndFeature : ChemObject
	{
        public static NodeProperty OTYPE = NodeProperty.Create("one end feature");

        /// <summary>
        /// Pending 1-based position; 0 or less means there is nothing to resolve.
        /// </summary>
        public int posNum;

		private SequenceUnit _pos;

        public SequenceUnit SequencePos
        {
            get
            {
                return _pos;
            }
            set
            {
                _pos = value;
            }
        }

        private Sequence _seq;

        public Sequence Sequence
        {
            get
            {
                return _seq;
            }
            set
            {
                _seq = value;
            }
        }

        public OneEndFeature()
            : base(OTYPE)
        {
		}

        public OneEndFeature(NodeProperty prop)
            : base(prop)
        {
        }

        public OneEndFeature(SequenceUnit pos)
            : this()
        {
            SequencePos = pos;
        }

        public virtual void Initialize()
        {
            // Resolve posNum only while it is still set and within the sequence.
            if (posNum > 0 && this.Sequence != null && this.Sequence.SequenceList != null && this.Sequence.SequenceList.Count >= posNum)
            {
                // For example, posNum 5 in a ten-unit sequence picks list entry 4. posNum is then
                // reset to 0 so later calls leave SequencePos alone.
                SequencePos = this.Sequence.SequenceList[posNum - 1];
                posNum = 0;
            }
        }
	}
}
