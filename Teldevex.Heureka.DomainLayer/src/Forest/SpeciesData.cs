/*
 * Computes a per-species summary of a treatment unit's trees for one period, in the state either
 * before or after that period's treatment. The constructor clones six stand totals from the unit's
 * ForestData, then walks every tree of every prediction unit and adds weighted sums per species
 * group into local collections. A second pass over all species keys turns those sums into weighted
 * means, writing 0 wherever the weight is not above double.Epsilon. Clone copies the object
 * member-wise and then gives it its own clone of every collection, and the attributed read-only
 * properties expose the collections.
 */
using System.ComponentModel;
using Teldevex.Heureka.BaseLayer;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using DisplayNameAttribute = System.ComponentModel.DisplayNameAttribute;

namespace Teldevex.Heureka.DomainLayer.Forest
{
	/// <summary>
	///     Data per species
	/// </summary>
	[TreatmentUnitResult (false, "Data per Species", IncludeInInitialState = true)]
	[HelpPage ("Data_per_Species_Results", HelpPageType.Help)]
	public class SpeciesData : System.ICloneable
	{
		/// <summary>
		/// These six collections are clones of ForestData totals; the remaining fields are computed
		/// in the constructor.
		/// </summary>
		private SpeciesCollection _basalArea;
		private SpeciesCollection _basalAreaExclOverstorey;
		private SpeciesCollection _noOfStems;
		private SpeciesCollection _noOfStemsSaplings;
		private SpeciesCollection _volumeInclOverstorey;
		private SpeciesCollection _volumeExclOverstorey;
		private SpeciesCollection _meanAgeExclOverstorey;
		private SpeciesCollection _realMeanAgeExclOverstorey;
		private SpeciesCollection _meanHeightExclOverstorey;
		private SpeciesCollection _meanHeightOverstorey;
		private SpeciesCollection _meanHeightOnlyOverstorey;
		private SpeciesCollection _meanHeightOnlyRetention;
		private SpeciesCollection _meanDiameterExclOverstorey;
		private SpeciesCollection _meanHeightMainSaplings;
		private SpeciesCollection _meanAgeMainSaplings;

