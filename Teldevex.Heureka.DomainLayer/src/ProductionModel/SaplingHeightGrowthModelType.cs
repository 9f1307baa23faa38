using System.ComponentModel;

namespace Teldevex.Heureka.DomainLayer.ProductionModel
{
    /// <summary>
    /// Types of sapling height growth models.
    /// </summary>
    public enum SaplingHeightGrowthModelType
    {
        /// <summary>
        /// Description text is what users see; renaming members changes stored or bound values.
        /// </summary>
        [Description("H1 Elfving - Main stems (Hugin)")]
        ElfvingHugin,
        [Description("H3 Nyström - Single tree")]
        NystromSingleTree
    }
}
