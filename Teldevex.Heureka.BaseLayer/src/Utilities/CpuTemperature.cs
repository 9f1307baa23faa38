/*
 * Reads every ACPI thermal zone through a new WMI query on each access of Temperatures and returns
 * one Celsius reading per zone, or an empty list when there are none.
 */
using System.Collections.Generic;
using System.Management;

namespace Teldevex.Heureka.BaseLayer.Utilities;

public class CpuTemperature
{
    public double CurrentValue { get; set; }
    public string InstanceName { get; set; }

    public static IList<CpuTemperature> Temperatures
    {
        get
        {
            var list = new List<CpuTemperature>();
            using var searcher = new ManagementObjectSearcher("root\\WMI", "SELECT * FROM MSAcpi_ThermalZoneTemperature");
            using var objects = searcher.Get();
            foreach (var thermalZone in objects)
            using (thermalZone)
            {
                var temperature = System.Convert.ToDouble(thermalZone["CurrentTemperature"].ToString());
                // WMI gives tenths of a kelvin: 3032 becomes (3032-2732)/10 = 30.0.
                temperature = (temperature - 2732) / 10.0;
                list.Add(new CpuTemperature {CurrentValue = temperature, InstanceName = thermalZone["InstanceName"].ToString()});
            }
            return list;
        }
    }
}
