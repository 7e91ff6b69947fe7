/*
 * Drives a native 2D-coordinate layout engine for molecules and reactions through an integer
 * handle created in the constructor. The setter methods pass layout options to the same native
 * object that Calculate2DCoords later uses, so options set on an instance apply to its later
 * calculations only as far as that object keeps them. Failures are reported through a PPException
 * wrapper whose handle is passed to each call that can fail; a zero result makes that wrapper
 * throw. Molecule and Reaction arguments are downcast to their PP types to reach native handles.
 * Dispose frees the native object and disposes the exception wrapper.
 */
using System.Runtime.InteropServices;
using System;

namespace CytaTor
{
    internal class PPCalc2DCoords : Calc2DCoords
    {
        /// <summary>
        /// Native identifier of the layout engine; positive while live, -1 after Dispose.
        /// </summary>
        private int m_handle;
        /// <summary>
        /// Error slot shared by all failing calls on this instance; its handle goes to each native
        /// call that signals failure with a zero result, and Throw is invoked on it after such a
        /// result.
        /// </summary>
        private PPException m_ppException;

        /// <summary>
        /// Creates the native engine and the exception wrapper together; Dispose releases both.
        /// </summary>
        public PPCalc2DCoords()
        {
            m_handle = PPCalc2DCoords_create();
            m_ppException = new PPException();
        }

        /// <summary>
        /// Calls Dispose when the object is finalized, so the native engine is released even if the
        /// caller never disposes it.
        /// </summary>
        ~PPCalc2DCoords()
        {
            Dispose();
        }

        /// <summary>
        /// The positive-handle guard plus the reset to -1 keep a second Dispose from destroying the
        /// native object again, while the exception wrapper's Dispose is called on every run.
        /// </summary>
        public override void Dispose()
        {
            if (m_handle > 0)
                PPCalc2DCoords_destroy(m_handle);
            m_handle = -1;
            m_ppException.Dispose();
        }

        /// <summary>
        /// A Molecule that is not a PPMolecule fails the cast, and a null one fails at GetHandle;
        /// both errors, like any exception from the native call, are rewrapped as SEHException. The
        /// only normal return is true, so callers see failure as an exception, not as false.
        /// </summary>
        public override bool Calculate2DCoords(Molecule mol)
        {
            int result;
            try
            {
                PPMolecule ppmol = (PPMolecule)mol;
                result = PPCalc2DCoords_Calc2DCoords_JNA(m_handle, ppmol.GetHandle(), m_ppException.GetHandle());
            }
            catch (Exception ex)
            {
                // The new exception keeps only the original message text, not the original
                // exception object or its stack trace.
                throw new SEHException("Failed to get 2D coords: " + ex.Message);
            }

            // This check sits outside the try, so the exception raised by Throw reaches the caller
            // as it is instead of being rewrapped.
            if (result == 0) m_ppException.Throw();
            return true;
        }

        /// <summary>
        /// Reaction counterpart of the molecule overload, with the same cast, rewrapping and
        /// zero-result handling.
        /// </summary>
        public override bool Calculate2DCoords(Reaction rxn)
        {
            int result;
            try
            {
                PPReaction ppRxn = (PPReaction)rxn;
                result = PPCalc2DCoords_Calc2DCoordsForReaction_JNA(m_handle, ppRxn.GetHandle(), m_ppException.GetHandle());
            }
            catch (Exception ex)
            {
                throw new SEHException("Failed to get 2D coords: " + ex.Message);
            }

            if (result == 0) m_ppException.Throw();
            return true;
        }

        /// <summary>
        /// Path strings here and in the other string setters are marshalled as LPStr, so they are
        /// converted to the ANSI code page before the native side sees them.
        /// </summary>
        public override void SetScitegicTemplateDirectory(string sciTemplatePath)
        {
            PPCalc2DCoords_SetScitegicTemplateDirectory(m_handle, sciTemplatePath);
        }

        public override void SetUserTemplatesDirectory(string userTemplatesPath)
        {
            PPCalc2DCoords_SetUserTemplatesDirectory(m_handle, userTemplatesPath);
        }

        public override void SetUseTemplates(bool useTemplates)
        {
            PPCalc2DCoords_SetUseTemplates(m_handle, useTemplates);
        }

        public override void SetShowTemplateSmiles(bool showTemplateSmiles)
        {
            PPCalc2DCoords_SetShowTemplateSmiles(m_handle, showTemplateSmiles);
        }

        public override void SetResolveBumps(bool resolveBumps)
        {
            PPCalc2DCoords_SetResolveBumps(m_handle, resolveBumps);
        }

        public override void SetResolveBumpsOnly(bool resolveBumpsOnly)
        {
            PPCalc2DCoords_SetResolveBumpsOnly(m_handle, resolveBumpsOnly);
        }

        public override void SetShowBumpInfo(bool showBumpInfo)
        {
            PPCalc2DCoords_SetShowBumpInfo(m_handle, showBumpInfo);
        }

