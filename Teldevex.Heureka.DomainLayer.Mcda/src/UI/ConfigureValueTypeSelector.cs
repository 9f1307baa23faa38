/*
 * Offers one radio button per value type and reports the chosen type, with each button carrying
 * its ValueType in Tag. The constructor hooks every radio button to one handler. That handler
 * raises OnSelectedValueChanged only for the button that became checked, so a switch between
 * buttons fires once.
 */
using System;
using System.Linq;
using System.Windows.Forms;

namespace Teldevex.Heureka.DomainLayer.Mcda.UI
{
	/// <summary>
	/// Summary description for ConfigureValueTypeSelector.
	/// </summary>
	public partial class ConfigureValueTypeSelector : UserControl
	{
		public EventHandler<ValueConfiguration.ValueType> OnSelectedValueChanged;

		public ConfigureValueTypeSelector()
		{
			InitializeComponent();
			foreach (var r in this.Controls.OfType<RadioButton>())
			{
				r.CheckedChanged += new EventHandler(this.radioButton_CheckedChanged);
			}

			// getButton and the getter cast each radio button's Tag to ValueType, so every radio
			// button in Controls needs one of these tags.
			radioButton_Aggreate.Tag = ValueConfiguration.ValueType.Aggregate;
			radioButton_Chart.Tag = ValueConfiguration.ValueType.Chart;
			radioButton_Images.Tag = ValueConfiguration.ValueType.Image;
			radioButton_Map.Tag = ValueConfiguration.ValueType.Map;
			radioButton_manualValues.Tag = ValueConfiguration.ValueType.ManualValue;
			radioButton_planwisereport.Tag = ValueConfiguration.ValueType.PlanWiseDiagram;

		}

		public ValueConfiguration.ValueType SelectedValueType
		{
			get
			{
				RadioButton btn = this.Controls.OfType<RadioButton>().FirstOrDefault(r => r.Checked);
				if (btn != null)
					return (ValueConfiguration.ValueType)btn.Tag;

				// When no button is checked, for example after the checked one was disabled,
				// Aggregate is reported.
				return ValueConfiguration.ValueType.Aggregate;
			}
			set
			{
				// Checking the matching button unchecks its siblings and raises
				// OnSelectedValueChanged through the handler. An unknown value changes nothing.
				var btn = getButton(value);
				if (btn != null)
					btn.Checked = true;
			}
		}


		public void DisableOption(ValueConfiguration.ValueType optionToDisable)
		{

			var btn = getButton(optionToDisable);
			// Unchecking as well as disabling stops SelectedValueType from returning this type.
			// The uncheck raises CheckedChanged, which the handler ignores.
			if (btn != null)
				btn.Checked = btn.Enabled = false;

		}

		public void DisableOptions(ValueConfiguration.ValueType[] optionsToDisable)
		{
			foreach (var o in optionsToDisable)
				DisableOption(o);
		}


		private RadioButton getButton(ValueConfiguration.ValueType enumValue)
		{
			return this.Controls.OfType<RadioButton>().FirstOrDefault(r => (ValueConfiguration.ValueType)r.Tag == enumValue);
		}

		private void radioButton_CheckedChanged(object sender, EventArgs e)
		{
			if (OnSelectedValueChanged != null && ((RadioButton)sender).Checked)
			{
				OnSelectedValueChanged.Invoke(this, this.SelectedValueType);
			}
		}
	}
}
