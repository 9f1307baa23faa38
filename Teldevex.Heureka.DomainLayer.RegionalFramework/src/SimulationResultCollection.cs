/*
 * Keeps SimulationResult items in a list whose indexer grows on write: setting an index at or past
 * Count first pads the list with nulls. The constructor fills count slots, and every new result
 * shares the given TreatmentUnit.
 */
using System.Collections.Generic;
using Teldevex.Heureka.DomainLayer.Forest;


namespace Teldevex.Heureka.DomainLayer.RegionalFramework
{
    public class SimulationResultCollection:List<SimulationResult>
    {
        public new SimulationResult this[int index]
        {
            get
            { return base[index]; }
            set
            {
                if (index >= this.Count)
                {
                    for (int i = this.Count; i <= index; i++)
                        base.Add(null);
                }
                base[index] = value;
            }
        }
        public SimulationResultCollection(TreatmentUnit tUnit, int count) : base(count)
        {
            for (int i = 0; i < count; i++)
                this[i] = new SimulationResult(tUnit);
        }

    }
}
