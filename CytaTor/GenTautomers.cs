/*
 * Declares an abstract, disposable tautomer generator. Options are set through two enums, ints and
 * bools; GenerateTautomers or EstimateNumTautomers then runs on a Molecule. Results are read back
 * as a count, by index with a score, or as one canonical tautomer.
 */
using System;

namespace CytaTor
{

	public abstract class GenTautomers : IDisposable {
		/// <summary>
		/// Never is pinned to 0, so the following members take 1, 2 and 3 in order; casting from an
		/// int relies on this order.
		/// </summary>
		public enum CarbonAsDonorFlag {
			Never = 0,
			BondedToOneOrMoreTautomericAtom,
			BondedToTwoOrMoreTautomericAtoms,
			BondedToAcceptor_1_3
		}

		public enum AmideFlag {
			SkipAllAmides = 0,
			TautomerizeOnlyDiamides,
			TautomerizeAllAmides
		}

		public abstract void Dispose();

		public abstract void SetCarbonAsDonorFlag(GenTautomers.CarbonAsDonorFlag flag);
		public abstract void SetAmideFlag(GenTautomers.AmideFlag flag);
		public abstract void SetMaxTautomers(int maxTautomers);
		public abstract void SetMaxTautomersToTry(int maxTautomersToTry);
		public abstract void SetMakeAllSp2Acceptors(bool makeAllSp2Acceptors);
		public abstract void SetEstimateNumberOfTautomers(bool estimateNumberOfTautomers);
		public abstract void SetPerceiveChargeTautomerization(bool perceiveChargeTautomerization);
		public abstract void SetTautomerizeHydrogenIsotopes(bool tautomerizeHydrogenIsotopes);

		public abstract bool GenerateTautomers(Molecule mol);
		public abstract double EstimateNumTautomers(Molecule mol);

		public abstract int GetNumTautomers();
		public abstract bool IsEngineLoadedWithTautomers();
		public abstract void ClearLoadedTautomers();

		/// <summary>
		/// Both tautomer getters write into a Molecule the caller passes in rather than returning a
		/// new one.
		/// </summary>
		public abstract void GetCanonicalTautomer(Molecule outputCanonicalTautomer);
		public abstract void GetTautomer(int index, Molecule outputTautomer);
		public abstract double GetTautomerScore(int index);
		
	}

}
