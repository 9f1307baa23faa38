using System.ComponentModel;

namespace Teldevex.Heureka.DomainLayer.TreatmentProgramGenerator
{
    /// <summary>
    /// operator miss behaviour
    /// </summary>
    public enum TreatmentProposalMissingValue
    {
        /// <summary>
        /// time step based tpg will return no operation during first 10 years in stands without proposals
        /// </summary>
        [Description("Apply no managment during first 10 years in stands that have no proposals.")]
        NoActivity,
        /// <summary>
        /// time step based tpg will contine simulating according to control category setting
        /// </summary>
        [Description("Let TPG simulate treatments as usual (according to control category settings) for stands that have no proposals.")]
        LetTpgDecide
    }
}
