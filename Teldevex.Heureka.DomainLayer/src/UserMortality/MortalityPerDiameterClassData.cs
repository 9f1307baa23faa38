/*
 * Per-period result of a treatment unit, one row per mortality class of the dead wood control
 * table's UserMortalityDefinition: what died in the period among the class's species (or species
 * groups) and diameter class. RowNo is the class's index in ConstructFlatDefinitionList, which
 * is also its row in the result database.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.DomainLayer.DeadWoodModel;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.UserMortality
{
    [TreatmentUnitResult(true, "Mortality per diameter class", ClassDistributedResultRows = true, MultipleResultRows = true, RequiresOtherResults = true)]
    public class MortalityPerDiameterClassData : ICloneable
    {
        private const string MortalityPerDiameterClassCategory = "Mortality Per Diameter Class";

        /// <summary>
        /// One diameter class of one definition row, in the order the rows and their classes
        /// stand.
        /// </summary>
        public class DataContainer
        {
            public DataContainer(int classIndex, int definitionIndex, MinMaxInt32 diameterClass, UserMortalityDataDefinition dataDefinition)
            {
                ClassIndex = classIndex;
                DefinitionIndex = definitionIndex;
                DiameterClass = diameterClass;
                DataDefinition = dataDefinition;
            }

            public int ClassIndex { get; private set; }
            public int DefinitionIndex { get; private set; }
            public MinMaxInt32 DiameterClass { get; private set; }
            public UserMortalityDataDefinition DataDefinition { get; private set; }
        }

        /// <summary>
        /// Numbers every diameter class of every definition row from 0: row 0's classes first,
        /// then row 1's, and so on.
        /// </summary>
        public static IList<DataContainer> ConstructFlatDefinitionList(UserMortalityDefinition definition)
        {
            List<DataContainer> containers = new List<DataContainer>();
            if (definition == null)
            {
                return containers;
            }
            for (int definitionIndex = 0; definitionIndex < definition.Definitions.Count; definitionIndex++)
            {
                UserMortalityDataDefinition dataDefinition = definition.Definitions[definitionIndex];
                foreach (MinMaxInt32 diameterClass in dataDefinition.DiameterClasses)
                {
                    containers.Add(new DataContainer(containers.Count, definitionIndex, diameterClass, dataDefinition));
                }
            }
            return containers;
        }

        private MortalityPerDiameterClassData()
        {
        }

        /// <summary>
        /// Fills rows with one result per class of the period's category (its dead wood control
        /// table). As in MortalityData, what died in a period comes from the previous period's
        /// residual trees, so period 0 gives rows of zeros. A class runs from Min up to but not
        /// including Max; a bound of 0 leaves that side open.
        /// </summary>
        public MortalityPerDiameterClassData(TreatmentUnit treatmentUnit, int period, IList<Result> results, List<object> rows)
        {
            DeadWoodControlTable table = (DeadWoodControlTable)treatmentUnit.TreatmentControlCategoryArray[period].GetControlTable(typeof(DeadWoodControlTable), true);
            UserMortalityDefinition definition = table.UserMortalityDefinition;
            int prevPeriod = period - 1;
            foreach (DataContainer container in ConstructFlatDefinitionList(definition))
            {
                MortalityPerDiameterClassData row = new MortalityPerDiameterClassData { RowNo = container.ClassIndex };
                double diameterSum = 0, basalAreaDiameterSum = 0;
                foreach (PredictionUnit p in treatmentUnit.PredictionUnits)
                {
                    // Scales per-plot tree counts to per hectare for the whole treatment unit.
                    double factor = p.Weight * p.TreeExpansionFactor;
                    foreach (Tree t in p.Trees)
                    {
                        if (prevPeriod < 0 || !t.IsValidAndNotRemoved(false, prevPeriod))
                            continue;
                        bool inClass = definition.UseSpeciesGroups
                            ? t.IsOfSpeciesGroup(container.DataDefinition.SpeciesGroups.Select(s => s.SpeciesGroupCode))
                            : t.IsOfSpecies(container.DataDefinition.Species.Select(s => s.SpeciesCode));
                        double diameter = t.DiameterArray[prevPeriod];
                        if (!inClass || (container.DiameterClass.Min != 0 && diameter < container.DiameterClass.Min) ||
                            (container.DiameterClass.Max != 0 && diameter >= container.DiameterClass.Max))
                            continue;
                        double stems = t.StemsResidualArray[prevPeriod] * t.MortalityArray[prevPeriod] * factor;
                        double basalArea = stems * t.BasalAreaArray[prevPeriod] / 10000d;
                        row.Stems += stems;
                        row.Volume += 0.001 * t.VolumeArray[prevPeriod] * stems;
                        row.BasalArea += basalArea;
                        // Tree biomass is in kg per tree.
                        row.Biomass += (t.GetBiomass(prevPeriod)?.Total ?? 0) * stems / 1000d;
                        diameterSum += diameter * stems;
                        basalAreaDiameterSum += diameter * basalArea;
                    }
                }
                row.MeanDiameter = row.BasalArea > 0 ? basalAreaDiameterSum / row.BasalArea : 0;
                row.MeanDiameterArithmetic = row.Stems > 0 ? diameterSum / row.Stems : 0;
                rows.Add(row);
            }
        }

        [Browsable(false)]
        public int RowNo { get; set; }

        [Unit("trees/ha, period")]
        [Description("Mortality stems in the class")]
        [DisplayName("Stems")]
        [Category(MortalityPerDiameterClassCategory)]
        public double Stems { get; set; }

        [Unit("m3sk/ha, period")]
        [Description("Mortality volume in the class")]
        [DisplayName("Volume")]
        [Category(MortalityPerDiameterClassCategory)]
        public double Volume { get; set; }

        [Unit("m2/ha, period")]
        [Description("Mortality basal area in the class")]
        [DisplayName("Basal Area")]
        [Category(MortalityPerDiameterClassCategory)]
        public double BasalArea { get; set; }

        [Unit("ton dw/ha, period")]
        [Description("Mortality biomass in the class")]
        [DisplayName("Biomass")]
        [Category(MortalityPerDiameterClassCategory)]
        public double Biomass { get; set; }

        [Unit("cm")]
        [Description("Basal area weighted mean diameter of the dead trees in the class")]
        [DisplayName("Mean Diameter")]
        [Category(MortalityPerDiameterClassCategory)]
        public double MeanDiameter { get; set; }

        [Unit("cm")]
        [Description("Arithmetic mean diameter of the dead trees in the class")]
        [DisplayName("Mean Diameter Arithmetic")]
        [Category(MortalityPerDiameterClassCategory)]
        public double MeanDiameterArithmetic { get; set; }

        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
