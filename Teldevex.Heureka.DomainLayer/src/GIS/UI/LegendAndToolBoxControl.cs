/*
 * A docked side panel whose tab control shows four pages in order: map variables, legend, map
 * tools and treatment unit properties. The constructor throws away the designer's pages and builds
 * every page again with localized titles. Each page holds one control docked to fill it: a
 * DotSpatial Legend, a ToolManager or one of the two Heureka controls. The host gets the Legend
 * and ToolManager through properties to connect them to a map. The two control setters only
 * replace fields and leave the pages already built unchanged.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Teldevex.Heureka.DomainLayer.GIS.UI
{
    public class LegendAndToolBoxControl : System.Windows.Forms.UserControl
    {
        private global::DotSpatial.Controls.Legend _legend;
        private global::DotSpatial.Controls.ToolManager _toolManager;
		private TreatmentUnitPropertyControl _tuInfoControl;
		private MapPropertyControlContainer _heurekaVariablesControl;
        private System.Windows.Forms.TabPage _tuInfoPage;
        private System.Windows.Forms.TabPage _heurekaVariablesTabPage;

        #region DesignerComponents
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage legendTabPage;
        private System.Windows.Forms.TabPage toolsTabPage;
        #endregion


        public LegendAndToolBoxControl()
        {
            InitializeComponent();
            // This removes the designer's legend and tools pages. The fields are then pointed at
            // new pages, and the order of the Add calls below sets the tab order.
            this.tabControl1.TabPages.Clear();
			
			// The control must exist before addHeurekaVariablesTabPage runs, because that method
			// adds the page to the tabs only when the control is not null.
			this._heurekaVariablesControl = new MapPropertyControlContainer(DomainLayer.Properties.Resources.MapControlBase_TabPageHeurekaVariables)
			{
				Dock = DockStyle.Fill
			};
			this.addHeurekaVariablesTabPage();
			
            this._legend = new global::DotSpatial.Controls.Legend() { Dock = DockStyle.Fill };
			
			this.legendTabPage = new System.Windows.Forms.TabPage(DomainLayer.Properties.Resources.MapControlBase_TabPageLegend);
			this.legendTabPage.Controls.Add(this._legend);
			this.tabControl1.TabPages.Add(this.legendTabPage);
			
			this._toolManager = new global::DotSpatial.Controls.ToolManager() { Dock = DockStyle.Fill };
			
			this.toolsTabPage = new System.Windows.Forms.TabPage(DomainLayer.Properties.Resources.MapControlBase_TabPageTools);
			this.toolsTabPage.Controls.Add(this._toolManager);
			this.tabControl1.TabPages.Add(this.toolsTabPage);
			
			// Created before addTuInfoTabPage for the same reason: with a null control the page
			// would be created but never shown.
			this._tuInfoControl = new TreatmentUnitPropertyControl (DomainLayer.Properties.Resources.MapControlBase_createControls_Treatment_Unit_Properties)
			{
				Dock = DockStyle.Fill
			};
            this.addTuInfoTabPage();
			
        }

        #region Methods
        /// <summary>
        /// Does its work only once per instance, because the page field stays set after the first
        /// call. The page is new, so it never already contains the control. When the control is
        /// null, the page is stored empty and not added to the tabs, and later calls do nothing.
        /// </summary>
        private void addHeurekaVariablesTabPage()
        {
            if (_heurekaVariablesTabPage == null)
            {
                _heurekaVariablesTabPage = new System.Windows.Forms.TabPage(DomainLayer.Properties.Resources.MapControlBase_TabPageHeurekaVariables)
                {
                    Dock = DockStyle.Fill
                };
                if (_heurekaVariablesControl != null && !_heurekaVariablesTabPage.Controls.Contains(_heurekaVariablesControl))
                {
                    _heurekaVariablesTabPage.Controls.Add(this._heurekaVariablesControl);
                    tabControl1.TabPages.Add(_heurekaVariablesTabPage);
                }
                else
                {
                    _heurekaVariablesTabPage.Controls.Clear();
                }
            }
        }

        /// <summary>
        /// Works like addHeurekaVariablesTabPage. The page is built once and added to the tabs only
        /// if a treatment unit control exists at that moment.
        /// </summary>
        private void addTuInfoTabPage()
        {
            if (_tuInfoPage == null)
            {
                _tuInfoPage = new System.Windows.Forms.TabPage(DomainLayer.Properties.Resources.MapControlBase_createControls_Treatment_Unit_Properties);
                if (_tuInfoControl != null && !_tuInfoPage.Controls.Contains(_tuInfoControl))
                {
                    _tuInfoPage.Controls.Add(this._tuInfoControl);
                    tabControl1.TabPages.Add(_tuInfoPage);
                }
                else
                {
                    _tuInfoPage.Controls.Clear();
                }
            }
        }
		#endregion

		# region Properties
		public string WindowTitle { get { return DomainLayer.Properties.Resources.MapControlBase_LayersAndTools; } }
        public global::DotSpatial.Controls.Legend Legend { get {  return this._legend; } }
        public global::DotSpatial.Controls.ToolManager ToolManager { get { return this._toolManager; } }
        /// <summary>
        /// Returns the page built in the constructor, not the one from the designer.
        /// </summary>
        public System.Windows.Forms.TabPage LegendTabPage { get { return this.legendTabPage; } }
        public System.Windows.Forms.TabPage ToolsTabPage { get { return this.toolsTabPage; } }
        /// <summary>
        /// The setter only replaces the field. The page built in the constructor still shows the
        /// control it was given then.
        /// </summary>
        public TreatmentUnitPropertyControl TuInfoControl
        {
            get { return this._tuInfoControl; }
            set { this._tuInfoControl = value; }
        }
        /// <summary>
        /// Like TuInfoControl, setting this does not rebuild or refill the variables page.
        /// </summary>
        public MapPropertyControlContainer HeurekaLayersControl
        {
            get { return _heurekaVariablesControl; }
            set { _heurekaVariablesControl = value; }
        }
        #endregion
        #region Dispose
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion
        #region Designer Code
        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.legendTabPage = new System.Windows.Forms.TabPage();
            this.toolsTabPage = new System.Windows.Forms.TabPage();
            this.tabControl1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.legendTabPage);
            this.tabControl1.Controls.Add(this.toolsTabPage);
            this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl1.Location = new System.Drawing.Point(0, 0);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(249, 234);
            this.tabControl1.TabIndex = 0;
            // 
            // legendTabPage
            // 
            this.legendTabPage.Location = new System.Drawing.Point(4, 22);
            this.legendTabPage.Name = "legendTabPage";
            this.legendTabPage.Padding = new System.Windows.Forms.Padding(3);
            this.legendTabPage.Size = new System.Drawing.Size(241, 208);
            this.legendTabPage.TabIndex = 0;
            this.legendTabPage.Text = "Legend";
            this.legendTabPage.UseVisualStyleBackColor = true;
            // 
            // toolsTabPage
            // 
            this.toolsTabPage.Location = new System.Drawing.Point(4, 22);
            this.toolsTabPage.Name = "toolsTabPage";
            this.toolsTabPage.Padding = new System.Windows.Forms.Padding(3);
            this.toolsTabPage.Size = new System.Drawing.Size(241, 208);
            this.toolsTabPage.TabIndex = 1;
            this.toolsTabPage.Text = "Tools";
            this.toolsTabPage.UseVisualStyleBackColor = true;
            // 
            // LegendAndToolBoxControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tabControl1);
            this.Name = "LegendAndToolBoxControl";
            this.Size = new System.Drawing.Size(249, 234);
            this.tabControl1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
