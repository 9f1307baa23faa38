/*
 * Defines how a result value is written into a table, data row or ResultData, and how the matching
 * DataTable columns are created. It also provides helpers that turn a double into a float for
 * storage. These helpers return no value (DBNull or null) when the value does not fit.
 */
using System;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.ResultHandling
{
    public abstract class ColumnMapper
    {
        public abstract void SetParameter(object table, object value, string name = null);

        public abstract void SetParameter(System.Data.DataRow r, object value);

        public abstract void SetParameter(ResultData r, object value);

        public abstract void CreateColumns(System.Data.DataTable t);

        protected object ConvertDoubleToSingleForDb(double value)
        {
            bool isOkToSetInDb = false;
            float valueFloat = Convert.ToSingle(value);

            // A double too large for a float converts to infinity, and NaN stays NaN. Both fail
            // this range check, so 1e40 yields DBNull.Value.
            if (valueFloat >= float.MinValue && valueFloat <= float.MaxValue)
                isOkToSetInDb = true;

            if (!isOkToSetInDb)
                return DBNull.Value;

            return valueFloat;
        }

        protected object ConvertDoubleToSingle(double value)
        {
            bool isOkToSetInDb = false;
            float valueFloat = Convert.ToSingle(value);

            if (valueFloat >= float.MinValue && valueFloat <= float.MaxValue)
                isOkToSetInDb = true;

            // The same check as above, but the non-database result is null, for use where DBNull
            // is not expected.
            if (!isOkToSetInDb)
                return null;

            return valueFloat;
        }

        /// <summary>
        /// Writes a value to the entity property that stores the column: the property of the
        /// column's name, else the one whose name is the column's without underscores
        /// (Volume_Pine_Before in VolumePineBefore). A column the entity does not store is passed
        /// over.
        /// </summary>
        protected static void SetEntityProperty(object entity, string columnName, object value)
        {
            var type = entity.GetType();
            var property = type.GetProperty(columnName) ??
                type.GetProperties().FirstOrDefault(p => string.Equals(p.Name, columnName.Replace("_", ""), StringComparison.OrdinalIgnoreCase));
            if (property == null)
                return;
            var target = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
            if (value != null && !target.IsInstanceOfType(value))
                value = target.IsEnum ? Enum.ToObject(target, value) : Convert.ChangeType(value, target);
            property.SetValue(entity, value);
        }
    }

}
