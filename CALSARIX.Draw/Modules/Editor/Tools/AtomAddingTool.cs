/*
 * Holds the pieces parsed from an atom abbreviation (isotope mass, charge, radical state and
 * element symbol) and provides the parsing steps that fill them. Each Handle* method starts
 * reading at an index, stores what it recognises in a field and returns the index of the first
 * character it did not consume. A caller can therefore chain the steps across one string, and an
 * unchanged return value means nothing matched. The atom-name step asks the editor's periodic
 * table whether a symbol exists, after filtering the result through RemoveInvalidTypes. SetIsotope
 * turns an absolute mass number into an offset stored on an Atom, with special handling for
 * hydrogen and for the D/T display preference.
 */
using System;
using System.Collections;
using System.ComponentModel;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Renderer.Preferences;
using CALSARIX.Draw.Utils;

namespace CALSARIX.Draw.Modules.Editor.Tools
{
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public abstract class AtomAddingTool : EditorTool
	{
        /// <summary>
        /// Parsed values. Each is written only by its matching Handle* method, and nothing in these
        /// methods resets them between parses.
        /// </summary>
        internal int isotope;
        internal int charge;
        internal int radical;
        internal int lonepairs;
        internal int lonepairstyle;
        /// <summary>
        /// Set only when the symbol lookup finds at least one remaining type; a failed lookup
        /// leaves the previous value.
        /// </summary>
        internal string atomNam = string.Empty;
        internal int hydrogenNum = -1;

		public AtomAddingTool(GenericEditorModule editor, Widget w): base(editor, w) {}

		/// <summary>
		/// The base version throws, so any subclass that is applied must override it.
		/// </summary>
		internal virtual void Apply_Click(string abbrevText, bool contractChecked) 
		{ 
			throw new Exception("The method or operation is not implemented.");
		}

		// various parts of abbreviation parsing code
        protected int HandleIsotope(string text, int index)
        {
            int strLocation = index;

            // Collect all leading digits first, then convert the string to an integer.
            var digit = new System.Text.StringBuilder();
            char c = text[strLocation];

            if (!Char.IsDigit(c))
                return strLocation;

            do
            {
                digit.Append(c);

                strLocation++;

                // Stops at the end of the string, so "13" returns 2, equal to text.Length; the
                // next step must check this before indexing.
                if (text.Length <= strLocation) break;

                c = text[strLocation];
            } while (Char.IsDigit(c));

            string result = digit.ToString();
			
            // A digit run too long for Int32 fails to parse. The error is logged and isotope keeps
            // its old value, but the digits are still consumed.
            try
            {
                isotope = Int32.Parse(result);
            }
            catch (Exception e)
            {
                Log.Error(e);
            }

            return strLocation;
        }

		/// <summary>
		/// Reads one to three letters as a candidate symbol and returns the index after them. A
		/// non-letter start returns the index unchanged. If the letters form no known symbol, they
		/// are still consumed and atomNam is not changed.
		/// </summary>
		protected int HandleAtomName(string text, int index)
		{
			int k = index;
			char c = text[k];

			if (Char.IsLetter(c))
			{
				var atomName = new System.Text.StringBuilder();
				atomName.Append(c);
				k++;

				if (text.Length > k)
				{
					c = text[k];
					if (Char.IsLetter(c) && (c != '+') && (c != '-') && (c != ':') && (c != '^') && (c != '.'))
					{
						atomName.Append(c);
						k++;
					}
				}

				if (text.Length > k)
				{
					c = text[k];
					if (Char.IsLetter(c) && (c != '+') && (c != '-') && (c != ':') && (c != '^') && (c != '.'))
					{
						atomName.Append(c);
						k++;
					}
				}

                ArrayList types = this.Editor.EditorModulePtable.InstanceGetAtomTypeVectorFromSymbol(atomName.ToString());
                types = this.RemoveInvalidTypes(types);
                string result = atomName.ToString();
                
				if (types.Count > 0)
                {
                    this.atomNam = result;
                }
                else if (result[result.Length - 1] == 'H' || result[result.Length - 1] == 'h') // See if last charater is input uses something like SiH3CH2CH3
                {
                    // Retries without the trailing H. Example: "SiH3" reads "SiH"; if that has no
                    // types, "Si" is tried, and on success k moves back from 3 to 2 so the H is
                    // left for later parsing.
                    result = result.Substring(0, result.Length - 1);
                    types = this.Editor.EditorModulePtable.InstanceGetAtomTypeVectorFromSymbol(result);
                    types = this.RemoveInvalidTypes(types);
                    if (types.Count > 0)
                    {
                        this.atomNam = result;
                        k--;  // Decrement this so that we stay on that character.
                    }
                }
			}

			return k;
		}

        /// <summary>
        /// Removes, in place, every entry equal to 270 and returns the same list. Walking from the
        /// end keeps indices valid after RemoveAt. Entries must be boxed ints, because
        /// Int32.CompareTo(object) throws for other types.
        /// </summary>
        protected ArrayList RemoveInvalidTypes(ArrayList types)
        {
            // remove any occurrences of reaction atom

            for (int i = types.Count - 1; i >= 0; i--)
                if (270.CompareTo(types[i]) == 0) types.RemoveAt(i);
            return types;
        }

        /// <summary>
        /// Accepts a digit run followed by a sign, or a lone sign. Examples: "2+" gives 2 and
        /// returns 2, "3-" gives -3, "+" gives 1 and "-" gives -1. Digits without a following sign,
        /// including digits that run to the end of text, return the original index and leave charge
        /// unchanged. Any other character also returns the index.
        /// </summary>
        protected int HandleCharge(string text, int index)
        {
            int k = index;
            var digit = new System.Text.StringBuilder();
            char c = text[k];

            if (Char.IsDigit(c))
            {
                while (Char.IsDigit(c))
                {
                    digit.Append(c);

                    k++;

                    if (text.Length <= k) break;

                    c = text[k];
                }

                if ((c == '+') || (c == '-'))
                {
                    string result = digit.ToString();

                    // On overflow the error is logged and charge keeps its old value; the sign is
                    // still consumed and may still negate that value.
                    try
                    {
                        this.charge = Int32.Parse(result);
                    }
                    catch (Exception e)
                    {
                        Log.Error(e);
                    }


                    if (c == '-')
                        this.charge = -this.charge;
                    k++;
                }
                else
                    return index;
            }
            else if ((c == '+') || (c == '-'))
            {
                if (c == '+')
                    this.charge = 1;
                else
                    this.charge = -1;
                k++;
            }

            return k;
        }

		// Handle radicals: recognizes post-fix radicals (e.g., (<atom>):, (<atom>)^^,
		// (<atom>).) and prefix radicals (e.g., (<n=1,2>.<atom>))
        protected int HandleRadical(string text, int index)
        {
            int k = index;
            char c = text[k];

            // The accepted notation depends on the renderer mode. In Isis mode a trailing ':'
            // stores 1, '^^' stores 3 and '.' stores 2; a single '^' without a second one is
            // consumed without setting radical.
            if (this.Editor.Renderer.Mode == ApplicationMode.Isis)
            {
                // (C:) = carbene
                if (c == ':')
                {
                    this.radical = 1;
                    k++;
                }
                    // (C^^) = carbene
                else if (c == '^')
                {
                    k++;
                    if (text.Length > k && text[k] == '^')
                    {
                        this.radical = 3;
                        k++;
                    }
                }
                    // (C.) = radical
                else if (c == '.')
                {
                    this.radical = 2;
                    k++;
                }
            }
            else
            {
                // (2.N) - triplet radical
                if (c == '1' || c == '2')
                {
                    // Other modes take a digit followed by a dot: "1." stores 2 and "2." stores 3.
                    // A digit with no dot after it is stepped back over, so the return equals
                    // index and the digit stays for other parsers.
                    k++;

                    if (text.Length > k && text[k] == '.')
                    {
                        k++;

                        if (c == '1')
                            this.radical = 2;
                        else
                            this.radical = 3;
                    }
                    else
                    {
                        k--;
                    }
                }
            }

            return k;
        }

        /// <summary>
        /// Stores the entered mass as an offset from the reference mass. Example: hydrogen (type 1)
        /// with inputVal 3 and mass 1 gives an offset of 2. With DisplayDandT set, the atom is
        /// renamed "T" and its ISOTOPE property is removed; otherwise Isotope becomes 2.
        /// </summary>
        protected void SetIsotope(Atom atom, int inputVal, int mass)
        {
            int massOffset = inputVal - mass;

            DisplayPreferences dps = Editor.Renderer.Preferences;

            int atomType = atom.Type;

            if (atomType == 1 && (massOffset < 3 && massOffset > 0) && dps.DisplayDandT)
            {
                // Convert to deuterium and tritium

                if (massOffset == 1)
                {
                    atom.Name = "D";
                    atom.RemoveProperty(Atom.ISOTOPE);
                }
                else if (massOffset == 2)
                {
                    atom.Name = "T";
                    atom.RemoveProperty(Atom.ISOTOPE);
                }
            }
            else
            {
                if (atomType == 1 && (massOffset < 3 && massOffset > 0))
                {
                    // set isotope minus mass
                    atom.Isotope = massOffset;
                }
                    // Check if is ??H
                else if (atomType == PTable.UNQ)
                {
                    // check if tritium
                    if (dps.DisplayDandT)
                    {
                        // With D/T display on, offset 2 becomes T, an offset above 2 becomes H
                        // carrying the offset, and 0 becomes plain H; an offset of 1 or below 0
                        // changes nothing.
                        if (massOffset == 2)
                        {
                            atom.Name = "T";
                        }
                        else if (massOffset > 2)
                        {
                            atom.Name = "H";
                            atom.Isotope = massOffset;
                        }
                        else if (massOffset == 0)
                        {
                            atom.Name = "H";
                        }
                    }
                    else
                    {
                        atom.Name = "H";
                        // set isotope minus mass
                        atom.Isotope = massOffset;
                    }
                }
                    // Check if is ?H
                else if (atomType == PTable.UNP)
                {
                    // Check if deuterium
                    if (dps.DisplayDandT)
                    {
                        // With D/T display on, offset 1 becomes D, an offset above 2 becomes H
                        // carrying the offset, and 0 becomes plain H; an offset of 2 or below 0
                        // changes nothing.
                        if (massOffset == 1)
                        {
                            atom.Name = "D";
                        }
                        else if (massOffset > 2)
                        {
                            atom.SetProperty(Atom.NAME, "H");
                            // set isotope minus mass
                            atom.Isotope = massOffset;
                        }
                        else if (massOffset == 0)
                        {
                            atom.Name = "H";
                        }
                    }
                    else
                    {
                        atom.Name = "H";
                        // set isotope minus mass
                        atom.Isotope = massOffset;
                    }
                }
                else if(massOffset==0)
                {
                    // For any other atom type, a zero offset stores the fixed value 200 rather
                    // than 0; non-zero offsets are stored as they are.
                    atom.Isotope = 200; 
                }
                else
                {
                    // Otherwise, set isotope
                    atom.Isotope = massOffset;
                }
			}

		}
		
	}

}
