using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Teldevex.Heureka.DomainLayer.Mcda.Properties;
using ZedGraph;

namespace Teldevex.Heureka.DomainLayer.Mcda.UI
{
	/// <summary>
	/// The evaluated scores of the selected plans as a bar chart: for the selected stakeholder,
	/// one bar a plan, or, with stakeholders on the x axis, one group of bars a stakeholder.
	/// </summary>
	public class EvaluatedResultsChartControl : EvaluatedResultsBaseControl
	{
		public enum XAxisContents
		{
			Plans,
			Stakeholders
		}

		private readonly ZedGraphControl _chart = new ZedGraphControl { Dock = DockStyle.Fill };
		private readonly ComboBox _xAxisComboBox = new ComboBox { Dock = DockStyle.Top, DropDownStyle = ComboBoxStyle.DropDownList };

		/// <summary>
		/// Raised when the user puts other contents on the x axis.
		/// </summary>
		public event Action<XAxisContents> XAxisContentsChanged;

		public EvaluatedResultsChartControl()
		{
			_xAxisComboBox.Items.AddRange(new object[] { XAxisContents.Plans, XAxisContents.Stakeholders });
			_xAxisComboBox.SelectedIndex = 0;
			_xAxisComboBox.SelectedIndexChanged += xAxisComboBox_SelectedIndexChanged;
			Controls.Add(_chart);
			Controls.Add(_xAxisComboBox);
		}

		public XAxisContents SelectedXAxisContents
		{
			get { return (XAxisContents)_xAxisComboBox.SelectedItem; }
		}

		private void xAxisComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			XAxisContentsChanged?.Invoke(SelectedXAxisContents);
			if (EvaluatedResultsControl != null)
				UpdateResults();
		}

		public override void UpdateResults()
		{
			base.UpdateResults();
			McdaModel model = McdaModel;
			GraphPane pane = _chart.GraphPane;
			pane.CurveList.Clear();
			pane.Title.Text = model == null ? string.Empty : model.RootNode.Name;
			pane.YAxis.Title.Text = Resources.EvalResultsRankingValueText;
			if (model == null)
				return;

			IList<IPlan> plans = model.GetSelectedPlans();
			if (SelectedXAxisContents == XAxisContents.Plans)
			{
				IStakeholder stakeholder = EvaluatedResultsControl.SelectedStakeholder;
				pane.XAxis.Scale.TextLabels = plans.Select(p => p.Alias).ToArray();
				pane.AddBar(stakeholder.Name, null, plans.Select(p => rootValue(model, p, stakeholder)).ToArray(), Color.Firebrick);
			}
			else
			{
				IList<IStakeholder> stakeholders = model.StakeHoldersAndTemporaryStakeholders;
				pane.XAxis.Scale.TextLabels = stakeholders.Select(s => s.Name).ToArray();
				var values = plans.ToDictionary(p => p, p => new double[stakeholders.Count]);
				for (int i = 0; i < stakeholders.Count; i++)
				{
					evaluateNodeResults(stakeholders[i]);
					foreach (IPlan plan in plans)
						values[plan][i] = rootValue(model, plan, stakeholders[i]);
				}
				foreach (IPlan plan in plans)
					pane.AddBar(plan.Alias, null, values[plan], ColorSymbolRotator.StaticInstance.NextColor);
			}
			pane.XAxis.Type = AxisType.Text;
			_chart.AxisChange();
			_chart.Invalidate();
		}

		/// <summary>
		/// The plan's score at the root for the stakeholder; missing values count as 0.
		/// </summary>
		private static double rootValue(McdaModel model, IPlan plan, IStakeholder stakeholder)
		{
			try
			{
				return model.RootNode.GetEvaluatedValue(plan.Guid, stakeholder, Stakeholder.MasterStakeholder) ?? 0;
			}
			catch (KeyNotFoundException)
			{
				return 0;
			}
		}
	}
}
