using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Teldevex.Heureka.BaseLayer.Utilities;

/// <summary>
/// Helper for fixing combo box drop down width so that all items fit in the drop down
/// </summary>
public static class ComboBoxWidthHelper
{
    /// <summary>
    /// Fix the width of a combo box
    /// </summary>
    /// <param name="combo">Combo box</param>
    public static void FixWidth(this ComboBox combo)
    {
        if (combo == null || combo.Items.Count == 0)
            return;

        int maxWidth = GetWidthOfWidestItem(combo);
        if (maxWidth > 30)
            combo.DropDownWidth = Math.Max(combo.Width, (int)(maxWidth * 1.1));
    }

    /// <summary>
    /// Fix width of a toolstrip combo box
    /// </summary>
    /// <param name="combo">Combo box</param>
    public static void FixWidth(ToolStripComboBox combo)
    {
        FixWidth(combo.ComboBox);
    }

    /// <summary>
    /// Fix width of datagridview combobox column
    /// </summary>
    /// <param name="combo">Combo box</param>
    public static void FixWidth(DataGridViewComboBoxColumn combo)
    {
        if (combo == null || combo.Items.Count == 0)
            return;

        var maxWidth = GetWidthOfWidestItem(combo);
        if (maxWidth > 30)
            combo.DropDownWidth = Math.Max(combo.Width, (int)(maxWidth * 1.1));
    }

    /// <summary>
    /// Get the maximum width of the combo box items
    /// </summary>
    /// <param name="combo">Combo box</param>
    /// <returns>Width in pixels</returns>
    public static int GetWidthOfWidestItem(ComboBox combo)
    {
        int maxWidth = 0;

        foreach(var obj in combo.Items)
        {
            var text = combo.GetItemText(obj);
            maxWidth = Math.Max(maxWidth, widthForString(text, combo.Font));
        }

        return maxWidth;
    }

    /// <summary>
    /// Get the maximum width of the combo box items
    /// </summary>
    /// <param name="combo">Combo box</param>
    /// <returns>Width in pixels</returns>
    public static int GetWidthOfWidestItem(ToolStripComboBox combo)
    {
        return GetWidthOfWidestItem(combo.ComboBox);
    }

    /// <summary>
    /// Get the maximum width of the combo box items
    /// </summary>
    /// <param name="combo">Combo box</param>
    /// <returns>Width in pixels</returns>
    public static int GetWidthOfWidestItem(DataGridViewComboBoxColumn combo)
    {
        int maxWidth = 0;

        var displayMemberName = combo.DisplayMember;

        foreach (var obj in combo.Items)
        {
            var displayProp = obj.GetType().GetProperty(displayMemberName);
            if (displayProp != null)
            {
                var displayStr = displayProp.GetValue(obj, new object[0])?.ToString() ?? string.Empty;
                maxWidth = Math.Max(maxWidth, widthForString(displayStr, combo.DefaultCellStyle.Font));
            }
            else if (string.IsNullOrEmpty(displayMemberName))
            {
                maxWidth = Math.Max(maxWidth, widthForString(obj?.ToString() ?? string.Empty, combo.DefaultCellStyle.Font));
            }
        }

        if (combo.DataSource is IEnumerable<object> enumerable)
        {
            foreach(var obj in enumerable)
            {
                var displayProp = obj.GetType().GetProperty(displayMemberName);
                if (displayProp != null)
                {
                    var displayStr = displayProp.GetValue(obj, new object[0])?.ToString() ?? string.Empty;
                    maxWidth = Math.Max(maxWidth, widthForString(displayStr, combo.DefaultCellStyle.Font));
                }
            }
        }

        return maxWidth;
    }

    private static int widthForString(string text, System.Drawing.Font font)
    {
        // A column's cell style has no font of its own until one is set; the framework then measures with the
        // default font, and Mono throws for a null font.
        return TextRenderer.MeasureText(text, font ?? Control.DefaultFont).Width;
    }
}
