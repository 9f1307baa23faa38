/*
 * Collects a criterion name and a set of stakeholders. The caller reads CriteriaName and
 * SelectedStakeholders after ShowDialog returns OK, and OK can only be pressed once the name holds
 * a non-blank character.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Teldevex.Heureka.DomainLayer.Mcda.Properties;

namespace Teldevex.Heureka.DomainLayer.Mcda.UI
{
	/// <summary>
	/// Asks for a new criterion's name and the stakeholders who may weight it.
	/// </summary>
	public class CreateCriteriaDialog : Form
	{
		private readonly TextBox _nameTextBox = new TextBox { Dock = DockStyle.Top };
		private readonly CheckedListBox _stakeholderList = new CheckedListBox { Dock = DockStyle.Fill, CheckOnClick = true, DisplayMember = "Name" };
		/// <summary>
		/// OK starts disabled and only the TextChanged handler below turns it on, so a dialog whose
		/// name is never typed or set cannot be accepted.
		/// </summary>
		private readonly Button _okButton = new Button { Text = "OK", DialogResult = DialogResult.OK, Enabled = false };

		public CreateCriteriaDialog(McdaModel model)
		{
			Text = Resources.CriteriaAssignmentControl_Criteria;
			StartPosition = FormStartPosition.CenterParent;
			Width = 360;
			Height = 320;
			// Every stakeholder except the master one is listed, each checked to begin with.
			foreach (IStakeholder stakeholder in model.Stakeholders.Where(s => !s.IsMasterStakeholder()))
				_stakeholderList.Items.Add(stakeholder, true);
			_nameTextBox.TextChanged += (sender, e) => _okButton.Enabled = !string.IsNullOrWhiteSpace(_nameTextBox.Text);

			var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
			buttons.Controls.Add(new Button { Text = "Cancel", DialogResult = DialogResult.Cancel });
			buttons.Controls.Add(_okButton);
			// Controls added later are docked first, so the buttons take the bottom, the text box
			// the top, and the list fills what is left.
			Controls.Add(_stakeholderList);
			Controls.Add(_nameTextBox);
			Controls.Add(buttons);
			AcceptButton = _okButton;
		}

		public string CriteriaName
		{
			// Trimmed on read, while the OK check tests the raw text; whenever OK is enabled, the
			// trimmed name is non-empty.
			get { return _nameTextBox.Text.Trim(); }
			set { _nameTextBox.Text = value; }
		}

		public IEnumerable<IStakeholder> SelectedStakeholders
		{
			// Copied into a list, so the result does not follow check changes made after it is
			// read.
			get { return _stakeholderList.CheckedItems.Cast<IStakeholder>().ToList(); }
		}
	}
}
