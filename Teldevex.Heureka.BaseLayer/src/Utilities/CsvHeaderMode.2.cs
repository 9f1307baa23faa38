namespace Teldevex.Heureka.BaseLayer.Utilities
{
    /// <summary>
    /// Specifies the method that shall be used when deciding if the .csv file includes a header or not.
    /// </summary>
    public enum CsvHeaderMode
    {
        /// <summary>
        /// Indicates that the .csv header mode should be automatically decided based on the first row
        /// of the .csv file.
        /// </summary>
        /// <remarks>
        /// The header is considered to be present if the first row contains any strings that cannot
        /// be converted to numeric objects (Int32, Int64, Double).
        /// If no conflicts are found, the data is considered to not contain any header.
        /// </remarks>
        AutoDetectHeader,

        /// <summary>
        /// Indicates that the first row should be considered as the .csv header.
        /// </summary>
        FirstLineIsHeader,

        /// <summary>
        /// Indicates that the first row is data and that no header is present.
        /// </summary>
        FirstLineIsData
    }
}
