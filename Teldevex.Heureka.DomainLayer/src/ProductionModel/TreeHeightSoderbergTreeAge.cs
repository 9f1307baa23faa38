/*
 * Predicts individual tree height with regional regression equations, where the height is the
 * exponential of a linear sum of terms in diameter, age, site index, stand density, relative tree
 * size, geography and species mix. A getCommonData overload must run first: it stores the
 * stand-level values and picks the region's coefficient arrays in instance fields.
 * calculateTreeHeight then routes each tree by species group to one per-species equation that
 * reads those shared fields. GetTreeHeight does both steps for one tree from explicit arguments,
 * replacing whatever stand state the instance held.
 */
using System;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;


namespace Teldevex.Heureka.DomainLayer.ProductionModel
{
    /// <summary>
    /// Söderberg model using diameter and tree age as input.
    /// </summary>
    public class TreeHeightSoderbergTreeAge : TreeHeightBase
    {
        #region Private variables

        /// <summary>
        /// Site index scaled by SiteIndexFactor and multiplied by 10. The getCommonData overloads
        /// always zero one of the pair, so at most one of them is nonzero and the other equation
        /// term drops out.
        /// </summary>
        private double _sisPine;
        private double _sisSpruce;
        /// <summary>
        /// Largest diameter in the stand, used to turn each tree's diameter into a share of it. A
        /// value of 0 makes that share infinite or NaN.
        /// </summary>
        private double _maxDiameter;
        private double _latitude;
        /// <summary>
        /// Squares and the latitude-altitude product are computed once per stand, so the per-tree
        /// equations only multiply them by coefficients.
        /// </summary>
        private double _latitudeSqr;
        private double _altitude;
        private double _altitudeSqr;
        private double _latAlt;
        /// <summary>
        /// Total basal area capped at 80, plus its square, shared by every species equation.
        /// </summary>
        private double _baTotal;
        private double _baTotalSqr;
        /// <summary>
        /// Pine, spruce, birch and beech shares of the stand. Each equation uses only the shares
        /// its coefficient array has slots for.
        /// </summary>
        private double _tp;
        private double _gp;
        private double _bop;
        private double _bp;
        /// <summary>
        /// Site flags stored as 0 or 1, so a coefficient is added only when its flag is set.
        /// </summary>
        private int _closeToCoast;
        private int _maritime;
        private int _sost;
        private int _reg5;
        private int _split;
        private int _continental;

        /// <summary>
        /// Region-specific arrays chosen by getCommonData. Until one overload has run they are
        /// null, and any pine, contorta, spruce, birch or other-deciduous height then throws on
        /// indexing. Beech and oak read fixed static arrays instead.
        /// </summary>
        private double[] _pineCoeff;
        private double[] _spruceCoeff;
        private double[] _birchCoeff;
        private double[] _deciduousCoeff;

        #endregion  

        /// <summary>
        /// Uses InitialSource.UseFunction and passes 1.0 in the position where the other
        /// constructor passes the table's SiteIndexAdjustmentFactor.
        /// </summary>
        public TreeHeightSoderbergTreeAge()
            :base(InitialSource.UseFunction, 1.0)
        {
            // Empty
        }
        /// <summary>
        /// Takes the initial height source and the site index adjustment factor from the production
        /// model control table.
        /// </summary>
        public TreeHeightSoderbergTreeAge(ProductionModelControlTable table)
            :base(table.InitialHeightSource, table.SiteIndexAdjustmentFactor)
        {
            // Empty
        }

        #region Base Class methods

