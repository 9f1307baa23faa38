/*
 * Command that adds the common-border-length parameter to the model, built by
 * CommonBorderLengthParameter.CreateParameter from the model itself.
 */
using System;
using System.Linq;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling;
using Teldevex.Heureka.BaseLayer.CommandHandling;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.UI
{
    public class AddCommonBorderLengthCommand : CommandBase
    {

        Model _model;

        public AddCommonBorderLengthCommand(Model model)
        {
            _model = model;
        }

        public override void Do()
        {
            // Matching is on the SpecialName property, so repeated Do calls leave a single
            // parameter with that special name.
            if (_model.Parameters.Contains("SpecialName", CommonBorderLengthParameter.SpecialName) == false)
            {
                CommonBorderLengthParameter setParam = CommonBorderLengthParameter.CreateParameter(_model);
                _model.Parameters.Add(setParam);
            }
        }

    }
}
