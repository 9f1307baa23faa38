/*
 * Shows one tab per simulation, each holding a SimulationReportControl, and keeps the window's
 * position, size and state in the "ReportDialog" configuration store between openings. The
 * constructor restores that geometry, sorts the simulations by SimulationDate and adds their tabs.
 * AddSimulationTabs can also be called later to add more, skipping names already shown. The close
 * button saves the geometry, then removes and disposes every tab page before closing, and the
 * other button copies the selected tab's report to the clipboard.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer;
using Teldevex.Heureka.BaseLayer.RoboFormBaseClasses;
using System.Resources;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using System.Drawing;

namespace Teldevex.Heureka.DomainLayer.ResultHandling.UI {
    public partial class SimulationReportDialog : HeurekaForm{
        public SimulationReportDialog(IEnumerable<Simulation> simulations) {

            InitializeComponent();
            loadSizeAndPosition();
            var simArray = simulations.ToArray();
            // Sorting ascending by date puts the oldest simulation in the first tab.
            Array.Sort(simArray, Comparison);
            AddSimulationTabs(simArray);
            
        }

        public void AddSimulationTabs(IEnumerable<Simulation> simArray) {
            int added = 0;
            foreach (Simulation sim in simArray) {
                // A simulation whose DisplayName matches an existing tab's text is not added
                // again; the selection is set from that page's TabIndex instead.
                bool skipThis = false;
                //Check if a tab with the same simulation name is already present
                foreach (TabPage page in tabControl1.TabPages) {
                    if (page.Text == sim.DisplayName) {
                        skipThis = true;
                        tabControl1.SelectedIndex = page.TabIndex;
                        break;
                    }
                }
                if (!skipThis) {
                    var tabPage = new TabPage(sim.DisplayName);

                    tabPage.Controls.Add(new SimulationReportControl(sim) { Dock = DockStyle.Fill });

                    this.tabControl1.TabPages.Add(tabPage);
                    added++;
                }
            }
            //Select this new tab if we only added a new simulation tab. Otherwise, leave the first tab selected.
            if(added == 1) {
                tabControl1.SelectedIndex = tabControl1.TabCount - 1;
            }
            // Each page built above holds its report control as Controls[0]; the as-cast yields
            // null for any other control, and the null check then skips the call.
            SimulationReportControl control = tabControl1.TabPages[tabControl1.SelectedIndex].Controls[0] as SimulationReportControl;
            if(control != null) {
                control.DeselectAll();
            }
        }
        /// <summary>
        /// Returns -1, 0 or 1 by SimulationDate alone, so simulations with equal dates have no
        /// fixed relative order after Array.Sort.
        /// </summary>
        private int Comparison(Simulation simulation, Simulation simulation1) {
            if (simulation.SimulationDate == simulation1.SimulationDate) {
                return 0;
            }
            if (simulation.SimulationDate < simulation1.SimulationDate) {
                return -1;
            }
            return 1;
        }

        private void _closeButton_Click(object sender, EventArgs e) {
            saveSizeAndPosition();
            closeAllTabs();
            this.Close();
        }


        private void closeAllTabs() {
            // The pages are copied to an array first so they can still be disposed after Clear
            // removes them from the tab control.
            var pages = tabControl1.TabPages.Cast<TabPage>().ToArray();
            tabControl1.TabPages.Clear();
            foreach (TabPage page in pages) {
                page.Dispose();
            }
        }
        
        /// <summary>
        /// Load the size and position with which to begin.
        /// This preferably was saved between sessions.
        /// 
        /// If size or position is unsaved, values are -1 what mean:
        /// Position -1: Use windows default position
        /// Size -1: Use width and height from the form itself (currenlty set in form editor in VS)
        /// </summary>
        private void loadSizeAndPosition() {
            ConfigurationHandling.ConfigurationStore store = ConfigurationHandling.Configuration.Instance.GetStore("ReportDialog");
            int x = store.GetInt32("X", -1);
            int y = store.GetInt32("Y", -1);
            int width = store.GetInt32("Width", -1);
            int height = store.GetInt32("Height", -1);
            // The state is stored as an int and falls back to Normal when unsaved.
            FormWindowState state = (FormWindowState)store.GetInt32("WindowState", (int)FormWindowState.Normal);


            // A saved minimized state opens as Normal, so the dialog is not hidden when shown.
            if(state == FormWindowState.Minimized) {
                state = FormWindowState.Normal;
            }
            this.WindowState = state;

            // A maximized window ignores the saved location and size.
            if(this.WindowState == FormWindowState.Maximized) {
                return;
            }

            // Each pair applies only when both values were saved; for example, X = -1 with Y = 200
            // keeps the Windows default position.
            if (x > -1 && y > -1) {
                this.Location = new System.Drawing.Point(x, y);
                this.StartPosition = FormStartPosition.Manual;
            }
            if (width > -1 && height > -1) {
                this.Width = width;
                this.Height = height;
            }

        }

        private void saveSizeAndPosition() {
            ConfigurationHandling.ConfigurationStore store = ConfigurationHandling.Configuration.Instance.GetStore("ReportDialog");
            // Values are saved as they stand, so a maximized window stores its maximized bounds,
            // which loading skips anyway.
            store.SetInt32("X", this.Location.X);
            store.SetInt32("Y", this.Location.Y);
            store.SetInt32("Width", this.Size.Width);
            store.SetInt32("Height", this.Size.Height);
            store.SetInt32("WindowState", (int)this.WindowState);
            store.Save();
        }

        private void button1_Click(object sender, EventArgs e) {
            SimulationReportControl control = tabControl1.TabPages[tabControl1.SelectedIndex].Controls[0] as SimulationReportControl;
            if(control != null) {
                control.CopyContentsToClipboard();
            }
        }
    }
}