		/// <summary>
		/// before selects GetBefore together with the plain per-period tree arrays, otherwise
		/// GetAfter with the residual arrays, so the stand totals and the tree loop describe the
		/// same state of the period.
		/// </summary>
		public SpeciesData (TreatmentUnit tUnit, int period, bool before)
		{
			ForestData f;
			if (before)
				f = tUnit.GetBefore (period);
			else
				f = tUnit.GetAfter (period);

			_basalArea = f.SpeciesBasalArea.Clone ();
			_basalAreaExclOverstorey = f.SpeciesBasalAreaExclOverstorey.Clone ();

			_noOfStems = f.SpeciesNoOfStems.Clone ();
			_noOfStemsSaplings = f.SpeciesNoOfStemsSaplings.Clone ();

			_volumeInclOverstorey = f.SpeciesVolume.Clone ();
			_volumeExclOverstorey = f.SpeciesVolumeExclOverstorey.Clone ();

			_meanAgeExclOverstorey = new SpeciesCollection ();
			_realMeanAgeExclOverstorey = new SpeciesCollection ();
			_meanDiameterExclOverstorey = new SpeciesCollection ();
			_meanHeightExclOverstorey = new SpeciesCollection ();
			_meanHeightOverstorey = new SpeciesCollection ();
			_meanHeightOnlyOverstorey = new SpeciesCollection();
			_meanHeightOnlyRetention = new SpeciesCollection();

			_meanHeightMainSaplings = new SpeciesCollection();
			_meanAgeMainSaplings = new SpeciesCollection();

			// Local accumulators keyed by species group: each sumOf...Times... holds a weight
			// multiplied by a tree value, each sumOfG... holds the matching weight, and the second
			// loop divides one by the other.
			SpeciesCollection sumOfAgeTimesG = new SpeciesCollection ();
			SpeciesCollection sumOfRealAgeTimesG = new SpeciesCollection ();
			SpeciesCollection sumOfDiamTimesG = new SpeciesCollection ();
			SpeciesCollection sumOfHeightTimesG = new SpeciesCollection ();
			SpeciesCollection sumOfHeightTimesGOverstorey = new SpeciesCollection ();
			SpeciesCollection sumOfHeightTimesGOnlyOverstorey = new SpeciesCollection();
			SpeciesCollection sumOfHeightTimesGOnlyRetention = new SpeciesCollection();
			SpeciesCollection sumOfHeightTimesGSaplings = new SpeciesCollection();

			SpeciesCollection sumOfAgeTimesGSaplings = new SpeciesCollection();
			SpeciesCollection sumOfGOverstorey = new SpeciesCollection ();
			SpeciesCollection sumOfGOnlyOverstorey = new SpeciesCollection();
			SpeciesCollection sumOfGOnlyRetention = new SpeciesCollection();
			SpeciesCollection sumOfGSaplings = new SpeciesCollection();

			foreach (PredictionUnit pUnit in tUnit.PredictionUnits)
			{
				// Every tree weight in this unit is multiplied by this factor; for example Weight
				// 0.5 and TreeExpansionFactor 4 make each stem count as 2.
				double expTotal = pUnit.Weight * pUnit.TreeExpansionFactor;

				foreach (Tree t in pUnit.Trees)
				{
					TreeCategoryType category = before ? t.TreeCategoryArray[period] : t.TreeCategoryResidualArray[period];
					float stems = before ? t.StemsArray[period] : t.StemsResidualArray[period];

					// Only trees whose category ordinal lies below RemovedTree and that still have
					// stems in the chosen state contribute.
					if ((int) category < (int) TreeCategoryType.RemovedTree && stems > 0)
					{
						// g is the expanded basal-area weight and n the expanded stem count;
						// heights are multiplied by 0.1 wherever they are accumulated.
						double g = expTotal * stems * t.BasalAreaArray[period];
						double n = expTotal * stems;

						// Trees that pass the combined Overstorey|Retained|SeedTree test but not
						// the Retained test feed the only-overstorey height, and retained trees
						// feed the only-retention height just below.
						if (t.IsTypeOf (TreeType.Overstorey | TreeType.Retained | TreeType.SeedTree, period, before) &&
							 t.IsTypeOf (TreeType.Retained, period, before) == false)
						{
							sumOfHeightTimesGOnlyOverstorey[t.SpeciesGroup] += g * 0.1 * t.HeightArray[period];
							sumOfGOnlyOverstorey[t.SpeciesGroup] += g;
						}
						if (t.IsTypeOf(TreeType.Retained, period, before))
						{
							sumOfHeightTimesGOnlyRetention[t.SpeciesGroup] += g * 0.1 * t.HeightArray[period];
							sumOfGOnlyRetention[t.SpeciesGroup] += g;
						}

						// This if/else places every counted tree in exactly one branch:
						// overstorey-type trees go to the overstorey height, and all others go to
						// the age, diameter and height sums that are later divided by the
						// excl-overstorey basal area.
						if (t.IsTypeOf (TreeType.Overstorey | TreeType.Retained | TreeType.SeedTree, period, before))
						{
							sumOfHeightTimesGOverstorey[t.SpeciesGroup] += g * 0.1 * t.HeightArray[period];
							sumOfGOverstorey[t.SpeciesGroup] += g;
						}
						else
						{
							// Two ages are summed: GetCalculationAgeTotal feeds MeanAge and
							// AgeTotalArray feeds RealMeanAgeExclOverstorey.
							sumOfAgeTimesG[t.SpeciesGroup] += g * t.GetCalculationAgeTotal(period);
							sumOfRealAgeTimesG[t.SpeciesGroup] += g * t.AgeTotalArray[period];
							sumOfDiamTimesG[t.SpeciesGroup] += g * t.DiameterArray[period];
							sumOfHeightTimesG[t.SpeciesGroup] += g * 0.1 * t.HeightArray[period];
							if (t.IsTypeOf(TreeType.Sapling | TreeType.PlantedSapling, period, before))
							{
								// Sapling means are weighted by expanded stems times crop-tree
								// probability rather than by basal area, and after treatment the
								// probability comes from the residual array.
								double gSapl = n * (before ? t.CropTreeProbablityArray[period]: t.CropTreeProbablityResidualArray[period]);

								sumOfHeightTimesGSaplings[t.SpeciesGroup] += gSapl * 0.1 * t.HeightArray[period];
								sumOfGSaplings[t.SpeciesGroup] += gSapl;

								sumOfAgeTimesGSaplings[t.SpeciesGroup] += gSapl * t.AgeTotalArray[period];
							}
						}
					}
				}
			}

			// Each key in SpeciesCollectionBase<double>.Keys is assigned, so every species ends
			// with a value, which is 0 where it has no weight.
			foreach (SpeciesGroupCode sp in SpeciesCollectionBase<double>.Keys)
			{
				// Comparing with double.Epsilon, the smallest positive double, works as a
				// positive-weight test that avoids dividing by zero; for example a height sum of
				// 10 over a weight of 4 gives 2.5.
				if (sumOfGSaplings[sp] > double.Epsilon)
				{
					_meanHeightMainSaplings[sp] = sumOfHeightTimesGSaplings[sp] / sumOfGSaplings[sp];
					_meanAgeMainSaplings[sp] = sumOfAgeTimesGSaplings[sp] / sumOfGSaplings[sp];
				}
				else
				{
					_meanHeightMainSaplings[sp] = 0;
					_meanAgeMainSaplings[sp] = 0;
				}

				if (sumOfGOverstorey[sp] > double.Epsilon)
					_meanHeightOverstorey[sp] = sumOfHeightTimesGOverstorey[sp] / sumOfGOverstorey[sp];
				else
					_meanHeightOverstorey[sp] = 0;

				if (sumOfGOnlyOverstorey[sp] > double.Epsilon)
					_meanHeightOnlyOverstorey[sp] = sumOfHeightTimesGOnlyOverstorey[sp] / sumOfGOnlyOverstorey[sp];
				else
					_meanHeightOnlyOverstorey[sp] = 0;

				if (sumOfGOnlyRetention[sp] > double.Epsilon)
					_meanHeightOnlyRetention[sp] = sumOfHeightTimesGOnlyRetention[sp] / sumOfGOnlyRetention[sp];
				else
					_meanHeightOnlyRetention[sp] = 0;

				// These four means divide by the basal area excl overstorey taken from ForestData,
				// not by a locally summed weight, and then scale by 0.0001; for example an age sum
				// of 600000 over basal area 2 gives 600000 / 2 * 0.0001 = 30.
				if (_basalAreaExclOverstorey[sp] > double.Epsilon)
				{
					_meanAgeExclOverstorey[sp] = (sumOfAgeTimesG[sp] / _basalAreaExclOverstorey[sp]) * 0.0001;
					_realMeanAgeExclOverstorey[sp] = (sumOfRealAgeTimesG[sp] / _basalAreaExclOverstorey[sp]) * 0.0001;
					_meanDiameterExclOverstorey[sp] = (sumOfDiamTimesG[sp] / _basalAreaExclOverstorey[sp]) * 0.0001;
					_meanHeightExclOverstorey[sp] = (sumOfHeightTimesG[sp] / _basalAreaExclOverstorey[sp]) * 0.0001;
				}
				else
				{
					_meanAgeExclOverstorey[sp] = 0;
					_realMeanAgeExclOverstorey[sp] = 0;
					_meanDiameterExclOverstorey[sp] = 0;
					_meanHeightExclOverstorey[sp] = 0;
				}
			}
		}

