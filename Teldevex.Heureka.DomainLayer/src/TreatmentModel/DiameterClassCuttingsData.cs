/*
 * Per-period treatment result of a treatment unit, one row per diameter class of the cut trees.
 * RowNo is the class's row in the result database; the class limits are the program's diameter
 * classes (DiameterClassDefinition).
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.TreatmentModel
{
    [TreatmentUnitResult(true, "Cuttings per diameter class", ClassDistributedResultRows = true, MultipleResultRows = true)]
    public class DiameterClassCuttingsData : ICloneable
    {
        public DiameterClassCuttingsData()
        {
        }

        /// <summary>
        /// A period's rows as a simulation makes them. The program holds neither the columns
        /// of the cuttings per diameter class nor the classes a treatment uses: no rows.
        /// </summary>
        public DiameterClassCuttingsData(TreatmentUnit treatmentUnit, int period, List<object> rows)
        {
        }

        [Browsable(false)]
        public int RowNo { get; set; }

        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
