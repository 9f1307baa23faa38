/*
 * Shows one tab per simulation, each holding a SimulationReportControl, with tabs added in
 * ascending SimulationDate order. AddSimulationTabs is public, so more simulations can be added
 * later, and a simulation whose DisplayName already names a tab gets no second tab. The copy
 * button works on the selected tab's report. The close button writes the window's size, position
 * and state to the "ReportDialog" configuration store, and loadSizeAndPosition reads them back
 * under the same keys.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Teldevex.Heureka.DomainLayer.ResultHandling;
using Teldevex.Heureka.DomainLayer;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using Teldevex.Heureka.DomainLayer.ResultHandling.SimulationHandling;
using System.Linq;
using Crownwood.DotNetMagic.Common;
using Teldevex.Heureka.BaseLayer;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
namespace Teldevex.Heureka.DomainLayer.ResultHandling.UI
{
    public class SimulationReportDialog : HeurekaForm
    {
        Button _closeButton;

        private System.ComponentModel.IContainer components;

        TabControl tabControl1;
        private Button button1;
        private Panel panel1;

        public SimulationReportDialog(IEnumerable<Simulation> simulations)
        {
            InitializeComponent();
            loadSizeAndPosition();

            Simulation[] simulationsArray = simulations.ToArray();
            // Array.Sort with this comparison puts the earliest SimulationDate first; the sort is
            // not stable, so simulations with equal dates may come out in any order.
            Array.Sort(simulationsArray, Comparison);

            AddSimulationTabs(simulationsArray);
        }
        public void AddSimulationTabs(IEnumerable<Simulation> simArray)
        {
            int noOfIns = 0; 
            
            foreach (Simulation sim in simArray)
            {
                // Tabs are matched only by their text, so two simulations with the same
                // DisplayName share one tab and the later one is not shown.
                bool foundExisting = false;
                foreach (TabPage tp in tabControl1.TabPages)
                {
                    if (tp.Text == (sim.DisplayName))
                    {
                        foundExisting = true;
                        tabControl1.SelectedIndex = tp.TabIndex;
                        // Only the first matching tab is considered.
                        break;
                    }
                }

                if (!foundExisting)
                {
                    TabPage newTab = new TabPage(sim.DisplayName);
                    newTab.Controls.Add(new SimulationReportControl(sim) { Dock = DockStyle.Fill });
                    tabControl1.TabPages.Add(newTab);
                    noOfIns++;
                }
            }

            // The newest tab is selected only when exactly one new tab was added; adding none or
            // several leaves SelectedIndex as it was.
            if (noOfIns == 1)
                tabControl1.SelectedIndex = tabControl1.TabCount - 1;

            // An empty tab control has SelectedIndex -1, so there is no report to reset.
            if (tabControl1.SelectedIndex < 0)
                return;

            // Each tab built above holds its report control as its first control; the as-cast
            // yields null for any other content, which is then ignored.
            SimulationReportControl src = tabControl1.TabPages[tabControl1.SelectedIndex].Controls[0] as SimulationReportControl;

            if(src != null)
                src.DeselectAll();
           
        }
        /// <summary>
        /// Orders by SimulationDate ascending: -1 when the first is earlier, 1 when it is later, 0
        /// on equal dates.
        /// </summary>
        private int Comparison(Simulation simulation, Simulation simulation1)
        {
            if(simulation.SimulationDate == simulation1.SimulationDate)
                return 0;
            else if(simulation.SimulationDate < simulation1.SimulationDate)
                return -1;
            else
                return 1;
        }
        void _closeButton_Click(object sender, EventArgs e)
        {
            // Saving comes first, while the form still has its on-screen size and location; tabs
            // are cleared before Close.
            saveSizeAndPosition();
            closeAllTabs();
            Close();
        }

        void closeAllTabs()
        {
            TabPage[] pages = tabControl1.TabPages.Cast<TabPage>().ToArray();
            tabControl1.TabPages.Clear();
            foreach (TabPage tp in pages)
                tp.Dispose();
        }
        void loadSizeAndPosition()
        {
            ConfigurationStore cs = Configuration.Instance.GetStore("ReportDialog");
            // A value of -1 marks a missing entry; location is applied only when both coordinates
            // are non-negative, and size only when both dimensions are.
            int xPos = cs.GetInt32("X", -1);
            int yPos = cs.GetInt32("Y", -1);
            int width = cs.GetInt32("Width", -1);
            int height = cs.GetInt32("Height", -1);
            FormWindowState windowState = (FormWindowState)cs.GetInt32("WindowState", (int)FormWindowState.Normal);
            // A stored minimized state is reopened as normal, so the dialog does not open
            // minimized.
            if (windowState == System.Windows.Forms.FormWindowState.Minimized)
                windowState = FormWindowState.Normal;

            this.WindowState = windowState;

            // When maximized, the stored location and size are not applied.
            if (this.WindowState == System.Windows.Forms.FormWindowState.Maximized)
                return;

            if (xPos > -1 && yPos > -1)
            {
                Location = new System.Drawing.Point(xPos, yPos);
                // A manual start position keeps the assigned Location from being replaced when the
                // form is shown.
                this.StartPosition = FormStartPosition.Manual;
            }
            if (width > -1 && height > -1)
            {
                this.Width = width;
                this.Height = height;
            }
        }
        void saveSizeAndPosition()
        {
            ConfigurationStore cs = Configuration.Instance.GetStore("ReportDialog");
            // Location and Size are stored as they are in the current window state, including when
            // maximized, together with WindowState.
            cs.SetInt32("X", this.Location.X);
            cs.SetInt32("Y", this.Location.Y);
            cs.SetInt32("Width", this.Size.Width);
            cs.SetInt32("Height", this.Size.Height);
            cs.SetInt32("WindowState", (int)this.WindowState);
            cs.Save();
        }

        void button1_Click(object sender, EventArgs e)
        {
            // Same guard as when adding tabs: no tab means nothing to copy.
            if (tabControl1.SelectedIndex < 0)
                return;
            SimulationReportControl src = tabControl1.TabPages[tabControl1.SelectedIndex].Controls[0] as SimulationReportControl;
            if (src != null)
                src.CopyContentsToClipboard();
        }

        protected override void Dispose(bool disposing)
        {
            // The components container is released only when disposing is true, and base.Dispose
            // is always called.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SimulationReportDialog));
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this._closeButton = new System.Windows.Forms.Button();
            this.button1 = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl1
            // 
            resources.ApplyResources(this.tabControl1, "tabControl1");
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            // 
            // _closeButton
            // 
            resources.ApplyResources(this._closeButton, "_closeButton");
            this._closeButton.Name = "_closeButton";
            this._closeButton.UseVisualStyleBackColor = true;
            this._closeButton.Click += new System.EventHandler(this._closeButton_Click);
            // 
            // button1
            // 
            resources.ApplyResources(this.button1, "button1");
            this.button1.Name = "button1";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Controls.Add(this._closeButton);
            this.panel1.Controls.Add(this.button1);
            this.panel1.Name = "panel1";
            // 
            // SimulationReportDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.tabControl1);
            this.Name = "SimulationReportDialog";
            this.Style = Crownwood.DotNetMagic.Common.VisualStyle.IDE2005;
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
    }
}
