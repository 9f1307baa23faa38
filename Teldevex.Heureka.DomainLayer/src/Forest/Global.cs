namespace Teldevex.Heureka.DomainLayer.Forest
{
        /// <summary>
        /// Negative values mark special meanings, so they never collide with real species codes,
        /// which are not negative.
        /// </summary>
        public enum SpecialSpecies
        {
            Auto = -1,              // the actual species is computed implicitly from other values (e.a. strata tree species or cut trees species).
            SiteIndexSpecies = -2,  // the function setting the value will not do anything, since the current value is revelant for this species.
            ControlTable = -3,      // the value=NULL means that the value should be searched for in the backup control table for this project.
        }

        /// <summary>
        /// Values start at 1, so zero is never a valid alias code.
        /// </summary>
        public enum StandRegisterColumnAliasCode
        {
            Alias1 = 1,
            Alias2 = 2,
            Alias3 = 3,
            Alias4 = 4,
            Alias5 = 5,
            Alias6 = 6,
            Alias7 = 7,
            Alias8 = 8,
            Alias9 = 9,
            Alias10 = 10
        }

        /// <summary>
        /// Values start at 1, so a zero read from storage matches no named source.
        /// </summary>
        public enum TreatmentProposalSource
        {
            StandRegister = 1,
            Generated = 2,
            FMPP = 3,
            ManualScheduling = 4,
            StandVis = 5,
            TreatmentProgram = 6,
            StandwiseActivityProposal = 7,
            ApiProposal = 8
        }
}