        /// <summary>
        /// The distance is forwarded unchanged; no range check happens on the managed side, and the
        /// same holds for the bond-length setters below.
        /// </summary>
        public override void SetBumpDistance(double bumpDistance)
        {
            PPCalc2DCoords_SetBumpDistance(m_handle, bumpDistance);
        }

        /// <summary>
        /// The option enum is sent as its integer code together with its on or off value.
        /// </summary>
        public override void SetResolveBumpsOption(ResolveBumpsOption bumpOption, bool optionVal)
        {
            PPCalc2DCoords_SetResolveBumpsOption(m_handle, (int)bumpOption, optionVal);
        }

        public override void SetUseSageCoords(bool useSageCoords)
        {
            PPCalc2DCoords_SetUseSageCoords(m_handle, useSageCoords);
        }

        public override void SetSageTemplatesKeepOrientation(bool keepOrient)
        {
            PPCalc2DCoords_SetSageTemplatesKeepOrientation(m_handle, keepOrient);
        }

        public override void SetSageTemplatesUniqueMapsOnly(bool uniqueOnly)
        {
            PPCalc2DCoords_SetSageTemplatesUniqueMapsOnly(m_handle, uniqueOnly);
        }

        /// <summary>
        /// Unlike Calculate2DCoords, a failed cast or an exception from the native call here is not
        /// rewrapped and propagates directly; a zero return raises through m_ppException.
        /// </summary>
        public override void AddSageTemplateQuery(Molecule mol)
        {
            PPMolecule ppmol = (PPMolecule)mol;
            int returnValue = PPCalc2DCoords_AddSageTemplateQueryMol_JNA(m_handle, ppmol.GetHandle(), m_ppException.GetHandle());
            if (returnValue == 0) m_ppException.Throw();
        }

        public override void ClearSageTemplateQueries()
        {
            PPCalc2DCoords_ClearSageTemplateQueries(m_handle);
        }

        public override void SetNonCircularBigRings(bool nonCircularRings)
        {
            PPCalc2DCoords_SetNonCircularBigRings(m_handle, nonCircularRings);
        }

        public override void SetTerminalBondLength(double length)
        {
            PPCalc2DCoords_SetTerminalBondLength(m_handle, length);
        }

        public override void SetTerminalBondLengthToHydrogen(double length)
        {
            PPCalc2DCoords_SetTerminalBondLengthToHydrogen(m_handle, length);
        }

        public override void SetUseCheshireCoords(bool useCheshireCoords)
        {
            PPCalc2DCoords_SetUseCheshireCoords(m_handle, useCheshireCoords);
        }

        public override void SetCheshireBondLength(double bondLength)
        {
            PPCalc2DCoords_SetCheshireBondLength(m_handle, bondLength);
        }

        public override void SetCheshireUseTemplates(bool useTemplates)
        {
            PPCalc2DCoords_SetCheshireUseTemplates(m_handle, useTemplates);
        }

        public override void SetCheshireTemplatePath(string templatePath)
        {
            PPCalc2DCoords_SetCheshireTemplatePath(m_handle, templatePath);
        }

        public override void SetCheshireOrient(bool orient)
        {
            PPCalc2DCoords_SetCheshireOrient(m_handle, orient);
        }

        public override void SetCheshireScaleToUnselected(bool prescale)
        {
            PPCalc2DCoords_SetCheshireScaleToUnselected(m_handle, prescale);
        }

        public override void SetCheshireRestoreFragments(bool restoreFragments)
        {
            PPCalc2DCoords_SetCheshireRestoreFragments(m_handle, restoreFragments);
        }

        /// <summary>
        /// Pins the managed array so the native side can read it through a raw pointer. The pin is
        /// released in finally even if the call throws, so the pointer is valid only for the
        /// duration of the call.
        /// </summary>
        public override void SetCheshireSubmol(int[] atoms)
        {
            GCHandle gch = GCHandle.Alloc(atoms, GCHandleType.Pinned);
            IntPtr pinned_array = gch.AddrOfPinnedObject();
            try
            {
                // The count comes from atoms.Length; for example, {3, 7, 9} sends a pointer to
                // those three ints with numAtoms 3, and an empty array sends a count of 0.
                PPCalc2DCoords_SetCheshireSubmol(m_handle, pinned_array, atoms.Length);
            }
            finally
            {
                gch.Free();
            }
        }

        /// <summary>
        /// The native status code is returned as a raw int without conversion.
        /// </summary>
        public override int GetCheshireStatus()
        {
            return PPCalc2DCoords_GetCheshireStatus(m_handle);
        }

        #region P/Invoke
        /// <summary>
        /// Each entry point takes the engine handle first; the three ending in _JNA also take the
        /// exception handle and return 0 on failure, which the callers above check.
        /// </summary>
        [DllImport("ppchemapi.dll")]
        private static extern int PPCalc2DCoords_create();

        [DllImport("ppchemapi.dll")]
        private static extern int PPCalc2DCoords_destroy(int handle);

