using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using System;
using System.Collections.Generic;
using System.Linq;
using static Teldevex.Heureka.DomainLayer.Forest.TreeCollection;
using Teldevex.Heureka.BaseLayer.HeurekaMath;

namespace Teldevex.Heureka.DomainLayer.ProductionModel.YoungStand
{

    /// <summary>
    /// Auxilliary variabes for sapling height distribution calculations
    /// </summary>
    public class SaplingHeightAuxilliaryVariables
    {
        private double _TotalHeightSqr;
        private double _MeanHeight;

        /// <summary>
        /// Constructor
        /// </summary>
        private SaplingHeightAuxilliaryVariables()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="saplings">An InnerTreeCollection of saplings</param>
        public SaplingHeightAuxilliaryVariables(InnerTreeCollection saplings, bool before = true)
        {
            // Weights are stems × height, so the quotient below is a height-weighted mean height
            // (sum of n·h² over sum of n·h), not a plain stem-weighted mean.
            double stemCountSqrTotal = 0.0;
            _TotalHeightSqr = 0.0;
            _MeanHeight = 0.0;

            // Before selects which stem count is read from each tree, so the same collection
            // yields different means depending on that flag.
            foreach (Tree sapling in saplings)
            {
                double s = sapling.GetStems(before) * sapling.Height;
                stemCountSqrTotal += s;
                _TotalHeightSqr += s * sapling.Height;
            }

            // The two totals use different scale factors (0.001 and 0.0001), so MeanHeight carries
            // a factor of 0.1 relative to the raw ratio; both factors and the expansion factor
            // must be changed together or the mean shifts. Example: one sapling with 2 stems,
            // height 50 and factor 1 gives 0.1 and 0.5, so MeanHeight is 5.
            stemCountSqrTotal *= saplings.PredictionUnit.TreeExpansionFactor * 0.001;
            _TotalHeightSqr *= saplings.PredictionUnit.TreeExpansionFactor * 0.0001;

            // With no stems, zero heights or a zero expansion factor the sum stays 0 and
            // MeanHeight is left at 0 instead of dividing by zero.
            if (stemCountSqrTotal > 0.0)
            {
                _MeanHeight = _TotalHeightSqr / stemCountSqrTotal;
            }

            // A negative expansion factor, stem count or height can make the mean negative, and
            // infinite inputs can give NaN; both are rejected here rather than passed on to the
            // distribution.
            if (_MeanHeight < 0.0 || double.IsNaN(_MeanHeight))
            {
                throw new HeurekaModelErrorException("Invalid mean height value, must be >= 0");
            }
        }

        /// <summary>
        /// Total of the squared height on the sample area
        /// </summary>
        public double TotalHeightSqr { get { return _TotalHeightSqr; } }

        /// <summary>
        /// Mean height on the sample area
        /// </summary>
        public double MeanHeight { get { return _MeanHeight; } }

    }

    /// <summary>
    /// Abstract parent class to handle sapling height
    /// </summary>
    public abstract class SaplingHeightDistribution : ISaplingHeightDistribution
    {
        private Teldevex.Heureka.BaseLayer.HeurekaMath.GaussRandom _gaussRandom;
        private double _plantAge;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="random">rd</param>
        protected SaplingHeightDistribution(Random random, bool deterministic)
        {
            // Defaults for the variation range; subclasses may overwrite them before drawing.
            MinHeightVariation = 0.1;
            MaxHeightVariation = 1.0;

            // All indicators start at 0, so a site with no vegetation or moisture data given to
            // Initialize contributes nothing through them.
            Poor = 0;
            Rich = 0;

            Hwd = 0;
            Hwod = 0;
            Shrubs = 0;
            Lichen = 0;
            MeanHeightMainSpecies = 0.0;
            Herb = 0;
            Dry = 0;
            Wet = 0;
            SelfRejuvenated = 0;
            SpeciesIncluded = new List<SpeciesGroupCode>();

            
            StemsPerSpecies = new SpeciesCollection();

            ScaleParameters = new Dictionary<SpeciesGroupCode, double>();
            ShapeParameters = new Dictionary<SpeciesGroupCode, double>();
            MeanHeights = new Dictionary<SpeciesGroupCode, double>();

            Random = random;
            // The Gaussian generator is seeded from the shared Random, so constructing this object
            // advances that Random by one draw even in deterministic mode.
            _gaussRandom = new GaussRandom(random.Next());
            Deterministic = deterministic;
        }

        /// <summary>
        /// Tree species to plant.
        /// </summary>
        public SpeciesGroupCode SpeciesToPlant { get; protected set; }

        /// <summary>
        /// Value of 1/0 if natural rejuvenation or not.
        /// </summary>
        protected int SelfRejuvenated { get; set; }
        protected Random Random { get; set; }
        protected double MinHeightVariation { get; set; }
        protected double MaxHeightVariation { get; set; }
        protected bool Deterministic { get; set; }
        /// <summary>
        /// Value of 1/0 if soil type is wet or not
        /// </summary>
        protected int Wet { get; private set; }

