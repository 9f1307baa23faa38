using Teldevex.Heureka.BaseLayer;
using System.Collections.Generic;
using System.ComponentModel;

namespace Teldevex.Heureka.DomainLayer.TreatmentProgramGenerator
{
    /// <summary>
    /// Fertilization policy type
    /// </summary>
    public enum FertilizationPolicyType
    {
        /// <summary>
        /// No fertilization
        /// </summary>
        [Description("No fertilization")]
        FP_NONE,
        /// <summary>
        /// first thinning
        /// </summary>
        [Description("Fertilization is only done 10 years before first thinning")]
        FP_FIRSTTHIN,
        /// <summary>
        /// final felling
        /// </summary>
        [Description("Fertilization is only done 10 years before final felling")]
        FP_FINALFELLING,
        /// <summary>
        /// last thinning and final felling
        /// </summary>
        [Description("Fertilization is only done 10 years before last thinning and 10 years before final felling")]
        FP_LASTTHIN_AND_FINALFELLING,
        /// <summary>
        /// every thinning
        /// </summary>
        [Description("Fertilization is only done 10 years before every thinning")]
        FP_EVERY_THIN,
        /// <summary>
        /// every thinning and final fellings
        /// </summary>
        [Description("Fertilization is only done 10 years before every thinning and 10 year before final felling")]
        FP_EVERY_HARVEST,
        /// <summary>
        /// Intensive Fertilization
        /// </summary>
        [Description("Intensive fertilization")]
        INTENSIVE,
        /// <summary>
        /// fertilization only after last thinning, twice and last one ten years before final felling
        /// </summary>
        [Description("Fertilization is only done after last thinning, twice 10 years apart, the last 10 year before final felling")]
        FP_FINALFELLING_TIMESTWO,
        /// <summary>
        /// fertilization every 10 years after stand establishment 
        /// </summary>
        [Description("Fertilization is done every 10 year after forest is established, and always 10 years prior to any thinning")]
        FP_EVERY_TEN_YEARS
    }

    /// <summary>
    /// planner definition
    /// </summary>
    public interface IFertilizationPolicyPlanner
    {
        /// <summary>
        /// plan 
        /// </summary>
        /// <param name="tUnit">tunit to plan for</param>
        /// <param name="startPeriod">will not plan before this period</param>
        /// <param name="finalFellingPeriod">plan fertilization prior to final felling</param>
        /// <param name="midth">The midth is calculated and can be used by planners for their own needs</param>
        /// <returns>periods for fertilization</returns>
        IEnumerable<int> Plan(Teldevex.Heureka.DomainLayer.Forest.TreatmentUnit tUnit, int startPeriod, int finalFellingPeriod, bool midth);
    }
}
