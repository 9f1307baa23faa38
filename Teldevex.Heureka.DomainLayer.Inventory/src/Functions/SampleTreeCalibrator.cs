/*
 * Computes correction factors for tree height and form-height volume for each treatment unit and
 * species group, from the sample trees of an inventory, as a long-running operation started by
 * DoWork. calculate collects every treatment unit and sample tree and then runs its phases in a
 * fixed order: reading each unit, deriving and applying age ratios per reference unit, computing
 * model age, height and two volumes per sample tree, computing inclusion probabilities, and
 * building ratio estimators at unit, stratum and whole-area level. The sampling type decides which
 * assigners write factors back into the units. The four DataTable properties read the calculator
 * fields, so they only work after the final phase has built them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ProductionModel;

namespace Teldevex.Heureka.DomainLayer.Inventory.Functions
{
	/// <summary>
	/// One instance holds the estimators, calibrators, assigners and source labels built by DoWork,
	/// and the report properties read them afterwards.
	/// </summary>
	public class SampleTreeCalibrator : LongRunningOperationBase
	{
		private Inventory _inventory;
		private CorrectionSamplingType _samplingType;
		/// <summary>
		/// Filled by the sampling-type switch in CalculateCalibrationQuotients. Each entry writes
		/// factors for a single CorrectionType, and for unknown sampling types the array is empty.
		/// </summary>
		private ICorrectionFactorAssigner[] _correctionFactorAssigners;

		/// <summary>
		/// Unit-level ratio estimators keyed by the treatment unit itself. The volume estimator
		/// uses CorrectionType.TreeFormHeight and the height estimator uses
		/// CorrectionType.TreeHeight.
		/// </summary>
		private SampleTreeCalculator<InventoryTreatmentUnit> _tUnitVolumeQuotas;
		private SampleTreeCalculator<InventoryTreatmentUnit> _tUnitHeightQuotas;

		/// <summary>
		/// Stratum-level estimators keyed by getStratum, so units sharing a MockStratumId are
		/// pooled.
		/// </summary>
		private SampleTreeCalculator<int> _stratumVolumeQuotas;
		private SampleTreeCalculator<int> _stratumHeightQuotas;

		/// <summary>
		/// Area-level estimators: getArea maps every unit to 0, so each holds one key and callers
		/// read it with index 0.
		/// </summary>
		private SampleTreeCalculator<int> _areaVolumeQuotas;
		private SampleTreeCalculator<int> _areaHeightQuotas;

		private AreaCalibrator _volumeCalibrator;
		private AreaCalibrator _heightCalibrator;
		/// <summary>
		/// Minimum sample-tree count a level needs before its ratio is used on its own. It is
		/// passed unchanged to every calibrator.
		/// </summary>
		private int _calibrationLimit;
		/// <summary>
		/// Label of where each applied factor came from, per unit, species and correction type. It
		/// is written by the second assignment loop; CorrectionFactorAssignment reads only the
		/// TreeHeight entries and shows "Unknown" for missing keys.
		/// </summary>
		private readonly Dictionary<(InventoryTreatmentUnit tunit, SpeciesGroupCode species, CorrectionType correctionType), string> _sourceLevel = new Dictionary<(InventoryTreatmentUnit, SpeciesGroupCode, CorrectionType), string>();

		public SampleTreeCalibrator(Inventory inventory, CorrectionSamplingType samplingType, int calibrationLimit)
		{
			_inventory = inventory;
			_samplingType = samplingType;
			_calibrationLimit = calibrationLimit;
		}

		public override int NumberOfBigSteps => 4;

		/// <summary>
		/// Runs the full pipeline on the inventory and sampling type given to the constructor.
		/// Results land in each unit's correction factors and in this instance's calculator fields.
		/// </summary>
		public override void DoWork()
		{
			calculate(_inventory, _samplingType);
		}

		/// <summary>
		/// One row per stratum key and species with at least one included height tree. Ratios are
		/// rounded to five decimals, and the volume column reads the volume estimator for the same
		/// key.
		/// </summary>
		public DataTable CorrectionFactorStratum
		{
			get
			{
				var dataTable = new DataTable();
				dataTable.Columns.Add("Stratum", typeof(int));
				dataTable.Columns.Add("Species", typeof(string));
				dataTable.Columns.Add("CorrH - Strata", typeof(double));
				dataTable.Columns.Add("CorrV - Strata", typeof(double));
				dataTable.Columns.Add("Number Of Sample Trees - Strata", typeof(int));
				// Rows follow the height estimator's keys, so a stratum that has only
				// volume-included trees gets no row.
				foreach (var stratum in _stratumHeightQuotas.Keys)
				{
					foreach (var speciesCollection in SpeciesCollection.Keys)
					{
						if (_stratumHeightQuotas.Count(stratum, speciesCollection) > 0)
						{
							dataTable.Rows.Add(new object[]
							{
								stratum,
								speciesCollection.ToString(),
								System.Math.Round(_stratumHeightQuotas.Average(stratum, speciesCollection), 5),
								System.Math.Round(_stratumVolumeQuotas.Average(stratum, speciesCollection), 5),
								_stratumHeightQuotas.Count(stratum, speciesCollection)
							});
						}
					}
				}
				return dataTable;
			}
		}

		/// <summary>
		/// Puts each unit's applied height and volume factors, read back from the unit, beside the
		/// raw ratios at unit, stratum and area level. This shows which level drove each applied
		/// value.
		/// </summary>
		public DataTable CorrectionFactorTreatmentUnit
		{
			get
			{
				var dataTable = new DataTable();
				dataTable.Columns.Add("Treatment Unit", typeof(string));
				dataTable.Columns.Add("Species", typeof(string));
				dataTable.Columns.Add("CorrH - Calc", typeof(double));
				dataTable.Columns.Add("CorrH - TU", typeof(double));
				dataTable.Columns.Add("CorrH - Strata", typeof(double));
				dataTable.Columns.Add("CorrH - Area", typeof(double));
				dataTable.Columns.Add("CorrV - Calc", typeof(double));
				dataTable.Columns.Add("CorrV - TU", typeof(double));
				dataTable.Columns.Add("CorrV - Strata", typeof(double));
				dataTable.Columns.Add("CorrV - Area", typeof(double));
				dataTable.Columns.Add("Number Of Sample Trees - TU", typeof(double));
				dataTable.Columns.Add("SE_Height_TU", typeof(double));
				dataTable.Columns.Add("SE_Volume_TU", typeof(double));
				foreach (var tunit in _tUnitHeightQuotas.Keys)
				{
					// Uses the same MockStratumId key as the stratum estimators, so the stratum
					// columns refer to the group the unit was pooled into.
					int stratumID = getStratum(tunit);
					foreach (var speciesCollection in SpeciesCollection.Keys)
					{
						// A row appears when either height or volume had at least one included
						// tree for this unit and species.
						if (_tUnitHeightQuotas.Count(tunit, speciesCollection) > 0 ||
							_tUnitVolumeQuotas.Count(tunit, speciesCollection) > 0)
						{
							dataTable.Rows.Add(new object[]
								{
									tunit.Description,
									speciesCollection.ToString(),
									System.Math.Round(tunit.GetCorrectionFactor(CorrectionType.TreeHeight, speciesCollection).CorrectionFactor, 5),
									System.Math.Round(_tUnitHeightQuotas.Average(tunit, speciesCollection), 5),
									System.Math.Round(_stratumHeightQuotas.Average(stratumID, speciesCollection), 5),
									System.Math.Round(_areaHeightQuotas.Average(0, speciesCollection), 5),
									System.Math.Round(tunit.GetCorrectionFactor(CorrectionType.TreeFormHeight, speciesCollection).CorrectionFactor, 5),
									System.Math.Round(_tUnitVolumeQuotas.Average(tunit, speciesCollection), 5),
									System.Math.Round(_stratumVolumeQuotas.Average(stratumID, speciesCollection), 5),
									System.Math.Round(_areaVolumeQuotas.Average(0, speciesCollection), 5),
									_tUnitHeightQuotas.Count(tunit, speciesCollection)
								});
						}
					}
				}
				return dataTable;
			}
		}

		/// <summary>
		/// Key 0 holds every included tree of the inventory, so this gives one row per species that
		/// has any height tree.
		/// </summary>
		public DataTable CorrectionFactorArea
		{
			get
			{
				var dataTable = new DataTable();
				dataTable.Columns.Add("Species", typeof(string));
				dataTable.Columns.Add("CorrH - Area", typeof(double));
				dataTable.Columns.Add("CorrV - Area", typeof(double));
				dataTable.Columns.Add("Number Of Sample Trees - Area", typeof(int));
				foreach (var speciesCollection in SpeciesCollection.Keys)
				{
					if (_areaHeightQuotas.Count(0, speciesCollection) > 0)
					{
						dataTable.Rows.Add(new object[]
							{
								speciesCollection.ToString(),
								System.Math.Round(_areaHeightQuotas.Average(0, speciesCollection), 5),
								System.Math.Round(_areaVolumeQuotas.Average(0, speciesCollection), 5),
								_areaHeightQuotas.Count(0, speciesCollection)
							});
					}
				}
				return dataTable;
			}
		}

		/// <summary>
		/// Shows, per unit and species, the applied height factor, its recorded source label and
		/// the standard errors available at each level.
		/// </summary>
		public DataTable CorrectionFactorAssignment
		{
			get
			{
				var dataTable = new DataTable();
				dataTable.Columns.Add("Treatment Unit", typeof(string));
				dataTable.Columns.Add("Species", typeof(string));
				dataTable.Columns.Add("Number Of Sample Trees - TU", typeof(int));
				dataTable.Columns.Add("Source Level (Used)", typeof(string));
				dataTable.Columns.Add("CorrectionFactor (Applied)", typeof(double));
				dataTable.Columns.Add("SE_TU", typeof(double));
				dataTable.Columns.Add("SE_Stratum", typeof(double));
				dataTable.Columns.Add("SE_Area", typeof(double));
				foreach (var tunit in _tUnitHeightQuotas.Keys)
				{
					int stratumID = getStratum(tunit);
					foreach (var speciesCollection in SpeciesCollection.Keys)
					{
						int countTU = _tUnitHeightQuotas.Count(tunit, speciesCollection);
						int countStrata = _stratumHeightQuotas.Count(stratumID, speciesCollection);
						int countArea = _areaHeightQuotas.Count(0, speciesCollection);
						var corrFactor = tunit.GetCorrectionFactor(CorrectionType.TreeHeight, speciesCollection);
						// Skips pairs whose applied height factor is 1.0 within double.Epsilon.
						// That is the default the estimators fall back to, but a computed factor
						// of exactly 1.0 is hidden as well.
						if (Math.Abs(corrFactor.CorrectionFactor - 1.0) < double.Epsilon)
						{
							continue;
						}
						double seTU = double.NaN;
						double seStrata = double.NaN;
						double seArea = double.NaN;
						// A standard error needs at least two trees at that level. Cells with
						// fewer trees are written as DBNull instead of NaN.
						if (countTU >= 2)
						{
							seTU = _tUnitHeightQuotas.StandardError(tunit, speciesCollection);
						}
						if (countStrata >= 2)
						{
							seStrata = _stratumHeightQuotas.StandardError(stratumID, speciesCollection);
						}
						if (countArea >= 2)
						{
							seArea = _areaHeightQuotas.StandardError(0, speciesCollection);
						}
						string sourceLevel = _sourceLevel.TryGetValue((tunit, speciesCollection, CorrectionType.TreeHeight), out var sl) ? sl : "Unknown";
						dataTable.Rows.Add(new object[]
						{
							tunit.Description,
							speciesCollection.ToString(),
							countTU,
							sourceLevel,
							Math.Round(corrFactor.CorrectionFactor, 5),
							double.IsNaN(seTU) ? (object)DBNull.Value : Math.Round(seTU, 5),
							double.IsNaN(seStrata) ? (object)DBNull.Value : Math.Round(seStrata, 5),
							double.IsNaN(seArea) ? (object)DBNull.Value : Math.Round(seArea, 5)
						});
					}
				}
				return dataTable;
			}
		}

		/// <summary>
		/// Each phase returns true once OnProgressChanged returns true, and calculate then stops
		/// before the later phases. The order matters: ApplyAgeCalibration reads the ratios
		/// CalculateAgeCalibration stored, and the quotient phase reads CalculatedHeight, both
		/// volumes and PInclusion written by the two phases before it.
		/// </summary>
		private void calculate(Inventory inventory, CorrectionSamplingType samplingType)
		{
			List<InventoryTreatmentUnit> treatmentUnits = new List<InventoryTreatmentUnit>();
			// The tree list is flattened across all units so each estimator can regroup it by its
			// own key.
			List<InventorySampleTree> sampleTrees = new List<InventorySampleTree>();
			foreach (InventoryTreatmentUnit treatmentUnit in inventory.TreatmentUnits)
			{
				treatmentUnits.Add(treatmentUnit);
				foreach (InventoryReferenceUnit referenceUnit in treatmentUnit.ReferenceUnits)
				{
					foreach (var sampleTree in referenceUnit.SampleTrees)
					{
						sampleTrees.Add(sampleTree);
					}
				}
			}
			if (LoadTreatmentUnits(treatmentUnits))
			{
				return;
			}
			if (CalculateAgeCalibration(treatmentUnits))
			{
				return;
			}
			if (ApplyAgeCalibration(treatmentUnits))
			{
				return;
			}
			if (CalculateVolumeAndHeight(treatmentUnits))
			{
				return;
			}
			if (CalculateInclusionProbability(treatmentUnits))
			{
				return;
			}
			// The last phase has no early return here because it checks progress itself between
			// its steps.
			CalculateCalibrationQuotients(sampleTrees, samplingType);
		}

		/// <summary>
		/// Reports one progress step per unit and stops early when OnProgressChanged returns true.
		/// </summary>
		private bool LoadTreatmentUnits(List<InventoryTreatmentUnit> treatmentUnits)
		{
			OnStatusChanged("Loading treatment units from database", treatmentUnits.Count);
			foreach (var treatmentUnit in treatmentUnits)
			{
				// Only the read of TreatmentUnit matters; its value is discarded.
				_ = treatmentUnit.TreatmentUnit;
				if (OnProgressChanged())
				{
					return true;
				}
			}
			return false;
		}

		#region Age calibration

		/// <summary>
		/// Returns the basal-area-weighted mean of AgeTotal over the prediction unit's trees, with
		/// the tree count. It gives (0, 0) when there is no prediction unit, no After trees or zero
		/// total basal area. Example: basal areas 0.02 and 0.06 with total ages 40 and 60 give (0.8
		/// + 3.6) / 0.08 = 55. Each tree's AgeBH is also overwritten with the TreeAge model value
		/// while summing.
		/// </summary>
		private (double weightedMeanAge, int nSampleTrees) calculatedBasalAreaWeightedMeanAge(InventoryTreatmentUnit invTreatmentUnit, InventoryReferenceUnit referenceUnit)
		{
			var treeAge = new TreeAge();
			var treatmentUnit = invTreatmentUnit.TreatmentUnit.Clone();
			double totalBasalArea = 0;
			double basalAreaTimesAge = 0;
			var predictionUnit = referenceUnit.GetPredictionUnit(treatmentUnit);
			if (predictionUnit == null || predictionUnit.Trees.After == null)
			{
				return (0, 0);
			}
			treeAge.SetupForPredictionUnit(predictionUnit);
			var elf = new AgeToBreastHeightElfving();
			elf.SetupForPredictionUnit(predictionUnit);
			// Both age models are set up, Before trees refreshed and years assigned before any
			// tree age is read. sumSampleTreeAgeAndBasalArea uses the same order.
			predictionUnit.Trees.UpdateBefore();
			elf.AssignYears(predictionUnit.SiteData);
			foreach (var tree in predictionUnit.Trees)
			{
				tree.AgeBH = (float)treeAge.GetTreeAge(tree);
				totalBasalArea += tree.BasalArea;
				basalAreaTimesAge += tree.BasalArea * tree.AgeTotal;
			}
			if (totalBasalArea == 0)
			{
				return (0, 0);
			}
			return (basalAreaTimesAge / totalBasalArea, predictionUnit.Trees.Count);
		}

		/// <summary>
		/// For each reference unit that has a stored ratio, multiplies the current model mean age
		/// by that ratio and sets the product as the prediction unit's initial age. Example: mean
		/// 50 and ratio 1.1 give an initial age of 55. Means at or below double.Epsilon, including
		/// the (0, 0) fallback, leave the unit unchanged.
		/// </summary>
		private bool ApplyAgeCalibration(IList<InventoryTreatmentUnit> treatmentUnits)
		{
			OnStatusChanged("Applying age calibration", treatmentUnits.Count);
			foreach (var treatmentUnit in treatmentUnits)
			{
				var tunit = treatmentUnit.TreatmentUnit;
				foreach (var referenceUnit in treatmentUnit.ReferenceUnits)
				{
					if (_ageCalibrationRefUnit.TryGetValue(referenceUnit, out var cal))
					{
						double calibratedAge = cal.calibAge;
						var mean = calculatedBasalAreaWeightedMeanAge(treatmentUnit, referenceUnit);
						double originalAge = mean.weightedMeanAge;
						if (!(originalAge <= double.Epsilon))
						{
							double adjusted = originalAge * calibratedAge;
							var predictionUnit = referenceUnit.GetPredictionUnit(tunit);
							// The null-conditional call leaves reference units without a
							// prediction unit untouched.
							predictionUnit?.SiteData.SetInitialAgeManually(adjusted);
						}
					}
				}
				if (OnProgressChanged())
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Sums, per reference unit and per treatment unit, basal area and basal area times (sample
		/// age plus the site's AgeToBH for the tree's species group). It returns weighted mean ages
		/// with basal area and tree count. Example: Age 30 and AgeToBH 8 give 38 for that tree.
		/// Only reference units with positive basal area get an entry.
		/// </summary>
		private (Dictionary<InventoryReferenceUnit, (double age, double basalArea, int nTrees)>, Dictionary<InventoryTreatmentUnit, (double age, double basalArea, int nTrees)>) sumSampleTreeAgeAndBasalArea(IList<InventoryTreatmentUnit> treatmentUnits)
		{
			var referenceUnitAgeAndBasalArea = new Dictionary<InventoryReferenceUnit, (double age, double basalArea, int nTrees)>();
			var treatmentUnitAgeAndBasalArea = new Dictionary<InventoryTreatmentUnit, (double age, double basalArea, int nTrees)>();
			var treeAge = new TreeAge();
			var elf = new AgeToBreastHeightElfving();

			foreach (InventoryTreatmentUnit treatmentUnit in treatmentUnits)
			{
				// The unit accumulators persist across its reference units. The unit entry is
				// rewritten after each one, so its final value is the total over all of them.
				double sumBasalAreaTU = 0.0;
				double sumBasalAreaAgeX_TU = 0.0;
				int nTreesTU = 0;
				foreach (var referenceUnit in treatmentUnit.ReferenceUnits)
				{
					double rfAgeBY = 0.0;
					double rfBasalArea = 0.0;
					int nTreesRefUnit = 0;
					var predictionUnit = referenceUnit.GetPredictionUnit(treatmentUnit.TreatmentUnit);
					// Reference units without a prediction unit or After trees add nothing at
					// either level.
					if (predictionUnit != null && predictionUnit.Trees.After != null)
					{
						treeAge.SetupForPredictionUnit(predictionUnit);
						elf.SetupForPredictionUnit(predictionUnit);
						predictionUnit.Trees.UpdateBefore();
						elf.AssignYears(predictionUnit.SiteData);
						foreach (InventorySampleTree sampleTree in referenceUnit.SampleTrees)
						{
							// Counts only undamaged trees with a diameter, an age and
							// ExternalTypeCode 1. The volume phase filters on ExternalTypeCode !=
							// 7 instead, so the two tree sets can differ.
							if (sampleTree.Diameter.HasValue && sampleTree.Age.HasValue && !sampleTree.Damaged && sampleTree.ExternalTypeCode == 1)
							{
								double treeAgeBH = sampleTree.Age.Value + predictionUnit.SiteData.AgeToBH[SpeciesCodeConverter.GetSpeciesGroupCode(sampleTree.Species)];
								rfBasalArea += sampleTree.BasalArea;
								rfAgeBY += sampleTree.BasalArea * treeAgeBH;
								nTreesRefUnit += 1;
								sumBasalAreaTU += sampleTree.BasalArea;
								sumBasalAreaAgeX_TU += sampleTree.BasalArea * treeAgeBH;
								nTreesTU += 1;
							}
						}
						if (rfBasalArea > 0)
						{
							var weightedAgeRU = rfAgeBY / rfBasalArea;
							referenceUnitAgeAndBasalArea[referenceUnit] = (weightedAgeRU, rfBasalArea, nTreesRefUnit);
						}
						if (sumBasalAreaTU > 0)
						{
							var weigthedAgeTU = sumBasalAreaAgeX_TU / sumBasalAreaTU;
							treatmentUnitAgeAndBasalArea[treatmentUnit] = (weigthedAgeTU, sumBasalAreaTU, nTreesTU);
						}
					}
				}
			}
			return (referenceUnitAgeAndBasalArea, treatmentUnitAgeAndBasalArea);
		}

		private bool NewCalculateAgeCalibration(IList<InventoryTreatmentUnit> treatmentUnits, List<InventorySampleTree> sampleTrees)
		{
			return false;
		}

		/// <summary>
		/// Age ratio and the number of sample trees behind it, per reference unit.
		/// CalculateAgeCalibration writes it and ApplyAgeCalibration reads it.
		/// </summary>
		private Dictionary<InventoryReferenceUnit, (double calibAge, int numberOfTrees)> _ageCalibrationRefUnit = new Dictionary<InventoryReferenceUnit, (double calibAge, int numberOfTrees)>();

		/// <summary>
		/// Derives each reference unit's age ratio by comparing sample-tree weighted age with the
		/// model's weighted mean age. It never reports progress and always returns false, so the
		/// pipeline always continues past it.
		/// </summary>
		private bool CalculateAgeCalibration(IList<InventoryTreatmentUnit> treatmentUnits)
		{
			OnStatusChanged("Age calibration", treatmentUnits.Count);
			var treeAge = new TreeAge();
			var elf = new AgeToBreastHeightElfving();

			var refUnitsMeanAge = new Dictionary<InventoryReferenceUnit, (double meanAge, int nSampleTrees)>();
			var refUnitsCalibAge = new Dictionary<InventoryReferenceUnit, (double calibAge, int nSampleTrees)>();

			// Item1 holds reference-unit sums and Item2 holds treatment-unit sums.
			var ageAndBasalAreaSumsMeans = sumSampleTreeAgeAndBasalArea(treatmentUnits);
			var refUnitsSums = ageAndBasalAreaSumsMeans.Item1;
			var tUnitsSums = ageAndBasalAreaSumsMeans.Item2;

			foreach (var treatmentUnit in treatmentUnits)
			{
				foreach (var referenceUnit in treatmentUnit.ReferenceUnits)
				{
					var mean = calculatedBasalAreaWeightedMeanAge(treatmentUnit, referenceUnit);
					double originalMeanAge = mean.weightedMeanAge;
					if (refUnitsSums.TryGetValue(referenceUnit, out var sums))
					{
						double calibratedMeanAgeRU = originalMeanAge / sums.age;
						int nTrees = sums.nTrees;
						refUnitsMeanAge[referenceUnit] = (calibratedMeanAgeRU, nTrees);
					}
				}
			}

			// For each reference unit whose treatment unit has sample sums and a prediction unit,
			// the ratio is sample mean over model mean. The reference unit's own sums are
			// preferred, and the treatment unit's sums are used otherwise. Example: sample mean 60
			// against model mean 50 stores 1.2 with that level's tree count.
			foreach (var treatmentUnit in treatmentUnits)
			{
				var tunit = treatmentUnit.TreatmentUnit;
				foreach (var referenceUnit in treatmentUnit.ReferenceUnits)
				{
					if (tUnitsSums.TryGetValue(treatmentUnit, out var sums))
					{
						var predictionUnit = referenceUnit.GetPredictionUnit(tunit);
						if (predictionUnit != null)
						{
							// The model mean below is computed after this initial age is set. The
							// ratio is therefore relative to a model started from the unit's
							// weighted sample age.
							predictionUnit.SiteData.SetInitialAgeManually(sums.age);
							var mean = calculatedBasalAreaWeightedMeanAge(treatmentUnit, referenceUnit);
							double originalMeanAge = mean.weightedMeanAge;
							double calibratedMeanAge = 0.0;
							int numberOfTreesUsed = 0;
							if (refUnitsSums.TryGetValue(referenceUnit, out var refSums))
							{
								calibratedMeanAge = refSums.age / originalMeanAge;
								numberOfTreesUsed = refSums.nTrees;
							}
							else
							{
								calibratedMeanAge = sums.age / originalMeanAge;
								numberOfTreesUsed = sums.nTrees;
							}
							refUnitsCalibAge[referenceUnit] = (calibratedMeanAge, numberOfTreesUsed);
							_ageCalibrationRefUnit[referenceUnit] = (calibratedMeanAge, numberOfTreesUsed);
						}
					}
				}
			}
			return false;
		}

		private bool TestCalculatingMeanAgeForRefUnits(IList<InventoryTreatmentUnit> treatmentUnits)
		{
			OnStatusChanged("Calculating age", treatmentUnits.Count);
			var treeAge = new TreeAge();
			foreach (InventoryTreatmentUnit treatmentUnit in treatmentUnits)
			{
				var refUnitsMeanAge = new Dictionary<InventoryReferenceUnit, (double meanAge, int nSampleTrees)>();
				var tunit = treatmentUnit.TreatmentUnit;
				foreach (var referenceUnit in treatmentUnit.ReferenceUnits)
				{
					calculatedBasalAreaWeightedMeanAge(treatmentUnit, referenceUnit);
					var predictionUnit = referenceUnit.GetPredictionUnit(tunit);
					if (predictionUnit != null && predictionUnit.Trees.After != null)
					{
						treeAge.SetupForPredictionUnit(predictionUnit);
						double totalBasalArea = 0.0;
						double totalBasalAreaTimesX = 0.0;
						int ntrees = 0;
						var elf = new AgeToBreastHeightElfving();
						elf.SetupForPredictionUnit(predictionUnit);
						predictionUnit.Trees.UpdateBefore();
						elf.AssignYears(predictionUnit.SiteData);
						foreach (InventorySampleTree sampleTree in referenceUnit.SampleTrees)
						{
							if (sampleTree.Diameter.HasValue && sampleTree.Age.HasValue && sampleTree.ExternalTypeCode != 7 && !sampleTree.Damaged)
							{
								var tree = Tree.CreateTree(predictionUnit, sampleTree.Species, sampleTree.Diameter.Value, 1.0, TreeType.Tree, TreeCategoryType.Tree, null, sampleTree.Height, true);
								tree.AgeBH = (float)treeAge.GetTreeAge(tree);
								if (tree.AgeBH >= double.Epsilon && (!double.IsNaN(tree.AgeBH)))
								{
									sampleTree.CalculatedAge = tree.AgeBH;
									ntrees++;
									totalBasalArea += sampleTree.BasalArea;
									totalBasalAreaTimesX += sampleTree.BasalArea * (sampleTree.Age.Value + predictionUnit.SiteData.AgeToBH[SpeciesCodeConverter.GetSpeciesGroupCode(sampleTree.Species)]);
								}
							}
						}
						if (totalBasalArea != 0)
						{
							double meanAge = totalBasalAreaTimesX / totalBasalArea;
							predictionUnit.SiteData.SetInitialAgeManually(meanAge);
						}
					}
				}
			}

			return false;
		}

		#endregion

		/// <summary>
		/// For each qualifying sample tree, builds a Tree in the reference unit's prediction unit
		/// from species, diameter and measured height. It then stores the tree's model age, model
		/// height and two model volumes on the sample tree. Trees that fail the filters or get a
		/// non-positive or NaN age keep whatever values they had.
		/// </summary>
		private bool CalculateVolumeAndHeight(IList<InventoryTreatmentUnit> treatmentUnits)
		{
			OnStatusChanged("Calculating volume and height", treatmentUnits.Count);
			var treeAge = new TreeAge();
			var treeVolumeSoderberg = new TreeVolumeFormHeightSoderberg();
			var treeHeightSoderberg = new TreeHeightSoderbergTreeAge();
			var treeVolumeBrandel = new TreeVolumeBrandelLesser();
			foreach (InventoryTreatmentUnit treatmentUnit in treatmentUnits)
			{
				TreatmentUnit tunit = treatmentUnit.TreatmentUnit;
				foreach (InventoryReferenceUnit referenceUnit in treatmentUnit.ReferenceUnits)
				{
					PredictionUnit predictionUnit = referenceUnit.GetPredictionUnit(tunit);
					// Reference units without a prediction unit or After trees are skipped, so
					// their sample trees get no model values here.
					if (predictionUnit?.Trees.After != null)
					{
						treeVolumeSoderberg.SetupForPredictionUnit(predictionUnit);
						treeAge.SetupForPredictionUnit(predictionUnit);
						treeHeightSoderberg.SetupForPredictionUnit(predictionUnit);
						treeVolumeBrandel.SetupForPredictionUnit(predictionUnit);
						foreach (InventorySampleTree sampleTree in referenceUnit.SampleTrees)
						{
							if (sampleTree.Diameter.HasValue && sampleTree.Age.HasValue && sampleTree.ExternalTypeCode != 7 && !sampleTree.Damaged)
							{
								var tree = Tree.CreateTree(predictionUnit, sampleTree.Species, sampleTree.Diameter.Value, 1.0, TreeType.Tree, TreeCategoryType.Tree, null, sampleTree.Height, true);
								tree.AgeBH = (float)treeAge.GetTreeAge(tree);
								if (tree.AgeBH >= double.Epsilon && (!double.IsNaN(tree.AgeBH)))
								{
									sampleTree.CalculatedAge = tree.AgeBH;
									sampleTree.CalculatedHeight = treeHeightSoderberg.GetTreeHeight(tree, 5);
									// Brandel volume becomes the numerator and Soderberg volume
									// the denominator of the volume ratio; see getVolumeNumerator
									// and getVolumeDenominator.
									sampleTree.TreeVolumeBrandel = treeVolumeBrandel.GetTreeVolume(tree);
									sampleTree.TreeVolumeSoderberg = treeVolumeSoderberg.GetTreeVolume(tree);
								}
							}
						}
					}
				}
				if (OnProgressChanged())
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Sets each sample tree's PInclusion as the product of a diameter-dependent tree term,
		/// plot area over squared plot spacing, and unit area over representative area. P1, P2 and
		/// P3 are used as the a, c and d parameters of the tree term.
		/// </summary>
		private bool CalculateInclusionProbability(IList<InventoryTreatmentUnit> treatmentUnits)
		{
			OnStatusChanged("Calculating inclusion probability", treatmentUnits.Count);
			if (treatmentUnits.Count == 0) return false;
			foreach (InventoryTreatmentUnit treatmentUnit in treatmentUnits)
			{
				double aSubParameter = treatmentUnit.P1;
				double cSubParameter = treatmentUnit.P2;
				double dSubParameter = treatmentUnit.P3;
				// When the first two parameters sum to zero, c is replaced by 200 before any tree
				// is evaluated.
				if ((aSubParameter + cSubParameter).Equals(0))
				{
					cSubParameter = 200;
				}
				int A = treatmentUnit.GetPlotSpacing();
				int S = A * A;
				var arealTotal = treatmentUnit.Area;
				foreach (InventoryReferenceUnit referenceUnit in treatmentUnit.ReferenceUnits)
				{
					foreach (InventorySampleTree sampleTree in referenceUnit.SampleTrees)
					{
						// Same as (a + c * (D/100)^d) / 10000. Example: a 0, c 200, d 2 and D 150
						// give 200 * 2.25 / 10000 = 0.045. A missing diameter counts as 0, which
						// with positive d leaves a / 10000.
						double treePInclusion = (aSubParameter + cSubParameter * (Math.Pow(sampleTree.Diameter.GetValueOrDefault(), dSubParameter) / Math.Pow(100, dSubParameter))) / 10000;
						double arealPInclusion = referenceUnit.TreePlotArea / S;
						double repArealPInclusion = treatmentUnit.Area / treatmentUnit.RepresentativeArea;
						// Every numerator and denominator in the quotient phase divides by this
						// value, so it acts as the tree's expansion weight.
						sampleTree.PInclusion = treePInclusion * arealPInclusion * repArealPInclusion;
					}
				}
				if (OnProgressChanged())
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Builds six ratio estimators (volume and height at unit, stratum and area level) and two
		/// AreaCalibrators, checking progress after each. It then picks assigners by sampling type
		/// and writes their factors into the units. Only units that are keys of the unit volume
		/// estimator, meaning they have at least one volume-included tree, are updated; others keep
		/// their existing factors.
		/// </summary>
		private void CalculateCalibrationQuotients(List<InventorySampleTree> sampleTrees, CorrectionSamplingType samplingType)
		{
			OnStatusChanged("calibrating", 9);
			_tUnitVolumeQuotas = new SampleTreeCalculator<InventoryTreatmentUnit>(CorrectionType.TreeFormHeight, sampleTrees, getVolumeNumerator, getVolumeDenominator, getTreatmentUnit, includeVolume);
			if (OnProgressChanged())
			{
				return;
			}

			_tUnitHeightQuotas = new SampleTreeCalculator<InventoryTreatmentUnit>(CorrectionType.TreeHeight, sampleTrees, getHeightNumerator, getHeightDenominator, getTreatmentUnit, includeHeight);
			if (OnProgressChanged())
			{
				return;
			}

			// A unit without a stand is keyed by its mock stratum id (0 when none is set).
			_stratumVolumeQuotas = new SampleTreeCalculator<int>(CorrectionType.TreeFormHeight, sampleTrees, getVolumeNumerator, getVolumeDenominator, getStratum, includeVolume);
			if (OnProgressChanged())
			{
				return;
			}
			_stratumHeightQuotas = new SampleTreeCalculator<int>(CorrectionType.TreeHeight, sampleTrees, getHeightNumerator, getHeightDenominator, getStratum, includeHeight);
			if (OnProgressChanged())
			{
				return;
			}
			_areaVolumeQuotas = new SampleTreeCalculator<int>(CorrectionType.TreeFormHeight, sampleTrees, getVolumeNumerator, getVolumeDenominator, getArea, includeVolume);
			if (OnProgressChanged())
			{
				return;
			}
			_areaHeightQuotas = new SampleTreeCalculator<int>(CorrectionType.TreeHeight, sampleTrees, getHeightNumerator, getHeightDenominator, getArea, includeHeight);
			if (OnProgressChanged())
			{
				return;
			}

			// The AreaCalibrators are built for every sampling type but become assigners only in
			// the first case of the switch below.
			_volumeCalibrator = new AreaCalibrator(_tUnitVolumeQuotas, _stratumVolumeQuotas, _areaVolumeQuotas, samplingType, _calibrationLimit);
			if (OnProgressChanged())
			{
				return;
			}
			_heightCalibrator = new AreaCalibrator(_tUnitHeightQuotas, _stratumHeightQuotas, _areaHeightQuotas, samplingType, _calibrationLimit);
			if (OnProgressChanged())
			{
				return;
			}

			// The first case uses the AreaCalibrators' precomputed fallback chains.
			// TreatmentUnitOnly uses a unit's own ratio only with enough trees, and the hybrids
			// blend the unit ratio with the stratum or area ratio. Any other value yields no
			// assigners and leaves all factors untouched.
			switch (samplingType)
			{
				case CorrectionSamplingType.October2007:
					{
						_correctionFactorAssigners = new ICorrectionFactorAssigner[]
						{
						_volumeCalibrator,
						_heightCalibrator
						};
						break;
					}
				case CorrectionSamplingType.TreatmentUnitOnly:
					{
						_correctionFactorAssigners = new ICorrectionFactorAssigner[]
						{
						new TreatmentUnitCalibrator(_tUnitVolumeQuotas, _calibrationLimit),
						new TreatmentUnitCalibrator(_tUnitHeightQuotas, _calibrationLimit)
						};
						break;
					}
				case CorrectionSamplingType.TreatmentUnitStratumHybrid:
					{
						_correctionFactorAssigners = new ICorrectionFactorAssigner[]
						{
						new CombinedCalibrator<int>(_tUnitVolumeQuotas, _stratumVolumeQuotas, _calibrationLimit),
						new CombinedCalibrator<int>(_tUnitHeightQuotas, _stratumHeightQuotas, _calibrationLimit)
						};
						break;
					}
				case CorrectionSamplingType.TreatmentUnitAreaHybrid:
					{
						_correctionFactorAssigners = new ICorrectionFactorAssigner[]
						{
						new CombinedCalibrator<int>(_tUnitVolumeQuotas, _areaVolumeQuotas, _calibrationLimit),
						new CombinedCalibrator<int>(_tUnitHeightQuotas, _areaHeightQuotas, _calibrationLimit)
						};
						break;
					}
				default:
					{
						_correctionFactorAssigners = new ICorrectionFactorAssigner[0];
						break;
					}
			}
			// Each assigner writes the unit's factor for its own CorrectionType, so volume and
			// height assigners do not overwrite each other.
			foreach (InventoryTreatmentUnit tunit in _tUnitVolumeQuotas.Keys)
			{
				foreach (SpeciesGroupCode speciesCollection in SpeciesCollection.Keys)
				{
					foreach (ICorrectionFactorAssigner assigner in _correctionFactorAssigners)
					{
						tunit.GetCorrectionFactor(assigner.CorrectionType, speciesCollection).CorrectionFactor = assigner.GetCorrectionFactor(tunit, speciesCollection);
					}
				}
			}
			// Writes the same factors again and also records each assigner's source label in
			// _sourceLevel for the assignment report.
			foreach (InventoryTreatmentUnit tunit in _tUnitVolumeQuotas.Keys)
			{
				foreach (SpeciesGroupCode speciesCollection in SpeciesCollection.Keys)
				{
					foreach (ICorrectionFactorAssigner assigner in _correctionFactorAssigners)
					{
						double corrFactor = assigner.GetCorrectionFactor(tunit, speciesCollection);
						tunit.GetCorrectionFactor(assigner.CorrectionType, speciesCollection).CorrectionFactor = corrFactor;
						_sourceLevel[(tunit, speciesCollection, assigner.CorrectionType)] = assigner.GetSourceLevel(tunit, speciesCollection);
					}
				}
			}
		}

		/// <summary>
		/// Trees without a positive Soderberg volume are left out of all volume estimators.
		/// </summary>
		private static bool includeVolume(InventorySampleTree sampleTree)
		{
			return sampleTree.TreeVolumeSoderberg > 0;
		}

		/// <summary>
		/// Trees without a positive model height are left out of all height estimators.
		/// </summary>
		private static bool includeHeight(InventorySampleTree sampleTree)
		{
			return sampleTree.CalculatedHeight > 0;
		}

		/// <summary>
		/// Volume terms are weighted by inclusion probability, so each key's ratio is summed
		/// weighted Brandel volume over summed weighted Soderberg volume.
		/// </summary>
		private static double getVolumeNumerator(InventorySampleTree sampleTree)
		{
			return sampleTree.TreeVolumeBrandel / sampleTree.PInclusion;
		}

		private static double getVolumeDenominator(InventorySampleTree sampleTree)
		{
			return sampleTree.TreeVolumeSoderberg / sampleTree.PInclusion;
		}

		/// <summary>
		/// Height terms are weighted by basal area and inclusion probability. Example: basal area
		/// 0.05, measured 20, model 18 and PInclusion 0.01 give 100 over 90. A missing measured
		/// height counts as 0 in the numerator while the tree still adds to the denominator.
		/// </summary>
		private static double getHeightNumerator(InventorySampleTree sampleTree)
		{
			return sampleTree.BasalArea * sampleTree.Height.GetValueOrDefault() / sampleTree.PInclusion;
		}

		private static double getHeightDenominator(InventorySampleTree sampleTree)
		{
			return sampleTree.BasalArea * sampleTree.CalculatedHeight / sampleTree.PInclusion;
		}

		private static InventoryTreatmentUnit getTreatmentUnit(InventoryTreatmentUnit treatmentUnit)
		{
			return treatmentUnit;
		}

		private static int getStratum(InventoryTreatmentUnit treatmentUnit)
		{
			return treatmentUnit.MockStratumId;
		}

		/// <summary>
		/// Every unit maps to key 0, forming one area-wide group.
		/// </summary>
		private static int getArea(InventoryTreatmentUnit treatmentUnit)
		{
			return 0;
		}

		/// <summary>
		/// Delegate shapes passed to SampleTreeCalculator: a per-tree term, an inclusion filter and
		/// a key selector.
		/// </summary>
		private delegate double getValue(InventorySampleTree sampleTree);
		private delegate bool shouldInclude(InventorySampleTree sampleTree);
		private delegate T getIndex<T>(InventoryTreatmentUnit treatmentUnit);

		/// <summary>
		/// The contract CalculateCalibrationQuotients writes through: a factor and a source label
		/// per unit and species for one CorrectionType.
		/// </summary>
		private interface ICorrectionFactorAssigner
		{
			double GetCorrectionFactor(InventoryTreatmentUnit treatmentUnit, SpeciesGroupCode species);
			string GetSourceLevel(InventoryTreatmentUnit treatmentUnit, SpeciesGroupCode species);
			CorrectionType CorrectionType { get; }
		}

		/// <summary>
		/// Ratio-of-sums estimator grouped by a key of type T and by species group, with counts and
		/// standard errors. Everything is computed once in the constructor.
		/// </summary>
		private class SampleTreeCalculator<T> : ICorrectionFactorAssigner
		{
			private CorrectionType _correctionType;
			/// <summary>
			/// Per key, one value per species group. SpeciesCollection is indexed both by
			/// SpeciesGroupCode and by its int cast.
			/// </summary>
			private Dictionary<T, SpeciesCollection> _average;
			/// <summary>
			/// Per key, counts in arrays sized SpeciesCollection.Keys.Length and indexed by the int
			/// value of the species group.
			/// </summary>
			private Dictionary<T, int[]> _count;
			private Dictionary<T, double[]> _standardErrors;
			private getIndex<T> _getIndex;

			public IEnumerable<T> Keys => _average.Keys;

			/// <summary>
			/// Indexes the dictionary directly, so an unknown key throws KeyNotFoundException.
			/// Count returns 0 and StandardError returns NaN in that case.
			/// </summary>
			public double Average(T t, SpeciesGroupCode s)
			{
				return _average[t][s];
			}

			public int Count(T t, SpeciesGroupCode s)
			{
				if (!_count.TryGetValue(t, out var counts))
					return 0;
				return counts[(int)s];
			}

			public double StandardError(T t, SpeciesGroupCode s)
			{
				if (_standardErrors == null || !_standardErrors.ContainsKey(t))
					return double.NaN;
				return _standardErrors[t][(int)s];
			}

			public T GetIndex(InventoryTreatmentUnit treatmentUnit)
			{
				return _getIndex(treatmentUnit);
			}

			/// <summary>
			/// The first pass sums numerator and denominator terms and counts included trees per
			/// key and species; keys exist only where at least one tree passed the filter. The
			/// second pass turns sums into ratios, using 1.0 where a species has no trees. Example:
			/// numerator terms 100 and 120 with denominator terms 90 and 110 give 220 / 200 = 1.1.
			/// </summary>
			public SampleTreeCalculator(CorrectionType correctionType, IList<InventorySampleTree> sampleTrees, getValue calculateNumerator, getValue calculateDenominator, getIndex<T> getIndex, shouldInclude shouldInclude)
			{
				_correctionType = correctionType;
				_getIndex = getIndex;
				var numerator = new Dictionary<T, SpeciesCollection>();
				var denominator = new Dictionary<T, SpeciesCollection>();
				_average = new Dictionary<T, SpeciesCollection>();
				_count = new Dictionary<T, int[]>();
				_standardErrors = new Dictionary<T, double[]>();

				foreach (var sampleTree in sampleTrees)
				{
					if (shouldInclude(sampleTree))
					{
						// The key comes from the tree's reference unit's treatment unit, so one
						// tree list can be grouped by unit, stratum or area.
						var key = _getIndex(sampleTree.ReferenceUnit.InventoryTreatmentUnit);
						var speciesIndex = (int)SpeciesCodeConverter.GetSpeciesGroupCode(sampleTree.Species);
						if (!_average.ContainsKey(key))
						{
							_average.Add(key, new SpeciesCollection());
							numerator.Add(key, new SpeciesCollection());
							denominator.Add(key, new SpeciesCollection());
							_count.Add(key, new int[SpeciesCollection.Keys.Length]);
							_standardErrors.Add(key, new double[SpeciesCollection.Keys.Length]);
						}
						numerator[key][speciesIndex] += calculateNumerator(sampleTree);
						denominator[key][speciesIndex] += calculateDenominator(sampleTree);
						_count[key][speciesIndex]++;
					}
				}

				foreach (var index in _average.Keys)
				{
					foreach (var species in SpeciesCollection.Keys)
					{
						int count = _count[index][(int)species];
						double average;
						if (count > 0)
						{
							// A ratio of sums, not a mean of per-tree ratios.
							average = numerator[index][(int)species] / denominator[index][(int)species];
						}
						else
						{
							average = 1.0;
						}
						_average[index][(int)species] = average;
						if (count > 1)
						{
							var ys = new List<double>();
							var xs = new List<double>();
							// Per-tree terms are collected again by rescanning the full list with
							// the same filter, key and species tests as the first pass.
							foreach (var sampleTree in sampleTrees.Where(t => shouldInclude(t) && EqualityComparer<T>.Default.Equals(getIndex(t.ReferenceUnit.InventoryTreatmentUnit), index) && SpeciesCodeConverter.GetSpeciesGroupCode(t.Species) == species))
							{
								xs.Add(calculateNumerator(sampleTree));
								ys.Add(calculateDenominator(sampleTree));
							}
							double sumX2 = xs.Sum(x => x * x);
							double sumY2 = ys.Sum(y => y * y);
							double sumXY = ys.Zip(xs, (y, x) => y * x).Sum();
							// This is the residual variance of the ratio estimator: sum over trees
							// of (x - R*y)^2 / (n-1). Here x is the numerator term and y the
							// denominator term.
							double variance = (sumX2 + average * average * sumY2 - 2 * average * sumXY) / (count - 1);
							double sumY = ys.Sum();
							// SE is sqrt(variance * n) / sum of denominators. For the two-tree
							// example, the residuals 1 and -1 give variance 2, so SE = 2 / 200 =
							// 0.01.
							_standardErrors[index][(int)species] = (Math.Sqrt(variance) * Math.Sqrt(count)) / sumY;
						}
						else
						{
							_standardErrors[index][(int)species] = double.NaN;
						}
					}
				}
			}

			/// <summary>
			/// Returns the key's ratio when it exceeds double.Epsilon, and 1.0 otherwise, including
			/// for keys with no included trees.
			/// </summary>
			public double GetCorrectionFactor(InventoryTreatmentUnit treatmentUnit, SpeciesGroupCode species)
			{
				var key = _getIndex(treatmentUnit);
				if (_average.ContainsKey(key))
				{
					if (_average[key][species] > double.Epsilon)
					{
						return _average[key][species];
					}
				}
				return 1.0;
			}

			/// <summary>
			/// Labels by key type: unit-keyed estimators report TreatmentUnit. Int-keyed ones
			/// report Area for key 0 and Stratum otherwise, so a unit with MockStratumId 0 is
			/// labelled Area even by a stratum estimator.
			/// </summary>
			public string GetSourceLevel(InventoryTreatmentUnit treatmentUnit, SpeciesGroupCode species)
			{
				if (typeof(T) == typeof(InventoryTreatmentUnit))
				{
					return "TreatmentUnit";
				}
				else if (typeof(T) == typeof(int))
				{
					if (_getIndex(treatmentUnit).Equals(0))
					{
						return "Area";
					}
					else
					{
						return "Stratum";
					}
				}
				return "Unknown";
			}

			public CorrectionType CorrectionType => _correctionType;
		}

		/// <summary>
		/// Blends the unit ratio with another level's ratio as if the unit had
		/// nrOfSampleTreesNeeded trees, with the missing ones taking the other level's value.
		/// </summary>
		private class CombinedCalibrator<T> : ICorrectionFactorAssigner
		{
			private SampleTreeCalculator<InventoryTreatmentUnit> _treatmentUnitCalculator;
			private SampleTreeCalculator<T> _otherCalculator;
			private int _nrOfSampleTreesNeeded;

			public CombinedCalibrator(SampleTreeCalculator<InventoryTreatmentUnit> treatmentUnitCalculator, SampleTreeCalculator<T> otherCalculator, int nrOfSampleTreesNeeded)
			{
				_treatmentUnitCalculator = treatmentUnitCalculator;
				_otherCalculator = otherCalculator;
				_nrOfSampleTreesNeeded = nrOfSampleTreesNeeded;
			}

			/// <summary>
			/// Example: limit 10, four unit trees, unit ratio 1.2 and other ratio 1.05 give (4.8 +
			/// 6.3) / 10 = 1.11. With no unit trees the result is the other ratio.
			/// </summary>
			public double GetCorrectionFactor(InventoryTreatmentUnit treatmentUnit, SpeciesGroupCode species)
			{
				int countTU = _treatmentUnitCalculator.Count(treatmentUnit, species);
				if (countTU >= _nrOfSampleTreesNeeded)
				{
					return _treatmentUnitCalculator.Average(treatmentUnit, species);
				}
				return ((countTU * _treatmentUnitCalculator.Average(treatmentUnit,
					 species)) + ((_nrOfSampleTreesNeeded - countTU) *
					 _otherCalculator.Average(_otherCalculator.GetIndex(treatmentUnit), species))) /
					 _nrOfSampleTreesNeeded;
			}

			/// <summary>
			/// The label follows the same count test as GetCorrectionFactor, plus "Other" when the
			/// unit has no trees.
			/// </summary>
			public string GetSourceLevel(InventoryTreatmentUnit tu, SpeciesGroupCode s)
			{
				int countTU = _treatmentUnitCalculator.Count(tu, s);
				if (countTU >= _nrOfSampleTreesNeeded)
				{
					return "TreatmentUnit";
				}
				else if (countTU == 0)
				{
					return "Other";
				}
				else
				{
					return "Weighted TU + Other";
				}
			}

			public CorrectionType CorrectionType => _treatmentUnitCalculator.CorrectionType;
		}

		/// <summary>
		/// Precomputes, at construction, one factor and one source label per unit key and species,
		/// using a fallback chain chosen by sampling type.
		/// </summary>
		private class AreaCalibrator : ICorrectionFactorAssigner
		{
			private Dictionary<InventoryTreatmentUnit, SpeciesCollection> _values;
			private readonly Dictionary<(InventoryTreatmentUnit, SpeciesGroupCode), string> _source;
			private CorrectionType _correctionType;

			public AreaCalibrator(SampleTreeCalculator<InventoryTreatmentUnit> treatmentUnitCalculator, SampleTreeCalculator<int> strataCalculator, SampleTreeCalculator<int> areaCalculator, CorrectionSamplingType samplingType, int nrOfSampleTreesNeeded)
			{
				_correctionType = treatmentUnitCalculator.CorrectionType;
				_values = new Dictionary<InventoryTreatmentUnit, SpeciesCollection>();
				_source = new Dictionary<(InventoryTreatmentUnit, SpeciesGroupCode), string>();
				foreach (InventoryTreatmentUnit tunit in treatmentUnitCalculator.Keys)
				{
					SpeciesCollection speciesCollection = new SpeciesCollection();
					int stratumID;
					// Uses the stand's stratum number when the chain of stand objects is present,
					// and MockStratumId otherwise.
					if (tunit?.Stand?.StratumStandObject?.Stratum != null)
					{
						stratumID = tunit.Stand.StratumStandObject.Stratum.StratumNo;
					}
					else
					{
						stratumID = tunit.MockStratumId;
					}
					_values.Add(tunit, speciesCollection);
					foreach (SpeciesGroupCode s in SpeciesCollection.Keys)
					{
						var countTU = treatmentUnitCalculator.Count(tunit, s);
						speciesCollection[s] = 1.0;
						string source = "None";
						// Fallback chain: the unit ratio alone when the unit has enough trees.
						// Otherwise the blend with the stratum, then with the area, then with 1.0
						// when the unit has any trees, and finally 1.0. Example of the last blend:
						// limit 5, two trees, ratio 1.3 give (2.6 + 3) / 5 = 1.12.
						if (samplingType == CorrectionSamplingType.October2007)
						{

							if (countTU >= nrOfSampleTreesNeeded)
							{
								speciesCollection[s] = treatmentUnitCalculator.Average(tunit, s);
								source = "TreatmentUnit";
							}
							else if (strataCalculator.Count(stratumID, s) >= nrOfSampleTreesNeeded)
							{
								speciesCollection[s] = ((countTU * treatmentUnitCalculator.Average(tunit, s)) + ((nrOfSampleTreesNeeded - countTU) * strataCalculator.Average(stratumID, s))) / nrOfSampleTreesNeeded;
								if (countTU == 0)
								{
									source = "Stratum";
								}
								else
								{
									source = "Weighted TU + Stratum";
								}
							}
							else if (areaCalculator.Count(0, s) >= nrOfSampleTreesNeeded)
							{
								speciesCollection[s] = ((countTU * treatmentUnitCalculator.Average(tunit, s)) + ((nrOfSampleTreesNeeded - countTU) * areaCalculator.Average(0, s))) / nrOfSampleTreesNeeded;
								if (countTU == 0)
								{
									source = "Area";
								}
								else
								{
									source = "Weighted TU + Area";
								}
							}
							else if (countTU > 0)
							{
								speciesCollection[s] = ((countTU * treatmentUnitCalculator.Average(tunit, s)) + ((nrOfSampleTreesNeeded - countTU) * 1.0)) / nrOfSampleTreesNeeded;
								source = "Weighted TU + Default(1.0)";
							}
							else
							{
								speciesCollection[s] = 1.0;
							}
						}
						else if (samplingType == CorrectionSamplingType.TreatmentUnitOnly)
						{
							if (countTU >= nrOfSampleTreesNeeded)
							{
								speciesCollection[s] = treatmentUnitCalculator.Average(tunit, s);
								source = "TreatmentUnit";
							}
							else
							{
								speciesCollection[s] = 1.0;
							}
							break;
						}
						else if (samplingType == CorrectionSamplingType.TreatmentUnitStratumHybrid)
						{
							// Only the stratum count is tested here; below the limit the factor is
							// 1.0.
							if (strataCalculator.Count(stratumID, s) >= nrOfSampleTreesNeeded)
							{
								speciesCollection[s] = ((countTU * treatmentUnitCalculator.Average(tunit, s)) + ((nrOfSampleTreesNeeded - countTU) * strataCalculator.Average(stratumID, s))) / nrOfSampleTreesNeeded;
								if (countTU == 0)
								{
									source = "Stratum";
								}
								else
								{
									source = "Weighted TU + Stratum";
								}
							}
							else
							{
								speciesCollection[s] = 1.0;
							}
						}
						else if (samplingType == CorrectionSamplingType.TreatmentUnitAreaHybrid)
						{
							// Only the area count is tested here; below the limit the factor is
							// 1.0.
							if (areaCalculator.Count(0, s) >= nrOfSampleTreesNeeded)
							{
								speciesCollection[s] = ((countTU * treatmentUnitCalculator.Average(tunit, s)) + ((nrOfSampleTreesNeeded - countTU) * areaCalculator.Average(0, s))) / nrOfSampleTreesNeeded;
								if (countTU == 0)
								{
									source = "Stratum";
								}
								else
								{
									source = "Weighted TU + Area";
								}
							}
							else
							{
								speciesCollection[s] = 1.0;
							}
						}
						// The label is stored even when it stays "None".
						_source[(tunit, s)] = source;
					}
				}
			}

			/// <summary>
			/// Returns the precomputed factor, or 1.0 for units it never saw or for values not
			/// above double.Epsilon.
			/// </summary>
			public double GetCorrectionFactor(InventoryTreatmentUnit treatmentUnit, SpeciesGroupCode species)
			{
				if (_values.ContainsKey(treatmentUnit))
				{
					if (_values[treatmentUnit][species] > double.Epsilon)
					{
						return _values[treatmentUnit][species];
					}
				}
				return 1.0;
			}

			public string GetSourceLevel(InventoryTreatmentUnit tu, SpeciesGroupCode s)
			{
				if (!_source.TryGetValue((tu, s), out var source)) return "None";
				return source;
			}

			public CorrectionType CorrectionType => _correctionType;
		}

		/// <summary>
		/// Uses a unit's own ratio only when it has at least the limit of trees, and 1.0 otherwise.
		/// </summary>
		private class TreatmentUnitCalibrator : ICorrectionFactorAssigner
		{
			private readonly SampleTreeCalculator<InventoryTreatmentUnit> _calculator;
			private readonly int _nrOfSampleTreesNeeded;

			public TreatmentUnitCalibrator(SampleTreeCalculator<InventoryTreatmentUnit> calculator, int nrOfSampleTreesNeeded)
			{
				_calculator = calculator;
				_nrOfSampleTreesNeeded = nrOfSampleTreesNeeded;
			}

			public double GetCorrectionFactor(InventoryTreatmentUnit treatmentUnit, SpeciesGroupCode species)
			{
				if (_calculator.Count(treatmentUnit, species) >= _nrOfSampleTreesNeeded)
				{
					return _calculator.Average(treatmentUnit, species);
				}
				return 1.0;
			}

			public string GetSourceLevel(InventoryTreatmentUnit tu, SpeciesGroupCode s)
			{
				// The same count test as GetCorrectionFactor, so the label is "None" exactly when
				// 1.0 was returned for lack of trees.
				if (_calculator.Count(tu, s) < _nrOfSampleTreesNeeded) return "None";
				return "TreatmentUnit";
			}

			public CorrectionType CorrectionType => _calculator.CorrectionType;
		}
	}
}
