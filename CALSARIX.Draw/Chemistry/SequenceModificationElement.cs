using System;
using System.Collections;


namespace CALSARIX.Draw.Chemistry
{
	/// <summary>
	/// Summary description for SequenceModificationElement.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public class SequenceModificationElement : System.ICloneable
	{
		#region class fields
		private string _id	= string.Empty;
		private string _kw	= string.Empty;
		/// <summary>
		/// Stays null until Target is set, so callers that read Count need a target assigned first.
		/// </summary>
		private System.Collections.ArrayList _tg;
		/// <summary>
		/// Defaults to None, which PTMList treats as meaning no terminal has been set yet.
		/// </summary>
		private PositionEnum _pos_pp;
		#endregion

		#region public methods and properties
		public SequenceModificationElement()
		{
		}

		public enum PositionEnum{None, CTerminal, NTerminal, Anywhere, Other};

		/// <summary>
		/// An identifier for the modification 
		/// </summary>
		public string Id { get { return _id; } set { _id = value; } }
		/// <summary>
		/// A list of aa that the modification is relative to
		/// </summary>
		public ArrayList Target {get { return _tg;} set { _tg = value; } }
		/// <summary>
		/// Terminal position - N or C-Terminus or Other (not supported by Converters)
		/// </summary>
		public PositionEnum Position_PP {get { return _pos_pp;} set { _pos_pp = value; } }
		/// <summary>
		/// Keyword (not needed for now)
		/// </summary>
		public string Keyword {get { return _kw;} set { _kw = value; } }

		public override string ToString()
		{
			return Id;
		}

		public object Clone()
		{
			// This is a shallow copy, so the clone shares the same Target list instance with the
			// original.
			return this.MemberwiseClone();
		}
		#endregion
	}

}
