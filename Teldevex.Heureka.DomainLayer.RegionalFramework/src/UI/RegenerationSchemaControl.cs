/*
 * Shows a regeneration schema as a grid of editable percentage boxes, one NumEdit per schema key,
 * with a column for each soil moisture type and rows spaced like the designer's method labels.
 * LoadSchema throws away the earlier boxes, works on a clone of the given schema and hooks each
 * box to regenerationSchema_TextChanged. That handler keeps input between 0 and 100, writes the
 * fraction back into the clone and checks that each soil type's methods sum to 100 percent. It
 * reports the result through ValidChanged, which carries a warning text that is empty when the
 * schema is valid.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.DomainLayer.TreatmentModel;
using Teldevex.Heureka.DomainLayer.CommonForestModels;

namespace Teldevex.Heureka.DomainLayer.RegionalFramework.UI
{
	public class regenerationSchemaControl : UserControl
	{
		public regenerationSchemaControl()
		{
			// This call is required by the Windows.Forms Designer.
			this.InitializeComponent();
		}

		#region Properties
		/// <summary>
		/// The clone that edits go into, so the caller's schema is never changed; it is null until
		/// LoadSchema runs.
		/// </summary>
		private RegenerationSchema _schema;

		public RegenerationSchema Schema
		{
			get { return _schema; }
		}
        /// <summary>
        /// Maps each schema index to its box; it is rebuilt on every LoadSchema.
        /// </summary>
        private Dictionary<RegenerationSchema.Index, NumEdit> _textBoxes;

        [Category("Heureka"), Description("Occurs when the validity of the schema has changed")]
        public event EventHandler<ValidChangedEventArgs> ValidChanged
        {
            add
            {
                _validChanged += value;
            }
            remove
            {
                _validChanged -= value;
            }
        }
        private event EventHandler<ValidChangedEventArgs> _validChanged;
		#endregion
		#region Methods

		/// <summary>
		/// Keys must come grouped by soil, because a new column starts whenever Soil differs from
		/// the previous key, so keys out of order would spill into extra columns.
		/// </summary>
		public void LoadSchema(RegenerationSchema schema)
		{
            if (_textBoxes != null)
            {
                foreach (NumEdit old in _textBoxes.Values)
                {
                    old.Dispose();
                }
            }
			_schema = schema.Clone();
            _textBoxes = new Dictionary<RegenerationSchema.Index,NumEdit>();
            // With the designer positions, distY = 73 - 47 = 26 and distX = 136 - 93 = 43, so the
            // first column starts at (93, 47) and the second at x 136.
            int distY = this.sownLabel.Location.Y - this.plantationLabel.Location.Y;
            int distX = this.goodFreshLabel.Location.X - this.goodDryLabel.Location.X;
            int x = this.goodDryLabel.Location.X;
            int y = this.plantationLabel.Location.Y;
            // Seeding with the first key's soil stops the first key from moving to a new column.
            SoilMoistureType lastSoil = RegenerationSchema.Keys.First().Soil;
            foreach (RegenerationSchema.Index i in RegenerationSchema.Keys)
            {
                if(i.Soil != lastSoil)
                {
                    x += distX;
                    y = this.plantationLabel.Location.Y;
                    lastSoil = i.Soil;
                }
                NumEdit edit = new NumEdit();
                edit.InputType = NumEditType.NaturalNumber;
                edit.Size = new System.Drawing.Size(40, 20);
                edit.Tag = i;
                edit.Location = new Point(x, y);
                edit.Text = PercentTypeConverter.ConvertFractionToPercentString(_schema[i]);
                _textBoxes[i] = edit;
                this.Controls.Add(edit);
                // The handler is attached only after Text is filled in, so loading raises no
                // ValidChanged.
                edit.TextChanged += new EventHandler(regenerationSchema_TextChanged);

                y += distY;
            }
		}

        #endregion
        private void regenerationSchema_TextChanged(object sender, EventArgs e)
        {
            NumEdit edit = sender as NumEdit;
            if(edit == null)
            {
                return;
            }
            string warning = string.Empty;
            int val;
            //don't allow invalid text
            if(edit.Text.Length == 0 || !int.TryParse(edit.Text, out val))
            {
                // Setting Text raises TextChanged again, so a nested call with "0" stores the
                // value and raises ValidChanged, and this call simply returns.
                edit.Text = 0.ToString();
                return;
            }
            //don't allow values less than 0 or greater than 100
            if(val < 0)
            {
                edit.Text = 0.ToString();
                return;
            }
            if(val > 100)
            {
                edit.Text = 100.ToString();
                return;
            }
            double p;
            PercentTypeConverter.PercentStringToFraction(edit.Text, out p);
            // Tag holds the index that LoadSchema gave this box.
            RegenerationSchema.Index i = (RegenerationSchema.Index)edit.Tag;
            _schema[i] = p;
            SoilMoistureType[] soilTypes = RegenerationSchema.SoilTypes;
            RegenerationMethodCode[] methods = RegenerationSchema.RegenerationMethods;
            foreach(SoilMoistureType soil in soilTypes)
            {
                double percentageForSoil = 0;
                foreach(RegenerationMethodCode method in methods)
                {
                    percentageForSoil += _schema[soil, method];
                }
                // Rounding to whole percent allows small float error, so 0.333 + 0.333 + 0.334
                // passes, while 0.33 × 3 gives 99 and sets the warning; any failing soil gives the
                // same message.
                if(Math.Round(percentageForSoil * 100, 0) != 100)
                {
                    warning = "Sum of methods for a climate must be 100%";
                }
            }
            //Raise event that allows checks for validity to occur
            if(_validChanged != null)
            {
                // The schema counts as valid only when no soil set a warning.
                _validChanged.Invoke(this, new ValidChangedEventArgs(warning.Length == 0, warning));
            }
        }
		#region Component Designer generated code

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label label39;
		private System.Windows.Forms.Label goodFreshLabel;
		private System.Windows.Forms.Label goodDryLabel;
		private System.Windows.Forms.Label goodClimateLabel;
		private System.Windows.Forms.Label seedTreesLabel;
		private System.Windows.Forms.Label sownLabel;
		private System.Windows.Forms.Label plantationLabel;
		private System.Windows.Forms.Label extensiveLabel;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// The NumEdit boxes live in Controls, so base.Dispose handles them and not this check.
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
            this.label39 = new System.Windows.Forms.Label();
            this.goodFreshLabel = new System.Windows.Forms.Label();
            this.goodDryLabel = new System.Windows.Forms.Label();
            this.goodClimateLabel = new System.Windows.Forms.Label();
            this.seedTreesLabel = new System.Windows.Forms.Label();
            this.sownLabel = new System.Windows.Forms.Label();
            this.plantationLabel = new System.Windows.Forms.Label();
            this.extensiveLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // label39
            // 
            this.label39.AutoSize = true;
            this.label39.Location = new System.Drawing.Point(179, 31);
            this.label39.Name = "label39";
            this.label39.Size = new System.Drawing.Size(32, 13);
            this.label39.TabIndex = 91;
            this.label39.Text = "Moist";
            // 
            // goodFreshLabel
            // 
            this.goodFreshLabel.AutoSize = true;
            this.goodFreshLabel.Location = new System.Drawing.Point(136, 31);
            this.goodFreshLabel.Name = "goodFreshLabel";
            this.goodFreshLabel.Size = new System.Drawing.Size(35, 13);
            this.goodFreshLabel.TabIndex = 90;
            this.goodFreshLabel.Text = "Mesic";
            // 
            // goodDryLabel
            // 
            this.goodDryLabel.AutoSize = true;
            this.goodDryLabel.Location = new System.Drawing.Point(93, 31);
            this.goodDryLabel.Name = "goodDryLabel";
            this.goodDryLabel.Size = new System.Drawing.Size(23, 13);
            this.goodDryLabel.TabIndex = 89;
            this.goodDryLabel.Text = "Dry";
            // 
            // goodClimateLabel
            // 
            this.goodClimateLabel.AutoSize = true;
            this.goodClimateLabel.Location = new System.Drawing.Point(118, 9);
            this.goodClimateLabel.Name = "goodClimateLabel";
            this.goodClimateLabel.Size = new System.Drawing.Size(66, 13);
            this.goodClimateLabel.TabIndex = 80;
            this.goodClimateLabel.Text = "Soil moisture";
            // 
            // seedTreesLabel
            // 
            this.seedTreesLabel.AutoSize = true;
            this.seedTreesLabel.Location = new System.Drawing.Point(5, 99);
            this.seedTreesLabel.Name = "seedTreesLabel";
            this.seedTreesLabel.Size = new System.Drawing.Size(58, 13);
            this.seedTreesLabel.TabIndex = 79;
            this.seedTreesLabel.Text = "Seed trees";
            // 
            // sownLabel
            // 
            this.sownLabel.AutoSize = true;
            this.sownLabel.Location = new System.Drawing.Point(5, 73);
            this.sownLabel.Name = "sownLabel";
            this.sownLabel.Size = new System.Drawing.Size(42, 13);
            this.sownLabel.TabIndex = 78;
            this.sownLabel.Text = "Sowing";
            // 
            // plantationLabel
            // 
            this.plantationLabel.AutoSize = true;
            this.plantationLabel.Location = new System.Drawing.Point(5, 47);
            this.plantationLabel.Name = "plantationLabel";
            this.plantationLabel.Size = new System.Drawing.Size(54, 13);
            this.plantationLabel.TabIndex = 77;
            this.plantationLabel.Text = "Plantation";
            // 
            // extensiveLabel
            // 
            this.extensiveLabel.AutoSize = true;
            this.extensiveLabel.Location = new System.Drawing.Point(5, 128);
            this.extensiveLabel.Name = "extensiveLabel";
            this.extensiveLabel.Size = new System.Drawing.Size(53, 13);
            this.extensiveLabel.TabIndex = 92;
            this.extensiveLabel.Text = "Extensive";
            // 
            // RegenerationSchemaControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.extensiveLabel);
            this.Controls.Add(this.label39);
            this.Controls.Add(this.goodFreshLabel);
            this.Controls.Add(this.goodDryLabel);
            this.Controls.Add(this.goodClimateLabel);
            this.Controls.Add(this.seedTreesLabel);
            this.Controls.Add(this.sownLabel);
            this.Controls.Add(this.plantationLabel);
            this.Name = "regenerationSchemaControl";
            this.Size = new System.Drawing.Size(528, 170);
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion
	}
}
