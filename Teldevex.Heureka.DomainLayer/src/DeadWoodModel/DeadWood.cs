/*
 * Accumulates dead wood volume and biomass for a prediction unit in two parallel four-dimensional
 * arrays, indexed by internal decay class, dead-wood species group, size class and position. One
 * constructor reads inventoried dead trees. Before doing so it fills in any missing species, decay
 * class or position by splitting stems over fixed distributions. The period constructor adds high
 * stumps and stems cut but left in the forest for that period, plus mortality from the previous
 * period once the period is above zero. Two other constructors spread a given volume over the
 * classes. Clone, Merge, Add and the final-felling transfer then work on the finished arrays.
 */
namespace Teldevex.Heureka.DomainLayer.DeadWoodModel;

using System;
using System.Collections.Generic;
using static BaseLayer.Arrays.HeurekaArrays;
using BaseLayer.ConfigurationHandling;
using Biomass;
using CommonForestModels;
using DomainLayer.Forest;
using ProductionModel;
using ValueModel;
using System.Linq;

/// <summary>
/// Summary description for DeadWood.
/// </summary>
public class DeadWood : ICloneable
{
    /// <summary>
    /// Every position enum value, in declaration order; the split loops give Lying its share and
    /// every other value the remainder.
    /// </summary>
    private IList<DeadWoodPositionType> _deadWoodPositionTypes =
            new List<DeadWoodPositionType>((DeadWoodPositionType[])Enum.GetValues(typeof(DeadWoodPositionType)));
    /// <summary>
    /// Volume per [internal decay class, species group, size class, position]. Every writer that
    /// adds to a cell here also adds to the matching cell of _biomass.
    /// </summary>
    private Array4Dim _volume;
    /// <summary>
    /// Biomass with the same shape and indexing as _volume.
    /// </summary>
    private Array4Dim _biomass;
    private PredictionUnit _pUnit;
    private PricelistSettings _pricelistSettings;
    /// <summary>
    /// Set only by the tree-list and period constructors; the two volume-based constructors leave
    /// it null.
    /// </summary>
    private DeadWoodControlTable _dwSettings;
    private CostControlTable _costAndRevControlTable;

    public static int NbPositions = Enum.GetValues(typeof(DeadWoodPositionType)).Length;
    public static int NbDecayClasses = Enum.GetValues(typeof(DecayClassType)).Length;
    /// <summary>
    /// Each input decay class fills one internal class and the one after it, so ten internal slots
    /// cover the decay classes.
    /// </summary>
    public static int NbInternalDecayClasses = 10;
    public static int NbSpeciesClasses = Enum.GetValues(typeof(DeadWoodSpeciesGroup)).Length;
    public static int NbSizeClasses = Enum.GetValues(typeof(DeadWoodSizeClass)).Length;
    public static readonly IList<DeadWoodSpeciesGroup> DeadWoodSpeciesList = Enum.GetValues(typeof(DeadWoodSpeciesGroup))
        .Cast<DeadWoodSpeciesGroup>().ToList();

    /// <summary>
    /// Volume removed by collection, per species group. Only the mortality step adds to it, and
    /// Merge and Add do not combine it.
    /// </summary>
    public SpeciesCollection CollectedDeadwoodVolume { get; private set; } = new();

    /// <summary>
    /// Reduces tree species group codes to the dead-wood groups used as the array's species index.
    /// Looking up a code that is missing from this map throws KeyNotFoundException.
    /// </summary>
    public static readonly IDictionary<SpeciesGroupCode, DeadWoodSpeciesGroup> ToDeadWoodSpecies =
        new Dictionary<SpeciesGroupCode, DeadWoodSpeciesGroup>()
        {
            {SpeciesGroupCode.Pine, DeadWoodSpeciesGroup.Pine},
            {SpeciesGroupCode.Contorta, DeadWoodSpeciesGroup.Pine},
            {SpeciesGroupCode.Larch, DeadWoodSpeciesGroup.Pine},
            {SpeciesGroupCode.Spruce, DeadWoodSpeciesGroup.Spruce},
            {SpeciesGroupCode.Birch, DeadWoodSpeciesGroup.Birch},
            {SpeciesGroupCode.Aspen, DeadWoodSpeciesGroup.Deciduous},
            {SpeciesGroupCode.Oak, DeadWoodSpeciesGroup.Pine},
            {SpeciesGroupCode.Beech, DeadWoodSpeciesGroup.Deciduous},
            {SpeciesGroupCode.OtherBroadleaf, DeadWoodSpeciesGroup.Deciduous},
            {SpeciesGroupCode.SouthernBroadleaf, DeadWoodSpeciesGroup.Pine},
            {SpeciesGroupCode.Unknown, DeadWoodSpeciesGroup.Deciduous}
        };

    /// <summary>
    /// Lying share per decay class index; each non-lying position gets 1 minus the value. For
    /// example, class 2 gives 0.70 lying and 0.30 standing.
    /// </summary>
    public static double[] DeadWoodPositionsPerDecayClass = new double[5] { 0.39, 0.39, 0.70, 0.91, 0.98 };
    /// <summary>
    /// Share per decay class; the five values sum to 1.00, so spreading a total over all classes
    /// keeps the total.
    /// </summary>
    public static double[] DecayClassDistribution = new double[5] { 0.13, 0.17, 0.20, 0.23, 0.27 };

