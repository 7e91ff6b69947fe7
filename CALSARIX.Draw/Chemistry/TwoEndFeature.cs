/*
 * Base for features spanning two sequence units, such as Chain and Disulfide. The ends are not
 * stored in fields; they are the first and second SequenceUnit children of the node. Start and
 * Stop add or replace those children, Sequence is cached from the start unit, Initialize turns
 * stored 1-based positions into units, and LostWillToLiveAfterLosingChild decides whether the
 * feature should go once a unit is lost. Start must be set before Stop, as the constructors and
 * load methods do.
 */
using System;
using CALSARIX.Draw.Nodes;
using System.Collections;

namespace CALSARIX.Draw.Chemistry
{
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)] 
	public class TwoEndFeature : ChemObject
	{
        public static NodeProperty OTYPE = NodeProperty.Create("two end feature");

        private static NodeProperty START_UNIT = NodeProperty.Create("start unit");
        private static NodeProperty END_UNIT = NodeProperty.Create("end unit");

        /// <summary>
        /// Pending 1-based start and end positions for Initialize; 0 means resolved or unset.
        /// </summary>
        public int startNum;
        public int endNum;

        /// <summary>
        /// The first SequenceUnit child, or null when there is none.
        /// </summary>
        public SequenceUnit Start
        {
            get
            {
                SequenceUnit start = null;
                ArrayList units = GetChildrenOfType(SequenceUnit.OTYPE);
                if (units != null && units.Count > 0)
                {
                    start = units[0] as SequenceUnit;
                }
                return start;
            }
            set
            {
                // With no first unit, the value is added as a child; otherwise the current first
                // unit is replaced. Assigning the same unit does nothing.
                if (Start == null)
                    AddChild(value);
                else if (Start != value)
                {
                    ReplaceChild(Start, value);
                }
            }
        }

        /// <summary>
        /// The second SequenceUnit child; with fewer than two unit children it is null even if
        /// Start is set.
        /// </summary>
        public SequenceUnit Stop
        {
            get
            {
                SequenceUnit stop = null;
                ArrayList units = GetChildrenOfType(SequenceUnit.OTYPE);
                if (units != null && units.Count > 1)
                {
                    stop = units[1] as SequenceUnit;
                }
                return stop;
            }
            set
            {
                // When Stop is null the value is simply added, so setting Stop on a node without
                // units makes that unit the first child, which Start then returns.
                if (Stop == null)
                    AddChild(value);
                else if (Stop != value)
                {
                    ReplaceChild(Stop, value);
                }
            }
        }

        private Sequence _seq;

        /// <summary>
        /// Taken from the start unit on first read and then kept, so later changes to Start do not
        /// update it; an explicit set overrides it.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public Sequence Sequence
        {
            get
            {
                if (_seq == null && Start != null)
                {
                    _seq = Start.Sequence;
                }
                return _seq;
            }
            set
            {
                _seq = value;
            }
        }

        public TwoEndFeature()
            : base(OTYPE)
        {
		}

        public TwoEndFeature(NodeProperty prop)
            : base(prop)
        {
        }

        public TwoEndFeature(SequenceUnit start, SequenceUnit stop)
            : this()
        {
            Start = start;
            Stop = stop;
        }

        /// <summary>
        /// Resolves startNum and endNum only when both are positive and within the list. For
        /// example, 3 and 8 in a ten-unit sequence pick entries 2 and 7, and then both are reset to
        /// 0. Sequence must be set explicitly if no Start exists yet.
        /// </summary>
        public virtual void Initialize()
        {
            if (startNum > 0 && endNum > 0 && this.Sequence != null && this.Sequence.SequenceList != null && this.Sequence.SequenceList.Count >= startNum && this.Sequence.SequenceList.Count >= endNum)
            {
                Start = this.Sequence.SequenceList[startNum - 1];
                Stop = this.Sequence.SequenceList[endNum - 1];
                startNum = 0;
                endNum = 0;
            }
        }

        public override bool LostWillToLiveAfterLosingChild(Node lostChild)
        {
            // a temporary chain survives losing a child
            // any other feature lives as long as it has at least 2 children
            if (this is Chain && (this as Chain).IsTemporaryType)
                return false;

            ArrayList units = GetChildrenOfType(SequenceUnit.OTYPE);

            // A feature left with fewer than two unit children answers true, e.g. when a single
            // unit remains after losing one.
            if (lostChild is SequenceUnit && units != null && units.Count < 2)
                return true;

            return false;
        }
	}
}
