using System;
using System.Collections.Generic;
using System.Text;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.DomainLayer.Mcda.Properties;

namespace Teldevex.Heureka.DomainLayer.Mcda.UI
{
    /// <summary>
    /// Command that selects or deselects a plan in the heureka model.
    /// </summary>
    public class SelectPlanCommand : ICommand
    {
        private int _simNo;
        private IPlan _plan;
        /// <summary>
        /// Holds only the plans this command actually changes; Undo reverses exactly these.
        /// </summary>
        private List<IPlan> _selectedPlans;
        private bool _select;

        /// <summary>
        /// Set only by the simulation-number constructor; in that case _plan stays null, which
        /// makes Do use every available plan.
        /// </summary>
        private McdaModel _mcdaModel;

        /// <summary>
        /// Constructor of this command.
        /// </summary>
        /// <param name="plan">Selected plan.</param>
        /// <param name="select">True if the plan should be selected, otherwise false.</param>
        public SelectPlanCommand(IPlan plan, bool select)
        {
            if (plan == null)
                throw new ArgumentNullException("plan");

            this._plan = plan;
            this._select = select;
        }

        /// <summary>
        /// Constructor of this command.
        /// </summary>
        /// <param name="mcdaModel">Current mcda model.</param>
        /// <param name="simNo">Selected simulation number.</param>
        /// <param name="select">True if the plan should be selected, otherwise false.</param>
        public SelectPlanCommand(McdaModel mcdaModel, int simNo, bool select)
        {
            if (mcdaModel == null)
                throw new ArgumentNullException("mcdaModel");

            this._mcdaModel = mcdaModel;
            this._simNo = simNo;
            this._select = select;
        }

        public void Do()
        {
            // get selected plans the first time
            if (this._selectedPlans == null)
            {
                this._selectedPlans = new List<IPlan>();

                if (_plan != null)
                {
                    _selectedPlans.Add(_plan);
                }
                else
                {
                    // select/deselct all plans
                    foreach (IPlan plan in _mcdaModel.GetAvailablePlans())
                    {
                        // Plans already in the target state are left out, so Undo does not flip
                        // them. For example, selecting all of three plans where one is already
                        // selected records two plans, and Undo deselects only those two.
                        if (plan.Selected != this._select)
                        {
                            this._selectedPlans.Add(plan);
                        }
                    }
                }
            }

            // do the selection
            foreach (IPlan plan in this._selectedPlans)
            {
                plan.SetSelected(this._select);
            }
        }

        public void Undo()
        {
            // If Undo runs before any Do, _selectedPlans is still null and the loop throws.
            foreach (IPlan plan in this._selectedPlans)
            {
                plan.SetSelected(!this._select);
            }
        }

        public string GetDescription()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append(Resources.SelectPlanCommand);

            // add the names of the plans to the command description
            if (this._selectedPlans != null)
            {
                bool first = true;
                foreach (IPlan plan in this._selectedPlans)
                {
                    // Plan descriptions are joined with ", " and no trailing separator, e.g. "A,
                    // B".
                    if (!first)
                    {
                        builder.Append(", ");
                    }
                    builder.Append(plan.Description);
                    first = false;
                }
            }

            return builder.ToString();
        }

        public bool SupportsUndo()
        {
            return true;
        }
    }
}
