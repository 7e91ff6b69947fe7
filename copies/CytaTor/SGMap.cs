/*
 * Declares the disposable contract for a substructure mapping engine. It covers search options
 * toggled by enum, a target molecule or reaction, and a list of queries addressed by index. It
 * also covers match tests, an iterator that yields per-mapping atom and bond int arrays, and
 * alignment of a molecule to a query. PPSGMap implements it by forwarding each call to one native
 * engine object.
 */
using System;

namespace CytaTor
{
    public abstract class SGMap : IDisposable
    {
        /// <summary>
        /// PPSGMap casts each member to int and sends that number to the native engine, so the
        /// explicit values are part of the native interface. Changing a number changes which option
        /// the engine sets, and a new member needs the value the engine expects.
        /// </summary>
        public enum SearchOption
        {
            UnchargedAtomsCanMapChargedAtoms = 2,
            NonChiralQueriesAreEnantiomers = 3,
            ChiralQueriesOnlyMapChiralTargets = 4,
            InterpretRAtomsLiterally = 5,
            InterpretZAtomsLiterally = 6,
            HFillIfRAtomsFound = 7,
            StereoAtomsCanMapNonstereoAtoms = 8,
            CheckBondsToRAtoms = 9,
            UseLocalizedAromaticBonds = 10,
            InterpretStarAtomsLiterally = 11,
            StarAtomsCanMapHydrogens = 12,
            ExactMatch = 13,
            MatchCisTransDoubleBonds = 14,
            IgnoreReactionMappings = 15,
            IgnoreIsotopes = 16,
            MarkedIsotopesOnlyMapMarkedIsotopes = 17,
            UnmarkedIsotopesOnlyMapUnmarkedIsotopes = 18,
            MatchSGroups = 19,
            IgnoreStereoIn3DQueries = 20,
            IgnoreChargesInPiSystems = 21,
            RingHomologyQueriesOnlyMapTerminalRings = 22,
            IgnoreHigherOrderStereo = 23,
            InterpretXAtomsLiterally = 24,
            MatchTautomers = 25,
            InterpretQueryAtomsLiterally = 26,
            IgnoreStereo = 27
        }

        public abstract void Dispose();
        public abstract void SetSearchOption(SearchOption option, bool value);
        public abstract bool GetSearchOption(SearchOption option);
        public abstract void SetPrePerceivedTargetFlag(bool flag);
        public abstract void SetTarget(Molecule mol);
        public abstract void SetTargetReaction(Reaction rxn);
        public abstract void AddQuery(Molecule mol);
        public abstract void AddQueryReaction(Reaction rxn);
        public abstract int GetNumQueries();
        public abstract void ClearQueries();
        public abstract int CanMap();
        public abstract bool CanMapQuery(int queryIndex);
        public abstract void RewindMappingIterator();
        public abstract Molecule GetQuery(int queryIndex);
        public abstract bool GetNextMapping(out int queryIndex, out int[] mappedAtoms, out int[] mappedBonds);
        public abstract bool AlignMoleculeToQuery(Molecule mol);

    }
}
