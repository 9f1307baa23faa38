/*
 * Lets the user pick several deletable stand registers and removes them one after another. The
 * Delete handler reads the selected grid rows and resolves each row's id to an entity through the
 * active project's analysis area. It runs one RemoveStandRegisterCommand per entity through the
 * command manager, so each register gets its own confirmation and progress window. The list is
 * then reloaded and the dialog stays open.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.EnvironmentHandling;
using Teldevex.Heureka.BaseLayer;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.DomainLayer.Properties;

namespace Teldevex.Heureka.DomainLayer.Forest.UI
{
    public class RemoveStandRegisterDialog : HeurekaForm
    {
        
        /// <summary>
        /// Holds designer components and is disposed in Dispose when disposing is true.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private Button _closeButton;
        private Button _deleteButton;
        private SelectStandRegisterControl selectStandRegisterControl1;
        //---------Constructors------------------------------------------------------------------------------------------

        public RemoveStandRegisterDialog(string title=null)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            if (title != null)
            {
                this.Text = title;
            }
            // Set after InitializeComponent because the control only exists once that has run.
            selectStandRegisterControl1.SelectMultiple =true;
        }
        //---------Private-Methods-----------------------------------------------------------------------------------------
        /// <summary>
        /// Delete a StandRegister
        /// </summary>
        /// <remarks>
        /// The actual deletion is located in RemoveStandRegisterCommand
        /// </remarks>
        private void deleteStandRegister(DataGridViewRow dr)
        {
            // The first cell holds the register id; a null cell converts to 0, which then goes
            // through the same lookup.
            int idx = Convert.ToInt32(dr.Cells[0].Value);
            AnalysisArea ar = Service<IProjectService>.Get().ActiveProject.GetItem<AnalysisArea>();
            // If there is no analysis area, no forest manager or no matching register, the row is
            // skipped without a message.
            StandRegisterEntity standreg=ar?.GetForestManager()?.GetStandRegister(idx);
            if (standreg == null)
            {
                return;
            }           
            // Passing this dialog as parent ties the confirmation box and wait cursor of the
            // command to this window.
            Service<IEnvironmentService>.Get().CommandManager.ExecuteCommand(new RemoveStandRegisterCommand(standreg, ar.ForestDb, this));
        }

        private void deleteButtonClick( object sender, EventArgs e )
        {
            var selDG=selectStandRegisterControl1.GetSelectedStandRegisterRows();
            if (selDG.Any())
            {
                    foreach (var dr in selDG)
                    {
                        deleteStandRegister(dr);
                    }
                // Reloaded once after all rows are processed, so deleted registers drop out of the
                // list.
                selectStandRegisterControl1.ReloadStandRegisters();
                // The Delete button carries DialogResult Cancel, which WinForms applies before
                // Click runs; resetting it to None keeps the dialog open.
                this.DialogResult = DialogResult.None;
            }
            else
            {
                MessageBox.Show(Resources.RemoveStandRegisterDialog_msg_NoStandRegisterSelected, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }            
        }

        private void closeButtonClick( object sender, EventArgs e )
        {
            // Overrides the button's Cancel result, so closing through this button, or through
            // Escape as CancelButton, reports OK.
            this.DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if( components != null )
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// Mode AvailableForDeletion limits the list to registers the control offers for deletion;
        /// both buttons get Cancel here and their handlers adjust the result.
        /// </summary>
        private void InitializeComponent() {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(RemoveStandRegisterDialog));
            this._closeButton = new System.Windows.Forms.Button();
            this._deleteButton = new System.Windows.Forms.Button();
            this.selectStandRegisterControl1 = new Teldevex.Heureka.DomainLayer.Forest.UI.SelectStandRegisterControl();
            this.SuspendLayout();
            // 
            // _closeButton
            // 
            resources.ApplyResources(this._closeButton, "_closeButton");
            this._closeButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._closeButton.Name = "_closeButton";
            this._closeButton.UseVisualStyleBackColor = true;
            this._closeButton.Click += new System.EventHandler(this.closeButtonClick);
            // 
            // _deleteButton
            // 
            resources.ApplyResources(this._deleteButton, "_deleteButton");
            this._deleteButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._deleteButton.Name = "_deleteButton";
            this._deleteButton.UseVisualStyleBackColor = true;
            this._deleteButton.Click += new System.EventHandler(this.deleteButtonClick);
            // 
            // selectStandRegisterControl1
            // 
            resources.ApplyResources(this.selectStandRegisterControl1, "selectStandRegisterControl1");
            this.selectStandRegisterControl1.Mode=Teldevex.Heureka.DomainLayer.Forest.UI.SelectStandRegisterControl.ContentMode.AvailableForDeletion;
            this.selectStandRegisterControl1.Name = "selectStandRegisterControl1";
            // 
            // RemoveStandRegisterDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this._closeButton;
            this.Controls.Add(this.selectStandRegisterControl1);
            this.Controls.Add(this._deleteButton);
            this.Controls.Add(this._closeButton);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "RemoveStandRegisterDialog";
            this.Style = Crownwood.DotNetMagic.Common.VisualStyle.IDE2005;
            this.ResumeLayout(false);

        }

    }
}
