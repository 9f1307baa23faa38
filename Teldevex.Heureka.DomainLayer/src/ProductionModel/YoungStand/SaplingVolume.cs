/*
 * Estimates sapling stem volume from species group, height and diameter. It either writes the
 * result onto each sapling of a prediction unit or returns it for one simulation period. Every
 * public path goes through getVolume, which sends trees below a size threshold to the local
 * quadratic formulas and larger ones to the general volume functions for their species. Negative
 * results are clamped to zero and a NaN result throws, so callers get either a non-negative value
 * or an exception.
 */
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.ProductionModel.YoungStand
{
	/// <summary>
	/// Provide volume estimation for saplings
	/// </summary>
	internal class SaplingVolume
	{
		//=================================================================================================
		internal SaplingVolume()
		{
		}

		#region =========    public API    =====================================
		//=================================================================================================
		public void AssignVolume(PredictionUnit pUnit, bool testIfSmallTree = true)
		{
			// Only saplings are visited; other trees in the unit keep their current volume.
			foreach (Tree sapling in pUnit.Trees.SaplingsOnly)
			{
				AssignVolume(sapling);
			}
		}


		public void AssignVolumeTest(PredictionUnit pUnit, bool testIfSmallTree = true)
		{
			foreach (Tree sapling in pUnit.Trees.SaplingsOnly)
			{
				AssignVolume(sapling);
			}
		}

		//=================================================================================================
		public void AssignVolume(Tree sapling)
		{
			// Uses the tree's current height and diameter, whereas GetVolume below reads the
			// per-period arrays.
			sapling.Volume = (float)getVolume(sapling.SpeciesGroup, sapling.Height, sapling.Diameter);
		}

		/// <summary>
		/// Get volume of a sapling at given simulation period
		/// </summary>
		/// <param name="sapling"></param>
		/// <param name="period"></param>
		/// <returns></returns>
		public static float GetVolume(Tree sapling, int period)
		{
			// period must be a valid index into both HeightArray and DiameterArray.
			return (float)getVolume(sapling.SpeciesGroup, sapling.HeightArray[period], sapling.DiameterArray[period]);
		}
		#endregion

		#region =============     Private     ====================================
		//=================================================================================================
		private static double getVolume(SpeciesGroupCode species, float height, float diameter)
		{
			// A negative diameter returns zero before any formula is tried.
			if (diameter < 0) return 0;
			
			// Either condition alone marks a tree as small, e.g. diameter 10 with height 50 still
			// uses the local formula.
			bool smallTree = diameter < 4.5 || height < 60; // do not use proper tree volume functions for too small trees - to avoid negative volumes
			double volume;
			switch (species)
			{
				case SpeciesGroupCode.Pine:
				case SpeciesGroupCode.Larch:
					// Larch shares the pine formulas for both small and large trees.
					volume = smallTree ? GetPineVolume(height, diameter) : TreeVolumeNaslund.GetPineVolume(height, diameter);
					break;
				case SpeciesGroupCode.Contorta:
					// Small contorta trees fall back to the local pine formula.
					volume = smallTree ? GetPineVolume(height, diameter) : TreeVolumeOther.GetContortaVolume(height, diameter);
					break;
				case SpeciesGroupCode.Spruce:
					volume = smallTree ? GetSpruceVolume(height, diameter) : TreeVolumeNaslund.GetSpruceVolume(height, diameter);
					break;
				case SpeciesGroupCode.Birch:
					volume = smallTree ? GetBirchVolume(height, diameter) : TreeVolumeNaslund.GetBirchVolume(height, diameter);
					break;
				case SpeciesGroupCode.Beech:
					// Beech uses one function for all sizes, with no small-tree branch.
					volume = TreeVolumeOther.GetBeechVolume(height, diameter);
					break;
				default:
					// Every other species group goes to the aspen function, also for all sizes.
					volume = TreeVolumeNaslund.GetAspenVolume(height, diameter);
					break;
			}

			// NaN fails this comparison, so it is not clamped and reaches the throw below.
			if (volume < 0) volume = 0;
			if (double.IsNaN(volume)) throw new HeurekaModelErrorException("Invalid sapling volume, must be >= 0");
			return volume;
		}

		///=================================================================================================
		public static double GetPineVolume(float height, float diameter)
		{
			// Height is scaled by 0.1 before use, and the form is c0 + c1·d² + c2·d²·h + c3·d·h².
			// Example: diameter 4 and height 50 give h = 5 and 0.22 + 1.7456 + 1.7224 + 0.699 ≈
			// 4.387.
			height *= 0.1f;
			double d2 = diameter * diameter;
			double h2 = height * height;
			return _pineCoeff[0] + _pineCoeff[1] * d2 + _pineCoeff[2] * d2 * height + _pineCoeff[3] * diameter * h2;
		}

		///=================================================================================================
		public static double GetSpruceVolume(float height, float diameter)
		{
			// Same form and height scaling as the pine formula, with spruce coefficients.
			height *= 0.1f;
			double d2 = diameter * diameter;
			double h2 = height * height;
			return _spruceCoeff[0] + _spruceCoeff[1] * d2 + _spruceCoeff[2] * d2 * height + _spruceCoeff[3] * diameter * h2;
		}
		///=================================================================================================
		public static double GetBirchVolume(float height, float diameter)
		{
			// Same form and height scaling as the pine formula, with birch coefficients.
			height *= 0.1f;
			double d2 = diameter * diameter;
			double h2 = height * height;
			return _birchCoeff[0] + _birchCoeff[1] * d2 + _birchCoeff[2] * d2 * height + _birchCoeff[3] * diameter * h2;
		}

		#endregion

		#region =======    Arrays    ==========================================
		/// <summary>
		/// Coefficient order is constant, d², d²·h, d·h², matching the index use in the formulas
		/// above.
		/// </summary>
		private static readonly double[] _pineCoeff = new double[] { 0.22, 0.10910, 0.021530, 0.00699 };
		private static readonly double[] _spruceCoeff = new double[] { 0.22, 0.11130, 0.015990, 0.009406 };
		private static readonly double[] _birchCoeff = new double[] { 0.11, 0.12710, 0.012570, 0.006812 };
		#endregion
	}
}
