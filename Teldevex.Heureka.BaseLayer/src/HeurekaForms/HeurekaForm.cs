/*
 * Base form that, on load, copies the visual style of another open DotNetMagic form and uses its
 * starting size as the minimum size. It can also refuse to close with OK through an overridable
 * check. Setting Style pushes the style down the whole control tree, so derived forms get matching
 * buttons, tabs and title bars without code of their own.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Layout;
using Crownwood.DotNetMagic.Controls;
using Crownwood.DotNetMagic.Forms;
using Crownwood.DotNetMagic.Common;
using System.ComponentModel.Design.Serialization;
using System.ComponentModel;

namespace Teldevex.Heureka.BaseLayer.HeurekaForms
{
    public class HeurekaForm : DotNetMagicForm
    {
        private System.ComponentModel.IContainer components;

        public HeurekaForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Hook for derived forms: returning false keeps the form open when it is closed with
        /// DialogResult.OK. The base accepts everything.
        /// </summary>
        protected virtual bool Validate()
        {
            return true;
        }

        private void HeurekaForm_Load(object sender, EventArgs e)
        {
            setMagicStyle();
            addMinimumSizeIfNoneSet();
        }

        private void setMagicStyle()
        {
            try
            {
                // The first other DotNetMagicForm found supplies the style; plain forms and this
                // form are skipped. If none is found, or the loop throws, IDE2005 is used.
                foreach (Form openForm in Application.OpenForms)
                {
                    DotNetMagicForm dotNetMagicForm = openForm as DotNetMagicForm;
                    if (dotNetMagicForm is null || openForm == this)
                        continue;
                    this.Style = dotNetMagicForm.Style;
                    return;
                }
                this.Style = VisualStyle.IDE2005;
            }
            catch
            {
                this.Style = VisualStyle.IDE2005;
            }
        }

        private void addMinimumSizeIfNoneSet()
        {
            if (this.DesignMode)
                return;
            // Forms whose caption contains one of these names, in any letter case, keep whatever
            // minimum size they already have.
            if (new string[7]
            {
                "planwise",
                "planvis",
                "regwise",
                "regvis",
                "standwise",
                "planeval",
                "planbeslut"
            }.Any(s => Text.ToLower().Contains(s)))
                return;
            // An empty MinimumSize means none was set. The size at load time then becomes the
            // floor, so a form opened at 600x400 can't be made smaller than that.
            if (this.MinimumSize == new System.Drawing.Size())
                this.MinimumSize = new System.Drawing.Size(Size.Width, Size.Height);
        }

        public override VisualStyle Style
        {
            get
            {
                return base.Style;
            }
            set
            {
                base.Style = value;
                // Every child control is re-styled each time the style changes, including the
                // change made on load.
                setVisualStyle(value, Controls);
            }
        }

        private static void setVisualStyle(VisualStyle style, Control.ControlCollection controls)
        {
            foreach (Control control in (ArrangedElementCollection)controls)
            {
                // Recognised DotNetMagic controls take the style, and their children are then
                // visited at the bottom of the loop. TreeControl gets no style, but its children
                // are still visited. Other controls only have their children visited, and continue
                // skips the second visit.
                switch (control)
                {
                    case ButtonWithStyle buttonWithStyle:
                        buttonWithStyle.Style = style;
                        break;
                    case StatusBarControl statusBarControl:
                        statusBarControl.Style = style;
                        break;
                    case TabbedGroups tabbedGroups:
                        tabbedGroups.Style = style;
                        break;
                    case Crownwood.DotNetMagic.Controls.TabControl tabControl:
                        tabControl.Style = style;
                        break;
                    case TitleBar titleBar:
                        titleBar.Style = style;
                        break;
                    case TreeControl treeControl:
                        break;
                    case WizardControl wizardControl:
                        wizardControl.Style = style;
                        break;
                    default:
                        setVisualStyle(style, control.Controls);
                        continue;
                }
                setVisualStyle(style, control.Controls);                
            }
        }

        private void HeurekaForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Only an OK close is checked; closing with Cancel or with no result goes through
            // without validation.
            if (DialogResult == DialogResult.OK && !Validate())
                e.Cancel = true;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HeurekaForm));
            this.SuspendLayout();
            // 
            // HeurekaForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "HeurekaForm";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.HeurekaForm_FormClosing);
            this.Load += new System.EventHandler(this.HeurekaForm_Load);
            this.ResumeLayout(false);

        }
    }
}
