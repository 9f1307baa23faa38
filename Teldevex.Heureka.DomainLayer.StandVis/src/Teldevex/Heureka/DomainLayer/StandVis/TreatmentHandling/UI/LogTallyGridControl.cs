/*
 * Sums a caller-supplied value over cross-cut sections into a table of species and top-diameter
 * classes against length classes, with row and column totals, and shows it in a read-only grid.
 * FillGrid finds the class ranges and species from sections that have a positive assortment
 * proportion, optionally filters the sections, then bins them. setupGrid builds the DataTable on a
 * BackgroundWorker and binds it when the worker completes. A generation counter shared by both
 * methods discards results from fills that a newer call has superseded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.Graphics;
using Teldevex.Heureka.DomainLayer.ValueModel;
using Teldevex.Heureka.DomainLayer.CommonForestModels;

namespace Teldevex.Heureka.DomainLayer.StandVis.TreatmentHandling.UI
{
  public class LogTallyGridControl : UserControl
  {
    private const int decimals = 3;

    private System.ComponentModel.IContainer components;
    private Teldevex.Heureka.BaseLayer.HeurekaForms.HeurekaDataGridView _valueGrid;
    /// <summary>
    /// FillGrid increments this on every call, and each worker binds its table only if the value is
    /// unchanged.
    /// </summary>
    private int _fillGeneration;

    public LogTallyGridControl()
    {
      InitializeComponent();
      SectionFilter = null;
    }

    public Predicate<CrossCutSection> SectionFilter { get; set; }

    public void FillGrid(IList<CrossCutSection> sections,
                         Func<CrossCutSection, double> ValueFunc,
                         int lengthClassWidth,
                         int diameterClassWidth,
                         int? predefinedMinLength = null,
                         int? predefinedMinDiameter = null
                         )
    {
      // Unbinding first leaves an empty grid for null or empty input. The increment makes any
      // pending worker drop its result.
      _valueGrid.DataSource = null;
      _fillGeneration++;

      if ((sections == null) || (sections.Count == 0))
      {
        return;
      }

      double minDiameter = 0.0;
      double maxDiameter = 0.0;
      double minLength = 0.0;
      double maxLength = 0.0;

      bool firstTime = true;
      List<SpeciesGroupCode> speciesGroups = new List<SpeciesGroupCode>();
      foreach (CrossCutSection section in sections)
      {
        // Only sections with some proportion set decide the class ranges and the species rows.
        if (section.TimberProportion + section.PulpProportion +
            section.FuelWoodProportion + section.CullProportion > 0.0)
        {
          if (firstTime)
          {
            minDiameter = section.TopDiameter;
            maxDiameter = section.TopDiameter;
            minLength = section.Length;
            maxLength = section.Length;
            firstTime = false;
          }
          else
          {
            minDiameter = Math.Min(minDiameter, section.TopDiameter);
            maxDiameter = Math.Max(maxDiameter, section.TopDiameter);
            minLength = Math.Min(minLength, section.Length);
            maxLength = Math.Max(maxLength, section.Length);
          }

          if (!speciesGroups.Contains(section.SpeciesGroup))
          {
            speciesGroups.Add(section.SpeciesGroup);
          }
        }
        else
        {
          double vMass = section.Volume;
        }
      }
      speciesGroups.Sort();

      // The filter runs after ranges and species are fixed, so rows and columns still cover
      // sections the filter removes.
      if (SectionFilter != null)
      {
        sections = sections.Where(s => SectionFilter(s)).ToList();
      }

      // Both widths must be positive for these loops and divisions. Example: min 30, width 10, max
      // length 57 gives class starts 30, 40 and 50, which makes 3 classes.
      int minLengthClass = predefinedMinLength ?? (int)minLength;

      int maxLengthClass = minLengthClass;
      while (maxLengthClass + lengthClassWidth < maxLength)
      {
        maxLengthClass += lengthClassWidth;
      }
      int numLengthClasses = ((maxLengthClass - minLengthClass) / lengthClassWidth) + 1;

      int minDiameterClass = predefinedMinDiameter ?? (int)minDiameter;

      int maxDiameterClass = minDiameterClass;
      while (maxDiameterClass + diameterClassWidth < maxDiameter)
      {
        maxDiameterClass += diameterClassWidth;
      }
      int numDiameterClasses = ((maxDiameterClass - minDiameterClass) / diameterClassWidth) + 1;

      // One row per species and diameter class, keyed by (class index, species). Each row holds
      // one slot per length class.
      Dictionary<Tuple<int, SpeciesGroupCode>, double[]> rows = new Dictionary<Tuple<int, SpeciesGroupCode>, double[]>();
      foreach (SpeciesGroupCode speciesGroup in speciesGroups)
      {
        for (int i = 0; i < numDiameterClasses; i++)
        {
          rows[new Tuple<int, SpeciesGroupCode>(i, speciesGroup)] = new double[numLengthClasses];
        }
      }

      foreach (CrossCutSection section in sections)
      {
        // The difference is truncated before the integer division. With min 30 and width 10, a
        // length of 57 goes to index 2. A length of 12 gives -1 and is clamped to 0, so
        // out-of-range sections fall into the edge classes.
        int lengthIndex = (int)(section.Length - minLengthClass) / lengthClassWidth;
        lengthIndex = BaseLayer.HeurekaMath.HMath.MinMax(0, lengthIndex, numLengthClasses - 1);

        int diameterIndex = (int)(section.TopDiameter - minDiameterClass) / diameterClassWidth;
        diameterIndex = BaseLayer.HeurekaMath.HMath.MinMax(0, diameterIndex, numDiameterClasses - 1);

        double[] row;
        // A section whose species had no counted proportion has no row and is skipped.
        if (rows.TryGetValue(new Tuple<int, SpeciesGroupCode>(diameterIndex, section.SpeciesGroup), out row))
        {
          row[lengthIndex] += ValueFunc(section);
        }
      }

      setupGrid(rows, minLengthClass, lengthClassWidth, numLengthClasses, minDiameterClass, diameterClassWidth);
    }

    private void setupGrid(Dictionary<Tuple<int, SpeciesGroupCode>, double[]> rows,
                           int minLengthClass,
                           int lengthClassWidth,
                           int numLengthClasses,
                           int minDiameterClass,
                           int diameterClassWidth)
    {
      _valueGrid.DataSource = null;

      System.Data.DataTable table = new System.Data.DataTable();

      table.Columns.Add("Diameter");
      table.Columns.Add(Properties.Resources.LogTallyGridControl_Species);
      // This becomes 2, after the Diameter and Species columns.
      int firstColumn = 0;
      for (int i = 0; i < numLengthClasses; i++)
      {
        string strCol = (minLengthClass + (i * lengthClassWidth)).ToString() + " dm -";
        table.Columns.Add(strCol, typeof(double));
        if (i == 0)
        {
          firstColumn = table.Columns.Count - 1;
        }
      }
      table.Columns.Add(Properties.Resources.LogTallyGridControl_Total, typeof(double));
      int totalColumnIndex = table.Columns.Count - 1;

      System.ComponentModel.BackgroundWorker fillGridWorker = new System.ComponentModel.BackgroundWorker();
      int generation = _fillGeneration;

      // Table rows are added in dictionary order and the total row comes last, so rowSums[i]
      // matches table.Rows[i].
      fillGridWorker.DoWork += (o, e) =>
      {
        double total = 0.0;
        double[] sums = new double[numLengthClasses];
        double[] rowSums = new double[rows.Count];
        int rowIndex = 0;

        foreach (KeyValuePair<Tuple<int, SpeciesGroupCode>, double[]> row in rows)
        {
          System.Data.DataRow dataRow = table.Rows.Add();
          // The label shows the class start: min 10, width 2 and index 3 give "16 cm -".
          string rowName = (minDiameterClass + (row.Key.Item1 * diameterClassWidth)).ToString() + " cm -";
          dataRow[0] = rowName;
          dataRow[1] = ResourceEnumConverter.ConvertToString(row.Key.Item2);
          double[] rowValues = row.Value;
          for (int i = 0; i < numLengthClasses; i++)
          {
            sums[i] += rowValues[i];
            rowSums[rowIndex] += rowValues[i];
            total += rowValues[i];
            dataRow[i + firstColumn] = rowValues[i];
          }
          rowIndex++;
        }
        System.Data.DataRow totalRow = table.Rows.Add();
        totalRow[0] = Properties.Resources.LogTallyGridControl_Total;
        for (int i = 0; i < sums.Length; i++)
        {
          totalRow[i + firstColumn] = sums[i];
        }
        for (int i = 0; i < rowSums.Length; i++)
        {
          table.Rows[i][totalColumnIndex] = rowSums[i];
        }
        totalRow[totalColumnIndex] = total;
      };

      fillGridWorker.RunWorkerCompleted += (o, e) =>
      {
        // A newer FillGrid call changed the generation, so this table is stale and is not shown.
        if (generation != _fillGeneration)
        {
          return;
        }
        _valueGrid.DataSource = table;
        _valueGrid.AutoResizeColumns(DataGridViewAutoSizeColumnsMode.AllCells);
      };

      fillGridWorker.RunWorkerAsync();
    }

    /// <summary>
    /// Nonzero doubles are shown with three decimals in the current culture's number format. Zeros
    /// keep their default formatting.
    /// </summary>
    private void _valueGrid_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
    {
      if (e.Value is double)
      {
        if (!((double)e.Value).Equals(0.0))
        {
          string format = "{0:N" + decimals.ToString() + "}";
          e.Value = string.Format(format, (double)e.Value);
        }
      }
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// The grid is docked to fill the control and is read-only, and it has no row headers. Its
    /// cells pass through _valueGrid_CellFormatting.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      this._valueGrid = new Teldevex.Heureka.BaseLayer.HeurekaForms.HeurekaDataGridView();
      ((System.ComponentModel.ISupportInitialize)(this._valueGrid)).BeginInit();
      this.SuspendLayout();
      // 
      // _valueGrid
      // 
      this._valueGrid.AllowUserToAddRows = false;
      this._valueGrid.AllowUserToDeleteRows = false;
      this._valueGrid.AllowUserToResizeColumns = false;
      this._valueGrid.AllowUserToResizeRows = false;
      this._valueGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
      this._valueGrid.Dock = System.Windows.Forms.DockStyle.Fill;
      this._valueGrid.Location = new System.Drawing.Point(0, 0);
      this._valueGrid.Name = "_valueGrid";
      this._valueGrid.ReadOnly = true;
      this._valueGrid.RowHeadersVisible = false;
      this._valueGrid.RowHeadersWidth = 60;
      this._valueGrid.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
      this._valueGrid.Size = new System.Drawing.Size(308, 180);
      this._valueGrid.TabIndex = 4;
      this._valueGrid.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this._valueGrid_CellFormatting);
      // 
      // LogTallyGridControl
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this._valueGrid);
      this.Name = "LogTallyGridControl";
      this.Size = new System.Drawing.Size(308, 180);
      ((System.ComponentModel.ISupportInitialize)(this._valueGrid)).EndInit();
      this.ResumeLayout(false);
    }

  }
}