        /// <summary>
        /// Calculates the (dominant) height of a tree. 
        /// </summary>
        protected internal override
            double calculateTreeHeight(Tree tree)
        {
            // Passes the tree's AgeBH as the age, so the equations work on that age and not on any
            // other age the tree may carry.
            return calculateTreeHeight(tree.SpeciesGroup, 
                tree.Diameter, 
                tree.AgeBH);
        }
        /// <summary>
        /// Clamps the age, dispatches to a species equation and rejects unusable results. The stand
        /// fields used by the equations must already be set by getCommonData.
        /// </summary>
        protected internal override double calculateTreeHeight(SpeciesGroupCode speciesGroup, double diameter, double age)
        {
            // Ages below 2 are raised to 2. This keeps the d / A term finite and keeps A + 10
            // positive, so age 0 gives ARec = 1/12 rather than a division by zero.
            if (age < 2)
                age = 2.0;

            double height;
            switch (speciesGroup) {
                // Larch has no equation of its own and falls through to the pine equation.
                case SpeciesGroupCode.Larch:
                case SpeciesGroupCode.Pine:
                    height = getPineHeight(diameter, age);
                    break;
                case SpeciesGroupCode.Contorta:
                    height = getContortaHeight(diameter, age);
                    break;
                case SpeciesGroupCode.Spruce:
                    height = getSpruceHeight(diameter, age);
                    break;
                case SpeciesGroupCode.Birch:
                    height = getBirchHeight(diameter, age);
                    break;
                case SpeciesGroupCode.Beech:
                    height = getBeechHeight(diameter, age);
                    break;
                case SpeciesGroupCode.Oak:
                    height = getOakHeight(diameter, age);
                    break;
                // Every group not listed, including any other deciduous code, uses the general
                // deciduous equation.
                default:
                    height = getDeciduousHeight(diameter, age);
                    break;
            }

            // Math.Exp cannot return a negative number, so in practice this catches NaN or
            // infinite results. These can come from bad inputs such as a zero maximum diameter, a
            // zero basal area share denominator or an exponent large enough to overflow.
            if (height < 0.0 || Double.IsNaN(height) || Double.IsInfinity(height))
                throw new HeurekaModelErrorException("Invalid height, must be >= 0");

            return height;
        }

