/*
 * Adapts the ICheshNativeC contract to the ICCat members this class inherits. Each override is a
 * one-line pass-through that hands its arguments on in the same order and returns the int result
 * unchanged. The class holds no fields and adds no checks, conversions or error handling, so
 * behaviour on null strings, bad handles or short buffers is decided entirely by the ICCat side.
 * Calls are keyed by an environment id (cCatId), by an array iterator handle (iterHandle), or by
 * neither. Text comes back either through a StringBuilder with a maxOut limit or through an IntPtr
 * written via a pointer argument.
 */
using System;
using System.Text;

namespace WeltaTix.Cheshire
{
    /// <summary>
    /// CheshireLic overrides the ICheshNativeC members so that we can
    /// plug this library into the ICheshNativeC.
    /// Each call is forwarded to the matching ICCat method.
    /// </summary>
    public class CheshireLic: ICheshNativeC
    {
        /// <summary>
        /// The constructor does nothing, and with no fields an instance needs no setup before any
        /// forwarded call.
        /// </summary>
        public CheshireLic()
        {
        }
        /// <summary>
        /// This is the only member that returns void, so no status reaches the caller and the
        /// version text arrives only through result.
        /// </summary>
        public override void CCatGetVersion(int maxOut, StringBuilder result)
        {
            ICCatGetVersion(maxOut, result);
        }
        public override int CCatIsLicensed()
        {
            return ICCatIsLicensed();
        }
        public override int CCatCreateEnvironment()
        {
            return ICCatCreateEnvironment();
        }
        /// <summary>
        /// nDefs is passed separately and is not taken from either array's Length here, so the
        /// caller keeps the three in step, for example nDefs = 2 with two codes and two defs.
        /// </summary>
        public override int CCatCreateEnvironmentWithDefinitions(int nDefs, string[] codes, string[] defs)
        {
            return ICCatCreateEnvironmentWithDefinitions(nDefs, codes, defs);
        }
        public override int CCatResetEnvironment(int cCatId)
        {
            return ICCatResetEnvironment(cCatId);
        }
        public override int CCatDeleteEnvironment(int cCatId)
        {
            return ICCatDeleteEnvironment(cCatId);
        }
        public override int CCatInterrupt(int cCatId)
        {
            return ICCatInterrupt(cCatId);
        }
        /// <summary>
        /// maxOut and result are passed as given: the caller sizes result, and this method never
        /// compares maxOut with result.Capacity.
        /// </summary>
        public override int CCatRunScript(int cCatId, string script, int maxOut, System.Text.StringBuilder result)
        {
            return ICCatRunScript(cCatId, script, maxOut, result);
        }
        public override int CCatRepeatLastScript(int cCatId, int maxOut, System.Text.StringBuilder result)
        {
            return ICCatRepeatLastScript(cCatId, maxOut, result);
        }
        public override int CCatIsEntryPoint(int cCatId, string funcName)
        {
            return ICCatIsEntryPoint(cCatId, funcName);
        }
        public override int CCatRunEntryPoint(int cCatId, string funcName, int maxOut, StringBuilder result)
        {
            return ICCatRunEntryPoint(cCatId, funcName, maxOut, result);
        }
        /// <summary>
        /// The length is returned as is. CCatGetLeftoverResultString takes its own maxOut, which
        /// this class does not derive from this value, so the caller links the two calls.
        /// </summary>
        public override int CCatGetLeftoverResultStringLength(int cCatId)
        {
            return ICCatGetLeftoverResultStringLength(cCatId);
        }
        public override int CCatGetLeftoverResultString(int cCatId, int maxOut, StringBuilder result)
        {
            return ICCatGetLeftoverResultString(cCatId, maxOut, result);
        }
        /// <summary>
        /// This takes the IntPtr by value, the same type that the pointer-based UnLoad and Get
        /// members write through their IntPtr* argument. The caller's own copy is not reset by this
        /// call.
        /// </summary>
        public override int CCatFreeBuffer(IntPtr buffer)
        {
            return ICCatFreeBuffer(buffer);
        }
        /// <summary>
        /// The IntPtr* parameter is what requires unsafe. buffer must point to writable IntPtr
        /// storage, such as a local or a pinned field, that stays fixed for the whole call, because
        /// it is handed on as a raw address.
        /// </summary>
        public override unsafe int CCatGetMessages(int cCatId, IntPtr *buffer)
        {
            return ICCatGetMessages(cCatId, buffer);
        }
        public override int CCatClearMessages(int cCatId)
        {
            return ICCatClearMessages(cCatId);
        }
        public override int CCatTypeOfTarget(int cCatId, int maxOut, StringBuilder result)
        {
            return ICCatTypeOfTarget(cCatId, maxOut, result);
        }
        public override int CCatTypeOf(int cCatId, String varName, int maxOut, StringBuilder result)
        {
            return ICCatTypeOf(cCatId, varName, maxOut, result);
        }
        public override int CCatLoadTargetMol(int cCatId, String buffer)
        {
            return ICCatLoadTargetMol(cCatId, buffer);
        }
        public override int CCatLoadTargetRxn(int cCatId, String buffer)
        {
            return ICCatLoadTargetRxn(cCatId, buffer);
        }
        /// <summary>
        /// cCatType is a plain int passed on unchanged, and no range of valid values is enforced
        /// here.
        /// </summary>
        public override int CCatLoadTargetFromChime(int cCatId, int cCatType, string buffer)
        {
            return ICCatLoadTargetFromChime(cCatId, cCatType, buffer);
        }
        /// <summary>
        /// This has the same out-pointer shape as CCatGetMessages: the structure comes back through
        /// *buffer, while the returned int is whatever ICCatUnLoadTargetMol returns.
        /// </summary>
        public override unsafe int CCatUnLoadTargetMol(int cCatId, IntPtr *buffer)
        {
            return ICCatUnLoadTargetMol(cCatId, buffer);
        }
        public override unsafe int CCatUnLoadTargetRxn(int cCatId, IntPtr *buffer)
        {
            return ICCatUnLoadTargetRxn(cCatId, buffer);
        }
        public override unsafe int CCatUnLoadTargetToChime(int cCatId, int cCatType, IntPtr *buffer)
        {
            return ICCatUnLoadTargetToChime(cCatId, cCatType, buffer);
        }
        public override int CCatLoadMol(int cCatId, String varName, String buffer)
        {
            return ICCatLoadMol(cCatId, varName, buffer);
        }
        public override int CCatLoadRxn(int cCatId, String varName, String buffer)
        {
            return ICCatLoadRxn(cCatId, varName, buffer);
        }
        public override int CCatLoadStructureFromChime(int cCatId, int cCatType, string varName, string buffer)
        {
            return ICCatLoadStructureFromChime(cCatId, cCatType, varName, buffer);
        }
        public override unsafe int CCatUnLoadMol(int cCatId, String varName, IntPtr *buffer)
        {
            return ICCatUnLoadMol(cCatId, varName, buffer);
        }
        public override unsafe int CCatUnLoadRxn(int cCatId, String varName, IntPtr *buffer)
        {
            return ICCatUnLoadRxn(cCatId, varName, buffer);
        }
        public override unsafe int CCatUnLoadStructureToChime(int cCatId, int cCatType, string varName, IntPtr *buffer)
        {
            return ICCatUnLoadStructureToChime(cCatId, cCatType, varName, buffer);
        }
        /// <summary>
        /// Only the variable name is passed, since the undefined case carries no value argument.
        /// </summary>
        public override int CCatLoadVarUndefined(int cCatId, String varName)
        {
            return ICCatLoadVarUndefined(cCatId, varName);
        }
        public override int CCatLoadVarString(int cCatId, String varName, String buffer)
        {
            return ICCatLoadVarString(cCatId, varName, buffer);
        }
        public override unsafe int CCatUnLoadVarString(int cCatId, String varName, IntPtr *buffer)
        {
            return ICCatUnLoadVarString(cCatId, varName, buffer);
        }