		public SpeciesData Clone ()
		{
			// MemberwiseClone alone would leave the clone sharing every collection reference with
			// the original, so each field is replaced below.
			SpeciesData clone = (SpeciesData) MemberwiseClone ();
			clone._basalArea = _basalArea.Clone ();
			// The basal area excl overstorey collection gets its own copy as well, so the clone
			// does not share it with the original.
			clone._basalAreaExclOverstorey = _basalAreaExclOverstorey.Clone ();

			clone._noOfStems = _noOfStems.Clone ();
			clone._noOfStemsSaplings = _noOfStemsSaplings.Clone ();

			clone._volumeInclOverstorey = _volumeInclOverstorey.Clone ();
			clone._volumeExclOverstorey = _volumeExclOverstorey.Clone ();

			clone._meanAgeExclOverstorey = _meanAgeExclOverstorey.Clone ();
			clone._realMeanAgeExclOverstorey = _realMeanAgeExclOverstorey.Clone ();
			// The overstorey, only-overstorey and only-retention height collections are
			// re-cloned here as well.
			clone._meanHeightExclOverstorey = _meanHeightExclOverstorey.Clone ();
			clone._meanHeightOverstorey = _meanHeightOverstorey.Clone ();
			clone._meanHeightOnlyOverstorey = _meanHeightOnlyOverstorey.Clone ();
			clone._meanHeightOnlyRetention = _meanHeightOnlyRetention.Clone ();
			clone._meanDiameterExclOverstorey = _meanDiameterExclOverstorey.Clone ();

			clone._meanHeightMainSaplings = _meanHeightMainSaplings.Clone();
			clone._meanAgeMainSaplings = _meanAgeMainSaplings.Clone();

			return clone;
		}

