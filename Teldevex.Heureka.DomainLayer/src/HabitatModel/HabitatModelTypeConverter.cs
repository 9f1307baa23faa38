/*
 * Gives HabitatModelType values display text by passing the enum type and the project's resource
 * manager to ResourceEnumConverter.
 */
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.DomainLayer.Properties;

namespace Teldevex.Heureka.DomainLayer.HabitatModel
{
    /// <summary>
    /// TypeConverter for HabitatModelType, converts the enum into readable text for the GUI
    /// </summary>
    class HabitatModelTypeConverter: ResourceEnumConverter
    {
        public HabitatModelTypeConverter() : base(typeof(HabitatModelType), Resources.ResourceManager) { }
    }
}
