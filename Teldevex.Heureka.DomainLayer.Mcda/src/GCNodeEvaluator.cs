/*
 * Concrete evaluator that fixes the starting node, the plans and the stakeholders at construction;
 * a single stakeholder is wrapped in a one-element array. It asks the node itself for child
 * weights and passes Stakeholder.MasterStakeholder as the third argument.
 */
using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.DomainLayer.Mcda
{
    public class GCNodeEvaluator : GCNodeEvaluatorBase
    {
        public GCNodeEvaluator(GCNode node, IEnumerable<IPlan> plans, IStakeholder stakeholder)
        {
            StartingNode = node;
            Plans = plans;
            Stakeholders = new[] { stakeholder };
        }

        public GCNodeEvaluator(GCNode node, IEnumerable<IPlan> plans, IEnumerable<IStakeholder> stakeholders)
        {
            StartingNode = node;
            Plans = plans;
            Stakeholders = stakeholders;
        }

        protected override double? GetNormalizedChildWeight(GCNode node, IStakeholder stakeholder, Guid childGuid)
        {
            return node.GetNormalizedChildWeight(stakeholder, childGuid, Stakeholder.MasterStakeholder);
        }
    }
}
