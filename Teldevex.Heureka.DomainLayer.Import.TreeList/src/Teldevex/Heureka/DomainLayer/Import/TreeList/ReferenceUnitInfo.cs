using System.Collections.Generic;
using Teldevex.Heureka.DomainLayer.Forest.DB;

namespace Teldevex.Heureka.DomainLayer.Import.TreeList
{
    /// <summary>
    /// A plot read from the plot file: its reference unit row and the mean heights (Hgv, dm) the
    /// file gives per species group, by the group's name (Pine, Spruce, ...).
    /// </summary>
    public class ReferenceUnitInfo
    {
        public ReferenceUnitInfo(dsForest.ReferenceUnitRow referenceUnitRow)
        {
            ReferenceUnitRow = referenceUnitRow;
            MeanHeights = new Dictionary<string, float>();
        }

        public dsForest.ReferenceUnitRow ReferenceUnitRow { get; private set; }

        public Dictionary<string, float> MeanHeights { get; private set; }
    }
}
