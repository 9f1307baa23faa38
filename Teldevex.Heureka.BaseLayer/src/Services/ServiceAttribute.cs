/*
 * Marker attribute with no data, allowed only on classes.
 */
namespace Teldevex.Heureka.BaseLayer.Services
{
    [System.AttributeUsage(System.AttributeTargets.Class)]
    public class ServiceAttribute : System.Attribute
    {
    }
}
