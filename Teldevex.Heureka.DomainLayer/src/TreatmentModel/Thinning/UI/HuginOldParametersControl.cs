/*
 * Shows five thinning preference values in spin boxes and moves them to and from a
 * SelectionControlParameters. LoadParameters fills the boxes from an existing instance. The caller
 * reads edits back either as a new instance through GetParameters or by writing them into an
 * existing one with SaveSettingsIntoParameters. The box ranges and step size are fixed in
 * InitializeComponent, which both constructors run before any values are loaded.
 */
#region Using directives

using System;
using System.Drawing;
using System.Windows.Forms;

using HeurekaMath = Teldevex.Heureka.BaseLayer.HeurekaMath;

#endregion

namespace Teldevex.Heureka.DomainLayer.TreatmentModel.Thinning.UI
{
  public class HuginOldParametersControl : UserControl
  {
    #region Fields

    #region Windows Forms Designer fields
    private System.ComponentModel.IContainer components;
    private Label label1;
    private NumericUpDown _deciduousTextBox;
    private Label label2;
    private NumericUpDown _spruceTextBox;
    private Label label3;
    private NumericUpDown _aboveTextBox;
    private Label label4;
    private NumericUpDown _smallestTextBox;
    private Label label5;
    private NumericUpDown _largestTextBox;
    #endregion

    #endregion

    #region Construction and Destruction

    public HuginOldParametersControl()
    {
      InitializeComponent();
    }

    public HuginOldParametersControl(SelectionControlParameters p)
    {
      InitializeComponent();
      LoadParameters(p);
    }

    #endregion

    #region Methods

    /// <summary>
    /// Each value goes through MinMax with bounds -1 and 1 before it is assigned, because
    /// NumericUpDown throws ArgumentOutOfRangeException when Value lies outside Minimum..Maximum.
    /// </summary>
    public void LoadParameters(SelectionControlParameters p)
    {
      _deciduousTextBox.Value = HeurekaMath.HMath.MinMax(-1, (decimal)p.ThinMoreDeciduousThanConifers, 1);
      _spruceTextBox.Value = HeurekaMath.HMath.MinMax(-1, (decimal)p.ThinMoreSpruceThanPine, 1);
      _aboveTextBox.Value = HeurekaMath.HMath.MinMax(-1, (decimal)p.ThinMoreFromAboveThanFromBelow, 1);
      _smallestTextBox.Value = HeurekaMath.HMath.MinMax(-1, (decimal)p.ThinMoreLargeWithinSmall, 1);
      _largestTextBox.Value = HeurekaMath.HMath.MinMax(-1, (decimal)p.ThinMoreLargeWithinLarge, 1);
    }

    /// <summary>
    /// Builds a new instance. The fourth constructor argument is the largest box and the fifth is
    /// the smallest box, so any change to the constructor's parameter order must be matched here.
    /// </summary>
    public SelectionControlParameters GetParameters()
    {
      return new SelectionControlParameters(
          Convert.ToDouble(_deciduousTextBox.Value),
          Convert.ToDouble(_spruceTextBox.Value),
          Convert.ToDouble(_aboveTextBox.Value),
          Convert.ToDouble(_largestTextBox.Value),
          Convert.ToDouble(_smallestTextBox.Value)
          );
    }

    /// <summary>
    /// Overwrites all five properties of the caller's instance in place, whereas GetParameters
    /// leaves existing instances untouched.
    /// </summary>
    public void SaveSettingsIntoParameters(SelectionControlParameters p)
    {
      p.ThinMoreDeciduousThanConifers = Convert.ToDouble(_deciduousTextBox.Value);
      p.ThinMoreSpruceThanPine = Convert.ToDouble(_spruceTextBox.Value);
      p.ThinMoreFromAboveThanFromBelow = Convert.ToDouble(_aboveTextBox.Value);
      p.ThinMoreLargeWithinLarge = Convert.ToDouble(_largestTextBox.Value);
      p.ThinMoreLargeWithinSmall = Convert.ToDouble(_smallestTextBox.Value);
    }

