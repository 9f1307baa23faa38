/*
 * Lets the user pick periods and a result variable for a map. Both public properties pass straight
 * through to the two child selector controls, and ValidateInput checks the pair before use.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Teldevex.Heureka.DomainLayer.Forest;
using static Teldevex.Heureka.DomainLayer.Forest.ResultCollection;
using Teldevex.Heureka.DomainLayer.ResultHandling.UI;

namespace Teldevex.Heureka.DomainLayer.Mcda.UI
{
	/// <summary>
	/// Description of ConfigureMapControl.
	/// </summary>
	public partial class ConfigureMapControl : UserControl
	{

		public ConfigureMapControl()
		{
			InitializeComponent();
			selectVariableControl.SelectionMode = AllowedProperties.Default;
		}


		public List<int> SelectedPeriods
		{
			get { return selectPeriodsControl.SelectedPeriods; }
			set { selectPeriodsControl.SelectedPeriods = value; }
		}

		public ResultProperty Variable
		{
			get { return selectVariableControl.Variable; }
			set { selectVariableControl.Variable = value; }
		}

		public bool ValidateInput(out string errorMessage)
		{
			bool ok = true;
			errorMessage = "";
			try
			{
				// The periods are read only to see whether the child control throws
				// FormatException on bad period text. The value itself is discarded.
				var _ = this.SelectedPeriods;
			}
			catch (FormatException)
			{
				errorMessage = "Period input is invalid.";
				ok = false;
			}

			// This check runs after the period check, so when both fail the message names the
			// missing variable, and ok stays false.
			if (this.Variable == null)
			{
				errorMessage = "No result variable selected.";
				ok = false;
			}
			return ok;
		}
	}

}
