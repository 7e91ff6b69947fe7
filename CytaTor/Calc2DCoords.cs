// Calc2DCoords.cs
// Calc2DCoords class (base of PPCalc2DCoords, written from its overrides)

using System;

namespace CytaTor
{
    /// <summary>
    /// Abstract 2D coordinate generator for molecules and reactions; the settings made last apply to each later calculation.
    /// </summary>
    public abstract class Calc2DCoords : IDisposable
    {
        // Codes of the native engine, passed across as ints; the repo names none of their members.
        public enum ResolveBumpsOption { }

        public abstract void Dispose();
        /// <summary>
        /// Both overloads report the outcome only as a bool, and the contract offers no other error
        /// detail besides the int from GetCheshireStatus.
        /// </summary>
        public abstract bool Calculate2DCoords(Molecule mol);
        public abstract bool Calculate2DCoords(Reaction rxn);
        public abstract void SetScitegicTemplateDirectory(string sciTemplatePath);
        public abstract void SetUserTemplatesDirectory(string userTemplatesPath);
        public abstract void SetUseTemplates(bool useTemplates);
        public abstract void SetShowTemplateSmiles(bool showTemplateSmiles);
        public abstract void SetResolveBumps(bool resolveBumps);
        public abstract void SetResolveBumpsOnly(bool resolveBumpsOnly);
        public abstract void SetShowBumpInfo(bool showBumpInfo);
        public abstract void SetBumpDistance(double bumpDistance);
        /// <summary>
        /// Unlike the plain flags, bump options are switched one code at a time, so turning on
        /// several takes one call per option.
        /// </summary>
        public abstract void SetResolveBumpsOption(ResolveBumpsOption bumpOption, bool optionVal);
        public abstract void SetUseSageCoords(bool useSageCoords);
        public abstract void SetSageTemplatesKeepOrientation(bool keepOrient);
        public abstract void SetSageTemplatesUniqueMapsOnly(bool uniqueOnly);
        /// <summary>
        /// Template queries are added one molecule per call and can only be removed all together by
        /// ClearSageTemplateQueries.
        /// </summary>
        public abstract void AddSageTemplateQuery(Molecule mol);
        public abstract void ClearSageTemplateQueries();
        public abstract void SetNonCircularBigRings(bool nonCircularRings);
        /// <summary>
        /// Terminal bonds to hydrogen have a separate setter below, which takes its own length as a
        /// double.
        /// </summary>
        public abstract void SetTerminalBondLength(double length);
        public abstract void SetTerminalBondLengthToHydrogen(double length);
        public abstract void SetUseCheshireCoords(bool useCheshireCoords);
        public abstract void SetCheshireBondLength(double bondLength);
        public abstract void SetCheshireUseTemplates(bool useTemplates);
        public abstract void SetCheshireTemplatePath(string templatePath);
        public abstract void SetCheshireOrient(bool orient);
        public abstract void SetCheshireScaleToUnselected(bool prescale);
        public abstract void SetCheshireRestoreFragments(bool restoreFragments);
        /// <summary>
        /// The submolecule is given as a plain int array, and no enum or type in this contract says
        /// how its values are numbered.
        /// </summary>
        public abstract void SetCheshireSubmol(int[] atoms);
        /// <summary>
        /// The status is a bare int with no named codes here, so callers compare raw numbers.
        /// </summary>
        public abstract int GetCheshireStatus();
    }
}
