/*
 * Defines PreviewDataCommand, a command for the base layer's command handling. It derives from
 * CommandBase and supplies its own override of the Do method.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Binarymission.GoldParser.Semantic;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.UI
{
    public class PreviewDataCommand : CommandBase
    {
        public override void Do()
        {
            throw new Exception("The method or operation is not implemented.");
        }
    }
}
