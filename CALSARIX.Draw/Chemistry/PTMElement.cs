namespace CALSARIX.Draw.Chemistry
{
	/// <summary>
	/// Summary description for PTMElement.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public class PTMElement : SequenceModificationElement
	{
		#region class fields

		/// <summary>
		/// Fields start empty rather than null, so StartsWith on FeatureKey works even before an
		/// "FT" line has been read.
		/// </summary>
		private string _ac		= string.Empty;
		private string _feature	= string.Empty;
		private string _pos_aa	= string.Empty;
		private string _cf		= string.Empty;
		private string _mass	= string.Empty;
		private string _loc		= string.Empty;
		#endregion
		
		#region public methods and properties
		/// <summary>
		/// Every property is filled line by line by PTMList, so the parameterless constructor is
		/// needed.
		/// </summary>
		public PTMElement() 
		{
		}
		/// <summary>
		/// Accession number (not needed for now)
		/// </summary>
		public string Accession 
		{ 
			get { return _ac; }
			set { _ac = value; }
		}
		/// <summary>
		/// Feature key
		/// </summary>
		public string FeatureKey 
		{ 
			get { return _feature; }
			set { _feature = value; }
		}
		/// <summary>
		/// A specific position in the amino acid structure (not supported by Converters)
		/// </summary>
		public string Position_AA 
		{ 
			get { return _pos_aa; }
			set { _pos_aa = value; }
		}
		/// <summary>
		/// Correction formula (not needed for now)
		/// </summary>
		public string CorrectionFormula 
		{ 
			get { return _cf; }
			set { _cf = value; }
		}
		/// <summary>
		/// Mass difference between the structure and the original element
		/// </summary>
		public string MassDifference 
		{ 
			// This is kept as the raw text from the "MA" line; it is not parsed as a number.
			get { return _mass; }
			set { _mass = value; }
		}
		/// <summary>
		/// Cell location (not needed for now)
		/// </summary>
		public string CellLocation 
		{ 
			get { return _loc; }
			set { _loc = value; }
		}
			
		#endregion


	}
}