        /// <summary>
        /// Calculates variables common for all trees in this prediction unit
        /// </summary>
        /// <exception cref="HeurekaModelErrorException"></exception>
        protected internal override
            void getCommonData(PredictionUnit pUnit)
        {
            // Only Pine selects the pine slot here. Every other site index species, contorta
            // included, puts the spruce site index into the spruce slot. For example, a spruce
            // site index of 26 with factor 1.0 gives _sisSpruce = 260 and _sisPine = 0.
            if (pUnit.Before.SiteIndexSpecies == SpeciesGroupCode.Pine)
            {
                _sisPine = SiteIndexFactor * (pUnit.Before.SiteIndexPine * 10); // Model expects the SIS as dm, ie 10 timer higher.
                _sisSpruce = 0.0;
            }
            else
            {
                _sisSpruce = SiteIndexFactor * (pUnit.Before.SiteIndexSpruce * 10); // Model expects the SIS as dm, ie 10 timer higher.
                _sisPine = 0.0;
            }

            // Stand aggregates are read from the After state of the tree collection.
            TreeCollection.AggregatedValues afterAggregatedValues = pUnit.Trees.After;
            _maxDiameter = afterAggregatedValues.MaxDiameter;

            _latitude = pUnit.SiteData.Latitude;
            // Latitude and altitude are used raw and also squared, e.g. latitude 60 gives 3600 and
            // altitude 200 gives 40000, with their product 12000 for the birch equation.
            _latitudeSqr = Math.Pow(_latitude, 2);
            _altitude = pUnit.SiteData.Altitude;
            _altitudeSqr = Math.Pow(_altitude, 2);
            _latAlt = _latitude * _altitude;
            // Basal area is capped at 80 before it is squared, so a stand of 95 is treated as 80
            // (squared 6400). The cap does not apply to the denominators for _bp and _bop, and a
            // basal area of 0 makes both of them NaN or Infinity.
            _baTotal = Math.Min(80, afterAggregatedValues.BasalArea);
            _baTotalSqr = Math.Pow(_baTotal, 2);
            // Spruce share taken from the species distribution that includes overstorey trees.
            _gp = afterAggregatedValues.SpeciesDistributionInclOverstorey[SpeciesGroupCode.Spruce];
            // The pine term is the conifer share, including overstorey, minus the spruce share. A
            // stand with 0.7 conifers and 0.3 spruce gets _tp = 0.4, so any non-spruce conifer
            // counts toward it.
            _tp = afterAggregatedValues.ConiferProportionInclOverstorey - _gp;
            // Birch and beech shares are species basal area divided by the real, uncapped total.
            _bp = afterAggregatedValues.SpeciesBasalArea[SpeciesGroupCode.Birch] / afterAggregatedValues.BasalArea;
            _bop = afterAggregatedValues.SpeciesBasalArea[SpeciesGroupCode.Beech] / afterAggregatedValues.BasalArea;
            // Climate and region booleans from the site data become 0/1 multipliers for the
            // equation terms.
            _maritime = pUnit.SiteData.IsMaritimeClimate ? 1 : 0;
            _continental = pUnit.SiteData.IsContinentalClimate ? 1 : 0;
            _split = pUnit.SiteData.Split ? 1 : 0;
            _reg5 = pUnit.SiteData.IsRegion5 ? 1 : 0;
            _closeToCoast = pUnit.SiteData.IsNearCoast ? 1 : 0;
            _sost = pUnit.SiteData.IsSouthEast ? 1 : 0;

            // Middle Sweden has its own pine coefficients but reuses the northern spruce, birch
            // and deciduous arrays. A value not matched by any case leaves the arrays from the
            // previous call, or null on a fresh instance.
            switch (pUnit.SiteData.PartOfSweden)
            {
                case PartOfSweden.North:
                    _pineCoeff = _PineNorthCoeff;
                    _spruceCoeff = _SpruceNorthCoeff;
                    _birchCoeff = _BirchNorthCoeff;
                    _deciduousCoeff = _DeciduousNorthCoeff;
                    break;
                case PartOfSweden.Middle:
                    _pineCoeff = _PineMiddleCoeff;
                    _spruceCoeff = _SpruceNorthCoeff;
                    _birchCoeff = _BirchNorthCoeff;
                    _deciduousCoeff = _DeciduousNorthCoeff;
                    break;
                case PartOfSweden.South:
                    _pineCoeff = _PineSouthCoeff;
                    _spruceCoeff = _SpruceSouthCoeff;
                    _birchCoeff = _BirchSouthCoeff;
                    _deciduousCoeff = _DeciduousSouthCoeff;
                    break;
            }
        }
        /// <summary>
        /// Does the same as the prediction-unit overload but from explicit arguments, so
        /// GetTreeHeight can be used without a PredictionUnit. The species shares are stored as
        /// given, with no division by basal area.
        /// </summary>
        private void getCommonData(
            PartOfSweden partOfSweden,
            SpeciesGroupCode dominantSpecies,
            double siteIndexDominantSpecies,
            double maxDiameter,
            double latitude,
            double altitude,
            double totalBasalArea,
            double propPine,
            double propSpruce,
            double propBirch,
            double propBeech,
            bool maritime,
            bool continental,
            bool split,
            bool region5,
            bool southEast,
            bool coast)
        {
            // Unlike the prediction-unit overload, Contorta as dominant species also puts the site
            // index into the pine slot.
            if (dominantSpecies == SpeciesGroupCode.Pine || dominantSpecies == SpeciesGroupCode.Contorta)
            {
                _sisPine = SiteIndexFactor * (siteIndexDominantSpecies * 10); // Model expects the SIS as dm, ie 10 timer higher.
                _sisSpruce = 0.0;
            }
            else
            {
                _sisSpruce = SiteIndexFactor * (siteIndexDominantSpecies * 10); // Model expects the SIS as dm, ie 10 timer higher.
                _sisPine = 0.0;
            }

            // No check is made on maxDiameter. Passing 0 leads to an infinite or NaN ordDiam in
            // the equations and then to the exception in calculateTreeHeight.
            _maxDiameter = maxDiameter;
            _latitude = latitude;
            _latitudeSqr = Math.Pow(_latitude, 2);
            _altitude = altitude;
            _altitudeSqr = Math.Pow(_altitude, 2);
            _latAlt = _latitude * _altitude;
            // Same cap at 80 as the prediction-unit overload.
            _baTotal = Math.Min(80, totalBasalArea);
            _baTotalSqr = Math.Pow(_baTotal, 2);
            // Pine and spruce shares are stored directly. The prediction-unit overload instead
            // derives the pine share as the conifer share minus the spruce share.
            _tp = propPine;
            _gp = propSpruce;
            _bp = propBirch;
            _bop = propBeech;
            _maritime = maritime ? 1 : 0;
            _continental = continental ? 1 : 0;
            _split = split ? 1 : 0;
            _reg5 = region5 ? 1 : 0;
            _closeToCoast = coast ? 1 : 0;
            _sost = southEast ? 1 : 0;

            // Same regional choice of arrays as the other overload, with middle Sweden mixing
            // pine-middle and northern arrays.
            switch (partOfSweden)
            {
                case PartOfSweden.North:
                    _pineCoeff = _PineNorthCoeff;
                    _spruceCoeff = _SpruceNorthCoeff;
                    _birchCoeff = _BirchNorthCoeff;
                    _deciduousCoeff = _DeciduousNorthCoeff;
                    break;
                case PartOfSweden.Middle:
                    _pineCoeff = _PineMiddleCoeff;
                    _spruceCoeff = _SpruceNorthCoeff;
                    _birchCoeff = _BirchNorthCoeff;
                    _deciduousCoeff = _DeciduousNorthCoeff;
                    break;
                case PartOfSweden.South:
                    _pineCoeff = _PineSouthCoeff;
                    _spruceCoeff = _SpruceSouthCoeff;
                    _birchCoeff = _BirchSouthCoeff;
                    _deciduousCoeff = _DeciduousSouthCoeff;
                    break;
            }
        }