    /// <summary>
    /// Builds the arrays from inventoried dead trees, expanded by the unit's tree expansion factor,
    /// then optionally adds simulated volume for decay classes that were not inventoried.
    /// </summary>
    public DeadWood(PredictionUnit pUnit, IList<DeadTree> deadTreeList, DeadWoodControlTable dwSettings)
    {
        _pUnit = pUnit;
        _dwSettings = dwSettings;
        _volume = CreateDeadWoodArray();
        _biomass = CreateDeadWoodArray();

        // With an empty list both arrays stay zero and the remaining-classes simulation is skipped
        // as well.
        if (deadTreeList.Count == 0)
        {
            return;
        }

        var deadTreesFiltered = new List<DeadTree>();
        foreach (var dTree in deadTreeList)
        {
            // Complete records only need their volume computed, and it is written back onto the
            // input object. A record lacking decay class, species group or position is replaced by
            // weighted clones.
            if (dTree.DecayClass.HasValue && dTree.SpeciesGroup != default && dTree.Position.HasValue)
            {
                dTree.Volume = (float)DeadTreeVolume.CalculateVolumeWithoutLogLength(dTree);
                deadTreesFiltered.Add(dTree);
            }
            else
            {
                var deadTreesForDecayClass = this.createDeadTreesAndDistributeOverDecayClasses(dTree);
                deadTreesFiltered.AddRange(deadTreesForDecayClass);
            }
        }

        var treeExpFactor = pUnit.TreeExpansionFactor;
        foreach (var dTree in deadTreesFiltered)
        {
            // The tree's volume goes half to this internal class and half to the next one, as the
            // index + 1 writes below show.
            int internalDecayClass = Decomposition.GetInternalDecayClassForDecayClass(dTree.DecayClass!.Value);
            var deadWoodSpecies = ToDeadWoodSpecies[dTree.SpeciesGroup];

            // For example, Volume 0.4, Stems 2 and an expansion factor of 10 give 4 in total, so 2
            // goes into each of the two internal classes.
            double volume = 0.5 * dTree.Volume * dTree.Stems * treeExpFactor;
            var position = (int)dTree.Position!.Value;

            _volume[internalDecayClass, (int)deadWoodSpecies, 0, position] += volume;
            _volume[internalDecayClass + 1, (int)deadWoodSpecies, 0, position] += volume;

            // The two internal classes have their own densities, so the two biomass halves differ
            // even though the volume halves are equal.
            double density = Decomposition.GetDensityForInternalDecayClass(internalDecayClass, deadWoodSpecies);
            double densityNextClass = Decomposition.GetDensityForInternalDecayClass(internalDecayClass + 1, deadWoodSpecies);

            double biomass = BiomassConversionFactors.BiomassConversionFactor(dTree.Species) * volume * density;
            double biomassNextClass = BiomassConversionFactors.BiomassConversionFactor(dTree.Species) * volume * densityNextClass;

            _biomass[internalDecayClass, (int)deadWoodSpecies, 0, position] += biomass;
            _biomass[internalDecayClass + 1, (int)deadWoodSpecies, 0, position] += biomassNextClass;

            // Size index 0 takes every tree. Index 1 takes trees at or above MinDiameter, or trees
            // whose first top diameter reaches ten times MinDiameter. Index 2 needs a diameter of
            // at least 20.
            if (dTree.Diameter >= dwSettings.MinDiameter || dTree.TopDiameter[0] >= 10 * dwSettings.MinDiameter)
            {
                _volume[internalDecayClass, (int)deadWoodSpecies, 1, position] += volume;
                _volume[internalDecayClass + 1, (int)deadWoodSpecies, 1, position] += volume;

                _biomass[internalDecayClass, (int)deadWoodSpecies, 1, position] += biomass;
                _biomass[internalDecayClass + 1, (int)deadWoodSpecies, 1, position] += biomassNextClass;
            }

            if (dTree.Diameter >= 20)
            {
                _volume[internalDecayClass, (int)deadWoodSpecies, 2, position] += volume;
                _volume[internalDecayClass + 1, (int)deadWoodSpecies, 2, position] += volume;

                _biomass[internalDecayClass, (int)deadWoodSpecies, 2, position] += biomass;
                _biomass[internalDecayClass + 1, (int)deadWoodSpecies, 2, position] += biomassNextClass;
            }
        }


        // Runs only when simulation is on, the source is Database and the last inventoried decay
        // class is not the final one.
        if (dwSettings.SimualateForRemainingClasses)
        {
            if (_dwSettings.DeadWoodSource == DeadWoodSourceType.Database)
            {
                if ((int)dwSettings.LastDecayClassInventoried < NbDecayClasses - 1)
                {
                    // A helper DeadWood built from the volume the settings give for the chosen
                    // simulation level. Only its upper internal classes are copied in.
                    var deadWoodtoAddBecauseNotAllClassesMeasured = new DeadWood(pUnit,
                        DeadWoodControlTable.GetVolumeForSimulationLevel(dwSettings
                            .DeadWoodSimulationLevelForRemainingClasses));

                    for (int speciesGroup = 0; speciesGroup < NbSpeciesClasses; speciesGroup++)
                    {
                        // Starts at internal index (LastDecayClassInventoried + 1) * 2. With last
                        // inventoried class index 2, this fills internal classes 6 to 9 and leaves
                        // the measured classes untouched.
                        for (int decayClass = ((int)_dwSettings.LastDecayClassInventoried + 1) * 2;
                             decayClass < NbInternalDecayClasses;
                             decayClass++)
                        {
                            for (int size = 0; size < NbSizeClasses; size++)
                            {
                                for (int position = 0; position < NbPositions; position++)
                                {
                                    _volume[decayClass, speciesGroup, size, position] +=
                                        deadWoodtoAddBecauseNotAllClassesMeasured.Volume[
                                            decayClass, speciesGroup, size, position];
                                    _biomass.Values[decayClass, speciesGroup, size, position] +=
                                        deadWoodtoAddBecauseNotAllClassesMeasured.Biomass[
                                            decayClass, speciesGroup, size, position];
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Turns one incomplete record into clones that each have a species group, a decay class, a
    /// position and a computed volume. It does this in three passes: species, then decay class,
    /// then position. The stems of the clones add up to the input's stems.
    /// </summary>
    private IEnumerable<DeadTree> createDeadTreesAndDistributeOverDecayClasses(DeadTree dTree)
    {
        var deadTreesWithoutSpecies = new List<DeadTree>();
        // A record with a known species is passed on as it is; only an unknown species triggers
        // the split.
        if (dTree.Species != SpeciesCode.Unknown)
        {
            deadTreesWithoutSpecies.Add(dTree);
        }
        else
        {
            // Splits by the unit's initial species distribution into Pine (the sum over the pine
            // species), Spruce, and Birch, which takes whatever share remains.
            var spDist = getInitialSpeciesDistribution(this._pUnit);
            var fracForGroups = new Dictionary<SpeciesGroupCode, double>();
            fracForGroups.Add(SpeciesGroupCode.Pine, SpeciesCodeConverter.Pines.Sum(sp => spDist[sp]));
            fracForGroups.Add(SpeciesGroupCode.Spruce, spDist[SpeciesGroupCode.Spruce]);
            fracForGroups.Add(SpeciesGroupCode.Birch, 1.0 - fracForGroups[SpeciesGroupCode.Pine] - fracForGroups[SpeciesGroupCode.Spruce]);

            foreach (var kp in fracForGroups)
            {
                // Groups with a zero or negative share produce no clone.
                if (kp.Value > 0.0)
                {
                    var newDTree = dTree.Clone();
                    newDTree.SpeciesGroup = kp.Key;
                    newDTree.Species = SpeciesCodeConverter.GetSpeciesCode(kp.Key);
                    newDTree.Stems = (float)(kp.Value * dTree.Stems);
                    deadTreesWithoutSpecies.Add(newDTree);
                }
            }
        }

        var deadTreesWithoutDecayclass = new List<DeadTree>();

        // The count of inventoried classes. For example, last inventoried index 2 gives 3, and the
        // sum is 0.13 + 0.17 + 0.20 = 0.50, so classes 0 to 2 get 0.26, 0.34 and 0.40 of the
        // stems.
        var lastInventoriedDecayClass = (int)this._dwSettings.LastDecayClassInventoried + 1;
        var totalStemsAmongClasses = DecayClassDistribution.Take(lastInventoriedDecayClass).Sum();
        var decayClassFractions = new double[NbDecayClasses];
        for (int i = 0; i < NbDecayClasses; i++)
        {
            decayClassFractions[i] = DecayClassDistribution[i] / totalStemsAmongClasses;
        }

        foreach (var deadTreeSp in deadTreesWithoutSpecies)
        {
            // Tests the original record; each species clone carries the same decay class as it
            // does.
            if (dTree.DecayClass != null)
            {
                deadTreesWithoutDecayclass.Add(deadTreeSp);
            }
            else
            {
                // Stems are spread only over the inventoried classes, so the renormalised
                // fractions used here sum to 1.
                for (int c = 0; c < lastInventoriedDecayClass; c++)
                {
                    var stems = decayClassFractions[c] * deadTreeSp.Stems;
                    if (stems > 0.0)
                    {
                        var newDTree = deadTreeSp.Clone();
                        newDTree.DecayClass = (DecayClassType)c;
                        newDTree.Stems = (float)(stems);
                        deadTreesWithoutDecayclass.Add(newDTree);
                    }
                }
            }
        }

        var deadTreesWithoutPosition = new List<DeadTree>();

        foreach (var deadTree in deadTreesWithoutDecayclass)
        {
            if (deadTree.Position != null)
            {
                deadTreesWithoutPosition.Add(deadTree);
            }
            else
            {
                if (deadTree.DecayClass == null)
                {
                    // Reached only if a tree still lacks a decay class after the pass above.
                    throw new Exception();
                }

                // For example, decay class 3 sends 0.91 of the stems to Lying and 0.09 to
                // Standing.
                var lyingFrac = DeadWood.DeadWoodPositionsPerDecayClass[(int)deadTree.DecayClass];

                var dTreeLying = deadTree.Clone();
                dTreeLying.Position = DeadWoodPositionType.Lying;
                dTreeLying.Stems = (float)(lyingFrac * deadTree.Stems);
                deadTreesWithoutPosition.Add(dTreeLying);

                var dTreeStanding = deadTree.Clone();
                dTreeStanding.Position = DeadWoodPositionType.Standing;
                dTreeStanding.Stems = (float)((1 - lyingFrac) * deadTree.Stems);
                deadTreesWithoutPosition.Add(dTreeStanding);
            }
        }

        // Volume is computed only after all splits, so it matches each clone's final species,
        // decay class and position.
        foreach (var deadTree in deadTreesWithoutPosition)
        {
            deadTree.Volume = (float)DeadTreeVolume.CalculateVolumeWithoutLogLength(deadTree);
        }

        return deadTreesWithoutPosition;
    }

    /// <summary>
    /// Constructor for deadwood.
    /// This constructor is being used for test purpose only
    /// Assign from volume per decay class
    /// </summary>
    public DeadWood(PredictionUnit pUnit, double[] volumePerDecayClass)
    {
        // One volume is required per decay class, and index i is treated as decay class i.
        if (volumePerDecayClass.Length != 5)
        {
            throw new ArgumentException("Length of volumePerDecayClass must be 5", nameof(volumePerDecayClass));
        }

        _pUnit = pUnit;
        // Species shares and the Coarse20 factor are the same for every class, so they are
        // computed once before the loop.
        var speciesDistribution = getInitialSpeciesDistribution(pUnit);
        var coarse20Factor = getCoarse20Factor(pUnit);
        _volume = CreateDeadWoodArray();
        _biomass = CreateDeadWoodArray();

        for (int decayClass = 0; decayClass < volumePerDecayClass.Length; decayClass++)
        {
            this.distributeFromVolumePerDecayClass(volumePerDecayClass[decayClass], speciesDistribution,
                (DecayClassType)decayClass, coarse20Factor);
        }
    }

    /// <summary>
    /// Constructor for deadwood.
    /// This constructor is being used for test purpose only
    /// Assign according to decay class distribution
    /// </summary>
    public DeadWood(PredictionUnit pUnit, double totalVolume)
    {
        _pUnit = pUnit;
        var speciesDistribution = getInitialSpeciesDistribution(pUnit);
        var coarse20Factor = getCoarse20Factor(pUnit);
        _volume = CreateDeadWoodArray();
        _biomass = CreateDeadWoodArray();

        // Each class takes its share of the total. For example, a total of 10 gives 1.3, 1.7, 2.0,
        // 2.3 and 2.7.
        for (int decayClass = 0; decayClass < NbDecayClasses; decayClass++)
        {
            var dc = DecayClassDistribution[decayClass];
            var decayClassVolume = totalVolume * dc;
            distributeFromVolumePerDecayClass(decayClassVolume, speciesDistribution, (DecayClassType)decayClass, coarse20Factor);
        }
    }

    /// <summary>
    /// Builds the dead wood that arises in one period. Settings come from the control category.
    /// </summary>
    public DeadWood(int period, PredictionUnit pUnit, IControlCategory settings)
    {
        _dwSettings = (DeadWoodControlTable)settings.GetControlTable(typeof(DeadWoodControlTable), true);
        _pUnit = pUnit;
        _volume = CreateDeadWoodArray();
        _biomass = CreateDeadWoodArray();

        // High stumps and stems left after cutting use the current period's tree data, so they are
        // added even in period 0.
        calculateDeadWoodFromHighStumps(period, this._dwSettings.MinDiameter);
        calculateDeadWoodFromStemsHarvestedButLeftInForest(period, this._dwSettings.MinDiameter);

        // Mortality reads the previous period's arrays, so there is nothing to add in period 0.
        if (period == 0)
        {
            return;
        }

        // Only this call fills CollectedDeadwoodVolume.
        calculateDeadWoodFromMortality(period);
    }

    /// <summary>
    /// Fraction of the volume and biomass that the volume-based constructors also count in size
    /// class Coarse20. It is 0.7 for nature conservation units, 0.5 in the four listed counties,
    /// and 0.6 otherwise.
    /// </summary>
    private double getCoarse20Factor(PredictionUnit pUnit)
    {
        if (pUnit.TreatmentUnit.TreatmentUnitType == TreatmentUnitType.NatureConservation)
        {
            return 0.7;
        }

        if (pUnit.SiteData.County == CountyCode.BDLappmark
            || pUnit.SiteData.County == CountyCode.BDKust
            || pUnit.SiteData.County == CountyCode.ACLappmark
            || pUnit.SiteData.County == CountyCode.ACKust)
        {
            return 0.5;
        }

        return 0.6;
    }

    /// <summary>
    /// Adds trees that died during the previous period, minus the part that is collected.
    /// Everything goes half into internal class 0 and half into internal class 1.
    /// </summary>
    private void calculateDeadWoodFromMortality(int period)
    {
        var deadWoodSpeciesCollection = _dwSettings.ProportionDeadWoodCollected;
        var prevPeriod = period - 1;

        // Mortality and wind
        for (int i = 0; i < _pUnit.Trees.Count; i++)
        {
            var tree = _pUnit.Trees[i];
            // Trees that were invalid or removed in the previous period contribute nothing.
            if (!tree.IsValidAndNotRemoved(true, prevPeriod))
            {
                continue;
            }

            DeadWoodSpeciesGroup deadWoodSpecies = ToDeadWoodSpecies[tree.SpeciesGroup];

            // Trees below the minimum diameter are never collected; larger ones use the configured
            // collection rate for their species group.
            var dwCollRate = tree.DiameterArray[prevPeriod] < _dwSettings.MinDiameter
                ? 0
                : deadWoodSpeciesCollection[tree.SpeciesGroup];

            // For example, 100 residual stems, 10 wind-killed stems, a mortality value of 0.2 and
            // an expansion factor of 1 give (110 × 0.2 − 10) = 12 stems.
            double stemsToAddAsDeadWood =
                ((tree.StemsResidualArray[prevPeriod] + tree.WindMortalityArray[prevPeriod]) *
                 tree.MortalityArray[prevPeriod] - tree.WindMortalityArray[prevPeriod]) *
                _pUnit.TreeExpansionFactor;

            // Wind mortality larger than the product would give a negative result, so it is
            // floored at zero.
            if (stemsToAddAsDeadWood < 0.0)
            {
                stemsToAddAsDeadWood = 0.0;
            }

            this.CollectedDeadwoodVolume[tree.SpeciesGroup] += stemsToAddAsDeadWood * dwCollRate * tree.VolumeArray[prevPeriod];

            // For example, 12 stems with a collection rate of 0.25 give 0.5 × 0.75 × 12 = 4.5
            // stems for each of the two internal classes.
            var stemsFractionDeadWood = 0.5 * (1 - dwCollRate) * stemsToAddAsDeadWood;

            var volumeDeadWood = stemsFractionDeadWood * tree.VolumeArray[prevPeriod];

            // Skips trees with no remaining volume before their biomass is requested.
            if (volumeDeadWood < double.Epsilon)
            {
                continue;
            }

            // A tree without biomass data for the period adds nothing, not even volume.
            TreeBiomass treeDeadWoodBiomass = tree.GetBiomass(prevPeriod);
            if (treeDeadWoodBiomass == null)
            {
                continue;
            }

            double biomassDeadWood = stemsFractionDeadWood * treeDeadWoodBiomass.Stem;

            // Newly dead wood uses decay class 0's lying share, so Lying gets 0.39 and each other
            // position gets 0.61.
            foreach (var dwPositionType in _deadWoodPositionTypes)
            {
                double dwPosFrac;
                if (dwPositionType == DeadWoodPositionType.Lying)
                {
                    dwPosFrac = DeadWoodPositionsPerDecayClass[0];
                }
                else
                {
                    dwPosFrac = 1 - DeadWoodPositionsPerDecayClass[0];
                }

                var pos = (int)dwPositionType;
                _volume[0, (int)deadWoodSpecies, 0, pos] +=
                    volumeDeadWood * dwPosFrac;
                _volume[1, (int)deadWoodSpecies, 0, pos] +=
                    volumeDeadWood * dwPosFrac;

                _biomass.Values[0, (int)deadWoodSpecies, 0, pos] += biomassDeadWood * dwPosFrac;
                _biomass.Values[1, (int)deadWoodSpecies, 0, pos] += biomassDeadWood * dwPosFrac;
                // Same size rules as the inventory path, but based on the diameter in the previous
                // period.
                if (tree.DiameterArray[prevPeriod] >= _dwSettings.MinDiameter)
                {
                    _volume[0, (int)deadWoodSpecies, 1, pos] +=
                        volumeDeadWood * dwPosFrac;
                    _volume[1, (int)deadWoodSpecies, 1, pos] +=
                        volumeDeadWood * dwPosFrac;

                    _biomass.Values[0, (int)deadWoodSpecies, 1, pos] += biomassDeadWood * dwPosFrac;
                    _biomass.Values[1, (int)deadWoodSpecies, 1, pos] += biomassDeadWood * dwPosFrac;
                }

                if (tree.DiameterArray[prevPeriod] >= 20.0)
                {
                    _volume[0, (int)deadWoodSpecies, 2, pos] +=
                        volumeDeadWood * dwPosFrac;
                    _volume[1, (int)deadWoodSpecies, 2, pos] +=
                        volumeDeadWood * dwPosFrac;

                    _biomass.Values[0, (int)deadWoodSpecies, 2, pos] += biomassDeadWood * dwPosFrac;
                    _biomass.Values[1, (int)deadWoodSpecies, 2, pos] += biomassDeadWood * dwPosFrac;
                }
            }
        }
    }

    /// <summary>
    /// Adds this period's high stumps to internal class 0 at position index 0 only. Unlike
    /// mortality, no half goes into class 1.
    /// </summary>
    private void calculateDeadWoodFromHighStumps(int period, double minDiameter)
    {
        var decayClass = 0;
        // High stump
        for (int i = 0; i < _pUnit.Trees.Count; i++)
        {
            var tree = _pUnit.Trees[i];
            if (tree.StemsHighStumpArray[period] > 0)
            {
                DeadWoodSpeciesGroup deadWoodSpecies = ToDeadWoodSpecies[tree.SpeciesGroup];
                // Expanded stems times the stump volume per stem.
                double stemsHighStump = _pUnit.TreeExpansionFactor * tree.StemsHighStumpArray[period];
                double volumeHighStump = stemsHighStump * tree.VolumeHighStump;

                if (volumeHighStump < double.Epsilon)
                {
                    continue;
                }

                var position = 0;

                // Standing trees
                TreeBiomass treeBiomass = tree.GetBiomass(period);
                // Stem biomass is scaled by the ratio of stump volume to whole-tree volume.
                double biomassHighStump = stemsHighStump * tree.VolumeHighStump /
                                          tree.VolumeArray[period] * treeBiomass.Stem;
                _volume[decayClass, (int)deadWoodSpecies, 0, position] += volumeHighStump;
                _biomass.Values[decayClass, (int)deadWoodSpecies, 0, position] += biomassHighStump;
                if (tree.DiameterArray[period] >= minDiameter)
                {
                    _volume[decayClass, (int)deadWoodSpecies, 1, position] += volumeHighStump;
                    _biomass.Values[decayClass, (int)deadWoodSpecies, 1, position] += biomassHighStump;
                }

                if (tree.DiameterArray[period] >= 20.0)
                {
                    _volume[decayClass, (int)deadWoodSpecies, 2, position] += volumeHighStump;
                    _biomass.Values[decayClass, (int)deadWoodSpecies, 2, position] += biomassHighStump;
                }
            }
        }
    }

    /// <summary>
    /// Adds stems that were cut but left as dead wood this period. They go whole into internal
    /// class 0 at position index 1, using the full tree volume.
    /// </summary>
    private void calculateDeadWoodFromStemsHarvestedButLeftInForest(int period, double minDiameter)
    {
        var decayClass = 0;
        // Stems harvested but left i forest
        var position = 1;
        for (int i = 0; i < _pUnit.Trees.Count; i++)
        {
            var tree = _pUnit.Trees[i];
            if (tree.StemsCutAndLeftInForestAsDeadwoodArray[period] > 0)
            {
                DeadWoodSpeciesGroup deadWoodSpecies = ToDeadWoodSpecies[tree.SpeciesGroup];
                double stemsCutAndLeftInForest =
                    _pUnit.TreeExpansionFactor * tree.StemsCutAndLeftInForestAsDeadwoodArray[period];
                double volumeCutAndLeftInForest = stemsCutAndLeftInForest * tree.VolumeArray[period];

                if (volumeCutAndLeftInForest < double.Epsilon)
                {
                    continue;
                }

                TreeBiomass treeBiomass = tree.GetBiomass(period);
                double biomassCutAndLeftInForest = stemsCutAndLeftInForest * treeBiomass.Stem;
                _volume[decayClass, (int)deadWoodSpecies, 0, position] += volumeCutAndLeftInForest;
                _biomass.Values[decayClass, (int)deadWoodSpecies, 0, position] += biomassCutAndLeftInForest;
                if (tree.DiameterArray[period] >= minDiameter)
                {
                    _volume[decayClass, (int)deadWoodSpecies, 1, position] += volumeCutAndLeftInForest;
                    _biomass.Values[decayClass, (int)deadWoodSpecies, 1, position] += biomassCutAndLeftInForest;
                }

                if (tree.DiameterArray[period] >= 20.0)
                {
                    _volume[decayClass, (int)deadWoodSpecies, 2, position] += volumeCutAndLeftInForest;
                    _biomass.Values[decayClass, (int)deadWoodSpecies, 2, position] += biomassCutAndLeftInForest;
                }
            }
        }
    }

    /// <summary>
    /// Exposes the live arrays, so writes through these properties change this instance.
    /// </summary>
    public Array4Dim Volume => _volume;
    public Array4Dim Biomass => _biomass;

    /// <summary>
    /// MemberwiseClone shares every field. The two arrays and CollectedDeadwoodVolume are then
    /// replaced with copies, so edits to the clone do not reach them in the original; the settings
    /// and the prediction unit stay shared.
    /// </summary>
    public DeadWood Clone()
    {
        DeadWood d = (DeadWood)MemberwiseClone();
        d._volume = _volume.Copy();
        d._biomass = _biomass.Copy();
        d.CollectedDeadwoodVolume = this.CollectedDeadwoodVolume.Clone();
        return d;
    }

    /// <summary>
    /// Adds the other instance's arrays element by element. CollectedDeadwoodVolume is not
    /// combined.
    /// </summary>
    public void Merge(DeadWood b)
    {
        _volume.AddValues(b._volume);
        _biomass.AddValues(b._biomass);
    }

    /// <summary>
    /// Dimensions are internal decay class, species group, size class and position, in that order;
    /// every indexer in this class follows it.
    /// </summary>
    public static Array4Dim CreateDeadWoodArray()
    {
        return new Array4Dim(NbInternalDecayClasses, NbSpeciesClasses, NbSizeClasses, NbPositions);
    }

    /// <summary>
    /// One row per dead-wood group, in the order used by GetDeadwoodSpeciesCarbonConcentration,
    /// with five values in each row.
    /// </summary>
    private static readonly double[][] _carbonConcentration = new double[][]
    {
        new double[] { 50.32, 50.52, 51.46, 51.46, 52.23 }, // Pine
        new double[] { 49.22, 49.17, 49.68, 50.81, 51.27 }, // Spruce
        new double[] { 50.00, 50.00, 50.00, 50.00, 50.00 }, // Birch
        new double[] { 50.00, 50.00, 50.00, 50.00, 50.00 } // Deciduous
    };

    /// <summary>
    /// Moves the given fraction (0 to 1, despite the name) of volume and biomass in internal
    /// classes 0 to 5 into internal class 8, leaving 1 minus the fraction behind; the total is
    /// unchanged.
    /// </summary>
    public void AssignAdditionalDecompositionDueToFinalFelling(double percentToTransfer)
    {
        if (percentToTransfer > 1.0 || percentToTransfer < 0.0)
        {
            throw new ArgumentOutOfRangeException(nameof(percentToTransfer), percentToTransfer,
                "PercentToTransfer must be between 0 and 1");
        }

        for (int sp = 0; sp < DeadWood.NbSpeciesClasses; sp++)
        {
            for (int decayClass = 0; decayClass < 6; decayClass++)
            {
                for (int size = 0; size < DeadWood.NbSizeClasses; size++)
                {
                    for (int pos = 0; pos < DeadWood.NbPositions; pos++)
                    {
                        // The add must come before the scaling below, because it reads the
                        // unscaled value. For example, with 0.2 and a class volume of 10, class 8
                        // gains 2 and the class keeps 8.
                        this.Volume[8, sp, size, pos] += Volume[decayClass, sp, size, pos] * percentToTransfer;
                        this.Biomass[8, sp, size, pos] += Biomass[decayClass, sp, size, pos] * percentToTransfer;

                        Volume[decayClass, sp, size, pos] *= (1.0 - percentToTransfer);
                        this.Biomass[decayClass, sp, size, pos] *= (1.0 - percentToTransfer);
                    }
                }
            }
        }
    }

    object ICloneable.Clone()
    {
        return Clone();
    }

    /// <summary>
    /// Same deep copy as Clone(), then re-pointed at another prediction unit.
    /// </summary>
    public DeadWood Clone(PredictionUnit p)
    {
        DeadWood d = this.Clone();
        d._pUnit = p;
        return d;
    }

    /// <summary>
    /// Uses the species distribution including the overstorey before period 0. If that distribution
    /// is empty, the site index species gets the full share of 1.0.
    /// </summary>
    private static SpeciesCollection getInitialSpeciesDistribution(PredictionUnit pu)
    {
        var vals = pu.Trees.GetBefore(0);
        if (vals.SpeciesDistributionInclOverstorey.GetTotal() > double.Epsilon)
        {
            return vals.SpeciesDistributionInclOverstorey;
        }
        else
        {
            return new SpeciesCollection()
            {
                [pu.BeforeArray[0].SiteIndexSpecies] = 1.0
            };
        }
    }

    /// <summary>
    /// Adds one decay class's volume, split by species share and position, into the class's two
    /// internal slots and three size classes. A zero volume returns early.
    /// </summary>
    private void distributeFromVolumePerDecayClass(double decayClassVolume, SpeciesCollection speciesDistribution, DecayClassType decayClass, double coarse20Factor)
    {
        if (decayClassVolume == 0.0)
        {
            return;
        }

        var internalDecayClass = Decomposition.GetInternalDecayClassForDecayClass(decayClass);

        // The volume is scaled by 1000 before it is stored.
        decayClassVolume *= 1000.0;

        var speciesFractions = new double[NbSpeciesClasses];

        speciesFractions[(int)DeadWoodSpeciesGroup.Pine] = SpeciesCodeConverter.Pines.Sum(sp => speciesDistribution[sp]);
        speciesFractions[(int)DeadWoodSpeciesGroup.Spruce] = speciesDistribution[SpeciesGroupCode.Spruce];
        // Here the remainder after Pine and Spruce goes to Deciduous, so Birch receives nothing
        // from this path.
        speciesFractions[(int)DeadWoodSpeciesGroup.Deciduous] = 1.0 - speciesFractions[(int)DeadWoodSpeciesGroup.Pine] - speciesFractions[(int)DeadWoodSpeciesGroup.Spruce];

        foreach (var dwSpecies in DeadWoodSpeciesList)
        {
            if (speciesFractions[(int)dwSpecies] > 0.0)
            {
                var density = Decomposition.GetDensityForInternalDecayClass(internalDecayClass, dwSpecies);
                var densityNextClass = Decomposition.GetDensityForInternalDecayClass(internalDecayClass + 1, dwSpecies);

                foreach (var dwPositionType in _deadWoodPositionTypes)
                {
                    double dwPosFrac;
                    if (dwPositionType == DeadWoodPositionType.Lying)
                    {
                        dwPosFrac = DeadWoodPositionsPerDecayClass[(int)decayClass];
                    }
                    else
                    {
                        dwPosFrac = 1 - DeadWoodPositionsPerDecayClass[(int)decayClass];
                    }

                    // For example, 2000 in total with a pine share of 0.5 at decay class 0 gives
                    // 0.5 × 2000 × 0.5 × 0.39 = 195 lying volume in each internal slot.
                    var volume = 0.5 * decayClassVolume * speciesFractions[(int)dwSpecies] * dwPosFrac;
                    var biomass = volume * density;
                    var biomassNextClass = volume * densityNextClass;

                    _volume[internalDecayClass, (int)dwSpecies, (int)DeadWoodSizeClass.All, (int)dwPositionType] += volume;
                    _volume[internalDecayClass, (int)dwSpecies, (int)DeadWoodSizeClass.Coarse, (int)dwPositionType] += volume;

                    _volume[internalDecayClass + 1, (int)dwSpecies, (int)DeadWoodSizeClass.All, (int)dwPositionType] += volume;
                    _volume[internalDecayClass + 1, (int)dwSpecies, (int)DeadWoodSizeClass.Coarse, (int)dwPositionType] += volume;

                    // Coarse20 takes only coarse20Factor of the volume. With 0.6, the 195 above
                    // becomes 117.
                    _volume[internalDecayClass, (int)dwSpecies, (int)DeadWoodSizeClass.Coarse20, (int)dwPositionType] += volume * coarse20Factor;
                    _volume[internalDecayClass + 1, (int)dwSpecies, (int)DeadWoodSizeClass.Coarse20, (int)dwPositionType] += volume * coarse20Factor;

                    if (dwSpecies == DeadWoodSpeciesGroup.Deciduous)
                    {
                        // Multiplying by 1 over the Deciduous share turns the sum into a
                        // share-weighted mean of the deciduous species' conversion factors; only
                        // this group is scaled by one here.
                        var factor = 1.0 / speciesFractions[(int)dwSpecies] * SpeciesCodeConverter.Deciduous.Sum(s => speciesDistribution[s] * BiomassConversionFactors.BiomassConversionFactor(s));
                        biomass *= factor;
                        biomassNextClass *= factor;
                    }

                    _biomass.Values[internalDecayClass, (int)dwSpecies, (int)DeadWoodSizeClass.All, (int)dwPositionType] += biomass;
                    _biomass.Values[internalDecayClass + 1, (int)dwSpecies, (int)DeadWoodSizeClass.All, (int)dwPositionType] += biomassNextClass;

                    _biomass.Values[internalDecayClass, (int)dwSpecies, (int)DeadWoodSizeClass.Coarse, (int)dwPositionType] += biomass;
                    _biomass.Values[internalDecayClass + 1, (int)dwSpecies, (int)DeadWoodSizeClass.Coarse, (int)dwPositionType] += biomassNextClass;

                    _biomass.Values[internalDecayClass, (int)dwSpecies, (int)DeadWoodSizeClass.Coarse20, (int)dwPositionType] += biomass * coarse20Factor;
                    _biomass.Values[internalDecayClass + 1, (int)dwSpecies, (int)DeadWoodSizeClass.Coarse20, (int)dwPositionType] += biomassNextClass * coarse20Factor;
                }
            }
        }
    }

    /// <summary>
    /// Returns the table row itself rather than a copy, so callers must not write into it. Any
    /// other group throws.
    /// </summary>
    internal static double[] GetDeadwoodSpeciesCarbonConcentration(DeadWoodSpeciesGroup deadwoodSpeciesGroup)
    {
        switch (deadwoodSpeciesGroup)
        {
            case DeadWoodSpeciesGroup.Pine:
                return DeadWood._carbonConcentration[0];
            case DeadWoodSpeciesGroup.Spruce:
                return DeadWood._carbonConcentration[1];
            case DeadWoodSpeciesGroup.Birch:
                return DeadWood._carbonConcentration[2];
            case DeadWoodSpeciesGroup.Deciduous:
                return DeadWood._carbonConcentration[3];
            default:
                throw new ArgumentOutOfRangeException(nameof(deadwoodSpeciesGroup), deadwoodSpeciesGroup, null);
        }
    }

    /// <summary>
    /// Same element-wise sum as Merge, reached through the properties; CollectedDeadwoodVolume is
    /// again left out.
    /// </summary>
    public void Add(DeadWood deadWoodToAdd)
    {
        this.Volume.AddValues(deadWoodToAdd.Volume);
        this.Biomass.AddValues(deadWoodToAdd.Biomass);
    }
}
