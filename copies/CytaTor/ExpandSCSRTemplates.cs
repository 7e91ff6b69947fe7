/*
 * Abstract, disposable contract with four boolean options, each exposed as a setter and a matching
 * getter. ExpandTemplateAtoms then works on a Molecule passed in and reports its outcome as a
 * bool.
 */
using System;

namespace CytaTor
{
    public abstract class ExpandSCSRTemplates: IDisposable
    {
        public abstract void Dispose();
        public abstract void SetDeleteAllLeavingGroups(bool deleteAllLeavingGroups);
        public abstract bool GetDeleteAllLeavingGroups();
        public abstract void SetRemoveSuperatoms(bool removeSuperatoms);
        public abstract bool GetRemoveSuperatoms();
        public abstract void SetExpandLocalOnly(bool expandLocalOnly);
        public abstract bool GetExpandLocalOnly();
        public abstract void SetSubstructureMode(bool substructureMode);
        public abstract bool GetSubstructureMode();
        public abstract bool ExpandTemplateAtoms(Molecule mol);
    
    } // end class ExpandSCSRTemplates
}
