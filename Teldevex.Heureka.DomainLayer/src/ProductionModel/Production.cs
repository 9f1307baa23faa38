/*
 * The production model of one control category: the models the production model control table
 * names (tree growth, stand growth, heights, ages, volume, sapling diameter and height growth,
 * mortality, biomass), built once, and the Assign methods through which the treatment unit engine,
 * the regeneration simulators and the age initializer apply them to a prediction unit.
 *
 * Rules kept here, all from what the callers and the models say:
 * - Low-productive land (NystromCoefficients.IsLowProductive) uses the Nyström low-production
 *   models for growth, height, age and age to breast height; other land uses the table's models.
 * - Heights and volumes of trees are the model values times the treatment unit's calculated
 *   correction factor of the tree's species (overstorey and retained trees use their own
 *   factors; 1 where none is stored). In period 0, measured heights are kept when the table's
 *   InitialHeightSource is FromDatabase; after growth such a tree keeps its ratio to the height
 *   model (TreeHeightBase), without the unit's factor.
 * - Growth after thinning (Elfving thinning effect, when IncludeThinningEffect is on) and the
 *   user's basal area growth factors scale the basal-area growth of each tree.
 * - Crown length is the relative crown length of TreeCrownLength times the tree height; crown
 *   diameter comes from TreeCrownDiameter.
 * Missing models are not replaced: ingrowth other than None, bark thickness and sapling damage
 * have no model in the program (see GetIngrowth, AssignBarkThickness, AssignPlantDamage).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.DomainLayer.Biomass;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.DeadWoodModel;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ProductionModel.LowProductive;
using Teldevex.Heureka.DomainLayer.ProductionModel.Mortality;
using Teldevex.Heureka.DomainLayer.ProductionModel.Storm;
using Teldevex.Heureka.DomainLayer.ProductionModel.YoungStand;
using Teldevex.Heureka.DomainLayer.TreatmentModel;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Regeneration;
using Teldevex.Heureka.DomainLayer.TreeWoodPropertyModel;

namespace Teldevex.Heureka.DomainLayer.ProductionModel
{
    public class Production
    {
        private readonly IControlCategory _controlCategory;
        private MortalityManager _mortalityManager;
        private MortalityNatureConservation _mortalityNatureConservation;
        private BiomassCalculator _biomassCalculator;
        private readonly TreeCrownLength _crownLength = new TreeCrownLength();
        private readonly SaplingVolume _saplingVolume = new SaplingVolume();

        private ITreeGrowth _lowProdTreeGrowth;
        private ITreeHeight _lowProdTreeHeight;
        private ITreeAge _lowProdTreeAge;
        private IAgeToBreastHeight _lowProdAgeToBreastHeight;

        public Production(IControlCategory controlCategory)
        {
            _controlCategory = controlCategory ?? throw new ArgumentNullException(nameof(controlCategory));
            ProdModControlTable = controlCategory.GetControlTable<ProductionModelControlTable>();
            if (ProdModControlTable == null)
            {
                throw new ArgumentException("Production Model Control Table not defined");
            }
            TrmtModelControlTable = controlCategory.GetControlTable<TreatmentModelControlTable>();

            TreeGrowthFunction = ProdModControlTable.ConstructTreeGrowthModel(controlCategory);
            StandGrowthFunction = ProdModControlTable.ConstructStandGrowthModel(controlCategory);
            InitialHeightFunction = ProdModControlTable.ConstructInitialHeightModel(controlCategory);
            GrowthHeightFunction = ProdModControlTable.ConstructGrowthHeightModel(controlCategory);
            TreeAgeFunction = ProdModControlTable.ConstructTreeAgeModel(controlCategory);
            AgeToBreastHeightFunction = ProdModControlTable.ConstructAgeToBreastHeightModel(controlCategory);
            VolumeFunction = ProdModControlTable.ConstructVolumeModel(controlCategory);
            PlantDiameterFunction = ProdModControlTable.ConstructSaplingDiameterModel(controlCategory);
            PlantHeightGrowthFunction = ProdModControlTable.SaplingHeightGrowthModel == SaplingHeightGrowthModelType.ElfvingHugin
                ? (ISaplingHeightGrowth)new SaplingHeightGrowthElfving(TrmtModelControlTable)
                : new SaplingHeightGrowth();
        }

        #region Models and settings

        public ProductionModelControlTable ProdModControlTable { get; }

        public TreatmentModelControlTable TrmtModelControlTable { get; }

        public ITreeGrowth TreeGrowthFunction { get; }

        public IStandGrowth StandGrowthFunction { get; }

        public ITreeHeight InitialHeightFunction { get; }

        public ITreeHeight GrowthHeightFunction { get; }

        public ITreeAge TreeAgeFunction { get; }

        public IAgeToBreastHeight AgeToBreastHeightFunction { get; }

        public TreeVolumeBase VolumeFunction { get; }

        public ISaplingDiameter PlantDiameterFunction { get; }

        public ISaplingHeightGrowth PlantHeightGrowthFunction { get; }

        /// <summary>
        /// The bark thickness model; the program has none, so bark thickness stays as
        /// recorded until one is set.
        /// </summary>
        public IBarkThickness BarkThicknessFunction { get; set; }

        /// <summary>
        /// The biomass model of established trees (Marklund 1988 unless another is set).
        /// </summary>
        public IBiomassEstablishedForest BiomassFunction
        {
            get { return _biomassFunction ?? (_biomassFunction = new BioMassNormalForestMarklund()); }
            set
            {
                _biomassFunction = value;
                _biomassCalculator = null;
            }
        }
        private IBiomassEstablishedForest _biomassFunction;

        /// <summary>
        /// True when the growth height model derives the height from the tree's current state
        /// (diameter and age), so interpolation between periods keeps the heights of trees.
        /// </summary>
        public bool ContinuousHeightFunction => GrowthHeightFunction is TreeHeightBase;

        public bool CalibrateAge => ProdModControlTable.CalibrateAgeYoungStands;

        public bool UseStandGrowth => StandGrowthFunction != null && !(StandGrowthFunction is StandGrowthNone);

        public bool UseIngrowth => ProdModControlTable.IngrowthModel != IngrowthModelType.None;

        public bool UseMortality => ProdModControlTable.MortalityModel != MortalityImplementationType.None && ProdModControlTable.AdjustmentFactors.MortalityFactorSettings.UseCorrectionFactor();

        private MortalityManager mortalityManager => _mortalityManager ?? (_mortalityManager = new MortalityManager(_controlCategory));

        private MortalityNatureConservation mortalityNatureConservation =>
            _mortalityNatureConservation ?? (_mortalityNatureConservation = new MortalityNatureConservation(ProdModControlTable));

        private BiomassCalculator biomassCalculator => _biomassCalculator ?? (_biomassCalculator = new BiomassCalculator(BiomassFunction));

        private static bool isLowProductive(PredictionUnit p) => p.TreatmentUnit != null && NystromCoefficients.IsLowProductive(p.TreatmentUnit);

        private ITreeGrowth treeGrowthFor(PredictionUnit p) =>
            isLowProductive(p) ? (_lowProdTreeGrowth ?? (_lowProdTreeGrowth = new TreeGrowthLowProdNystrom())) : TreeGrowthFunction;

        private ITreeHeight treeHeightFor(PredictionUnit p, bool initial) =>
            isLowProductive(p) ? (_lowProdTreeHeight ?? (_lowProdTreeHeight = new TreeHeightLowProdNystrom()))
                : initial ? InitialHeightFunction : GrowthHeightFunction;

        private ITreeAge treeAgeFor(PredictionUnit p) =>
            isLowProductive(p) ? (_lowProdTreeAge ?? (_lowProdTreeAge = new TreeAgeLowProdNystrom())) : TreeAgeFunction;

        private IAgeToBreastHeight ageToBreastHeightFor(PredictionUnit p) =>
            isLowProductive(p) ? (_lowProdAgeToBreastHeight ?? (_lowProdAgeToBreastHeight = new LowProdAgeToBh())) : AgeToBreastHeightFunction;

        #endregion

        #region Growth

        public void AssignTreeGrowth(PredictionUnit p)
        {
            AssignTreeGrowth(p, p.Trees.TreesAndIngrownTrees);
        }

        public void AssignTreeGrowth(PredictionUnit p, IEnumerable<Tree> trees)
        {
            var model = treeGrowthFor(p);
            model.SetupForPredictionUnit(p);
            foreach (var t in trees)
            {
                t.Growth = (float)Math.Max(0.0, model.GetTreeGrowth(t));
            }
        }

        public void AssignTreeGrowth(PredictionUnit p, Tree t)
        {
            AssignTreeGrowth(p, new[] { t });
        }

        /// <summary>
        /// Lets the stand growth model scale the single-tree growth of the unit to the growth of
        /// the whole stand.
        /// </summary>
        public void CalibrateTreeGrowthWithWholeStandModel(PredictionUnit p)
        {
            if (UseStandGrowth && StandGrowthFunction.IsApplicable(p))
            {
                StandGrowthFunction.AdjustTreeGrowth(p);
            }
        }

        public void CalibrateTreeGrowthWithWholeStandModel(PredictionUnit p, Tree t)
        {
            if (UseStandGrowth && StandGrowthFunction.IsApplicable(p))
            {
                StandGrowthFunction.AdjustTreeGrowth(p, t);
            }
        }

        /// <summary>
        /// The factor (at least 1) by which a recent thinning raises the basal-area growth of the
        /// unit (Elfving); 1 when the table leaves the thinning effect out.
        /// </summary>
        public double GetThinningEffect(PredictionUnit p)
        {
            if (!ProdModControlTable.IncludeThinningEffect || p.Trees.After.BasalArea <= double.Epsilon)
            {
                return 1.0;
            }
            return new ThinningEffectElfving(p, true).ThinningEffect;
        }

        /// <summary>
        /// Scales the basal-area growth of each tree by the thinning effect and the user's basal
        /// area growth factor of its species group for the current period; the diameter growth is
        /// then the growth that gives the scaled basal area.
        /// </summary>
        public static void AdjustTreeGrowthWithAdjustmentFactors(PredictionUnit p, double thinningEffect, AdjustmentFactorsSettings basalAreaGrowthFactors)
        {
            int period = p.TreatmentUnit.CurrentPeriod;
            double effect = thinningEffect > 0 ? thinningEffect : 1.0;
            foreach (Tree t in p.Trees.TreesAndIngrownTrees)
            {
                if (t.Growth <= 0f)
                {
                    continue;
                }
                double factor = effect * (basalAreaGrowthFactors?.GetAdjustmentValue(period, t.SpeciesGroup) ?? 1.0);
                if (Math.Abs(factor - 1.0) < 1e-12)
                {
                    continue;
                }
                double basalArea = BasalAreaConverter.DiameterToBasalArea(t.Diameter);
                double basalAreaGrowth = BasalAreaConverter.DiameterToBasalArea(t.Diameter + t.Growth) - basalArea;
                double newDiameter = BasalAreaConverter.BasalAreaToDiameter(basalArea + Math.Max(0.0, basalAreaGrowth * factor));
                // The diameter back from the basal area of a growth too small to count may fall a
                // rounding below the tree's own: no growth.
                t.Growth = (float)Math.Max(0.0, newDiameter - t.Diameter);
            }
        }

        /// <summary>
        /// New trees growing into the unit. The program has only the model None: with any
        /// other ingrowth model the simulation stops with a model error.
        /// </summary>
        public IList<Tree> GetIngrowth(PredictionUnit p)
        {
            if (!UseIngrowth)
            {
                return null;
            }
            throw new HeurekaModelErrorException(string.Format(
                "The ingrowth model '{0}' is not available; set the ingrowth model of the production model control table to None.",
                ProdModControlTable.IngrowthModel));
        }

        /// <summary>
        /// Per species, the probability of ingrowth, the number of ingrowth trees and their diameter
        /// in a prediction unit (the spatial model's cells); as GetIngrowth, only the model None.
        /// </summary>
        public void GetIngrowth(PredictionUnit p, out SpeciesCollection probabilities, out SpeciesCollection trees, out SpeciesCollection sizes)
        {
            GetIngrowth(p);
            probabilities = new SpeciesCollection();
            trees = new SpeciesCollection();
            sizes = new SpeciesCollection();
        }

        // The effect of fertilization on growth (FertilizationGrowth, called by Fertilizer) is not
        // in the program.
        #endregion

        #region Heights, ages and volumes

        public void AssignInitialTreeHeights(PredictionUnit p, IEnumerable<Tree> trees)
        {
            var model = treeHeightFor(p, true);
            model.SetupForPredictionUnit(p);
            bool keepMeasured = ProdModControlTable.InitialHeightSource == InitialSource.FromDatabase;
            foreach (var t in trees)
            {
                if (keepMeasured && !t.IsInitialHeightNull() && t.InitialHeight > 0f)
                {
                    t.Height = t.InitialHeight;
                    continue;
                }
                t.Height = (float)(model.GetTreeHeight(t) * heightCorrection(p.TreatmentUnit, t));
            }
        }

        public void AssignGrowthTreeHeights(PredictionUnit p, double periodLength = 5.0)
        {
            var model = treeHeightFor(p, false);
            model.SetupForPredictionUnit(p);
            bool keepMeasured = ProdModControlTable.InitialHeightSource == InitialSource.FromDatabase;
            foreach (Tree t in p.Trees.TreesAndIngrownTrees)
            {
                // A tree measured in period 0 grows from its own height, as it was kept there: no
                // unit correction factor.
                double correction = keepMeasured && !t.IsInitialHeightNull() && t.InitialHeight > 0f ? 1.0 : heightCorrection(p.TreatmentUnit, t);
                t.Height = (float)(model.GetTreeHeight(t, periodLength) * correction);
            }
        }

        public void AssignAgeToBreastHeight(PredictionUnit p)
        {
            var model = ageToBreastHeightFor(p);
            model.SetupForPredictionUnit(p);
            model.AssignYears(p.SiteData);
            foreach (Tree t in p.Trees)
            {
                t.AgeToBH = (float)p.SiteData.AgeToBH[t.SpeciesGroup];
            }
        }

        /// <summary>
        /// Breast-height ages of trees: the recorded age where there is one, else the age model's.
        /// </summary>
        public void AssignTreeAge(PredictionUnit p, IEnumerable<Tree> trees)
        {
            var model = treeAgeFor(p);
            model.SetupForPredictionUnit(p);
            foreach (var t in trees)
            {
                float age = !t.IsInitialAgeNull() && t.InitialAge > 0f && p.TreatmentUnit.CurrentPeriod == 0
                    ? t.InitialAge
                    : (float)model.GetTreeAge(t);
                t.CalculationAgeBH = age;
                t.AgeBH = age;
            }
        }

        public void AssignTreeVolume(PredictionUnit p)
        {
            VolumeFunction.SetupForPredictionUnit(p);
            foreach (Tree t in p.Trees.TreesAndIngrownTrees)
            {
                t.Volume = t.Height > 0f
                    ? (float)(VolumeFunction.GetTreeVolume(t) * volumeCorrection(p.TreatmentUnit, t))
                    : 0f;
            }
        }

        public void AssignInitialDeadTreeVolume(PredictionUnit p)
        {
            if (p.TreatmentUnit == null || !p.TreatmentUnit.HasDeadTrees)
            {
                return;
            }
            foreach (var deadTree in p.DeadTrees)
            {
                deadTree.Volume = (float)DeadTreeVolume.CalculateVolumeWithoutLogLength(deadTree);
            }
        }

        /// <summary>
        /// Bark thickness at breast height (mm double bark) from BarkThicknessFunction. The
        /// program holds no bark thickness model, so without one the recorded values are kept.
        /// </summary>
        public void AssignBarkThickness(PredictionUnit p)
        {
            if (BarkThicknessFunction == null)
            {
                return;
            }
            foreach (Tree t in p.Trees.TreesAndIngrownTrees)
            {
                t.BarkThickness = (float)BarkThicknessFunction.GetBarkThickness(t);
            }
        }

        public static double GetDominantHeight(TreatmentUnit treatmentUnit)
        {
            return treatmentUnit.Before.DominantHeight;
        }

        private static double heightCorrection(TreatmentUnit tu, Tree t)
        {
            var factor = correctionFactorOf(tu, t);
            return factor == null || factor.CorrFactorHeightCalculated <= 0 ? 1.0 : factor.CorrFactorHeightCalculated;
        }

        private static double volumeCorrection(TreatmentUnit tu, Tree t)
        {
            var factor = correctionFactorOf(tu, t);
            return factor == null || factor.CorrFactorVolumeCalculated <= 0 ? 1.0 : factor.CorrFactorVolumeCalculated;
        }

        private static CorrectionFactor correctionFactorOf(TreatmentUnit tu, Tree t)
        {
            if (tu == null)
            {
                return null;
            }
            CorrectionFactorDictionary factors = t.IsTypeOf(TreeType.Retained)
                ? tu.RetentionCorrectionFactors
                : t.IsTypeOf(TreeType.Overstorey | TreeType.SeedTree) ? tu.OverstoreyCorrectionFactors : tu.CorrectionFactors;
            return factors?.GetCorrectionFactor(t);
        }

        #endregion

        #region Saplings

        public void AssignSaplingDiameter(PredictionUnit p)
        {
            PlantDiameterFunction.AssignSaplingDiameter(p);
        }

        public void AssignPlantVolume(PredictionUnit p)
        {
            _saplingVolume.AssignVolume(p);
        }

        public void AssignSaplingVolume(Tree sapling)
        {
            _saplingVolume.AssignVolume(sapling);
        }

        public void AssignSaplingAge(PredictionUnit p, InitialSource initialSource, BreedingEffectCalculator breedingEffectCalculator = null)
        {
            SaplingAge.AssignSaplingAge(p, initialSource, breedingEffectCalculator, ageToBreastHeightFor(p));
        }

        public void AssignSaplingAge(PredictionUnit p, Tree sapling, BreedingEffectCalculator breedingEffectCalculator)
        {
            SaplingAge.AssignSaplingAge(p, sapling, breedingEffectCalculator, ageToBreastHeightFor(p));
        }

        public void AssignSaplingHeightGrowth(PredictionUnit p, RegenerationSpecification specification, double years)
        {
            PlantHeightGrowthFunction.AssignSaplingHeightGrowth(p, specification, years);
        }

        /// <summary>
        /// Damage of saplings over the period. The program holds no sapling damage model, so
        /// every sapling keeps the degree None that each new period starts with.
        /// </summary>
        public void AssignPlantDamage(PredictionUnit p, double years)
        {
        }

        /// <summary>
        /// Crop tree probabilities of the saplings of every prediction unit (Hugin), for the given
        /// recommended stems per hectare (1600 where none is given), and the main-sapling values of
        /// the units that follow from them.
        /// </summary>
        public static void AssignInitialCropTreeProbabilitiesAndMainSaplingValues(TreatmentUnit tu, double? recommendedStemsPerHa)
        {
            foreach (var p in tu.PredictionUnits)
            {
                if (p.Trees.SaplingsOnly.Count == 0)
                {
                    continue;
                }
                new CropTreeProbabilityHugin().SetCropTreeProbabilities(p.Trees.SaplingsOnly, recommendedStemsPerHa ?? 1600);
                p.Trees.UpdateBefore();
            }
        }

        #endregion

        #region Mortality

        public void AssignMortality(PredictionUnit p)
        {
            var trees = p.Trees.TreesAndIngrownTrees.Cast<ITree>().ToList();
            mortalityManager.AssignMortality(p, trees);
        }

        public void GetMortality(PredictionUnit p, Tree t, out double pOneTreeDies, out double propG, out double pTree)
        {
            mortalityManager.GetMortalityAgeNextPeriod(p, t, out pOneTreeDies, out propG, out pTree);
        }

        public void AssignMortalityStormFelling(PredictionUnit p, TreatmentData treatmentData)
        {
            new MortalityAfterStormFelling().AssignMortality(p, treatmentData);
        }

        /// <summary>
        /// Fixed mortality of trees left exposed in set-asides, in the years after the felling
        /// around them.
        /// </summary>
        public void AssignMortalityExposedNC(PredictionUnit p, int yearsSinceTreatment)
        {
            foreach (Tree t in p.Trees.TreesAndIngrownTrees)
            {
                mortalityNatureConservation.AssignMortalityForExposedTrees(t, yearsSinceTreatment);
            }
        }

        public void AssignAdditionalMortality(PredictionUnit p, double yearsFinalFellingApplicable)
        {
            foreach (Tree t in p.Trees.TreesAndIngrownTrees)
            {
                mortalityNatureConservation.AssignAdditionalMortality(t, yearsFinalFellingApplicable);
            }
        }

        #endregion

        #region Crowns and biomass

        public void AssignCrownDiameter(PredictionUnit p, int period)
        {
            double latitude = p.SiteData.Latitude;
            foreach (Tree t in p.Trees.TreesAndIngrownTrees)
            {
                t.CrownDiameterArray[period] = (float)TreeCrownDiameter.CrownDiameter(t.SpeciesGroup, t.DiameterArray[period], latitude);
            }
        }

        public void AssignCrownLength(PredictionUnit p, int period)
        {
            var trees = p.Trees.TreesAndIngrownTrees;
            double[] relative = _crownLength.GetRelativeTreeCrownLength(p, period);
            for (int i = 0; i < trees.Count && i < relative.Length; i++)
            {
                trees[i].CrownLengthArray[period] = (float)(Math.Max(0.0, relative[i]) * trees[i].HeightArray[period]);
            }
        }

        public void AssignBiomass(PredictionUnit p, int period)
        {
            biomassCalculator.CalculateBiomass(p, period);
        }

        public void AssignBiomass(PredictionUnit p)
        {
            AssignBiomass(p, p.TreatmentUnit.CurrentPeriod);
        }

        #endregion
    }
}
