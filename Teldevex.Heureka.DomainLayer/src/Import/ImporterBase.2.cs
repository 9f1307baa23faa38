/*
 * Base for importers that copy rows of text cells into a dsForest dataset, one typed column at a
 * time. T is an enum whose integer values are column positions in a row's string array. Each
 * Assign method turns the enum into an index and hands that cell to a CommonFunctions converter,
 * together with a setter delegate and a default, and the converter writes the value. Any exception
 * during conversion is caught and recorded in the supplied ErrorSummary with the row number and
 * the column name, so one bad cell does not stop the rest of the row.
 */
using System;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.DomainLayer.Forest.DB;

namespace Teldevex.Heureka.DomainLayer.Import
{
    public abstract class ImporterBase<T>
    {
        protected ImporterBase(dsForest dsTarget)
        {
            this.Target = dsTarget;
        }

        /// <summary>
        /// Dataset the importer fills; set once by the constructor and readable by derived
        /// importers.
        /// </summary>
        protected dsForest Target { get; private set; }

        /// <summary>
        /// Converts the cell through CommonFunctions.AssignEnum with U as the enum type to parse
        /// into, and passes handleZeroAsBlank through unchanged. The error label is
        /// Enum.GetNames(typeof(T))[columnPosition]. Because GetNames orders names by value, that
        /// label matches the column only when T's values run 0, 1, 2 and so on without gaps.
        /// </summary>
        protected void AssignEnum<U>(string[] data, T column, Action<int> property, int? defaultValue, int rowNo, ErrorSummary error, bool handleZeroAsBlank = false)
        {
            int columnPosition = Convert.ToInt32(column);
            try
            {
                CommonFunctions.AssignEnum(data[columnPosition], property, typeof(U), defaultValue, handleZeroAsBlank);
            }
            catch (Exception ex)
            {
                // A row with too few cells also lands here, since data[columnPosition] throws
                // IndexOutOfRangeException, and it is reported like a parse failure.
                error.ReportError(ex.Message, rowNo, Enum.GetNames(typeof(T))[columnPosition]);
            }
        }

        /// <summary>
        /// Follows the same pattern as AssignEnum, but a non-blank customizedFieldName is passed to
        /// the converter and replaces the enum name in the error report. A null, empty or
        /// whitespace name falls back to the enum name.
        /// </summary>
        protected void AssignYear(string[] data, T column, Action<DateTime> property, DateTime? defaultValue, string customizedFieldName, int rowNo, ErrorSummary error)
        {
            int columnPosition = Convert.ToInt32(column);
            try
            {
                CommonFunctions.AssignYear(data[columnPosition], property, defaultValue, customizedFieldName);
            }
            catch (Exception ex)
            {
                error.ReportError(ex.Message, rowNo, String.IsNullOrWhiteSpace(customizedFieldName) ? Enum.GetNames(typeof(T))[columnPosition] : customizedFieldName);
            }
        }

        /// <summary>
        /// The typed Assign methods below differ only in which CommonFunctions converter they pass
        /// to assignValue.
        /// </summary>
        protected void AssignInt(string[] data, T column, Action<int> property, int? defaultValue, int rowNo, ErrorSummary error)
        {
            assignValue<int>(CommonFunctions.AssignIntValue, data, column, property, defaultValue, rowNo, error);
        }

        protected void AssignPositiveInt(string[] data, T column, Action<int> property, int? defaultValue, int rowNo, ErrorSummary error)
        {
            assignValue<int>(CommonFunctions.AssignPositiveIntValue, data, column, property, defaultValue, rowNo, error);
        }

        protected void AssignFloat(string[] data, T column, Action<float> property, float? defaultValue, int rowNo, ErrorSummary error)
        {
            assignValue<float>(CommonFunctions.AssignFloatValue, data, column, property, defaultValue, rowNo, error);
        }

        protected void AssignPositiveFloat(string[] data, T column, Action<float> property, float? defaultValue, int rowNo, ErrorSummary error)
        {
            assignValue<float>(CommonFunctions.AssignPositiveFloatValue, data, column, property, defaultValue, rowNo, error);
        }

        protected void AssignDouble(string[] data, T column, Action<double> property, double? defaultValue, int rowNo, ErrorSummary error)
        {
            assignValue<double>(CommonFunctions.AssignDoubleValue, data, column, property, defaultValue, rowNo, error);
        }

        protected void AssignPositiveDouble(string[] data, T column, Action<double> property, double? defaultValue, int rowNo, ErrorSummary error)
        {
            assignValue<double>(CommonFunctions.AssignPositiveDoubleValue, data, column, property, defaultValue, rowNo, error);
        }

        /// <summary>
        /// string is not a value type, so this call binds to the second assignValue overload, which
        /// takes a plain default instead of a nullable one.
        /// </summary>
        protected void AssignString(string[] data, T column, Action<string> property, string defaultValue, int rowNo, ErrorSummary error)
        {
            assignValue<string>(CommonFunctions.AssignStringValue, data, column, property, defaultValue, rowNo, error);
        }

        protected void AssignBool(string[] data, T column, Action<bool> property, bool? defaultValue, int rowNo, ErrorSummary error)
        {
            assignValue<bool>(CommonFunctions.AssignBoolValue, data, column, property, defaultValue, rowNo, error);
        }

        protected void AssignDateTime(string[] data, T column, Action<DateTime> property, DateTime? defaultValue, int rowNo, ErrorSummary error)
        {
            assignValue<DateTime>(CommonFunctions.AssignDateTime, data, column, property, defaultValue, rowNo, error);
        }

        /// <summary>
        /// Overload for value types; the default is nullable so callers can pass null for no
        /// default. The exception is swallowed after it is reported, so the caller cannot tell from
        /// the call itself whether the setter ran.
        /// </summary>
        private void assignValue<U>(Action<string, Action<U>, U?> func, string[] data, T column, Action<U> property, U? defaultValue, int rowNo, ErrorSummary error)
            where U : struct
        {
            int columnPosition = Convert.ToInt32(column);
            try
            {
                func.Invoke(data[columnPosition], property, defaultValue);
            }
            catch (Exception ex)
            {
                error.ReportError(ex.Message, rowNo, Enum.GetNames(typeof(T))[columnPosition]);
            }
        }

        /// <summary>
        /// Overload for reference types such as string, where null itself serves as the default;
        /// otherwise it matches the value-type overload.
        /// </summary>
        private void assignValue<U>(Action<string, Action<U>, U> func, string[] data, T column, Action<U> property, U defaultValue, int rowNo, ErrorSummary error)
        {
            int columnPosition = Convert.ToInt32(column);
            try
            {
                func.Invoke(data[columnPosition], property, defaultValue);
            }
            catch (Exception ex)
            {
                error.ReportError(ex.Message, rowNo, Enum.GetNames(typeof(T))[columnPosition]);
            }
        }
    }
}
