/*
 * Creates one tab page per simulation that has treatment results and places the pages in the first
 * tab group leaf of the given docking layout. The constructor rejects null inputs and stores the
 * simulation list and the tabbed groups. Do walks the list in order, and each page holds a
 * TreatmentProgramsControl bound to its simulation. Exceptions during Do are shown in an error
 * dialog instead of being passed to the caller.
 */
using System;
using System.Collections.Generic;
using Crownwood.DotNetMagic.Controls;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.DomainLayer.TreatmentModel;

namespace Teldevex.Heureka.DomainLayer.ResultHandling.UI
{
    /// <summary>
    /// Adds new pages with the treatment programs of a simulation.
    /// </summary>
    public class AddTreatmentProgramPagesCommand : CommandBase
    {
        #region Fields

        private TabbedGroups _tabbedGroups;
        private List<Simulation> _simulations;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        public AddTreatmentProgramPagesCommand(List<Simulation> simulations, TabbedGroups tabbedGroups)
        {
            if (simulations == null)
            {
                throw new ArgumentNullException("simulations");
            }
            if (tabbedGroups == null)
            {
                throw new ArgumentNullException("tabbedGroups");
            }
            _simulations = simulations;
            _tabbedGroups = tabbedGroups;
        }

        #endregion

        #region Methods

        public override void Do()
        {
            try
            {
                // The leaf is looked up once, so every new page goes into the same group.
                TabGroupLeaf group = DockingHelper.FindFirstTabGroupLeaf(_tabbedGroups);
        
                foreach (Simulation simulation in _simulations)
                {
                    // Simulations without TreatmentData among their result types are skipped, and
                    // an empty list adds no pages.
                    if (simulation.ResultTypes.Contains(typeof(TreatmentModel.TreatmentData)))
                    {
                        // For example, simulation number 3 gets the caption "Treatment Programs
                        // 3".
                        string caption = "Treatment Programs " + simulation.SimulationNo;
                  
                        TreatmentProgramsControl control = new TreatmentProgramsControl();
                        control.Simulation = simulation;
                        control.TabbedGroups = _tabbedGroups;
        
                        TabPage tabPage = new TabPage(caption, control);
                        group.TabPages.Add(tabPage);
                        // Each page is selected in turn, so the last one added ends up active.
                        tabPage.Selected = true;
                    }
                }
            }
            catch (Exception e)
            {
                // A failure stops the loop, and pages added before it stay in the group.
                ErrorDialog eDialog = new ErrorDialog(e, true);
                eDialog.ShowDialog();
            }
        }

        #endregion
	}
}
