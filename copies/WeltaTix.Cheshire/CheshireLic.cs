using System;
using System.Text;

namespace WeltaTix.Cheshire
{
    /// <summary>
    /// CheshireLic - implementation of ICheshNativeC that routes each call
    /// to the corresponding ICCat* function of the base class
    /// </summary>
    public class CheshireLic : ICheshNativeC
    {
        /// <summary>
        /// The constructor does no setup; the base class's parameterless constructor runs
        /// implicitly, and the class needs no initialisation of its own.
        /// </summary>
        public CheshireLic()
        {
        }

        #region Overriden from ICheshNativeC

        /// <summary>
        /// maxOut is forwarded as given and is not checked against the StringBuilder's capacity, so
        /// the caller must keep the two consistent.
        /// </summary>
        override public void CCatGetVersion(int maxOut, StringBuilder result) { ICCatGetVersion(maxOut, result); }
        override public int  CCatIsLicensed() { return ICCatIsLicensed(); }

        override public int  CCatCreateEnvironment() { return ICCatCreateEnvironment(); }
        /// <summary>
        /// nDefs is passed separately from the arrays and is never compared with codes.Length or
        /// defs.Length here; a mismatch reaches the base method as is.
        /// </summary>
        override public int  CCatCreateEnvironmentWithDefinitions(int nDefs, String[] codes, String[] defs) { return ICCatCreateEnvironmentWithDefinitions(nDefs, codes, defs); }
        /// <summary>
        /// Like every override taking cCatId, this forwards the integer unchanged; an unknown or
        /// already deleted id is handled, or not, only by the base method.
        /// </summary>
        override public int  CCatResetEnvironment(int cCatId) { return ICCatResetEnvironment(cCatId); }
        override public int  CCatDeleteEnvironment(int cCatId) { return ICCatDeleteEnvironment(cCatId); }
        override public int  CCatInterrupt(int cCatId) { return ICCatInterrupt(cCatId); }
        override public int  CCatRunScript(int cCatId, String script, int maxOut, StringBuilder result) { return ICCatRunScript(cCatId, script, maxOut, result); }
        override public int  CCatRepeatLastScript(int cCatId, int maxOut, StringBuilder result) { return ICCatRepeatLastScript(cCatId, maxOut, result); }
        override public int  CCatIsEntryPoint(int cCatId, String funcName) { return ICCatIsEntryPoint(cCatId, funcName); }
        override public int  CCatRunEntryPoint(int cCatId, String funcName, int maxOut, StringBuilder result) { return ICCatRunEntryPoint(cCatId, funcName, maxOut, result); }
        /// <summary>
        /// The length and string calls are separate forwards, and no buffer is sized between them,
        /// so a caller must size result from the length call itself.
        /// </summary>
        override public int  CCatGetLeftoverResultStringLength(int cCatId) { return ICCatGetLeftoverResultStringLength(cCatId); }
        override public int  CCatGetLeftoverResultString(int cCatId, int maxOut, StringBuilder result) { return ICCatGetLeftoverResultString(cCatId, maxOut, result); }
        /// <summary>
        /// The pointer is forwarded without any record of where it came from; this class does not
        /// track which buffers it has handed out.
        /// </summary>
        override public int  CCatFreeBuffer(IntPtr buffer) { return ICCatFreeBuffer(buffer); }
        /// <summary>
        /// The callee may write a pointer through buffer, so the caller must pass the address of a
        /// local or pinned IntPtr that stays valid for the call.
        /// </summary>
        override unsafe public
        int CCatGetMessages(int cCatId, IntPtr* buffer) { return ICCatGetMessages(cCatId, buffer); }
        override public int  CCatClearMessages(int cCatId) { return ICCatClearMessages(cCatId); }