        [DllImport("ppchemapi.dll")]
        private static extern int PPCalc2DCoords_Calc2DCoords_JNA(int handle, int molHandle, int exceptionHandle);

        [DllImport("ppchemapi.dll")]
        private static extern int PPCalc2DCoords_Calc2DCoordsForReaction_JNA(int handle, int rxnHandle, int exceptionHandle);

        [DllImport("ppchemapi.dll")]
        private static extern void PPCalc2DCoords_SetScitegicTemplateDirectory(int handle, [In, MarshalAs(UnmanagedType.LPStr)] string sciTemplatePath);

        [DllImport("ppchemapi.dll")]
        private static extern void PPCalc2DCoords_SetUserTemplatesDirectory(int handle, [In, MarshalAs(UnmanagedType.LPStr)] string userTemplatesPath);

        /// <summary>
        /// C# bool parameters without MarshalAs, here and below, are marshalled by default as a
        /// 4-byte Win32 BOOL.
        /// </summary>
        [DllImport("ppchemapi.dll")]
        private static extern void PPCalc2DCoords_SetUseTemplates(int handle, bool useTemplates);

        [DllImport("ppchemapi.dll")]
        private static extern void PPCalc2DCoords_SetShowTemplateSmiles(int handle, bool showTemplateSmiles);

        [DllImport("ppchemapi.dll")]
        private static extern void PPCalc2DCoords_SetResolveBumps(int handle, bool resolveBumps);

        [DllImport("ppchemapi.dll")]
        private static extern void PPCalc2DCoords_SetResolveBumpsOnly(int handle, bool resolveBumpsOnly);

        [DllImport("ppchemapi.dll")]
        private static extern void PPCalc2DCoords_SetShowBumpInfo(int handle, bool showBumpInfo);

        [DllImport("ppchemapi.dll")]
        private static extern void PPCalc2DCoords_SetBumpDistance(int handle, double bumpDistance);

        [DllImport("ppchemapi.dll")]
        private static extern void PPCalc2DCoords_SetResolveBumpsOption(int handle, int bumpOption, bool option);

        [DllImport("ppchemapi.dll")]
        private static extern void PPCalc2DCoords_SetUseSageCoords(int handle, bool useSageCoords);

        [DllImport("ppchemapi.dll")]
        private static extern void PPCalc2DCoords_SetSageTemplatesKeepOrientation(int handle, bool keepOrient);

        [DllImport("ppchemapi.dll")]
        private static extern void PPCalc2DCoords_SetSageTemplatesUniqueMapsOnly(int handle, bool uniqueOnly);

        [DllImport("ppchemapi.dll")]
        private static extern int PPCalc2DCoords_AddSageTemplateQueryMol_JNA(int handle, int molHandle, int exceptionHandle);

        [DllImport("ppchemapi.dll")]
        private static extern void PPCalc2DCoords_ClearSageTemplateQueries(int handle);

        [DllImport("ppchemapi.dll")]
        private static extern void PPCalc2DCoords_SetNonCircularBigRings(int handle, bool nonCircularRings);

        [DllImport("ppchemapi.dll")]
        private static extern void PPCalc2DCoords_SetTerminalBondLength(int handle, double length);

        [DllImport("ppchemapi.dll")]
        private static extern void PPCalc2DCoords_SetTerminalBondLengthToHydrogen(int handle, double length);

        [DllImport("ppchemapi.dll")]
        private static extern void PPCalc2DCoords_SetUseCheshireCoords(int handle, bool useCheshireCoords);

        [DllImport("ppchemapi.dll")]
        private static extern void PPCalc2DCoords_SetCheshireBondLength(int handle, double bondLength);

        [DllImport("ppchemapi.dll")]
        private static extern void PPCalc2DCoords_SetCheshireUseTemplates(int handle, bool useTemplates);

        [DllImport("ppchemapi.dll")]
        private static extern void PPCalc2DCoords_SetCheshireTemplatePath(int handle, [In, MarshalAs(UnmanagedType.LPStr)] string templatePath);

        [DllImport("ppchemapi.dll")]
        private static extern void PPCalc2DCoords_SetCheshireOrient(int handle, bool orient);

        [DllImport("ppchemapi.dll")]
        private static extern void PPCalc2DCoords_SetCheshireScaleToUnselected(int handle, bool prescale);

        [DllImport("ppchemapi.dll")]
        private static extern void PPCalc2DCoords_SetCheshireRestoreFragments(int handle, bool restoreFragments);

        /// <summary>
        /// atoms is the address of the pinned int array, and numAtoms is its element count.
        /// </summary>
        [DllImport("ppchemapi.dll")]
        private static extern void PPCalc2DCoords_SetCheshireSubmol(int handle, IntPtr atoms, int numAtoms);

        [DllImport("ppchemapi.dll")]
        private static extern int PPCalc2DCoords_GetCheshireStatus(int handle);
        #endregion
    }
}
