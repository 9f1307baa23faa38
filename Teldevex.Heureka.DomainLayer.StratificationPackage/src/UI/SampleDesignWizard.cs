/*
 * Runs a five-page wizard over one Stratification that all page controls and page states share.
 * The constructor fills the general page from the design, hands the design to the domain, plot
 * distribution and plot size controls, and gives WizardHelper a chain of page states in page
 * order, each state building the next until the strata state. Edits on the general page go
 * straight into the design through general_Changed, which also asks the general state to recheck
 * Next. Entering the strata page copies the plant plot radius into the design and passes it to the
 * strata control, and the strata state's finish step saves the design. The helper's Finished event
 * and the wizard's Cancel button set the dialog result.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Crownwood.DotNetMagic.Controls;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.StratificationPackage.UI
{
	/// <summary>
	/// Makes a new sample design or edits a stored one, page by page: its name and the stand
	/// register it samples, the domains, the number of plots per stand, the plot sizes, and the
	/// strata with the stands sampled from them. Finish gives the sampled stands their sample tree
	/// parameters and saves the design in the forest database.
	/// </summary>
	public class SampleDesignWizard : HeurekaForm
	{
		/// <summary>
		/// The single design every page edits; page states reach it through
		/// SampleDesignPageStateBase.Stratification.
		/// </summary>
		private readonly Stratification _stratification;
		private readonly DBInfo _dbInfo;
		/// <summary>
		/// Null until the end of the constructor, which is why general_Changed reads it with ?.; a
		/// change event before then only updates the design.
		/// </summary>
		private WizardHelper _wizardHelper;

		private System.ComponentModel.IContainer components;
		private WizardControl _wizardControl1;
		private WizardPage _generalWizardPage;
		private WizardPage _domainsWizardPage;
		private WizardPage _plotDistributionWizardPage;
		private WizardPage _plotSizeWizardPage;
		private WizardPage _strataWizardPage;
		private Label _descriptionLabel;
		private TextBox _descriptionTextBox;
		private Label _standRegisterLabel;
		private ComboBox _standRegisterComboBox;
		private DomainBuilderControl domainBuilderControl1;
		private PlotDistributionControl plotDistributionControl1;
		private PlotSizeControl plotSizeControl1;
		private CreateStrataControl createStrataControl1;

		/// <summary>
		/// A new sample design in the forest database db.
		/// </summary>
		public SampleDesignWizard(DBInfo db)
			: this(Stratification.NewStratification(db, Environment.UserName), db)
		{
		}

		/// <summary>
		/// Edits stratification, stored in the forest database db.
		/// </summary>
		public SampleDesignWizard(Stratification stratification, DBInfo db)
		{
			// Must come first: it creates every control the lines below fill.
			InitializeComponent();
			_dbInfo = db;

			// The fields are filled before the design is kept, so filling them changes nothing in
			// it (general_Changed waits for _stratification).
			_standRegisterComboBox.DataSource = Service<IForestService>.Get().GetStandRegisters(db);
			_standRegisterComboBox.DisplayMember = "Description";
			_standRegisterComboBox.ValueMember = "StandRegisterId";
			_descriptionTextBox.Text = stratification.Description;
			if (stratification.StandRegisterId.HasValue)
			{
				_standRegisterComboBox.SelectedValue = stratification.StandRegisterId.Value;
			}
			else
			{
				// Clears whatever register binding the data source selected, so a design with no
				// register starts with none chosen and Next stays off.
				_standRegisterComboBox.SelectedIndex = -1;
			}
			_stratification = stratification;

			// The strata control is not given the design here; it gets it on every entry to its
			// page, after the earlier pages have changed it.
			domainBuilderControl1.SetStratification(_stratification);
			plotDistributionControl1.SetStratification(_stratification);
			plotSizeControl1.SetStratification(_stratification);

			_wizardHelper = new WizardHelper(_wizardControl1);
			// Must follow the helper's creation, because each state's base constructor reads
			// dialog._wizardHelper; building GeneralState builds the four later states with it.
			_wizardHelper.State = new GeneralState(this, null);
			_wizardHelper.Finished += _wizardHelper_Finished;
		}

		private void SampleDesignWizard_Load(object sender, EventArgs e)
		{
			_wizardHelper.Load();
		}

		private void _wizardHelper_Finished(object sender, EventArgs e)
		{
			// Setting DialogResult on a form shown with ShowDialog closes it with that result.
			DialogResult = DialogResult.OK;
		}

		private void _wizardControl1_CancelClick(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
		}

		/// <summary>
		/// The strata page shows the domains and tables as the earlier pages left them. The plant
		/// plot radius goes to the design before the stands are sampled there, since each sampled
		/// stand takes its radii when it is drawn.
		/// </summary>
		private void _wizardControl1_WizardPageEnter(WizardPage wp, WizardControl wc)
		{
			if (wp == _strataWizardPage)
			{
				_stratification.PlantPlotRadius = plotSizeControl1.PlantPlotRadius;
				// Runs on every entry, so going back and forward again reloads the strata page
				// from the current design.
				createStrataControl1.SetStratification(_stratification);
			}
		}

		/// <summary>
		/// The name and the stand register go to the design as they are chosen; a new register
		/// reads its stands into the design's domains.
		/// </summary>
		private void general_Changed(object sender, EventArgs e)
		{
			if (_stratification == null)
			{
				return;
			}
			// A blank or whitespace-only name is not written, so the design keeps its last
			// non-empty name while Next stays off.
			string description = _descriptionTextBox.Text.Trim();
			if (description.Length > 0)
			{
				_stratification.Description = description;
			}
			// SelectedValue is an int only while a register is selected, so clearing the selection
			// leaves the design's register unchanged.
			if (_standRegisterComboBox.SelectedValue is int)
			{
				_stratification.StandRegisterId = (int)_standRegisterComboBox.SelectedValue;
			}
			// The recheck runs only while the helper's state is the general one.
			GeneralState state = _wizardHelper?.State as GeneralState;
			if (state != null)
			{
				state.UpdateNextStatus();
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (_wizardHelper != null)
				{
					// The helper is disposed before the designer components.
					_wizardHelper.Dispose();
				}
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SampleDesignWizard));
			this._wizardControl1 = new Crownwood.DotNetMagic.Controls.WizardControl();
			this._generalWizardPage = new Crownwood.DotNetMagic.Controls.WizardPage();
			this._descriptionLabel = new System.Windows.Forms.Label();
			this._descriptionTextBox = new System.Windows.Forms.TextBox();
			this._standRegisterLabel = new System.Windows.Forms.Label();
			this._standRegisterComboBox = new System.Windows.Forms.ComboBox();
			this._domainsWizardPage = new Crownwood.DotNetMagic.Controls.WizardPage();
			this.domainBuilderControl1 = new Teldevex.Heureka.DomainLayer.StratificationPackage.UI.DomainBuilderControl();
			this._plotDistributionWizardPage = new Crownwood.DotNetMagic.Controls.WizardPage();
			this.plotDistributionControl1 = new Teldevex.Heureka.DomainLayer.StratificationPackage.UI.PlotDistributionControl();
			this._plotSizeWizardPage = new Crownwood.DotNetMagic.Controls.WizardPage();
			this.plotSizeControl1 = new Teldevex.Heureka.DomainLayer.StratificationPackage.UI.PlotSizeControl();
			this._strataWizardPage = new Crownwood.DotNetMagic.Controls.WizardPage();
			this.createStrataControl1 = new Teldevex.Heureka.DomainLayer.StratificationPackage.UI.CreateStrataControl();
			this._generalWizardPage.SuspendLayout();
			this._domainsWizardPage.SuspendLayout();
			this._plotDistributionWizardPage.SuspendLayout();
			this._plotSizeWizardPage.SuspendLayout();
			this._strataWizardPage.SuspendLayout();
			this.SuspendLayout();
			// 
			// _wizardControl1
			// 
			resources.ApplyResources(this._wizardControl1, "_wizardControl1");
			this._wizardControl1.Name = "_wizardControl1";
			this._wizardControl1.Style = Crownwood.DotNetMagic.Common.VisualStyle.Plain;
			this._wizardControl1.WizardPages.AddRange(new Crownwood.DotNetMagic.Controls.WizardPage[] {
			this._generalWizardPage,
			this._domainsWizardPage,
			this._plotDistributionWizardPage,
			this._plotSizeWizardPage,
			this._strataWizardPage});
			this._wizardControl1.CancelClick += new System.EventHandler(this._wizardControl1_CancelClick);
			this._wizardControl1.WizardPageEnter += new Crownwood.DotNetMagic.Controls.WizardControl.WizardPageHandler(this._wizardControl1_WizardPageEnter);
			// 
			// _generalWizardPage
			// 
			resources.ApplyResources(this._generalWizardPage, "_generalWizardPage");
			this._generalWizardPage.Controls.Add(this._descriptionLabel);
			this._generalWizardPage.Controls.Add(this._descriptionTextBox);
			this._generalWizardPage.Controls.Add(this._standRegisterLabel);
			this._generalWizardPage.Controls.Add(this._standRegisterComboBox);
			this._generalWizardPage.Name = "_generalWizardPage";
			// 
			// _descriptionLabel
			// 
			resources.ApplyResources(this._descriptionLabel, "_descriptionLabel");
			this._descriptionLabel.Name = "_descriptionLabel";
			// 
			// _descriptionTextBox
			// 
			resources.ApplyResources(this._descriptionTextBox, "_descriptionTextBox");
			this._descriptionTextBox.Name = "_descriptionTextBox";
			this._descriptionTextBox.TextChanged += new System.EventHandler(this.general_Changed);
			// 
			// _standRegisterLabel
			// 
			resources.ApplyResources(this._standRegisterLabel, "_standRegisterLabel");
			this._standRegisterLabel.Name = "_standRegisterLabel";
			// 
			// _standRegisterComboBox
			// 
			this._standRegisterComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this._standRegisterComboBox, "_standRegisterComboBox");
			this._standRegisterComboBox.Name = "_standRegisterComboBox";
			this._standRegisterComboBox.SelectedIndexChanged += new System.EventHandler(this.general_Changed);
			// 
			// _domainsWizardPage
			// 
			resources.ApplyResources(this._domainsWizardPage, "_domainsWizardPage");
			this._domainsWizardPage.Controls.Add(this.domainBuilderControl1);
			this._domainsWizardPage.Name = "_domainsWizardPage";
			// 
			// domainBuilderControl1
			// 
			resources.ApplyResources(this.domainBuilderControl1, "domainBuilderControl1");
			this.domainBuilderControl1.Name = "domainBuilderControl1";
			// 
			// _plotDistributionWizardPage
			// 
			resources.ApplyResources(this._plotDistributionWizardPage, "_plotDistributionWizardPage");
			this._plotDistributionWizardPage.Controls.Add(this.plotDistributionControl1);
			this._plotDistributionWizardPage.Name = "_plotDistributionWizardPage";
			// 
			// plotDistributionControl1
			// 
			resources.ApplyResources(this.plotDistributionControl1, "plotDistributionControl1");
			this.plotDistributionControl1.Name = "plotDistributionControl1";
			// 
			// _plotSizeWizardPage
			// 
			resources.ApplyResources(this._plotSizeWizardPage, "_plotSizeWizardPage");
			this._plotSizeWizardPage.Controls.Add(this.plotSizeControl1);
			this._plotSizeWizardPage.Name = "_plotSizeWizardPage";
			// 
			// plotSizeControl1
			// 
			resources.ApplyResources(this.plotSizeControl1, "plotSizeControl1");
			this.plotSizeControl1.Name = "plotSizeControl1";
			// 
			// _strataWizardPage
			// 
			resources.ApplyResources(this._strataWizardPage, "_strataWizardPage");
			this._strataWizardPage.Controls.Add(this.createStrataControl1);
			this._strataWizardPage.Name = "_strataWizardPage";
			// 
			// createStrataControl1
			// 
			resources.ApplyResources(this.createStrataControl1, "createStrataControl1");
			this.createStrataControl1.Name = "createStrataControl1";
			// 
			// SampleDesignWizard
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this._wizardControl1);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SampleDesignWizard";
			this.Style = Crownwood.DotNetMagic.Common.VisualStyle.Plain;
			this.Load += new System.EventHandler(this.SampleDesignWizard_Load);
			this._generalWizardPage.ResumeLayout(false);
			this._generalWizardPage.PerformLayout();
			this._domainsWizardPage.ResumeLayout(false);
			this._plotDistributionWizardPage.ResumeLayout(false);
			this._plotSizeWizardPage.ResumeLayout(false);
			this._strataWizardPage.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#endregion

		/// <summary>
		/// Gives each page state the dialog and its design; the base receives the dialog's helper,
		/// so no state may be built before the helper exists.
		/// </summary>
		abstract class SampleDesignPageStateBase : PageStateBase
		{
			protected SampleDesignWizard Dialog { get; }

			protected SampleDesignPageStateBase(SampleDesignWizard dialog, SampleDesignPageStateBase prevState)
				: base(dialog._wizardHelper, prevState)
			{
				Dialog = dialog;
			}

			protected Stratification Stratification
			{
				get { return Dialog._stratification; }
			}
		}

		/// <summary>
		/// Next needs a name and a stand register.
		/// </summary>
		class GeneralState : SampleDesignPageStateBase
		{
			public GeneralState(SampleDesignWizard dialog, SampleDesignPageStateBase prevState)
				: base(dialog, prevState)
			{
				NextState = new DomainsState(dialog, this);
			}

			/// <summary>
			/// Lets general_Changed reach the base class's protected updateNextStatus.
			/// </summary>
			internal void UpdateNextStatus()
			{
				updateNextStatus();
			}

			public override WizardPage Page
			{
				get { return Dialog._generalWizardPage; }
			}

			public override string HelpLink
			{
				get { return "Sample_Design_Wizard#General_Page"; }
			}

			protected override bool IsNextAllowed()
			{
				// The same test general_Changed applies before writing: a non-blank trimmed name
				// and a selected register.
				return Dialog._descriptionTextBox.Text.Trim().Length > 0 && Dialog._standRegisterComboBox.SelectedValue is int;
			}
		}

		class DomainsState : SampleDesignPageStateBase
		{
			public DomainsState(SampleDesignWizard dialog, SampleDesignPageStateBase prevState)
				: base(dialog, prevState)
			{
				NextState = new PlotDistributionState(dialog, this);
			}

			public override WizardPage Page
			{
				get { return Dialog._domainsWizardPage; }
			}

			public override string HelpLink
			{
				get { return "Sample_Design_Wizard#Domains_Page"; }
			}

			protected override bool IsNextAllowed()
			{
				// No check on this page: Next is always allowed.
				return true;
			}
		}

		class PlotDistributionState : SampleDesignPageStateBase
		{
			public PlotDistributionState(SampleDesignWizard dialog, SampleDesignPageStateBase prevState)
				: base(dialog, prevState)
			{
				NextState = new PlotSizeState(dialog, this);
			}

			public override WizardPage Page
			{
				get { return Dialog._plotDistributionWizardPage; }
			}

			public override string HelpLink
			{
				get { return "Sample_Design_Wizard#Plot_Distribution_Page"; }
			}

			protected override bool IsNextAllowed()
			{
				// Next follows the plot distribution control's own check of its values.
				return Dialog.plotDistributionControl1.IsValid();
			}
		}

		class PlotSizeState : SampleDesignPageStateBase
		{
			public PlotSizeState(SampleDesignWizard dialog, SampleDesignPageStateBase prevState)
				: base(dialog, prevState)
			{
				NextState = new StrataState(dialog, this);
			}

			public override WizardPage Page
			{
				get { return Dialog._plotSizeWizardPage; }
			}

			public override string HelpLink
			{
				get { return "Sample_Design_Wizard#Plot_Size_Page"; }
			}

			protected override bool IsNextAllowed()
			{
				// Next follows the plot size control's own check of its values.
				return Dialog.plotSizeControl1.IsValid();
			}
		}

		class StrataState : SampleDesignPageStateBase
		{
			/// <summary>
			/// No NextState is set, so the chain ends here and this state allows Finish instead.
			/// </summary>
			public StrataState(SampleDesignWizard dialog, SampleDesignPageStateBase prevState)
				: base(dialog, prevState)
			{
			}

			public override WizardPage Page
			{
				get { return Dialog._strataWizardPage; }
			}

			public override string HelpLink
			{
				get { return "Sample_Design_Wizard#Strata_Page"; }
			}

			protected override bool IsFinishAllowed()
			{
				return true;
			}

			/// <summary>
			/// The sampled stands get their sample tree parameter P2 from the plot radius and basal
			/// area; a design whose stands cannot have it (a plot radius of zero) is saved without.
			/// </summary>
			protected override bool DoFinish()
			{
				string message;
				// The message from the check is not used; only the yes or no decides whether
				// parameters are generated.
				if (Stratification.IsGenerateSampleTreeParametersPossible(out message))
				{
					Stratification.GenerateSampleTreeParameters();
				}
				// Runs whether or not parameters were generated; returning true lets the finish go
				// ahead.
				Stratification.Save();
				return true;
			}
		}
	}
}
