/*
 * Dialog in which the user builds an arithmetic expression by appending result variables picked
 * from a tree, and operator text, to a text box. The constructor registers the calling assembly's
 * results with the result control, builds its tree, and then seeds the text box with the given
 * expression. Buttons and double-clicks in the tree only ever append to the end of the text,
 * whatever the caret position. Nothing is parsed until Validate turns the whole text into a
 * ConditionLHSExpression, which Expression then returns.
 */
using System;
using System.Windows.Forms;

using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Script;
using Teldevex.Heureka.BaseLayer.Services;

namespace Teldevex.Heureka.DomainLayer.Forest.UI
{
    public class ComposeExpressionDialog : HeurekaForm
    {
        /// <summary>
        /// Stays null until Validate succeeds; a failed Validate leaves any previously parsed value
        /// in place.
        /// </summary>
        private ConditionLHSExpression _result;
        private System.ComponentModel.IContainer components;
        private ResultControl _resultControl;
        private Panel panel1;
        private Label label1;
        private TextBox _expressionTextBox;
        private Panel _okPanel;
        private Button okButton;
        private Button cancelButton;
        private Panel panel4;
        private Panel panel5;
        private Button _divisionButton;
        private Button _multiplicationButton;
        private Button _subtractionButton;
        private Button _additionButton;
        private Button _addVariableButton;
        private Panel mainPanel;
        private SplitContainer splitContainer1;

        public ResultControl ResultControl
        {
            get { return _resultControl;}
        }

        public ConditionLHSExpression Expression
        {
            get { return _result; }
        }

        public ComposeExpressionDialog(string expression=""):base()
        {
            InitializeComponent();
            // Checkboxes are turned off so the tree is used only to pick one variable, either by
            // selection plus the add button or by double-click.
            _resultControl.TreeControl.CheckStates = Crownwood.DotNetMagic.Controls.CheckStates.None;
            _resultControl.TreeControl.MouseDoubleClick += _resultControl_TreeControl_MouseDoubleClick;

            // The assembly that called this constructor; its results are what the tree will offer.
            System.Reflection.Assembly callingAssembly = System.Reflection.Assembly.GetCallingAssembly();
            // Add column generator to result control:
            _resultControl.ResultVariables.Add(callingAssembly);
            
            // Must follow the Add above so the tree includes that assembly's results.
            _resultControl.BuildTree(null, null, null);

            _expressionTextBox.Text = expression;
        }
        
        /// <summary>
        /// Parses the full text against the same ResultVariables the tree shows. On a
        /// ScriptException the error is shown and false is returned; otherwise true.
        /// </summary>
        protected override bool Validate()
        {
            try
            {
                _result = new ConditionLHSExpression(_expressionTextBox.Text, _resultControl.ResultVariables);
                return true;
            }
            catch (ScriptException e)
            {
                ErrorDialog dlg = new ErrorDialog(e, true);
                dlg.ShowDialog();
            }

            return false;
        }

        private void addSelectedVariable()
        {
            // Null when nothing usable is selected, in which case the text is left unchanged.
            ResultProperty property = _resultControl.GetSelectedResultProperty();
            if ( property != null )
            {
                _expressionTextBox.Text += property.ToVariableString();
            }
        }
        
        private void _addVariableButton_Click(object sender, EventArgs e)
        {
            addSelectedVariable();
        }

        private void _additionButton_Click(object sender, EventArgs e)
        {
            // Operators are padded with spaces, so the text 'a' becomes 'a + '.
            _expressionTextBox.Text += " + ";
        }

        private void _subtractionButton_Click(object sender, EventArgs e)
        {
            _expressionTextBox.Text += " - ";
        }

        private void _multiplicationButton_Click(object sender, EventArgs e)
        {
            _expressionTextBox.Text += " * ";
        }

        private void _divisionButton_Click(object sender, EventArgs e)
        {
            _expressionTextBox.Text += " / ";
        }

        private void _resultControl_TreeControl_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            addSelectedVariable();
        }