        /// <summary>
        /// Pine equation with 26 coefficients, where index 0 and index 25 are both added as
        /// constants inside the exponent. Example inputs: diameter 20 cm and age 50 give d = 200,
        /// dRec = 1/250 = 0.004, ARec = 1/60 ≈ 0.0167 and d/A = 4. With a stand maximum of 30 cm,
        /// ordDiam ≈ 0.667. The continental flag has no term here, and zero coefficients switch a
        /// term off for a region, such as altitude (index 15) in the north.
        /// </summary>
        private double getPineHeight(double diameter, double treeAge)
        {
            double d = diameter * 10; // cm->mm 
            double dRec = 1.0 / (d + 50);
            double A = treeAge;
            double ARec = 1.0 / (A + 10.0);
            // Relative size of the tree in the stand, 1.0 for the largest tree and smaller for the
            // others.
            double ordDiam = diameter / _maxDiameter;


            return
                    Math.Exp(_pineCoeff[0]
                        + dRec * _pineCoeff[1]
                        + Math.Pow(dRec, 2) * _pineCoeff[2]
                        + ARec * _pineCoeff[3]
                        + Math.Pow(ARec, 2) * _pineCoeff[4]
                        + A * _pineCoeff[5]
                        + d / A * _pineCoeff[6]
                        + _sisSpruce * _pineCoeff[7]
                        + _sisPine * _pineCoeff[8]
                        + _baTotal * _pineCoeff[9]
                        + _baTotalSqr * _pineCoeff[10]
                        + ordDiam * _pineCoeff[11]
                        + Math.Pow(ordDiam, 2) * _pineCoeff[12]
                        + _latitude * _pineCoeff[13]
                        + _latitudeSqr * _pineCoeff[14]
                        + _altitude * _pineCoeff[15]
                        + _altitudeSqr * _pineCoeff[16]
                        + _tp * _pineCoeff[17]
                        + _gp * _pineCoeff[18]
                        + _bp * _pineCoeff[19]
                        + _closeToCoast * _pineCoeff[20]
                        + _split * _pineCoeff[21]
                        + _maritime * _pineCoeff[22]
                        + _sost * _pineCoeff[23]
                        + _reg5 * _pineCoeff[24]
                        + _pineCoeff[25]);
        }

        /// <summary>
        /// Same formula and same pine coefficient array as getPineHeight, with a raised site index
        /// as the only difference.
        /// </summary>
        private double getContortaHeight(double diameter, double treeAge)
        {
            double d = diameter * 10; // cm->mm 
            double dRec = 1.0 / (d + 50);
            double A = treeAge;
            double ARec = 1.0 / (A + 10.0);
            double ordDiam = diameter / _maxDiameter;

            // The contorta equation uses the same coefficients as the pine equation and then
            // adds a constant to the SiS for pine and spruce, (30) to simulate contorta as being more adapted to grow
            // on poorer sites.
            double sisPineAdj = _sisPine > 0 ? 30 : 0;
            double sisSpruceAdj = _sisSpruce > 0 ? 30 : 0;


            return
                    Math.Exp(_pineCoeff[0]
                        + dRec * _pineCoeff[1]
                        + Math.Pow(dRec, 2) * _pineCoeff[2]
                        + ARec * _pineCoeff[3]
                        + Math.Pow(ARec, 2) * _pineCoeff[4]
                        + A * _pineCoeff[5]
                        + d / A * _pineCoeff[6]
                        + (_sisSpruce + sisSpruceAdj) * _pineCoeff[7]
                        + (_sisPine + sisPineAdj) * _pineCoeff[8]
                        + _baTotal * _pineCoeff[9]
                        + _baTotalSqr * _pineCoeff[10]
                        + ordDiam * _pineCoeff[11]
                        + Math.Pow(ordDiam, 2) * _pineCoeff[12]
                        + _latitude * _pineCoeff[13]
                        + _latitudeSqr * _pineCoeff[14]
                        + _altitude * _pineCoeff[15]
                        + _altitudeSqr * _pineCoeff[16]
                        + _tp * _pineCoeff[17]
                        + _gp * _pineCoeff[18]
                        + _bp * _pineCoeff[19]
                        + _closeToCoast * _pineCoeff[20]
                        + _split * _pineCoeff[21]
                        + _maritime * _pineCoeff[22]
                        + _sost * _pineCoeff[23]
                        + _reg5 * _pineCoeff[24]
                        + _pineCoeff[25]);
        }

