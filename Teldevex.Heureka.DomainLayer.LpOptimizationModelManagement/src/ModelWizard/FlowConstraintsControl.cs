using System.Drawing;
using System.Windows.Forms;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelWizard
{
    /// <summary>
    /// The settings of one even-flow constraint of the wizard: how much the flowing quantity may
    /// increase and decrease from one period to the next, in percent. The even-flow page shows its
    /// group box below the constraint's check box.
    /// </summary>
    public class FlowConstraintsControl : UserControl
    {
        private GroupBox _evenFlowGroupBox;
        private Label _increaseLabel;
        private Label _decreaseLabel;
        private PercentUpDown _increaseUpDown;
        private PercentUpDown _decreaseUpDown;

        public FlowConstraintsControl()
        {
            InitializeComponent();
        }

        /// <summary>The group box that holds the two limits.</summary>
        public GroupBox EvenFlowGroupBox
        {
            get { return _evenFlowGroupBox; }
        }

        /// <summary>Largest increase between two periods, in percent.</summary>
        public decimal MaximumIncrease
        {
            get { return _increaseUpDown.Value; }
            set { _increaseUpDown.Value = value; }
        }

        /// <summary>Largest decrease between two periods, in percent.</summary>
        public decimal MaximumDecrease
        {
            get { return _decreaseUpDown.Value; }
            set { _decreaseUpDown.Value = value; }
        }

        private void InitializeComponent()
        {
            _evenFlowGroupBox = new GroupBox();
            _increaseLabel = new Label();
            _decreaseLabel = new Label();
            _increaseUpDown = new PercentUpDown();
            _decreaseUpDown = new PercentUpDown();
            _evenFlowGroupBox.SuspendLayout();
            SuspendLayout();

            _increaseLabel.Text = "Maximum increase:";
            _increaseLabel.Location = new Point(8, 24);
            _increaseLabel.Size = new Size(110, 20);
            _increaseUpDown.Location = new Point(120, 22);
            _increaseUpDown.Size = new Size(70, 20);
            _increaseUpDown.Value = 10;

            _decreaseLabel.Text = "Maximum decrease:";
            _decreaseLabel.Location = new Point(200, 24);
            _decreaseLabel.Size = new Size(110, 20);
            _decreaseUpDown.Location = new Point(312, 22);
            _decreaseUpDown.Size = new Size(70, 20);
            _decreaseUpDown.Value = 10;

            _evenFlowGroupBox.Text = "Allowed change between periods";
            _evenFlowGroupBox.Size = new Size(400, 56);
            _evenFlowGroupBox.Controls.Add(_increaseLabel);
            _evenFlowGroupBox.Controls.Add(_increaseUpDown);
            _evenFlowGroupBox.Controls.Add(_decreaseLabel);
            _evenFlowGroupBox.Controls.Add(_decreaseUpDown);

            Controls.Add(_evenFlowGroupBox);
            Size = new Size(400, 56);
            _evenFlowGroupBox.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