        /// <summary>
        /// Value of 1/0 if soil type is dry or not
        /// </summary>
        protected int Dry { get; private set; }

        /// <summary>
        /// Value of 1/0 if vegetation type is poor or not.
        /// </summary>
        protected int Poor { get; private set; }

        /// <summary>
        /// Value of 1/0 if vegetation type is rich or not.
        /// </summary>
        protected int Rich { get; private set; }

        /// <summary>
        /// Value of 1/0 if vegetation type is a herb-rich deciduous forest or not.
        /// </summary>
        protected int Hwd { get; private set; }

        /// <summary>
        /// Value of 1/0 if vegetation type is a herb-rich coniferous forest or not.
        /// </summary>
        protected int Hwod { get; private set; }

        /// <summary>
        /// Value of 1/0 if vegetation type includes shrubs or not.
        /// </summary>
        protected int Shrubs { get; private set; }

        /// <summary>
        /// Value of 1/0 if vegetation type includes lichen or not.
        /// </summary>
        protected int Lichen { get; private set; }


        /// <summary>
        /// Value of 1/0 if vegetation type includes herbs or not.
        /// </summary>
        protected int Herb { get; private set; }

        /// <summary>
        /// No. of stems per tree species groups and ha.
        /// </summary>
        public SpeciesCollection StemsPerSpecies { get; set; }

        /// <summary>
        /// Tree species to include, final list of species. It's not enough to have included in "stemsPerSpecies". Must be included here too.
        /// Is set in the Initialize function, from default list or from list set in "SetIncludedSpeciesFromSpeciesToPlant" or
        /// from list set in "SetIncludedSpeciesFromStems".
        /// </summary>
        public List<SpeciesGroupCode> SpeciesIncluded { get; set; }

        /// <summary>
        /// Set mean height of main tree species
        /// </summary>
        protected double MeanHeightMainSpecies { get; set; }

        /// <summary>
        /// Shortcut for checking activated tree species
        /// When activating a SI model vector, the following format should be used:
        /// specie1:height1;specie2:height2
        /// </summary>
        public ActivationYoungStand Activation { get; set; }

        /// <summary>
        /// Type of regeneration
        /// </summary>
        protected RegenerationType RegenerationType { get; set; }

        /// <summary>
        /// Scale parameters, list, one for each included tree species
        /// </summary>
        public Dictionary<SpeciesGroupCode, double> ScaleParameters { get; private set; }

        /// <summary>
        /// Shape parameters, list, one for each included tree species
        /// </summary>
        public Dictionary<SpeciesGroupCode, double> ShapeParameters { get; private set; }

        /// <summary>
        /// Mean heights, list, one for each included tree species
        /// </summary>
        public Dictionary<SpeciesGroupCode, double> MeanHeights { get; private set; }

        protected SpeciesGroupCode getCurrentTreeSpecies(RegenerationType regenerationType)
        {
            return SpeciesToPlant;
        }

        /// <summary>
        /// Initialize sapling height distribution with required data.
        /// Species to include is set to all tree species with potential to grow at site
        /// unless "speciesToInclude" specifies an other list through a call to the method
        /// SetIncludedSpeciesFromSpeciesToPlant. To change to a list based on which tree
        /// species there are on the site from scratch, use SetIncludedSpeciesFromStems.
        /// </summary>
        /// <param name="meanHeightMainSpecies">Mean top height on harvest feasible, for taking care of special case if no deciduous trees remains.</param>
        /// <param name="speciesToPlant">Tree species to plant, for taking care of special case if no deciduous trees remains.</param>
        /// <param name="regenerationType">Regeneration type, for taking care of special case if no deciduous trees remains.</param>
        /// <param name="vegetationType">Vegetation type, for taking care of special case if no deciduous trees remains.</param>
        /// <param name="soilMoistCode">Soil moisture type, for taking care of special case if no deciduous trees remains.</param>
        protected void Initialize(double meanHeightMainSpecies, SpeciesGroupCode speciesToPlant, RegenerationType regenerationType)
        {
            Initialize(meanHeightMainSpecies, speciesToPlant, regenerationType, null, null);
        }
        protected void Initialize(double meanHeightMainSpecies, SpeciesGroupCode speciesToPlant, RegenerationType regenerationType, VegetationType? vegetationType, SoilMoistureType? soilMoistCode)
        {
            MeanHeightMainSpecies = meanHeightMainSpecies;

            SpeciesToPlant = speciesToPlant;
            // Natural regeneration of spruce or of any non-coniferous species is modelled as pine;
            // only a coniferous species other than spruce is kept as given.
            if ((regenerationType == RegenerationType.NaturalRegeneration) && ((speciesToPlant == SpeciesGroupCode.Spruce) || (!SpeciesCodeConverter.IsConiferous(speciesToPlant))))
            {
                SpeciesToPlant = SpeciesGroupCode.Pine;
            }

            // Extensive regeneration is counted as self-rejuvenated together with natural
            // regeneration; every other type gives 0.
            SelfRejuvenated = (regenerationType == RegenerationType.NaturalRegeneration || regenerationType == RegenerationType.Extensive) ? 1 : 0;
            RegenerationType = regenerationType;

            // Null skips the indicator setup, leaving the earlier values in place, which are 0
            // unless set by a previous call.
            if (vegetationType != null)
                initVegetationTypeIndicator((VegetationType)vegetationType);

            if (soilMoistCode != null)
                initMoistureIndicator((SoilMoistureType)soilMoistCode);
        }

