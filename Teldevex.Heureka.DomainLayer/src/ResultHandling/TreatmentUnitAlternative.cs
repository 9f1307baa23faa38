/*
 * Describes one alternative for a treatment unit: its Guid, its alternative number, its proportion
 * and a list of treatments attached afterwards.
 */
using System;
using System.Collections.Generic;
using Teldevex.Heureka.DomainLayer.TreatmentModel;
using System.Linq;

namespace Teldevex.Heureka.DomainLayer.ResultHandling
{
    /// <summary>
    /// For use with Marxans PATENT reporting...
    /// </summary>
    public class TreatmentUnitAlternative
    {
        public Guid Guid { get; private set; }
        public int AlternativeNo { get; private set; }
        public double Proportion { get; private set; }
        public IList<TreatmentInfo> Treatments { get; private set; }

        public TreatmentUnitAlternative(Guid tUnitGuid, int altNo, double proportion)
        {
            Guid = tUnitGuid;
            AlternativeNo = altNo;
            Proportion = proportion;
        }

        /// <summary>
        /// Stores the given list as it is. Treatments stays null until this is called.
        /// </summary>
        public void SetTreatments(IList<TreatmentInfo> treatments)
        {
            Treatments = treatments;
        }

          /// <summary>
          /// MemberwiseClone copies the Guid, the number and the proportion. The list is then
          /// replaced with a new list of cloned TreatmentInfo items, so the copy does not share it.
          /// This needs SetTreatments to have been called first, otherwise Select throws on the
          /// null list.
          /// </summary>
          public TreatmentUnitAlternative Clone()
        {
            var klon = (TreatmentUnitAlternative)MemberwiseClone();
            klon.Treatments = new List<TreatmentInfo>(Treatments.Select(t => t.Clone()));
            return klon;
        }
    }
}
