/*
 * Scores every plan for every stakeholder recursively over a tree of GCNode objects and stores
 * each result on its node with setEvaluatedValue, or clears it with removeEvaluatedValue. Evaluate
 * starts at StartingNode, so the three protected properties must be set first. A leaf's value for
 * each key (plan Guid string, stakeholder) is the weight GetNormalizedChildWeight returns for the
 * plan's Guid. An inner node first evaluates all of its children, adds up each child value times
 * that child's weight, then divides every result by that stakeholder's total over all plans.
 * Subclasses decide where the weights come from.
 */
using System;
using System.Collections.Generic;
using Monitor = System.Diagnostics.Trace;

namespace Teldevex.Heureka.DomainLayer.Mcda
{
    public abstract class GCNodeEvaluatorBase
    {
        protected GCNode StartingNode { get; set; }
        protected IEnumerable<IPlan> Plans { get; set; }
        protected IEnumerable<IStakeholder> Stakeholders { get; set; }

        public virtual void Evaluate()
        {
            
            // The root's returned dictionary is discarded, because the results live on the nodes
            // themselves.
            evaluate(StartingNode);
        }

        private Dictionary<Tuple<string, IStakeholder>, double?> evaluate(GCNode node)
        {
            var retVal = new Dictionary<Tuple<string, IStakeholder>, double?>();
            if (node.ChildNodes.Count == 0)
            {
                evaluatePlansForLeafNode(node, retVal);
            }
            else
            {
                evaluatePlansForNonLeafNode(node, retVal);
            }

            return retVal;
        }

        private void evaluatePlansForNonLeafNode(GCNode node, Dictionary<Tuple<string, IStakeholder>, double?> retVal)
        {
            foreach (var childNode in node.ChildNodes)
            {
                var childValues = evaluate(childNode);
                var currChildGuid = childNode.Guid;
                var childCount = node.ChildNodes.Count;
                foreachPlanAndStakeholder((sh, p) =>
                {
                    // Tuple compares its items by value, so this fresh key matches the one the
                    // child evaluation built.
                    var tuple = new Tuple<string, IStakeholder>(p.Guid.ToString(), sh);
                    // Every key starts at 0.0 for this node before any child adds to it.
                    if (!retVal.ContainsKey(tuple)) retVal[tuple] = 0.0;

                    if (childValues.ContainsKey(tuple))
                    {
                        var normalizedWeight = GetNormalizedChildWeight(node, sh, currChildGuid);

                        // A single child takes the full weight.
                        if (childCount == 1)
                        {
                            // Overrides whatever weight was looked up, null included.
                            normalizedWeight = 1.0;
                        }
                        // Nullable arithmetic: a null child value or a null weight makes this sum
                        // null, and it stays null for the remaining children, so the node ends
                        // with no evaluated value for that key.
                        retVal[tuple] = retVal[tuple] + (childValues[tuple] * normalizedWeight);
                    }
                });
            }

            // Divide by sum
            var sumDictionary = new Dictionary<IStakeholder, double>();
            // Per-stakeholder sums skip null values; for example, values 2 and 6 for two plans
            // give a sum of 8, so the stored results become 0.25 and 0.75.
            foreachPlanAndStakeholder((sh, p) =>
            {
                var key = new Tuple<string, IStakeholder>(p.Guid.ToString(), sh);
                double? value;
                if (retVal.TryGetValue(key, out value))
                {
                    if (value.HasValue)
                    {
                        double shSum;
                        sumDictionary.TryGetValue(sh, out shSum);
                        sumDictionary[sh] = shSum + value.Value;
                    }
                }
            });
            foreachPlanAndStakeholder((sh, p) =>
            {
                var key = new Tuple<string, IStakeholder>(p.Guid.ToString(), sh);
                double sum;
                sumDictionary.TryGetValue(sh, out sum);
                double? v;
                retVal.TryGetValue(key, out v);
                // A null value stays null, while all-zero values give a zero sum and so NaN under
                // double division.
                v = v / sum;
                if (v.HasValue)
                {
                    node.setEvaluatedValue(key, v.Value);
                }
                else
                {
                    node.removeEvaluatedValue(key);
                }
            });
        }
        
        abstract protected double? GetNormalizedChildWeight(GCNode node, IStakeholder sh, Guid childGuid);


        private void evaluatePlansForLeafNode(GCNode node, Dictionary<Tuple<string, IStakeholder>, double?> retVal)
        {
            foreachPlanAndStakeholder((sh, p) =>
            {
                double? v = null;
                try
                {
                    // The plan's Guid fills the child-Guid slot, so the weight lookup acts as the
                    // plan's score at this leaf; if the lookup throws either caught exception, the
                    // value stays null.
                    v = GetNormalizedChildWeight(node, sh, p.Guid);
                }
                catch (KeyNotFoundException)
                {
                }
                catch (InvalidOperationException)
                {
                }

                var key = new Tuple<string, IStakeholder>(p.Guid.ToString(), sh);
                retVal[key] = v;
                if (v.HasValue)
                {
                    node.setEvaluatedValue(key, v.Value);
                }
                else
                {
                    node.removeEvaluatedValue(key);
                }
            });
        }

        /// <summary>
        /// Stakeholders form the outer loop and plans the inner one, so every pair is visited
        /// exactly once per call.
        /// </summary>
        private void foreachPlanAndStakeholder(Action<IStakeholder, IPlan> action)
        {
            foreach (var sh in Stakeholders)
            {
                foreach (var p in Plans)
                {
                    action.Invoke(sh, p);
                }
            }
        }
    }
}