        #region Windows Form Designer generated code

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// OK and Cancel close the dialog through their DialogResult values. The result tree shows
        /// only generated results and selects by type.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ComposeExpressionDialog));
            ResultCollection resultCollection1 = new ResultCollection();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.panel4 = new System.Windows.Forms.Panel();
            this._resultControl = new Teldevex.Heureka.DomainLayer.Forest.UI.ResultControl();
            this.panel5 = new System.Windows.Forms.Panel();
            this._divisionButton = new System.Windows.Forms.Button();
            this._multiplicationButton = new System.Windows.Forms.Button();
            this._subtractionButton = new System.Windows.Forms.Button();
            this._additionButton = new System.Windows.Forms.Button();
            this._addVariableButton = new System.Windows.Forms.Button();
            this._expressionTextBox = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this._okPanel = new System.Windows.Forms.Panel();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.mainPanel = new System.Windows.Forms.Panel();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.panel4.SuspendLayout();
            this.panel5.SuspendLayout();
            this.panel1.SuspendLayout();
            this._okPanel.SuspendLayout();
            this.mainPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            resources.ApplyResources(this.splitContainer1, "splitContainer1");
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.panel4);
            this.splitContainer1.Panel1.Controls.Add(this.panel5);
            resources.ApplyResources(this.splitContainer1.Panel1, "splitContainer1.Panel1");
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this._expressionTextBox);
            this.splitContainer1.Panel2.Controls.Add(this.label1);
            resources.ApplyResources(this.splitContainer1.Panel2, "splitContainer1.Panel2");
            // 
            // panel4
            // 
            this.panel4.Controls.Add(this._resultControl);
            resources.ApplyResources(this.panel4, "panel4");
            this.panel4.Name = "panel4";
            // 
            // _resultControl
            // 
            this._resultControl.AbideMandatoryProperty = false;
            this._resultControl.AlwaysShowUserResults = false;
            resources.ApplyResources(this._resultControl, "_resultControl");
            this._resultControl.Mode = Teldevex.Heureka.DomainLayer.Forest.UI.ResultControl.SelectionMode.Types;
            this._resultControl.MultipleSimulations = false;
            this._resultControl.Name = "_resultControl";
            resultCollection1.ShowOnlyGeneratedResults = true;
            this._resultControl.ResultVariables = resultCollection1;
            this._resultControl.SelectedOptimization = null;
            this._resultControl.SelectedSimulation = null;
            this._resultControl.ShowOnlyGeneratedResults = true;
            this._resultControl.UserDefinedColumnAlias = null;
            // 
            // panel5
            // 
            this.panel5.Controls.Add(this._divisionButton);
            this.panel5.Controls.Add(this._multiplicationButton);
            this.panel5.Controls.Add(this._subtractionButton);
            this.panel5.Controls.Add(this._additionButton);
            this.panel5.Controls.Add(this._addVariableButton);
            resources.ApplyResources(this.panel5, "panel5");
            this.panel5.Name = "panel5";
            // 
            // _divisionButton
            // 
            resources.ApplyResources(this._divisionButton, "_divisionButton");
            this._divisionButton.Name = "_divisionButton";
            this._divisionButton.UseVisualStyleBackColor = true;
            this._divisionButton.Click += new System.EventHandler(this._divisionButton_Click);
            // 
            // _multiplicationButton
            // 
            resources.ApplyResources(this._multiplicationButton, "_multiplicationButton");
            this._multiplicationButton.Name = "_multiplicationButton";
            this._multiplicationButton.UseVisualStyleBackColor = true;
            this._multiplicationButton.Click += new System.EventHandler(this._multiplicationButton_Click);
            // 
            // _subtractionButton
            // 
            resources.ApplyResources(this._subtractionButton, "_subtractionButton");
            this._subtractionButton.Name = "_subtractionButton";
            this._subtractionButton.UseVisualStyleBackColor = true;
            this._subtractionButton.Click += new System.EventHandler(this._subtractionButton_Click);
            // 
            // _additionButton
            // 
            resources.ApplyResources(this._additionButton, "_additionButton");
            this._additionButton.Name = "_additionButton";
            this._additionButton.UseVisualStyleBackColor = true;
            this._additionButton.Click += new System.EventHandler(this._additionButton_Click);
            // 
            // _addVariableButton
            // 
            resources.ApplyResources(this._addVariableButton, "_addVariableButton");
            this._addVariableButton.Name = "_addVariableButton";
            this._addVariableButton.UseVisualStyleBackColor = true;
            this._addVariableButton.Click += new System.EventHandler(this._addVariableButton_Click);
            // 
            // _expressionTextBox
            // 
            resources.ApplyResources(this._expressionTextBox, "_expressionTextBox");
            this._expressionTextBox.Name = "_expressionTextBox";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.splitContainer1);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // _okPanel
            // 
            this._okPanel.Controls.Add(this.okButton);
            this._okPanel.Controls.Add(this.cancelButton);
            resources.ApplyResources(this._okPanel, "_okPanel");
            this._okPanel.Name = "_okPanel";
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // mainPanel
            // 
            this.mainPanel.Controls.Add(this.panel1);
            resources.ApplyResources(this.mainPanel, "mainPanel");
            this.mainPanel.Name = "mainPanel";
            // 
            // ComposeExpressionDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.mainPanel);
            this.Controls.Add(this._okPanel);
            this.HelpButton = true;
            this.Name = "ComposeExpressionDialog";
            this.Style = Crownwood.DotNetMagic.Common.VisualStyle.IDE;
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.panel4.ResumeLayout(false);
            this.panel5.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this._okPanel.ResumeLayout(false);
            this.mainPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion

    }
}