        /// <summary>
        /// Spruce equation with 24 coefficients. Latitude enters only as its square (index 13), and
        /// this equation has a continental term (index 19). It has no birch share and no region 5
        /// term. The constant at index 23 is added inside the exponent alongside index 0.
        /// </summary>
        private double getSpruceHeight(double diameter, double treeAge)
        {
            double d = diameter * 10; // cm->mm 
            double dRec = 1.0 / (d + 50);
            double A = treeAge;
            double ARec = 1.0 / (A + 10.0);
            double ordDiam = diameter / _maxDiameter;



            return Math.Exp(_spruceCoeff[0]
                                + dRec * _spruceCoeff[1]
                                + Math.Pow(dRec, 2) * _spruceCoeff[2]
                                + ARec * _spruceCoeff[3]
                                + Math.Pow(ARec, 2) * _spruceCoeff[4]
                                + A * _spruceCoeff[5]
                                + d / A * _spruceCoeff[6]
                                + _sisSpruce * _spruceCoeff[7]
                                + _sisPine * _spruceCoeff[8]
                                + _baTotal * _spruceCoeff[9]
                                + _baTotalSqr * _spruceCoeff[10]
                                + ordDiam * _spruceCoeff[11]
                                + Math.Pow(ordDiam, 2) * _spruceCoeff[12]
                                + _latitudeSqr * _spruceCoeff[13]
                                + _altitude * _spruceCoeff[14]
                                + _altitudeSqr * _spruceCoeff[15]
                                + _tp * _spruceCoeff[16]
                                + _gp * _spruceCoeff[17]
                                + _closeToCoast * _spruceCoeff[18]
                                + _continental * _spruceCoeff[19]
                                + _split * _spruceCoeff[20]
                                + _maritime * _spruceCoeff[21]
                                + _sost * _spruceCoeff[22]
                                + _spruceCoeff[23]
                );
        }

        /// <summary>
        /// Birch equation with 23 coefficients. Age appears only through ARec and d/A, with no
        /// plain A term. It uses the latitude-altitude product (index 15) and has no coast or
        /// south-east terms.
        /// </summary>
        private double getBirchHeight(double diameter, double treeAge)
        {
            double d = diameter * 10; // cm->mm 
            double dRec = 1.0 / (d + 50);
            double A = treeAge;
            double ARec = 1.0 / (A + 10.0);
            double ordDiam = diameter / _maxDiameter;


            return Math.Exp(_birchCoeff[0]
                        + dRec * _birchCoeff[1]
                        + Math.Pow(dRec, 2) * _birchCoeff[2]
                        + ARec * _birchCoeff[3]
                        + Math.Pow(ARec, 2) * _birchCoeff[4]
                        + d / A * _birchCoeff[5]
                        + _sisSpruce * _birchCoeff[6]
                        + _sisPine * _birchCoeff[7]
                        + _baTotal * _birchCoeff[8]
                        + _baTotalSqr * _birchCoeff[9]
                        + ordDiam * _birchCoeff[10]
                        + Math.Pow(ordDiam, 2) * _birchCoeff[11]
                        + _latitude * _birchCoeff[12]
                        + _altitude * _birchCoeff[13]
                        + _altitudeSqr * _birchCoeff[14]
                        + _latAlt * _birchCoeff[15]
                        + _tp * _birchCoeff[16]
                        + _gp * _birchCoeff[17]
                        + _bp * _birchCoeff[18]
                        + _split * _birchCoeff[19]
                        + _maritime * _birchCoeff[20]
                        + _reg5 * _birchCoeff[21]
                        + _birchCoeff[22]
                );
        }

