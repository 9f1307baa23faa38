namespace Teldevex.Heureka.DomainLayer.AppSettings
{

    /// <summary>
    /// Web map behaviour when the application starts.
    /// </summary>
    public enum WebMapSetting
    {
        /// <summary>
        /// Zero is the default for an unset setting.
        /// </summary>
        None = 0,   // no web map
        UseSpecific,    // Use the same web map when restarting the application
        RememberPrevious    // Start with the web map used last visit
    }
}
