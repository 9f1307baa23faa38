/*
 * Adapts an LP optimization model to checkerboard stands, where one original treatment unit is
 * split into two color-coded parts. It ensures the original-unit-id, parent-id, checkerboard-color
 * and alt-included parameters exist and creates a set of original treatment units if none is
 * present. It then adds a linkage constraint that makes a color-2 part choose the same
 * alternatives as its parent unit. It also defines tuProportionSum, which sums the chosen
 * proportions per original unit and halves checkerboard parts, and replaces AreaPerTrmtUnit so
 * each sum equals 1. The variable must exist before the area constraint is built, because that
 * constraint refers to it by name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling;
using Teldevex.Heureka.DomainLayer.ResultHandling;
using DataType = Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling.DataType;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.UI
{
    /// <summary>
    /// Command creating a linkage constraint between treatment units in the white and black part of a checkerboard stand, 
    /// Setting up a checkerboard parameter, a variable for checkerboard proportions and adapts the area restriction so it is 
    /// compatible with checkerboard stands.
    /// </summary>
    public class AddCheckerboardLinkageCommand : CommandBase
    {
        #region Fields
        /// <summary>
        /// These are lookup keys for the model collections; SetName is used as both the Name and
        /// the SpecialName of the created set.
        /// </summary>
        public const string SetName = "OriginalTreatmentUnits";
        public const string LinkageConstraintName = "checkerboardLinkage";
        public const string VariableName = "tuProportionSum";
        public const string CheckerboardParameterName = "checkerboardColor";

        /// <summary>
        /// The command changes this model in place; it keeps no other state.
        /// </summary>
        private readonly Model _model;
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor creates model attribute to store a model object with 
        /// sets and parameters needed to add the checkerboard linkage
        /// </summary>
        public AddCheckerboardLinkageCommand(Model model)
        {
            _model = model;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Overrides standard Do method, add checkerboard linkage to model
        /// </summary>
        public override void Do()
        {
            // The bool result is discarded, so an early false return leaves any parameters, set or
            // constraint added before that point in the model.
            addCheckerboardLinkage();
        }

        /// <summary>
        /// Most items are added only when a lookup finds none, so a repeated run adds no
        /// duplicates; AreaPerTrmtUnit is the exception and is always replaced. It returns false
        /// when the TreatmentUnits or Alternatives set is missing at the point it is needed, and
        /// true otherwise.
        /// </summary>
        private bool addCheckerboardLinkage()
        {
            // Add parameters originalTreatmentUnitId and parentIds 
            if (!_model.Parameters.Contains("SpecialName", "originalTreatmentUnitId"))
                new CheckerboardParentIdParameter(_model);

            // Only the object creation happens here; no reference to the new instance is kept, and
            // the presence check is by SpecialName.
            if (!_model.Parameters.Contains("SpecialName", "parentId"))
                new ParentIdParameter(_model);
            
           
            // Find or create set for original tus
            Set originalTreatmentUnits = _model.Sets.Find("Name", SetName);
            // Either lookup may return null; it is checked only when the constraint or variable is
            // actually built.
            Set treatmentMeasures = _model.Sets.Find("SpecialName", "TreatmentUnits");
            Set alternatives = _model.Sets.Find("SpecialName", "Alternatives");
            // This runs on every call, not only when items are missing. The cast throws
            // InvalidCastException if the registered IOptimizationService is not a ModelManager,
            // and altIncluded.Name feeds both generated definitions.
            HeurekaParameter altIncluded = ((ModelManager)Service<IOptimizationService>.Get()).AddAltIncluded(_model);
           
            if (originalTreatmentUnits == null)
            {
                // The new set has index "o" and integer data spanned over the
                // TREATMENTUNIT.ORIGINALTREATMENTUNITGUID column.
                originalTreatmentUnits = new HeurekaResultSet(SetName, "o", HeurekaResultSet.HeurekaSetType.OriginalTreatmentUnitGuid)
                                     {
                                         Description = "The original treatment unit Guids in the generated programs",
                                         ColumnDataType = typeof(Guid).ToString(),
                                         ColumnName = "TREATMENTUNIT.ORIGINALTREATMENTUNITGUID",
                                         DataMode = DataMode.SpannedInteger,
                                         DataType = DataType.Integer,
                                         SpecialName = SetName,
                                         ParentModel = _model
                                     };
                _model.Sets.Add(originalTreatmentUnits);
            }
            // Unlike the checks above, this one matches on Name rather than SpecialName.
            if (!_model.Parameters.Contains("Name", CheckerboardParameterName))
            {
                new HeurekaParameter(_model, ResultProperty.CreateResultProperty(typeof(TreatmentUnit), "CheckerboardColor"), CheckerboardParameterName,
                    CheckerboardParameterName, "", false, 0d, false, 0, new string[0]);
            }
            if (!_model.Constraints.Contains("Name", LinkageConstraintName))
            {
                var linkageConstraint = new ConstraintHeureka(LinkageConstraintName);
                // Returning here also skips the variable and the area constraint, leaving the old
                // AreaPerTrmtUnit untouched.
                if (treatmentMeasures==null || alternatives==null)
                    return false;
                       

                var treatmentMeasuresIndex = treatmentMeasures.DefaultIndex;
                var alternativeIndex = alternatives.DefaultIndex;
                var defenition = new StringBuilder();
              
                // With indices i and j this yields "forall <i> in TU with checkerboardColor[i] ==
                // 2 and parentId[i] > -1 do forall <j> in ALT with altIncluded[i,j] == 1 do x[i,j]
                // == x[parentId[i],j];", where TU and ALT are the set names. Units with parentId
                // -1 are therefore never linked.
                defenition.AppendLine(string.Format("forall <{0}> in {1} with {2}[{0}] == 2 and parentId[{0}] > -1 do \r\n" +
                                                    " forall <{3}> in {4} with {5}[{0},{3}] == 1 do \r\n " +
                                                    " x[{0},{3}] == x[parentId[{0}],{3}];",
                                                    treatmentMeasuresIndex, treatmentMeasures.Name,
                                                    CheckerboardParameterName,
                                                    alternativeIndex, alternatives.Name,
                                                    altIncluded.Name)
                    );

                linkageConstraint.Definition.Definition = defenition.ToString();
                linkageConstraint.Include = true;
                linkageConstraint.Description =
                    "Links white checkerboard part of a stand to the black part";
                _model.Constraints.Add(linkageConstraint);           
            }
            // Find or create the variable for the sum of the original treatment unit's proportions 
            var tuPropSum = _model.Variables.Find("Name", VariableName);
            // An existing variable with this name is reused as-is, and its definition is not
            // rebuilt.
            if (tuPropSum == null)
            {
                var originalTudId = _model.Parameters.Find("SpecialName", "originalTreatmentUnitId");
                // If the treatment unit and alternative sets, as well as the originalTreatmentUnitId parameter exist
                if (treatmentMeasures != null && alternatives != null && originalTudId != null)
                {
                    var tuPropDef = new StringBuilder();
                    // For each original unit o, this sums x[i,j] over included alternatives of
                    // units whose originalTreatmentUnitId is o, halving x for any unit with a
                    // color above 0. For example, two checkerboard parts each with x = 1 give 0.5
                    // + 0.5 = 1 for tuProportionSum[o].
                    tuPropDef.AppendLine("forall <" + originalTreatmentUnits.DefaultIndex + "> in " + originalTreatmentUnits.Name +
                                         " do \r\n sum <" + treatmentMeasures.DefaultIndex + ", " + alternatives.DefaultIndex + "> in " + 
                                         treatmentMeasures.Name + " * " + alternatives.Name +  " with " 
                                         + originalTudId.Name + "[" + treatmentMeasures.DefaultIndex + "] == " + originalTreatmentUnits.DefaultIndex
                                         + " and " + altIncluded.Name + "[" + treatmentMeasures.DefaultIndex + ", " 
                                         + alternatives.DefaultIndex + "] == 1:\r\n" // " == 1" is needed to handle result databases
                         
                     +"  if " + CheckerboardParameterName + "[" + treatmentMeasures.DefaultIndex + "] > 0 then x["+ treatmentMeasures.DefaultIndex +", "
                    +alternatives.DefaultIndex + "]*0.5 else x["+ treatmentMeasures.DefaultIndex+", "+alternatives.DefaultIndex+"] end == " + 
                                         VariableName + "[" + originalTreatmentUnits.DefaultIndex + "]; ");
                    //Add variable for sum of declared treatment unit proportions
                    tuPropSum = new Variable(VariableName, _model);
                    tuPropSum.Definition.Definition = tuPropDef.ToString();
                    // The variable is indexed only by the original treatment unit index.
                    tuPropSum.Sets.Add(originalTreatmentUnits.DefaultIndex);
                    _model.Variables.Add(tuPropSum);
                   
                }
                else return false;
            }
            // By this point tuPropSum is non-null, because it was either found or created or the
            // method has already returned.
            var areaConstr = _model.Constraints.Find("Name", "AreaPerTrmtUnit");
            if (areaConstr!=null) 
                _model.Constraints.Remove(areaConstr);
            
            areaConstr = new ConstraintHeureka("AreaPerTrmtUnit");
            // This produces "forall <o> in OriginalTreatmentUnits do tuProportionSum[o] == 1;",
            // which moves the full-area requirement from each treatment unit to each original
            // unit.
            areaConstr.Definition.Definition = "forall <" + originalTreatmentUnits.DefaultIndex + "> in " + 
                originalTreatmentUnits.Name + " do \r\n " + tuPropSum.Name + "[" + originalTreatmentUnits.DefaultIndex + "] == 1;";
            _model.Constraints.Add(areaConstr);
            return true;
        }
        #endregion
    }
}
