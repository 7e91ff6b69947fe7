using System;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Chemistry.IO;

using System.Collections;
namespace CALSARIX.Draw.Chemistry
{
	/// <summary>
	/// Summary description for CMElement.
	/// </summary>
    [Serializable]
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public class CMElement : SequenceModificationElement
	{
		#region class fields
		private string _ChimeString = string.Empty;
		private string _classsName = string.Empty;

        /// <summary>
        /// The field is volatile because the getter builds it lazily; if two threads race, each may
        /// parse it once.
        /// </summary>
        private volatile Molecule _molecule;
		#endregion


		#region public methods and properties
		public CMElement():base(){}

		/// <summary>
		/// The Molecule as a ChimeString
		/// </summary>
		public string ChimeString { get { return _ChimeString; } set { _ChimeString = value; } }
		/// <summary>
		/// Name of the class for this element - for instance ABC
		/// </summary>
		public string ClassName { get { return _classsName; } set { _classsName = value; } }
		/// <summary>
		/// The PTM Molecule
		/// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public Molecule Molecule {
            get
            {
                if (_molecule == null)
                {
                    MoleculeIO moleculeIO = new MoleculeIO();
                    // Built once from the stored string and cached; changing ChimeString
                    // afterwards does not refresh this cached value.
                    _molecule = moleculeIO.ReadMoleculeFromChimeString(_ChimeString);
                }
                return _molecule;
            }
            // Setting the molecule also regenerates ChimeString, so the two stay in step in this
            // direction.
            set { _molecule = value; _ChimeString = MoleculeIO.GenerateChimeString(_molecule); }
        }

        /// <summary>
        /// Check whether there is a crosslinker for two nearby aa's
        /// in the middle of a chain
        /// </summary>
        /// <param name="orderedList">The ordered list of nodes to compare the clist with</param>
        /// <param name="cmList">List of known crosslinkers for amino acids</param>
        /// <returns>the list of matching crosslinkers to orderedList</returns>
        public static ArrayList GetMatchList(ArrayList orderedList, CMList cmList)
        {
			// Stays null when nothing matches, so callers must check for null rather than for an
			// empty list.
			ArrayList innerXLMatch = null;
			//need to know if that position is a CTerm or NTerm if CM applies to them
			SequenceModificationElement.PositionEnum pos = (orderedList[0] as SequenceUnit).GetCurrentPosition();
			if (pos != SequenceModificationElement.PositionEnum.NTerminal)
				pos = (orderedList[orderedList.Count-1] as SequenceUnit).GetCurrentPosition();

			foreach (CMElement cm in cmList.CMElements)
			{
				// The class is taken from the first unit only, and the check is a suffix match on
				// ClassName.
				if (cm.ClassName.EndsWith((orderedList[0] as SequenceUnit).RelatedAbbrev.SuperatomClass))
				{ 
					// Only multi-residue patterns of exactly the chain's length are compared, and
					// they are compared in order, position by position.
					if ((cm.Target.Count == orderedList.Count)&& cm.Target.Count > 1)
					{
						bool match = true;
						for(int i = 0;i<cm.Target.Count;i++)
						{
							if (!(cm.Target[i] as string).Equals((orderedList[i] as SequenceUnit).RelatedAbbrev.DisplayName))
							{
								match = false;
								break;
							}
						}
						if (match)
						{
							if (innerXLMatch == null)
								innerXLMatch = new ArrayList();
							// Terminal-restricted modifiers match only when the chain end has the
							// same terminal; any other position matches anywhere.
							if(cm.Position_PP == SequenceModificationElement.PositionEnum.CTerminal || cm.Position_PP == SequenceModificationElement.PositionEnum.NTerminal)
							{
								if (pos == cm.Position_PP)
									innerXLMatch.Add(cm);
							}
							else
								innerXLMatch.Add(cm);
						}
					}
				}
			}
			return innerXLMatch;
        }
		#endregion
	}
}
