/*
 * A user control holding two date pickers side by side with a label between them, forming a date
 * range. The pickers are public fields, so other code, such as the grid editing control, sets
 * their format, colours and values directly. Layout and label text come from resources.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Teldevex.Heureka.BaseLayer.HeurekaForms
{
    public class DoubleCalendar : System.Windows.Forms.UserControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// The left picker holds the start date and the right picker the end date in
        /// DoubleCalendarEditingControl.
        /// </summary>
        public System.Windows.Forms.DateTimePicker dateTimePickerLeft;
        public System.Windows.Forms.DateTimePicker dateTimePickerRight;
        private System.Windows.Forms.Label label1;

        public DoubleCalendar()
        {
            // This call is required by the Windows Form Designer.
            InitializeComponent();
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DoubleCalendar));
            this.dateTimePickerLeft = new System.Windows.Forms.DateTimePicker();
            this.dateTimePickerRight = new System.Windows.Forms.DateTimePicker();
            this.label1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // dateTimePickerLeft
            // 
            resources.ApplyResources(this.dateTimePickerLeft, "dateTimePickerLeft");
            this.dateTimePickerLeft.Name = "dateTimePickerLeft";
            // 
            // dateTimePickerRight
            // 
            resources.ApplyResources(this.dateTimePickerRight, "dateTimePickerRight");
            this.dateTimePickerRight.Name = "dateTimePickerRight";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // DoubleCalendar
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label1);
            this.Controls.Add(this.dateTimePickerRight);
            this.Controls.Add(this.dateTimePickerLeft);
            this.Name = "DoubleCalendar";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
