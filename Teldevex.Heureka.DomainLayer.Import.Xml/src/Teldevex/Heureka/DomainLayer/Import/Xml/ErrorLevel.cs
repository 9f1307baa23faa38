namespace Teldevex.Heureka.DomainLayer.Import.Xml
{
    /// <summary>
    /// How serious a message of the xml import is (see <see cref="XmlImportErrorEventArgs"/>).
    /// </summary>
    public enum ErrorLevel
    {
        Informational,
        Warning,
        Error
    }
}
