/*
 * Whether a database configuration is used for reading or for writing.
 */
namespace Teldevex.Heureka.BaseLayer.HeurekaForms.DbConfiguration
{
    public enum DbConfigurationMode
    {
        Read,
        Write,
    }
}
