using System;
using System.Drawing;

namespace CALSARIX.Draw.Chemistry
{
	/// <remarks>An internal class that describes a chemical element in the
	/// periodic table. It is public so that we can use the information in various
	/// scenarios.
	/// </remarks>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public class AtomicElement
	{
		public string	symbol;			// Atomic symbol for this element
		internal int	symbolLen;		// length of symbol string
		internal char	c1;				// The first character (uppercase)
		internal char	c2;				// The second character (uppercase, if any)
		internal char	c3;				// The third character (uppercase, if any)
		internal int	atomicNumber;	// atomic number
		public double	mass;			// mass

		internal int []	valences;		// possible valences
        public const int MAX_VALENCE_STATES = 4;

		public int drow;
		public int dcol;
		public static int nrow;
		public static int ncol;

		internal int isoMin, isoMax;

        public virtual int AtomicNumber
        {
            get { return this.atomicNumber; }
        }
        public string Tooltip;

        public AtomicElement(int an, string s, double m,
            int vv1, int vv2, int vv3, int vv4,
            int ddrow, int ddcol, int isoMinVal, int isoMaxVal,
            Color fore, Color back)
            : this(an, s, m, vv1, vv2, vv3, vv4, ddrow, ddcol, isoMinVal, isoMaxVal)
        {
            // Color.Empty means "not given", so the colour fields keep their Color.Empty defaults
            // unless a real colour is passed.
            if (fore != Color.Empty)
            {
                SymbolColor = fore;
            }
            if (back != Color.Empty)
            {
                BackColor = back;
            }
        }

		/// <summary>
		/// Leaves Tooltip as an empty string, not null.
		/// </summary>
		public AtomicElement(int an, string s, double m,
			int vv1,int vv2,int vv3,int vv4,
			int ddrow,int ddcol, int isoMinVal, int isoMaxVal)
            : this(an, s, m, vv1, vv2, vv3, vv4, ddrow, ddcol, isoMinVal, isoMaxVal, string.Empty)
        {
        }

        public Color SymbolColor = Color.Empty;
        public Color BackColor = Color.Empty;

        public AtomicElement(int an, string s, double m,
            int vv1, int vv2, int vv3, int vv4,
            int ddrow, int ddcol, int isoMinVal, int isoMaxVal,
            string TooltipText)
		{
            this.atomicNumber = an;
			symbol = s;
            Tooltip = TooltipText;
			// A null symbol throws NullReferenceException here.
			symbolLen = symbol.Length;
			if (symbolLen >= 1)
			{
				c1 = Char.ToUpper(symbol[0]);
				if (symbolLen >= 2)
				{
					c2 = Char.ToUpper(symbol[1]);
					// A symbol longer than three characters fills only c1 to c3, and an empty
					// symbol leaves all three as '\0'.
					if (symbolLen == 3)
					{
						c3 = Char.ToUpper(symbol[2]);
					}
				}
			}
			mass=m;

			// Always four slots, matching MAX_VALENCE_STATES, filled in argument order from vv1 to
			// vv4.
			valences = new int [4];
			valences[0]=vv1;
			valences[1]=vv2;
			valences[2]=vv3;
			valences[3]=vv4;
			drow = ddrow;
			dcol = ddcol;
			// nrow and ncol are static, so they hold the largest drow and dcol of every element
			// built in the process and only ever grow; they start at 0, so negative positions
			// never raise them.
			if (drow > nrow)
				nrow = drow;
			if (dcol > ncol)
				ncol = dcol;
			isoMin = isoMinVal;
			isoMax = isoMaxVal;
		}

        public override string ToString()
        {
            return base.ToString() + " symbol " + symbol + " atomicNumber = " + atomicNumber + " mass " + mass;
        }
	}
}
