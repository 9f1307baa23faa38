using Crownwood.DotNetMagic.Controls;
using Teldevex.Heureka.BaseLayer;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.BaseLayer.UICommands;
using System;
using System.Windows.Forms;

namespace Teldevex.Heureka.DomainLayer.ResultHandling.UI
{

    /// <summary>
    /// A kind of text version of forest viewer. A tab is opened with some data about the forest.
    /// </summary>
    public class ForestDataOverviewCommand : CommandBase
    {
        private TabbedGroups _tabbedGroups;
        private string _name;

        /// <summary>
        /// Constructs an instance of ForestDataOverviewCommand
        /// </summary>
        /// <param name="tabbedGroups">tablegroup control to insert control to</param>
        /// <param name="name">name of the tabpage</param>
        public ForestDataOverviewCommand(TabbedGroups tabbedGroups, string name)
        {
            // Both arguments are required because Do uses them without checking.
            if (tabbedGroups == null)
            {
                throw new ArgumentNullException("tabbedGroups");
            }
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }

            _tabbedGroups = tabbedGroups;
            _name = name;
        }

        /// <summary>
        /// Calculates data and opens the tab with data
        /// </summary>
        public override void Do()
        {
            ForestDataOverviewControl control = null;
            ISimulation sim = null;

            var dialog = new ForestDataOverviewDialog();
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                sim = dialog.SelectedSimulation;

                var simulation = (Simulation)sim;
                // The selected simulation's number and type are appended to a copy of the stored
                // name, so each call builds its title from the constructor's name. The cast
                // assumes the dialog returns a Simulation.
                string title = _name + simulation.SimulationNo.ToString() + " (" + simulation.SimulationType.ToString() + ")";

                //adding a control to the tab
                control = new ForestDataOverviewControl(sim);
                // The factory delegate returns the control created here.
                new OpenTabPageCommand(_tabbedGroups, title, delegate () { return control; }, false, true).Do();
            }
        }
    }
}
