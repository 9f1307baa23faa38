/*
 * Edits a species class table in place. LoadSetting fetches the table, shows its total color and
 * class count, and builds one SpeciesClassControl per class, tagged with its class index. The
 * name, color and species handlers use that index to write straight into the table's Names, Colors
 * and Groups arrays. Changing the count adds or drops controls at the end, then redistributes
 * species from Groups. Every handler returns early until a table is loaded.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.ProjectHandling;

namespace Teldevex.Heureka.DomainLayer.Forest.SpeciesClass;

/// <summary>
/// SpeciesClassConfigurationEditor
/// </summary>
public class SpeciesClassConfigurationEditor : UserControl
{
    /// <summary>
    /// Null until LoadSetting finds a table; all handlers edit this object's arrays directly.
    /// </summary>
    private SpeciesClassControlTable _configuration;

    private IContainer components;
    private Panel panel1;
    private NumericUpDown numericUpDown1;
    private Label label2;
    private FlowLayoutPanel flowLayoutPanel1;
    private Panel pnlTotalColor;
    private Label label1;

    /// <summary>
    /// Constructor
    /// </summary>
    public SpeciesClassConfigurationEditor()
    {
        InitializeComponent();
        _configuration = null;
    }

    /// <summary>
    /// Builds the control for class index i from the color and name at that index, so i must be
    /// valid for both Colors and Names.
    /// </summary>
    private void AddSpeciesClassControl(int i)
    {
        SpeciesClassControl scControl = new SpeciesClassControl();
        scControl.ClassColor = _configuration.Colors[i];
        scControl.ClassName = _configuration.Names[i];
        scControl.Size = new Size(108, 178);
        defineSpeciesClassesForControl(i, scControl);
        scControl.Tag = i;

        scControl.NameChanged += scControl_NameChanged;
        scControl.ColorChanged += scControl_ColorChanged;
        scControl.SpeciesChanged += scControl_SpeciesChanged;

        flowLayoutPanel1.Controls.Add(scControl);
    }

    private void defineSpeciesClassesForControl(int i, SpeciesClassControl scControl)
    {
        List<SpeciesGroupCode> classes = new List<SpeciesGroupCode>();
        int[] groups = _configuration.Groups;
        // Groups maps a SpeciesGroupCode value to its class index, and index 0 is skipped, so code
        // 0 is never listed. Example: Groups {0, 1, 0, 1} with i 1 gives codes 1 and 3.
        for (int j = 1; j < groups.Length; j++) // Skip 0
        {
            if (groups[j] == i)
            {
                classes.Add((SpeciesGroupCode)j);
            }
        }

        scControl.Species = classes;
    }

    private void scControl_SpeciesChanged(object sender, EventArgs e)
    {
        if (_configuration == null)
        {
            return;
        }

        SpeciesClassControl scControl = sender as SpeciesClassControl;
        if (scControl != null)
        {
            int c = (int)scControl.Tag;
            // Only species now in this control are written; entries for species that left it are
            // not changed here.
            foreach (SpeciesGroupCode sc in scControl.Species)
            {
                _configuration.Groups[(int)sc] = c;
            }
        }
    }

    private void scControl_ColorChanged(object sender, EventArgs e)
    {
        if (_configuration == null)
        {
            return;
        }

        SpeciesClassControl scControl = sender as SpeciesClassControl;
        if (scControl != null)
        {
            int c = (int)scControl.Tag;
            _configuration.Colors[c] = scControl.ClassColor;
        }
    }

    private void scControl_NameChanged(object sender, EventArgs e)
    {
        if (_configuration == null)
        {
            return;
        }

        SpeciesClassControl scControl = sender as SpeciesClassControl;
        if (scControl != null)
        {
            int c = (int)scControl.Tag;
            _configuration.Names[c] = scControl.ClassName;
        }
    }

    private void pnlTotalColor_MouseDown(object sender, MouseEventArgs e)
    {
        if (e.Button != MouseButtons.Left)
        {
            return;
        }

        using ColorDialog dlg = new ColorDialog();
        dlg.Color = pnlTotalColor.BackColor;
        dlg.AnyColor = true;
        dlg.FullOpen = true;
        // Only an OK result changes the panel color. The panel is recolored even with no table
        // loaded, but the table is updated only when one is.
        if (dlg.ShowDialog(this) == DialogResult.OK)
        {
            pnlTotalColor.BackColor = dlg.Color;
            if (_configuration != null)
            {
                _configuration.TotalColor = pnlTotalColor.BackColor;
            }
        }
    }

    private void numericUpDown1_ValueChanged(object sender, EventArgs e)
    {
        if (_configuration == null)
        {
            return;
        }

        int oldValue = _configuration.NumGroups;
        // The new count is stored before the controls are adjusted, so the added controls and the
        // refresh loop below both see it.
        _configuration.NumGroups = (int)numericUpDown1.Value;
        if (oldValue < _configuration.NumGroups)
        {
            // The postfix increment adds each missing index in turn; going from 3 to 5 adds
            // controls for indices 3 and 4.
            while (oldValue < _configuration.NumGroups)
            {
                AddSpeciesClassControl(oldValue++);
            }
        }
        else if (oldValue > _configuration.NumGroups)
        {
            // Removes one control from the end per dropped class; going from 5 to 3 removes the
            // controls for indices 4 and 3.
            for (int i = oldValue; i > _configuration.NumGroups; i--)
            {
                Control removed = flowLayoutPanel1.Controls[flowLayoutPanel1.Controls.Count - 1];
                flowLayoutPanel1.Controls.RemoveAt(flowLayoutPanel1.Controls.Count - 1);
                removed.Dispose();
            }
            // Species of the dropped classes move to the last class kept.
            for (int j = 1; j < _configuration.Groups.Length; j++)
            {
                _configuration.Groups[j] = Math.Min(_configuration.Groups[j], _configuration.NumGroups - 1);
            }
        }

        // Every child gets its species list again from Groups; the cast expects the panel to hold
        // only SpeciesClassControl children.
        for (int i = 0; i < flowLayoutPanel1.Controls.Count; i++)
        {
            defineSpeciesClassesForControl(i, (SpeciesClassControl)flowLayoutPanel1.Controls[i]);
        }
    }

    /// <summary>
    /// Loads the given setting
    /// </summary>
    /// <param name="setting">the setting to load</param>
    public void LoadSetting(IControlCategory setting)
    {
        _configuration = (SpeciesClassControlTable)setting.GetControlTable(typeof(SpeciesClassControlTable), true);
        if (_configuration == null)
        {
            return;
        }

        numericUpDown1.Enabled = true;
        pnlTotalColor.BackColor = _configuration.TotalColor;
        // The spinner accepts 2 to 10, so a NumGroups outside that range throws here. Its
        // ValueChanged handler runs with the table already set and only refreshes the old
        // controls, which are rebuilt below.
        numericUpDown1.Value = _configuration.NumGroups;

        // Walks backwards so RemoveAt does not shift children not yet visited; only
        // SpeciesClassControl children are removed.
        for (int i = flowLayoutPanel1.Controls.Count - 1; i >= 0; i--)
        {
            if (flowLayoutPanel1.Controls[i] is SpeciesClassControl)
            {
                Control removed = flowLayoutPanel1.Controls[i];
                flowLayoutPanel1.Controls.RemoveAt(i);
                removed.Dispose();
            }
        }

        for (int i = 0; i < _configuration.NumGroups; i++)
        {
            AddSpeciesClassControl(i);
        }
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed</param>
    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        ComponentResourceManager resources = new ComponentResourceManager(typeof(SpeciesClassConfigurationEditor));
        this.panel1 = new Panel();
        this.label1 = new Label();
        this.pnlTotalColor = new Panel();
        this.numericUpDown1 = new NumericUpDown();
        this.label2 = new Label();
        this.flowLayoutPanel1 = new FlowLayoutPanel();
        this.panel1.SuspendLayout();
        ((ISupportInitialize)this.numericUpDown1).BeginInit();
        this.SuspendLayout();
        // 
        // panel1
        // 
        this.panel1.Controls.Add(this.label1);
        this.panel1.Controls.Add(this.pnlTotalColor);
        this.panel1.Controls.Add(this.numericUpDown1);
        this.panel1.Controls.Add(this.label2);
        resources.ApplyResources(this.panel1, "panel1");
        this.panel1.Name = "panel1";
        // 
        // label1
        // 
        resources.ApplyResources(this.label1, "label1");
        this.label1.Name = "label1";
        // 
        // pnlTotalColor
        // 
        this.pnlTotalColor.BorderStyle = BorderStyle.FixedSingle;
        resources.ApplyResources(this.pnlTotalColor, "pnlTotalColor");
        this.pnlTotalColor.Name = "pnlTotalColor";
        this.pnlTotalColor.MouseDown += new MouseEventHandler(this.pnlTotalColor_MouseDown);
        // 
        // numericUpDown1
        // 
        resources.ApplyResources(this.numericUpDown1, "numericUpDown1");
        this.numericUpDown1.Maximum = new decimal(new int[] { 10, 0, 0, 0 });
        this.numericUpDown1.Minimum = new decimal(new int[] { 2, 0, 0, 0 });
        this.numericUpDown1.Name = "numericUpDown1";
        this.numericUpDown1.Value = new decimal(new int[] { 2, 0, 0, 0 });
        this.numericUpDown1.ValueChanged += new EventHandler(this.numericUpDown1_ValueChanged);
        // 
        // label2
        // 
        resources.ApplyResources(this.label2, "label2");
        this.label2.Name = "label2";
        // 
        // flowLayoutPanel1
        // 
        resources.ApplyResources(this.flowLayoutPanel1, "flowLayoutPanel1");
        this.flowLayoutPanel1.Name = "flowLayoutPanel1";
        // 
        // SpeciesClassConfigurationEditor
        // 
        resources.ApplyResources(this, "$this");
        this.AutoScaleMode = AutoScaleMode.Font;
        this.Controls.Add(this.flowLayoutPanel1);
        this.Controls.Add(this.panel1);
        this.Name = "SpeciesClassConfigurationEditor";
        this.panel1.ResumeLayout(false);
        this.panel1.PerformLayout();
        ((ISupportInitialize)this.numericUpDown1).EndInit();
        this.ResumeLayout(false);
    }
}
