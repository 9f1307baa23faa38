/*
 * Property-grid editor for DBInfo values that opens SelectDbDialog modally, filled from the
 * current value, and returns a new DBInfo only when the user confirms with OK.
 */
using System;
using Teldevex.Heureka.BaseLayer.DbHandling;
using System.ComponentModel;
using System.Reflection;

namespace Teldevex.Heureka.BaseLayer.HeurekaForms
{
    public class DBInfoEditor : System.Drawing.Design.UITypeEditor
    {
        public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
        {
            return System.Drawing.Design.UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, System.IServiceProvider provider, object value)
        {
            DBInfo info = value as DBInfo;
            // Values that are not DBInfo, including null, are returned unchanged and no dialog is
            // shown.
            if (info == null)
                return value;

            // Reads the attribute from the edited property's type, which must carry it, because
            // attribute is used below without a null check.
            DbDescriptorAttribute attribute = (DbDescriptorAttribute)Attribute.GetCustomAttribute(context.PropertyDescriptor.PropertyType, typeof(DbDescriptorAttribute));

            using (SelectDbDialog selector = new SelectDbDialog())
            {
                // A database that must already exist opens the dialog with writing turned off.
                selector.Write = ! attribute.MustExist;
                selector.ConnectionType = info.Type;
                selector.ConnectionString = info.ConnectionString;
                if (selector.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    return new DBInfo(selector.ConnectionType, selector.ConnectionString);
                // On any result other than OK, the original object is returned.
                return info;
            }
        }
    }
}
