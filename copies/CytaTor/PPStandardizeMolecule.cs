/*
 * Wraps a native structure-standardization object behind the StandardizeMol contract.
 * PerformAction applies one StandardizeAction to a PPMolecule through its handle and reports
 * whether the native side set actionTaken. Boolean options and per-group charge behavior are set
 * on the native object behind m_handle. Failures of PerformAction are routed through the owned
 * PPException.
 */
using System;
using System.Runtime.InteropServices;

namespace CytaTor
{
    internal class PPStandardizeMolecule : StandardizeMol
    {
        private int m_handle;
        private PPException m_ppException;

        [DllImport("ppchemapi.dll")]
        private static extern int PPStandardizeMol_create();

        [DllImport("ppchemapi.dll")]
        private static extern int PPStandardizeMol_destroy(int handle);

        [DllImport("ppchemapi.dll")]
        private static extern int PPStandardizeMol_PerformAction_JNA(int handle, int molHandle, int action, out int actionTaken, int exceptionHandle);
        
        [DllImport("ppchemapi.dll")]
        private static extern int PPStandardizeMol_GetBoolOption(int handle, [In, MarshalAs(UnmanagedType.LPStr)] string option);

        [DllImport("ppchemapi.dll")]
        private static extern void PPStandardizeMol_SetBoolOption(int handle, [In, MarshalAs(UnmanagedType.LPStr)] string option, bool optionVal);

        [DllImport("ppchemapi.dll")]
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
            if (m_handle > 0)
                PPStandardizeMol_destroy(m_handle);
            m_handle = -1;
            m_ppException.Dispose();
        }

        public override bool PerformAction(Molecule mol, StandardizeAction action)
        {
            int actionTaken;
            PPMolecule ppMol = (PPMolecule)mol;
            // There are three outcomes. A zero retVal routes to Throw; otherwise actionTaken
            // decides the result, so false means the call succeeded with actionTaken left at zero.
            int retVal = PPStandardizeMol_PerformAction_JNA(m_handle, ppMol.GetHandle(), (int)action, out actionTaken, m_ppException.GetHandle());
            if (retVal == 0)
                m_ppException.Throw();
            return actionTaken != 0;
        }

        public override void SetBoolOption(StandardizeOption option, bool optionVal)
        {
            // Options are sent by enum member name, not by number.
            // StandardizeOption.RemoveExplicitValences sends the string "RemoveExplicitValences",
            // so renaming a member changes what native receives, while renumbering it does not.
            String in_option = option.ToString();
            PPStandardizeMol_SetBoolOption(m_handle, in_option, optionVal);
        }

        public override bool GetBoolOption(StandardizeOption option)
        {
            String in_option = option.ToString();
            int ret = PPStandardizeMol_GetBoolOption(m_handle, in_option);
            return ret != 0;
        }

        public override void SetChargeBehaviorForGroup(ChargeGroup chargeGroup, ChargeBehavior chargeBehavior)
        {
            // Unlike options, group and behavior are sent as their integer values. For example,
            // (Acids, UnCharge) sends (0, 1).
            PPStandardizeMol_SetChargeBehaviorForGroup(m_handle, (int)chargeGroup, (int)chargeBehavior);
        }
    }
}
