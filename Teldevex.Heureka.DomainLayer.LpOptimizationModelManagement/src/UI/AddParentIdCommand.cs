/*
 * Command that adds a retentionPatchLinkage constraint tying the x variable of each retention
 * treatment unit to that of its parent unit, and creates a parentId parameter when none exists.
 * addRetentionPatchLinkage returns false, adding nothing, unless the model uses AMPL or ZIMPL and
 * has TreatmentUnits and Alternatives sets; Do creates the parameter only after it returns true.
 */
using System.Text;
using System.Linq;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelWizard;
using Teldevex.Heureka.DomainLayer.ResultHandling;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.UI
{
    /// <summary>
    /// Adding a parameter parentId(i) that will be used to keep track
    /// of approved treatment programs for retention parts of stands.
    /// </summary>
    public class AddParentIdCommand : CommandBase
    {
        readonly Model _model;

        public AddParentIdCommand(Model model)
        {
            _model = model;
        }

        public override void Do()
        {
            // If the constraint already exists by Name, true is returned as well, so the parameter
            // check still runs on later calls.
            if (addRetentionPatchLinkage(_model))
            {
                if (!_model.Parameters.Contains("SpecialName", "parentId"))
                {
                    var parameter = new ParentIdParameter(_model);
                }
            }
        }

        /// <summary>
        /// Add a constraint that will <b>force</b> the linear program to select
        /// the identical treatment program for the retention part of a stand
        /// as for the main part of the stand
        /// </summary>
        /// <remarks>
        /// x[i,j] == x[parentId[i],j]
        /// </remarks>
        /// <param name="model"></param>
        /// <returns></returns>
        private bool addRetentionPatchLinkage(Model model)
        {
            // We have already been here? => return
            if (_model.Constraints.Contains("Name", "retentionPatchLinkage"))
            {
                return true;
            }

            // Anything else than zimpl or ampl should not execute further
            if ((_model.ModelingLanguage & (ModelingLanguage.Ampl | ModelingLanguage.Zimpl)) == 0)
            {
                return false;
            }

            var tuSet = model.Sets.Find("SpecialName", "TreatmentUnits");
            var altSet = model.Sets.Find("SpecialName", "Alternatives");
            if (tuSet == null || altSet == null)
            {
                return false;
            }
            var tuIndex = tuSet.DefaultIndex;
            var altIndex = altSet.DefaultIndex;

            var constraint = new ConstraintHeureka("retentionPatchLinkage");
            // The service is cast to ModelManager, which throws if IOptimizationService is served
            // by another type; AddAltIncluded and AddSetAside supply parameters whose Names are
            // written into the constraint text.
            var optService = (ModelManager)Service<IOptimizationService>.Get();
            var altIncludedParam = optService.AddAltIncluded(model);
            var setAsideParam = optService.AddSetAside(model);

            string GetRetentionLinkageDefinition()
            {
                var sb = new StringBuilder();
                // Text is produced only when ModelingLanguage equals Ampl or Zimpl exactly; any
                // other value passing the flag test yields an empty definition.
                if (model.ModelingLanguage == ModelingLanguage.Ampl)
                {
                    // With indices i and j, sets T and A and parameters s and a, the AMPL text
                    // reads {i in T, j in A: s[i] == 1 and a[i,j] == 1 and parentId[i] > -1}:
                    // x[i,j] == x[parentId[i],j]; units with parentId -1 are left out.
                    sb.AppendLine("{" + tuIndex + " in " + tuSet.Name + ", " + altIndex + " in " + altSet.Name + 
                                  ": " + setAsideParam.Name + "[" + tuIndex + "] == 1 and " + 
                                  altIncludedParam.Name + "[" + tuIndex + "," + altIndex + "] == 1 and parentId[" + tuIndex + "] > -1}:");
                    sb.AppendLine("    x[" + tuIndex + "," + altIndex + "] == x[parentId[" + tuIndex + "]," + altIndex + "];");
                }
                else if (model.ModelingLanguage == ModelingLanguage.Zimpl)
                {
                    // The ZIMPL form nests two forall loops with the same filters, with \r\n line
                    // breaks inside the string.
                    sb.AppendLine($"forall <{tuIndex}> in {tuSet.Name} with {setAsideParam.Name}[{tuIndex}] == 1 do \r\n" +
                                  $" forall <{altIndex}> in {altSet.Name} with {altIncludedParam.Name}[{tuIndex},{altIndex}] == 1 and parentId[{tuIndex}] > -1 do \r\n" +
                                  $"  x[{tuIndex},{altIndex}] == x[parentId[{tuIndex}],{altIndex}];");
                }
                return sb.ToString();
            }

            constraint.Definition.Definition = GetRetentionLinkageDefinition();
            constraint.Include = true;
            constraint.Description =
                "Links retention part of a stand (_NC or retention patch defined in stand register) to the correct program alternative of the main stand";
            model.Constraints.Add(constraint);

            return true;
        }
    }
}
