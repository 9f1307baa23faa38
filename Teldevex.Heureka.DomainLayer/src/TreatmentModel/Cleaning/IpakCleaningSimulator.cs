/*
 * Removes trees flagged Secondary from every prediction unit of a treatment unit, where they still
 * have stems. The treatment-unit override always calls the per-unit Clean with before set to
 * false, so only its residual branch runs from there. The per-unit method hands each matching tree
 * to the tree's stem setters with no cut destination. It reports whether any tree matched.
 */
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using static Teldevex.Heureka.DomainLayer.Forest.Treatment;

namespace Teldevex.Heureka.DomainLayer.TreatmentModel.Cleaning
{
    public class IpakCleaningSimulator : CleaningSimulator
    {

        public override bool Clean(TreatmentUnit treatmentUnit, double recStem, double yearOffset = 0)
        {
            bool cleaningIsDone = false;
            foreach (PredictionUnit predUnit in treatmentUnit.PredictionUnits)
            {
                // Uses |= rather than || so that every prediction unit is still visited after an
                // earlier one has returned true.
                cleaningIsDone |= Clean(predUnit, false);
            }
            return cleaningIsDone;
        }

        /// <summary>
        /// When before is true, matching trees have their current Stems set through SetStems.
        /// Otherwise their StemsResidual is set through SetStemsResidual. In both branches a tree
        /// qualifies only with the Secondary flag and a positive stem count.
        /// </summary>
        public bool Clean(PredictionUnit pu, bool before)
        {
            bool cleaningIsDone = false;
            if (before)
            {
                foreach (Tree tree in pu.Trees)
                {
                    if (tree.TreeType.HasFlag(TreeType.Secondary) && tree.Stems > 0)
                    {
                        tree.SetStems(pu.TreatmentUnit.CurrentPeriod, 0, true, Tree.CutStemsDestination.None);
                        cleaningIsDone = true;
                    }
                }
            }
            else
            {
                foreach (Tree tree in pu.Trees)
                {
                    if (tree.TreeType.HasFlag(TreeType.Secondary) && tree.StemsResidual > 0)
                    {
                        tree.SetStemsResidual((float)pu.TreatmentUnit.CurrentPeriod, Tree.CutStemsDestination.None);
                        cleaningIsDone = true;
                    }
                }
            }
            return cleaningIsDone;
        }

    }
}
