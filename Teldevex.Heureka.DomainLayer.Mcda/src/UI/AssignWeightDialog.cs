using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Teldevex.Heureka.DomainLayer.Mcda.Properties;

namespace Teldevex.Heureka.DomainLayer.Mcda.UI
{
	/// <summary>
	/// Pairwise AHP comparison of what is weighted below a node, for one stakeholder: the child
	/// nodes of a goal, or the selected plans of a criterion. Each pair has a slider from "the
	/// first is extremely more important" through equal to the opposite; on OK the comparisons and
	/// the priorities they give are stored in the node's weights.
	/// </summary>
	public class AssignWeightDialog : Form
	{
		public enum DialogType
		{
			GoalWeightAhp,
			PlanWeightAhp
		}

		private readonly GCNode _node;
		private readonly IStakeholder _stakeholder;
		private readonly List<AhpWeightControl> _pairControls = new List<AhpWeightControl>();

		public AssignWeightDialog(McdaModel model, GCNode node, IStakeholder stakeholder)
		{
			_node = node;
			_stakeholder = stakeholder;
			DialogType type = node.ChildNodes.Count > 0 ? DialogType.GoalWeightAhp : DialogType.PlanWeightAhp;
			Text = Resources.AssignWeightDialog_Title + " - " + node.Name;
			StartPosition = FormStartPosition.CenterParent;
			Width = 520;
			Height = 480;

			var names = node.ChildNodes.Count > 0
				? node.ChildNodes.ToDictionary(n => n.Guid, n => n.Name)
				: model.GetSelectedPlans().ToDictionary(p => p.Guid, p => p.Alias);
			WeightManager weightManager = node.GetWeightManager(stakeholder);
			var pairs = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, WrapContents = false, AutoScroll = true };
			Guid[] items = names.Keys.ToArray();
			for (int i = 0; i < items.Length; i++)
			{
				for (int j = i + 1; j < items.Length; j++)
				{
					var control = new AhpWeightControl { DialogType = type, ObjectX = names[items[i]], ObjectY = names[items[j]], GuidX = items[i], GuidY = items[j] };
					double? ratio = weightManager.GetAhpChildrenWeight(items[i], items[j]);
					if (ratio.HasValue)
						control.Weight = WeightFromRatio(ratio.Value);
					_pairControls.Add(control);
					pairs.Controls.Add(control);
				}
			}

			var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
			var cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
			var okButton = new Button { Text = "OK", DialogResult = DialogResult.OK };
			okButton.Click += okButton_Click;
			buttons.Controls.Add(cancelButton);
			buttons.Controls.Add(okButton);
			Controls.Add(pairs);
			Controls.Add(buttons);
			AcceptButton = okButton;
			CancelButton = cancelButton;
		}

		/// <summary>
		/// The slider runs 0 to 8 with 4 as equal; 5 to 8 favour the first item as moderately,
		/// strongly, very strongly and extremely more important, Saaty's 3, 5, 7 and 9, and 3 to 0
		/// favour the second the same way.
		/// </summary>
		public static double RatioFromWeight(int weight)
		{
			return weight >= 4 ? 2 * (weight - 4) + 1 : 1.0 / (2 * (4 - weight) + 1);
		}

		public static int WeightFromRatio(double ratio)
		{
			return ratio >= 1 ? 4 + (int)Math.Round((ratio - 1) / 2) : 4 - (int)Math.Round((1 / ratio - 1) / 2);
		}

		private void okButton_Click(object sender, EventArgs e)
		{
			WeightManager weightManager = _node.GetWeightManager(_stakeholder);
			weightManager.ClearAhpWeights();
			foreach (AhpWeightControl control in _pairControls)
				weightManager.SetAhpChildrenWeight(control.GuidX, control.GuidY, RatioFromWeight(control.Weight));
			_node.UpdateNormalizedAhpWeights(_stakeholder);
		}
	}
}
