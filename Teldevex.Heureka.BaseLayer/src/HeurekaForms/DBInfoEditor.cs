/*
 * Lets a property grid edit a DBInfo value through a modal database picker, guided by the
 * DbDescriptorAttribute on the property's type.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using Teldevex.Heureka.BaseLayer.HeurekaForms.DbConfiguration;
using Teldevex.Heureka.BaseLayer.DbHandling;

namespace Teldevex.Heureka.BaseLayer.HeurekaForms
{
    public class DBInfoEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
        {
            // Modal makes the grid show an ellipsis button that calls EditValue.
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            DBInfo dbInfo = value as DBInfo;

            if (dbInfo == null)
                return value;

            // The attribute is read from the property's type, not from the property; MustExist
            // true turns the dialog's Write flag off.
            DbDescriptorAttribute da = (DbDescriptorAttribute)Attribute.GetCustomAttribute(context.PropertyDescriptor.PropertyType, typeof(DbDescriptorAttribute));

            using (SelectDbDialog sdb = new SelectDbDialog())
            {
                sdb.Write = !(da.MustExist);
                sdb.ConnectionProvider = dbInfo.Provider;
                sdb.ConnectionString = dbInfo.ConnectionString;

                // Cancelling keeps the original instance; OK builds a new DBInfo from the dialog's
                // type, provider and connection string.
                if (sdb.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    return new DBInfo(sdb.DatabaseType, sdb.ConnectionProvider, sdb.ConnectionString);
                else
                    return dbInfo;
            }
        }
    }
}
