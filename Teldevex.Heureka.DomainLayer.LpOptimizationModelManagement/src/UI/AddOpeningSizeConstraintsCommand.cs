/*
 * Command that, after the user confirms a dialog, adds to an LP model the sets, parameters, binary
 * variable and two constraints for harvest-cluster opening-size limits. Do first calls
 * findDefaultIndices to learn the index letters already used by the model's sets, then creates
 * each item only when no item with its SpecialName exists, so a second run adds only what is
 * missing. The index fields are shared state: they start as fixed letters, are overwritten from
 * existing or newly created sets, and are finally substituted into the constraint templates
 * fetched from WizardModelItemDefinitions for the model's modeling language.
 */
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelWizard;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling;
using Range = Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling.Range;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.UI
{
    public class AddOpeningSizeConstraintsCommand : CommandBase
    {
        private Model _model;
        
        #region default indices
        /// <summary>
        /// Fallback index letters, kept when no set with the matching SpecialName exists;
        /// findDefaultIndices and Do overwrite them from the sets.
        /// </summary>
        private string treatmentUnitsDefaultIndex = "i";
        private string alternativesDefaultIndex = "j";
        private string periodsDefaultIndex = "p";
        /// <summary>
        /// Second period index, needed because the adjacency constraint compares two periods; it
        /// must differ from periodsDefaultIndex.
        /// </summary>
        private string periodsAlternativeIndex = "t";
        private string harvestClustersDefaultIndex = "h";
        private string cliquesDefaultIndex = "c";

        /// <summary>
        /// SpecialName values used both to look up the cliques and harvest-cluster sets and to tag
        /// them when Do creates them.
        /// </summary>
        private string cliquesSpecialName = "Cliques";
        private string harvestClustersSpecialName = "HarvestClusters";
        #endregion default indices

        public AddOpeningSizeConstraintsCommand(Model model)
        {
            _model = model;
        }

        /// <summary>
        /// Reads the index names used by the Periods, TreatmentUnits, Alternatives, Cliques and
        /// HarvestClusters sets so generated constraint text matches the model. Periods needs a
        /// second index besides its default, because the adjacency constraint ranges over two
        /// periods at once.
        /// </summary>
        private void findDefaultIndices()
        {
            // The explicit cast throws if the found set is not a DatabaseSet, while a null result
            // passes through and skips the block.
            DatabaseSet currentSet = (DatabaseSet)_model.Sets.Find("SpecialName", "Periods");
            if (currentSet != null)
            {
                periodsDefaultIndex = currentSet.DefaultIndex;
                // With more than one index the first one that differs from the default becomes the
                // alternative; with one or none a new index is added to the Periods set.
                if (currentSet.AlternativeIndices.Count > 1)
                {
                    foreach (string alternativeIndex in currentSet.AlternativeIndices)
                    {
                        if (currentSet.DefaultIndex != alternativeIndex)
                        {
                            periodsAlternativeIndex = alternativeIndex;
                            break;
                        }
                    }
                }
                else
                {
                    // Create an alternative index
                    string tempAltIndex = "t";
                    string alternativeIndex = tempAltIndex;
                    int count = 1;
                    // Tries "t", then "t1", "t2" and so on until AddIndex accepts a name, which
                    // changes the model's Periods set itself; for example, if "t" and "t1" are
                    // taken, the loop ends with "t2" and count at 3.
                    while (currentSet.AddIndex(alternativeIndex) == false)
                    {
                        alternativeIndex = tempAltIndex + count.ToString();
                        count++;
                    }
                    periodsAlternativeIndex = alternativeIndex;
                }
            }
            currentSet = (DatabaseSet)_model.Sets.Find("SpecialName", "TreatmentUnits");
            if (currentSet != null)
            {
                treatmentUnitsDefaultIndex = currentSet.DefaultIndex;               
            }
            currentSet = (DatabaseSet)_model.Sets.Find("SpecialName", "Alternatives");
            if (currentSet != null)
            {
                alternativesDefaultIndex = currentSet.DefaultIndex;
            }
            currentSet = (DatabaseSet)_model.Sets.Find("SpecialName", cliquesSpecialName);
            if (currentSet != null)
            {
                cliquesDefaultIndex = currentSet.DefaultIndex;
            }
            currentSet = (DatabaseSet)_model.Sets.Find("SpecialName", harvestClustersSpecialName);
            if (currentSet != null)
            {
                harvestClustersDefaultIndex = currentSet.DefaultIndex;
            }
        }

        public override void Do()
        {
            // The using block disposes the dialog once Do leaves it, whether through the early
            // return, normal completion or an exception.
            using (AddOpeningSizeConstraintsDialog dlg = new AddOpeningSizeConstraintsDialog())
            {
            // Cancelling returns before findDefaultIndices runs, so the model is left unchanged.
            if (dlg.ShowDialog() != DialogResult.OK) return;

            // These stay null when the set already exists, so only sets created by this call are
            // referenced in the rollback below.
            DatabaseSet cliquesSet = null, harvestClustersSet = null;
            ModelingLanguage modelingLanguage = _model.ModelingLanguage;

            // Must run before the sets are created, since the new cliques and harvest-cluster sets
            // are constructed with these index fields; it can also add an index to the Periods
            // set.
            findDefaultIndices();

            // create cliques set
            if (_model.Sets.Find("SpecialName", cliquesSpecialName) == null)
            {
                cliquesSet = new HeurekaForestSet("cliques", cliquesDefaultIndex, HeurekaForestSet.HeurekaSetType.Cliques, _model);
                // Reads the index back from the created set so later constraint text uses the
                // index the set actually holds.
                cliquesDefaultIndex = cliquesSet.DefaultIndex;
                cliquesSet.Description = "Maximal cliques";
                cliquesSet.ColumnDataType = typeof(Guid).ToString();
                cliquesSet.ColumnName = "Cliques.CliqueGUID";
                cliquesSet.DataMode = DataMode.SpannedInteger;
                cliquesSet.DataType = DataType.Integer;
                cliquesSet.SpecialName = cliquesSpecialName;
                _model.Sets.Add(cliquesSet);
            }
            if (_model.Sets.Find("SpecialName", harvestClustersSpecialName) == null)
            {
                harvestClustersSet = new HeurekaForestSet("harvestClusters", harvestClustersDefaultIndex, HeurekaForestSet.HeurekaSetType.HarvestClusters, _model);
                harvestClustersDefaultIndex = harvestClustersSet.DefaultIndex;
                harvestClustersSet.Description = "Harvest clusters";
                harvestClustersSet.ColumnDataType = typeof(Guid).ToString();
                harvestClustersSet.ColumnName = "HarvestClusters.HarvestClusterGUID";
                harvestClustersSet.DataMode = DataMode.SpannedInteger;
                harvestClustersSet.DataType = DataType.Integer;
                harvestClustersSet.SpecialName = harvestClustersSpecialName;
                _model.Sets.Add(harvestClustersSet);
            }

            // Create cliques and clusters parameters
            try
            {
                // The four indicator and count parameters are created one by one, each only when
                // its SpecialName, taken from SpecialNameTemplate, is absent.
                if (_model.Parameters.Contains("SpecialName", CliquesAndClustersParameter.SpecialNameTemplate[CliquesAndClustersParameter.ParameterType.CliqueIndicator]) == false)
                {
                    CliquesAndClustersParameter cliqueAndClusterParameter = CliquesAndClustersParameter.CreateParameter(_model, CliquesAndClustersParameter.ParameterType.CliqueIndicator);
                    _model.Parameters.Add(cliqueAndClusterParameter);
                }
                if (_model.Parameters.Contains("SpecialName", CliquesAndClustersParameter.SpecialNameTemplate[CliquesAndClustersParameter.ParameterType.ClusterIndicator]) == false)
                {
                    CliquesAndClustersParameter cliqueAndClusterParameter = CliquesAndClustersParameter.CreateParameter(_model, CliquesAndClustersParameter.ParameterType.ClusterIndicator);
                    _model.Parameters.Add(cliqueAndClusterParameter);
                }
                if (_model.Parameters.Contains("SpecialName", CliquesAndClustersParameter.SpecialNameTemplate[CliquesAndClustersParameter.ParameterType.NbUnitsInCluster]) == false)
                {
                    CliquesAndClustersParameter cliqueAndClusterParameter = CliquesAndClustersParameter.CreateParameter(_model, CliquesAndClustersParameter.ParameterType.NbUnitsInCluster);
                    _model.Parameters.Add(cliqueAndClusterParameter);
                }
                if (_model.Parameters.Contains("SpecialName", CliquesAndClustersParameter.SpecialNameTemplate[CliquesAndClustersParameter.ParameterType.UnitInCluster]) == false)
                {
                    CliquesAndClustersParameter cliqueAndClusterParameter = CliquesAndClustersParameter.CreateParameter(_model, CliquesAndClustersParameter.ParameterType.UnitInCluster);
                    _model.Parameters.Add(cliqueAndClusterParameter);
                }
            }
            catch
            {
                // If creating a parameter throws, the sets added above by this call are removed
                // before the exception is rethrown; parameters already added in the try block are
                // not removed.
                _model.Sets.Remove(harvestClustersSet);
                _model.Sets.Remove(cliquesSet);
                throw;
            }
            CliquesAndClustersParameter clusterIntersectsCliqueParameter;
            // An existing ClusterIntersectsClique parameter is reused rather than recreated,
            // because ClusterIsActive below is built from a reference to it; the as cast yields
            // null if the found item is another type.
            if (_model.Parameters.Contains("SpecialName", CliquesAndClustersParameter.SpecialNameTemplate[CliquesAndClustersParameter.ParameterType.ClusterIntersectsClique]))
            {
                clusterIntersectsCliqueParameter = _model.Parameters.Find("SpecialName", CliquesAndClustersParameter.SpecialNameTemplate[CliquesAndClustersParameter.ParameterType.ClusterIntersectsClique]) as CliquesAndClustersParameter;
            }
            else
            {
                clusterIntersectsCliqueParameter = CliquesAndClustersParameter.CreateParameter(_model, CliquesAndClustersParameter.ParameterType.ClusterIntersectsClique);
                _model.Parameters.Add(clusterIntersectsCliqueParameter);
            }

            // create cluster is active parameter
            if (!_model.Parameters.Contains("SpecialName", "ClusterIsActive"))
            {
                // Dialog values reach the model only through new items: if ClusterIsActive,
                // LastClusterPeriod or GreenUpDelay already exist, a different RHSMaxOpeningSize,
                // LastClusterPeriod or GreenUpDelay entered now is not applied.
                ClusterIsActiveParameter clusterIsActiveParameter = ClusterIsActiveParameter.CreateParameter(_model, dlg.RHSMaxOpeningSize, clusterIntersectsCliqueParameter);
                _model.Parameters.Add(clusterIsActiveParameter);
            }

            // create last cluster period parameter
            if (!_model.Parameters.Contains("SpecialName", "LastClusterPeriod"))
            {
                SimpleParameter simpleParameter = new SimpleParameter(_model);
                simpleParameter.SpecialName = "LastClusterPeriod";
                simpleParameter.Name = "lastClusterPeriod";
                simpleParameter.Definition = dlg.LastClusterPeriod;
                _model.Parameters.Add(simpleParameter);
            }

            // create green up time parameter
            if (!_model.Parameters.Contains("SpecialName", "GreenUpDelay"))
            {
                SimpleParameter simpleParameter = new SimpleParameter(_model);
                simpleParameter.SpecialName = "GreenUpDelay";
                simpleParameter.Name = "greenUpDelay";
                simpleParameter.Definition = dlg.GreenUpDelay;
                _model.Parameters.Add(simpleParameter);
            }
            
            // create X_Cluster(h,p) variable -> binary indicating if cluster h is being harvested in period p
            if (_model.Variables.Contains("SpecialName", "X Cluster") == false)
            {
                Variable variable = new Variable("xCluster", _model);
                variable.Description = "";
                variable.RangeType = Range.Binary;
                // Sets receives index letters, not set names, in the order harvest cluster then
                // period.
                variable.Sets.Add(harvestClustersDefaultIndex);
                variable.Sets.Add(periodsDefaultIndex);
                variable.SpecialName = "X Cluster";
                _model.Variables.Add(variable);
            }

            // Link unit to cluster
            if (_model.Constraints.Contains("SpecialName", "LinkUnitToCluster") == false)
            {
                ConstraintHeureka constraint = new ConstraintHeureka("linkUnitToCluster");
                constraint.SpecialName = "LinkUnitToCluster";
                // Template placeholders {0} to {3} take the treatment-unit, alternative,
                // harvest-cluster and period indices in that order, so the argument order must
                // match the "linkunittocluster" template for the chosen language.
                constraint.Definition.Definition = string.Format(WizardModelItemDefinitions.GetDefinition("linkunittocluster", modelingLanguage),
                    treatmentUnitsDefaultIndex, alternativesDefaultIndex, harvestClustersDefaultIndex, periodsDefaultIndex);
                _model.Constraints.Add(constraint);
            }

            // PreventAdjacentClusters
            if (_model.Constraints.Contains("SpecialName", "PreventAdjacentClusters") == false)
            {
                ConstraintHeureka constraint = new ConstraintHeureka("preventAdjacentClusters");
                constraint.SpecialName = "PreventAdjacentClusters";
                // Here {0} to {3} are the clique, harvest-cluster, period and alternative period
                // index; with all defaults the arguments are "c", "h", "p", "t".
                constraint.Definition.Definition = string.Format(WizardModelItemDefinitions.GetDefinition("preventadjacentclusters", modelingLanguage),
                    cliquesDefaultIndex, harvestClustersDefaultIndex, periodsDefaultIndex, periodsAlternativeIndex);
                _model.Constraints.Add(constraint);
            }
            }
        }
    }
}
