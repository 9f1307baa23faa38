/*
 * The property editors that the regional framework's settings name in their [Editor] attributes
 * (SimulationControlTable, RegVisTreatmentModelControlTable and the settings they hold; not the young
 * forest's species to plant, of another version's species groups, which only the RegWise table names). Settings
 * that clone themselves are edited as a copy in the treatment model's settings dialog, which hands
 * the copy back on OK, so Cancel leaves them as they were; the regeneration schema is edited in
 * its own regenerationSchemaControl; the two enforced-treatment distributions are tables that the
 * settings expose read-only, so their editor changes the cells in place.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.Collections;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.DomainLayer.RegionalFramework.UI;
using Teldevex.Heureka.DomainLayer.TreatmentModel.UI;

namespace Teldevex.Heureka.DomainLayer.RegionalFramework.Design
{
    public class CopySettingsEditor<T> : UITypeEditor where T : class, ICloneable
    {
        /// <summary>
        /// Modal style makes the property grid offer a button that opens EditValue's dialog.
        /// </summary>
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        /// <summary>
        /// On OK the clone, a new instance, becomes the property's value; on anything else the
        /// original instance is handed back untouched.
        /// </summary>
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // A null value, or one that is not a T, is returned as it is, with no dialog shown.
            T settings = value as T;
            if (settings == null)
                return value;

            // Clone returns object, so this cast needs Clone to give back a T.
            T copy = (T)settings.Clone();
            // The title falls back to the type name when there is no context or property
            // descriptor; the using block disposes the dialog once it closes.
            using (var dialog = new SettingsCopyDialog<T>(copy, context?.PropertyDescriptor?.DisplayName ?? typeof(T).Name))
            {
                return dialog.ShowDialog() == DialogResult.OK ? copy : value;
            }
        }
    }

    /// <summary>
    /// Each of these subclasses only fixes T; all their behaviour comes from
    /// CopySettingsEditor&lt;T&gt;.
    /// </summary>
    public class ThinningPriorityEditor : CopySettingsEditor<ThinningPriority> { }

    public class CleaningPriorityEditor : CopySettingsEditor<CleaningPriority> { }

    public class FertilizationPriorityEditor : CopySettingsEditor<FertilizationPriority> { }

    public class NormalProductionConfigurationEditor : CopySettingsEditor<NormalProductionConfiguration> { }

    public class NumberOfPlantsYoungForestEditor : CopySettingsEditor<NumberOfPlantsYoungForestConfiguration> { }

    public class SpeciesToPlantPetterssonEditor : CopySettingsEditor<SpeciesToPlantPettersson> { }

    public class TotalHarvestLevelConfigurationEditor : CopySettingsEditor<TotalHarvestLevelConfiguration> { }

    public class RegenerationSchemaEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        /// <summary>
        /// The control edits a clone of the schema; OK is enabled only while the shares of each
        /// soil class add up to 100 %.
        /// </summary>
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // Anything that is not a RegenerationSchema is returned unchanged, with no form shown.
            RegenerationSchema schema = value as RegenerationSchema;
            if (schema == null)
                return value;

            // Falls back to a fixed title when there is no context or property descriptor.
            using (var form = new HeurekaForm { Text = context?.PropertyDescriptor?.DisplayName ?? "Regeneration schema", Width = 560, Height = 260, StartPosition = FormStartPosition.CenterParent })
            {
                var control = new regenerationSchemaControl { Dock = DockStyle.Fill };
                control.LoadSchema(schema);
                var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Right };
                var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Dock = DockStyle.Right };
                var buttons = new Panel { Dock = DockStyle.Bottom, Height = 30 };
                buttons.Controls.Add(ok);
                buttons.Controls.Add(cancel);
                // OK starts enabled and only follows e.IsValid after the control first raises
                // ValidChanged.
                control.ValidChanged += (s, e) => ok.Enabled = e.IsValid;
                // The control is added before the button panel, so the panel docks to the bottom
                // first and the control fills the rest.
                form.Controls.Add(control);
                form.Controls.Add(buttons);
                form.AcceptButton = ok;
                form.CancelButton = cancel;
                // On OK the control's Schema is returned in place of the schema passed in; Cancel
                // or closing the window keeps the original value.
                return form.ShowDialog() == DialogResult.OK ? control.Schema : value;
            }
        }
    }

    /// <summary>
    /// Edits a table of shares in a grid, one row a class; the cells are written back only on OK.
    /// </summary>
    public abstract class DistributionEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        /// <summary>
        /// Fills one grid row for each entry of cells, headed by rowNames[r], and one column for
        /// each entry of columnNames. rowNames needs at least cells.Length entries and each row of
        /// cells at least columnNames.Count. It returns false on Cancel with cells untouched, and
        /// true after every cell has been written back in place.
        /// </summary>
        protected static bool EditTable(string title, IList<string> rowNames, IList<string> columnNames, double[][] cells)
        {
            using (var form = new HeurekaForm { Text = title, Width = 520, Height = 400, StartPosition = FormStartPosition.CenterParent })
            {
                // Rows can be neither added nor deleted, so grid row r stays matched to cells[r]
                // when the values are read back.
                var grid = new DataGridView { Dock = DockStyle.Fill, AllowUserToAddRows = false, AllowUserToDeleteRows = false, RowHeadersWidth = 120 };
                int columns = columnNames.Count;
                for (int c = 0; c < columns; c++)
                    grid.Columns.Add("c" + c, columnNames[c]);
                for (int r = 0; r < cells.Length; r++)
                {
                    int row = grid.Rows.Add();
                    grid.Rows[row].HeaderCell.Value = rowNames[r];
                    for (int c = 0; c < columns; c++)
                        grid.Rows[row].Cells[c].Value = cells[r][c];
                }
                var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Right };
                var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Dock = DockStyle.Right };
                var buttons = new Panel { Dock = DockStyle.Bottom, Height = 30 };
                buttons.Controls.Add(ok);
                buttons.Controls.Add(cancel);
                form.Controls.Add(grid);
                form.Controls.Add(buttons);
                form.AcceptButton = ok;
                form.CancelButton = cancel;
                // Any result but OK, closing the window included, returns before a single cell is
                // written.
                if (form.ShowDialog() != DialogResult.OK)
                    return false;
                // The edited values reach the caller only through these writes into its own
                // arrays.
                for (int r = 0; r < cells.Length; r++)
                    for (int c = 0; c < columns; c++)
                        cells[r][c] = Convert.ToDouble(grid.Rows[r].Cells[c].Value);
                return true;
            }
        }
    }

    /// <summary>
    /// Edits a DictionarySerializable of shares keyed by age-class boundary, changing its entries
    /// in place and returning the same instance.
    /// </summary>
    public class EnforcedFinalFellingSettingsEditor : DistributionEditor
    {
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // Any other type of value is returned unchanged, with no form shown.
            var distribution = value as DictionarySerializable<EnforcedFinalFellingDistribution.AgeClassBoundary, double>;
            if (distribution == null)
                return value;
            // The keys are copied once, so rows, cells and the write-back all use the same order.
            var keys = new List<EnforcedFinalFellingDistribution.AgeClassBoundary>(distribution.Keys);
            // Each share becomes a one-cell row; three boundaries, for example, give a 3×1 table
            // under the single column "Share".
            var cells = keys.ConvertAll(k => new[] { distribution[k] }).ToArray();
            if (EditTable(context?.PropertyDescriptor?.DisplayName ?? "Distribution", keys.ConvertAll(k => k.ToString()), new[] { "Share" }, cells))
            {
                // Only after OK are the edited shares stored, key by key in the list's order.
                for (int i = 0; i < keys.Count; i++)
                    distribution[keys[i]] = cells[i][0];
            }
            // The same instance is returned either way, since any change was made to its contents.
            return value;
        }
    }

    public class EnforcedThinningSettingsEditor : DistributionEditor
    {
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // Any other type of value is returned unchanged, with no form shown.
            var distribution = value as double[][];
            if (distribution == null)
                return value;
            // Row i is labelled by casting i to the age-class enum; an index that has no named
            // member shows as its number.
            var rows = new List<string>();
            for (int i = 0; i < distribution.Length; i++)
                rows.Add(((EnforcedThinningDistribution.AgeClassBoundary)i).ToString());
            var columns = new List<string>();
            // Columns follow the basal-area enum's values in ascending order, so each row array
            // needs at least as many entries as that enum has values.
            foreach (EnforcedThinningDistribution.BasalAreaClassBoundary b in Enum.GetValues(typeof(EnforcedThinningDistribution.BasalAreaClassBoundary)))
                columns.Add(b.ToString());
            // EditTable writes straight into the arrays this property holds, so its bool result is
            // not needed and value is returned as it came in.
            EditTable(context?.PropertyDescriptor?.DisplayName ?? "Distribution", rows, columns, distribution);
            return value;
        }
    }

    /// <summary>
    /// Edits a list of numbers, one value a period, in a grid where rows can be added and removed;
    /// the edited list replaces the old one on OK.
    /// </summary>
    public class NumericListEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // Anything that is not a BindingList<double> is returned unchanged, with no form
            // shown.
            var list = value as BindingList<double>;
            if (list == null)
                return value;

            using (var form = new HeurekaForm { Text = context?.PropertyDescriptor?.DisplayName ?? "Values", Width = 320, Height = 400, StartPosition = FormStartPosition.CenterParent })
            {
                // The grid keeps its default new row and row deletion, so the user can add values
                // at the end and remove rows.
                var grid = new DataGridView { Dock = DockStyle.Fill };
                // With ValueType set to double, the grid parses typed text to a double before
                // storing it in the cell.
                grid.Columns.Add(new DataGridViewTextBoxColumn { Name = "Value", HeaderText = "Value", ValueType = typeof(double) });
                foreach (double v in list)
                    grid.Rows.Add(v);
                var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Right };
                var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Dock = DockStyle.Right };
                var buttons = new Panel { Dock = DockStyle.Bottom, Height = 30 };
                buttons.Controls.Add(ok);
                buttons.Controls.Add(cancel);
                form.Controls.Add(grid);
                form.Controls.Add(buttons);
                form.AcceptButton = ok;
                form.CancelButton = cancel;
                // Cancel or closing the window returns the old list, unchanged.
                if (form.ShowDialog() != DialogResult.OK)
                    return value;
                // A new list is built, so on OK the property gets a new instance and the old list
                // keeps its items.
                var edited = new BindingList<double>();
                foreach (DataGridViewRow row in grid.Rows)
                {
                    // The new-row placeholder and cells whose Value is null are skipped; rows 1.5,
                    // empty, 2 give the list 1.5, 2.
                    if (!row.IsNewRow && row.Cells[0].Value != null)
                        edited.Add(Convert.ToDouble(row.Cells[0].Value));
                }
                return edited;
            }
        }
    }
}