        /// <summary>
        /// The int, double and boolean Load/UnLoad pairs differ in direction. Load takes the value
        /// itself, while UnLoad takes a pointer, so an UnLoad caller supplies a fixed int or double
        /// location.
        /// </summary>
        public override int CCatLoadVarInt(int cCatId, String varName, int intVal)
        {
            return ICCatLoadVarInt(cCatId, varName, intVal);
        }

        public override unsafe int CCatUnLoadVarInt(int cCatId, String varName, int *intVal)
        {
            return ICCatUnLoadVarInt(cCatId, varName, intVal);
        }

        public override int CCatLoadVarDouble(int cCatId, String varName, double realVal)
        {
            return ICCatLoadVarDouble(cCatId, varName, realVal);
        }

        public override unsafe int CCatUnLoadVarDouble(int cCatId, String varName, double* realVal)
        {
            return ICCatUnLoadVarDouble(cCatId, varName, realVal);
        }

        /// <summary>
        /// Booleans travel as int in both directions, so the caller chooses the int encoding, and
        /// this class does no mapping from bool.
        /// </summary>
        public override int CCatLoadVarBoolean(int cCatId, String varName, int boolVal)
        {
            return ICCatLoadVarBoolean(cCatId, varName, boolVal);
        }

        public override unsafe int CCatUnLoadVarBoolean(int cCatId, String varName, int *boolVal)
        {
            return ICCatUnLoadVarBoolean(cCatId, varName, boolVal);
        }