        override public int  CCatTypeOfTarget(int cCatId, int maxOut, StringBuilder result) { return ICCatTypeOfTarget(cCatId, maxOut, result); }
        override public int  CCatTypeOf(int cCatId, String varName, int maxOut, StringBuilder result) { return ICCatTypeOf(cCatId, varName, maxOut, result); }
        override public int  CCatLoadTargetMol(int cCatId, String buffer) { return ICCatLoadTargetMol(cCatId, buffer); }
        override public int  CCatLoadTargetRxn(int cCatId, String buffer) { return ICCatLoadTargetRxn(cCatId, buffer); }
        /// <summary>
        /// cCatType is an uninterpreted integer here; no range check is done before forwarding.
        /// </summary>
        override public int  CCatLoadTargetFromChime(int cCatId, int cCatType, String buffer) { return ICCatLoadTargetFromChime(cCatId, cCatType, buffer); }
        override unsafe public
        int CCatUnLoadTargetMol(int cCatId, IntPtr* buffer) { return ICCatUnLoadTargetMol(cCatId, buffer); }
        override unsafe public
        int CCatUnLoadTargetRxn(int cCatId, IntPtr* buffer) { return ICCatUnLoadTargetRxn(cCatId, buffer); }
        override unsafe public
        int CCatUnLoadTargetToChime(int cCatId, int cCatType, IntPtr* buffer) { return ICCatUnLoadTargetToChime(cCatId, cCatType, buffer); }

        /// <summary>
        /// The lowercase string in these overloads is the same type as String elsewhere, so they
        /// match the base signatures like the other overrides.
        /// </summary>
        override public 
        int CCatLoadMol(int cCatId, string varName, string buffer) { return ICCatLoadMol(cCatId, varName, buffer); }
        override public 
        int CCatLoadRxn(int cCatId, string varName, string buffer) { return ICCatLoadRxn(cCatId, varName, buffer); }
        override public 
        int CCatLoadStructureFromChime(int cCatId, int cCatType, string varName, string buffer) { return ICCatLoadStructureFromChime(cCatId, cCatType, varName, buffer); }
        /// <summary>
        /// UnLoadMol, UnLoadRxn and UnLoadStructureToChime return their output through an IntPtr*
        /// that the caller supplies, just as the target unload calls do.
        /// </summary>
        unsafe override public 
        int CCatUnLoadMol(int cCatId, string varName, IntPtr* buffer) { return ICCatUnLoadMol(cCatId, varName, buffer); }
        unsafe override public 
        int CCatUnLoadRxn(int cCatId, string varName, IntPtr* buffer) { return ICCatUnLoadRxn(cCatId, varName, buffer); }
        unsafe override public 
        int CCatUnLoadStructureToChime(int cCatId, int cCatType, string varName, IntPtr* buffer) { return ICCatUnLoadStructureToChime(cCatId, cCatType, varName, buffer); }

        /// <summary>
        /// Each Load and UnLoad method forwards varName as is, with no null or empty check in this
        /// class.
        /// </summary>
        override public int  CCatLoadVarUndefined(int cCatId, String varName) { return ICCatLoadVarUndefined(cCatId, varName); }
        override public int  CCatLoadVarString(int cCatId, String varName, String buffer) { return ICCatLoadVarString(cCatId, varName, buffer); }
        unsafe override public
        int CCatUnLoadVarString(int cCatId, String varName, IntPtr* buffer) { return ICCatUnLoadVarString(cCatId, varName, buffer); }
        override public int  CCatLoadVarInt(int cCatId, String varName, int intVal) { return ICCatLoadVarInt(cCatId, varName, intVal); }
        override unsafe public
        int CCatUnLoadVarInt(int cCatId, String varName, Int32* intVal) { return ICCatUnLoadVarInt(cCatId, varName, intVal); }
        override public int  CCatLoadVarDouble(int cCatId, String varName, double realVal) { return ICCatLoadVarDouble(cCatId, varName, realVal); }
        override unsafe public
        int CCatUnLoadVarDouble(int cCatId, String varName, double* realVal) { return ICCatUnLoadVarDouble(cCatId, varName, realVal); }
        /// <summary>
        /// The boolean crosses the boundary as an int, and no normalisation to 0 or 1 happens here.
        /// </summary>
        override public int  CCatLoadVarBoolean(int cCatId, String varName, int boolVal) { return ICCatLoadVarBoolean(cCatId, varName, boolVal); }
        /// <summary>
        /// The int* must point to writable storage for the whole call, and this wrapper does not
        /// pin anything itself.
        /// </summary>
        override unsafe public
        int CCatUnLoadVarBoolean(int cCatId, String varName, int* boolVal) { return ICCatUnLoadVarBoolean(cCatId, varName, boolVal); }

