/*
 * Database login modes, either Windows authentication or SQL authentication.
 */
namespace Teldevex.Heureka.BaseLayer.HeurekaForms.DbConfiguration
{
    public enum AuthenticationMode { Windows, Sql }
}
