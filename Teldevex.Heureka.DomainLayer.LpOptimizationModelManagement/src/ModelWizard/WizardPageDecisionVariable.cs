/*
 * A wizard page that asks whether the decision variable is binary or continuous, and on request
 * adds a matching variable "x", indexed over sets "i" and "j", to the model. The host calls
 * AddModelItems, which reads the radio buttons at that moment. Nothing is saved or reloaded
 * between visits. The page never finishes the wizard and always leads on to the target-variable
 * page.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelWizard
{
    public class WizardPageDecisionVariable : UserControl, IWizardPage
    {
        private IContainer components;
        private RadioButton _binaryRadioButton;
        private RadioButton _decimalRadioButton;
        private Panel panel1;
        private ToolTip _radioButtonToolTips;

        public WizardPageDecisionVariable()
        {
            InitializeComponent();
            Title = Properties.Resources.WizardPageDecisionVariable_Title;
        }

        /// <summary>
        /// Builds one variable from the radio-button state and hands it to the model, so the choice
        /// is read only when this runs.
        /// </summary>
        private void addModelItems(Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling.Model model)
        {
            var variable = new Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling.Variable();

            // The decimal button starts checked, so without user input the variable gets a custom
            // range from 0 to 1. If neither button is checked, the default-constructed variable
            // from above is used.
            if (_binaryRadioButton.Checked)
            {
                variable = new Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling.Variable()
                {
                    Name = @"x",
                    RangeType = Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling.Range.Binary
                };
            }
            else if (_decimalRadioButton.Checked)
            {
                variable = new Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling.Variable()
                {
                    Name = @"x",
                    RangeType = Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling.Range.Custom,
                    LowerBound = 0,
                    UpperBound = 1


                };
            }

            // Sets, description and special name are applied after the branch, so every case gets
            // them.
            variable.Sets.Add("i");
            variable.Sets.Add("j");
            variable.Description = @"Decision variable";
            variable.SpecialName = @"HeurekaDecisionVariable";

            model.AddOrReplaceItem(variable);
        }

        #region Implementation of IWizardPage

        public UserControl Content { get { return this; } }
        /// <summary>
        /// The language argument is ignored.
        /// </summary>
        public void AddModelItems(Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling.Model model, Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling.ModelingLanguage language)
        {
            addModelItems(model);
        }

        public event EventHandler UpdateHost;
        public bool CanFinish()
        {
            // Returning false keeps the wizard from finishing on this page.
            return false;
        }

        public void SaveSelection()
        {

        }

        public void LoadSelection()
        {

        }

        public Type NextPage()
        {
            return typeof(WizardPageTargetVariable);
        }

        public Type PreviousPage { get; set; }

        public string Title { get; set; }

        #endregion

        /// <summary>
        /// The components container owns the tooltip, so disposing it also releases the tooltip.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The tooltip delays are in milliseconds.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            var resources = new ComponentResourceManager(typeof(WizardPageDecisionVariable));
            _binaryRadioButton = new RadioButton();
            _decimalRadioButton = new RadioButton();
            panel1 = new Panel();
            _radioButtonToolTips = new ToolTip(components);
            panel1.SuspendLayout();
            SuspendLayout();
            // 
            // _binaryRadioButton
            // 
            resources.ApplyResources(_binaryRadioButton, "_binaryRadioButton");
            _binaryRadioButton.Name = "_binaryRadioButton";
            _radioButtonToolTips.SetToolTip(_binaryRadioButton, resources.GetString("_binaryRadioButton.ToolTip"));
            _binaryRadioButton.UseVisualStyleBackColor = true;
            // 
            // _decimalRadioButton
            // 
            resources.ApplyResources(_decimalRadioButton, "_decimalRadioButton");
            _decimalRadioButton.Checked = true;
            _decimalRadioButton.Name = "_decimalRadioButton";
            _decimalRadioButton.TabStop = true;
            _radioButtonToolTips.SetToolTip(_decimalRadioButton, resources.GetString("_decimalRadioButton.ToolTip"));
            _decimalRadioButton.UseVisualStyleBackColor = true;
            // 
            // panel1
            // 
            panel1.Controls.Add(_decimalRadioButton);
            panel1.Controls.Add(_binaryRadioButton);
            resources.ApplyResources(panel1, "panel1");
            panel1.Name = "panel1";
            // 
            // _radioButtonToolTips
            // 
            _radioButtonToolTips.AutoPopDelay = 20000;
            _radioButtonToolTips.InitialDelay = 100;
            _radioButtonToolTips.ReshowDelay = 100;
            _radioButtonToolTips.ShowAlways = true;
            // 
            // WizardPageDecisionVariable
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(panel1);
            Name = "WizardPageDecisionVariable";
            panel1.ResumeLayout(false);
            panel1.PerformLayout();
            ResumeLayout(false);
        }
    }

}