        /// <summary>
        /// The handle comes back through iterHandle rather than the return value, which the callee
        /// keeps free for its int result.
        /// </summary>
        override unsafe public
        int CCatCreateVarArrayIterator(int cCatId, String varName, int* iterHandle) { return ICCatCreateVarArrayIterator(cCatId, varName, iterHandle); }
        override unsafe public
        int CCatGetVarArrayIterator(int cCatId, String varName, int* iterHandle) { return ICCatGetVarArrayIterator(cCatId, varName, iterHandle); }
        /// <summary>
        /// Each iterator call takes only the handle, with no cCatId, so the handle alone identifies
        /// the iterator to the base method.
        /// </summary>
        override public int  CCatFreeVarArrayIterator(int iterHandle) { return ICCatFreeVarArrayIterator(iterHandle); }
        override public int  CCatNextArrayElement(int iterHandle) { return ICCatNextArrayElement(iterHandle); }
        /// <summary>
        /// Both iKey and sKey are forwarded together; this class does not choose between them.
        /// </summary>
        override public int  CCatAddArrayKey(int iterHandle, int iKey, String sKey) { return ICCatAddArrayKey(iterHandle, iKey, sKey); }
        /// <summary>
        /// Two output pointers are written by one call, so the caller must supply valid storage for
        /// both.
        /// </summary>
        override unsafe public
        int CCatGetArrayElementKey(int iterHandle, int* iKey, IntPtr* sKey) { return ICCatGetArrayElementKey(iterHandle, iKey, sKey); }
        override public int  CCatSetArrayElementMol(int iterHandle, String buffer) { return ICCatSetArrayElementMol(iterHandle, buffer); }
        override public int  CCatSetArrayElementRxn(int iterHandle, String buffer) { return ICCatSetArrayElementRxn(iterHandle, buffer); }
        override public int  CCatSetArrayElementString(int iterHandle, String buffer) { return ICCatSetArrayElementString(iterHandle, buffer); }
        override public int  CCatSetArrayElementInt(int iterHandle, int intVal) { return ICCatSetArrayElementInt(iterHandle, intVal); }
        override public int  CCatSetArrayElementDouble(int iterHandle, double realVal) { return ICCatSetArrayElementDouble(iterHandle, realVal); }
        override public int  CCatSetArrayElementBoolean(int iterHandle, int boolVal) { return ICCatSetArrayElementBoolean(iterHandle, boolVal); }
        /// <summary>
        /// The array is passed as an iterator handle through int*, not by value.
        /// </summary>
        override unsafe public
        int CCatSetArrayElementArray(int iterHandle, int* iterVal) { return ICCatSetArrayElementArray(iterHandle, iterVal); }
        /// <summary>
        /// The element type comes back as text in the caller's StringBuilder under the same maxOut
        /// contract as the other string-returning calls.
        /// </summary>
        override public int  CCatTypeOfArrayElement(int iterHandle, int maxOut, StringBuilder result) { return ICCatTypeOfArrayElement(iterHandle, maxOut, result); }
        override unsafe public
        int CCatGetArrayElementMol(int iterHandle, IntPtr* buffer) { return ICCatGetArrayElementMol(iterHandle, buffer); }
        override unsafe public
        int CCatGetArrayElementRxn(int iterHandle, IntPtr* buffer) { return ICCatGetArrayElementRxn(iterHandle, buffer); }
        override unsafe public
        int CCatGetArrayElementString(int iterHandle, IntPtr* buffer) { return ICCatGetArrayElementString(iterHandle, buffer); }
        override unsafe public
        int CCatGetArrayElementInt(int iterHandle, int* intVal) { return ICCatGetArrayElementInt(iterHandle, intVal); }
        override unsafe public
        int CCatGetArrayElementDouble(int iterHandle, double* realVal) { return ICCatGetArrayElementDouble(iterHandle, realVal); }
        override unsafe public
        int CCatGetArrayElementBoolean(int iterHandle, int* boolVal) { return ICCatGetArrayElementBoolean(iterHandle, boolVal); }
        /// <summary>
        /// Like the other getters, this returns its value through a caller-owned pointer and hands
        /// back the base method's status code unchanged.
        /// </summary>
        override unsafe public
        int CCatGetArrayElementArray(int iterHandle, int* iterVal) { return ICCatGetArrayElementArray(iterHandle, iterVal); }

        #endregion
    }
}
