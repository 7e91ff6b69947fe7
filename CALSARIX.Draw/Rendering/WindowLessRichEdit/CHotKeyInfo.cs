/*
 * Describes a keyboard shortcut as a key code plus Shift and Control flags, with an optional name
 * and post-processing flag. Equality, hashing and ordering use only the key code and the two
 * modifiers, so the name and post-processing flag never affect lookups or sorting.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace CALSARIX.Draw.Rendering.WindowLessRichEdit
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class CHotKeyInfo : System.IComparable
	{
		private Keys m_KeyCode;
		private bool m_bShift;
		private bool m_bControl;
		private string m_name;
		private bool m_bPostProcessing;

		public CHotKeyInfo(Keys keyCode, bool shift, bool control, string name, bool bPostProcessing)
		{
			m_KeyCode	= keyCode;
			m_bShift	= shift;
			m_bControl	= control;
			m_name		= name;
			m_bPostProcessing = bPostProcessing;
		}
		public CHotKeyInfo(Keys keyCode, bool shift, bool control, bool bPostProcessing):
			this(keyCode, shift, control, String.Empty, bPostProcessing)
		{
		}
		public CHotKeyInfo(Keys keyCode, bool shift, bool control, string name):
		this(keyCode, shift, control, name, false)
		{
		}
		/// <summary>
		/// The shorter constructors default the name to an empty string and post-processing to
		/// false.
		/// </summary>
		public CHotKeyInfo(Keys keyCode, bool shift, bool control):
			this(keyCode, shift, control, String.Empty)
		{
		}
		public CHotKeyInfo(Keys keyCode):
			this(keyCode, false, false, String.Empty, false)
		{
		}

		public Keys KeyCode
		{
			get { return m_KeyCode; } 
		}

		public bool Shift
		{
			get { return m_bShift; } 
		}

		public bool Control
		{
			get { return m_bControl; } 
		}

		public string Name
		{
			get { return m_name; } 
			set { m_name = value; }
		}

		public bool PostProcessing
		{
			get { return m_bPostProcessing; } 
		}

		/// <summary>
		/// True only for Control+Space or Control+I, whatever the Shift flag; every other key gives
		/// false.
		/// </summary>
		public bool MustIgnoreNextComingCharacter
		{
			get 
			{
				bool bResult = false;
				switch(KeyCode)
				{
					case Keys.Space:
						bResult = Control;
						break;
					case Keys.I:
						bResult = Control;
						break;
				}

				return bResult;
			} 
		}

		/// <summary>
		/// Casting to object compares references directly, so these null checks do not re-enter
		/// this operator.
		/// </summary>
		public static bool operator == (CHotKeyInfo lhs, CHotKeyInfo rhs)
		{
			if ((object)lhs == null)
				return ((object)rhs == null);
			if ((object)rhs == null)
				return ((object)lhs == null);

			if (lhs.KeyCode != rhs.KeyCode)
				return false;
			if (lhs.Shift != rhs.Shift)
				return false;
			if (lhs.Control != rhs.Control)
				return false;

			return true;
		}

		public static bool operator != (CHotKeyInfo lhs, CHotKeyInfo rhs)
		{
			return !(lhs == rhs);
		}

		public override bool Equals(object obj)
		{
			bool bResult = false;

			CHotKeyInfo hki;
			if (null != (hki = obj as CHotKeyInfo))
				bResult = this == hki;

			return bResult;
		}
		/// <summary>
		/// Packs Shift and Control into bits above the key code: with Shift on, Control off and key
		/// code 65, ((0*2+1)*2+0)*2048+65 = 4161.
		/// </summary>
		public override int GetHashCode()
		{
			int hashCode = 0;
			hashCode = hashCode * 2 + m_bShift.GetHashCode();
			hashCode = hashCode * 2 + m_bControl.GetHashCode();
			hashCode = hashCode * 2048  + m_KeyCode.GetHashCode();

			return hashCode;
		}
		#region IComparable Members

		/// <summary>
		/// Orders by the packed hash, so for key codes below 2048, keys with no modifier sort
		/// first, then Control, then Shift, then both.
		/// </summary>
		public int CompareTo(object obj)
		{
			CHotKeyInfo hki = obj as CHotKeyInfo;

			return GetHashCode() - hki.GetHashCode();
		}

		#endregion
	}
}
