/*
 * Models one tree record (which carries a stem count) through the periods of a simulation. Every
 * measured or predicted value is kept in arrays indexed by period, with separate before-cut and
 * after-cut (residual) arrays for stems, type and category. Trees are read from a record laid out
 * like SqlSelectTree or built by the CreateTree and CreateSapling factories. Any periods before
 * the creation period are marked InvalidTree. Scalar properties read and write the slot of the
 * treatment unit's current period, so _tUnit must be set before they are used. Grow carries one
 * period's residual state into the next, the stem setters book removed stems as harvested,
 * deadwood or litter, and SplitTree and Clone return new trees whose period arrays are their own.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using static Teldevex.Heureka.DomainLayer.ProductionModel.YoungStand.SaplingDamageSimulator;

namespace Teldevex.Heureka.DomainLayer.Forest
{
    public sealed class Tree : ICloneable, ITree
    {
        #region Private member variables

        /// <summary>
        /// Shared by all trees. A tree that gets no id from the database decrements this counter
        /// and takes the new value, so generated ids are negative and each is one below the last.
        /// </summary>
        private static int _lastOriginalId;

        /// <summary>
        /// Each Is...Null flag records whether its value was supplied. The GPSEast, GPSNorth,
        /// InitialAge and InitialHeight setters clear them, and the matching Is...Null() methods
        /// return them.
        /// </summary>
        private bool _isGpsEastNull;
        private bool _isGpsNorthNull;
        private bool _isOriginalIdNull;
        private bool _isInitialAgeNull;
        private bool _isInitialHeightNull;
        /// <summary>
        /// UpdateOverstoreyState never removes a period-0 overstorey flag from a tree where this is
        /// true.
        /// </summary>
        private bool _databaseOrigin;
        private float _initialAge;
        private float _initialHeight;
        /// <summary>
        /// Each array below has one slot per period. initializeArrays and IncreaseMaxPeriod size
        /// them, and they are indexed by period number.
        /// </summary>
        private float[] _calculationAgeBH;
        private float[] _ageBH;
        private float[] _ageTotal;
        private float[] _diameter;
        private double[] _bal;
        private float[] _basalArea;
        private double _gpsEast;
        private double _gpsNorth;
        private float[] _growth;
        private float[] _heightGrowth;
        private float[] _height;
        private float[] _mortality;
        private float[] _volume;
        private float[] _stems;
        /// <summary>
        /// The ...Residual arrays hold the state after any cut in the period; their plain
        /// counterparts hold the state before it.
        /// </summary>
        private float[] _stemsResidual;
        /// <summary>
        /// Stems removed in a period, split by destination. setStemsHarvestedOrLeft fills one of
        /// these three arrays, and GetStemsCut sums all three.
        /// </summary>
        private float[] _stemsHarvested;
        private float[] _stemsCutButLeftInForestAsLitter;
        private float[] _stemsCutButLeftInForestAsDeadwood;
        private float[] _stemsHighStump;
        private float[] _cropTreeProbability;
        private float[] _cropTreeProbabilityResidual;
        private float[] _barkThickness;
        private DamageDegree[] _damageDegree;

        /// <summary>
        /// Filled on the first call to GetDefaultHeightWhenPlanted and reused after that.
        /// </summary>
        private float? _defaultHeightWhenPlanted;
        /// <summary>
        /// Holds the treatment index plus one, so the default 0 means no treatment;
        /// IndexOfTreatmentThatCutStems does the conversion.
        /// </summary>
        private int[] _indexOfTreatmentThatCutStems;

        /// <summary>
        /// The Stems setter stores counts below this as zero, and Grow does the same for trees.
        /// </summary>
        private const float MinStemsThreshold = 0.00001f;
        private TreeType[] _treeType;
        private TreeType[] _treeTypeResidual;
        private TreeCategoryType[] _treeCategory;
        private TreeCategoryType[] _treeCategoryResidual;
        /// <summary>
        /// Supplies CurrentPeriod to every scalar property. It stays null for a tree read with a
        /// null prediction unit until SetTreatmentUnit or Clone(p) assigns it.
        /// </summary>
        private TreatmentUnit _tUnit;
        private string _toString; // Used to cache the ToString() method
        private TreeBiomass[] _biomass;
        private float[] _windMortality;
        private float[] _crownDiameterArray;
        private float[] _crownLengthArray;

        #endregion

        /// <summary>
        /// Enum for available database fields that can
        /// be referenced in data reader
        /// </summary>
        // ReSharper disable UnusedMember.Global
        public enum DBCol
        {
            /// <summary>
            /// Each value is cast to int and used as a column ordinal, so the order must match the
            /// column order of SqlSelectTree.
            /// </summary>
            TreeGuid,
            Species,
            Diameter,
            NumStems,
            Type,
            GPSEast,
            GPSNorth,
            SpeciesGroup,
            Height,
            ReferenceUnitId,
            OriginalId,
            Age,
            TreeOrigin
        }
        // ReSharper restore UnusedMember.Global

        public enum CutStemsDestination { None, Harvested, LeftAsDeadwood, LeftAsLitter };

        /// <summary>
        /// The columns are listed in DBCol order, which the record constructor relies on. The join
        /// adds the species group column.
        /// </summary>
        internal static readonly string SqlSelectTree =
            "SELECT TreeGUID, SpeciesCode, Diameter, Tree.Stems, TypeCode," +
            " Tree.GPSEast, Tree.GPSNorth, SpeciesType.SpeciesGroup, Height, Tree.ReferenceUnitGUID, OriginalId, Age, TreeOrigin" +
            " FROM TREE INNER JOIN SpeciesType ON SpeciesType.Species=Tree.SpeciesCode";

        /// <summary>
        /// Returns the columns in SqlSelectTree order up to Age, with a constant stem count of 1
        /// and NULL for GPS, height and age.
        /// </summary>
        [Obsolete]
        // ReSharper disable FieldCanBeMadeReadOnly.Global
        internal static readonly string SqlSelectInvTree =
            // ReSharper restore FieldCanBeMadeReadOnly.Global
            " SELECT TreeGUID, SpeciesCode, Diameter, 1 AS Stems, TypeCode, NULL AS GPSEast, NULL AS GPSNorth, " +
            " SpeciesType.SpeciesGroup,NULL AS Height, InvReferenceUnitTree.[ReferenceUnitGUID] AS ReferenceUnitGUID," +
            " InvTree.[TreeId] AS OriginalId, NULL AS Age " +
            " FROM InvTree INNER JOIN SpeciesType ON SpeciesType.Species=InvTree.SpeciesCode " +
            " INNER JOIN InvReferenceUnitTree ON " +
            " InvReferenceUnitTree.[ReferenceUnitTreeGUID] = InvTree.[ReferenceUnitTreeGUID] ";


        /// <summary>
        /// Used as a mask with IsTypeOf, this matches a tree carrying either sapling flag.
        /// </summary>
        public const TreeType Sapling = TreeType.Sapling | TreeType.PlantedSapling;

        /// <summary>
        /// Combines the same three flags that IsOverstoreyTree tests.
        /// </summary>
        public const TreeType OverstoreyTree = TreeType.Overstorey | TreeType.Retained | TreeType.SeedTree;

        #region Constructors

        /// <summary>
        /// Builds the tree in the treatment unit's current period.
        /// </summary>
        private Tree(PredictionUnit p, SpeciesGroupCode speciesGroup, SpeciesCode species, float stems,
            TreeType treeType, TreeCategoryType treeCategory)
            : this(p, speciesGroup, species, stems, treeType, treeCategory, p.TreatmentUnit.CurrentPeriod)
        {
        }

        /// <summary>
        /// Shared by the factories and SplitTree. It allocates the arrays, marks earlier periods
        /// invalid, assigns a new GUID and a generated OriginalId, and fills only the currentPeriod
        /// slots. Diameter stays 0, so callers set it and then call UpdateBasalArea.
        /// </summary>
        private Tree(PredictionUnit p, SpeciesGroupCode speciesGroup, SpeciesCode species, float stems,
            TreeType treeType, TreeCategoryType treeCategory, int currentPeriod)
        {
            // Initialization
            PredictionUnit = p;
            _tUnit = p.TreatmentUnit;

            initializeArrays(p.TreatmentUnit.MaxPeriod, currentPeriod);

            TreeGuid = Guid.NewGuid();
            // Pre-decrements the shared counter and stores the result in both places, so this tree
            // gets the new, lower value.
            OriginalId = _lastOriginalId = --_lastOriginalId;
            OriginalTreeGuid = TreeGuid;
            Species = species;
            _isGpsEastNull = true;
            _isGpsNorthNull = true;
            _isInitialAgeNull = true;
            _isInitialHeightNull = true;

            // Type parameters
            _treeType[currentPeriod] = treeType;
            // The residual values start equal to the before values, meaning nothing has been cut
            // yet in this period.
            _treeTypeResidual[currentPeriod] = _treeType[currentPeriod];
            _treeCategory[currentPeriod] = treeCategory;
            _treeCategoryResidual[currentPeriod] = _treeCategory[currentPeriod];

            // Species parameters
            SpeciesGroup = speciesGroup;
            _stems[currentPeriod] = stems;
            _stemsResidual[currentPeriod] = stems;

            // Harvest and left
            _stemsHarvested[currentPeriod] = 0f;
            _stemsCutButLeftInForestAsLitter[currentPeriod] = 0f;
            _stemsCutButLeftInForestAsDeadwood[currentPeriod] = 0f;
            _stemsHighStump[currentPeriod] = 0f;
            VolumeHighStump = 0f;

            // Diameter parameters
            _barkThickness[currentPeriod] = 0f;
            // Diameter is still 0 here, so the basal area is recomputed later, once a caller sets
            // the diameter.
            UpdateBasalArea(currentPeriod);

            // Age parameters
            AgeToBH = (float)p.SiteData.AgeToBH[SpeciesGroup];

            _damageDegree[currentPeriod] = DamageDegree.None;
        }

        /// <summary>
        /// Reads a tree for period 0 from a record laid out like SqlSelectTree, with columns in
        /// DBCol order. AgeToBH is looked up after SpeciesGroup is assigned below, so it uses the
        /// tree's species group. With a null p, no unit is attached.
        /// </summary>
        public Tree(int maxPeriods, PredictionUnit p, IDataRecord recTree)
        {
            // With a null p, neither PredictionUnit nor _tUnit is set, so current-period
            // properties cannot be used until a unit is attached.
            if (p != null)
            {
                PredictionUnit = p;
                _tUnit = p.TreatmentUnit;
            }


            // A record always fills period 0 only.
            initializeArrays(maxPeriods, 0);

            TreeGuid = recTree.GetGuid((int)DBCol.TreeGuid);
            OriginalTreeGuid = TreeGuid;

            _databaseOrigin = true;


            // Handle species
            Species = (SpeciesCode)recTree.GetInt32((int)DBCol.Species);

            // The group is derived from the species code rather than taken from the record.
            SpeciesGroup = SpeciesCodeConverter.GetSpeciesGroupCode(Species);
            if (p != null)
                AgeToBH = (float)p.SiteData.AgeToBH[SpeciesGroup];

            // A null diameter leaves 0 in period 0.
            if (!recTree.IsDBNull((int)DBCol.Diameter))
                _diameter[0] = Convert.ToSingle(recTree.GetValue((int)DBCol.Diameter));

            // Handle type, origin and stems
            TreeType treeType;
            // The success flag is not checked, so an unknown type code becomes TreeType.Tree.
            TryConvertFromExternalToInternalTreeType(recTree.GetInt32((int)DBCol.Type), out treeType);
            _treeType[0] = treeType;
            _treeTypeResidual[0] = treeType;

            // Without a value, TreeOrigin keeps the enum's default.
            if (!recTree.IsDBNull((int)DBCol.TreeOrigin))
                this.TreeOrigin = (TreeOrigin)recTree.GetInt32((int)DBCol.TreeOrigin);

            _stems[0] = Convert.ToSingle(recTree.GetValue((int)DBCol.NumStems));
            // The before-cut and residual stem counts start equal for period 0.
            _stemsResidual[0] = _stems[0];

            #region GIS

            _isGpsEastNull = recTree.IsDBNull((int)DBCol.GPSEast);
            if (!_isGpsEastNull)
                _gpsEast = recTree.GetDouble((int)DBCol.GPSEast);

            _isGpsNorthNull = recTree.IsDBNull((int)DBCol.GPSNorth);
            if (!_isGpsNorthNull)
                _gpsNorth = recTree.GetDouble((int)DBCol.GPSNorth);

            #endregion GIS

            #region Application specific stuff

            _isOriginalIdNull = recTree.IsDBNull((int)DBCol.OriginalId);
            // A missing OriginalId is replaced by a generated negative one, and _isOriginalIdNull
            // still records that it was absent.
            OriginalId = _isOriginalIdNull ? _lastOriginalId = --_lastOriginalId : recTree.GetInt32((int)DBCol.OriginalId);

            _isInitialAgeNull = recTree.IsDBNull((int)DBCol.Age);
            if (!_isInitialAgeNull)
                _initialAge = recTree.GetFloat((int)DBCol.Age);

            // A stored height becomes both the initial height and the period-0 height; without
            // one, both stay 0.
            _isInitialHeightNull = recTree.IsDBNull((int)DBCol.Height);
            if (!_isInitialHeightNull)
            {
                _initialHeight = recTree.GetFloat((int)DBCol.Height);
                _height[0] = _initialHeight;
            }

            #endregion

            // Calculated fields
            UpdateBasalArea(0);
            // Sets the category from the type: the Sapling bits give Sapling and anything else
            // gives Tree, for both before and residual.
            updateCategory(0);
        }

        // Stem count must be specified if method is called from the Treatment Assistent
        public static Tree CreateSapling(PredictionUnit p, SpeciesGroupCode speciesGroup, float height,
            float stems, TreeType treeType, TreeCategoryType treeCategory,
            TreeOrigin treeOrigin = TreeOrigin.Natural, bool databaseOrigin = false)
        {
            // Derives a species code from the group and delegates. The float and double overloads
            // differ only in their casts.
            return createSapling(p, speciesGroup, SpeciesCodeConverter.GetSpeciesCode(speciesGroup), height, stems, treeType, treeCategory, treeOrigin, databaseOrigin);
        }

        // Stem count must be specified if method is called from the Treatment Assistent
        public static Tree CreateSapling(PredictionUnit p, SpeciesGroupCode speciesGroup, double height,
            double stems, TreeType treeType, TreeCategoryType treeCategory,
            TreeOrigin treeOrigin = TreeOrigin.Natural, bool databaseOrigin = false)
        {
            // Narrows height and stems to float before delegating.
            return createSapling(p, speciesGroup, SpeciesCodeConverter.GetSpeciesCode(speciesGroup), (float)height, (float)stems, treeType, treeCategory, treeOrigin, databaseOrigin);
        }

        // Stem count must be specified if method is called from the Treatment Assistent
        public static Tree CreateSapling(PredictionUnit p, SpeciesCode species, float height,
            float stems, TreeType treeType, TreeCategoryType treeCategory,
            TreeOrigin treeOrigin = TreeOrigin.Natural, bool databaseOrigin = false)
        {
            // Derives the species group from the code and delegates.
            return createSapling(p, SpeciesCodeConverter.GetSpeciesGroupCode(species), species, height, stems, treeType, treeCategory, treeOrigin, databaseOrigin);
        }

        // Stem count must be specified if method is called from the Treatment Assistent
        public static Tree CreateSapling(PredictionUnit p, SpeciesCode species, double height,
            double stems, TreeType treeType, TreeCategoryType treeCategory,
            TreeOrigin treeOrigin = TreeOrigin.Natural, bool databaseOrigin = false)
        {
            return createSapling(p, SpeciesCodeConverter.GetSpeciesGroupCode(species), species, (float)height, (float)stems, treeType, treeCategory, treeOrigin, databaseOrigin);
        }

        public static Tree CreateTree(PredictionUnit p, SpeciesGroupCode speciesGroup, double diameter,
             double stems, TreeType treeType, TreeCategoryType treeCategory, int? period = null, float? height = null, bool databaseOrigin = false)
        {
            // A null unit is rejected before it is used to find the default period.
            if (p == null)
                throw new ArgumentNullException("p");
            var species = SpeciesCodeConverter.GetSpeciesCode(speciesGroup);
            // A null period means the unit's current period.
            return createTree(p, speciesGroup, species, (float)diameter, (float)stems, treeType, treeCategory, period ??
                p.TreatmentUnit.CurrentPeriod, height, databaseOrigin);
        }

        public static Tree CreateTree(PredictionUnit p, SpeciesCode species, double diameter,
             double stems, TreeType treeType, TreeCategoryType treeCategory, int? period = null, float? height = null, bool databaseOrigin = false)
        {
            if (p == null)
                throw new ArgumentNullException("p");
            var speciesGroup = SpeciesCodeConverter.GetSpeciesGroupCode(species);
            return createTree(p, speciesGroup, species, (float)diameter, (float)stems, treeType, treeCategory, period ??
                p.TreatmentUnit.CurrentPeriod, height, databaseOrigin);
        }


        /// <summary>
        /// Rejects a diameter below double.Epsilon, which covers zero and negative values. It then
        /// builds the tree in the given period and sets diameter, basal area and optional height
        /// for that period only.
        /// </summary>
        private static Tree createTree(PredictionUnit p, SpeciesGroupCode speciesGroup, SpeciesCode species, float diameter,
            float stems, TreeType treeType, TreeCategoryType treeCategory, int period, float? height = null, bool databaseOrigin = false)
        {
            if (diameter < double.Epsilon)
                throw new ArgumentOutOfRangeException("diameter", "Invalid diameter");
            var t = new Tree(p, speciesGroup, species, stems, treeType, treeCategory, period);
            t.DatabaseOrigin = databaseOrigin;
            t._diameter[period] = diameter;
            t.UpdateBasalArea(period);
            // Only a period-0 tree without a height is flagged as missing its initial height.
            // Trees created for later periods get the flag cleared even without a height.
            t._isInitialHeightNull = period == 0 && height == null;
            if (height != null)
            {
                t._height[period] = height.Value;
                if (period == 0)
                    t._initialHeight = height.Value;
            }

            return t;
        }

        private static Tree createSapling(PredictionUnit p, SpeciesGroupCode speciesGroup, SpeciesCode species, float height,
             float stems, TreeType treeType, TreeCategoryType treeCategory, TreeOrigin treeOrigin = TreeOrigin.Natural, bool databaseOrigin = false)
        {
            // A height below double.Epsilon, meaning zero or negative, is rejected.
            if (height < double.Epsilon)
                throw new ArgumentOutOfRangeException("height", "Invalid height");
            // The initializer runs after the constructor, so Height writes the current-period
            // slot. InitialSapling is true only for saplings created in period 0, and
            // InitialHeight is left unset.
            return new Tree(p, speciesGroup, species, stems, treeType, treeCategory)
                                   {
                                       DatabaseOrigin = databaseOrigin,
                                       InitialSapling = p.TreatmentUnit.CurrentPeriod == 0,
                                       Height = height,
                                       TreeOrigin = treeOrigin
                                   };
        }


        /// <summary>
        /// This property is used by the CutStemsAction object, in order to know when to reset the PDI counter
        /// </summary>
        public bool InitialSapling
        {
            // Set only by createSapling and copied by SplitTree.
            get;
            private set;
        }


        #endregion

        /// <summary>
        /// Accepts an ExternalTreeType member name first, then a decimal number, and maps either
        /// one through the integer overload. Any other text gives TreeType.Tree and false. For
        /// example, "3" is not a member name, so it is parsed as 3 and maps to Sapling.
        /// </summary>
        public static bool TryConvertFromExternalToInternalTreeType(string value, out TreeType treeType)
        {
            if (Enum.IsDefined(typeof(ExternalTreeType), value))
                return TryConvertFromExternalToInternalTreeType((int)Enum.Parse(typeof(ExternalTreeType), value), out treeType);
            int v;
            if (!int.TryParse(value, out v))
            {
                treeType = TreeType.Tree;
                return false;
            }
            return TryConvertFromExternalToInternalTreeType(v, out treeType);
        }

        /// <summary>
        /// Codes 0 to 4 and 6 are recognized. Code 5 and any other value give TreeType.Tree with
        /// false, so a caller that ignores the result gets an ordinary tree.
        /// </summary>
        public static bool TryConvertFromExternalToInternalTreeType(int value, out TreeType treeType)
        {
            switch (value)
            {
                case 0: treeType = TreeType.Dead; break;
                case 1: treeType = TreeType.Tree; break;
                case 2: treeType = TreeType.Overstorey; break;
                case 3: treeType = TreeType.Sapling; break;
                case 4: treeType = TreeType.Sapling | TreeType.Secondary; break;
                case 6: treeType = TreeType.Overstorey | TreeType.Retained; break;
                default: treeType = TreeType.Tree; return false; // Unknown conv type
            }
            return true;
        }
        /// <summary>
        /// Flags are tested in a fixed order and the first match wins, so Dead outranks every other
        /// flag and Secondary outranks Sapling. For example, Sapling|Secondary gives
        /// SecondarySapling and Overstorey|Retained gives Retained. Both sapling flags give
        /// MainSapling.
        /// </summary>
        public static ExternalTreeType ToExternalFormat(TreeType treeType)
        {
            if (treeType.HasFlag(TreeType.Dead))
            {
                // Special trees
                return ExternalTreeType.SpecialTree;
            }
            if (treeType.HasFlag(TreeType.Secondary))
            {
                // Secondary sapling
                return ExternalTreeType.SecondarySapling;
            }
            if (treeType.HasFlag(TreeType.PlantedSapling))
            {
                // Main sapling, planted
                return ExternalTreeType.MainSapling;
            }
            if (treeType.HasFlag(TreeType.Sapling))
            {
                // Main sapling (is it planted or natural?)
                return ExternalTreeType.MainSapling;
            }
            if (treeType.HasFlag(TreeType.Retained))
            {
                // Retained tree
                return ExternalTreeType.Retained;
            }
            if (treeType.HasFlag(TreeType.Overstorey))
            {
                // Overstorey
                return ExternalTreeType.OverstoreyTree;
            }

            // Ordinary tree
            return ExternalTreeType.OrdinaryTree;
        }

        /// <summary>
        /// Tests Sown, BareRoot, Containerized, Breeded and Natural in that order, and the first
        /// match decides. Spruce gets 4 for bare-root stock and 2 for containerized or bred stock;
        /// other groups get 1. If none of the tested flags matches, the result is 2. For example,
        /// BareRoot|Breeded spruce gives 4.
        /// </summary>
        public static float GetTreeAgeWhenPlanted(TreeOrigin treeOrigin, SpeciesGroupCode species)
        {
            if (treeOrigin.HasFlag(TreeOrigin.Sown))
            {
                return 0;
            }
            else if (treeOrigin.HasFlag(TreeOrigin.BareRoot))
            {
                return species == SpeciesGroupCode.Spruce ? 4 : 1;
            }
            else if (treeOrigin.HasFlag(TreeOrigin.Containerized))
            {
                return species == SpeciesGroupCode.Spruce ? 2 : 1;
            }
            else if (treeOrigin.HasFlag(TreeOrigin.Breeded))
            {
                return species == SpeciesGroupCode.Spruce ? 2 : 1;
            }
            else if (treeOrigin.HasFlag(TreeOrigin.Natural))
            {
                return 0;
            }
            else
                return 2;
        }
        /// <summary>
        /// Uses the same test order and the same values as GetTreeAgeWhenPlanted, branch for
        /// branch.
        /// </summary>
        public static float GetTreeHeightWhenPlanted(TreeOrigin treeOrigin, SpeciesGroupCode species)
        {
            if (treeOrigin.HasFlag(TreeOrigin.Sown))
            {
                return 0;
            }
            else if (treeOrigin.HasFlag(TreeOrigin.BareRoot))
            {
                return species == SpeciesGroupCode.Spruce ? 4 : 1;
            }
            else if (treeOrigin.HasFlag(TreeOrigin.Containerized))
            {
                return species == SpeciesGroupCode.Spruce ? 2 : 1;
            }
            else if (treeOrigin.HasFlag(TreeOrigin.Breeded))
            {
                return species == SpeciesGroupCode.Spruce ? 2 : 1;
            }
            else if (treeOrigin.HasFlag(TreeOrigin.Natural))
            {
                return 0;
            }
            else
                return 2;

        }


        #region Properties
        /// <summary>
        /// Specifies if the Tree object is part of a database element, or if it was created as a side
        /// effect of a prediction
        /// </summary>
        public bool DatabaseOrigin
        {
            get
            {
                // Only UpdateOverstoreyState reads this flag here; the factories and the record
                // constructor set it.
                return _databaseOrigin;
            }
            set
            {
                _databaseOrigin = value;
            }
        }
        /// <summary>
        /// The age of the tree when it is measured ad breast height.
        /// </summary>
        public float AgeToBH { get; internal set; }
        #region Crop tree probalibity

        /// <summary>
        /// Crop tree probablity for current period
        /// </summary>
        public float CropTreeProbablity
        {
            // Every current-period accessor indexes by _tUnit.CurrentPeriod, so the same property
            // reads a different slot once the unit's period advances.
            get { return _cropTreeProbability[_tUnit.CurrentPeriod]; }
            set { _cropTreeProbability[_tUnit.CurrentPeriod] = value; }
        }

        /// <summary>
        /// Crop tree probablity residual for current period
        /// </summary>
        public float CropTreeProbablityResidual
        {
            get { return _cropTreeProbabilityResidual[_tUnit.CurrentPeriod]; }
            set { _cropTreeProbabilityResidual[_tUnit.CurrentPeriod] = value; }
        }

        public float[] CropTreeProbablityArray
        {
            // The array setters replace the whole array, which must then have one slot per period.
            get { return _cropTreeProbability; }
            set { _cropTreeProbability = value; }
        }

        public float[] CropTreeProbablityResidualArray
        {
            get { return _cropTreeProbabilityResidual; }
            set { _cropTreeProbabilityResidual = value; }
        }
        #endregion

        /// <summary>
        /// Stores the original of the tree
        /// </summary>
        public TreeOrigin TreeOrigin { get; set; }

        /// <summary>
        /// A GUID assigned to tree
        /// </summary>
        public Guid TreeGuid { get; private set; }

        /// <summary>
        /// Equals TreeGuid at construction. Clone gives the copy a new TreeGuid but keeps this
        /// value, so copies stay linked to the tree they came from.
        /// </summary>
        public Guid OriginalTreeGuid { get; }

        /// <summary>
        /// Comes from the database when present; otherwise it is generated from the shared counter.
        /// ToString caches it.
        /// </summary>
        public int OriginalId { get; }

        /// <summary>
        /// Mortality for current period
        /// </summary>
        public float Mortality
        {
            get { return _mortality[_tUnit.CurrentPeriod]; }
            set
            {
                // Rejects NaN and infinity first, then snaps values within 0.000001 of 0 or 1 onto
                // them. So 0.9999995 is stored as 1 and -0.0000005 as 0, and anything still
                // outside 0 to 1 throws.
                if (Double.IsNaN(value) || Double.IsInfinity(value))
                {
                    throw new HeurekaModelErrorException("Invalid mortality (NaN or Inf");
                }
                else
                {
                    //round if mortality is close to 0 or 1
                    if (Math.Abs(value) < 0.000001)
                    {
                        value = 0;
                    }
                    else if (Math.Abs(value - 1) < 0.000001)
                    {
                        value = 1;
                    }
                    if (value < -0.000001 || value > 1)
                    {
                        throw new HeurekaModelErrorException("Invalid mortality (< 0 or > 1)");
                    }
                }
                _mortality[_tUnit.CurrentPeriod] = value;
            }
        }

        public float[] MortalityArray
        {
            // This is the live array, so writes through it skip the checks in the Mortality
            // setter.
            get { return _mortality; }
        }

        public float WindMortality
        {
            get { return _windMortality[_tUnit.CurrentPeriod]; }
            set
            {
                // Unlike Mortality, there is no upper bound; only NaN, infinity and negative
                // values throw.
                if (double.IsNaN(value) || double.IsInfinity(value) || value < 0)
                {
                    throw new HeurekaModelErrorException("Invalid wind mortality");
                }
                _windMortality[_tUnit.CurrentPeriod] = value;
            }
        }

        public float[] WindMortalityArray
        {
            get { return _windMortality; }
        }

        /// <summary>
        /// Tree species
        /// </summary>
        public SpeciesCode Species { get; }

        /// <summary>
        /// Tree species group
        /// </summary>
        public SpeciesGroupCode SpeciesGroup { get; }

        /// <summary>
        /// Stems before cut for current period
        /// </summary>
        public float Stems
        {
            get
            {
                return _stems[_tUnit.CurrentPeriod];
            }
            set
            {
                // NaN or infinity throws. Counts under MinStemsThreshold become 0, so 0.000005 is
                // stored as 0. SetStems then copies the value to the residual with destination
                // None, so no cut is booked; a residual of 0 also sets the residual category to
                // RemovedTree.
                if (Single.IsNaN(value) || Single.IsInfinity(value))
                {
                    throw new Exception("Tree: Invalid stems");
                }
                SetStems(_tUnit.CurrentPeriod, value < MinStemsThreshold ? 0 : value);
            }
        }

        public float GetStems(bool before)
        {
            // True selects the before-cut count and false the residual, both for the current
            // period.
            return before ? Stems : StemsResidual;
        }

        public float GetStems(bool before, int period)
        {
            return before ? _stems[period] : _stemsResidual[period];
        }

        public ReadOnlyCollection<float> StemsArray
        {
            // Wraps the live array read-only, so later changes show through but callers cannot
            // write to it.
            get { return new ReadOnlyCollection<float>(_stems); }
        }

        /// <summary>
        /// Stems after cut for current period
        /// </summary>
        public float StemsResidual
        {
            get { return _stemsResidual[_tUnit.CurrentPeriod]; }
            set
            {
                // Any drop below the current residual is booked as harvested for the current
                // period.
                SetStemsResidual(_tUnit.CurrentPeriod, value, Tree.CutStemsDestination.Harvested);
            }
        }

        /// <summary>
        /// TreeType before tree cut for current period
        /// </summary>
        public TreeType TreeType
        {
            get { return _treeType[_tUnit.CurrentPeriod]; }
            set
            {
                // Sets both the before and the residual type, removing Overstorey when the current
                // diameter is below 8. When both change, set Diameter first.
                _treeType[_tUnit.CurrentPeriod] = value;
                checkTreeValidAsOverstorey(ref _treeType[_tUnit.CurrentPeriod]);
                _treeTypeResidual[_tUnit.CurrentPeriod] = _treeType[_tUnit.CurrentPeriod];
            }
        }

        /// <summary>
        /// TreeType after tree cut for current period
        /// </summary>
        public TreeType TreeTypeResidual
        {
            get { return _treeTypeResidual[_tUnit.CurrentPeriod]; }
            set
            {
                // Only the residual type changes; the before-cut type keeps its value.
                _treeTypeResidual[_tUnit.CurrentPeriod] = value;
                checkTreeValidAsOverstorey(ref _treeTypeResidual[_tUnit.CurrentPeriod]);
            }
        }

        public TreeType GetTreeType(bool before)
        {
            return before ? TreeType : TreeTypeResidual;
        }

        public TreeType[] TreeTypeArray
        {
            // Writes into this live array skip the overstorey diameter check made by the setters.
            get { return _treeType; }
        }

        public TreeType[] TreeTypeResidualArray
        {
            get { return _treeTypeResidual; }
        }

        /// <summary>
        /// Biomass for current period
        /// </summary>
        public TreeBiomass Biomass
        {
            get { return _biomass[_tUnit.CurrentPeriod]; }
            set { _biomass[_tUnit.CurrentPeriod] = value; }
        }

        public TreeBiomass[] BiomassArray
        {
            get { return _biomass; }
        }

        public float[] DiameterArray
        {
            // Writing through this array does not refresh basal area; call UpdateBasalArea for the
            // period afterwards.
            get { return _diameter; }
        }

        /// <summary>
        /// Diameter for current period
        /// </summary>
        public float Diameter
        {
            get
            {
                return _diameter[_tUnit.CurrentPeriod];
            }
            set
            {
                if (Single.IsNaN(value) || Single.IsInfinity(value))
                {
                    throw new Exception("Tree: Invalid tree diameter");
                }
                // Basal area is recomputed at once so that it stays in step with the diameter.
                _diameter[_tUnit.CurrentPeriod] = value;
                UpdateBasalArea(_tUnit.CurrentPeriod);
            }
        }

        /// <summary>
        /// Bark thickness for current period
        /// </summary>
        public float BarkThickness
        {
            get { return _barkThickness[_tUnit.CurrentPeriod]; }
            set
            {
                if (Single.IsNaN(value) || Single.IsInfinity(value))
                {
                    throw new Exception("Tree: Invalid bark thickness");
                }
                _barkThickness[_tUnit.CurrentPeriod] = value;
            }
        }

        public float[] BarkThicknessArray
        {
            get { return _barkThickness; }
        }
        public float InitialHeight
        {
            get { return _initialHeight; }
            set
            {
                // Neither Height nor HeightArray is changed here; this only records the initial
                // value and clears its missing flag.
                _initialHeight = value;
                _isInitialHeightNull = false;
            }
        }

        /// <summary>
        /// Height for current period
        /// </summary>
        public float Height
        {
            get { return _height[_tUnit.CurrentPeriod]; }
            set
            {
                if (Single.IsNaN(value) || Single.IsInfinity(value))
                {
                    throw new Exception("Tree: Invalid height");
                }
                // Writes only the current period; InitialHeight is left unchanged.
                _height[_tUnit.CurrentPeriod] = value;
            }
        }

        public float[] HeightArray
        {
            get { return _height; }
        }

        public float GetStemsCut(int period)
        {
            // Sums the three cut destinations for a period; high stumps are not part of the total.
            return _stemsHarvested[period] + _stemsCutButLeftInForestAsDeadwood[period] +
                _stemsCutButLeftInForestAsLitter[period];
        }

        public float[] StemsHarvestedArray
        {
            get
            {
                return _stemsHarvested;
            }
        }

        public float[] StemsCutAndLeftInForestAsLitterArray
        {
            get { return _stemsCutButLeftInForestAsLitter; }
        }

        public float[] StemsCutAndLeftInForestAsDeadwoodArray
        {
            get { return _stemsCutButLeftInForestAsDeadwood; }
        }

        public float InitialAge
        {
            get { return _initialAge; }
            set
            {
                // Setting any value clears the missing-age flag.
                _initialAge = value;
                _isInitialAgeNull = false;
            }
        }

        public float CalculationAgeBH
        {
            get { return _calculationAgeBH[_tUnit.CurrentPeriod]; }
            // The stored value passes through MinimumTreeAgeBh with the current diameter, height
            // and AgeToBH, so set diameter and height before the age.
            set { _calculationAgeBH[_tUnit.CurrentPeriod] = CommonForestModelCalculator.MinimumTreeAgeBh(value, _diameter[_tUnit.CurrentPeriod], _height[_tUnit.CurrentPeriod], AgeToBH); }
        }

        public float[] CalculationAgeBHArray
        {
            get { return _calculationAgeBH; }
        }

        public float AgeBH
        {
            get { return _ageBH[_tUnit.CurrentPeriod]; }
            set
            {
                var period = _tUnit.CurrentPeriod;
                SetAgeBH(period, value);
            }
        }

        /// <summary>
        /// Clamps the age through MinimumTreeAgeBh with the period's diameter and height, then adds
        /// AgeToBH to get the total. For example, a stored breast-height age of 20 with AgeToBH 8
        /// gives a total of 28.
        /// </summary>
        public void SetAgeBH(int period, float ageBh)
        {
            _ageBH[period] = CommonForestModelCalculator.MinimumTreeAgeBh(ageBh, _diameter[period], _height[period], AgeToBH);
            _ageTotal[period] = _ageBH[period] + AgeToBH;
        }

        public float[] AgeBHArray
        {
            get { return _ageBH; }
        }

        public float[] AgeTotalArray
        {
            get { return _ageTotal; }
        }

        public float AgeTotal
        {
            get { return _ageTotal[_tUnit.CurrentPeriod]; }
            // Writes the total directly and leaves AgeBH alone; GetAgeTotal recomputes the total
            // unless told to use this value.
            set { _ageTotal[_tUnit.CurrentPeriod] = value; }
        }

        public double Bal
        {
            get { return _bal[_tUnit.CurrentPeriod]; }
            set { _bal[_tUnit.CurrentPeriod] = value; }
        }

        public double[] BalArray
        {
            get { return _bal; }
        }

        public float BasalArea
        {
            get
            {
                // Read-only; UpdateBasalArea keeps it in step with the diameter.
                return _basalArea[_tUnit.CurrentPeriod];
            }
        }

        public float[] BasalAreaArray
        {
            get { return _basalArea; }
        }

        public double GPSEast
        {
            get { return _gpsEast; }
            set
            {
                // Setting any value, 0 included, marks the coordinate as present.
                _gpsEast = value;
                _isGpsEastNull = false;
            }
        }

        public double GPSNorth
        {
            get { return _gpsNorth; }
            set
            {
                _gpsNorth = value;
                _isGpsNorthNull = false;
            }
        }

        public PredictionUnit PredictionUnit
        {
            get;
            private set;
        }

        /// <summary>
        /// Stems per hectare after cut
        /// </summary>
        public ReadOnlyCollection<float> StemsResidualArray
        {
            get { return new ReadOnlyCollection<float>(_stemsResidual); }
        }

        public float Volume
        {
            get { return _volume[_tUnit.CurrentPeriod]; }
            set { _volume[_tUnit.CurrentPeriod] = value; }
        }

        public float StemsHarvested
        {
            get { return _stemsHarvested[_tUnit.CurrentPeriod]; }
            // These cut setters write the slot directly, without the bookkeeping done in
            // setStemsHarvestedOrLeft.
            set { _stemsHarvested[_tUnit.CurrentPeriod] = value; }
        }

        public float StemsCutAndLeftInForestAsLitter
        {
            get { return _stemsCutButLeftInForestAsLitter[_tUnit.CurrentPeriod]; }
            set { _stemsCutButLeftInForestAsLitter[_tUnit.CurrentPeriod] = value; }
        }

        public float StemsCutAndLeftInForestAsDeadwood
        {
            get { return _stemsCutButLeftInForestAsDeadwood[_tUnit.CurrentPeriod]; }
            set { _stemsCutButLeftInForestAsDeadwood[_tUnit.CurrentPeriod] = value; }
        }

        /// <summary>
        /// Holds a single value rather than one per period.
        /// </summary>
        public float StemsResidualBeforeUnderstoreyCleaning { get; set; }

        public float[] VolumeArray
        {
            get { return _volume; }
        }

        /// <summary>
        /// Diameter growth for current period
        /// </summary>
        public float Growth
        {
            get { return _growth[_tUnit.CurrentPeriod]; }
            set
            {
                // Accepts 0 to 100 inclusive. Building the message reads PredictionUnit, so the
                // tree must have a prediction unit attached.
                if (value < 0 || value > 100)
                    throw new ArgumentOutOfRangeException(string.Format("Invalid diameter growth {0} assigned to tree {1} in period {2}. Treatment unit: {3}", value, this, _tUnit.CurrentPeriod, PredictionUnit.TreatmentUnit.Description));
                _growth[_tUnit.CurrentPeriod] = value;
            }
        }

        public float[] GrowthArray
        {
            get { return _growth; }
        }

        /// <summary>
        /// Height growth for current period
        /// </summary>
        public float HeightGrowth
        {
            get { return _heightGrowth[_tUnit.CurrentPeriod]; }
            set { _heightGrowth[_tUnit.CurrentPeriod] = value; }
        }

        public float[] HeightGrowthArray
        {
            get { return _heightGrowth; }
        }

        /// <summary>
        /// Tree category before cut for current period
        /// </summary>
        public TreeCategoryType TreeCategory
        {
            get { return _treeCategory[_tUnit.CurrentPeriod]; }
            set
            {
                // Setting the before category also resets the residual category to the same value.
                _treeCategory[_tUnit.CurrentPeriod] = value;
                _treeCategoryResidual[_tUnit.CurrentPeriod] = value;
            }
        }

        public TreeCategoryType[] TreeCategoryArray
        {
            get { return _treeCategory; }
        }

        /// <summary>
        /// Tree category after cut for current period
        /// </summary>
        public TreeCategoryType TreeCategoryResidual
        {
            get { return _treeCategoryResidual[_tUnit.CurrentPeriod]; }
            set { _treeCategoryResidual[_tUnit.CurrentPeriod] = value; }
        }

        public TreeCategoryType[] TreeCategoryResidualArray
        {
            get { return _treeCategoryResidual; }
        }

        public float[] StemsHighStumpArray
        {
            get { return _stemsHighStump; }
            set { _stemsHighStump = value; }
        }

        /// <summary>
        /// Volume high stumps
        /// </summary>
        public float VolumeHighStump { get; set; }

        /// <summary>
        /// Damage degree of saplings
        /// </summary>
        public DamageDegree[] DamageDegreeArray
        {
            get { return _damageDegree; }
            set { _damageDegree = value; }
        }

        /// <summary>
        /// Damage degree of sapling for current period
        /// </summary>
        public DamageDegree DamageDegree
        {
            get { return _damageDegree[_tUnit.CurrentPeriod]; }
            set { _damageDegree[_tUnit.CurrentPeriod] = value; }
        }

        public bool Breeded
        {
            get
            {
                // Tests only the Breeded bit. The setter sets or clears that bit and keeps the
                // other origin flags.
                return (this.TreeOrigin & TreeOrigin.Breeded) > 0;
            }
            set
            {
                if (value)
                    this.TreeOrigin |= TreeOrigin.Breeded;
                else
                    this.TreeOrigin &= ~TreeOrigin.Breeded;
            }
        }

        public float[] CrownDiameterArray
        {
            get { return _crownDiameterArray; }
            set { _crownDiameterArray = value; }
        }

        public float CrownDiameter
        {
            get { return _crownDiameterArray[_tUnit.CurrentPeriod]; }
            set { _crownDiameterArray[_tUnit.CurrentPeriod] = value; }
        }

        public float[] CrownLengthArray
        {
            get { return _crownLengthArray; }
            set { _crownLengthArray = value; }
        }

        public float CrownLength
        {
            get { return _crownLengthArray[_tUnit.CurrentPeriod]; }
            set { _crownLengthArray[_tUnit.CurrentPeriod] = value; }
        }

        public int? IndexOfTreatmentThatCutStems
        {
            get
            {
                // Stored values are offset by one: index 0 is stored as 1, and a stored 0 reads as
                // null.
                if (_indexOfTreatmentThatCutStems[_tUnit.CurrentPeriod] > 0)
                    return _indexOfTreatmentThatCutStems[_tUnit.CurrentPeriod] - 1;
                return null;
            }
            set
            {
                // Null stores 0 and index n stores n+1, so index 2 is stored as 3.
                _indexOfTreatmentThatCutStems[_tUnit.CurrentPeriod] = value == null ? 0 : value.Value + 1;
            }
        }

        public int? IndexOfTreatmentThatCutStemsInPeriod(int period)
        {
            // Same offset decoding as IndexOfTreatmentThatCutStems, for an explicit period.
            if (_indexOfTreatmentThatCutStems[period] > 0)
                return _indexOfTreatmentThatCutStems[period] - 1;
            return null;
        }
        public void SetIndexOfTreatmentThatCutStemsInPeriod(int period, int? value)
        {
            _indexOfTreatmentThatCutStems[period] = value == null ? 0 : value.Value + 1;
        }
        #endregion

        /// <summary>
        /// Copies every per-period value from one period to another. The biomass entry is cloned
        /// (none where no biomass was computed). Bark thickness and wind mortality are not copied.
        /// Basal area is then rebuilt from the copied diameter.
        /// </summary>
        public void CopyValues(int from, int to)
        {
            _height[to] = _height[from];
            _diameter[to] = _diameter[from];
            _calculationAgeBH[to] = _calculationAgeBH[from];
            _ageBH[to] = _ageBH[from];
            _ageTotal[to] = _ageTotal[from];
            _mortality[to] = _mortality[from];
            _stems[to] = _stems[from];
            _growth[to] = _growth[from];
            _heightGrowth[to] = _heightGrowth[from];
            // The clone keeps later biomass changes in one period from showing up in the other.
            _biomass[to] = _biomass[from]?.Clone();
            _basalArea[to] = _basalArea[from];
            _bal[to] = _bal[from];
            _treeCategory[to] = _treeCategory[from];
            _treeCategoryResidual[to] = _treeCategoryResidual[from];
            _treeType[to] = _treeType[from];
            _treeTypeResidual[to] = _treeTypeResidual[from];
            _volume[to] = _volume[from];
            _stemsResidual[to] = _stemsResidual[from];
            _stemsHarvested[to] = _stemsHarvested[from];
            _stemsCutButLeftInForestAsLitter[to] = _stemsCutButLeftInForestAsLitter[from];
            _stemsCutButLeftInForestAsDeadwood[to] = _stemsCutButLeftInForestAsDeadwood[from];
            _stemsHighStump[to] = _stemsHighStump[from];
            _cropTreeProbability[to] = _cropTreeProbability[from];
            _cropTreeProbabilityResidual[to] = _cropTreeProbabilityResidual[from];
            _crownDiameterArray[to] = _crownDiameterArray[from];
            _crownLengthArray[to] = _crownLengthArray[from];
            _indexOfTreatmentThatCutStems[to] = _indexOfTreatmentThatCutStems[from];
            _damageDegree[to] = _damageDegree[from];
            UpdateBasalArea(to);
        }

        /// <summary>
        /// With updateResidual true, the residual follows the new before-cut count, and the
        /// destination picks which cut array, if any, books the difference. None books nothing.
        /// </summary>
        public void SetStems(int period, float value, bool updateResidual = true, CutStemsDestination stemsDestination = CutStemsDestination.None)
        {
            _stems[period] = value;
            if (updateResidual)
                SetStemsResidual(period, value, stemsDestination);
        }



        public void SetStemsResidual(float value, CutStemsDestination stemsDestination)
        {
            // Takes the period from PredictionUnit rather than _tUnit, so a prediction unit must
            // be attached.
            SetStemsResidual(this.PredictionUnit.CurrentPeriod, value, stemsDestination);
        }

        public void SetStemsResidual(int period, float value, CutStemsDestination stemsDestination)
        {
            float[] stemArray;
            // Maps the destination to its cut array. None passes null, so only the residual
            // changes.
            switch (stemsDestination)
            {
                case  CutStemsDestination.None: stemArray = null; break;
                case CutStemsDestination.LeftAsDeadwood: stemArray = _stemsCutButLeftInForestAsDeadwood; break;
                case CutStemsDestination.LeftAsLitter: stemArray = _stemsCutButLeftInForestAsLitter; break;
                case CutStemsDestination.Harvested: stemArray = _stemsHarvested; break;
                default:
                    throw new NotImplementedException("Not a valid CutStemsDestination");

            }
            setStemsHarvestedOrLeft(period, value, stemArray);
        }



        #region Private methods

        /// <summary>
        /// Books the drop from the old residual into harvestArray, then stores the new residual.
        /// The first cut in a period, while the residual still equals the before count, overwrites
        /// the slot; later cuts add to it. With 100 stems, cutting to 60 stores 40, and cutting
        /// again to 50 adds 10 for a total of 50. A residual of 0 books from the before count
        /// instead. An InvalidTree before category books only while the residual category sorts
        /// below RemovedTree.
        /// </summary>
        private void setStemsHarvestedOrLeft(int period, float value, float[] harvestArray)
        {
            if (harvestArray != null)
            {
                if (_treeCategory[period] == TreeCategoryType.InvalidTree)
                {
                    harvestArray[period] = (int)_treeCategoryResidual[period] < (int)TreeCategoryType.RemovedTree ? Math.Max(0, _stemsResidual[period] - value) : 0;
                }
                else if (_stemsResidual[period] == 0)
                {
                    harvestArray[period] = Math.Max(0, _stems[period] - value);
                }
                else if (_stems[period] == _stemsResidual[period])
                {
                    harvestArray[period] = Math.Max(0, _stemsResidual[period] - value);
                }
                else
                {
                    harvestArray[period] += Math.Max(0, _stemsResidual[period] - value);
                }
            }

            _stemsResidual[period] = value;
            // A residual under 0.000001 sets the residual category to RemovedTree; raising the
            // residual later does not restore the category here.
            if (value < 0.000001)
            {
                _treeCategoryResidual[period] = TreeCategoryType.RemovedTree;
            }
        }

        #endregion Private methods

        public TreeBiomass GetBiomass(int period)
        {
            return _biomass[period];
        }
        public void SetBiomass(TreeBiomass biomass, int period)
        {
            _biomass[period] = biomass;
        }
        public float GetDefaultAgeWhenPlanted()
        {
            // Computed on every call; unlike the height, it is not cached.
            return GetTreeAgeWhenPlanted(TreeOrigin, SpeciesGroup);
        }
        public float GetDefaultHeightWhenPlanted()
        {
            // The result is cached after the first call, so later changes to TreeOrigin do not
            // change it. Clone copies the cache along with the other fields.
            if (_defaultHeightWhenPlanted == null)
            {
                _defaultHeightWhenPlanted = GetTreeHeightWhenPlanted(TreeOrigin, SpeciesGroup);
            }
            return _defaultHeightWhenPlanted.Value;
        }

        private void checkTreeValidAsOverstorey(ref TreeType treeType)
        {
            // Uses the current-period diameter even when a residual slot is passed. The
            // subtraction removes only the flag because the test has already shown it is set.
            if ((treeType & TreeType.Overstorey) > 0 && this.Diameter < 8)
            {
                // If tree is below cleaning limit, update tree state
                treeType -= TreeType.Overstorey;
            }
        }
        public float GetCalculationAgeTotal(int period)
        {
            // Same rule as GetAgeTotal, applied to the calculation age.
            return getAgeTotal(period, _calculationAgeBH);
        }

        public float GetAgeTotal(int period, bool getFromAgeBH = true)
        {
            // With getFromAgeBH false, the stored total is returned unless it is below the
            // breast-height age, in which case it is recomputed.
            return getFromAgeBH || (_ageTotal[period] < _ageBH[period]) ?
                getAgeTotal(period, _ageBH) : _ageTotal[period];
        }

        private float getAgeTotal(int period, float[] ages)
        {
            // Trees whose category sorts below WaitingTree, and any tree at least 13 tall, get age
            // plus AgeToBH. Others get AgeToBH scaled by height over 13 and ignore the ages array;
            // for example, AgeToBH 10 and height 6.5 give 5.
            if ((_treeCategory[period] < TreeCategoryType.WaitingTree || _height[period] >= 13))
                return ages[period] + AgeToBH;
            return AgeToBH * _height[period] / 13f;
        }
        public bool IsGPSEastNull()
        {
            return _isGpsEastNull;
        }
        public bool IsGPSNorthNull()
        {
            return _isGpsNorthNull;
        }
        public bool IsOriginalIdNull()
        {
            return _isOriginalIdNull;
        }
        public bool IsInitialAgeNull()
        {
            return _isInitialAgeNull;
        }
        public bool IsInitialHeightNull()
        {
            return _isInitialHeightNull;
        }
        public bool IsOverstoreyTree()
        {
            // Matches when the before or the residual type carries any of the three flags in the
            // current period.
            return this.IsTypeOf(
                TreeType.Overstorey | TreeType.Retained | TreeType.SeedTree,
                _tUnit.CurrentPeriod);
        }

        /// <summary>
        /// The layer that the tree belongs to. Only set for young stand models. Used to determine if the tree will cause a high stump when cut.
        /// </summary>
        public Guid LayerId { get; set; }
        public bool IsOverstoreyTree(int period, bool before)
        {
            // Checks only the before type or only the residual type, as chosen by before.
            return this.IsTypeOf(
                TreeType.Overstorey | TreeType.Retained | TreeType.SeedTree,
                period,
                before);
        }

        public bool IsRetainedTree()
        {
            return this.IsTypeOf(TreeType.Retained, _tUnit.CurrentPeriod);
        }
        public bool IsTypeOf(TreeType t)
        {
            return IsTypeOf(t, _tUnit.CurrentPeriod);
        }
        public bool IsTypeOf(TreeType t, int period)
        {
            // ORs the before and residual types, so a flag set on either side matches. A mask
            // matches if any one of its bits is set.
            return (((int)(_treeType[period] | _treeTypeResidual[period]) & (int)t) > 0);
        }
        public bool IsTypeOf(TreeType t, bool before)
        {
            return IsTypeOf(t, _tUnit.CurrentPeriod, before);
        }

        public bool IsTypeOf(TreeType t, int period, bool before)
        {
            return before ?
                (((int)_treeType[period] & (int)t) > 0) :
                (((int)_treeTypeResidual[period] & (int)t) > 0);
        }
        public bool IsTypeOf(TreeType? t, int period)
        {
            // A null mask never matches.
            if (t == null) return false;
            return IsTypeOf(t.Value, period);
        }

        public bool IsValidAndNotRemoved(bool before, int currentPeriod)
        {
            // True when the chosen category shares no bits with InvalidTree's value.
            return ((int)(before ? TreeCategoryArray[currentPeriod] : TreeCategoryResidualArray[currentPeriod]) &
                (int)(TreeCategoryType.InvalidTree)) <= 0;
        }
        public bool IsValid(bool before, int currentPeriod)
        {
            return ((int)(before ? TreeCategoryArray[currentPeriod] : TreeCategoryResidualArray[currentPeriod]) &
                (int)(TreeCategoryType.InvalidTree)) <= 0;
        }

        public bool IsOfSpecies(IEnumerable<SpeciesCode> codes)
        {
            // An empty list never matches.
            return codes.Any(IsOfSpecies);
        }
        public bool IsOfSpecies(SpeciesCode code)
        {
            return Species == code;
        }

        public bool WasIngrownInPeriod(int? period = null)
        {
            var p = period ?? _tUnit.CurrentPeriod;
            // Checks only the before-cut category.
            return TreeCategoryArray[p] == TreeCategoryType.IngrownTree;
        }

        public Tree SplitTree(float stemsToRemove)
        {
            // The removal is capped at the current residual.
            stemsToRemove = Math.Min(StemsResidual, stemsToRemove);
            var period = PredictionUnit.CurrentPeriod;
            var sp = new Tree(this.PredictionUnit, SpeciesGroup, Species, 0, TreeType, TreeCategory, period);
            // This is the share of the residual moving to the new tree, taken before the residual
            // shrinks; for example, 50 of 200 gives 0.25. The cut arrays below are divided using
            // this share.
            var per = stemsToRemove / StemsResidual;
            // Destination None keeps these stems from being booked as cut, because they move to
            // the new tree instead.
            SetStemsResidual(period, StemsResidual - stemsToRemove, CutStemsDestination.None);
            // The new tree has 0 stems before the cut and the moved stems as its residual.
            sp.SetStems(period, 0, false);
            sp.SetStemsResidual(period, stemsToRemove, CutStemsDestination.None);
            sp.DiameterArray[period] = DiameterArray[period];
            sp.HeightArray[period] = HeightArray[period];
            sp.HeightGrowthArray[period] = HeightGrowthArray[period];
            sp.GrowthArray[period] = GrowthArray[period];
            sp.BarkThicknessArray[period] = BarkThicknessArray[period];
            sp.AgeBHArray[period] = AgeBHArray[period];
            sp.AgeTotalArray[period] = AgeTotalArray[period];
            sp.BalArray[period] = BalArray[period];
            sp.BasalAreaArray[period] = BasalAreaArray[period];
            sp.CalculationAgeBHArray[period] = CalculationAgeBHArray[period];
            sp.CropTreeProbablityResidualArray[period] = CropTreeProbablityResidualArray[period];

            sp.CrownDiameterArray[period] = CrownDiameterArray[period];
            sp.CrownLengthArray[period] = CrownLengthArray[period];
            sp.MortalityArray[period] = MortalityArray[period];
            sp.DamageDegreeArray[period] = DamageDegreeArray[period];

            // With a share of 0.25 and 40 harvested, the new tree gets 10 and the source keeps 30.
            sp.StemsCutAndLeftInForestAsLitterArray[period] = StemsCutAndLeftInForestAsLitterArray[period] * per;
            sp.StemsCutAndLeftInForestAsDeadwoodArray[period] = StemsCutAndLeftInForestAsDeadwoodArray[period] * per;
            sp.StemsHarvestedArray[period] = StemsHarvestedArray[period] * per;
            sp.StemsHighStumpArray[period] = StemsHighStumpArray[period] * per;
            sp.VolumeArray[period] = VolumeArray[period];
            sp._indexOfTreatmentThatCutStems[period] = _indexOfTreatmentThatCutStems[period];

            StemsCutAndLeftInForestAsDeadwoodArray[period] *= (1 - per);
            StemsCutAndLeftInForestAsLitterArray[period] *= (1 - per);
            StemsHarvestedArray[period] *= (1 - per);
            StemsHighStumpArray[period] *= (1 - per);

            if (BiomassArray[period] != null)
            {
                // Biomass is cloned and scaled by the share for the new tree; the source's biomass
                // is left as it was.
                sp.BiomassArray[period] = BiomassArray[period].Clone() * per;
            }

            sp.LayerId = LayerId;
            sp.GPSEast = GPSEast;
            sp.GPSNorth = GPSNorth;
            // The GPS setters above clear the null flags, so the source flags are copied back
            // afterwards.
            sp._isGpsEastNull = _isGpsEastNull;
            sp._isGpsNorthNull = _isGpsNorthNull;
            sp.TreeOrigin = this.TreeOrigin;
            // These setters also clear the new tree's missing-age and missing-height flags.
            sp.InitialAge = InitialAge;
            sp.InitialHeight = InitialHeight;
            sp.InitialSapling = InitialSapling;

            for (int i = 0; i < period; i++)
            {
                sp.TreeCategoryArray[i] = TreeCategoryType.InvalidTree;
                sp.TreeCategoryResidualArray[i] = TreeCategoryType.InvalidTree;
            }
            // The before category is invalid and the residual category is copied, so the new tree
            // counts only after the cut in this period.
            sp.TreeCategoryArray[period] = TreeCategoryType.InvalidTree;
            sp.TreeCategoryResidualArray[period] = TreeCategoryResidualArray[period];
            sp.TreeTypeResidualArray[period] = TreeTypeResidualArray[period];
            return sp;
        }

        public bool IsOfSpeciesGroup(IEnumerable<SpeciesGroupCode> codes)
        {
            return codes.Any(IsOfSpeciesGroup);
        }

        public bool IsOfSpeciesGroup(SpeciesGroupCode code)
        {
            return SpeciesGroup == code;
        }

        public void KillTree()
        {
            // Setting StemsResidual goes through the Harvested destination, so whatever remained
            // is booked as harvested. The residual type then gains Dead and mortality becomes 1.
            StemsResidual = 0;
            TreeCategoryResidual = TreeCategoryType.RemovedTree;
            this.TreeTypeResidual |= TreeType.Dead;
            Mortality = 1.0f;
        }

        public override string ToString()
        {
            // OriginalId and Species never change after construction, so the cached text stays
            // valid.
            if (_toString == null)
                updateString();
            return _toString;
        }

        #region Public methods

        public void UpdateBasalArea(int currentPeriod)
        {
            var dia = _diameter[currentPeriod];
            // Converts the period's diameter through BasalAreaConverter. Call this after any
            // direct write to the diameter array.
            _basalArea[currentPeriod] = (float)BasalAreaConverter.DiameterToBasalArea(dia);
        }

        #endregion Public methods


        public static bool IsPlantedOrSown(TreeOrigin treeOrigin)
        {
            // True when any of the four planting or sowing flags is set.
            return (treeOrigin & (TreeOrigin.BareRoot | TreeOrigin.Containerized | TreeOrigin.Breeded | TreeOrigin.Sown)) > 0;
        }

        #region Copy constructors
        public Tree Clone()
        {
            // The memberwise copy keeps OriginalId, OriginalTreeGuid, PredictionUnit, _tUnit and
            // the scalar values. Biomass entries are cloned one by one, and null entries stay
            // null.
            var t = (Tree)MemberwiseClone();
            // Every per-period array is recloned, so the copy shares none of them with the source.
            t.TreeGuid = Guid.NewGuid();
            t._bal = (double[])_bal.Clone();
            t._barkThickness = (float[])_barkThickness.Clone();
            t._windMortality = (float[])_windMortality.Clone();
            t._calculationAgeBH = (float[])_calculationAgeBH.Clone();
            t._ageBH = (float[])_ageBH.Clone();
            t._ageTotal = (float[])_ageTotal.Clone();
            t._diameter = (float[])_diameter.Clone();
            t._basalArea = (float[])_basalArea.Clone();
            t._growth = (float[])_growth.Clone();
            t._heightGrowth = (float[])_heightGrowth.Clone();
            t._height = (float[])_height.Clone();
            t._mortality = (float[])_mortality.Clone();
            t._volume = (float[])_volume.Clone();
            t._stems = (float[])_stems.Clone();
            t._stemsResidual = (float[])_stemsResidual.Clone();
            t._stemsHarvested = (float[])_stemsHarvested.Clone();
            t._stemsCutButLeftInForestAsLitter = (float[])_stemsCutButLeftInForestAsLitter.Clone();
            t._stemsCutButLeftInForestAsDeadwood = (float[])_stemsCutButLeftInForestAsDeadwood.Clone();
            t._stemsHighStump = (float[])_stemsHighStump.Clone();
            t._cropTreeProbability = (float[])_cropTreeProbability.Clone();
            t._cropTreeProbabilityResidual = (float[])_cropTreeProbabilityResidual.Clone();
            t._treeType = (TreeType[])_treeType.Clone();
            t._treeTypeResidual = (TreeType[])_treeTypeResidual.Clone();
            t._treeCategory = (TreeCategoryType[])_treeCategory.Clone();
            t._treeCategoryResidual = (TreeCategoryType[])_treeCategoryResidual.Clone();
            t._biomass = new TreeBiomass[_biomass.Length];
            for (int i = 0; i < _biomass.Length; i++)
            {
                t._biomass[i] = _biomass[i] != null ? _biomass[i].Clone() : null;
            }
            t._crownDiameterArray = (float[])_crownDiameterArray.Clone();
            t._crownLengthArray = (float[])_crownLengthArray.Clone();
            t._damageDegree = (DamageDegree[])_damageDegree.Clone();
            t._indexOfTreatmentThatCutStems = (int[])_indexOfTreatmentThatCutStems.Clone();
            return t;
        }
        public Tree Clone(PredictionUnit p)
        {
            var t = Clone();
            // Rebinds the copy to another unit and reloads AgeToBH from that unit's site data.
            // Ages already stored are not recomputed.
            t._tUnit = p.TreatmentUnit;
            t.PredictionUnit = p;
            t.AgeToBH = (float)p.SiteData.AgeToBH[SpeciesGroup];
            return t;
        }
        #endregion

        internal void SetTreatmentUnit(TreatmentUnit t)
        {
            // Changes only the source of the current period; PredictionUnit stays as it was.
            _tUnit = t;
        }
        internal void Grow(int currPer, int prevPer)
        {
            // A tree already ingrown in currPer is left as it is. For any other tree, the category
            // taken from the previous residual picks the branch below.
            if (WasIngrownInPeriod(currPer))
            {
                return;
            }
            _treeType[currPer] = _treeTypeResidual[prevPer];
            _treeCategory[currPer] = _treeCategoryResidual[prevPer];
            // Sapling damage is reset to None for the new period.
            _damageDegree[currPer] = DamageDegree.None; // Reset saplingdamage for this period
            switch (_treeCategory[currPer])
            {
                case TreeCategoryType.Tree:
                    // Trees age 5 per step and lose the mortality share of last period's residual;
                    // for example, 400 residual at mortality 0.05 gives 380. They also add last
                    // period's diameter growth, and the cut arrays restart at 0.
                    _calculationAgeBH[currPer] = _calculationAgeBH[prevPer] + 5;
                    _ageBH[currPer] = _ageBH[prevPer] + 5;
                    _ageTotal[currPer] = _ageTotal[prevPer] + 5;
                    _stems[currPer] = _stemsResidual[prevPer] * (1 - _mortality[prevPer]);
                    //This makes the minimum number of stems go from 1 mill. to 10.
                    //This is done to shorten the simulation.
                    if (_stems[currPer] < MinStemsThreshold)
                    {
                        _stems[currPer] = 0;
                    }
                    _stemsResidual[currPer] = _stems[currPer];
                    _stemsHarvested[currPer] = 0;
                    _stemsCutButLeftInForestAsLitter[currPer] = 0;
                    _stemsCutButLeftInForestAsDeadwood[currPer] = 0;
                    _stemsHighStump[currPer] = 0;
                    _diameter[currPer] = _diameter[prevPer] + _growth[prevPer];
                    // With no stems left, the tree becomes RemovedTree and is flagged Dead.
                    if (_stems[currPer] < float.Epsilon)
                    {
                        _treeCategory[currPer] = TreeCategoryType.RemovedTree;
                        _treeType[currPer] |= TreeType.Dead;
                    }

                    _treeCategoryResidual[currPer] = _treeCategory[currPer];
                    UpdateBasalArea(currPer);
                    break;

                // An ingrown tree keeps its diameter and stem count with no mortality. Its
                // residual category becomes Tree, so it takes the Tree branch next step.
                case TreeCategoryType.IngrownTree:
                    _treeCategoryResidual[currPer] = TreeCategoryType.Tree;
                    _diameter[currPer] = _diameter[prevPer];
                    _stems[currPer] = _stems[prevPer];
                    _stemsResidual[currPer] = _stems[currPer];
                    _stemsHarvested[currPer] = 0;
                    _stemsCutButLeftInForestAsLitter[currPer] = 0;
                    _stemsCutButLeftInForestAsDeadwood[currPer] = 0;
                    _stemsHighStump[currPer] = 0;
                    UpdateBasalArea(currPer);
                    break;

                case TreeCategoryType.Sapling:
                    // Saplings age and lose stems like trees, but they grow in height rather than
                    // diameter and carry forward the crop-tree probability. No MinStemsThreshold
                    // cut-off applies to them.
                    _calculationAgeBH[currPer] = _calculationAgeBH[prevPer] + 5;
                    _ageBH[currPer] = _ageBH[prevPer] + 5;
                    _ageTotal[currPer] = _ageTotal[prevPer] + 5;
                    _stems[currPer] = _stemsResidual[prevPer] * (1 - _mortality[prevPer]);
                    _stemsResidual[currPer] = _stems[currPer];
                    _stemsHarvested[currPer] = 0;
                    _stemsCutButLeftInForestAsLitter[currPer] = 0;
                    _stemsCutButLeftInForestAsDeadwood[currPer] = 0;
                    _stemsHighStump[currPer] = 0;
                    _height[currPer] = _height[prevPer] +
                        _heightGrowth[prevPer];

                    _cropTreeProbability[currPer] = _cropTreeProbabilityResidual[prevPer];
                    _cropTreeProbabilityResidual[currPer] =
                        _cropTreeProbability[currPer];

                    if (_stems[currPer] < float.Epsilon)
                    {
                        _treeCategory[currPer] = TreeCategoryType.RemovedTree;
                        _treeType[currPer] |= TreeType.Dead; // Set as dead for patch cut aggregated output

                    }
                    _treeCategoryResidual[currPer] = _treeCategory[currPer];
                    break;

                case TreeCategoryType.WaitingSapling:
                    // Only the crop-tree probability is carried forward; stems, ages and sizes
                    // keep whatever currPer already holds.
                    _cropTreeProbability[currPer] = _cropTreeProbabilityResidual[prevPer];
                    _cropTreeProbabilityResidual[currPer] =
                        _cropTreeProbability[currPer];
                    break;

                case TreeCategoryType.WaitingTree:
                    // Checks the residual category already stored for currPer. If it is
                    // RemovedTree, it becomes Tree again, the residual is reset to the stored
                    // before count and the cut arrays are cleared.
                    if (_treeCategoryResidual[currPer] == TreeCategoryType.RemovedTree)
                    {
                        _treeCategoryResidual[currPer] = TreeCategoryType.Tree;
                        _stemsResidual[currPer] = _stems[currPer];
                        _stemsHarvested[currPer] = 0;
                        _stemsCutButLeftInForestAsLitter[currPer] = 0;
                        _stemsCutButLeftInForestAsDeadwood[currPer] = 0;
                        _stemsHighStump[currPer] = 0;
                    }
                    break;

                case TreeCategoryType.RemovedTree:
                case TreeCategoryType.InvalidTree:
                    // Removed and invalid trees are zeroed for the period and flagged Dead; the
                    // diameter is left as it was.
                    _calculationAgeBH[currPer] = 0;
                    _ageBH[currPer] = 0;
                    _ageTotal[currPer] = 0;
                    _stems[currPer] = 0;
                    _stemsResidual[currPer] = 0;
                    _stemsHarvested[currPer] = 0;
                    _stemsCutButLeftInForestAsLitter[currPer] = 0;
                    _stemsCutButLeftInForestAsDeadwood[currPer] = 0;
                    _stemsHighStump[currPer] = 0;
                    _height[currPer] = 0;
                    _treeCategoryResidual[currPer] = _treeCategory[currPer];
                    _treeType[currPer] |= TreeType.Dead; // Set as dead for patch cut aggregated output
                    break;
                default:
                    break;
            }
            // The residual type starts each period equal to the before type.
            _treeTypeResidual[currPer] = _treeType[currPer];
        }

        /// <summary>
        /// Updates BAL.
        /// </summary>
        internal void update(int currentPeriod, double newBal, double diameterLimit, bool before)
        {
            // Stores newBal in the period's slot, which Bal and BalArray read.
            _bal[currentPeriod] = newBal;
        }

        internal void IncreaseMaxPeriod(int maxPeriod)
        {
            // Resizes every period array to maxPeriod and keeps existing values. New slots hold
            // default values and are not marked InvalidTree, and a smaller maxPeriod truncates the
            // arrays.
            Array.Resize(ref _calculationAgeBH, maxPeriod);
            Array.Resize(ref _ageBH, maxPeriod);
            Array.Resize(ref _ageTotal, maxPeriod);
            Array.Resize(ref _bal, maxPeriod);
            Array.Resize(ref _basalArea, maxPeriod);
            Array.Resize(ref _diameter, maxPeriod);
            Array.Resize(ref _barkThickness, maxPeriod);
            Array.Resize(ref _growth, maxPeriod);
            Array.Resize(ref _height, maxPeriod);
            Array.Resize(ref _heightGrowth, maxPeriod);
            Array.Resize(ref _mortality, maxPeriod);
            Array.Resize(ref _windMortality, maxPeriod);
            Array.Resize(ref _treeCategory, maxPeriod);
            Array.Resize(ref _treeCategoryResidual, maxPeriod);
            Array.Resize(ref _treeType, maxPeriod);
            Array.Resize(ref _treeTypeResidual, maxPeriod);
            Array.Resize(ref _stems, maxPeriod);
            Array.Resize(ref _stemsResidual, maxPeriod);
            Array.Resize(ref _stemsHarvested, maxPeriod);
            Array.Resize(ref _stemsCutButLeftInForestAsLitter, maxPeriod);
            Array.Resize(ref _stemsCutButLeftInForestAsDeadwood, maxPeriod);
            Array.Resize(ref _stemsHighStump, maxPeriod);
            Array.Resize(ref _cropTreeProbability, maxPeriod);
            Array.Resize(ref _cropTreeProbabilityResidual, maxPeriod);
            Array.Resize(ref _volume, maxPeriod);
            Array.Resize(ref _biomass, maxPeriod);
            Array.Resize(ref _crownDiameterArray, maxPeriod);
            Array.Resize(ref _crownLengthArray, maxPeriod);
            Array.Resize(ref _damageDegree, maxPeriod);
            Array.Resize(ref _indexOfTreatmentThatCutStems, maxPeriod);
        }

        private void initializeArrays(int maxPeriods, int currentPeriod)
        {
            _calculationAgeBH = new float[maxPeriods];
            _ageBH = new float[maxPeriods];
            _ageTotal = new float[maxPeriods];
            _diameter = new float[maxPeriods];
            _bal = new double[maxPeriods];
            _basalArea = new float[maxPeriods];
            _barkThickness = new float[maxPeriods];
            _growth = new float[maxPeriods];
            _heightGrowth = new float[maxPeriods];
            _height = new float[maxPeriods];
            _mortality = new float[maxPeriods];
            _windMortality = new float[maxPeriods];
            _volume = new float[maxPeriods];
            _stems = new float[maxPeriods];
            _stemsResidual = new float[maxPeriods];
            _stemsHarvested = new float[maxPeriods];
            _stemsCutButLeftInForestAsLitter = new float[maxPeriods];
            _stemsCutButLeftInForestAsDeadwood = new float[maxPeriods];
            _stemsHighStump = new float[maxPeriods];
            _cropTreeProbability = new float[maxPeriods];
            _cropTreeProbabilityResidual = new float[maxPeriods];
            _treeType = new TreeType[maxPeriods];
            _treeTypeResidual = new TreeType[maxPeriods];
            _treeCategory = new TreeCategoryType[maxPeriods];
            _treeCategoryResidual = new TreeCategoryType[maxPeriods];
            _biomass = new TreeBiomass[maxPeriods];
            _windMortality = new float[maxPeriods];
            _crownLengthArray = new float[maxPeriods];
            _crownDiameterArray = new float[maxPeriods];
            _damageDegree = new DamageDegree[maxPeriods];
            _indexOfTreatmentThatCutStems = new int[maxPeriods];

            // Marks periods before creation as invalid, so the tree does not count in them.
            for (int i = 0; i < currentPeriod; i++)
            {
                _treeCategory[i] = TreeCategoryType.InvalidTree;
                _treeCategoryResidual[i] = TreeCategoryType.InvalidTree;
                _damageDegree[i] = DamageDegree.None;
            }
        }

        internal void updateCategory(int currentPeriod)
        {
            // Tests the bits of TreeType.Sapling alone and sets the before and residual categories
            // to match.
            if (((int)_treeType[currentPeriod] &
                 (int)TreeType.Sapling) > 0)
            {
                _treeCategory[currentPeriod] = TreeCategoryType.Sapling;
            }
            else
            {
                _treeCategory[currentPeriod] = TreeCategoryType.Tree;
            }

            _treeCategoryResidual[currentPeriod] =
                _treeCategory[currentPeriod];
        }

        internal bool UpdateOverstoreyState(double diamLimitOverstorey)
        {
            // Check if overstorey and smaller than limit
            if (DatabaseOrigin && TreeTypeArray[0].HasFlag(TreeType.Overstorey))
                return false;
            // Otherwise, the Overstorey flag is dropped when the current diameter is below 90% of
            // the limit; a limit of 10 gives 9. The TreeType setter copies the result to the
            // residual. Returns whether the flag was removed.
            if (TreeType.HasFlag(TreeType.Overstorey)
                && Diameter < 0.9 * diamLimitOverstorey)
            {
                // If tree is below max cleaning limit, update tree state
                TreeType -= TreeType.Overstorey;
                return true;
            }
            return false;
        }
        private void updateString()
        {
            // Species is formatted by its enum name.
            _toString = OriginalId.ToString()
                        + " (" + Species + ")";
        }


        object ICloneable.Clone()
        {
            // Gives ICloneable callers the same deep copy as the typed Clone.
            return Clone();
        }
    }
}
