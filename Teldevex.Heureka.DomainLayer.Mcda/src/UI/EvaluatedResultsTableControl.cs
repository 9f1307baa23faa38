/*
 * Builds a read-only table of the current MCDA model's evaluation results as Windows Forms labels
 * and, at the same time, as delimited text that GetTableAsCsv returns. Each UpdateResults call
 * throws away the old labels, fonts and text, then writes a header row, a row for the root node,
 * and one group box per node that has children, taken breadth-first from the root. Each group box
 * lists its child nodes with their weight, one value per selected plan, and a consistency ratio
 * when one exists. Every label goes through createFont and every text cell through write, so the
 * screen and the text are built in one pass and in the same column order. A colour legend is
 * placed under the last group box.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Teldevex.Heureka.DomainLayer.Mcda.Properties;
using Control = System.Windows.Forms.Control;

namespace Teldevex.Heureka.DomainLayer.Mcda.UI
{

  public class EvaluatedResultsTableControl : EvaluatedResultsBaseControl
  {
    /// <summary>
    /// X position of the weight column; plan columns follow it every ValDistX pixels, so with three
    /// plans the plan values sit at 200, 270 and 340 and the consistency column at 410.
    /// </summary>
    private const int ValOffsetLeft = 130;
    private const int ValDistX = 70;

    /// <summary>
    /// Text of the most recent table. It stays null until the first refresh, and until then write
    /// and writeLine do nothing.
    /// </summary>
    private StringWriter? _latestTable;
    // The fonts made for this table's labels. The "[...]" markers and the labels without a font of
    // their own show a font they share, so only these are released with the labels.
    private readonly List<Font> _createdFonts = new List<Font>();

    public EvaluatedResultsTableControl()
    {
      InitializeComponent();
    }
    /// <summary>
    /// The table is rebuilt from scratch after the base update, so it always shows the model as it
    /// is at this call.
    /// </summary>
    public override void UpdateResults()
    {
      base.UpdateResults();
      showPlanEvaluationResults();
    }

    private static readonly Color EvaluatedValueColor = Color.Firebrick;
    private static readonly Color WeightColor = Color.Blue;
    private static readonly Color MasterStakeholderColor = Color.LimeGreen;

    /// <summary>
    /// Shortens a label that reaches maxWidth and puts a "[...]" marker right after it. Labels
    /// whose right edge is below maxWidth are left as they are. With AutoSize on, each trim shrinks
    /// the label, so the loop cuts one character at a time until label plus marker fit. The marker
    /// is added to the collection before its width is read, so that width reflects its text.
    /// </summary>
    private static void adjustLongLabel(Label label, Control.ControlCollection controls, int maxWidth)
    {
      if (label.Left + label.Width < maxWidth)
        return;

      var openingLabel = new Label();
      controls.Add(openingLabel);
      openingLabel.Font = label.Font;
      openingLabel.AutoSize = true;
      openingLabel.Text = @"[...]";

      while (label.Left + label.Width + openingLabel.Width >= maxWidth)
        label.Text = label.Text.Substring(0, label.Text.Length - 1);

      openingLabel.Top = label.Top;
      openingLabel.Left = label.Left + label.Width;
    }

    /// <summary>
    /// Replaced by the culture's list separator at each refresh, before any cell is written.
    /// </summary>
    private string _delimiter = ",";

    /// <summary>
    /// Order matters here: the writer and delimiter are set first because quote and write depend on
    /// them, and old controls are disposed before the collection is cleared. The header row, root
    /// row and group rows then follow in the same order as the text lines.
    /// </summary>
    private void showPlanEvaluationResults()
    {
      var mcdaModel = McdaModel.GetCurrentMcdaModel();
      var selectedStakeholder = EvaluatedResultsControl.SelectedStakeholder;
      var node = mcdaModel.RootNode;
      var selectedPlans = mcdaModel.GetSelectedPlans();
      _latestTable = new StringWriter();
      _delimiter = System.Globalization.CultureInfo.CurrentCulture.TextInfo.ListSeparator;
      disposeControls();
      Controls.Clear();
      var queue = new Queue<GCNode>();
      // With three selected plans this is 130 + 70 * 4 = 410, the x of the consistency column in
      // the header and in every group box.
      int maxRankingHeaderWidth = ValOffsetLeft + ValDistX * (selectedPlans.Count + 1); // Number of plans including ranking and norw header
      queue.Enqueue(node);

      addWeightLabel(ValOffsetLeft);
      addLabelsForSelectedPlans(selectedPlans, ValOffsetLeft, ValDistX);

      if (!selectedStakeholder.IsAggregateStakeholder())
        addConsistencyRatioLabel(maxRankingHeaderWidth);

      writeLine();

      // The root row has a name cell, an empty weight cell and one evaluated value per plan, with
      // no consistency cell.
      var rootText = addRootNameLabel(node, ValOffsetLeft);
      addRootResults(node, ValOffsetLeft, selectedPlans, ValDistX, rootText, EvaluatedValueColor, selectedStakeholder);
      writeLine();
      GroupBox? previousGroupBox = null;
      // Breadth-first walk: createGroupBoxOfNode enqueues each child that has children of its own,
      // so boxes appear level by level, and leaf nodes get no box.
      while (queue.Count > 0)
      {
        writeLine();
        var current = queue.Dequeue();
        var groupBox = createGroupBoxOfNode(current, selectedStakeholder, queue, previousGroupBox, maxRankingHeaderWidth);
        if (groupBox != null)
        {
          Controls.Add(groupBox);
          previousGroupBox = groupBox;
        }
      }
      // The legend shows the stakeholder-weight entry only for a stakeholder that is neither
      // master nor aggregate.
      var colorOfMasterWeights = (Color?)null;
      if (!selectedStakeholder.IsMasterStakeholder() && !selectedStakeholder.IsAggregateStakeholder())
        colorOfMasterWeights = MasterStakeholderColor;

      if (previousGroupBox != null)
        addLegend(EvaluatedValueColor, WeightColor, colorOfMasterWeights, previousGroupBox);
    }
    /// <summary>
    /// Returns null for a node without children. Otherwise it writes a title line and one line per
    /// child, and returns a box that starts at top 60 for the first one or at the previous box's
    /// bottom. Its height grows with each child row.
    /// </summary>
    private GroupBox? createGroupBoxOfNode(GCNode node, IStakeholder stakeholder, Queue<GCNode> queue, GroupBox? previousGroupBox, int constDistX)
    {
      if (node.ChildNodes.Count == 0)
        return null;

      foreach (var childNode in node.ChildNodes)
        if (childNode.ChildNodes.Count > 0)
          queue.Enqueue(childNode);

      var mcdaModel = McdaModel.GetCurrentMcdaModel();
      var selectedPlans = mcdaModel.GetSelectedPlans();

      write(quote(node.Name));

      var groupBox = createGroupBox(previousGroupBox == null ? 60 : previousGroupBox.Bottom);

      // Add for rest of plan alternatives
      for (int i = 0; i < selectedPlans.Count + 1; i++)
        write(_delimiter);

      // The delimiters above fill the weight column and every plan column, so the node's own
      // consistency ratio lands in the consistency column of the title line.
      var consistencyLabel = createConsistencyLabel(node, constDistX, 0, EvaluatedValueColor, stakeholder);

      writeLine();

      if (consistencyLabel != null)
        groupBox.Controls.Add(consistencyLabel);

      groupBox.Text = node.Name;

      int defaultTop = 0;

      foreach (var child in node.ChildNodes)
      {

        // Rows are 20 pixels apart; the height set below keeps 12 pixels under the last name
        // label.
        defaultTop += 20;
        var childNameLabel = new Label { AutoSize = true, Text = child.Name, Location = new Point(10, defaultTop) };

        groupBox.Controls.Add(childNameLabel);
        groupBox.Height = childNameLabel.Bottom + 12;

        // Child names are cut at 120 pixels so they stay left of the weight column at 130.
        adjustLongLabel(childNameLabel, groupBox.Controls, 120);

        int left = ValOffsetLeft;

        // A lone child gets weight 1.0; for an aggregate stakeholder the parent's evaluated value
        // is used. When the parent has no assignable, weighted weights for this stakeholder, the
        // weight stays null and shows as an empty cell and blank label.
        double? normalizedWeight = null;
        if (child.Siblings.Count() <= 1)
          normalizedWeight = 1.0;
        else if (stakeholder.IsAggregateStakeholder())
          normalizedWeight = child.Parent.GetEvaluatedValue(child.Guid, stakeholder, null);
        else if (node.WeightIsAssignable(stakeholder) && node.IsWeightedForStakeholder(stakeholder))
          normalizedWeight = child.Parent.GetNormalizedChildWeight(stakeholder, child.Guid, Stakeholder.MasterStakeholder);

        groupBox.Controls.Add(createNewValueLabel(normalizedWeight, left, defaultTop, getValueColor(child.Parent, stakeholder, planValue: false), false));
        write(quote(child.Name));
        write(_delimiter + (normalizedWeight.HasValue ? normalizedWeight.Value.ToString() : string.Empty));
        left += ValDistX;

        foreach (var plan in mcdaModel.GetSelectedPlans())
        {
          // Starts as NaN, so a value that getValueDefinition leaves unset, or a lookup that
          // throws, ends up as an empty cell and a blank label.
          double? value = double.NaN;
          try
          {
            var result = getValueDefinition(child, stakeholder, mcdaModel);
            if (result == ValueDefinition.UserInput)
              value = child.GetNormalizedChildWeight(stakeholder, plan.Guid, Stakeholder.MasterStakeholder);
            else if (result == ValueDefinition.Evaluation)
              value = child.GetEvaluatedValue(plan.Guid, stakeholder, Stakeholder.MasterStakeholder);
          }
          catch (KeyNotFoundException)
          {
          }
          catch (InvalidOperationException)
          {
            // ignore corrupted weights and leave them to be NaN
          }


          write(_delimiter + (value.HasValue && !double.IsNaN(value.Value) ? value.Value.ToString() : string.Empty));
          groupBox.Controls.Add(createNewValueLabel(value, left, defaultTop, getValueColor(child, stakeholder, planValue: true), false));
          left += ValDistX;
        }
        // Only children with their own weighted AHP matrix get a ratio here; for the others
        // nothing is written, so their rows end after the last plan column.
        groupBox.Controls.Add(createConsistencyLabel(child, constDistX, defaultTop, EvaluatedValueColor, stakeholder));
        writeLine();
      }

      return groupBox;
    }

    /// <summary>
    /// Returns null, and writes nothing, for an aggregate stakeholder or when the node has no
    /// weight manager for it or is not weighted. The text cell gets the ratio's full ToString form,
    /// while the label rounds it to three decimals.
    /// </summary>
    private Label? createConsistencyLabel(GCNode child, int xPos, int yPos, Color color, IStakeholder holder)
    {
      if (holder.IsAggregateStakeholder())
        return null;

      var mcdaModel = McdaModel.GetCurrentMcdaModel();
      if (!child.WeightManagers.TryGetValue(holder, out var weightManager) || weightManager == null || !weightManager.IsWeighted(mcdaModel, child))
        return null;

      var consistency = weightManager.GetAhpChildrenWeightMatrix().GetWeightedAhpMatrix().ConsistencyRatio;
      write(_delimiter + consistency);
      return new Label
      {
        Text = $@"{consistency:N3}",
        Left = xPos,
        Top = yPos,
        ForeColor = color,
        AutoSize = true
      };
    }

    /// <summary>
    /// Spans the control's current width less 10 pixels on each side, and stretches with it through
    /// the anchor.
    /// </summary>
    private GroupBox createGroupBox(int top)
    {
      var groupBox = new GroupBox
      {
        Top = top,
        Left = 10,
        Height = 25
      };
      groupBox.Width = Width - groupBox.Left * 2;
      groupBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      return groupBox;
    }
    private void addRootResults(GCNode node, int valOffsetLeft, IEnumerable<IPlan> plans, int valDistX, Label rootText, Color evaluatedValueColor, IStakeholder stakeholder)
    {
      // Root values start one column right of the weight column, and the extra 10 matches the
      // header's plan label offset.
      int left = valOffsetLeft + valDistX;
      foreach (var plan in plans)
      {
        double? value = double.NaN;

        try
        {
          value = node.GetEvaluatedValue(plan.Guid, stakeholder, Stakeholder.MasterStakeholder);
        }
        catch (KeyNotFoundException)
        {
          // plan not evaluated, just ignore
        }

        Controls.Add(createNewValueLabel(value, left + 10, rootText.Top, evaluatedValueColor, true));
        write(_delimiter + (value.HasValue && !double.IsNaN(value.Value) ? value.Value.ToString() : string.Empty));
        left += valDistX;
      }
    }

    /// <summary>
    /// For a plan value of a node with children the value is derived, so it uses the evaluated
    /// colour. Otherwise blue means the stakeholder set the weights on that node, and green means
    /// they come from elsewhere. The weight column passes the parent, since the parent holds the
    /// weights of its children.
    /// </summary>
    private Color getValueColor(GCNode node, IStakeholder stakeholder, bool planValue)
    {
      if (stakeholder.IsAggregateStakeholder())
        return EvaluatedValueColor;

      if (planValue && node.ChildNodes.Count > 0)
        return EvaluatedValueColor;
      return node.WeightIsAssignable(stakeholder) && node.IsWeightedForStakeholder(stakeholder) ? WeightColor : MasterStakeholderColor;
    }
    /// <summary>
    /// The bold root name is cut at the weight column, x 130, and its Top is reused by
    /// addRootResults for the value labels.
    /// </summary>
    private Label addRootNameLabel(GCNode node, int valOffsetLeft)
    {
      var nodeNameLabel = new Label { AutoSize = true, Text = node.Name, Left = 20, Top = 35 };
      nodeNameLabel.Font = createFont(nodeNameLabel.Font, FontStyle.Bold);
      Controls.Add(nodeNameLabel);
      adjustLongLabel(nodeNameLabel, Controls, valOffsetLeft);
      write(quote(node.Name));
      write(_delimiter);
      return nodeNameLabel;
    }

    /// <summary>
    /// Writes the first header cell: a leading delimiter leaves the name column empty.
    /// </summary>
    private void addWeightLabel(int valOffsetLeft)
    {
      var label = new Label
      {
        Text = Teldevex.Heureka.DomainLayer.Mcda.Properties.Resources.EvalResultsWeightText,
        Left = valOffsetLeft + 10,
        Top = 10,
        AutoSize = true,
        TextAlign = ContentAlignment.TopLeft
      };
      write(_delimiter + Teldevex.Heureka.DomainLayer.Mcda.Properties.Resources.EvalResultsWeightText);
      label.Font = createFont(label.Font, FontStyle.Bold);
      Controls.Add(label);
    }

    /// <summary>
    /// Placed 20 pixels under the last group box and as wide as it. The box height follows the last
    /// label added, which is the third entry when masterWeightColor is set.
    /// </summary>
    private void addLegend(Color evaluatedValueColor, Color weightColor, Color? masterWeightColor, GroupBox groupBoxTemplate)
    {
      var groupbox = new GroupBox()
      {
        Text = Teldevex.Heureka.DomainLayer.Mcda.Properties.Resources.EvalResultsLegendText,
        Top = groupBoxTemplate.Top + groupBoxTemplate.Height + 20,
        Left = groupBoxTemplate.Left,
        Width = groupBoxTemplate.Width,
        Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right
      };

      int left = 10;

      var rankingValue = new Label { ForeColor = evaluatedValueColor, Text = Teldevex.Heureka.DomainLayer.Mcda.Properties.Resources.EvalResultsRankingValueText, Top = 20, Left = left, AutoSize = true };

      groupbox.Controls.Add(rankingValue);
      left = rankingValue.Left + rankingValue.Width + 20;
      var weightValue = new Label { ForeColor = weightColor, Text = Teldevex.Heureka.DomainLayer.Mcda.Properties.Resources.EvalResultsWeightAssignedByUserText, Top = 20, Left = left, AutoSize = true };
      groupbox.Controls.Add(weightValue);

      if (masterWeightColor.HasValue)
      {
        left = weightValue.Left + weightValue.Width + 20;
        weightValue = new Label { ForeColor = masterWeightColor.Value, Text = Teldevex.Heureka.DomainLayer.Mcda.Properties.Resources.EvalResultsWeightFromStakeholder, Top = 20, Left = left, AutoSize = true };
        groupbox.Controls.Add(weightValue);
      }

      groupbox.Height = weightValue.Top + weightValue.Height + 10;
      Controls.Add(groupbox);
    }
    /// <summary>
    /// The i-th plan's label sits at 130 + 70 * (i + 1) + 10, so the first plan header is at x 210,
    /// over the first value column.
    /// </summary>
    private void addLabelsForSelectedPlans(IEnumerable<IPlan> selectedPlans, int valOffsetLeft, int valDistX)
    {
      int i = 0;
      foreach (var plan in selectedPlans)
      {

        var label = new Label
        {
          Text = plan.Alias,
          Left = valOffsetLeft + valDistX * (i + 1) + 10,
          Top = 10,
          AutoSize = true,
          TextAlign = ContentAlignment.TopLeft
        };
        label.Font = createFont(label.Font, FontStyle.Bold);
        i++;
        Controls.Add(label);

        write(_delimiter + quote(plan.Alias));
      }
    }

    private void addConsistencyRatioLabel(int xPos)
    {
      var label = new Label
      {
        Text = Properties.Resources.EvaluatedResultsTableControl_ColumnHeader_ConsistencyRatio,
        Left = xPos,
        Top = 10,
        AutoSize = true,
        TextAlign = ContentAlignment.TopLeft
      };
      write(_delimiter + label.Text);
      label.Font = createFont(label.Font, FontStyle.Bold);
      Controls.Add(label);
    }

    /// <summary>
    /// Null and NaN both give an empty label; other values show two decimals, while the text cells
    /// keep the full ToString form.
    /// </summary>
    private Label createNewValueLabel(double? value, int xPos, int yPos, Color color, bool bold = false)
    {
      var newValueLabel = new Label
      {
        AutoSize = true,
        Left = xPos,
        Top = yPos,
        ForeColor = color,
        TextAlign = ContentAlignment.TopRight,
        Text = ""
      };

      if (value != null && !double.IsNaN(value.Value))
        newValueLabel.Text = value.Value.ToString("0.00");

      var fontstyle = FontStyle.Regular;
      if (bold)
        fontstyle |= FontStyle.Bold;
      newValueLabel.Font = createFont(newValueLabel.Font, fontstyle);
      return newValueLabel;
    }


    private void write(string text)
    {
      if (_latestTable is null)
        return;
      _latestTable.Write(text);
    }

    /// <summary>
    /// Text containing a quote, CR, LF or the delimiter is wrapped in quotes with inner quotes
    /// doubled, so a"b becomes "a""b". With ";" as delimiter, "x;y" becomes "x;y" in quotes.
    /// </summary>
    private string quote(string text)
    {
      if (text.IndexOfAny(new[] { '"', '\r', '\n' }) < 0 && !text.Contains(_delimiter))
        return text;
      return "\"" + text.Replace("\"", "\"\"") + "\"";
    }

    /// <summary>
    /// Every font made here is listed so disposeControls can release it once the labels using it
    /// are gone.
    /// </summary>
    private Font createFont(Font prototype, FontStyle style)
    {
      var font = new Font(prototype, style);
      _createdFonts.Add(font);
      return font;
    }

    /// <summary>
    /// The array copy lets the loop run while the disposals change Controls. Fonts are released
    /// only after the labels that use them.
    /// </summary>
    private void disposeControls()
    {
      // Disposing a control disposes its child controls too.
      foreach (var control in Controls.Cast<Control>().ToArray())
        control.Dispose();
      foreach (var font in _createdFonts)
        font.Dispose();
      _createdFonts.Clear();
    }

    private void writeLine()
    {
      if (_latestTable is null)
        return;
      _latestTable.WriteLine();
    }

    /// <summary>
    /// Returns an empty string before the first refresh, otherwise the text of the last table
    /// built.
    /// </summary>
    public string GetTableAsCsv()
    {
      if (_latestTable != null)
        return _latestTable.ToString();
      return string.Empty;
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
        components.Dispose();
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      SuspendLayout();
      // 
      // EvaluatedResultsTableControl
      // 
      AutoScaleDimensions = new SizeF(6F, 13F);
      AutoScaleMode = AutoScaleMode.Font;
      BackColor = SystemColors.Window;
      Name = "EvaluatedResultsTableControl";
      Size = new Size(442, 150);
      ResumeLayout(false);
    }

    private IContainer components = null;
  }
}
