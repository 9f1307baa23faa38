/*
 * Shows the set's AlternativeIndices in a multi-line text box, one per line. On OK it applies the
 * difference: lines missing from the set are added with AddIndex, and indices no longer listed are
 * removed with RemoveIndex. It returns the set's indices after these changes, or the incoming
 * value when the context holds no Set or the dialog is not confirmed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Design
{
    /// <summary>
    /// Edits the indices of a set, one a line; indices taken away are removed and new ones added
    /// through the set, which keeps its default index and refuses duplicates.
    /// </summary>
    public class SetIndexEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            var set = context?.Instance as Set;
            if (set == null)
            {
                return value;
            }
            using (var form = new Form())
            using (var textBox = new TextBox())
            using (var okButton = new Button())
            {
                form.Text = set.Name;
                form.StartPosition = FormStartPosition.CenterParent;
                textBox.Multiline = true;
                textBox.Dock = DockStyle.Fill;
                textBox.Lines = set.AlternativeIndices.ToArray();
                okButton.Text = "OK";
                okButton.Dock = DockStyle.Bottom;
                okButton.DialogResult = DialogResult.OK;
                form.Controls.Add(textBox);
                form.Controls.Add(okButton);
                // A multi-line text box that does not accept returns lets Enter press OK, so
                // typing a new line needs Ctrl+Enter.
                form.AcceptButton = okButton;
                if (form.ShowDialog() != DialogResult.OK)
                {
                    return value;
                }
                // Each line is trimmed and blank lines are dropped; the lines " a", "" and "b "
                // give the list a, b.
                List<string> indices = textBox.Lines.Select(l => l.Trim()).Where(l => l.Length > 0).ToList();
                foreach (string index in indices.Where(i => !set.AlternativeIndices.Contains(i)))
                {
                    set.AddIndex(index);
                }
                foreach (string index in set.AlternativeIndices.Where(i => !indices.Contains(i)))
                {
                    set.RemoveIndex(index);
                }
            }
            // Returns the set's own index collection, not the incoming value.
            return set.AlternativeIndices;
        }
    }
}