        /// <summary>
        /// General deciduous equation with 19 coefficients, used for every species group without
        /// its own case. It has no d/A, altitude or birch-share term. The northern array has a zero
        /// at index 2, so the squared diameter term drops out there.
        /// </summary>
        private double getDeciduousHeight(double diameter, double treeAge)
        {
            double d = diameter * 10; // cm->mm 
            double dRec = 1.0 / (d + 50);
            double A = treeAge;
            double ARec = 1.0 / (A + 10.0);
            double ordDiam = diameter / _maxDiameter;


            return Math.Exp(_deciduousCoeff[0]
                        + dRec * _deciduousCoeff[1]
                        + Math.Pow(dRec, 2) * _deciduousCoeff[2]
                        + ARec * _deciduousCoeff[3]
                        + Math.Pow(ARec, 2) * _deciduousCoeff[4]
                        + A * _deciduousCoeff[5]
                        + _sisSpruce * _deciduousCoeff[6]
                        + _sisPine * _deciduousCoeff[7]
                        + _baTotal * _deciduousCoeff[8]
                        + _baTotalSqr * _deciduousCoeff[9]
                        + ordDiam * _deciduousCoeff[10]
                        + Math.Pow(ordDiam, 2) * _deciduousCoeff[11]
                        + _latitude * _deciduousCoeff[12]
                        + _tp * _deciduousCoeff[13]
                        + _gp * _deciduousCoeff[14]
                        + _maritime * _deciduousCoeff[15]
                        + _split * _deciduousCoeff[16]
                        + _closeToCoast * _deciduousCoeff[17]
                        + _deciduousCoeff[18]
                );
        }

        /// <summary>
        /// Beech equation with 14 coefficients from one array for all regions. Only the spruce site
        /// index has a term, so a stand whose site index sits in the pine slot contributes nothing
        /// through site index. The beech basal area share enters at index 10.
        /// </summary>
        private double getBeechHeight(double diameter, double treeAge)
        {
            double d = diameter * 10; // cm->mm 
            double dRec = 1.0 / (d + 50);
            double A = treeAge;
            double ARec = 1.0 / (A + 10.0);
            double ordDiam = diameter / _maxDiameter;


            return Math.Exp(_BeechCoeff[0]
                       + dRec * _BeechCoeff[1]
                       + ARec * _BeechCoeff[2]
                       + Math.Pow(ARec, 2) * _BeechCoeff[3]
                       + _sisSpruce * _BeechCoeff[4]
                       + _baTotal * _BeechCoeff[5]
                       + _baTotalSqr * _BeechCoeff[6]
                       + ordDiam * _BeechCoeff[7]
                       + Math.Pow(ordDiam, 2) * _BeechCoeff[8]
                       + _altitudeSqr * _BeechCoeff[9]
                       + _bop * _BeechCoeff[10]
                       + _split * _BeechCoeff[11]
                       + _reg5 * _BeechCoeff[12]
                       + _BeechCoeff[13]
                );
        }

        /// <summary>
        /// Oak equation with 15 coefficients from one array for all regions. It has no ARec terms,
        /// and relative diameter enters only squared. It reads the beech share _bop (index 11)
        /// rather than an oak share.
        /// </summary>
        private double getOakHeight(double diameter, double treeAge)
        {
            double d = diameter * 10; // cm->mm 
            double dRec = 1.0 / (d + 50);
            double A = treeAge;
            double ARec = 1.0 / (A + 10.0);
            double ordDiam = diameter / _maxDiameter;


            return Math.Exp(_OakCoeff[0]
                       + dRec * _OakCoeff[1]
                       + Math.Pow(dRec, 2) * _OakCoeff[2]
                       + A * _OakCoeff[3]
                       + d / A * _OakCoeff[4]
                       + _sisSpruce * _OakCoeff[5]
                       + _sisPine * _OakCoeff[6]
                       + _baTotal * _OakCoeff[7]
                       + _baTotalSqr * _OakCoeff[8]
                       + Math.Pow(ordDiam, 2) * _OakCoeff[9]
                       + _altitude * _OakCoeff[10]
                       + _bop * _OakCoeff[11]
                       + _split * _OakCoeff[12]
                       + _reg5 * _OakCoeff[13]
                       + _OakCoeff[14]
                );
        }

