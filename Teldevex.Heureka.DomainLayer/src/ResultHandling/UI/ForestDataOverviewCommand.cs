/*
 * Asks the user to pick a simulation in a dialog and, on OK, opens that simulation's forest data
 * overview in a new tab of the given tabbed groups. The tab title is the constructor's name
 * followed by the simulation number and, in parentheses, its type.
 */
using System;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.UICommands;
using Crownwood.DotNetMagic.Controls;
using Teldevex.Heureka.DomainLayer.ResultHandling.SimulationHandling;

namespace Teldevex.Heureka.DomainLayer.ResultHandling.UI
{
    public class ForestDataOverviewCommand : CommandBase
    {
        private TabbedGroups _tabbedGroups;
        private string _name;

        public ForestDataOverviewCommand(TabbedGroups tabbedGroups, string name)
        {
            // Both arguments are checked here, so Do can use them without further checks.
            if (tabbedGroups == null)
                throw new ArgumentNullException("tabbedGroups");
            if (name == null)
                throw new ArgumentNullException("name");

            _tabbedGroups = tabbedGroups;
            _name = name;
        }

        public override void Do()
        {
            ForestDataOverviewControl ctrl = null;
            ISimulation simulation = null;

            using (ForestDataOverviewDialog dlg = new ForestDataOverviewDialog())
            {
                // Cancelling ends the command with no tab opened and the stored name unchanged.
                if (dlg.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                    return;

                simulation = dlg.SelectedSimulation;
            }

            // The suffix is appended to a copy of the stored name, so each Do builds its title from
            // the constructor's name. Both casts require the selected simulation to be a
            // Simulation.
            string title = _name + ((Simulation)simulation).SimulationNo.ToString() + " (" + ((Simulation)simulation).SimulationType.ToString() + ")";

            ctrl = new ForestDataOverviewControl(simulation);
            // The factory lambda returns the control built just above, so the new tab shows that
            // exact instance.
            new OpenTabPageCommand(_tabbedGroups, title, () => ctrl, false, true).Do();
        }
    }
}
