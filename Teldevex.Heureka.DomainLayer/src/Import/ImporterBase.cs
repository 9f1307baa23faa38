/*
 * Reads single cells from a split row of a tabular import and hands each converted value to a
 * setter the caller supplies. A subclass names its columns with an enum T. That enum's value is
 * both the index into the row array and, through Enum.GetNames, the label used in error reports,
 * so T's values must run from zero without gaps. Each Assign method converts the cell through a
 * CommonFunctions routine with an optional default. Any exception from indexing or conversion is
 * caught and logged to the ErrorSummary with the row number and column name, so the import carries
 * on with the next cell.
 */
using System;
using System.Data.OleDb;

using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.BaseLayer;


namespace Teldevex.Heureka.DomainLayer.Import
{
    /// <summary>
    /// T is expected to be an enum of column positions; otherwise Convert.ToInt32, which runs
    /// outside the try blocks, or Enum.GetNames fails at run time.
    /// </summary>
    public abstract class ImporterBase<T>
    {
        protected ImporterBase()
        {
        }

        /// <summary>
        /// U is the enum type the cell is parsed into, yet the result reaches the setter as an int;
        /// handleZeroAsBlank is passed on to CommonFunctions unchanged.
        /// </summary>
        protected void AssignEnum<U>(string[] data, T column, Action<int> property, int? defaultValue, int rowNo, ErrorSummary error, bool handleZeroAsBlank = false)
        {
            int columnIndex = Convert.ToInt32(column);
            try
            {
                CommonFunctions.AssignEnum(data[columnIndex], property, typeof(U), defaultValue, handleZeroAsBlank);
            }
            catch (Exception e)
            {
                // Enum.GetNames orders names by value, so a column whose value is 3 reads data[3]
                // and is reported under the fourth name.
                error.ReportError(e.Message, rowNo, Enum.GetNames(typeof(T))[columnIndex]);
            }
        }

        protected void AssignYear(string[] data, T column, Action<DateTime> property, DateTime? defaultValue, string customizedFieldName, int rowNo, ErrorSummary error)
        {
            int columnIndex = Convert.ToInt32(column);
            try
            {
                CommonFunctions.AssignYear(data[columnIndex], property, defaultValue, customizedFieldName);
            }
            catch (Exception e)
            {
                // A null, empty or whitespace customizedFieldName falls back to the enum column
                // name; otherwise the custom name labels the error.
                error.ReportError(e.Message, rowNo, string.IsNullOrWhiteSpace(customizedFieldName) ? Enum.GetNames(typeof(T))[columnIndex] : customizedFieldName);
            }
        }

        protected void AssignInt(string[] data, T column, Action<int> property, int? defaultValue, int rowNo, ErrorSummary error) =>
            this.assignValue(CommonFunctions.AssignIntValue, data, column, property, defaultValue, rowNo, error);

        protected void AssignPositiveInt(string[] data, T column, Action<int> property, int? defaultValue, int rowNo, ErrorSummary error) =>
            this.assignValue(CommonFunctions.AssignPositiveIntValue, data, column, property, defaultValue, rowNo, error);

        protected void AssignFloat(string[] data, T column, Action<float> property, float? defaultValue, int rowNo, ErrorSummary error) =>
            this.assignValue(CommonFunctions.AssignFloatValue, data, column, property, defaultValue, rowNo, error);

        protected void AssignPositiveFloat(string[] data, T column, Action<float> property, float? defaultValue, int rowNo, ErrorSummary error) =>
            this.assignValue(CommonFunctions.AssignPositiveFloatValue, data, column, property, defaultValue, rowNo, error);

        protected void AssignDouble(string[] data, T column, Action<double> property, double? defaultValue, int rowNo, ErrorSummary error) =>
            this.assignValue(CommonFunctions.AssignDoubleValue, data, column, property, defaultValue, rowNo, error);

        protected void AssignPositiveDouble(string[] data, T column, Action<double> property, double? defaultValue, int rowNo, ErrorSummary error) =>
            this.assignValue(CommonFunctions.AssignPositiveDoubleValue, data, column, property, defaultValue, rowNo, error);

        protected void AssignString(string[] data, T column, Action<string> property, string defaultValue, int rowNo, ErrorSummary error) =>
            this.assignValue(CommonFunctions.AssignStringValue, data, column, property, defaultValue, rowNo, error);

        protected void AssignBool(string[] data, T column, Action<bool> property, bool? defaultValue, int rowNo, ErrorSummary error) =>
            this.assignValue(CommonFunctions.AssignBoolValue, data, column, property, defaultValue, rowNo, error);

        protected void AssignDateTime(string[] data, T column, Action<DateTime> property, DateTime? defaultValue, int rowNo, ErrorSummary error) =>
            this.assignValue(CommonFunctions.AssignDateTime, data, column, property, defaultValue, rowNo, error);

        /// <summary>
        /// Serves the numeric, bool and date helpers, whose defaults are nullable structs, so a
        /// null default can be passed through to the converter.
        /// </summary>
        private void assignValue<U>(Action<string, Action<U>, U?> func, string[] data, T column, Action<U> property, U? defaultValue, int rowNo, ErrorSummary error) where U : struct
        {
            int columnIndex = Convert.ToInt32(column);
            try
            {
                func(data[columnIndex], property, defaultValue);
            }
            catch (Exception e)
            {
                error.ReportError(e.Message, rowNo, Enum.GetNames(typeof(T))[columnIndex]);
            }
        }

        /// <summary>
        /// Serves AssignString: string is not a struct, so the overload above cannot bind, and the
        /// default is passed as a plain reference.
        /// </summary>
        private void assignValue<U>(Action<string, Action<U>, U> func, string[] data, T column, Action<U> property, U defaultValue, int rowNo, ErrorSummary error)
        {
            int columnIndex = Convert.ToInt32(column);
            try
            {
                func(data[columnIndex], property, defaultValue);
            }
            catch (Exception e)
            {
                error.ReportError(e.Message, rowNo, Enum.GetNames(typeof(T))[columnIndex]);
            }
        }
    }
}
