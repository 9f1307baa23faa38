/*
 * Command that builds a circumference parameter with CircumferenceParameter.CreateParameter and
 * adds it to the model's Parameters; no existing parameter is checked for, so each Do call adds
 * another.
 */
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling;
using Teldevex.Heureka.BaseLayer.CommandHandling;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.UI
{
    public class AddTreatmentUnitCircumferenceCommand : CommandBase
    {

        Model _model;

        public AddTreatmentUnitCircumferenceCommand(Model model)
        {
            _model = model;
        }

        public override void Do()
        {
            CircumferenceParameter setParam = CircumferenceParameter.CreateParameter(_model);
            _model.Parameters.Add(setParam);
        }

    }
}