        /// <summary>
        /// Computes one tree's height without a PredictionUnit by setting all stand fields from the
        /// arguments and then running the normal species dispatch. Because those fields belong to
        /// the instance, the call replaces any stand state an earlier getCommonData(PredictionUnit)
        /// left for later calculateTreeHeight calls.
        /// </summary>
        public double GetTreeHeight(
            PartOfSweden partOfSweden,
            SpeciesGroupCode dominantSpecies,
            double siteIndexDominantSpecies,
            double maxDiameter,
            double latitude,
            double altitude,
            double totalBasalArea,
            double propPine,
            double propSpruce,
            double propBirch,
            double propBeech,
            bool maritime,
            bool continental,
            bool split,
            bool region5,
            bool southEast,
            bool coast,
            SpeciesGroupCode treeSpecies,
            double treeDiameter,
            double treeAge)
        {
            // Must precede the height calculation, since the species equations read the fields and
            // coefficient arrays set here.
            getCommonData(
                partOfSweden,
                dominantSpecies,
                siteIndexDominantSpecies,
                maxDiameter,
                latitude,
                altitude,
                totalBasalArea,
                propPine,
                propSpruce,
                propBirch,
                propBeech,
                maritime,
                continental,
                split,
                region5,
                southEast,
                coast);

            return calculateTreeHeight(treeSpecies, treeDiameter, treeAge);
        }


        #endregion


        #region Public Properties

        /// <summary>
        /// Display name of the model.
        /// </summary>
        public override string Name
        {
            get { return "Söderberg Tree Age"; }
        }

        #endregion

        #region Private Data

        #region Coefficients for North
        /// <summary>
        /// Pine coefficients for the north, read by position. The order must match the term order
        /// in getPineHeight and getContortaHeight, so inserting or removing an entry shifts every
        /// later term.
        /// </summary>
        private static readonly double[] _PineNorthCoeff =
		{
               -8.2981,
             -279.95,
             6781.6,
             -8.0059,
             100.56,
             -0.001899,
             -0.066679,
             0.0014751,
             0.0014142,
             0.011473,
             -0.00012937,
             -0.15622,
             0.02292,
             0.45084,
             -0.0035449,
             0.0,
             -2.0261e-07,
             0.12172,
             0.063897,
             0.0,
             -0.026745,
             -0.047547,
             -0.016487,
             0.0,
             0.0,
             0.00819
		 };

        /// <summary>
        /// Pine coefficients for middle Sweden, in the same 26-entry order as the northern pine
        /// array.
        /// </summary>
        private static readonly double[] _PineMiddleCoeff =
		{
               -81.303,
             -285.36,
             7523.3,
             -10.295,
             119.34,
             -0.0018296,
             -0.040078,
             0.0011538,
             0.0013061,
             0.011572,
             -0.00011765,
             -0.24016,
             0.063405,
             2.8478,
             -0.023177,
             0.0,
             -0.00000044140,
             0.0,
             0.029354,
             0.0,
             -0.037010,
             -0.053233,
             -0.050755,
             0.0,
             0.0,
             0.00673
         };

        /// <summary>
        /// Pine coefficients for the south. Here the altitude term (index 15) and the birch-share,
        /// south-east and region 5 terms are nonzero.
        /// </summary>
        private static readonly double[] _PineSouthCoeff =
		{
               14.687,
             -328.24,
             10788.0,
             -10.143,
             114.51,
             -0.0030959,
             -0.049050,
             0.0013824,
             0.0017327,
             0.0095731,
             -0.000095444,
             0.21060,
             -0.21919,
             -0.30430,
             0.0026409,
             -0.0000591740,
             0.0,
             0.14785,
             0.24375,
             0.12387,
             0.0,
             -0.060927,
             -0.025540,
             0.0151000,
             -0.042302,
             0.00819
         };


        /// <summary>
        /// Spruce coefficients for the north, also used for middle Sweden, laid out to match
        /// getSpruceHeight's 24 terms.
        /// </summary>
        private static readonly double[] _SpruceNorthCoeff =
		  {
              6.1585,
            -289.27,
            5276.2,
            -4.5821,
            136.00,
            -0.0010807,
            -0.038071,
            0.00074290,
            0.00058052,
            0.011361,
            -0.00010922,
            0.28029,
            -0.24060,
            -0.0000716950,
            0.00011744,
            -0.00000056669,
            0.095561,
            0.087584,
            -0.041899,
            0.013342,
            -0.039180,
            0.0,
            0.0,
            0.00832
		 };

