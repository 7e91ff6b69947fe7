// SGMap.cs
// SGMap classes

using System;

namespace CytaTor
{
    /// <summary>
    /// Abstract base for a mapping search. A subclass holds bool search options, a target set as a
    /// molecule or a reaction, and queries that are added, counted, fetched by index and cleared;
    /// it then reports which queries map and yields the mappings one at a time.
    /// </summary>
    public abstract class SGMap : IDisposable
    {
        #region Enumerations

        /// <summary>
        /// Numbering starts at 2 and every value is fixed explicitly, so the default value 0
        /// matches no named member. Keep the numbers unchanged wherever they are stored or passed
        /// as integers.
        /// </summary>
        public enum  SearchOption
        {
            UnchargedAtomsCanMapChargedAtoms= 2, 
            NonChiralQueriesAreEnantiomers= 3, 
            ChiralQueriesOnlyMapChiralTargets= 4, 
            InterpretRAtomsLiterally= 5, 
            InterpretZAtomsLiterally= 6,
            HFillIfRAtomsFound= 7, 
            StereoAtomsCanMapNonstereoAtoms= 8, 
            CheckBondsToRAtoms= 9, 
            UseLocalizedAromaticBonds= 10,
            InterpretStarAtomsLiterally= 11, 
            StarAtomsCanMapHydrogens= 12, 
            ExactMatch= 13,
            MatchCisTransDoubleBonds= 14, 
            IgnoreReactionMappings= 15, 
            IgnoreIsotopes= 16, 
            MarkedIsotopesOnlyMapMarkedIsotopes= 17,
            UnmarkedIsotopesOnlyMapUnmarkedIsotopes= 18, 
            MatchSGroups= 19, 
            IgnoreStereoIn3DQueries= 20,
            IgnoreChargesInPiSystems= 21, 
            RingHomologyQueriesOnlyMapTerminalRings= 22, 
            IgnoreHigherOrderStereo= 23,
            InterpretXAtomsLiterally= 24, 
            MatchTautomers= 25, 
            InterpretQueryAtomsLiterally= 26, 
            IgnoreStereo= 27, 
            IgnoreTerminalPhosphates= 28
        }; 

        #endregion

        #region Constructor Methods

        protected SGMap()
        {
        }

        #endregion

        #region Abstract Methods

        // Dispose Method
        public abstract void Dispose();

        public abstract void SetSearchOption( SearchOption option, bool value );

        public abstract bool GetSearchOption( SearchOption option );

        public abstract void SetPrePerceivedTargetFlag( bool flag );

        public abstract void SetExpandNonstandardTemplates( bool flag );

        public abstract void SetTarget( Molecule mol );

        public abstract void SetTargetReaction( Reaction rxn );

        public abstract void AddQuery( Molecule mol );

        public abstract void AddQueryReaction( Reaction rxn );

        public abstract int GetNumQueries();

        public abstract void ClearQueries();

        /// <summary>
        /// Returns an int for the search as a whole, whereas CanMapQuery answers with a bool for a
        /// single query index.
        /// </summary>
        public abstract int CanMap();

        public abstract bool CanMapQuery( int queryIndex );
            // Mapping iterator not very C# svelte, but let's try it
        public abstract void RewindMappingIterator();
        
        public  abstract Molecule GetQuery( int queryIndex );

        /// <summary>
        /// Works together with RewindMappingIterator: each call yields one mapping through out
        /// parameters, namely the matched query's index and int arrays of mapped atoms and bonds,
        /// and the bool result says whether a mapping was produced.
        /// </summary>
        public abstract bool GetNextMapping( out int queryIndex, out int[] mappedAtoms, out int[] mappedBonds );

        public abstract bool AlignMoleculeToQuery( Molecule mol );

        #endregion
    }
}
