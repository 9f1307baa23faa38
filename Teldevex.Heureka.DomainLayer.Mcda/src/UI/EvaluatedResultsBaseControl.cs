using Teldevex.Heureka.BaseLayer;
using System.Linq;
using System.Windows.Forms;

namespace Teldevex.Heureka.DomainLayer.Mcda.UI
{
    /// <summary>
    /// Base class for the evaluation results panel.
    /// </summary>
    public class EvaluatedResultsBaseControl : UserControl
    {
        private System.ComponentModel.IContainer components;

        public EvaluatedResultsControl EvaluatedResultsControl
        {
            get;
            set;
        }

        /// <summary>
        /// The model that holds the criteria to master calculation.
        /// </summary>
        protected McdaModel McdaModel
        {
            get;
            set;
        }

        protected EvaluatedResultsBaseControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Evaluate the results of all nodes, given a stakeholder.
        /// </summary>
        /// <param name="selectedStakeholder">The stakeholder for which the nodes should be evaluated</param>
        protected void evaluateNodeResults(IStakeholder selectedStakeholder)
        {
            // Reads the current model on each call rather than the McdaModel property, so an
            // evaluation never runs against a stale model.
            McdaModel mcdaModel = McdaModel.GetCurrentMcdaModel();

            // With no model or no stakeholder chosen there is nothing to score, so the call does
            // nothing.
            if (mcdaModel == null || selectedStakeholder == null)
            {
                return;
            }

            // Setup the master Goal for the evaluation process
            if (mcdaModel.RootNode != null)
            {
                GCNodeEvaluatorBase nodeEvaluator;

                // Compared by reference, so only the shared AggregateStakeholder instance selects
                // the aggregate evaluator, which scores the plans across all stakeholders,
                // temporary ones included.
                if (selectedStakeholder == Stakeholder.AggregateStakeholder)
                {
                    nodeEvaluator = new GCNodeAggregateEvaluator(mcdaModel.RootNode, mcdaModel.GetSelectedPlans(), mcdaModel.StakeHoldersAndTemporaryStakeholders);
                }
                else
                {
                    nodeEvaluator = new GCNodeEvaluator(mcdaModel.RootNode, mcdaModel.GetSelectedPlans(), selectedStakeholder);
                }

                nodeEvaluator.Evaluate();
            }
        }

        /// <summary>
        /// Gets where the value of the node comes from for the given stakeholder:
        /// user input, evaluation or none.
        /// </summary>
        /// <param name="node"></param>
        /// <param name="stakeholder"></param>
        /// <param name="mcdaModel"></param>
        /// <returns></returns>
        static protected ValueDefinition getValueDefinition(GCNode node, IStakeholder stakeholder, McdaModel mcdaModel)
        {
            // The combined view always reports Evaluation, since its values are derived from all
            // stakeholders and no single user input applies.
            if (stakeholder.IsAggregateStakeholder())
            {
                return ValueDefinition.Evaluation;
            }

            // Criteria hold values entered by the user, even when not weighted; goals are computed
            // from their children; any other node type has no value.
            switch (node.GetNodeType(stakeholder))
            {
                case GCNode.NodeTypes.ValidCriteria:
                case GCNode.NodeTypes.NotWeightedCriteria:
                    return ValueDefinition.UserInput;
                case GCNode.NodeTypes.ValidGoal:
                    return ValueDefinition.Evaluation;
                default:
                    return ValueDefinition.None;
            }
        }

        /// <summary>
        /// This method could be overriden by the derived classes to parametrize the update process,
        /// with specific targeting to subcomponents.
        /// </summary>
        public virtual void UpdateResults()
        {
            this.McdaModel = McdaModel.GetCurrentMcdaModel();

            // Throws if EvaluatedResultsControl has not been assigned before the update.
            this.evaluateNodeResults(this.EvaluatedResultsControl.SelectedStakeholder);
        }

        protected override void Dispose(bool disposing)
        {
            // The container holds designer components; it is disposed only on an explicit dispose,
            // not from the finalizer.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        }
    }
}
