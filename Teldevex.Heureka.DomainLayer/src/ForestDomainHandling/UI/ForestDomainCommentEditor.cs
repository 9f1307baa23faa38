/*
 * Lets a property grid edit a string comment in a modal dialog: a non-string value passes through
 * unchanged, otherwise the dialog opens with the current text and its result replaces the value
 * only when OK is chosen.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Teldevex.Heureka.DomainLayer.ForestDomainHandling.UI;

public class ForestDomainCommentEditor : System.Drawing.Design.UITypeEditor
{
    public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(
        System.ComponentModel.ITypeDescriptorContext context)
    {
        return System.Drawing.Design.UITypeEditorEditStyle.Modal;
    }

    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
    {
        string comment = value as string;
        // A null value still opens the dialog, empty; only a non-null value that is not a string
        // is returned untouched.
        if (comment == null && value != null)
        {
            return value;
        }
        else
        {
            using ForestDomainCommentEditorDialog dialog = new ForestDomainCommentEditorDialog(comment);
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                return dialog.Comment;
            }
            else
            {
                return value;
            }
        }
    } 
}