        /// <summary>
        /// Get plant age, plantage = 0 at clear cutting, plantage = 63 at time of thinning dt = 1 and dt = 2
        /// </summary>
        protected double PlantAge { get { return _plantAge; } private set { _plantAge = value; } }

        protected void SetIncludedSpeciesFromSpeciesToPlant(SpeciesGroupCode speciesToPlant)
        {
            SpeciesIncluded.Clear();
            // The argument is not used; the list always becomes every species key except the
            // unknown one. Clear affects the previous list object, which is then replaced by a new
            // one.
            SpeciesIncluded = SpeciesCollection.KeysWithoutUnknown.ToList();
        }
        protected void SetIncludedSpeciesFromStems()
        {
            SpeciesIncluded.Clear();
            // Only species with a strictly positive stem count are included; zero or negative
            // counts leave a species out.
            foreach (SpeciesGroupCode specie in SpeciesCollection.Keys)
            {
                if (StemsPerSpecies[specie] > 0.0)
                {
                    SpeciesIncluded.Add(specie);
                }
            }
        }

        /// <summary>
        /// Get the no. of trees of a certain tree species
        /// </summary>
        /// <param name="speciesGroupCode"></param>
        /// <param name="area"></param>
        /// <returns></returns>
        public double GetNrOfCurrentTreeSpecies(SpeciesGroupCode speciesGroupCode, double area)
        {
            // Converts stems per hectare to stems on the given area in square metres (10 000 per
            // hectare); area of 0 gives 0.
            return this.StemsPerSpecies[speciesGroupCode] * area / 10000.0;
        }

        /// <summary>
        /// Mean age of the predominant/major tree species
        /// </summary>
        public double MeanAgeMainSpecies { get; set; }

        private void initMoistureIndicator(SoilMoistureType soilMoistCode)
        {
            Dry = (soilMoistCode == SoilMoistureType.Dry) ? 1 : 0;
            // Moist soils are counted as wet, so the dry and wet indicators are never both 1.
            Wet = (soilMoistCode == SoilMoistureType.Wet || soilMoistCode == SoilMoistureType.Moist) ? 1 : 0;
        }

        private void initVegetationTypeIndicator(VegetationType vegetationType)
        {
            // Reset first so a repeated call with a new vegetation type leaves no flag from the
            // previous one. Herb is not touched here.
            Rich = 0;
            Poor = 0;
            Shrubs = 0;
            Lichen = 0;
            Hwd = 0;
            Hwod = 0;

            // Indicators can overlap; a type may set several of them. SedgeHigh and any type not
            // listed keep every indicator at 0.
            switch (vegetationType)
            {
                // All herb types are treated as herb-rich coniferous forest and rich; Hwd is never
                // set by this switch.
                case VegetationType.HerbHigh:
                case VegetationType.HerbHighBilberry:
                case VegetationType.HerbHighCowberry:
                case VegetationType.HerbLow:
                case VegetationType.HerbLowBilberry:
                case VegetationType.HerbLowCowberry:
                    Hwod = 1;
                    Rich = 1;
                    break;
                case VegetationType.GrassBroad:
                case VegetationType.GrassThin:
                case VegetationType.Horsetail:
                case VegetationType.NoVegetation:
                    Rich = 1;
                    break;
                case VegetationType.SedgeLow:
                    Poor = 1;
                    break;
                case VegetationType.Lingonberry:
                case VegetationType.Crowberry:
                case VegetationType.Shrub:
                    Poor = 1;
                    Shrubs = 1;
                    break;
                case VegetationType.SedgeHigh:
                    break;
                case VegetationType.LichenRich:
                case VegetationType.Lichen:
                    Poor = 1;
                    Shrubs = 1;
                    Lichen = 1;
                    break;
                case VegetationType.Bilberry:
                    Shrubs = 1;
                    break;
            }
        }

        /// <summary>
        /// In deterministic mode the random term is exactly 0, so any noise a subclass adds on top
        /// of a mean vanishes and results depend only on the inputs.
        /// </summary>
        protected double GetGaussRandomNumber()
        {
            if (Deterministic)
                return 0.0;
            else
                return _gaussRandom.NextDouble(1.0);
        }
    }
}