        /// <summary>
        /// iterHandle is int* here and in CCatGetVarArrayIterator, but a plain int in every member
        /// from CCatFreeVarArrayIterator on. The caller therefore reads the int out of its own
        /// storage before passing it to those members.
        /// </summary>
        public override unsafe int CCatCreateVarArrayIterator(int cCatId, String varName, int *iterHandle)
        {
            return ICCatCreateVarArrayIterator(cCatId, varName, iterHandle);
        }
        public override unsafe int CCatGetVarArrayIterator(int cCatId, String varName, int *iterHandle)
        {
            return ICCatGetVarArrayIterator(cCatId, varName, iterHandle);
        }
        public override int CCatFreeVarArrayIterator(int iterHandle)
        {
            return ICCatFreeVarArrayIterator(iterHandle);
        }
        public override int CCatNextArrayElement(int iterHandle)
        {
            return ICCatNextArrayElement(iterHandle);
        }
        /// <summary>
        /// Both key forms, int iKey and string sKey, are passed together, and this class does not
        /// choose between them.
        /// </summary>
        public override int CCatAddArrayKey(int iterHandle, int iKey, string sKey)
        {
            return ICCatAddArrayKey(iterHandle, iKey, sKey);
        }
        /// <summary>
        /// This reads back both key forms in one call, iKey into an int and sKey as an IntPtr, so
        /// the caller provides two fixed locations.
        /// </summary>
        public override unsafe int CCatGetArrayElementKey(int iterHandle, int *iKey, IntPtr *sKey)
        {
            return ICCatGetArrayElementKey(iterHandle, iKey, sKey);
        }
        /// <summary>
        /// The Set members keep the value types of the Load members: string for Mol, Rxn and
        /// String, int for Boolean, and double for Double.
        /// </summary>
        public override int CCatSetArrayElementMol(int iterHandle, String buffer)
        {
            return ICCatSetArrayElementMol(iterHandle, buffer);
        }
        public override int CCatSetArrayElementRxn(int iterHandle, String buffer)
        {
            return ICCatSetArrayElementRxn(iterHandle, buffer);
        }
        public override int CCatSetArrayElementString(int iterHandle, String buffer)
        {
            return ICCatSetArrayElementString(iterHandle, buffer);
        }

        public override int CCatSetArrayElementInt(int iterHandle, int intVal)
        {
            return ICCatSetArrayElementInt(iterHandle, intVal);
        }

        public override int CCatSetArrayElementDouble(int iterHandle, double realVal)
        {
            return ICCatSetArrayElementDouble(iterHandle, realVal);
        }

        public override int CCatSetArrayElementBoolean(int iterHandle, int boolVal)
        {
            return ICCatSetArrayElementBoolean(iterHandle, boolVal);
        }

        /// <summary>
        /// Unlike the other Set members, this one takes its value through an int pointer rather
        /// than by value.
        /// </summary>
        public override unsafe int CCatSetArrayElementArray(int iterHandle, int *iterVal)
        {
            return ICCatSetArrayElementArray(iterHandle, iterVal);
        }

        /// <summary>
        /// This uses the same maxOut and StringBuilder pattern as CCatTypeOf, but is keyed by
        /// iterHandle instead of a cCatId and variable name.
        /// </summary>
        public override int CCatTypeOfArrayElement(int iterHandle, int maxOut, StringBuilder result)
        {
            return ICCatTypeOfArrayElement(iterHandle, maxOut, result);
        }
        public override unsafe int CCatGetArrayElementMol(int iterHandle, IntPtr *buffer)
        {
            return ICCatGetArrayElementMol(iterHandle, buffer);
        }
        public override unsafe int CCatGetArrayElementRxn(int iterHandle, IntPtr *buffer)
        {
            return ICCatGetArrayElementRxn(iterHandle, buffer);
        }
        public override unsafe int CCatGetArrayElementString(int iterHandle, IntPtr *buffer)
        {
            return ICCatGetArrayElementString(iterHandle, buffer);
        }

        public override unsafe int CCatGetArrayElementInt(int iterHandle, int *intVal)
        {
            return ICCatGetArrayElementInt(iterHandle, intVal);
        }

        public override unsafe int CCatGetArrayElementDouble(int iterHandle, double *realVal)
        {
            return ICCatGetArrayElementDouble(iterHandle, realVal);
        }

        public override unsafe int CCatGetArrayElementBoolean(int iterHandle, int *boolVal)
        {
            return ICCatGetArrayElementBoolean(iterHandle, boolVal);
        }

        /// <summary>
        /// The value comes back through an int pointer, matching the int* parameter of
        /// CCatSetArrayElementArray in shape.
        /// </summary>
        public override unsafe int CCatGetArrayElementArray(int iterHandle, int *iterVal)
        {
            return ICCatGetArrayElementArray(iterHandle, iterVal);
        }
    }
}
