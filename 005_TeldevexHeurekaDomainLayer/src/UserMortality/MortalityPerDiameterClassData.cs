/*
 * Per-period result of a treatment unit, one row per mortality class of the dead wood control
 * table's UserMortalityDefinition: what died in the period among the class's species (or species
 * groups) and diameter class. RowNo is the class's index in ConstructFlatDefinitionList, which
 * is also its row in the result database.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Teldevex.Heureka.BaseLayer.ComponentModel;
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
