/*
 * Applies native standardization actions to a molecule through a handle-based object from
 * ppchemapi.dll. Bool options and per-group charge behavior are configured on the same object
 * before or between actions. PerformAction is the only call that checks a status and uses the
 * PPException, and the option and charge setters return nothing.
 */
using CytaTor;

namespace CytaTor
{
	internal class PPStandardizeMolecule : StandardizeMol
	{
		private int m_handle;
		private PPException m_ppException;

		[System.Runtime.InteropServices.DllImport("ppchemapi.dll")]
		private static extern int PPStandardizeMol_create();

		[System.Runtime.InteropServices.DllImport("ppchemapi.dll")]
		private static extern int PPStandardizeMol_destroy(int handle);

		[System.Runtime.InteropServices.DllImport("ppchemapi.dll")]
		private static extern int PPStandardizeMol_PerformAction_JNA(int handle, int molHandle, int action, out int actionTaken, int exceptionHandle);

		[System.Runtime.InteropServices.DllImport("ppchemapi.dll")]
		private static extern int PPStandardizeMol_GetBoolOption(int handle, [System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStr)] string option);

		[System.Runtime.InteropServices.DllImport("ppchemapi.dll")]
		private static extern void PPStandardizeMol_SetBoolOption(int handle, [System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStr)] string option, bool optionVal);

		[System.Runtime.InteropServices.DllImport("ppchemapi.dll")]
		private static extern void PPStandardizeMol_SetChargeBehaviorForGroup(int handle, int group, int behavior);

		public PPStandardizeMolecule()
		{
			m_handle = PPStandardizeMol_create();
			m_ppException = new PPException();
		}
		
		~PPStandardizeMolecule()
		{
			Dispose();
		}
		
		public override void Dispose()
		{
			if (m_handle > 0) PPStandardizeMol_destroy(m_handle);
			m_handle = -1;
			m_ppException.Dispose();
		}

		public override bool PerformAction(Molecule mol, StandardizeMol.StandardizeAction action)
		{
			int actionTaken;
			PPMolecule ppMol = (PPMolecule) mol;
			// The returned bool is actionTaken, not the status. The status only decides whether
			// m_ppException.Throw() runs first.
			int status = PPStandardizeMol_PerformAction_JNA(m_handle, ppMol.GetHandle(), (int)action, out actionTaken, m_ppException.GetHandle());
			if (status == 0)
				m_ppException.Throw();
			return actionTaken != 0;
		}

		public override void SetBoolOption(StandardizeMol.StandardizeOption option, bool optionVal)
		{
			// Options are identified to the native side by the enum member's name, not its number,
			// so renaming a StandardizeOption member changes the string sent. An undefined enum
			// value would be sent as its digits.
			string optionStr = option.ToString();
			PPStandardizeMol_SetBoolOption(m_handle, optionStr, optionVal);
		}

		public override bool GetBoolOption(StandardizeMol.StandardizeOption option)
		{
			string optionStr = option.ToString();
			int optionVal = PPStandardizeMol_GetBoolOption(m_handle, optionStr);
			return optionVal != 0;
		}

		public override void SetChargeBehaviorForGroup(StandardizeMol.ChargeGroup chargeGroup, StandardizeMol.ChargeBehavior chargeBehavior)
		{
			// Group and behavior go as numeric enum values, so here the numbers, not the names,
			// reach the native side.
			PPStandardizeMol_SetChargeBehaviorForGroup(m_handle, (int)chargeGroup, (int)chargeBehavior);
		}
	}
}
