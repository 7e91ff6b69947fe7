/*
 * Wraps one native key-calculation object from ppchemapi.dll, reached through the integer handle
 * the constructor obtains, and exposes it through the CalcPPCartKeys base type. A molecule or
 * reaction and the search options go to the native object through setters, and the getters read
 * flags, term strings, hash lists and key lists back from the same handle. Every checked native
 * call also receives the handle of one shared PPException, and a zero return value leads to Throw
 * on that object. Native strings and int arrays come back as a pointer plus a length and are
 * turned into managed values by NativeUtils.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;

namespace CytaTor
{
    class PPCalcPPCartKeys : CalcPPCartKeys
    {

        #region Dll Entry point

        /// <summary>
        /// Returns the integer handle that every other entry point here takes as its first
        /// argument.
        /// </summary>
        [DllImport ("ppchemapi.dll", EntryPoint="PPCalcPPCartKeys_create")]
		private static extern int PPCalcPPCartKeys_create();

        [DllImport("ppchemapi.dll", EntryPoint = "PPCalcPPCartKeys_destroy")]
        private static extern int PPCalcPPCartKeys_destroy(int handle);

        [DllImport("ppchemapi.dll", EntryPoint = "PPCalcPPCartKeys_SetMolecule_JNA")]
        private static extern int PPCalcPPCartKeys_SetMolecule_JNA(int handle, int molHandle, int exceptionHandle);

        [DllImport("ppchemapi.dll", EntryPoint = "PPCalcPPCartKeys_SetReaction_JNA")]
        private static extern int PPCalcPPCartKeys_SetReaction_JNA(int handle, int rxnHandle, int exceptionHandle);

        [DllImport("ppchemapi.dll", EntryPoint = "PPCalcPPCartKeys_SetSearchOption")]
        private static extern int PPCalcPPCartKeys_SetSearchOption(int handle, int option, int value);

        [DllImport("ppchemapi.dll", EntryPoint = "PPCalcPPCartKeys_GetQueryPostMatchAll_JNA")]
        private static extern int PPCalcPPCartKeys_GetQueryPostMatchAll_JNA(int handle,
            out int yesNo, int exceptionHandle);

        [DllImport("ppchemapi.dll", EntryPoint = "PPCalcPPCartKeys_GetQueryPostMatchPi_JNA")]
        private static extern int PPCalcPPCartKeys_GetQueryPostMatchPi_JNA(int handle,
            out int yesNo, int exceptionHandle);

        [DllImport("ppchemapi.dll", EntryPoint = "PPCalcPPCartKeys_GetQueryTermsListAll_JNA")]
        private static extern int PPCalcPPCartKeys_GetQueryTermsListAll_JNA(int handle,
            out IntPtr termsListStr, out int termsListStrLen, int exceptionHandle);

        [DllImport("ppchemapi.dll", EntryPoint = "PPCalcPPCartKeys_GetQueryTermsListFull_JNA")]
        private static extern int PPCalcPPCartKeys_GetQueryTermsListFull_JNA(int handle,
            out IntPtr termsListStr, out int termsListStrLen, int exceptionHandle);

        [DllImport("ppchemapi.dll", EntryPoint = "PPCalcPPCartKeys_GetQueryTermsListPi_JNA")]
        private static extern int PPCalcPPCartKeys_GetQueryTermsListPi_JNA(int handle,
            out IntPtr termsListStr, out int termsListStrLen, int exceptionHandle);

        /// <summary>
        /// The bool parameter uses default P/Invoke marshaling, which passes it as a four-byte
        /// Win32 BOOL.
        /// </summary>
        [DllImport("ppchemapi.dll", EntryPoint = "PPCalcPPCartKeys_GetFragmentHash_JNA")]
        private static extern int PPCalcPPCartKeys_GetFragmentHash_JNA(int handle,
            bool primaryFragmentOnly, out int fragHash, int exceptionHandle);

        [DllImport("ppchemapi.dll", EntryPoint = "PPCalcPPCartKeys_GetFragmentHashes_JNA")]
        private static extern int PPCalcPPCartKeys_GetFragmentHashes_JNA(int handle,
            out IntPtr fragmentHashes, out int numFragmentHashes, int exceptionHandle);

        /// <summary>
        /// Unlike the _JNA entry points, this one and SetSearchOption take no exception handle, so
        /// their errors are not raised through m_ppException.
        /// </summary>
        [DllImport("ppchemapi.dll", EntryPoint = "PPCalcPPCartKeys_SetIncludeBondOrderInFragmentHashes")]
        private static extern void PPCalcPPCartKeys_SetIncludeBondOrderInFragmentHashes(int handle,
            bool includeBondOrder);

        [DllImport("ppchemapi.dll", EntryPoint = "PPCalcPPCartKeys_GetTargetFingerprintBitLength_JNA")]
        private static extern int PPCalcPPCartKeys_GetTargetFingerprintBitLength_JNA(int handle,
            out int bitLength, int exceptionHandle);

        [DllImport("ppchemapi.dll", EntryPoint = "PPCalcPPCartKeys_GetTargetFingerprint_JNA")]
        private static extern int PPCalcPPCartKeys_GetTargetFingerprint_JNA(int handle,
            out IntPtr onBits, out int numOnBits, int exceptionHandle);

        [DllImport("ppchemapi.dll", EntryPoint = "PPCalcPPCartKeys_GetNumTargetTerms_JNA")]
        private static extern int PPCalcPPCartKeys_GetNumTargetTerms_JNA(int handle,
            out int numTargetTerms, int exceptionHandle);

        [DllImport("ppchemapi.dll", EntryPoint = "PPCalcPPCartKeys_GetIthTargetTerm_JNA")]
        private static extern int PPCalcPPCartKeys_GetIthTargetTerm_JNA(int handle,
            int index,
            out IntPtr targetTermStr, out int targetTermLength, int exceptionHandle);

        [DllImport("ppchemapi.dll", EntryPoint = "PPCalcPPCartKeys_GetDirectQueryKeys_JNA")]
        private static extern int PPCalcPPCartKeys_GetDirectQueryKeys_JNA(int handle,
            out IntPtr queryKeys, out int numQueryKeys, int exceptionHandle);

        [DllImport("ppchemapi.dll", EntryPoint = "PPCalcPPCartKeys_GetDirectTargetKeys_JNA")]
        private static extern int PPCalcPPCartKeys_GetDirectTargetKeys_JNA(int handle,
            out IntPtr targetKeys, out int numTargetKeys, int exceptionHandle);

        [DllImport("ppchemapi.dll", EntryPoint = "PPCalcPPCartKeys_GetDirectTargetKeys166_JNA")]
        private static extern int PPCalcPPCartKeys_GetDirectTargetKeys166_JNA(int handle,
            out IntPtr targetKeys, out int numTargetKeys, int exceptionHandle);

        [DllImport("ppchemapi.dll", EntryPoint = "PPCalcPPCartKeys_GetDirectFragmentHashes_JNA")]
        private static extern int PPCalcPPCartKeys_GetDirectFragmentHashes_JNA(int handle,
            out IntPtr fragmentHashes, out int numFragmentHashes, int exceptionHandle);

        /// <summary>
        /// The switches string is marshaled as a null-terminated ANSI string, so characters outside
        /// the system code page do not survive the call.
        /// </summary>
        [DllImport("ppchemapi.dll", EntryPoint = "PPCalcPPCartKeys_GetDirectQueryFragmentHashes_JNA")]
        private static extern int PPCalcPPCartKeys_GetDirectQueryFragmentHashes_JNA(int handle,
            [In] [MarshalAs(UnmanagedType.LPStr)] string flexmatchSwitches,
            out IntPtr fragmentHashes, out int numFragmentHashes, int exceptionHandle);

        #endregion

        /// <summary>
        /// Holds the native object handle. Dispose sets it to -1, so a second Dispose skips the
        /// destroy call, which runs only for positive handles.
        /// </summary>
        private int m_handle;
        /// <summary>
        /// Acts as the shared error carrier. Its handle goes into each checked native call, and
        /// Throw is called on it whenever such a call returns 0.
        /// </summary>
        private PPException m_ppException;

        public PPCalcPPCartKeys()
        {
            // Creates the native object first. If creation yields zero or a negative handle,
            // Dispose later skips destroy.
            m_handle = PPCalcPPCartKeys_create();
            m_ppException = new PPException();
        }

        /// <summary>
        /// Calls Dispose from the finalizer so the native object is destroyed even when the caller
        /// never disposes this wrapper.
        /// </summary>
        ~PPCalcPPCartKeys()
        {
            this.Dispose();
        }

        public override void Dispose()
        {
            // Destroy runs only for a positive handle. After the first Dispose the handle is -1,
            // so repeated calls do not destroy it again.
            if (m_handle > 0)
                PPCalcPPCartKeys_destroy(m_handle);
            m_handle = -1;
            m_ppException.Dispose();
        }

        public override void SetMolecule( Molecule mol )
        {
            int retVal;
            try
            {
                // The cast needs the concrete PPMolecule. Any other Molecule subtype raises
                // InvalidCastException, and a null molecule fails on GetHandle; both are rewrapped
                // below as SEHException.
                PPMolecule ppMol = (PPMolecule)mol;
                retVal = PPCalcPPCartKeys_SetMolecule_JNA( m_handle, ppMol.GetHandle(), m_ppException.GetHandle() );
            }
            catch (Exception exception)
            {
                // Only the original exception's message is carried into the SEHException text. Its
                // type and stack are not kept as an inner exception.
                throw new SEHException("Failed to get 2D coords: " + exception.Message);
            }
            
            // Failures the native side reports through its return value are raised here, outside
            // the try, so the catch above does not rewrap them.
            if (retVal == 0)
                m_ppException.Throw();
        }

        public override void SetReaction(Reaction rxn)
        {
            int retVal;
            try
            {
                // Same cast rule as SetMolecule: only a PPReaction handle can be passed to the
                // native side.
                PPReaction ppRxn = (PPReaction)rxn;
                retVal = PPCalcPPCartKeys_SetReaction_JNA(m_handle, ppRxn.GetHandle(), m_ppException.GetHandle());
            }
            catch (Exception exception)
            {
                throw new SEHException("Failed to get 2D coords: " + exception.Message);
            }

            if (retVal == 0)
                m_ppException.Throw();
        }

        public override void SetSearchOption(SGMap.SearchOption option, bool value)
        {
            // Passes the option enum as its integer value and the flag as 1 or 0, so true becomes
            // 1. The native return value is discarded.
            PPCalcPPCartKeys_SetSearchOption(m_handle, (int)option, value ? 1 : 0);
        }

        public override Boolean GetQueryPostMatchAll()
        {
            int yesNo;
            int retVal = PPCalcPPCartKeys_GetQueryPostMatchAll_JNA(m_handle, out yesNo, m_ppException.GetHandle());
            if (retVal == 0)
                m_ppException.Throw();
            // Any nonzero flag counts as true: a native value of 1 or 2 returns true, and only 0
            // returns false.
            if (yesNo == 0)
                return false;
            else
                return true;
        }

        public override Boolean GetQueryPostMatchPi()
        {
            int yesNo;
            int retVal = PPCalcPPCartKeys_GetQueryPostMatchPi_JNA(m_handle, out yesNo, m_ppException.GetHandle());
            if (retVal == 0)
                m_ppException.Throw();
            if (yesNo == 0)
                return false;
            else
                return true;
        }

        public override String GetQueryTermsListAll()
        {
            IntPtr termsListStr;
            int termsListStrLen;
            int retVal = PPCalcPPCartKeys_GetQueryTermsListAll_JNA(m_handle, out termsListStr, out termsListStrLen, m_ppException.GetHandle());
            if (retVal == 0)
                m_ppException.Throw();
            // The native call reports the string as a pointer plus its length, and NativeUtils
            // builds the managed string from those two values.
            return NativeUtils.GetStringFromIntPtr(termsListStr, termsListStrLen);
        }

        public override String GetQueryTermsListFull()
        {
            IntPtr termsListStr;
            int termsListStrLen;
            int retVal = PPCalcPPCartKeys_GetQueryTermsListFull_JNA(m_handle, out termsListStr, out termsListStrLen, m_ppException.GetHandle());
            if (retVal == 0)
                m_ppException.Throw();
            return NativeUtils.GetStringFromIntPtr(termsListStr, termsListStrLen);
        }

        public override String GetQueryTermsListPi()
        {
            IntPtr termsListStr;
            int termsListStrLen;
            int retVal = PPCalcPPCartKeys_GetQueryTermsListPi_JNA(m_handle, out termsListStr, out termsListStrLen, m_ppException.GetHandle());
            if (retVal == 0)
                m_ppException.Throw();
            return NativeUtils.GetStringFromIntPtr(termsListStr, termsListStrLen);
        }

        public override int GetFragmentHash(bool primaryFragmentOnly)
        {
            int fragHash;
			// The hash in the out parameter is returned only after the zero-return check has
			// passed it to Throw when needed.
			int retVal = PPCalcPPCartKeys_GetFragmentHash_JNA(m_handle, primaryFragmentOnly, out fragHash, m_ppException.GetHandle());
            if (retVal == 0)
                m_ppException.Throw();
            return fragHash;
        }

        public override int[] GetFragmentHashes()
        {
            IntPtr hashArray;
            int hashArrayLen;
            int retVal = PPCalcPPCartKeys_GetFragmentHashes_JNA(m_handle, out hashArray, out hashArrayLen, m_ppException.GetHandle());
            if (retVal == 0)
                m_ppException.Throw();
            // NativeUtils builds the array from the pointer and the entry count that the same
            // native call reported.
            return NativeUtils.GetIntArrayFromIntPtr(hashArray, hashArrayLen);
        }

        public override void SetIncludeBondOrderInFragmentHashes(Boolean includeBondOrder)
        {
            // This setter returns nothing, so no error can be raised from it.
            PPCalcPPCartKeys_SetIncludeBondOrderInFragmentHashes(m_handle, includeBondOrder);
        }

        public override int GetTargetFingerprintBitLength()
        {
            int bitLength;
            // Reports a single length value, separate from GetTargetFingerprint, which returns
            // numOnBits entries.
            int retVal = PPCalcPPCartKeys_GetTargetFingerprintBitLength_JNA(m_handle, out bitLength, m_ppException.GetHandle());
            if(retVal == 0)
                m_ppException.Throw();
            return bitLength;
        }

        public override int[] GetTargetFingerprint()
        {
            IntPtr onBitsPtr;
            int numOnBits;
			int retVal = PPCalcPPCartKeys_GetTargetFingerprint_JNA(m_handle, out onBitsPtr, out numOnBits, m_ppException.GetHandle());
            if (retVal == 0)
                m_ppException.Throw();
            // The on-bit count returned by the native call sets how many entries NativeUtils reads
            // from onBitsPtr.
            return NativeUtils.GetIntArrayFromIntPtr(onBitsPtr, numOnBits);
        }

        public override String[] GetTargetTerms()
        {
            // Fetches terms in two stages: the count first, then one native call per index. With a
            // count of 3 this calls GetIthTargetTerm for 0, 1 and 2, and a count of 0 returns an
            // empty array.
            int numTargetTerms = GetNumTargetTerms();
            String[] targetTerms = new String[numTargetTerms];
            for (int i = 0; i < numTargetTerms; i++)
            {
                // A failing index throws, and the partly filled array is discarded.
                targetTerms[i] = GetIthTargetTerm(i);
            }
            return targetTerms;
        }

        private int GetNumTargetTerms()
        {
            int numTargetTerms;
            int retVal;
            try
            {
				retVal = PPCalcPPCartKeys_GetNumTargetTerms_JNA(m_handle, out numTargetTerms, m_ppException.GetHandle());
            }
            catch (Exception exception)
            {
                // Exceptions thrown by the P/Invoke call itself, such as a missing dll or entry
                // point, are rewrapped as SEHException with the original message.
                throw new SEHException("Failed to get 2D coords: " + exception.Message);
            }
            if (retVal == 0)
                m_ppException.Throw();
            return numTargetTerms;
        }

        private String GetIthTargetTerm(int index)
        {
            IntPtr ithTermStr;
            int ithTermStrLen;
			// The index is not range-checked here. GetTargetTerms only passes values below the
			// count it has just read.
			int retVal = PPCalcPPCartKeys_GetIthTargetTerm_JNA(m_handle, index, out ithTermStr, out ithTermStrLen, m_ppException.GetHandle());
            if (retVal == 0)
                m_ppException.Throw();
            return NativeUtils.GetStringFromIntPtr(ithTermStr, ithTermStrLen);
        }

        public override int[] GetDirectQueryKeys()
        {
            IntPtr queryKeysPtr;
            int queryKeysLen;
			// The direct query keys, target keys, the 166 variant and the fragment hash getters
			// below all use the same pattern: a pointer and a count come out, a zero return
			// throws, and NativeUtils builds the array.
			int retVal = PPCalcPPCartKeys_GetDirectQueryKeys_JNA(m_handle, out queryKeysPtr, out queryKeysLen, m_ppException.GetHandle());
            if (retVal == 0)
                m_ppException.Throw();
            return NativeUtils.GetIntArrayFromIntPtr(queryKeysPtr, queryKeysLen);
        }

        public override int[] GetDirectTargetKeys()
        {
            IntPtr targetKeysPtr;
            int targetKeysLen;
			int retVal = PPCalcPPCartKeys_GetDirectTargetKeys_JNA(m_handle, out targetKeysPtr, out targetKeysLen, m_ppException.GetHandle());
            if (retVal == 0)
                m_ppException.Throw();
            return NativeUtils.GetIntArrayFromIntPtr(targetKeysPtr, targetKeysLen);
        }

        public override int[] GetDirectTargetKeys166()
        {
            IntPtr targetKeysPtr;
            int targetKeysLen;
			int retVal = PPCalcPPCartKeys_GetDirectTargetKeys166_JNA(m_handle, out targetKeysPtr, out targetKeysLen, m_ppException.GetHandle());
            if (retVal == 0)
                m_ppException.Throw();
            return NativeUtils.GetIntArrayFromIntPtr(targetKeysPtr, targetKeysLen);
        }

        public override int[] GetDirectFragmentHashes()
        {
            IntPtr fragHashesPtr;
            int fragHashesLen;
			int retVal = PPCalcPPCartKeys_GetDirectFragmentHashes_JNA(m_handle, out fragHashesPtr, out fragHashesLen, m_ppException.GetHandle());
            if (retVal == 0)
                m_ppException.Throw();
            return NativeUtils.GetIntArrayFromIntPtr(fragHashesPtr, fragHashesLen);
        }

        public override int[] GetDirectQueryFragmentHashes(String flexmatchSwitches)
        {
            IntPtr fragHashesPtr;
            int fragHashesLen;
			// Forwards flexmatchSwitches as given and returns the resulting hashes as an int
			// array.
			int retVal = PPCalcPPCartKeys_GetDirectQueryFragmentHashes_JNA(m_handle, flexmatchSwitches, out fragHashesPtr, out fragHashesLen, m_ppException.GetHandle());
            if (retVal == 0)
                m_ppException.Throw();
            return NativeUtils.GetIntArrayFromIntPtr(fragHashesPtr, fragHashesLen);
        }

    }
}