    protected override void Dispose( bool disposing )
    {
      if( disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose( disposing );
    }

    #endregion

    private void InitializeComponent()
    {
      this.label1 = new System.Windows.Forms.Label();
      this._deciduousTextBox = new System.Windows.Forms.NumericUpDown();
      this._spruceTextBox = new System.Windows.Forms.NumericUpDown();
      this.label2 = new System.Windows.Forms.Label();
      this._aboveTextBox = new System.Windows.Forms.NumericUpDown();
      this.label3 = new System.Windows.Forms.Label();
      this._smallestTextBox = new System.Windows.Forms.NumericUpDown();
      this.label4 = new System.Windows.Forms.Label();
      this._largestTextBox = new System.Windows.Forms.NumericUpDown();
      this.label5 = new System.Windows.Forms.Label();
      ((System.ComponentModel.ISupportInitialize)(this._deciduousTextBox)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this._spruceTextBox)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this._aboveTextBox)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this._smallestTextBox)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this._largestTextBox)).BeginInit();
      this.SuspendLayout();
      // 
      // label1
      // 
      this.label1.AutoSize = true;
      this.label1.Location = new System.Drawing.Point(9, 8);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(104, 13);
      this.label1.TabIndex = 0;
      this.label1.Text = "Deciduous/Conifers:";
      // 
      // _deciduousTextBox
      // 
      this._deciduousTextBox.DecimalPlaces = 2;
      this._deciduousTextBox.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
      this._deciduousTextBox.Location = new System.Drawing.Point(152, 5);
      this._deciduousTextBox.Maximum = new decimal(new int[] {
            1,
            0,
            0,
            0});
      this._deciduousTextBox.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            -2147483648});
      this._deciduousTextBox.Name = "_deciduousTextBox";
      this._deciduousTextBox.Size = new System.Drawing.Size(55, 20);
      this._deciduousTextBox.TabIndex = 1;
      // 
      // _spruceTextBox
      // 
      this._spruceTextBox.DecimalPlaces = 2;
      this._spruceTextBox.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
      this._spruceTextBox.Location = new System.Drawing.Point(152, 30);
      this._spruceTextBox.Maximum = new decimal(new int[] {
            1,
            0,
            0,
            0});
      this._spruceTextBox.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            -2147483648});
      this._spruceTextBox.Name = "_spruceTextBox";
      this._spruceTextBox.Size = new System.Drawing.Size(55, 20);
      this._spruceTextBox.TabIndex = 3;
      // 
      // label2
      // 
      this.label2.AutoSize = true;
      this.label2.Location = new System.Drawing.Point(9, 33);
      this.label2.Name = "label2";
      this.label2.Size = new System.Drawing.Size(70, 13);
      this.label2.TabIndex = 2;
      this.label2.Text = "Spruce/Pine:";
      // 
      // _aboveTextBox
      // 
      this._aboveTextBox.DecimalPlaces = 2;
      this._aboveTextBox.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
      this._aboveTextBox.Location = new System.Drawing.Point(152, 55);
      this._aboveTextBox.Maximum = new decimal(new int[] {
            1,
            0,
            0,
            0});
      this._aboveTextBox.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            -2147483648});
      this._aboveTextBox.Name = "_aboveTextBox";
      this._aboveTextBox.Size = new System.Drawing.Size(55, 20);
      this._aboveTextBox.TabIndex = 5;
      // 
      // label3
      // 
      this.label3.AutoSize = true;
      this.label3.Location = new System.Drawing.Point(9, 58);
      this.label3.Name = "label3";
      this.label3.Size = new System.Drawing.Size(99, 13);
      this.label3.TabIndex = 4;
      this.label3.Text = "From above/below:";
      // 
      // _smallestTextBox
      // 
      this._smallestTextBox.DecimalPlaces = 2;
      this._smallestTextBox.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
      this._smallestTextBox.Location = new System.Drawing.Point(152, 80);
      this._smallestTextBox.Maximum = new decimal(new int[] {
            1,
            0,
            0,
            0});
      this._smallestTextBox.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            -2147483648});
      this._smallestTextBox.Name = "_smallestTextBox";
      this._smallestTextBox.Size = new System.Drawing.Size(55, 20);
      this._smallestTextBox.TabIndex = 7;
      // 
      // label4
      // 
      this.label4.AutoSize = true;
      this.label4.Location = new System.Drawing.Point(9, 83);
      this.label4.Name = "label4";
      this.label4.Size = new System.Drawing.Size(137, 13);
      this.label4.TabIndex = 6;
      this.label4.Text = "Second smallest / Smallest:";
      // 
      // _largestTextBox
      // 
      this._largestTextBox.DecimalPlaces = 2;
      this._largestTextBox.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
      this._largestTextBox.Location = new System.Drawing.Point(152, 105);
      this._largestTextBox.Maximum = new decimal(new int[] {
            1,
            0,
            0,
            0});
      this._largestTextBox.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            -2147483648});
      this._largestTextBox.Name = "_largestTextBox";
      this._largestTextBox.Size = new System.Drawing.Size(55, 20);
      this._largestTextBox.TabIndex = 9;
      // 
      // label5
      // 
      this.label5.AutoSize = true;
      this.label5.Location = new System.Drawing.Point(9, 108);
      this.label5.Name = "label5";
      this.label5.Size = new System.Drawing.Size(127, 13);
      this.label5.TabIndex = 8;
      this.label5.Text = "Largest / Second largest:";
      // 
      // HuginOldParametersControl
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.BackColor = System.Drawing.Color.Transparent;
      this.Controls.Add(this._largestTextBox);
      this.Controls.Add(this.label5);
      this.Controls.Add(this._smallestTextBox);
      this.Controls.Add(this.label4);
      this.Controls.Add(this._aboveTextBox);
      this.Controls.Add(this.label3);
      this.Controls.Add(this._spruceTextBox);
      this.Controls.Add(this.label2);
      this.Controls.Add(this._deciduousTextBox);
      this.Controls.Add(this.label1);
      this.Name = "HuginOldParametersControl";
      this.Size = new System.Drawing.Size(213, 130);
      ((System.ComponentModel.ISupportInitialize)(this._deciduousTextBox)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this._spruceTextBox)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this._aboveTextBox)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this._smallestTextBox)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this._largestTextBox)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();

    }
  }
}