        /// <summary>
        /// Spruce coefficients for the south, in the same 24-entry order.
        /// </summary>
        private static readonly double[] _SpruceSouthCoeff=
		 {
              6.0404,
            -330.48,
            7301.5,
            -2.4683,
            96.352,
            -0.0020097,
            -0.049498,
            0.00092562,
            0.0010289,
            0.0077592,
            -0.000068334,
            0.38474,
            -0.34260,
            0.0,
            0.00033536,
            -0.0000010375,
            0.024412,
            0.13087,
            0.0,
            0.020959,
            -0.043684,
            -0.016755,
            0.018975,
            0.00769

		 };


        /// <summary>
        /// Birch coefficients for the north, also used for middle Sweden, laid out to match
        /// getBirchHeight's 23 terms.
        /// </summary>
        private static readonly double[] _BirchNorthCoeff =
		 {
               6.4427,
             -229.19,
             4898.6,
             5.2925,
             0.0,
             -0.039008,
             0.00096299,
             0.00083824,
             0.016511,
             -0.00017611,
             -0.087603,
             0.025864,
             -0.013252,
             -0.00010123,
             -0.00000046130,
             0.0,
             -0.040542,
             -0.056039,
             0.0,
             -0.049758,
             0.0,
             0.0,
             0.01008
		 };

        /// <summary>
        /// Birch coefficients for the south. Index 3 (ARec) is zero, so age enters through ARec
        /// squared and d/A.
        /// </summary>
        private static readonly double[] _BirchSouthCoeff =
		 {
               4.6194,
             -216.24,
             4768.3,
             0.0,
             -14.308,
             -0.010377,
             0.00057275,
             0.00070769,
             0.012258,
             -0.00014025,
             0.15315,
             -0.25440,
             0.016736,
             0.0,
             0.0,
             -0.0000035533,
             -0.046067,
             0.077659,
             0.081706,
             -0.069576,
             -0.059341,
             -0.041456,
             0.01638
		 };


        /// <summary>
        /// Deciduous coefficients for the north, also used for middle Sweden, laid out to match
        /// getDeciduousHeight's 19 terms.
        /// </summary>
        private static readonly double[] _DeciduousNorthCoeff=
		 {
               6.3675,
             -109.49,
             0.0,
             -20.419,
             229.66,
             -0.0021025,
             0.0011182,
             0.0012554,
             0.017302,
             -0.00016525,
             0.64313,
             -0.34368,
             -0.023565,
             0.10443,
             0.11788,
             0.02636,
             -0.053057,
             0.13323,
             0.01602
		 };

        /// <summary>
        /// Deciduous coefficients for the south. Zeros at indexes 3, 5, 13 and 16 drop ARec, the
        /// linear age term, the pine share and the split flag.
        /// </summary>
        private static readonly double[] _DeciduousSouthCoeff=
		 {
               3.9136,
             -217.37,
             6636.0,
             0.0,
             -39.007,
             0.0,
             0.00080255,
             0.00076595,
             0.010224,
             -0.000094866,
             0.26833,
             -0.30654,
             0.024865,
             0.0,
             0.093169,
             -0.029612,
             0.0,
             -0.067029,
             0.01638
		 };

        /// <summary>
        /// Single beech array used in every region, laid out to match getBeechHeight's 14 terms.
        /// </summary>
        private static readonly double [] _BeechCoeff=  
         {
             5.6648,
             -128.84,
             -21.199,
             210.53,
             0.00015372,
             0.0097506,
             -0.000090290,
             -0.39544,
             0.29474,
             -0.0000017280,
             0.15103,
             -0.13339,
             0.097831,
             0.011400
         };

        /// <summary>
        /// Single oak array used in every region, laid out to match getOakHeight's 15 terms.
        /// </summary>
        private static readonly double [] _OakCoeff=  
         {
             5.6224,
             -247.48,
             6119.9,
             -0.0016569,
             -0.016744,
             0.00099719,
             0.0011754,
             0.010960,
             -0.00010344,
             -0.11226,
             -0.00023866,
             0.16577,
             -0.10511,
             -0.054901,
             0.014620
         };
        
        #endregion


        #endregion
    }
}
