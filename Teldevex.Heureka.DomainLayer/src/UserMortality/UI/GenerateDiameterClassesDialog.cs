/*
 * Asks for a class width and a maximum diameter and turns them into consecutive diameter classes.
 * Both text boxes are read through ClassWidth and MaxDiameter, which return -1 for blank or
 * unparsable text. validateInput marks bad fields with the error provider and gates both closing
 * with OK and GenerateDiameterClasses. The caller shows the dialog and, after OK, calls
 * GenerateDiameterClasses on it to read the result.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.DomainLayer.Properties;
using Crownwood.DotNetMagic.Common;
using Crownwood.DotNetMagic.Forms;

namespace Teldevex.Heureka.DomainLayer.UserMortality.UI
{
	public class GenerateDiameterClassesDialog : HeurekaForm
	{
		private IContainer components;
		private TextBox _widthTextBox;
		private TextBox _maxDiameterTextBox;
		private Button _cancelButton;
		private Button _generateButton;
		private Label label1;
		private Label label2;
		private Label label3;
		private Label label4;
		private ErrorProvider errorProvider1;

		public GenerateDiameterClassesDialog()
		{
			InitializeComponent();
		}

		public int ClassWidth
		{
			get
			{
				int temp;
				return !string.IsNullOrWhiteSpace(_widthTextBox.Text)
				       && int.TryParse(_widthTextBox.Text, out temp)
					? temp
					: -1;
			}
		}

		public int MaxDiameter
		{
			get
			{
				int temp;
				return !string.IsNullOrWhiteSpace(_maxDiameterTextBox.Text)
				       && int.TryParse(_maxDiameterTextBox.Text, out temp)
					? temp
					: -1;
			}
		}

		/// <summary>
		/// Classes start at 0 and step by the width, and the class reaching maxDiameter gets max 0
		/// to mark it open-ended. E.g. width 10 and max 35 give (0,10), (10,20), (20,30), (30,0);
		/// width 10 and max 30 give (0,10), (10,20), (20,0); max 0 gives no classes.
		/// </summary>
		public IEnumerable<MinMaxInt32> GenerateDiameterClasses()
		{
			// Invalid input yields an empty sequence and also refreshes the error marks.
			if (!validateInput())
			{
				yield break;
			}

			var width = ClassWidth;
			var maxDiameter = MaxDiameter;
			for (int i = 0; i < maxDiameter; i += width)
			{
				var max = Math.Min(i + width, maxDiameter);
				if (max == maxDiameter)
				{
					max = 0;
				}
				yield return new MinMaxInt32(i, max);
			}
		}

		private void widthTextBox_KeyPress(object sender, KeyPressEventArgs e)
		{
			// Uses the same integer key filter as the edit dialog's grid cells.
			InputHelper.KeyPress_ensureInteger(sender, e);
		}

		private void maxDiameterTextBox_KeyPress(object sender, KeyPressEventArgs e)
		{
			InputHelper.KeyPress_ensureInteger(sender, e);
		}

		private void _generateButton_Click(object sender, EventArgs e)
		{
			if (validateInput())
			{
				DialogResult = DialogResult.OK;
				Close();
			}
		}

		private bool validateInput()
		{
			var ok = true;
			// The width must be positive, otherwise the generation loop would never advance.
			if (ClassWidth > 0)
			{
				errorProvider1.SetError(_widthTextBox, null);
			}
			else
			{
				errorProvider1.SetError(_widthTextBox, Resources.GenerateDiameterClassesDialog_Invalid_width);
				ok = false;
			}

			// Unlike the width, zero is accepted here, and it then produces no classes.
			if (MaxDiameter > -1)
			{
				errorProvider1.SetError(_maxDiameterTextBox, null);
			}
			else
			{
				errorProvider1.SetError(_maxDiameterTextBox,
					Resources.GenerateDiameterClassesDialog_Invalid_max_diameter);
				ok = false;
			}

			return ok;
		}

		private void _cancelButton_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
			Close();
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			var resources = new System.ComponentModel.ComponentResourceManager(typeof(GenerateDiameterClassesDialog));
			_widthTextBox = new TextBox();
			_maxDiameterTextBox = new TextBox();
			_cancelButton = new Button();
			_generateButton = new Button();
			label1 = new Label();
			label2 = new Label();
			label3 = new Label();
			label4 = new Label();
			errorProvider1 = new ErrorProvider(components);
			((System.ComponentModel.ISupportInitialize)errorProvider1).BeginInit();
			SuspendLayout();
			// 
			// _widthTextBox
			// 
			resources.ApplyResources(_widthTextBox, "_widthTextBox");
			errorProvider1.SetError(_widthTextBox, resources.GetString("_widthTextBox.Error"));
			errorProvider1.SetIconAlignment(_widthTextBox, ((ErrorIconAlignment)(resources.GetObject("_widthTextBox.IconAlignment"))));
			errorProvider1.SetIconPadding(_widthTextBox, ((int)(resources.GetObject("_widthTextBox.IconPadding"))));
			_widthTextBox.Name = "_widthTextBox";
			_widthTextBox.KeyPress += widthTextBox_KeyPress;
			// 
			// _maxDiameterTextBox
			// 
			resources.ApplyResources(_maxDiameterTextBox, "_maxDiameterTextBox");
			errorProvider1.SetError(_maxDiameterTextBox, resources.GetString("_maxDiameterTextBox.Error"));
			errorProvider1.SetIconAlignment(_maxDiameterTextBox, ((ErrorIconAlignment)(resources.GetObject("_maxDiameterTextBox.IconAlignment"))));
			errorProvider1.SetIconPadding(_maxDiameterTextBox, ((int)(resources.GetObject("_maxDiameterTextBox.IconPadding"))));
			_maxDiameterTextBox.Name = "_maxDiameterTextBox";
			_maxDiameterTextBox.KeyPress += maxDiameterTextBox_KeyPress;
			// 
			// _cancelButton
			// 
			resources.ApplyResources(_cancelButton, "_cancelButton");
			_cancelButton.DialogResult = DialogResult.Cancel;
			errorProvider1.SetError(_cancelButton, resources.GetString("_cancelButton.Error"));
			errorProvider1.SetIconAlignment(_cancelButton, ((ErrorIconAlignment)(resources.GetObject("_cancelButton.IconAlignment"))));
			errorProvider1.SetIconPadding(_cancelButton, ((int)(resources.GetObject("_cancelButton.IconPadding"))));
			_cancelButton.Name = "_cancelButton";
			_cancelButton.UseVisualStyleBackColor = true;
			_cancelButton.Click += _cancelButton_Click;
			// 
			// _generateButton
			// 
			resources.ApplyResources(_generateButton, "_generateButton");
			errorProvider1.SetError(_generateButton, resources.GetString("_generateButton.Error"));
			errorProvider1.SetIconAlignment(_generateButton, ((ErrorIconAlignment)(resources.GetObject("_generateButton.IconAlignment"))));
			errorProvider1.SetIconPadding(_generateButton, ((int)(resources.GetObject("_generateButton.IconPadding"))));
			_generateButton.Name = "_generateButton";
			_generateButton.UseVisualStyleBackColor = true;
			_generateButton.Click += _generateButton_Click;
			// 
			// label1
			// 
			resources.ApplyResources(label1, "label1");
			errorProvider1.SetError(label1, resources.GetString("label1.Error"));
			errorProvider1.SetIconAlignment(label1, ((ErrorIconAlignment)(resources.GetObject("label1.IconAlignment"))));
			errorProvider1.SetIconPadding(label1, ((int)(resources.GetObject("label1.IconPadding"))));
			label1.Name = "label1";
			// 
			// label2
			// 
			resources.ApplyResources(label2, "label2");
			errorProvider1.SetError(label2, resources.GetString("label2.Error"));
			errorProvider1.SetIconAlignment(label2, ((ErrorIconAlignment)(resources.GetObject("label2.IconAlignment"))));
			errorProvider1.SetIconPadding(label2, ((int)(resources.GetObject("label2.IconPadding"))));
			label2.Name = "label2";
			// 
			// label3
			// 
			resources.ApplyResources(label3, "label3");
			errorProvider1.SetError(label3, resources.GetString("label3.Error"));
			errorProvider1.SetIconAlignment(label3, ((ErrorIconAlignment)(resources.GetObject("label3.IconAlignment"))));
			errorProvider1.SetIconPadding(label3, ((int)(resources.GetObject("label3.IconPadding"))));
			label3.Name = "label3";
			// 
			// label4
			// 
			resources.ApplyResources(label4, "label4");
			errorProvider1.SetError(label4, resources.GetString("label4.Error"));
			errorProvider1.SetIconAlignment(label4, ((ErrorIconAlignment)(resources.GetObject("label4.IconAlignment"))));
			errorProvider1.SetIconPadding(label4, ((int)(resources.GetObject("label4.IconPadding"))));
			label4.Name = "label4";
			// 
			// errorProvider1
			// 
			errorProvider1.ContainerControl = this;
			resources.ApplyResources(errorProvider1, "errorProvider1");
			// 
			// GenerateDiameterClassesDialog
			// 
			AcceptButton = _generateButton;
			resources.ApplyResources(this, "$this");
			AutoScaleMode = AutoScaleMode.Font;
			CancelButton = _cancelButton;
			Controls.Add(label4);
			Controls.Add(label3);
			Controls.Add(label2);
			Controls.Add(label1);
			Controls.Add(_generateButton);
			Controls.Add(_cancelButton);
			Controls.Add(_maxDiameterTextBox);
			Controls.Add(_widthTextBox);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "GenerateDiameterClassesDialog";
			Style = VisualStyle.IDE2005;
			((System.ComponentModel.ISupportInitialize)errorProvider1).EndInit();
			ResumeLayout(false);
			PerformLayout();

		}
		#endregion
	}
}
