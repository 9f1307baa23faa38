using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling;
using Teldevex.Heureka.BaseLayer.HeurekaForms;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.UI
{
    /// <summary>
    /// Summary description for DefinitinForm.
    /// </summary>
    public class DefinitionForm : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;
        private Button btnCancel;
        private Button btnOk;
        private Button btnHelp;
        private DefinitionControl definitionControl1;
        private Panel panel1;
        private Panel cancelPanel;
        private Panel okPanel;
        /// <summary>
        ///     Constructor for the designer; the program opens the form on a formula (below), without
        ///     which closing it has no model item to compare.
        /// </summary>
        private DefinitionForm()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

        /// <summary>
        ///     This one is probably the one that will be used mostly. 
        ///     Creates the definition form, sets the caption and 
        ///     loads data from the formula.
        /// </summary>
        /// <param name="m"></param>
        public DefinitionForm(IFormula m) : this()
        {
            if(m == null)
            {
                throw new System.ArgumentNullException("m");
            }

            _modelItem = m.ModelItem;
            // Give the user a short info we are editing, it sure can be long names
            this.Text = "Definition editor - " + _modelItem.Name;
            // This subscription is undone in Dispose.
            _modelItem.PropertyChanged += new PropertyChangedEventHandler(_modelItem_PropertyChanged);
            setDefinition();
        }

        private ModelItem _modelItem;
        private IFormula _formula;

        private void setDefinition()
        {
            // Edits go to a clone, so the model item keeps its definition until saveDefinition
            // copies the text back. The clone is given the same parent model as the original.
            ModelItem editmodelItem = _modelItem.Clone();
            editmodelItem.ParentModel = _modelItem.ParentModel;
            _formula = ((IFormulaItem)editmodelItem).Definition;
            definitionControl1.SetIFormula(_formula);
        }

        private void _modelItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any property change on the original rebuilds the clone and reloads the control,
            // replacing whatever was being edited.
            setDefinition();
            // The user may change the name of the object being edited, 
            // give him an update
            if(e.PropertyName == "Name")
            {
                this.Text = "Definition editor - " + _modelItem.Name;
            }
        }

        private void btnOk_Click(object sender, System.EventArgs e)
        {
            saveDefinition();
            // Inside a DotNetMagic TabControl the form is a tab page rather than a modal dialog,
            // so no DialogResult is set and the page stays open after Apply.
            if(!(Parent is Crownwood.DotNetMagic.Controls.TabControl))
            {
                DialogResult = DialogResult.OK;
            }
        }

        private void saveDefinition()
        {
            try
            {
                ((IFormulaItem)_modelItem).Definition.Definition = _formula.Definition;
            }
            catch(Exception err)
            {
                // Errors from assigning the definition are shown in an ErrorDialog instead of
                // reaching the caller.
                new ErrorDialog(err, true).ShowDialog();
            }
        }

        private void btnCancel_Click(object sender, System.EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        private void btnHelp_Click(object sender, EventArgs e)
        {
            HeurekaHelp.ShowHelp(this, Properties.Resources.DefinitionForm_btnHelpPage);
        }

        private void DefinitionForm_Load(object sender, EventArgs e)
        {
            // This uses the same tab check as btnOk_Click: in a tab, Cancel is hidden and OK acts
            // as Apply.
            if(Parent is Crownwood.DotNetMagic.Controls.TabControl)
            {
                cancelPanel.Visible = false;
                btnOk.Text = "Apply";
            }
        }

        /// <summary>
        /// Check if the definition has been changed.
        /// If so ask the user, (yes, no, cancel). Yes, the new definition will be keept.
        /// No, and the new definition will be lost. Cancel, the definition form will be kept open.
        /// </summary>
        /// <returns></returns>
        public bool CheckForUnsavedChanges()
        {
            // The result feeds FormClosing's Cancel. It is true when the user picks Cancel or the save fails.
            // Yes saves and returns false if the save took, and No returns false, leaving the model item untouched.
            // An unchanged definition never prompts.
            if(((IFormulaItem)_modelItem).Definition.Definition != _formula.Definition)
            {
                DialogResult res = MessageBox.Show(this, "The definition has been changed, do you want to keep the new definition?", System.Windows.Forms.Application.ProductName, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
                if(res == DialogResult.Yes)
                {
                    saveDefinition();
                    if(((IFormulaItem)_modelItem).Definition.Definition != _formula.Definition)
                    {
                        return true;
                    }
                }
                else if(res == DialogResult.Cancel)
                {
                    return true;
                }
            }
            return false;
        }

        private void DefinitionForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            e.Cancel = CheckForUnsavedChanges();
        }

        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            // This is unhooked outside the disposing check, so the model item's event no longer
            // refers to this form once it is disposed.
            if(_modelItem != null)
            {
                _modelItem.PropertyChanged -= new PropertyChangedEventHandler(_modelItem_PropertyChanged);
                _modelItem = null;
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DefinitionForm));
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnHelp = new System.Windows.Forms.Button();
            this.definitionControl1 = new Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.UI.DefinitionControl();
            this.panel1 = new System.Windows.Forms.Panel();
            this.okPanel = new System.Windows.Forms.Panel();
            this.cancelPanel = new System.Windows.Forms.Panel();
            this.panel1.SuspendLayout();
            this.okPanel.SuspendLayout();
            this.cancelPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnOk
            // 
            resources.ApplyResources(this.btnOk, "btnOk");
            this.btnOk.Name = "btnOk";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // btnHelp
            // 
            resources.ApplyResources(this.btnHelp, "btnHelp");
            this.btnHelp.Name = "btnHelp";
            this.btnHelp.UseVisualStyleBackColor = true;
            this.btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
            // 
            // definitionControl1
            // 
            this.definitionControl1.AllowDrop = true;
            resources.ApplyResources(this.definitionControl1, "definitionControl1");
            this.definitionControl1.Name = "definitionControl1";
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.okPanel);
            this.panel1.Controls.Add(this.cancelPanel);
            this.panel1.Controls.Add(this.btnHelp);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // okPanel
            // 
            this.okPanel.Controls.Add(this.btnOk);
            resources.ApplyResources(this.okPanel, "okPanel");
            this.okPanel.Name = "okPanel";
            // 
            // cancelPanel
            // 
            this.cancelPanel.Controls.Add(this.btnCancel);
            resources.ApplyResources(this.cancelPanel, "cancelPanel");
            this.cancelPanel.Name = "cancelPanel";
            // 
            // DefinitionForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.definitionControl1);
            this.Controls.Add(this.panel1);
            this.Name = "DefinitionForm";
            this.ShowInTaskbar = false;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.DefinitionForm_FormClosing);
            this.Load += new System.EventHandler(this.DefinitionForm_Load);
            this.panel1.ResumeLayout(false);
            this.okPanel.ResumeLayout(false);
            this.cancelPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