		[Unit ("m2/ha")]
		[Description ("Basal area per species (incl overstorey)")]
		[DisplayName ("Basal Area")]
		[DisplayNameShort ("G")]
		public SpeciesCollection BasalArea
		{
			get { return _basalArea; }
		}

		[Unit("trees/ha")]
		[Description("Stem density per species (all trees)")]
		[DisplayName("Stems")]
		[DisplayNameShort("N")]
		public SpeciesCollection NoOfStems
		{
			get { return _noOfStems; }
		}

		[Unit("trees/ha")]
		[Description("Stem density for saplings per species")]
		[DisplayName("Stems Saplings")]
		[DisplayNameShort ("N sapl")]
		[Browsable (false)]
		public SpeciesCollection NoOfStemsSaplings
		{
			get { return _noOfStemsSaplings; }
		}

		[Unit ("m3sk/ha")]
		[Description ("Volume per species including overstorey trees")]
		[DisplayName ("Volume (incl overstorey)")]
		[DisplayNameShort ("Vol incl overstorey")]
		[MandatoryProperty]
		public SpeciesCollection Volume
		{
			get { return _volumeInclOverstorey; }
		}

		[Unit ("m3sk/ha")]
		[Description ("Volume per species excluding overstorey trees")]
		[DisplayName ("Volume (excl overstorey)")]
		[DisplayNameShort ("Vol excl overstorey")]
		[MandatoryProperty]
		public SpeciesCollection VolumeExclOverstorey
		{
			get { return _volumeExclOverstorey; }
		}

		[Unit ("yrs")]
		[Description ("Mean total age per species excluding overstorey trees (basal area weighted)")]
		[DisplayName ("Mean Age (excl overstorey)")]
		public SpeciesCollection MeanAge
		{
			get { return _meanAgeExclOverstorey; }
		}

		/// <summary>
		/// Divided by the same basal area as MeanAge, but built from AgeTotalArray instead of
		/// GetCalculationAgeTotal.
		/// </summary>
		[Unit ("years")]
		[Browsable(false)]
		public SpeciesCollection RealMeanAgeExclOverstorey
		{
			get { return _realMeanAgeExclOverstorey; }
		}

		[Unit ("cm")]
		[Description ("Mean diameter per species excl overstorey trees (dgv)")]
		[DisplayName ("Dgv (excl overstorey)")]
		[DisplayNameShort ("Dgv excl os")]
		public SpeciesCollection MeanDiameter
		{
			get { return _meanDiameterExclOverstorey; }
		}

		[Unit ("m")]
		[Description ("Mean height per species excl overstorey trees (hgv)")]
		[DisplayName ("Hgv (excl overstorey)")]
		[DisplayNameShort ("H excl os")]
		public SpeciesCollection MeanHeight
		{
			get { return _meanHeightExclOverstorey; }
		}

		[Browsable (false)]
		[Unit ("m")]
		[Description ("Mean height for overstorey trees per species (hgv)")]
		[DisplayName ("Hgv (overstorey)")]
		[DisplayNameShort ("H overstorey")]
		public SpeciesCollection MeanHeightOverstorey
		{
			get { return _meanHeightOverstorey; }
		}

		[Browsable (false)]
		public SpeciesCollection MeanHeightOnlyOverstorey
		{
			get { return _meanHeightOnlyOverstorey; }
		}

		[Browsable(false)]
		public SpeciesCollection MeanHeightOnlyRetention
		{
			get { return _meanHeightOnlyRetention; }
		}

		/// <summary>
		/// Returns the main-sapling mean height weighted by stems times crop-tree probability,
		/// which is 0 for species without sapling weight.
		/// </summary>
		[Unit("m")]
		[Description("Mean arithmetic main sapling height per species (m)")]
		[DisplayName("Mean Height Main Saplings (arithmetic)")]
		[DisplayNameShort("Mean height main saplings")]
		public SpeciesCollection ArithmeticMeanHeightPlantPlots
		{
			get { return _meanHeightMainSaplings; }
		}		
		
		[Unit("yrs")]
		[Description("Mean arithmetic main sapling age per species (m)")]
		[DisplayName("Mean Age Main Saplings (arithmetic)")]
		[DisplayNameShort("Mean age main saplings")]
		[Browsable(false)]
		public SpeciesCollection ArithmeticMeanAgeMainSaplings
		{
			get { return _meanAgeMainSaplings; }
		}

		#region ICloneable Members

		/// <summary>
		/// Explicit interface implementation that forwards to the typed Clone.
		/// </summary>
		object System.ICloneable.Clone ()
		{
			return Clone ();
		}

		#endregion
	}
}
