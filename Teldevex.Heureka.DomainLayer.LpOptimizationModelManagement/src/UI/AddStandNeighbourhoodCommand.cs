/*
 * Adds habitat-neighbourhood modelling to an LP model. Do first resolves index names from the
 * TreatmentUnits, Periods and Alternatives sets, falling back to i, j, p and i2. It then adds,
 * only when no item with the same SpecialName exists, the neighbourhood, stand-wise habitat,
 * total-area and two threshold parameters, plus a binary habitat indicator over units and periods.
 * Finally it adds three constraints whose text comes from WizardModelItemDefinitions templates for
 * the model's modeling language, filled with the resolved index names. findDefaultIndices must run
 * first, because the index fields feed IndexDomain, Sets and the format arguments.
 */
using System;
using System.Linq;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelWizard;
using Range = Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling.Range;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.UI
{
    /// <summary>
    /// Command creating neighbourhood constraints for stands which qualify as habitat in a certain time period.
    /// The stand's spatial neighbourhood must also meet the habitat conditions set by the user
    /// </summary>
    public class AddStandNeighbourhoodCommand : CommandBase
    {
        #region Fields
        /// <summary>
        /// The model handling object
        /// </summary>
        private Model _model;

        // Default indices
        private string TreatmentUnitsDefaultIndex = "i";
        /// <summary>
        /// These are fallback index names, kept only when the corresponding set is not found.
        /// </summary>
        private string AlternativesDefaultIndex = "j";
        private string PeriodsDefaultIndex = "p";
        /// <summary>
        /// This is a second treatment-unit index, passed to the spatial-condition template as {3}
        /// alongside the main unit index.
        /// </summary>
        private string TreatmentUnitsAlternativeIndex = "i2";
        #endregion
        #region Constructor
        /// <summary>
        /// Constructor creates model attribute to store a model object with 
        /// databast sets and parameters needed to add the neigbour constraints
        /// </summary>
        public AddStandNeighbourhoodCommand(Model model)
        {
            _model = model;           
        }

        /// <summary>
        /// Finds default indeices for important sets used
        /// </summary>
        private void findDefaultIndices()
        {
            // The direct cast throws InvalidCastException if the found set is not a DatabaseSet; a
            // null result stays null.
            DatabaseSet set = (DatabaseSet)_model.Sets.Find("SpecialName", "TreatmentUnits");
            if (set != null)
            {
                TreatmentUnitsDefaultIndex = set.DefaultIndex;
                // With more than one index, the first one that differs from the default index is
                // used.
                if (set.AlternativeIndices.Count > 1)
                {
                    foreach (var item in set.AlternativeIndices.Where((string idx) => { return set.DefaultIndex != idx; }))
                    {
                        TreatmentUnitsAlternativeIndex = item;
                        break;
                    }
                }
                else
                {
                    // With a single index, it tries i2, then i3, i4 and so on, for as long as
                    // AddIndex returns false. The first name that is accepted is added to the set
                    // and kept.
                    int changeIdx = 2;
                    var newIdx = "i" + changeIdx.ToString();
                    while (!set.AddIndex(newIdx))
                    {
                        newIdx = "i" + ++changeIdx;
                    }
                    TreatmentUnitsAlternativeIndex = newIdx;
                }
            }
            // The same variable is reused for each lookup, so every lookup is cast to DatabaseSet
            // in the same way.
            set = (DatabaseSet)_model.Sets.Find("SpecialName", "Periods");
            if (set != null)
            {
                PeriodsDefaultIndex = set.DefaultIndex;
            }
            set = (DatabaseSet)_model.Sets.Find("SpecialName", "Alternatives");
            if (set != null)
            {
                AlternativesDefaultIndex = set.DefaultIndex;
            }
        }
        #endregion
        #region Methods
        /// <summary>
        /// Overrides standard Do method, add stand neighbour constraints to model
        /// </summary>
        public override void Do()
        {
            // The language selects which template variant WizardModelItemDefinitions returns for
            // each item below.
            ModelingLanguage language = _model.ModelingLanguage;
            // This must precede every block below, since they read the index fields it sets.
            findDefaultIndices();
            
            // Check and set standNeighbourhood parameter
            if (!_model.Parameters.Contains("SpecialName", StandNeighbourhoodParameter.SpecialName))
            {
                // The parameter is created and added explicitly, and its presence is checked
                // through its class's SpecialName constant.
                var neighbourhood = StandNeighbourhoodParameter.CreateParameter(_model);

                _model.Parameters.Add(neighbourhood);
            }
            // check and set standWiseCondition parameter
            if (!_model.Parameters.Contains("SpecialName", "standWiseHabitatCondition"))
            {
                // This is indexed over unit, alternative and period. Its template text is used
                // unformatted, unlike the constraint templates.
                var standWiseHeCd = new FormulaParameter(_model);
                standWiseHeCd.SpecialName = "standWiseHabitatCondition";
                standWiseHeCd.Name = "habitatCondition";
                standWiseHeCd.IndexDomain.Add(TreatmentUnitsDefaultIndex);
                standWiseHeCd.IndexDomain.Add(AlternativesDefaultIndex);
                standWiseHeCd.IndexDomain.Add(PeriodsDefaultIndex);
                standWiseHeCd.Definition.Definition
                    = WizardModelItemDefinitions.GetDefinition("standWiseHabitatCondition", language);
                _model.Parameters.Add(standWiseHeCd);
            }
            // check and set totalArea parameter
            if (!_model.Parameters.Contains("SpecialName", "totalArea"))
            {
                // No index domain is added, so this parameter stays unindexed.
                var standWiseHeCd = new FormulaParameter(_model);
                standWiseHeCd.SpecialName = "totalArea";
                standWiseHeCd.Name = "totalArea";          
                standWiseHeCd.Definition.Definition
                    = WizardModelItemDefinitions.GetDefinition("totalArea", language);
                _model.Parameters.Add(standWiseHeCd);
            }
            // Check and set spatialHabitatCondition parameter
            if (!_model.Parameters.Contains("SpecialName", "spatialHabitatCondition"))
            {
                var spatialHaCd = new SimpleParameter(_model);
                spatialHaCd.SpecialName = "spatialHabitatCondition";
                spatialHaCd.Name = "minHabitatAreaInNeighbourhood";
                spatialHaCd.Description = "The amount of suitable habitat required within a stand's neighborhood for the stand to be qualified as habitat ";
                // The neighbourhood threshold defaults to 20 and is used only when the parameter
                // is absent.
                spatialHaCd.Definition = 20;
                _model.Parameters.Add(spatialHaCd); 
            }
            // Check and set minTotalHabitatAreaProportion parameter
            if (!_model.Parameters.Contains("SpecialName", "minTotalHabitatAreaProportion"))
            {
                var spatialHaCd = new SimpleParameter(_model);
                spatialHaCd.SpecialName = "minTotalHabitatAreaProportion";
                spatialHaCd.Name = "minTotalHabitatAreaProportion";
                spatialHaCd.Description = "The minimum proportion of the entire forest that should meet the habitat conditions in each period";
                // The proportion 0.2 means at least 20% of the forest must meet the habitat
                // conditions in each period.
                spatialHaCd.Definition = 0.2;
                _model.Parameters.Add(spatialHaCd);
            }

            // Create habitat indicator variable
            if (_model.Variables.Find("SpecialName", "habitatIndicator") == null)
            {
                var habitatIndicator = new Variable("h", _model);
                habitatIndicator.Description = "";
                // A binary range restricts the indicator to 0 or 1 in the optimization.
                habitatIndicator.RangeType = Range.Binary;
                habitatIndicator.Sets.Add(TreatmentUnitsDefaultIndex);
                habitatIndicator.Sets.Add(PeriodsDefaultIndex);
                habitatIndicator.SpecialName = "habitatIndicator";
                habitatIndicator.Description =
                    "1 if treatment unit i has suitable habitat in period p and there is enough suitable habitat in its neighborhood,"
                    + " 0 otherwise. Handled as decision variable in th optimization model";
                _model.Variables.Add(habitatIndicator);
            }
            
            // Create stand wise condition constraint
            if (!_model.Constraints.Contains("SpecialName", "standWiseCondition"))
            {
                var standWiseCondition = new ConstraintHeureka("standWiseCondition");
                standWiseCondition.SpecialName = "standWiseCondition";
                // The template placeholders are {0} unit, {1} alternative and {2} period.
                standWiseCondition.Definition.Definition = string.Format(WizardModelItemDefinitions.GetDefinition("standWiseCondition", language), TreatmentUnitsDefaultIndex, AlternativesDefaultIndex, PeriodsDefaultIndex);

                _model.Constraints.Add(standWiseCondition);
            }
            // Create spatial condition constraint
            if (!_model.Constraints.Contains("SpecialName", "spatialCondition"))
            {
                var spatialCondition = new ConstraintHeureka("spatialCondition");
                spatialCondition.SpecialName = "spatialCondition";
                // Beyond the stand-wise placeholders, {3} receives the second treatment-unit index
                // resolved in findDefaultIndices.
                spatialCondition.Definition.Definition = string.Format(WizardModelItemDefinitions.GetDefinition("spatialCondition", language), TreatmentUnitsDefaultIndex, AlternativesDefaultIndex, PeriodsDefaultIndex, TreatmentUnitsAlternativeIndex);

                _model.Constraints.Add(spatialCondition);
            }

            // Create minimum habitat area constraint
            if (!_model.Constraints.Contains("SpecialName", "minHabitatArea"))
            {
                var minHabitatCond = new ConstraintHeureka("minHabitatArea");
                minHabitatCond.Description = "This constraint set enforce a certain area of suitable habitat in the analysis area in each time period";
                minHabitatCond.SpecialName = "minHabitatArea";
                // Only the unit index {0} and period index {1} are supplied to this template.
                minHabitatCond.Definition.Definition = string.Format(WizardModelItemDefinitions.GetDefinition("minHabitatArea", language),
                    TreatmentUnitsDefaultIndex, PeriodsDefaultIndex);
                _model.Constraints.Add(minHabitatCond);
            }
        }
        #endregion
    }
}
